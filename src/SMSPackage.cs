/*
 * Wraps one SMS_Package instance reached through the provider connection. Load copies its WMI
 * properties into public fields, and Save fetches the instance again by PackageID, writes the
 * fields back and puts it. RefreshSchedule is loaded lazily, either during construction or by a
 * second fetch on first access. The Programs, DistributionPoints, AccessAccounts and Security
 * objects are built on first access and then cached. Delete and UpdateDistributionPoints act
 * directly on the stored instance identified by PackageID.
 */
using System;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	public class SMSPackage
	{
		private SMSProvider m_oProvider = null;
		private String m_sPackageID;

		public SMSProvider Provider { get { return m_oProvider; } }
		public String PackageID { get { return m_sPackageID; } }

		public String Name;
		public String Version;
		public String Manufacturer;
		public String Language;
		public String Description;
		public bool UseCompressedSource;
		public String PkgSourcePath;
		public PackageShareTypes ShareType;
		public String ShareName;
		public bool ForcedDisconnectEnabled;
		public int ForcedDisconnectDelay;
		public int ForcedDisconnectNumRetries;
		public string PreferredAddressType;
		public bool IgnoreAddressSchedule;
		public string MIFFileName;
		public string MIFName;
		public string MIFPublisher;
		public string MIFVersion;
		public int PkgFlags;
		public PackagePriorityLevels Priority;

		private String m_sStoredPkgPath;
		public String StoredPkgPath { get { return m_sStoredPkgPath; } }
		private int m_iStoredPkgVersion;
		public int StoredPkgVersion { get { return m_iStoredPkgVersion; } }
		private DateTime m_dLastRefreshTime;
		public DateTime LastRefreshTime { get { return m_dLastRefreshTime; } }
		private DateTime m_dSourceDate;
		public DateTime SourceDate { get { return m_dSourceDate; } }
		private String m_sSourceSite;
		public String SourceSite { get { return m_sSourceSite; } }
		private int m_iSourceVersion;
		public int SourceVersion { get { return m_iSourceVersion; } }

		// Lazy properties data members

		private bool m_bLazyPropertiesLoaded = false;
		/// <summary>
		/// Filled only by LoadLazyProperties; m_bLazyPropertiesLoaded tells whether this value
		/// reflects the stored package yet.
		/// </summary>
		private SMSScheduleToken m_oRefreshSchedule = null;


		// Subordinate object data members

		private SMSPrograms m_oPrograms = null;
		private SMSPackageDistributionPoints m_oDistributionPoints = null;
		private SMSPackageAccessAccounts m_oAccessAccounts = null;
		private SMSPackageInstancePermissions m_oSecurity = null;


		// Retrieve properties data members

		public SMSScheduleToken RefreshSchedule 
		{
			get 
			{ 
				EnsureLazyPropertiesLoaded();
				return m_oRefreshSchedule; 
			}
			set
			{
				// The lazy load runs first, so it cannot later replace the value set here.
				EnsureLazyPropertiesLoaded();
				m_oRefreshSchedule = value;
			}
		}

		public SMSPrograms Programs 
		{ 
			get 
			{ 
				// Each subordinate object is created on first access, bound to this package, and
				// reused on later accesses.
				if (m_oPrograms == null) m_oPrograms = new SMSPrograms(m_oProvider, this);
				return m_oPrograms; 
			}
		}

		public SMSPackageDistributionPoints DistributionPoints 
		{ 
			get 
			{ 
				if (m_oDistributionPoints == null) m_oDistributionPoints = new SMSPackageDistributionPoints(m_oProvider, this);
				return m_oDistributionPoints; 
			}
		}

		public SMSPackageAccessAccounts AccessAccounts 
		{ 
			get 
			{ 
				if (m_oAccessAccounts == null) m_oAccessAccounts = new SMSPackageAccessAccounts(this);
				return m_oAccessAccounts; 
			}
		}

		public SMSPackageInstancePermissions Security
		{
			get
			{
				if (m_oSecurity == null) m_oSecurity = new SMSPackageInstancePermissions(m_oProvider, m_sPackageID);
				return m_oSecurity;
			}
		}

		public bool UseCustomMIFSettings
		{
			get
			{
				// Bit 29 fits in a positive int, so the masked value is either 0 or 0x20000000 and
				// the greater-than-zero test is exact.
				return ((PkgFlags & USE_SPECIAL_MIF) > 0);
			}
			set
			{
				if (value == true)
  				  PkgFlags = PkgFlags | USE_SPECIAL_MIF;
				else
				{
				  // 4294967295 minus 0x20000000 is 0xDFFFFFFF, a mask with every bit set except
				  // the MIF bit, so PkgFlags 0x20000001 becomes 0x00000001. The cast back to int
				  // reinterprets the bits, so the sign bit is kept.
				  uint lFlags = 4294967295u - (uint) USE_SPECIAL_MIF;
				  PkgFlags = PkgFlags & (int)(lFlags);
				}			  
			}
		}




		// Constructors

		const int USE_SPECIAL_MIF  = 0x20000000;

		internal SMSPackage(SMSProvider oProvider, String sPackageName)
		{
			m_oProvider = oProvider;
			
			// Only Name and ShareType are set before the first Put.
			ManagementObject oPackage = m_oProvider.Connection.CreateInstance("SMS_Package");
			
			oPackage.SetPropertyValue("Name", sPackageName);
			oPackage.SetPropertyValue("ShareType", 1u); // CommonShare
			
			// Put returns the path of the created instance, and that path is used to read the
			// instance back.
			string sRelPath = oPackage.Put(new PutOptions(m_oProvider.Context)).RelativePath;

			// Re-reading the stored object supplies PackageID, which Load must set before any lazy
			// load, Save or Delete can find the package.
			oPackage = m_oProvider.Connection.GetObject(sRelPath, m_oProvider.Context);

			// The lazy properties are taken from this fresh object, so no second fetch is needed
			// later.
			Load(oPackage, true);
		}

		/// <summary>
		/// bHasLazyProperties tells whether oPackage already carries RefreshSchedule; when it is
		/// false, the schedule is fetched on first use.
		/// </summary>
		internal SMSPackage(SMSProvider oProvider, ManagementObject oPackage, bool bHasLazyProperties)
		{
			m_oProvider = oProvider;
			
			Load(oPackage, bHasLazyProperties);
		}

		internal SMSPackage(SMSProvider oProvider, ManagementObject oPackage) : this(oProvider, oPackage, false) {}


		void LoadLazyProperties(ManagementObject oPackage)
		{
			// RefreshSchedule

			Object oSchedule = oPackage.GetPropertyValue("RefreshSchedule");
			// RefreshSchedule is an array of schedule tokens and only its first element is read; a
			// null or non-array value leaves the schedule null.
			if ((oSchedule != null) && (oSchedule.GetType().IsArray))
			{
				ManagementBaseObject[] aoArray = (ManagementBaseObject[]) oSchedule;
				m_oRefreshSchedule = SMSScheduleToken.ReadFromWMIToken(aoArray[0]); 
			}
			else
				m_oRefreshSchedule = null;

			// Do not forget this ...
			m_bLazyPropertiesLoaded = true;
		}

		void EnsureLazyPropertiesLoaded()
		{
			// Runs at most one fetch per package object, because LoadLazyProperties sets the flag
			// and later calls then return immediately.
			if (m_bLazyPropertiesLoaded == false) 
			{
				// Get the package directly
				// Must always succeed since the package is guaranteed to exist

				string sRelPath = "SMS_Package.PackageID=\"" + m_sPackageID + "\"";

				ManagementObject oPackage  = m_oProvider.Connection.GetObject(sRelPath, m_oProvider.Context);

				// Load lazy properties

				LoadLazyProperties(oPackage);
			}		
		}
		
		void Load(ManagementObject oPackage, bool bHasLazyProperties)
		{
			// Package info

			m_sPackageID = (String) oPackage.GetPropertyValue("PackageID");
			Name =  (String) oPackage.GetPropertyValue("Name");
			Version = (String) oPackage.GetPropertyValue("Version");
			Manufacturer = (String) oPackage.GetPropertyValue("Manufacturer");
			Language = (String) oPackage.GetPropertyValue("Language");
			Description = (String) oPackage.GetPropertyValue("Description");

			// Reading optional properties
			
			uint iSourceFlags = (uint) oPackage.GetPropertyValue("PkgSourceFlag");
			PkgSourcePath = (String) oPackage.GetPropertyValue("PkgSourcePath");
			// Only flag 3 sets UseCompressedSource; for any other flag it keeps its default of
			// false. Save maps the flag in the other direction.
			if (iSourceFlags == (uint) 3)
				UseCompressedSource = true;

			// Distribution Point Settings

			ShareName = (String) oPackage.GetPropertyValue("ShareName");
			// Any ShareType value other than CommonShare is treated as CustomShare.
			int iShareType = (int) (uint) oPackage.GetPropertyValue("ShareType");
			if (iShareType == (int) PackageShareTypes.CommonShare)
				ShareType = PackageShareTypes.CommonShare;
			else
				ShareType = PackageShareTypes.CustomShare;

			ForcedDisconnectEnabled = (bool) oPackage.GetPropertyValue("ForcedDisconnectEnabled");
			ForcedDisconnectDelay = Convert.ToInt32(oPackage.GetPropertyValue("ForcedDisconnectDelay"));
			ForcedDisconnectNumRetries = Convert.ToInt32(oPackage.GetPropertyValue("ForcedDisconnectNumRetries"));
			// Unknown or mixed-case sender names map to Standard, and the enum name is stored.
			// Save turns this name back into the sender string with AddressTypeToString.
			PreferredAddressType = (StringToAddressType((String) oPackage.GetPropertyValue("PreferredAddressType")).ToString());
			IgnoreAddressSchedule = (bool) oPackage.GetPropertyValue("IgnoreAddressSchedule");

			// Misc general settings

			Priority = (PackagePriorityLevels) (int) (uint) oPackage.GetPropertyValue("Priority");

			//  Custom MIF info
			
			MIFFileName = (String) oPackage.GetPropertyValue("MIFFileName");
			MIFName = (String) oPackage.GetPropertyValue("MIFName");
			MIFPublisher = (String) oPackage.GetPropertyValue("MIFPublisher");
			MIFVersion = (String) oPackage.GetPropertyValue("MIFVersion");
			

			// PkgFlags carries the MIF bit that UseCustomMIFSettings reads and sets.
			PkgFlags = Convert.ToInt32(oPackage.GetPropertyValue("PkgFlags"));
		
				
			// Package history

			m_dLastRefreshTime = SDKHelper.ConvertSMSTimeToDateTime((String) oPackage.GetPropertyValue("LastRefreshTime"));
			m_sStoredPkgPath = (String) oPackage.GetPropertyValue("StoredPkgPath");
			m_iStoredPkgVersion = Convert.ToInt32(oPackage.GetPropertyValue("StoredPkgVersion"));
			m_dSourceDate = SDKHelper.ConvertSMSTimeToDateTime((String) oPackage.GetPropertyValue("SourceDate"));
			m_sSourceSite = (String) oPackage.GetPropertyValue("SourceSite");
			m_iSourceVersion = Convert.ToInt32(oPackage.GetPropertyValue("SourceVersion"));

			// Lazy properties

			if (bHasLazyProperties) LoadLazyProperties(oPackage);
		}

		/// <summary>
		/// The inverse of StringToAddressType: Standard, and any value not listed, gives
		/// SMS_LAN_SENDER.
		/// </summary>
		private string AddressTypeToString(AddressTypes eAddressType)
		{
			string sAddressType = "SMS_LAN_SENDER";
			switch(eAddressType)
			{
				case AddressTypes.AsynchronousRAS:
				  sAddressType = "SMS_ASYNC_RAS_SENDER";
				  break;
				case AddressTypes.ISDNRAS:
				  sAddressType = "SMS_ISDN_RAS_SENDER";
				  break;
				case AddressTypes.X25RAS:
				  sAddressType = "SMS_X25_RAS_SENDER";
				  break;				
				case AddressTypes.SNARAS:
				  sAddressType = "SMS_SNA_RAS_SENDER";
				  break;								
				case AddressTypes.Courier:
				  sAddressType = "SMS_COURIER_SENDER";
				  break;								
			}
			return sAddressType;
		}

		private AddressTypes StringToAddressType(string sAddressType)
		{
			AddressTypes eAddressType = AddressTypes.Standard;
			
			// Uppercasing makes the match case-insensitive, so sms_courier_sender gives Courier.
			// Any other text, SMS_LAN_SENDER included, gives Standard.
			switch (sAddressType.ToUpper())
			{
				case "SMS_ASYNC_RAS_SENDER":
				  eAddressType = AddressTypes.AsynchronousRAS;
				  break;
				case "SMS_ISDN_RAS_SENDER":
				  eAddressType = AddressTypes.ISDNRAS;
				  break;
				case "SMS_X25_RAS_SENDER":
				  eAddressType = AddressTypes.X25RAS;
				  break;				
				case "SMS_SNA_RAS_SENDER":
				  eAddressType = AddressTypes.SNARAS;
				  break;								
				case "SMS_COURIER_SENDER":
				  eAddressType = AddressTypes.Courier;
				  break;								
			}
			return eAddressType;
		}




		// Save package

		public void Save()
		{
			// Get the ManagementObject

			String sRelPath = "SMS_Package.PackageID=\"" + m_sPackageID + "\"";

			// Save starts from the stored instance, so any property not set below keeps its stored
			// value.
			ManagementObject oPackage  = m_oProvider.Connection.GetObject(sRelPath, m_oProvider.Context);
			
			// Set package properties
			
			oPackage.SetPropertyValue("Description", Description);
			oPackage.SetPropertyValue("ForcedDisconnectDelay", ForcedDisconnectDelay);
			oPackage.SetPropertyValue("ForcedDisconnectEnabled", ForcedDisconnectEnabled);
			oPackage.SetPropertyValue("ForcedDisconnectNumRetries", ForcedDisconnectNumRetries);
			oPackage.SetPropertyValue("IgnoreAddressSchedule", IgnoreAddressSchedule);
			oPackage.SetPropertyValue("Language", Language);
			oPackage.SetPropertyValue("Manufacturer", Manufacturer);
			oPackage.SetPropertyValue("MIFFileName", MIFFileName);
			oPackage.SetPropertyValue("MIFName", MIFName);
			oPackage.SetPropertyValue("MIFPublisher", MIFPublisher);
			oPackage.SetPropertyValue("MIFVersion", MIFVersion);
			oPackage.SetPropertyValue("Name", Name);
			oPackage.SetPropertyValue("PkgFlags", PkgFlags);
			oPackage.SetPropertyValue("PkgSourcePath", PkgSourcePath);
			// PreferredAddressType must hold an AddressTypes name such as Courier. Enum.Parse is
			// case-sensitive here and throws ArgumentException for any other text, before the Put,
			// so nothing is written.
			oPackage.SetPropertyValue("PreferredAddressType", AddressTypeToString((AddressTypes) Enum.Parse(typeof(AddressTypes), PreferredAddressType)));
			oPackage.SetPropertyValue("Priority", (uint) Priority);
			oPackage.SetPropertyValue("ShareName", ShareName);
			oPackage.SetPropertyValue("ShareType", (uint) ShareType);
			oPackage.SetPropertyValue("Version", Version);

			// Flag 1 is written for an empty or null source path whatever UseCompressedSource
			// says, so a compressed package without a path reads back as not compressed.
			uint iSourceFlags = 0;
			// If PkgSourcePath is empty then specify the OnlySourceCD option
			if (String.IsNullOrEmpty(PkgSourcePath))
				iSourceFlags = 1; // PkgSourceFlag enum defined in wbemidl.h
			else
			{
				if (UseCompressedSource == false)
					iSourceFlags = 2; // PkgSourceFlag enum defined in wbemidl.h
				else
					iSourceFlags = 3;
			}
			oPackage.SetPropertyValue("PkgSourceFlag", iSourceFlags);

			// RefreshSchedule

			if (RefreshSchedule == null)
			{
				// Note : SMS crashes if we try to set the prop value to an empty array
				oPackage.SetPropertyValue("RefreshSchedule", null);
			}
			else
			{
				// Reading RefreshSchedule above triggers the lazy load if needed, so an untouched
				// schedule is written back as it was stored. A set schedule is sent as a
				// one-element token array, the form that LoadLazyProperties reads.
				ManagementObject[] aoRefreshSchedule = new ManagementObject[1];
				aoRefreshSchedule[0] = RefreshSchedule.GetWMIToken(m_oProvider.Connection);

				oPackage.SetPropertyValue("RefreshSchedule", aoRefreshSchedule);
			}


			// Save the package

			oPackage.Put(new PutOptions(m_oProvider.Context));
		}

		/// <summary>
		/// Deletes the stored instance by PackageID; the fields of this object stay as they were.
		/// </summary>
		public void Delete()
		{
			string sRelPath = "SMS_Package.PackageID=\"" + m_sPackageID + "\"";

			m_oProvider.Connection.DeleteObject(sRelPath, m_oProvider.Context);
		}

		
		/// <summary>
		/// Schedules a refresh of all distribution points. This method is asynchronous and non-blocking, 
		/// progress and completion is reported in the SMS Event Viewer.
		/// </summary>
		/// <remarks>Use SMSPackageDistributionPoint.Refresh to refresh specific distribution points</remarks>
		
		public void UpdateDistributionPoints()
		{
			String sRelPath = "SMS_Package.PackageID=\"" + m_sPackageID + "\"";

			ManagementObject oPackage  = m_oProvider.Connection.GetObject(sRelPath, m_oProvider.Context);
			ManagementBaseObject oInputParam = oPackage.GetMethodParameters("RefreshPkgSource");

			// No input parameters are passed, and the infinite timeout keeps the client from
			// giving up while it waits for the provider's reply.
			ManagementBaseObject oResult = oPackage.InvokeMethod("RefreshPkgSource", null, 
														new InvokeMethodOptions(m_oProvider.Context, ManagementOptions.InfiniteTimeout));
		}

	}


	
}
