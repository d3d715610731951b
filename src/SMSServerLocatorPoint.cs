using System;
using System.Management;
using System.Collections;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// This class is the central repository of Server locator points. You
	/// can add new server locator points by calling the Create function, you
	/// can enumerate through the list of server locator points by using the
	/// foreach enumerate function, and you can remove a server locator point
	/// by calling the Delete function.
	/// </summary>
	public class SMSServerLocatorPoints : IEnumerable
	{
		private SMSSiteSettings m_oSiteSettings = null;

		internal SMSServerLocatorPoints(SMSSiteSettings oSiteSettings)
		{
			this.m_oSiteSettings = oSiteSettings;
		}

		/// <summary>
		/// Creates a new server locator point on a server with the UNC path of sName.
		/// </summary>
		/// <param name="sName">The UNC path of the server to add the server locator point on.
		/// For example, if the machine's name is "SMSTESTSERVER", then you would pass in
		/// "\\SMSTESTSERVER".
		/// </param>
		public SMSServerLocatorPoint Create(string sName)
		{
			// Creating the object also writes the role to the server and commits the site settings
			// right away.
			return (new SMSServerLocatorPoint(this.m_oSiteSettings, sName));
		}

		/// <summary>
		/// Removes the server locator point object instance from the collection, and 
		/// from the SMSDB.
		/// </summary>
		/// <param name="oServerLocatorPoint">The server locator point instance to remove.</param>
		public void Delete(SMSServerLocatorPoint oServerLocatorPoint)
		{
			oServerLocatorPoint.Delete();
		}
		
		/// <summary>
		/// Used to support the foreach enumeration facilities of the C# language.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			ArrayList oPointsList = new ArrayList();
			// Only the roles of this site are listed; each enumeration queries the server again
			// and takes a snapshot of the results.
			string sQuery = "SELECT * FROM SMS_SCI_SysResUse " +
				"WHERE SiteCode=\"" + this.m_oSiteSettings.SiteCode + "\" AND RoleName=\"SMS Server Locator Point\"";
			ManagementObjectCollection oPoints = this.m_oSiteSettings.Connection.ExecuteQuery(sQuery, this.m_oSiteSettings.Context);

			foreach (ManagementObject arrServerLocatorPoint in oPoints)
				oPointsList.Add(new SMSServerLocatorPoint(this.m_oSiteSettings, arrServerLocatorPoint));
			return oPointsList.GetEnumerator();
		}
	}

	/// <summary>
	/// This class represents a single server locator point.
	/// </summary>
	public class SMSServerLocatorPoint
	{
		/// <summary>
		/// This property gets the SiteSettings object associated with the site
		/// of the server locator point.
		/// </summary>
		public SMSSiteSettings OwnerSite
		{
			get { return this.m_oSiteSettings; }
		}

		/// <summary>
		/// This property gets the site code of the site that owns the server
		/// locator point.
		/// </summary>
		public string SiteCode
		{
			get { return this.m_oSiteSettings.SiteCode; }
		}

		/// <summary>
		/// This property gets the WMI relative path of the server locator point.
		/// This string is the path value to pass to SMSMethods.ObjectFromPath().
		/// </summary>
		public string WMIRelPath
		{
			get { return this.m_sWMIRelPath; }
		}

		/// <summary>
		/// This property gets the Name Address Location value that uniquely
		/// identifies the server locator point.
		/// </summary>
		public string NALPath
		{
			get { return this.m_sNALPath; }
		}

		private string m_sNetworkOSPath;
		private string m_sWMIRelPath;
		private string m_sNALPath;

		private SMSSiteSettings m_oSiteSettings = null;

		// Called by the SMSServerLocatorPoints.Create method
		internal SMSServerLocatorPoint(SMSSiteSettings oSiteSettings, string sName)
		{
			this.m_oSiteSettings = oSiteSettings;

			// A site system is created on the server before the locator role is added to it; the
			// object it returns is not kept.
			SMSSiteSystem oSiteSystem = this.m_oSiteSettings.SiteSystems.Create(SiteSystemTypes.WindowsNTServer, sName);
			ManagementObject oSysResUse =  SDKHelper.CreateSysResUse(oSiteSettings, 
				SiteSystemTypes.WindowsNTServer, sName, "SMS Server Locator Point");
			this.m_sNetworkOSPath = (string)oSysResUse.GetPropertyValue("NetworkOSPath");
			this.m_sNALPath = (string)oSysResUse.GetPropertyValue("NALPath");
			this.m_sWMIRelPath = oSysResUse.Put(new PutOptions(this.m_oSiteSettings.Context)).RelativePath;

			this.m_oSiteSettings.AutoCommit();
		}

		// Called by the SMSServerLocatorPoints enumerator function
		internal SMSServerLocatorPoint(SMSSiteSettings oSiteSettings, ManagementObject oSLP)
		{
			this.m_oSiteSettings = oSiteSettings;
			this.m_sNetworkOSPath = (string)oSLP.GetPropertyValue("NetworkOSPath");
			this.m_sNALPath = (string)oSLP.GetPropertyValue("NALPath");
			this.m_sWMIRelPath = oSLP.Path.RelativePath;
		}

		/// <summary>
		/// This property gets the machine name of the server locator point, that is,
		/// its UNC path without the leading backslashes.
		/// </summary>
		public string MachineName
		{
			// This assumes NetworkOSPath starts with two backslashes, for example "\\SERVER1"
			// gives "SERVER1"; a shorter path throws.
			get { return this.m_sNetworkOSPath.Substring(2); }
		}

		/// <summary>
		/// This property gets the display name of the server locator point, which
		/// is its machine name.
		/// </summary>
		public string DisplayName
		{
			get { return this.MachineName; }
		}

		/// <summary>
		/// Gets the site system that hosts the server locator point.
		/// </summary>
		public SMSSiteSystem SiteSystem
		{
			get 
			{ 
				String szQuery;
				szQuery = "SELECT * FROM SMS_SCI_SysResUse " +
					"WHERE SiteCode=\"" + this.SiteCode + "\" " +
					"AND NALPath=\"" + SDKHelper.EscapeWMIString(this.m_sNALPath) + "\" AND RoleName=\"SMS Site System\"";
				ManagementObjectCollection oSiteSystems = this.m_oSiteSettings.Connection.ExecuteQuery(szQuery, this.m_oSiteSettings.Context);

				// Only the first matching site system is returned, and null is returned when there
				// is none.
				foreach (ManagementObject oSiteSystem in oSiteSystems)
					return new SMSSiteSystem(this.m_oSiteSettings, oSiteSystem);
				return null;
			}
		}

		/// <summary>
		/// This function removes a server locator point object instance from its collection and
		/// from the SMSDB.
		/// </summary>
		public void Delete()
		{
			// The role is deleted by its relative path and the deletion is then committed to the
			// site settings.
			this.m_oSiteSettings.Connection.DeleteObject(this.m_sWMIRelPath, this.m_oSiteSettings.Context);
			this.m_oSiteSettings.AutoCommit();
		}
	}
}
