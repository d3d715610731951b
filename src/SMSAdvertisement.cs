using System;
using System.Collections;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// Represents a collection of SMS advertisements
	/// </summary>
	public class SMSAdvertisements : IEnumerable
	{
		#region Private fields
		private SMSProvider m_oProvider = null;
		#endregion

		#region Object operations
		/// <summary>
		/// Creates a new instance of the SMSAdvertisements class
		/// </summary>
		/// <param name="oProvider">An SMSProvider object</param>
		internal SMSAdvertisements(SMSProvider oProvider)
		{
			m_oProvider = oProvider;
		}

		/// <summary>
		/// Create a new advertisement
		/// </summary>
		/// <param name="sAdvertisementName">Name of the new advertisement</param>
		/// <param name="oCollection">Collection that the advert targets</param>
		/// <param name="oProgram">Program that the advert is for</param>
		/// <returns>An SMSAdvertisement object representing the new advertisement</returns>
		public SMSAdvertisement Create(string sAdvertisementName, SMSCollection oCollection, SMSProgram oProgram)
		{
			return new SMSAdvertisement(m_oProvider,sAdvertisementName,oCollection,oProgram);
		}

		/// <summary>
		/// Gets an advertisement from the database
		/// </summary>
		/// <param name="sAdvertisementID">Advertisement ID to retrieve</param>
		/// <returns>An SMSAdvertisement object representing the requested advertisement</returns>
		/// <exception cref="COMException"><p>A general underlying COM exception that does not fall into one of the other categories. Common Return Codes include:</p>
		///		<p>wbemErrNotFound - The requested advertisement cannot be found</p></exception>
		public SMSAdvertisement Get(string sAdvertisementID)
		{
			// The ID is escaped because it is embedded inside a double-quoted WMI key value.
			string sPath = "SMS_Advertisement.AdvertisementID=\"" + SDKHelper.EscapeWMIString(sAdvertisementID) + "\"";

			ManagementObject oAdvert = m_oProvider.Connection.GetObject(sPath,m_oProvider.Context);
			// An instance fetched by its path is loaded together with its schedule and time-flag
			// properties in one step.
			return new SMSAdvertisement(m_oProvider,oAdvert,true);
		}

		/// <summary>
		/// Delete an object from the database
		/// </summary>
		/// <param name="oAdvert">An SMSAdvertisement object</param>
		/// <exception cref="UnauthorizedAccessException">Occurs when the caller has insufficient security rights to delete the advertisement</exception>
		/// <exception cref="COMException"><p>A general underlying COM exception that does not fall into one of the other categories. Common Return Codes include:</p>
		///		<p>wbemErrNotFound - The advertisement cannot be found</p></exception>
		public void Delete(SMSAdvertisement oAdvert)
		{
			oAdvert.Delete();
		}

		/// <summary>
		/// Get an enumerator object to interate the collection of advertisements
		/// </summary>
		/// <returns>An IEnumerator object</returns>
		/// <exception cref="COMException"><p>A general underlying COM exception that does not fall into one of the other categories. Common Return Codes include:</p>
		///		<p>wbemErrNotFound - No advertisements could be found to iterate the collection</p>
		///		<p>wbemErrAccessDenied - The connection context used to connect to WMI has insufficient access rights to view data</p></exception>
		public IEnumerator GetEnumerator()
		{
			// Create a new list object
			ArrayList oAdvertList = new ArrayList();

			// Retrieve all SMSAdvertisement source objects from WMI
			ManagementObjectCollection oAdvertCol = m_oProvider.Connection.ExecuteQuery("SELECT * FROM SMS_Advertisement");

			foreach(ManagementObject oAdvert in oAdvertCol)
			{
				// Enumerated adverts use the key-only constructor, so their schedules and boolean
				// time flags are fetched later by a separate GetObject on first use.
				oAdvertList.Add(new SMSAdvertisement(m_oProvider,oAdvert));
			}

			// Return an enumerable list
			return oAdvertList.GetEnumerator();
		}
		#endregion
	}

	/// <summary>
	/// Represents an SMS advertisement
	/// </summary>
	public class SMSAdvertisement
	{
		#region Constructors and destructors
		/// <summary>
		/// Creates a new advertisement
		/// </summary>
		/// <param name="oProvider">Associated SMSProvider object</param>
		/// <param name="sAdvertName">Advertisement name</param>
		/// <param name="oCollection">Collection instance (target)</param>
		/// <param name="oProgram">Program instance (document to install)</param>
		internal SMSAdvertisement(SMSProvider oProvider, string sAdvertName, SMSCollection oCollection, SMSProgram oProgram)
		{
			// Store the object's parent provider
			m_oProvider = oProvider;

			// Create a new advertisement using the SMS_Advertisement class
			ManagementObject oAdvert = m_oProvider.Connection.CreateInstance("SMS_Advertisement");
			oAdvert.SetPropertyValue("AdvertisementName",sAdvertName);
			oAdvert.SetPropertyValue("CollectionID",oCollection.CollectionID);
			oAdvert.SetPropertyValue("PackageID",oProgram.OwnerPackage.PackageID);
			oAdvert.SetPropertyValue("ProgramName",oProgram.ProgramName);

			// Set defaults for secondary flags property
			oAdvert.SetPropertyValue("RemoteClientFlags",40u); // run program from local DP, and don't run if no local DP is available

			// Store the object to the database
			string sResult = oAdvert.Put(new PutOptions(m_oProvider.Context)).RelativePath;

			// Get the advert back into the object
			oAdvert = m_oProvider.Connection.GetObject(sResult,m_oProvider.Context);
			// Reading the object back is what supplies the server-assigned AdvertisementID.
			Load(oAdvert, true);
		}

		/// <summary>
		/// Loads the object with information from a ManagementObject
		/// </summary>
		/// <param name="oAdvert">ManagementObject for an advertisement</param>
		/// <param name="bHasLazyProperties">To leave lazy properties unloaded, indicate false</param>
		internal SMSAdvertisement(SMSProvider oProvider, ManagementObject oAdvert, bool bHasLazyProperties)
		{
			m_oProvider = oProvider;
			Load(oAdvert, bHasLazyProperties);
		}

		/// <summary>
		/// Loads the object with key information from a ManagementObject
		/// </summary>
		/// <param name="oAdvert">ManagementObject for an advertisement</param>
		internal SMSAdvertisement(SMSProvider oProvider, ManagementObject oAdvert) : this(oProvider, oAdvert, false)
		{
		}
		#endregion

		#region Object operations
		/// <summary>
		/// Load the object with lazy properties from a ManagementObject
		/// </summary>
		/// <param name="oAdvert">ManagementObject for an advertisement</param>
		private void LoadLazyProperties(ManagementObject oAdvert)
		{
			// Load all of the boolean properties
			m_bAssignedScheduleEnabled = (bool)oAdvert.GetPropertyValue("AssignedScheduleEnabled");
			m_bAssignedScheduleIsGMT = (bool)oAdvert.GetPropertyValue("AssignedScheduleIsGMT");
			m_bExpirationTimeEnabled = (bool)oAdvert.GetPropertyValue("ExpirationTimeEnabled");
			m_bExpirationTimeIsGMT = (bool)oAdvert.GetPropertyValue("ExpirationTimeIsGMT");
			m_bPresentTimeEnabled = (bool)oAdvert.GetPropertyValue("PresentTimeEnabled");
			m_bPresentTimeIsGMT = (bool)oAdvert.GetPropertyValue("PresentTimeIsGMT");

			// Load the assigned schedules as schedule tokens
			m_cAssignedSchedules.Clear();

			// Retrieve the schedule tokens from the advert
			object oSchedToks = oAdvert.GetPropertyValue("AssignedSchedule");

			// Convert these into SMSScheduleToken objects
			if (oSchedToks != null)
			{
				foreach(ManagementBaseObject mTok in (Array) oSchedToks)
				{
					m_cAssignedSchedules.Add(SMSScheduleToken.ReadFromWMIToken(mTok));
				}
			} // IF

			// Set only after every read has succeeded; if one throws, the flag stays false and the
			// next access retries the load.
			m_bLazyPropertiesLoaded = true;
		}

		/// <summary>
		/// Ensures lazy properties are loaded when needed
		/// </summary>
		private void EnsureLazyPropertiesLoaded()
		{
			// At most one extra round trip per object; after it succeeds, the lazy getters and
			// setters read only local fields.
			if (!m_bLazyPropertiesLoaded)
			{
				// Uses the ID loaded by Load, so this needs a constructed object, never a bare
				// one.
				string sPath = "SMS_Advertisement.AdvertisementID=\"" + m_sAdvertisementID + "\"";
				ManagementObject oAdv = m_oProvider.Connection.GetObject(sPath,m_oProvider.Context);

				LoadLazyProperties(oAdv);
			}
		}

		/// <summary>
		/// Loads the object with information from a ManagementObject
		/// </summary>
		/// <param name="oAdvert">ManagementObject for an advertisement</param>
		/// <param name="bHasLazyProperties">Whether or not the supplied management object has lazy properties</param>
		private void Load(ManagementObject oAdvert, bool bHasLazyProperties)
		{
			// Load the non-lazy properties from the management object
			m_sAdvertisementID = (string)oAdvert.GetPropertyValue("AdvertisementID");
			string sPackageID = (string)oAdvert.GetPropertyValue("PackageID");
			string sProgramName = (string)oAdvert.GetPropertyValue("ProgramName");
			String sCollectionID = (string)oAdvert.GetPropertyValue("CollectionID");

			// Now call the parent's methods to get the objects associated with this advert
			Program = m_oProvider.Packages.Get(sPackageID).Programs.Get(sProgramName);
			Collection = m_oProvider.Collections.Get(sCollectionID);

			// Load the rest of the info manually
			AdvertFlags = Convert.ToInt32(oAdvert.GetPropertyValue("AdvertFlags"));
			AdvertisementName = (string)oAdvert.GetPropertyValue("AdvertisementName");
			Comment = (string)oAdvert.GetPropertyValue("Comment");
			DeviceFlags = Convert.ToInt32(oAdvert.GetPropertyValue("DeviceFlags"));
			ExpirationTime = SDKHelper.ConvertSMSTimeToDateTime((string)oAdvert.GetPropertyValue("ExpirationTime"));
			HierarchyPath = (string)oAdvert.GetPropertyValue("HierarchyPath");
			IncludeSubCollections = (bool)oAdvert.GetPropertyValue("IncludeSubCollection");
			PresentTime = SDKHelper.ConvertSMSTimeToDateTime((string)oAdvert.GetPropertyValue("PresentTime"));
			RemoteClientFlags = Convert.ToInt32(oAdvert.GetPropertyValue("RemoteClientFlags"));
			TimeFlags = Convert.ToInt32(oAdvert.GetPropertyValue("TimeFlags"));

			// The unbox requires the property to arrive as a UInt32; a value other than 1, 2 or 3
			// leaves Priority unchanged, which is 0 on a new object and not a named member.
			switch((UInt32)oAdvert.GetPropertyValue("Priority"))
			{
				case 1:
					Priority = AdvertisementPriorities.High;
					break;
				case 2:
					Priority = AdvertisementPriorities.Normal;
					break;
				case 3:
					Priority = AdvertisementPriorities.Low;
					break;
				// default (unknown priority): no translation
			}

			if (bHasLazyProperties)
			{
				LoadLazyProperties(oAdvert);
			} // if
		}

		/// <summary>
		/// Stores the object to the database
		/// </summary>
		/// <exception cref="UnauthorizedAccessException">Occurs when the caller has insufficient security rights to save changes to the advertisement.</exception>
		/// <exception cref="COMException">A general underlying COM exception that does not fall into one of the other categories.</exception>
		public void Save()
		{
			// Re-generate the WMI relative path
			string sPath = "SMS_Advertisement.AdvertisementID=\"" + m_sAdvertisementID + "\"";

			// Retrieve a reference to the advert in WMI
			ManagementObject oAdv = m_oProvider.Connection.GetObject(sPath,m_oProvider.Context);

			// Setup all 'items that can be edited'
			oAdv.SetPropertyValue("AdvertFlags",AdvertFlags);
			oAdv.SetPropertyValue("AdvertisementName",AdvertisementName);
			// Reading the lazy properties here triggers their load if it has not happened yet, so
			// Save can make an extra GetObject before it writes.
			oAdv.SetPropertyValue("AssignedScheduleEnabled", AssignedScheduleEnabled);
			oAdv.SetPropertyValue("AssignedScheduleIsGMT", AssignedScheduleIsGMT);
			oAdv.SetPropertyValue("Comment",Comment);
			oAdv.SetPropertyValue("DeviceFlags",DeviceFlags);
			oAdv.SetPropertyValue("ExpirationTime",SDKHelper.ConvertDateTimeToSMSTime(ExpirationTime));
			oAdv.SetPropertyValue("ExpirationTimeEnabled", ExpirationTimeEnabled);
			oAdv.SetPropertyValue("ExpirationTimeIsGMT", ExpirationTimeIsGMT);
			oAdv.SetPropertyValue("HierarchyPath",HierarchyPath);
			oAdv.SetPropertyValue("IncludeSubCollection",IncludeSubCollections);
			oAdv.SetPropertyValue("PresentTime",SDKHelper.ConvertDateTimeToSMSTime(PresentTime));
			oAdv.SetPropertyValue("PresentTimeEnabled", PresentTimeEnabled);
			oAdv.SetPropertyValue("PresentTimeIsGMT", PresentTimeIsGMT);
			oAdv.SetPropertyValue("RemoteClientFlags", RemoteClientFlags);
			oAdv.SetPropertyValue("TimeFlags", TimeFlags);
			// Priority goes out as a UInt32 holding 1, 2 or 3, the same raw values Load
			// translates.
			oAdv.SetPropertyValue("Priority", Convert.ToUInt32((int) Priority));

			// handle changes in object references
			oAdv.SetPropertyValue("CollectionID",Collection.CollectionID);
			oAdv.SetPropertyValue("ProgramName",Program.ProgramName);
			oAdv.SetPropertyValue("PackageID",Program.OwnerPackage.PackageID);

			// write out the list of SchedToks
			if (AssignedSchedules.Count == 0)
			{
				// if the count is zero, you cannot create an empty array and push the empty array to the SMS Proivder
				// you have to set it to a null value. A null value is equal to an empty array
				oAdv.SetPropertyValue("AssignedSchedule", null);
			}
			else
			{
				// A typed ManagementBaseObject array is needed so WMI accepts it as an array of
				// embedded schedule objects.
				Array aryTok = Array.CreateInstance(typeof(ManagementBaseObject), AssignedSchedules.Count);

				// write the schedules out as WMI objects
				int iAryIndex = 0;
				foreach(SMSScheduleToken oSchedTok in AssignedSchedules)
				{
					aryTok.SetValue(oSchedTok.GetWMIToken(m_oProvider.Connection), iAryIndex);
					iAryIndex++;
				} // fe

				oAdv.SetPropertyValue("AssignedSchedule", aryTok);
			} // if

			// Step 3 : Store changes back to the WMI database
			oAdv.Put(new PutOptions(m_oProvider.Context));
		}

		/// <summary>
		/// Remove an object from the database
		/// </summary>
		/// <exception cref="UnauthorizedAccessException">Occurs when the caller has insufficient security rights to delete the advertisement.</exception>
		/// <exception cref="COMException">A general underlying COM exception that does not fall into one of the other categories.</exception>
		public void Delete()
		{
			// Re-generate the WMI relative path
			string sPath = "SMS_Advertisement.AdvertisementID=\"" + m_sAdvertisementID + "\"";

			m_oProvider.Connection.DeleteObject(sPath,m_oProvider.Context);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the associated SMSProvider object for this instance
		/// </summary>
		public SMSProvider Provider
		{
			get
			{
				return m_oProvider;
			}
		}

		/// <summary>
		/// Gets the unique identifier for the advertisement
		/// </summary>
		public string AdvertisementID
		{
			get
			{
				return m_sAdvertisementID;
			}
		}

		/// <summary>
		/// Gets the SMSAdvertisementInstancePermissions for the advertisement
		/// </summary>
		public SMSAdvertisementInstancePermissions Security
		{
			get
			{
				if (m_oSecurity == null)
					m_oSecurity = new SMSAdvertisementInstancePermissions(m_oProvider,m_sAdvertisementID);
				return m_oSecurity;
			}

		}

		/// <summary>
		/// Gets an SMSScheduleTokenCollection containing the assigned schedules for this advertisement
		/// </summary>
		public SMSScheduleTokenCollection AssignedSchedules
		{
			get
			{
				EnsureLazyPropertiesLoaded();
				return m_cAssignedSchedules;
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether this assignment should use a schedule you have defined in the AssignedSchedule
		/// property as opposed to one defined in the package program
		/// </summary>
		public bool AssignedScheduleEnabled
		{
			get
			{
				EnsureLazyPropertiesLoaded();
				return m_bAssignedScheduleEnabled;
			}
			set
			{
				EnsureLazyPropertiesLoaded();
				m_bAssignedScheduleEnabled = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the settings in the AssignedSchedule property are based on Greenwich Meridian Time (GMT)
		/// </summary>
		public bool AssignedScheduleIsGMT
		{
			get
			{
				EnsureLazyPropertiesLoaded();
				return m_bAssignedScheduleIsGMT;
			}
			set
			{
				EnsureLazyPropertiesLoaded();
				m_bAssignedScheduleIsGMT = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether an advertisement made as part of a defined assignment should stop being available
		/// on the expiration date you entered under ExpirationTime
		/// </summary>
		public bool ExpirationTimeEnabled
		{
			get
			{
				EnsureLazyPropertiesLoaded();
				return m_bExpirationTimeEnabled;
			}
			set
			{
				EnsureLazyPropertiesLoaded();
				m_bExpirationTimeEnabled = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether the ExpirationTime time value is local or GMT
		/// </summary>
		public bool ExpirationTimeIsGMT
		{
			get
			{
				EnsureLazyPropertiesLoaded();
				return m_bExpirationTimeIsGMT;
			}
			set
			{
				EnsureLazyPropertiesLoaded();
				m_bExpirationTimeIsGMT = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether the present time in the PresentTime property is enabled
		/// </summary>
		public bool PresentTimeEnabled
		{
			get
			{
				EnsureLazyPropertiesLoaded();
				return m_bPresentTimeEnabled;
			}
			set
			{
				EnsureLazyPropertiesLoaded();
				m_bPresentTimeEnabled = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether the present time in the PresentTime or presentTString property is based on the time zone of the site server or Greenwich Meridian Time (GMT)
		/// </summary>
		public bool PresentTimeIsGMT
		{
			get
			{
				EnsureLazyPropertiesLoaded();
				return m_bPresentTimeIsGMT;
			}
			set
			{
				EnsureLazyPropertiesLoaded();
				m_bPresentTimeIsGMT = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether the package program should be downloaded and run from DP servers on a low speed network connection. If this member is set to TRUE,
		/// the advertised program runs from the DP servers on a low speed (slow) network connection. The default is FALSE. 
		/// </summary>
		public bool MandatoryOverSlowLinks
		{
			get
			{
				// All AP_ constants are below 2^31, so a set bit always gives a positive result
				// with the int field.
				return (AdvertFlags & AP_ON_SLOWNET) > 0;
			}
			set
			{
				if (value)
					AdvertFlags |= AP_ON_SLOWNET;
				else
					AdvertFlags &= ~AP_ON_SLOWNET;
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether users can run a program independent of any assignment by choosing Run Advertised Programs in the System Management option in Control Panel
		/// </summary>
		public bool AllowUsersToRunIndependent
		{
			get
			{
				// note that in the MMC snap-in, this value is reversed when presented to the user
				// this is to make more sense when the user has to manipulate the value
				return (AdvertFlags & AP_NO_DISPLAY) == 0;
			}
			set
			{
				// This flag is inverted: AP_NO_DISPLAY set means users may not run the program
				// independently.
				if (!value)
					AdvertFlags |= AP_NO_DISPLAY;
				else
					AdvertFlags &= ~AP_NO_DISPLAY;
			}
		}

		/// <summary>
		/// Gets or sets a value whether or not this advertisement should run as soon as possible and not obey any schedules (typically used for operating system upgrades)
		/// </summary>
		public bool RunASAP
		{
			get
			{
				return (AdvertFlags & AP_RUN_ASAP) > 0;
			}
			set
			{
				if (value)
					AdvertFlags |= AP_RUN_ASAP;
				else
					AdvertFlags &= ~AP_RUN_ASAP;
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether a computer checks for the presence of this package program advertised as part of a mandatory assignment when the local user logs on to Microsoft Windows
		///  NT. The package program must be part of a mandatory assignment and run on the client computer with its access right set to local system.
		/// </summary>
		public bool RunOnUserLogon
		{
			get
			{
				return (AdvertFlags & AP_RUN_ON_USER_LOGON) > 0;
			}
			set
			{
				if (value)
					AdvertFlags |= AP_RUN_ON_USER_LOGON;
				else
					AdvertFlags &= ~AP_RUN_ON_USER_LOGON;
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether a computer checks for the presence of this package program advertised as part of
		/// a mandatory assignment when the local user logs off of Microsoft Windows NT. The package program must be part of a mandatory assignment and
		/// run on the client computer with its access right set to local system. 
		/// </summary>
		public bool RunOnUserLogoff
		{
			get
			{
				return (AdvertFlags & AP_RUN_ON_USER_LOGOFF) > 0;
			}
			set
			{
				if (value)
					AdvertFlags |= AP_RUN_ON_USER_LOGOFF;
				else
					AdvertFlags &= ~AP_RUN_ON_USER_LOGOFF;
			}
		}

		/// <summary>
		/// Gets or sets the option for dealing with the availability of local distribution points
		/// </summary>
		public LocalDPOptions WhenLocalDPAvailable
		{
			get
			{
				// Any state without bit 8 reads as Download, including one where neither local bit
				// is set.
				if ((RemoteClientFlags & BIT_RUN_FROM_LOCAL_DISPPOINT) > 0)
					return LocalDPOptions.RunFromDistributionPoint;
				else
					return LocalDPOptions.DownloadFromDistributionPoint;
			}
			set
			{
				// first clear the bits that we control
				RemoteClientFlags &= c_LocalDPFlagsMask;

				// now set what is needed
				if (value == LocalDPOptions.RunFromDistributionPoint)
					RemoteClientFlags |= BIT_RUN_FROM_LOCAL_DISPPOINT;
				else
					RemoteClientFlags |= BIT_DOWNLOAD_FROM_LOCAL_DISPPOINT;
			}
		}

		/// <summary>
		/// Gets or sets the option for handling the availability of remote distribution points
		/// </summary>
		public RemoteDPOptions WhenRemoteDPAvailable
		{
			get
			{
				// the order of precedence is:
				// 1) run from DP if possible
				// 2) download from DP if possible
				if ((RemoteClientFlags & BIT_RUN_FROM_REMOTE_DISPPOINT) > 0)
					return RemoteDPOptions.RunFromDistributionPoint;
				// If both remote bits are set, RunFromDistributionPoint wins; DoNotRun is reported
				// whenever neither 64 nor 128 is set, whatever bit 32 holds.
				if ((RemoteClientFlags & BIT_DOWNLOAD_FROM_REMOTE_DISPPOINT) > 0)
					return RemoteDPOptions.DownloadFromDistributionPoint;
				// 3) don't run
				else
					return RemoteDPOptions.DoNotRun;
			}
			set
			{
				// first clear all bits that we control
				RemoteClientFlags &= c_RemoteDPFlagsMask;

				// match the enum to the control
				switch (value)
				{
					case RemoteDPOptions.RunFromDistributionPoint:
						RemoteClientFlags |= BIT_RUN_FROM_REMOTE_DISPPOINT;
						break;

					case RemoteDPOptions.DownloadFromDistributionPoint:
						RemoteClientFlags |= BIT_DOWNLOAD_FROM_REMOTE_DISPPOINT;
						break;

					case RemoteDPOptions.DoNotRun:
						RemoteClientFlags |= BIT_DONT_RUN_NO_LOCAL_DISPPOINT;
						break;
				}
			}
		}
		#endregion

		#region Constants
		/// <summary>
		/// Bit values within AdvertFlags; the properties above test and set them individually.
		/// </summary>
		private const int AP_RUN_ASAP			= 32;
		private const int AP_RUN_ON_USER_LOGON	= 512;
		private const int AP_RUN_ON_USER_LOGOFF	= 1024;
		private const int AP_HIDDEN				= 16777216;
		private const int AP_NO_DISPLAY			= 33554432;
		private const int AP_ON_SLOWNET			= 67108864;
		private const int AP_REPLACE			= 134217728;

		/// <summary>
		/// Bit values within RemoteClientFlags; the local and remote DP properties each own a
		/// disjoint subset of them.
		/// </summary>
		private const int BIT_BATTERY_POWER = 1;
		private const int BIT_RUN_FROM_CD = 2;
		private const int BIT_DOWNLOAD_FROM_CD = 4;
		private const int BIT_RUN_FROM_LOCAL_DISPPOINT = 8;
		private const int BIT_DOWNLOAD_FROM_LOCAL_DISPPOINT = 16;
		private const int BIT_DONT_RUN_NO_LOCAL_DISPPOINT = 32;
		private const int BIT_DOWNLOAD_FROM_REMOTE_DISPPOINT = 64;
		private const int BIT_RUN_FROM_REMOTE_DISPPOINT = 128;

		/// <summary>
		/// Each mask is the complement of the bits its property controls, so AND-ing with it clears
		/// only those bits.
		/// </summary>
		private const int c_LocalDPFlagsMask = ~(BIT_RUN_FROM_LOCAL_DISPPOINT | BIT_DOWNLOAD_FROM_LOCAL_DISPPOINT);
		private const int c_RemoteDPFlagsMask = ~(BIT_DONT_RUN_NO_LOCAL_DISPPOINT | BIT_DOWNLOAD_FROM_REMOTE_DISPPOINT | BIT_RUN_FROM_REMOTE_DISPPOINT);
		#endregion

		#region Private fields
		private SMSProvider m_oProvider = null;
		private SMSAdvertisementInstancePermissions m_oSecurity = null;

		private bool m_bLazyPropertiesLoaded = false;
		/// <summary>
		/// Created once and reused; LoadLazyProperties clears it before refilling, so callers
		/// holding a reference see the reloaded list.
		/// </summary>
		private SMSScheduleTokenCollection m_cAssignedSchedules = new SMSScheduleTokenCollection();

		private bool m_bAssignedScheduleEnabled = false;
		private bool m_bAssignedScheduleIsGMT = false;
		private bool m_bExpirationTimeEnabled = false;
		private bool m_bExpirationTimeIsGMT = false;
		private bool m_bPresentTimeEnabled = false;
		private bool m_bPresentTimeIsGMT = false;
		#endregion

		#region Public non-editable fields
		private string m_sAdvertisementID;
		#endregion
		public string AdvertisementName;
		public SMSProgram Program;
		public SMSCollection Collection;
		public int AdvertFlags;
		public string Comment;
		public int DeviceFlags;
		public System.DateTime ExpirationTime;
		public string HierarchyPath;
		public bool IncludeSubCollections;
		public System.DateTime PresentTime;
		public AdvertisementPriorities Priority;
		public int RemoteClientFlags;
		public int TimeFlags;
	}
}
