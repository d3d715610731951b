/*
 * Lists, creates and deletes site system records for one site, and reports or toggles the roles
 * placed on each system. Every record is a row of SMS_SCI_SysResUse reached through a shared
 * SMSSiteSettings, whose Connection, Context and SiteCode every query and write here uses.
 * SMSSiteSystems builds SMSSiteSystem wrappers either from rows found by query or by creating a
 * new row. Each wrapper keeps the row's NetworkOSPath and NALPath, and its role properties query
 * for rows with that same NALPath and a given RoleName. Writes made by the wrapper's constructor
 * and Delete are followed by AutoCommit on the settings object.
 */
using System;
using System.Collections;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	public class SMSSiteSystems : IEnumerable
	{
		// Private variables
		SMSSiteSettings m_oSiteSettings = null;

		// Private Functions
		internal SMSSiteSystems(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
		}

		// Public functions
		public SMSSiteSystem Create(SiteSystemTypes eSiteSystemType, string sName)
		{
			// The new row is written at once by the SMSSiteSystem constructor, so there is no
			// separate save step.
			return(new SMSSiteSystem(m_oSiteSettings, eSiteSystemType, sName));
		}

		public void Delete(SMSSiteSystem oSiteSystem)
		{
			oSiteSystem.Delete();
		}

		/// <summary>
		/// The query runs on every call and its results are copied into a new list, so each
		/// enumeration is a snapshot of that moment and later additions or deletions appear only on
		/// the next enumeration. Only rows whose RoleName is SMS Site System are returned, so role
		/// rows on the same server are not listed as extra systems.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			ArrayList arrSystems = new ArrayList();
			ManagementObjectCollection objSiteSystems = m_oSiteSettings.Connection.ExecuteQuery("SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\"" + m_oSiteSettings.SiteCode + "\" AND RoleName=\"SMS Site System\"", m_oSiteSettings.Context);
		
			foreach(ManagementObject oSiteSystem in objSiteSystems)
				arrSystems.Add(new SMSSiteSystem(m_oSiteSettings, oSiteSystem));
			
			return(arrSystems.GetEnumerator());
		}
	}

	/// <summary>
	/// The fields are read once at construction and never refreshed, so the role properties always
	/// query by the NALPath captured then.
	/// </summary>
	public class SMSSiteSystem
	{
		// Private Variables.
		private SiteSystemTypes m_eType;
		private SMSSiteSettings m_oSiteSettings = null;
		private string m_sNetworkOSPath;
		private string m_sWMIRelPath;
		private string m_sNALPath;

		// Public Properties.
		public SMSSiteSettings OwnerSite
		{
			get{return(m_oSiteSettings);}
		}
		public SiteSystemTypes SiteSystemType
		{
			get{return(m_eType);}
		}
		public string SiteCode
		{
			get{return(m_oSiteSettings.SiteCode);}
		}
		public string WMIRelPath
		{
			get{return(m_sWMIRelPath);}
		}
		public string NALPath
		{
			get{return(m_sNALPath);}
		}
		public string DisplayName
		{
			get
			{
				// For WindowsNTServer the first two characters are dropped, as in \\SERVER1 giving
				// SERVER1; other types return the stored path unchanged.
				if(m_eType == SiteSystemTypes.WindowsNTServer)
					return(m_sNetworkOSPath.Substring(2));
				else
					return(m_sNetworkOSPath);
			}
		}
		public string MachineName
		{
			get
			{
				// The first two characters are dropped and the result is cut at the first
				// backslash: \\SERVER1\SHARE gives SERVER1, and \\SERVER1 also gives SERVER1. This
				// applies to every type, and a path shorter than two characters throws
				// ArgumentOutOfRangeException.
				string sResult = m_sNetworkOSPath.Substring(2);
				if(sResult.IndexOf(@"\") >= 0) 
					sResult = sResult.Substring(0, sResult.IndexOf(@"\"));
				return(sResult);
			}
		}

		// Private functions.
		internal SMSSiteSystem(SMSSiteSettings oSiteSettings, SiteSystemTypes eSiteSystemType, string sName)
		{
			// Store off the site settings object.
			m_eType = eSiteSystemType;
			m_oSiteSettings = oSiteSettings;

			ManagementObject oSiteSystem = SDKHelper.CreateSysResUse(oSiteSettings, eSiteSystemType, sName, "SMS Site System");

			// Store off information that was returned from the site
			m_sNetworkOSPath = (string)oSiteSystem.GetPropertyValue("NetworkOSPath");
			m_sNALPath = (string)oSiteSystem.GetPropertyValue("NALPath");
			// NetworkOSPath and NALPath are read from the object CreateSysResUse returned before
			// it is saved. The path returned by Put then supplies the relative path.
			m_sWMIRelPath = oSiteSystem.Put(new PutOptions(m_oSiteSettings.Context)).RelativePath;

			// Commit the changes to the site.
			m_oSiteSettings.AutoCommit();
		}
		/// <summary>
		/// Wraps a row that already exists, such as one found by the enumeration query. Nothing is
		/// written and AutoCommit is not called.
		/// </summary>
		internal SMSSiteSystem(SMSSiteSettings oSiteSettings, ManagementObject oSiteSystem)
		{
			// Store off the site settings object.
			m_oSiteSettings = oSiteSettings;
			m_eType = SDKHelper.GetSiteSystemTypeFromString((string)oSiteSystem.GetPropertyValue("NALType"));

			// Store off information that was returned from the site
			m_sNetworkOSPath = (string)oSiteSystem.GetPropertyValue("NetworkOSPath");
			m_sNALPath = (string)oSiteSystem.GetPropertyValue("NALPath");
			m_sWMIRelPath = oSiteSystem.Path.RelativePath;
		}
	
		// Deletes the Site System
		public void Delete()
		{
			// There is no RoleName filter, so every row with this NALPath for the site is deleted.
			// That takes role rows on the same server, such as a distribution point, along with
			// the site system row.
			string sQuery = "SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\"" + SiteCode + "\" AND NALPath=\"" + SDKHelper.EscapeWMIString(m_sNALPath) + "\"";
			m_oSiteSettings.Connection.DeleteQueryResults(sQuery, m_oSiteSettings.Context);
			m_oSiteSettings.AutoCommit();
		}

		// Return a Distribution point on this Site System.
		public SMSDistributionPoint DistributionPoint
		{
			get
			{
				string sQuery = "SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\"" + SiteCode + "\" AND NALPath=\"" + SDKHelper.EscapeWMIString(m_sNALPath) + "\" AND RoleName=\"SMS Distribution Point\"";
				ManagementObjectCollection smses = m_oSiteSettings.Connection.ExecuteQuery(sQuery, m_oSiteSettings.Context);
				// Only the first matching row is returned, and null when the query finds none.
				// Each read queries the site again, so every IsDistributionPoint get costs one
				// query.
				foreach(ManagementObject sms in smses)
					return(new SMSDistributionPoint(m_oSiteSettings, sms));
				return(null);
			}
		}
		public bool IsDistributionPoint
		{
			get{return(DistributionPoint != null);}
			set
			{
				SMSDistributionPoint oDP = DistributionPoint;
				// Setting true when the role row already exists, or false when none exists,
				// changes nothing. Creation passes the site system type along with NetworkOSPath.
				if(value) // Create?
				{
					if(oDP == null)
						oDP = new SMSDistributionPoint(m_oSiteSettings, m_eType, m_sNetworkOSPath);
				}
				else // Delete?
				{
					if(oDP != null)
						oDP.Delete();
				}
			}
		}

		// Return a Client Access Point on this Site System.
		public SMSClientAccessPoint ClientAccessPoint
		{
			get
			{
				string sQuery = "SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\"" + SiteCode + "\" AND NALPath=\"" + SDKHelper.EscapeWMIString(m_sNALPath) + "\" AND RoleName=\"SMS Client Access Point\"";
				ManagementObjectCollection smses = m_oSiteSettings.Connection.ExecuteQuery(sQuery, m_oSiteSettings.Context);
				// Same lookup pattern as DistributionPoint, matched on RoleName SMS Client Access
				// Point.
				foreach(ManagementObject sms in smses)
					return(new SMSClientAccessPoint(m_oSiteSettings, sms));
				return(null);
			}
		}
		public bool IsClientAccessPoint
		{
			get{return(ClientAccessPoint != null);}
			set
			{
				SMSClientAccessPoint oClientAccessPoint = ClientAccessPoint;
				if(value) // Create?
				{
					if(oClientAccessPoint == null)
						oClientAccessPoint = new SMSClientAccessPoint(m_oSiteSettings, m_eType, m_sNetworkOSPath);
				}
				else // Delete?
				{
					if(oClientAccessPoint != null)
						oClientAccessPoint.Delete();
				}
			}
		}

		// Return a Server Locator Point on this Site System.
		public SMSServerLocatorPoint ServerLocatorPoint
		{
			get
			{
				string sQuery = "SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\"" + SiteCode + "\" AND NALPath=\"" + SDKHelper.EscapeWMIString(m_sNALPath) + "\" AND RoleName=\"SMS Server Locator Point\"";
				ManagementObjectCollection smses = m_oSiteSettings.Connection.ExecuteQuery(sQuery, m_oSiteSettings.Context);
				foreach(ManagementObject sms in smses)
					return(new SMSServerLocatorPoint(m_oSiteSettings, sms));
				return(null);
			}
		}
		public bool IsServerLocatorPoint
		{
			get{return(ServerLocatorPoint != null);}
			set
			{
				SMSServerLocatorPoint oServerLocatorPoint = ServerLocatorPoint;
				if(value) // Create?
				{
					// Unlike the distribution and client access points, this role, like the
					// management and reporting points below, is created from the network path
					// alone, without the site system type.
					if(oServerLocatorPoint == null)
						oServerLocatorPoint = new SMSServerLocatorPoint(m_oSiteSettings, m_sNetworkOSPath);
				}
				else // Delete?
				{
					if(oServerLocatorPoint != null)
						oServerLocatorPoint.Delete();
				}
			}
		}

		// Return a Management Point on this Site System.
		public SMSManagementPoint ManagementPoint
		{
			get
			{
				string sQuery = "SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\"" + SiteCode + "\" AND NALPath=\"" + SDKHelper.EscapeWMIString(m_sNALPath) + "\" AND RoleName=\"SMS Management Point\"";
				ManagementObjectCollection smses = m_oSiteSettings.Connection.ExecuteQuery(sQuery, m_oSiteSettings.Context);
				foreach(ManagementObject sms in smses)
					return(new SMSManagementPoint(m_oSiteSettings, sms));
				return(null);
			}
		}
		public bool IsManagementPoint
		{
			get{return(ManagementPoint != null);}
			set
			{
				SMSManagementPoint oManagementPoint = ManagementPoint;
				if(value) // Create?
				{
					if(oManagementPoint == null)
						oManagementPoint = new SMSManagementPoint(m_oSiteSettings, m_sNetworkOSPath);
				}
				else // Delete?
				{
					if(oManagementPoint != null)
						oManagementPoint.Delete();
				}
			}
		}

		// Return a Reporting Point on this Site System.
		public SMSReportingPoint ReportingPoint
		{
			get
			{
				string sQuery = "SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\"" + SiteCode + "\" AND NALPath=\"" + SDKHelper.EscapeWMIString(m_sNALPath) + "\" AND RoleName=\"SMS Reporting Point\"";
				ManagementObjectCollection smses = m_oSiteSettings.Connection.ExecuteQuery(sQuery, m_oSiteSettings.Context);
				foreach(ManagementObject sms in smses)
					return(new SMSReportingPoint(m_oSiteSettings, sms));
				return(null);
			}
		}
		public bool IsReportingPoint
		{
			get{return(ReportingPoint != null);}
			set
			{
				SMSReportingPoint oReportingPoint = ReportingPoint;
				if(value) // Create?
				{
					if(oReportingPoint == null)
						oReportingPoint = new SMSReportingPoint(m_oSiteSettings, m_sNetworkOSPath);
				}
				else // Delete?
				{
					if(oReportingPoint != null)
						oReportingPoint.Delete();
				}
			}
		}

	}
}
