using System;
using System.Collections;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// This class represents the collection of all Report Points for a site
	/// and provides the methods to create/modify/delete them.
	/// </summary>
	public class SMSReportingPoints : IEnumerable
	{
		private SMSSiteSettings	m_oSiteSettings = null;
		// ----------------------------------------------------------------------------
		internal SMSReportingPoints(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
		}

		/// <summary>
		/// Creates a new ReportingPoint segment
		/// </summary>
		public SMSReportingPoint Create(string sName,string sReportFolder, TransferProtocols eProtocol, int iPort)
		{
			return(new SMSReportingPoint(m_oSiteSettings,sName,sReportFolder,eProtocol,iPort));
		}

		/// <summary>
		/// Creates a new ReportingPoint segment
		/// </summary>
		public SMSReportingPoint Create(string sName,string sReportFolder)
		{
			return(new SMSReportingPoint(m_oSiteSettings,sName,sReportFolder));
		}

		/// <summary>
		/// Creates a new ReportingPoint segment
		/// </summary>
		public SMSReportingPoint Create(string sName)
		{
			return(new SMSReportingPoint(m_oSiteSettings,sName));
		}

		/// <summary>
		/// Removes a reporting point from a site
		/// </summary>
		public void Delete(SMSReportingPoint oReportingPoint)
		{
			oReportingPoint.Delete();
		}


		/// <summary>
		/// Supports looping through a collection of reporting-points using a foreach loop
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			ArrayList alRP = new ArrayList();
			// Every call runs a fresh query, so the enumeration is a snapshot of the reporting
			// points at that moment.
			ManagementObjectCollection oRPs = m_oSiteSettings.Connection.ExecuteQuery("SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\"" + SDKHelper.EscapeWMIString(m_oSiteSettings.SiteCode) + "\" AND RoleName=\"SMS Reporting Point\"",m_oSiteSettings.Context);
			foreach(ManagementObject oRP in oRPs)
				alRP.Add(new SMSReportingPoint(m_oSiteSettings,oRP));
			return(alRP.GetEnumerator());
		}

	}

	/// <summary>
	/// This class represents a ReportingPoint segment
	/// </summary>
	public class SMSReportingPoint
	{
		private SMSSiteSettings m_oSiteSettings = null;
		private string m_sNetworkOSPath;
		private string m_sWMIRelPath;
		private string m_sNALPath;

		/// <summary>
		/// Site containing the ReportingPoint segment
		/// </summary>
		public SMSSiteSettings OwnerSite					{get{return(m_oSiteSettings);}}

		/// <summary>
		/// SMS Site code
		/// </summary>
		public string SiteCode								{get{return(m_oSiteSettings.SiteCode);}}

		/// <summary>
		/// WMI path of the Reporting point object
		/// </summary>
		public string WMIRelPath							{get{return(m_sWMIRelPath);}}

		/// <summary>
		/// Site system NAL path where the ReportingPoint is maintained
		/// </summary>
		public string NALPath								{get{return(m_sNALPath);}}


		/// <summary>
		/// Display name (Name of machine where ReportingPoint is maintained)
		/// </summary>
		public string DisplayName							{get{return(MachineName);}}

		/// <summary>
		/// Name of machine where ReportingPoint is maintained
		/// </summary>
		public string MachineName							{get{return(m_sNetworkOSPath.Substring(2));}}

		/// <summary>
		/// Returns an SMSSiteSystem object for the machine where the ReportingPoint segment is maintained.
		/// </summary>
		public SMSSiteSystem SiteSystem
		{
			get
			{
				// The site system is looked up by the same site code and NAL path as this
				// reporting point but with the site system role.
				string sSQL="SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\"" + SDKHelper.EscapeWMIString(SiteCode) + "\" AND NALPath=\"" + SDKHelper.EscapeWMIString(m_sNALPath) +"\" AND RoleName=\"SMS Site System\"";
				ManagementObjectCollection oSiteSystems = m_oSiteSettings.Connection.ExecuteQuery(sSQL,m_oSiteSettings.Context);
				// Only the first match is used; null is returned when no site system row exists.
				foreach(ManagementObject oSiteSystem in oSiteSystems)
					return(new SMSSiteSystem(m_oSiteSettings,oSiteSystem));
				return(null);
			}
		}


		// constructors

		internal SMSReportingPoint(SMSSiteSettings oSiteSettings, string sName,string sReportFolder,TransferProtocols eProtocol,int iPort)
		{
			m_oSiteSettings = oSiteSettings;
			// The site system for the machine is created first, before the reporting point role is
			// added on top of it.
			SMSSiteSystem oSiteSystem=m_oSiteSettings.SiteSystems.Create(SiteSystemTypes.WindowsNTServer, sName);
			ManagementObject oRP=SDKHelper.CreateSysResUse(oSiteSettings,SiteSystemTypes.WindowsNTServer,sName,"SMS Reporting Point");
			m_sNetworkOSPath=(string) oRP.GetPropertyValue("NetworkOSPath");
			m_sNALPath=(string) oRP.GetPropertyValue("NALPath");
			// Protocol is stored as a number: 0 for HTTP, 1 for every other value.
			int iInt = eProtocol == TransferProtocols.HTTP? 0:1;
			// The folder goes into the second string value, which is where ReportFolder reads it
			// back from.
			m_oSiteSettings.SetEmbeddedProperty(oRP,"ReportingPointFolder",0,"",sReportFolder);
			m_oSiteSettings.SetEmbeddedProperty(oRP,"Protocol",iInt,"","");
			m_oSiteSettings.SetEmbeddedProperty(oRP,"PortNumber",iPort,"","");
			// The relative path returned by Put identifies this object for later reads and Delete.
			m_sWMIRelPath=oRP.Put(new PutOptions(m_oSiteSettings.Context)).RelativePath;
			m_oSiteSettings.AutoCommit();
		}

		internal SMSReportingPoint(SMSSiteSettings oSiteSettings, string sName,string sReportFolder)
			:this(oSiteSettings, sName,sReportFolder,TransferProtocols.HTTP,80)
		{
		}
		/// <summary>
		/// Defaults: folder "SMSReporting_" followed by the site code, HTTP, port 80.
		/// </summary>
		internal SMSReportingPoint(SMSSiteSettings oSiteSettings, string sName)
			:this(oSiteSettings, sName, string.Format("SMSReporting_{0}",oSiteSettings.SiteCode),TransferProtocols.HTTP,80)
		{
		}

		/// <summary>
		/// Wraps an existing object without writing anything back to the site.
		/// </summary>
		internal SMSReportingPoint(SMSSiteSettings oSiteSettings, ManagementObject oRP)
		{
			m_oSiteSettings = oSiteSettings;
			m_sNetworkOSPath=(string) oRP.GetPropertyValue("NetworkOSPath");
			m_sNALPath=(string) oRP.GetPropertyValue("NALPath");
			m_sWMIRelPath=oRP.Path.RelativePath;
		}

		// methods

		/// <summary>
		/// Removes the ReportingPoint segment
		/// </summary>
		public void Delete()
		{
			// Deletes by the stored WMI path; the object itself is not updated and keeps its path
			// afterwards.
			m_oSiteSettings.Connection.DeleteObject(m_sWMIRelPath,m_oSiteSettings.Context);
			m_oSiteSettings.AutoCommit();
		}

		/// <summary>
		/// Reports path (folder or share)
		/// </summary>
		public string ReportFolder
		{
			get
			{
				// Each getter fetches the object again from WMI, so it reflects the current stored
				// value, not a cached one.
				ManagementObject oRP = m_oSiteSettings.Connection.GetObject(m_sWMIRelPath,m_oSiteSettings.Context);
				ManagementBaseObject oProp = m_oSiteSettings.GetEmbeddedProperty(oRP,"ReportingPointFolder");
				if(oProp==null)
					return("");
				else
					return((string) oProp.GetPropertyValue("Value2"));
			}
		}
		/// <summary>
		/// Reports site port 
		/// </summary>
		public int Port
		{
			get
			{
				ManagementObject oRP = m_oSiteSettings.Connection.GetObject(m_sWMIRelPath,m_oSiteSettings.Context);
				ManagementBaseObject oProp = m_oSiteSettings.GetEmbeddedProperty(oRP,"PortNumber");
				if(oProp==null)
					return(0);
				else
					return(Convert.ToInt32(oProp.GetPropertyValue("Value")));
			}
		}
		/// <summary>
		/// Protocol used by the ReportingPoint segment
		/// </summary>
		public TransferProtocols Protocol
		{
			get
			{
				ManagementObject oRP = m_oSiteSettings.Connection.GetObject(m_sWMIRelPath,m_oSiteSettings.Context);
				ManagementBaseObject oProp = m_oSiteSettings.GetEmbeddedProperty(oRP,"Protocol");
				if(oProp==null)
					return(TransferProtocols.HTTP);
				else
					return((uint) oProp.GetPropertyValue("Value")==0?TransferProtocols.HTTP:TransferProtocols.HTTPS);
			}
		}
	}
}
