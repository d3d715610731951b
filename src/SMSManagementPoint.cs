using System.Collections;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// Represents a collection of SMS_MP objects implementing IEnumerable
	/// </summary>
	public class SMSManagementPoints : IEnumerable
	{
		/// <summary>
		/// Creates a new instance of the SMSManagementPoints class
		/// </summary>
		/// <param name="oSiteSettings">Site to search management points for</param>
		internal SMSManagementPoints(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
		}

		/// <summary>
		/// Creates a new management point from a NetBIOS machine name
		/// </summary>
		/// <param name="sName">NetBIOS name of the computer to create the management point from</param>
		/// <returns>An SMSManagementPoint object</returns>
		public SMSManagementPoint Create(string sName)
		{
			return new SMSManagementPoint(m_oSiteSettings, sName);
		}

		/// <summary>
		/// Deletes a management point from the site
		/// </summary>
		/// <param name="oManagementPoint">SMSManagementPoint object</param>
		public void Delete(SMSManagementPoint oManagementPoint)
		{
			oManagementPoint.Delete();
		}

		/// <summary>
		/// Gets an enumerator object to iterate the collection of SMS_MP objects
		/// </summary>
		/// <returns>An IEnumerator object</returns>
		public IEnumerator GetEnumerator()
		{
			// Create a new list object
			ArrayList oMPList = new ArrayList();

			// Find all SMS_SCI_SysResUse instances which are for management points
			ManagementObjectCollection oMPCol = m_oSiteSettings.Connection.ExecuteQuery(
				"SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\""+SDKHelper.EscapeWMIString(m_oSiteSettings.SiteCode)+"\" AND RoleName=\"SMS Management Point\"",m_oSiteSettings.Context);

			foreach(ManagementObject oMP in oMPCol)
				oMPList.Add(new SMSManagementPoint(m_oSiteSettings, oMP));

			// Return an enumerable list
			return oMPList.GetEnumerator();
		}

		private SMSSiteSettings m_oSiteSettings = null;
	}

	/// <summary>
	/// Represents an SMS_MP object
	/// </summary>
	public class SMSManagementPoint
	{
		#region Private fields
		private SMSSiteSettings m_oSiteSettings = null;
		#endregion

		#region Constructors and destructors
		internal SMSManagementPoint(SMSSiteSettings oSiteSettings, string sName)
		{
			// Store the object's parent SMSSiteSettings
			m_oSiteSettings = oSiteSettings;
			
			// Create a SMS_SiteSystem using the site system class to use as the base
			// for the new management point
			SMSSiteSystem oSiteSystem = m_oSiteSettings.SiteSystems.Create(SiteSystemTypes.WindowsNTServer, sName);

			// Create a new management point resource use instance
			ManagementObject oMP = SDKHelper.CreateSysResUse(oSiteSettings, SiteSystemTypes.WindowsNTServer, sName, "SMS Management Point");

			// Keep keys around
			m_sNetworkOSPath = (string)oMP.GetPropertyValue("NetworkOSPath");
			m_sNALPath = (string)oMP.GetPropertyValue("NALPath");

			// Store the object to the database
			m_sWMIRelPath = oMP.Put(new PutOptions(m_oSiteSettings.Context)).RelativePath;

			// Store the site control file
			m_oSiteSettings.AutoCommit();
		}

		internal SMSManagementPoint(SMSSiteSettings oSiteSettings, ManagementObject oMP)
		{
			// Store the object's parent SMSSiteSettings
			m_oSiteSettings = oSiteSettings;

			// Get the vital keys out and store them locally
			m_sNetworkOSPath = (string)oMP.GetPropertyValue("NetworkOSPath");
			m_sNALPath = (string)oMP.GetPropertyValue("NALPath");
			// The relative path is kept so Delete can remove the entry without another lookup.
			m_sWMIRelPath = oMP.Path.RelativePath;
		}
		#endregion

		/// <summary>
		/// Deletes the current object
		/// </summary>
		public void Delete()
		{
			m_oSiteSettings.Connection.DeleteObject(m_sWMIRelPath, m_oSiteSettings.Context);

			// Store the site control file
			m_oSiteSettings.AutoCommit();
		}

		public SMSSiteSettings OwnerSite
		{
			get
			{
				return m_oSiteSettings;
			}
		}

		public string SiteCode
		{
			get
			{
				return m_oSiteSettings.SiteCode;
			}
		}

		public string WMIRelPath
		{
			get
			{
				return m_sWMIRelPath;
			}
		}

		public string NALPath
		{
			get
			{
				return m_sNALPath;
			}
		}

		public string DisplayName
		{
			get
			{
				return MachineName;
			}
		}

		public string MachineName
		{
			get
			{
				// Strips the first two characters of NetworkOSPath; for example "\\SERVER01"
				// yields "SERVER01".
				return m_sNetworkOSPath.Substring(2);
			}
		}

		public SMSSiteSystem SiteSystem
		{
			get
			{
				// Resolve remote query to get SMS Site System
				string sQuery = "SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\"" + SDKHelper.EscapeWMIString(SiteCode) + "\" AND NALPath=\"" + SDKHelper.EscapeWMIString(m_sNALPath) + "\" AND RoleName=\"SMS Site System\"";

				// Execute the search in the SMS Provider
				ManagementObjectCollection oCol = m_oSiteSettings.Connection.ExecuteQuery(sQuery, m_oSiteSettings.Context);

				// Loop through the results, although there should be only one returned
				foreach(ManagementObject oMgmtSiteSystem in oCol)
					return new SMSSiteSystem(m_oSiteSettings, oMgmtSiteSystem);

				// Default to not having a result
				return null;
			}
		}

		private string m_sNetworkOSPath;
		private string m_sWMIRelPath;
		private string m_sNALPath;
	}
}
