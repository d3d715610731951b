/*
 * Lists, creates and deletes distribution-point role records for one site and exposes their
 * settings. These records are SMS_SCI_SysResUse instances whose RoleName is SMS Distribution
 * Point. Creating one first registers the site system through SiteSystems and then writes the role
 * instance. Every write ends with AutoCommit on the site settings. Each wrapper keeps only paths,
 * so BITSEnabled fetches the live object on every get and set.
 */
using System;
using System.Collections;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	public class SMSDistributionPoints : IEnumerable
	{
		private SMSSiteSettings m_oSiteSettings = null;
		internal SMSDistributionPoints(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
		}

		public SMSDistributionPoint Create(SiteSystemTypes eSiteSystemType, String sName)
		{
			return new SMSDistributionPoint(m_oSiteSettings, eSiteSystemType, sName);
		}

		public void Delete(SMSDistributionPoint oDistributionPoint)
		{
			oDistributionPoint.Delete();
		}

		/// <summary>
		/// Runs a fresh query on every call and returns an enumerator over a snapshot list, so
		/// later creates or deletes do not appear in it.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			ArrayList alDPs = new ArrayList();

			ManagementObjectCollection oDPs = m_oSiteSettings.Connection.ExecuteQuery("SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\"" + SDKHelper.EscapeWMIString(m_oSiteSettings.SiteCode) + "\" AND RoleName=\"SMS Distribution Point\"", m_oSiteSettings.Context);
			foreach (ManagementObject oDP in oDPs)
				alDPs.Add(new SMSDistributionPoint(m_oSiteSettings, oDP));

			return alDPs.GetEnumerator();
		}
	}

	public class SMSDistributionPoint
	{
		private SiteSystemTypes m_eType;
		private String m_sNetworkOSPath;
		private String m_sWMIRelPath;
		private String m_sNALPath;

		public SMSSiteSettings OwnerSite
		{
			get { return m_oSiteSettings; }
		}

		public SiteSystemTypes SiteSystemType
		{
			get { return m_eType; }
		}

		public String SiteCode
		{
			get { return m_oSiteSettings.SiteCode; }
		}

		public String WMIRelPath
		{
			get { return m_sWMIRelPath; }
		}

		public String NALPath
		{
			get { return m_sNALPath; }
		}

		/// <summary>
		/// For the server type, strips the first two characters, so \\SRV gives SRV. A share keeps
		/// its full path.
		/// </summary>
		public String DisplayName
		{
			get
			{
				if (m_eType == SiteSystemTypes.WindowsNTServer)
					return m_sNetworkOSPath.Substring(2);
				else
					return m_sNetworkOSPath;
			}
		}

		/// <summary>
		/// Drops the first two characters and cuts at the next backslash, so \\SRV\SHARE gives SRV.
		/// The path must have at least two characters.
		/// </summary>
		public String MachineName
		{
			get
			{
				String sResult = m_sNetworkOSPath.Substring(2);
				if (sResult.IndexOf("\\") >= 0)
					sResult = sResult.Substring(0, sResult.IndexOf("\\"));
				return sResult;
			}
		}

		/// <summary>
		/// Finds the SMS Site System role record with the same site code and NAL path. Returns a
		/// wrapper for the first match, or null when there is none.
		/// </summary>
		public SMSSiteSystem SiteSystem
		{
			get
			{
				String sQuery =
					"SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\"" +
					SDKHelper.EscapeWMIString(SiteCode) +
					"\" AND NALPath=\"" +
					SDKHelper.EscapeWMIString(m_sNALPath) +
					"\" AND RoleName=\"SMS Site System\"";
				ManagementObjectCollection oObjs = m_oSiteSettings.Connection.ExecuteQuery(sQuery, m_oSiteSettings.Context);
				foreach (ManagementObject oObj in oObjs)
					return new SMSSiteSystem(m_oSiteSettings, oObj);
				return null;
			}
		}

		private SMSSiteSettings m_oSiteSettings = null;

		/// <summary>
		/// Order matters here. The site system is created before the role record, the paths are
		/// read from the built instance before Put, and Put's relative path is stored for Delete
		/// and BITSEnabled.
		/// </summary>
		internal SMSDistributionPoint(SMSSiteSettings oSiteSettings, SiteSystemTypes eSiteSystemType, String sName)
		{
			m_oSiteSettings = oSiteSettings;
			m_eType = eSiteSystemType;

			m_oSiteSettings.SiteSystems.Create(eSiteSystemType, sName);

			// Now create the SMS_SCI_SysResUse
			ManagementObject oSysResUse = SDKHelper.CreateSysResUse(oSiteSettings, eSiteSystemType, sName, "SMS Distribution Point");

			m_sNetworkOSPath = (String)oSysResUse.GetPropertyValue("NetworkOSPath");
			m_sNALPath = (String)oSysResUse.GetPropertyValue("NALPath");
			m_sWMIRelPath = oSysResUse.Put(new PutOptions(m_oSiteSettings.Context)).RelativePath;

			m_oSiteSettings.AutoCommit();
		}

		/// <summary>
		/// Wraps an existing row without any query. An unrecognised NALType string becomes
		/// WindowsNTServer.
		/// </summary>
		internal SMSDistributionPoint(SMSSiteSettings oSiteSettings, ManagementObject oDistributionPoint)
		{
			m_oSiteSettings = oSiteSettings;
			m_eType = SDKHelper.GetSiteSystemTypeFromString((String)oDistributionPoint.GetPropertyValue("NALType"));
			m_sNetworkOSPath = (String)oDistributionPoint.GetPropertyValue("NetworkOSPath");
			m_sNALPath = (String)oDistributionPoint.GetPropertyValue("NALPath");
			m_sWMIRelPath = oDistributionPoint.Path.RelativePath;
		}

		public void Delete()
		{
			m_oSiteSettings.Connection.DeleteObject(m_sWMIRelPath, m_oSiteSettings.Context);
			m_oSiteSettings.AutoCommit();
		}

		/// <summary>
		/// Kept as an embedded property named BITS download on the role record, and only a stored
		/// Value of exactly 1 reads as true. The setter writes 1 or 0, then Puts the object, then
		/// calls AutoCommit.
		/// </summary>
		public bool BITSEnabled
		{
			get
			{
				ManagementObject oSysResUse = m_oSiteSettings.Connection.GetObject(m_sWMIRelPath, m_oSiteSettings.Context);

				ManagementBaseObject oProp = m_oSiteSettings.GetEmbeddedProperty(oSysResUse, "BITS download");
				if (oProp == null)
					return false; // default is off
				
				UInt32 iValue = (UInt32)oProp.GetPropertyValue("Value");
				return iValue == 1;
			}
			set
			{
				ManagementObject oSysResUse = m_oSiteSettings.Connection.GetObject(m_sWMIRelPath, m_oSiteSettings.Context);
				m_oSiteSettings.SetEmbeddedProperty(oSysResUse, "BITS download", value == true? 1 : 0, "", "");
				oSysResUse.Put(new PutOptions(m_oSiteSettings.Context));
				m_oSiteSettings.AutoCommit();
			}
		}
	}
}
