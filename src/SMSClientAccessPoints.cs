using System;
using System.Collections;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// A collection of Client Access Point objects
	/// </summary>
	public class SMSClientAccessPoints : IEnumerable
	{
		private SMSSiteSettings m_oSiteSettings = null;

		internal SMSClientAccessPoints(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
		}

		/// <summary>
		/// Makes an object representing a sms client access point.
		/// Keep this object alive because the WMI object reference(SMS_SCI_SysResUse) associated with
		/// this Client Access Point is kept alive throughout the life of this object.
		/// </summary>
		/// <param name="eSiteSystemType">Type of site system</param>
		/// <param name="sName">Machine name or FQDN, or NetworkPath for fileservers</param>
		/// <returns></returns>
		public SMSClientAccessPoint Create(SiteSystemTypes eSiteSystemType, string sName)
		{
			// Creating an access point also creates the matching site system first.
			return new SMSClientAccessPoint(m_oSiteSettings, eSiteSystemType, sName);
		}

		/// <summary>
		/// Deletes a client access point
		/// </summary>
		/// <param name="oClientAccessPoint"></param>
		public void Delete(SMSClientAccessPoint oClientAccessPoint)
		{
			// The access point deletes itself, which also commits the site settings.
			oClientAccessPoint.Delete();
		}

		/// <summary>
		/// Gets an enumerator objct that enumerates over all client access points
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			ArrayList alCAP = new ArrayList();
			// The site code is put into the query without escaping. Only entries with the access
			// point role name for this site are returned.
			string sQuery = "SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\"" + m_oSiteSettings.SiteCode + "\" AND RoleName=\"SMS Client Access Point\"";
			ManagementObjectCollection moCAPs = m_oSiteSettings.Connection.ExecuteQuery(sQuery, m_oSiteSettings.Context);

			foreach(ManagementObject moCAP in moCAPs)
				alCAP.Add(new SMSClientAccessPoint(m_oSiteSettings, moCAP));

			return alCAP.GetEnumerator();
		}
	}

	/// <summary>
	/// This class models a Client Access Point
	/// </summary>
	public class SMSClientAccessPoint
	{
		private SiteSystemTypes m_eType;
		private string m_sNetworkOSPath, m_sWMIRelPath, m_sNALPath;
		private SMSSiteSettings m_oSiteSettings = null;

		/// <summary>
		/// The site settings object with which this object/connection was created.
		/// </summary>
		public SMSSiteSettings OwnerSite {get{return m_oSiteSettings;}}

		/// <summary>
		/// The site system type of this client access point(SiteSystemTypes.WindowsNTServer, SiteSystemTypes.FileServer, SiteSystemTypes.WindowsNTServer)
		/// </summary>
		public SiteSystemTypes SiteSystemType{get	{return m_eType;	}	}

		/// <summary>
		/// The site code of this SMS site
		/// </summary>
		public string SiteCode{get	{return m_oSiteSettings.SiteCode;	}	}

		/// <summary>
		/// The WMI namespace relative path to the SMS_SCI_SysResUse object for this client access point
		/// e.g., SMS_SCI_SysResUse(RoleNameA="SMS Client Access Point",NALPathA="[\444[DeliveryPointName]2344]SERVER01",SiteCodeA="PS2")
		/// </summary>
		public string WMIRelPath{get	{return m_sWMIRelPath;	}	}

		/// <summary>
		/// The NAL path for this client access point. This is the same path as the one embedded into the WMIRelPath
		/// </summary>
		public string NALPath{get	{return m_sNALPath;	}	}


		/// <summary>
		/// The Display name
		/// </summary>
		public string DisplayName
		{
			get
			{
				// For a Windows server the NetworkOSPath begins with a two-character prefix, which
				// is cut off here. Other types show the full path. A path shorter than two
				// characters throws.
				if (m_eType == SiteSystemTypes.WindowsNTServer) return m_sNetworkOSPath.Substring(2);
				else return m_sNetworkOSPath;
			}
		}

		/// <summary>
		/// The machine name of this site system
		/// </summary>
		public string MachineName
		{
			get
			{
				// The two leading characters are dropped, and anything after the next backslash is
				// cut off. For example, "\\SERVER01\share" gives "SERVER01".
				string sMachineName = m_sNetworkOSPath.Substring(2);
				if (sMachineName.IndexOf("\\") >= 0) sMachineName = sMachineName.Substring(0,sMachineName.IndexOf("\\"));
				return sMachineName;
			}
		}

		/// <summary>
		/// The site system object associated with this client access point
		/// </summary>
		public SMSSiteSystem SiteSystem
		{
			get
			{
				string sQuery;
				ManagementObjectCollection moCAPs;
				// The site system is found by the same NAL path with the site system role name.
				// Null is returned if there is none, and a new wrapper is built on each read.
				sQuery = "SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\"" + SiteCode + "\" AND NALPath=\"" + SDKHelper.EscapeWMIString(m_sNALPath) + "\" AND RoleName=\"SMS Site System\"";
				moCAPs = m_oSiteSettings.Connection.ExecuteQuery(sQuery,m_oSiteSettings.Context);
				foreach(ManagementObject moSiteSystem in moCAPs)
					return new SMSSiteSystem(m_oSiteSettings, moSiteSystem);

				return null;
			}
		}

		internal SMSClientAccessPoint(SMSSiteSettings oSiteSettings, SiteSystemTypes eSiteSystemType, string sName)
		{
			m_oSiteSettings = oSiteSettings;
			m_eType = eSiteSystemType;

			// this activates the SMS_SiteSystemRole class if not present already
			SMSSiteSystem oSiteSystem = m_oSiteSettings.SiteSystems.Create(eSiteSystemType, sName);

			ManagementObject moCAP = SDKHelper.CreateSysResUse(oSiteSettings, eSiteSystemType, sName, "SMS Client Access Point");
			// Both paths are read before Put, from the object that the helper prepared.
			m_sNetworkOSPath = (string)moCAP.GetPropertyValue("NetworkOSPath");
			m_sNALPath = (string)moCAP.GetPropertyValue("NALPath");
			// The relative path returned by Put is kept, so that Delete can later address this
			// exact entry.
			m_sWMIRelPath = moCAP.Put(new PutOptions(m_oSiteSettings.Context)).RelativePath;
			// AutoCommit runs after the Put, so the change is committed together with the site
			// settings.
			m_oSiteSettings.AutoCommit();
		}

		internal SMSClientAccessPoint(SMSSiteSettings oSiteSettings, ManagementObject oCAP)
		{
			m_oSiteSettings = oSiteSettings;
			// The type is worked out from NALType, so it follows the stored entry and not a value
			// given by the caller.
			m_eType = SDKHelper.GetSiteSystemTypeFromString((string)oCAP.GetPropertyValue("NALType"));
			m_sNetworkOSPath = (string)oCAP.GetPropertyValue("NetworkOSPath");
			m_sNALPath = (string)oCAP.GetPropertyValue("NALPath");
			m_sWMIRelPath = oCAP.Path.RelativePath;
		}

		/// <summary>
		/// Deletes this client access point. The ownerSite's object-model is discarded and a new SMS site settings must be reconstructed.
		/// </summary>
		public void Delete()
		{
			m_oSiteSettings.Connection.DeleteObject(m_sWMIRelPath,m_oSiteSettings.Context);
			// AutoCommit runs after the delete so that the removal reaches the site settings.
			m_oSiteSettings.AutoCommit();
		}

	}


}
