/*
 * Lists, adds and removes the distribution points of one package as SMS_DistributionPoint
 * instances keyed by PackageID, server NAL path and site code. Enumeration runs a fresh query on
 * each call and wraps each result in a read-only snapshot. From a snapshot, DistributionPoint
 * finds the site system behind it through that site's settings.
 */
using System;
using System.Management;
using System.Collections;

namespace Microsoft.SystemsManagementServer.Automation
{
	
	public class SMSPackageDistributionPoints : IEnumerable
	{
		private SMSProvider m_oProvider = null;
		private SMSPackage m_oPackage = null;

		internal SMSPackageDistributionPoints(SMSProvider oProvider, SMSPackage oPackage)
		{
			m_oProvider = oProvider;
			m_oPackage = oPackage;
		}

		/// <summary>
		/// The NAL path and site code of the distribution point become the key of the new instance,
		/// and Remove rebuilds that same key to delete it.
		/// </summary>
		public void Add(SMSDistributionPoint oDistributionPoint)
		{
			ManagementObject oDP = m_oProvider.Connection.CreateInstance("SMS_DistributionPoint");

			oDP.SetPropertyValue("PackageID", m_oPackage.PackageID);
			oDP.SetPropertyValue("ServerNALPath", oDistributionPoint.NALPath);
			oDP.SetPropertyValue("SiteCode", oDistributionPoint.SiteCode);
			oDP.SetPropertyValue("SiteName", oDistributionPoint.OwnerSite.SiteName);

			string sRelPath = oDP.Put(new PutOptions(m_oProvider.Context)).RelativePath;
		}

		public void Remove(SMSDistributionPoint oDistributionPoint)
		{
			// The NAL path is escaped because it sits inside a quoted key value, while PackageID
			// and SiteCode are inserted as they are.
			String sRelPath = "SMS_DistributionPoint.PackageID=\"" + m_oPackage.PackageID + 
				"\",ServerNALPath=\"" + SDKHelper.EscapeWMIString(oDistributionPoint.NALPath) + 
				"\",SiteCode=\"" + oDistributionPoint.SiteCode + "\"";
			
			m_oProvider.Connection.DeleteObject(sRelPath, m_oProvider.Context);
		}

		/// <summary>
		/// Builds the same key as the other overload, taken from an enumerated entry.
		/// </summary>
		public void Remove(SMSPackageDistributionPoint oDistributionPoint)
		{
			String sRelPath = "SMS_DistributionPoint.PackageID=\"" + m_oPackage.PackageID + 
				"\",ServerNALPath=\"" + SDKHelper.EscapeWMIString(oDistributionPoint.ServerNalPath) + 
				"\",SiteCode=\"" + oDistributionPoint.SiteCode + "\"";
			
			m_oProvider.Connection.DeleteObject(sRelPath, m_oProvider.Context);

		}

		/// <summary>
		/// Each call queries again, so later changes are not reflected in an enumerator that was
		/// already taken.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			ArrayList aDPs = new ArrayList();

			ManagementObjectCollection DPs = m_oProvider.Connection.ExecuteQuery("SELECT * FROM SMS_DistributionPoint WHERE PackageID=\"" + m_oPackage.PackageID + "\"");
			
			foreach (ManagementObject oDP in DPs)
			{
				// Add to the collection

				aDPs.Add(new SMSPackageDistributionPoint(m_oProvider, m_oPackage, oDP));
			}

			return aDPs.GetEnumerator();
		}

	}


	public class SMSPackageDistributionPoint
	{
		private SMSProvider m_oProvider = null;
		private SMSPackage m_oPackage = null; 

		/// <summary>
		/// Copies the fields once, so later changes on the server are not reflected in this object.
		/// </summary>
		internal SMSPackageDistributionPoint(SMSProvider oProvider, SMSPackage oPackage, ManagementObject oDP)
		{
			m_oProvider = oProvider;
			m_oPackage = oPackage;
			
			m_dLastRefreshTime = SDKHelper.ConvertSMSTimeToDateTime((String) oDP.GetPropertyValue("LastRefreshTime"));
			m_sServerNalPath = (String) oDP.GetPropertyValue("ServerNalPath");
			m_sSiteCode = (String) oDP.GetPropertyValue("SiteCode");
			m_sSiteName = (String) oDP.GetPropertyValue("SiteName");
			m_sSourceSite = (String) oDP.GetPropertyValue("SourceSite");
		}

		public SMSProvider Provider { get { return m_oProvider; } }
		public SMSPackage Package { get { return m_oPackage; } }

		private DateTime m_dLastRefreshTime;
		public DateTime LastRefreshTime { get { return m_dLastRefreshTime; } }
		private String m_sServerNalPath;
		public String ServerNalPath { get { return m_sServerNalPath; } }
		private String m_sSiteCode;
		public String SiteCode { get { return m_sSiteCode; } }
		private String m_sSiteName;
		public String SiteName { get { return m_sSiteName; } }
		private String m_sSourceSite;


		public SMSDistributionPoint DistributionPoint 
		{
			get
			{
				// Get the site settings for the site with the distribution point

				SMSSiteSettings oSiteSettings = m_oProvider.GetSiteSettings(m_sSiteCode);

				// Load the SMS_SCI_SysResUse object for the site system

				String sQuery = "SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\"" + m_sSiteCode + 
					"\" AND RoleName=\"SMS Distribution Point\" AND NALPath=\"" + SDKHelper.EscapeWMIString(m_sServerNalPath) + "\"";

				// The query runs on the distribution point's own site connection and matches on
				// site code, the distribution point role and the escaped NAL path.
				ManagementObjectCollection oResults = oSiteSettings.Connection.ExecuteQuery(sQuery, oSiteSettings.Context);
				
				// Returns the first match; when nothing matches, the loop body never runs and null
				// is returned.
				foreach (ManagementObject oSysRes in oResults) // one iteration only
					return new SMSDistributionPoint(oSiteSettings, oSysRes);

				return null;
			}
		}
	}
}
