using System;
using System.Collections;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	#region Component Configurations

	/// <summary>
	/// A View of all component configurations for objects contained in the SMSSiteSettings object.
	/// This object has no WMI source object.
	/// </summary>
	public class SMSComponentConfigurations
	{
		/// <summary>
		/// Type safe interface to query and configure Software Distribution configuration
		/// </summary>
		public SMSSoftwareDistributionComponentConfiguration SoftwareDistribution
		{
			get
			{
				// Each configuration object is built on first use and then kept, so later reads
				// return the same object with any unsaved edits. Call RefreshSettings to reload
				// it.
				if (m_oSWDistCompConfig == null) m_oSWDistCompConfig = new SMSSoftwareDistributionComponentConfiguration(m_oSiteSettings);
				return m_oSWDistCompConfig;
			}
		}

		/// <summary>
		/// Type safe interface to query and configure Status Reporting Component Configuration
		/// </summary>
		public SMSStatusReportingComponentConfiguration StatusReporting
		{
			get
			{
				if (m_oStatusConfig == null) m_oStatusConfig = new SMSStatusReportingComponentConfiguration(m_oSiteSettings);
				return m_oStatusConfig;
			}
		}

		/// <summary>
		/// Type safe interface to query and configure Management Point Component Configuration
		/// </summary>
		public SMSManagementPointComponentConfiguration ManagementPoint
		{
			get
			{
				if (m_oMPConfig == null) m_oMPConfig = new SMSManagementPointComponentConfiguration(m_oSiteSettings);
				return m_oMPConfig;
			}
		}

		/// <summary>
		/// Type safe interface to query and configure Data Processing and Storage Component Configuration
		/// </summary>
		public SMSDataProcessingAndStorageComponentConfiguration DataProcessingAndStorage
		{
			get
			{
				if (m_oSQLConfig == null) m_oSQLConfig = new SMSDataProcessingAndStorageComponentConfiguration(m_oSiteSettings);
				return m_oSQLConfig;
			}
		}

		private SMSSiteSettings m_oSiteSettings = null;
		private SMSSoftwareDistributionComponentConfiguration m_oSWDistCompConfig = null;
		private SMSStatusReportingComponentConfiguration m_oStatusConfig = null;
		private SMSManagementPointComponentConfiguration m_oMPConfig = null;
		private SMSDataProcessingAndStorageComponentConfiguration m_oSQLConfig = null;
		
		internal SMSComponentConfigurations(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
		}
	}

	/// <summary>
	/// This class abstracts Software Distribution Component Configuration
	/// </summary>
	public class SMSSoftwareDistributionComponentConfiguration
	{
		/// <summary>
		/// Stored Package Location
		/// </summary>
        public string StoredPackageLocation;

		/// <summary>
		/// Limit for maximum number of packages to process concurrently
		/// </summary>
		public int MaxConcurrentNumberOfPackages;

		/// <summary>
		/// Limit for maximum number of threads to use for per package
		/// </summary>
		public int MaxConcurrentThreadsPerPackage;

		/// <summary>
		/// Send package to Nearest Site
		/// </summary>
		public bool SendPackageFromNearestSite;

		/// <summary>
		/// Number of retries to contact a Distribution Point
		/// </summary>
		public int DPNumRetries;

		/// <summary>
		/// Number of minutes to wait between retries when contact a Distribution Point
		/// </summary>
        public int DPRetryDelay;

		/// <summary>
		/// Number of retries when contacting a Client Access Point to obtain initial policy
		/// </summary>
        public int CAPNumRetries;

		/// <summary>
		/// Number of minutes between retries when contacting a Client Access Point to get initial policy
		/// </summary>
        public int CAPRetryDelay;

		private SMSSiteSettings m_oSiteSettings = null;

		internal SMSSoftwareDistributionComponentConfiguration(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
			// The values are loaded at once, so the fields hold the stored settings as soon as the
			// object is handed out.
			RefreshSettings();
		}

		/// <summary>
		/// Re-load setting configuration from SMS
		/// </summary>
		public void RefreshSettings()
		{
			// The distribution settings are read from the distribution manager component. The
			// access point retry settings come from the offer manager.
			ManagementObject moSWDistCompConfig = m_oSiteSettings.SMS_SCI_Component("SMS_DISTRIBUTION_MANAGER");
			ManagementObject moOfferMgrCompConfig = m_oSiteSettings.SMS_SCI_Component("SMS_OFFER_MANAGER");

			// The package location is held in the Value1 string field. The numeric limits are held
			// in Value.
			StoredPackageLocation = (string)m_oSiteSettings.GetEmbeddedProperty(moSWDistCompConfig,"Package Root Directory").GetPropertyValue("Value1");
			MaxConcurrentNumberOfPackages = Convert.ToInt32(m_oSiteSettings.GetEmbeddedProperty(moSWDistCompConfig,"Thread Limit").GetPropertyValue("Value"));
			MaxConcurrentThreadsPerPackage = Convert.ToInt32(m_oSiteSettings.GetEmbeddedProperty(moSWDistCompConfig,"Package Thread Limit").GetPropertyValue("Value"));
			DPNumRetries = Convert.ToInt32(m_oSiteSettings.GetEmbeddedProperty(moSWDistCompConfig,"Number of Retries").GetPropertyValue("Value"));
			DPRetryDelay = Convert.ToInt32(m_oSiteSettings.GetEmbeddedProperty(moSWDistCompConfig,"Retry Delay").GetPropertyValue("Value"));

			CAPNumRetries = Convert.ToInt32(m_oSiteSettings.GetEmbeddedProperty(moOfferMgrCompConfig,"Number of Retries").GetPropertyValue("Value"));
			CAPRetryDelay = Convert.ToInt32(m_oSiteSettings.GetEmbeddedProperty(moOfferMgrCompConfig,"Retry Delay").GetPropertyValue("Value"));
			// Only a stored value of exactly 1 counts as true. The cast to uint throws if the
			// value is of another type.
			SendPackageFromNearestSite = (uint)m_oSiteSettings.GetEmbeddedProperty(moSWDistCompConfig,"Supports Fan Out").GetPropertyValue("Value") == 1 ? true : false;
		}



		/// <summary>
		/// Commit settings to SMS. SMS components will be notified by SMS_COMPONENT_NOTIFICATION_MANAGER to reconfigure themselves.
		/// </summary>
		public void SaveSettings()
		{
			// The component objects are fetched fresh before saving, so the edited fields here
			// overwrite whatever is stored now.
			ManagementObject moSWDistCompConfig = m_oSiteSettings.SMS_SCI_Component("SMS_DISTRIBUTION_MANAGER");
			ManagementObject moOfferMgrCompConfig = m_oSiteSettings.SMS_SCI_Component("SMS_OFFER_MANAGER");

			// The directory is written as the first string argument with a zero number, which
			// matches the Value1 field it is read from.
			m_oSiteSettings.SetEmbeddedProperty(moSWDistCompConfig,"Package Root Directory",0,StoredPackageLocation,""); 
			m_oSiteSettings.SetEmbeddedProperty(moSWDistCompConfig,"Thread Limit",MaxConcurrentNumberOfPackages,"","");
			m_oSiteSettings.SetEmbeddedProperty(moSWDistCompConfig,"Package Thread Limit",MaxConcurrentThreadsPerPackage,"","");
			m_oSiteSettings.SetEmbeddedProperty(moSWDistCompConfig,"Number of Retries",DPNumRetries,"","");
			m_oSiteSettings.SetEmbeddedProperty(moSWDistCompConfig,"Retry Delay",DPRetryDelay,"","");
			m_oSiteSettings.SetEmbeddedProperty(moSWDistCompConfig,"Supports Fan Out",SendPackageFromNearestSite ? 1 : 0,"","");

			m_oSiteSettings.SetEmbeddedProperty(moOfferMgrCompConfig,"Number of Retries",CAPNumRetries,"","");
			m_oSiteSettings.SetEmbeddedProperty(moOfferMgrCompConfig,"Retry Delay",CAPRetryDelay,"","");

			// Both components are written before AutoCommit, so the commit covers both changes.
			moSWDistCompConfig.Put(new PutOptions(m_oSiteSettings.Context));
			moOfferMgrCompConfig.Put(new PutOptions(m_oSiteSettings.Context));
			m_oSiteSettings.AutoCommit();
		}
	}

	/// <summary>
	/// This class abstracts Status Reporting Component Configuration
	/// </summary>
	public class SMSStatusReportingComponentConfiguration
	{
		/// <summary>
		/// Server Reporting Level
		/// </summary>
		public StatusReportingLevels ServerReportingLevel;

		/// <summary>
		/// Server Logging Level
		/// </summary>
		public StatusReportingLevels ServerLoggingLevel;

		/// <summary>
		/// Client Reporting Level
		/// </summary>
		public StatusReportingLevels ClientReportingLevel;

		/// <summary>
		/// Client Logging Level
		/// </summary>
		public StatusReportingLevels ClientLoggingLevel;

		/// <summary>
		/// Report when server fails to process status messages
		/// </summary>
		public bool ServerReportDetailsOnFailure;

		/// <summary>
		/// Log backup when server fails to process status messages
		/// </summary>
		public bool ServerLogDetailsOnFailure;

		/// <summary>
		/// Client sends backup reports on failure
		/// </summary>
		public bool ClientReportDetailsOnFailure;

		/// <summary>
		/// Log client events on failure
		/// </summary>
		public bool ClientLogDetailsOnFailure;

		private SMSSiteSettings m_oSiteSettings = null;

		internal SMSStatusReportingComponentConfiguration(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
			RefreshSettings();
		}

		/// <summary>
		/// Re-load setting configuration from SMS
		/// </summary>
		public void RefreshSettings()
		{
			// Server settings come from the site configuration, and client settings from the
			// client configuration. The client strings are held in Value2 instead of Value1.
			ManagementObject moSRC = m_oSiteSettings.SMS_SCI_Configuration("Server Component Status Reporting");
			ManagementObject moCRC = m_oSiteSettings.SMS_SCI_ClientConfig("Client Component Status Reporting");


			string sServerMilestones = (string)m_oSiteSettings.GetEmbeddedProperty(moSRC,"Default Status Message Reporting Level").GetPropertyValue("Value1");
			string sServerAudits = (string)m_oSiteSettings.GetEmbeddedProperty(moSRC,"Default Windows NT Event Reporting Level").GetPropertyValue("Value1");
			// Each stored value has the form "LEVEL,FLAG", for example "EW,TRUE". A value without
			// a comma makes IndexOf return -1, and Substring then throws.
			string sServerMilestonesParseReportLevel = sServerMilestones.Substring(0,sServerMilestones.IndexOf(","));
			// The level code is compared without regard to case. Any unknown code, including
			// "NONE", maps to None.
			switch (sServerMilestonesParseReportLevel.ToLower())
			{
				case "e":
					ServerReportingLevel = StatusReportingLevels.ErrorMilestones; break;
				case "ew":
					ServerReportingLevel = StatusReportingLevels.ErrorAndWarningMilestones; break;
				case "ewi":
					ServerReportingLevel = StatusReportingLevels.AllMilestones; break;
				case "all":
					ServerReportingLevel = StatusReportingLevels.AllMilestonesAndAllDetails; break;
				default:
					ServerReportingLevel = StatusReportingLevels.None; break;
			}
			// The flag is true only when the text ends in uppercase "TRUE". Any other ending,
			// including lowercase, gives false.
			ServerReportDetailsOnFailure = sServerMilestones.EndsWith("TRUE");

			string sServerAuditsParseReportLevel = sServerAudits.Substring(0,sServerAudits.IndexOf(","));
			switch (sServerAuditsParseReportLevel.ToLower())
			{
				case "e":
					ServerLoggingLevel = StatusReportingLevels.ErrorMilestones; break;
				case "ew":
					ServerLoggingLevel = StatusReportingLevels.ErrorAndWarningMilestones; break;
				case "ewi":
					ServerLoggingLevel = StatusReportingLevels.AllMilestones; break;
				case "all":
					ServerLoggingLevel = StatusReportingLevels.AllMilestonesAndAllDetails;  break;
				default:
					ServerLoggingLevel = StatusReportingLevels.None; break;
			}
			ServerLogDetailsOnFailure = sServerAudits.EndsWith("TRUE");


			string sClientMilestones = (string)m_oSiteSettings.GetEmbeddedProperty(moCRC,"Default Status Message Reporting Level").GetPropertyValue("Value2");
			string sClientAudits = (string)m_oSiteSettings.GetEmbeddedProperty(moCRC,"Default Windows NT Event Reporting Level").GetPropertyValue("Value2");
			string sClientMilestonesParseReportLevel = sClientMilestones.Substring(0,sClientMilestones.IndexOf(","));
			switch (sClientMilestonesParseReportLevel.ToLower())
			{
				case "e":
					ClientReportingLevel = StatusReportingLevels.ErrorMilestones; break;
				case "ew":
					ClientReportingLevel = StatusReportingLevels.ErrorAndWarningMilestones; break;
				case "ewi":
					ClientReportingLevel = StatusReportingLevels.AllMilestones; break;
				case "all":
					ClientReportingLevel = StatusReportingLevels.AllMilestonesAndAllDetails; break;
				default:
					ClientReportingLevel = StatusReportingLevels.None; break;
			}
			ClientReportDetailsOnFailure = sClientMilestones.EndsWith("TRUE");
			string sClientAuditsParseReportLevel = sClientAudits.Substring(0,sClientAudits.IndexOf(","));
			switch (sClientAuditsParseReportLevel.ToLower())
			{
				case "e":
					ClientLoggingLevel = StatusReportingLevels.ErrorMilestones; break;
				case "ew":
					ClientLoggingLevel = StatusReportingLevels.ErrorAndWarningMilestones; break;
				case "ewi":
					ClientLoggingLevel = StatusReportingLevels.AllMilestones; break;
				case "all":
					ClientLoggingLevel = StatusReportingLevels.AllMilestonesAndAllDetails; break;
				default:
					ClientLoggingLevel = StatusReportingLevels.None; break;
			}
			ClientLogDetailsOnFailure = sClientAudits.EndsWith("TRUE");
		}



		/// <summary>
		/// Write settings back to SMS. SMS components will be notified automatically by SMS_COMPONENT_NOTIFICATION_MANAGER
		/// </summary>
		public void SaveSettings()
		{
			ManagementObject moSRC = m_oSiteSettings.SMS_SCI_Configuration("Server Component Status Reporting");
			ManagementObject moCRC = m_oSiteSettings.SMS_SCI_ClientConfig("Client Component Status Reporting");

			// The ALL level always forces the details flag on, and None always forces it off. The
			// flag the caller set is kept only for the three middle levels, and the forced value
			// is written back into the field.
			if (ServerReportingLevel == StatusReportingLevels.AllMilestonesAndAllDetails) ServerReportDetailsOnFailure = true;
			else if (ServerReportingLevel == StatusReportingLevels.None) ServerReportDetailsOnFailure = false;
			if (ServerLoggingLevel == StatusReportingLevels.AllMilestonesAndAllDetails) ServerLogDetailsOnFailure = true;
			else if (ServerLoggingLevel == StatusReportingLevels.None) ServerLogDetailsOnFailure = false;
			if (ClientReportingLevel == StatusReportingLevels.AllMilestonesAndAllDetails) ClientReportDetailsOnFailure = true;
			else if (ClientReportingLevel == StatusReportingLevels.None) ClientReportDetailsOnFailure = false;
			if (ClientLoggingLevel == StatusReportingLevels.AllMilestonesAndAllDetails) ClientLogDetailsOnFailure = true;
			else if (ClientLoggingLevel == StatusReportingLevels.None) ClientLogDetailsOnFailure = false;

			// Each level is encoded back into its code followed by a comma and the flag, for
			// example AllMilestones with the flag false gives "EWI,FALSE". This is the form that
			// RefreshSettings parses.
			string sServerMilestones = "";
			switch(ServerReportingLevel)
			{
				case StatusReportingLevels.ErrorMilestones:
					sServerMilestones = "E"; break;
				case StatusReportingLevels.ErrorAndWarningMilestones:
					sServerMilestones = "EW"; break;
				case StatusReportingLevels.AllMilestones:
					sServerMilestones = "EWI"; break;
				case StatusReportingLevels.AllMilestonesAndAllDetails:
					sServerMilestones = "ALL"; break;
				case StatusReportingLevels.None:
					sServerMilestones = "NONE"; break;
			}
			sServerMilestones += ",";
			sServerMilestones += ServerReportDetailsOnFailure ? "TRUE" : "FALSE";

			string sServerAudits = "";
			switch(ServerLoggingLevel)
			{
				case StatusReportingLevels.ErrorMilestones:
					sServerAudits = "E"; break;
				case StatusReportingLevels.ErrorAndWarningMilestones:
					sServerAudits = "EW"; break;
				case StatusReportingLevels.AllMilestones:
					sServerAudits = "EWI"; break;
				case StatusReportingLevels.AllMilestonesAndAllDetails:
					sServerAudits = "ALL"; break;
				case StatusReportingLevels.None:
					sServerAudits = "NONE"; break;
			}
			sServerAudits += ",";
			sServerAudits += ServerLogDetailsOnFailure ? "TRUE" : "FALSE";

			string sClientMilestones = "";
			switch(ClientReportingLevel)
			{
				case StatusReportingLevels.ErrorMilestones:
					sClientMilestones = "E"; break;
				case StatusReportingLevels.ErrorAndWarningMilestones:
					sClientMilestones = "EW"; break;
				case StatusReportingLevels.AllMilestones:
					sClientMilestones = "EWI"; break;
				case StatusReportingLevels.AllMilestonesAndAllDetails:
					sClientMilestones = "ALL"; break;
				case StatusReportingLevels.None:
					sClientMilestones = "NONE"; break;
			}
			sClientMilestones += ",";
			sClientMilestones += ClientReportDetailsOnFailure ? "TRUE" : "FALSE";

			string sClientAudits = "";
			switch(ClientLoggingLevel)
			{
				case StatusReportingLevels.ErrorMilestones:
					sClientAudits = "E"; break;
				case StatusReportingLevels.ErrorAndWarningMilestones:
					sClientAudits = "EW"; break;
				case StatusReportingLevels.AllMilestones:
					sClientAudits = "EWI"; break;
				case StatusReportingLevels.AllMilestonesAndAllDetails:
					sClientAudits = "ALL"; break;
				case StatusReportingLevels.None:
					sClientAudits = "NONE"; break;
			}
			sClientAudits += ",";
			sClientAudits += ClientLogDetailsOnFailure ? "TRUE" : "FALSE";


			// The server strings go in the first string argument. The client strings go in the
			// second, after "REG_SZ", which matches the Value1 and Value2 fields they are read
			// from.
			m_oSiteSettings.SetEmbeddedProperty(moSRC,"Default Status Message Reporting Level",0,sServerMilestones,"");
			m_oSiteSettings.SetEmbeddedProperty(moSRC,"Default Windows NT Event Reporting Level",0,sServerAudits,"");
			m_oSiteSettings.SetEmbeddedProperty(moCRC,"Default Status Message Reporting Level",0,"REG_SZ",sClientMilestones);
			m_oSiteSettings.SetEmbeddedProperty(moCRC,"Default Windows NT Event Reporting Level",0,"REG_SZ",sClientAudits);
			// Both configuration objects are written before AutoCommit, so the commit covers both.
			moSRC.Put(new PutOptions(m_oSiteSettings.Context));
			moCRC.Put(new PutOptions(m_oSiteSettings.Context));
			m_oSiteSettings.AutoCommit();
		}

	}

	/// <summary>
	/// This class abstracts Management Point Component Configuration
	/// </summary>
	public class SMSManagementPointComponentConfiguration
	{
		/// <summary>
		/// Default MP Use Type
		/// </summary>
		public DefaultMPTypes DefaultMPType;

		/// <summary>
		/// NLB IP Address to be used as default NLB for the SMS site
		/// </summary>
		public string DefaultMPNLBAddress
		{
			get {return m_sDefaultMPNLBAddress;}
			// Setting a non-empty address also switches the type to NLB. Setting it to empty
			// leaves the type as it was.
			set
			{
				m_sDefaultMPNLBAddress = value; 
				if (value != null && value != "") DefaultMPType = DefaultMPTypes.NLB;
			}
		}

		/// <summary>
		/// Because a Management Point is both a system on the network and a component on that system,
		/// this property is a logical view of the Management Point component.
		/// To set the default management point to a Management Point System, use (objMPSetupObject.SMSComponentConfigurations.ManagementPoint.DefaultMPSystem = objMPSystemObject; objmpSetupObject.Save()).
		/// </summary>
		public SMSManagementPoint DefaultMPSystem
		{
			get {return m_oDefaultMPSystem;}
			// Assigning a management point switches the type to MPServer. Assigning null leaves
			// the type unchanged.
			set
			{
				m_oDefaultMPSystem = value; 
				if (value != null) DefaultMPType = DefaultMPTypes.MPServer;
			}
		}

		private SMSSiteSettings m_oSiteSettings = null;
		private SMSManagementPoint m_oDefaultMPSystem = null;
		private string m_sDefaultMPNLBAddress = "";

		internal SMSManagementPointComponentConfiguration(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
			RefreshSettings();
		}

		/// <summary>
		/// Re-load setting configuration from SMS
		/// </summary>
		public void RefreshSettings()
		{
			ManagementObject moMPSetup = m_oSiteSettings.SMS_SCI_Component("SMS_MP_CONTROL_MANAGER","SMS Management Point");

			// reset
			DefaultMPSystem = null;
			// These two resets go through the property setters. Empty and null do not change
			// DefaultMPType, which is set just below.
			DefaultMPNLBAddress = "";

			ManagementBaseObject propMPType = m_oSiteSettings.GetEmbeddedProperty(moMPSetup,"MPType");
			// A missing MPType entry counts as no default management point.
			if (propMPType == null) DefaultMPType = DefaultMPTypes.None;
			else DefaultMPType = (DefaultMPTypes)(uint)propMPType.GetPropertyValue("Value");

			if (DefaultMPType == DefaultMPTypes.MPServer)
			{
				string sDefaultMPComputerName = (string)m_oSiteSettings.GetEmbeddedProperty(moMPSetup,"MPDefault").GetPropertyValue("Value2");
				// The stored name is matched against the machine names of this site's management
				// points. If none match, the type falls back to None, so a stale name is never
				// shown as MPServer.
				foreach (SMSManagementPoint oSMSMPSystem in m_oSiteSettings.ManagementPoints)
					if (oSMSMPSystem.MachineName == sDefaultMPComputerName)
					{
						m_oDefaultMPSystem = oSMSMPSystem;
						break;
					}
				if (m_oDefaultMPSystem == null) DefaultMPType = DefaultMPTypes.None;
			}
			else if (DefaultMPType == DefaultMPTypes.NLB)
			{
				m_sDefaultMPNLBAddress = (string)m_oSiteSettings.GetEmbeddedProperty(moMPSetup,"MPDefault").GetPropertyValue("Value2");
			}
		}

		/// <summary>
		/// Write settings back to SMS
		/// </summary>
		public void SaveSettings()
		{
			ManagementObject moMPSetup = m_oSiteSettings.SMS_SCI_Component("SMS_MP_CONTROL_MANAGER","SMS Management Point");

			// These checks run before anything is written, so an incomplete setting leaves the
			// stored configuration unchanged.
			if (DefaultMPType == DefaultMPTypes.MPServer && DefaultMPSystem == null) 
				throw new ArgumentException("You must specify a Management Point when using a default mp of type: MPSystem");
			if (DefaultMPType == DefaultMPTypes.NLB && (DefaultMPNLBAddress == null || DefaultMPNLBAddress == ""))
				throw new ArgumentException("You must specify an NLB IPAddress when using a default mp of type: NLB");
		
			ManagementBaseObject propMPType = m_oSiteSettings.GetEmbeddedProperty(moMPSetup,"MPType");
			// The flag on the previous default server is cleared before the new one is set.
			// Otherwise two servers could both stay marked as default.
			if (propMPType != null)
			{
				DefaultMPTypes eOldMPType = (DefaultMPTypes)(uint)propMPType.GetPropertyValue("Value");
				if (eOldMPType == DefaultMPTypes.MPServer)
				{
					string sOldDefaultMPSystemMachineName =  (string)m_oSiteSettings.GetEmbeddedProperty(moMPSetup,"MPDefault").GetPropertyValue("Value2");
					FlagDefaultMP(sOldDefaultMPSystemMachineName, false);
				}
			}

			// MPDefault holds the NLB address, the server's machine name, or an empty string,
			// depending on the type.
			string sDefaultMPTypeSTring = "";
			switch(DefaultMPType)
			{
				case DefaultMPTypes.None:
					sDefaultMPTypeSTring = ""; break;
				case DefaultMPTypes.NLB:
					sDefaultMPTypeSTring = DefaultMPNLBAddress; break;
				case DefaultMPTypes.MPServer:
					sDefaultMPTypeSTring = DefaultMPSystem.MachineName; break;
			}

			// The enum is stored as its numeric value, which RefreshSettings casts back through
			// uint.
			m_oSiteSettings.SetEmbeddedProperty(moMPSetup,"MPType",(int)DefaultMPType,"","");
			m_oSiteSettings.SetEmbeddedProperty(moMPSetup,"MPDefault",0,"",sDefaultMPTypeSTring);

			// flag new default MPSystem
			if (DefaultMPType == DefaultMPTypes.MPServer)
			{
				FlagDefaultMP(sDefaultMPTypeSTring, true);
			}
			// The component object is written after the flag changes. Each flag change is its own
			// Put on the management point entry.
			moMPSetup.Put(new PutOptions(m_oSiteSettings.Context));
			m_oSiteSettings.AutoCommit();
		}

		private void FlagDefaultMP(string sMPName, bool bDefaultMP)
		{
			SMSManagementPoint oFoundMP = null;
			foreach (SMSManagementPoint oMP in m_oSiteSettings.ManagementPoints)
				if (oMP.MachineName == sMPName) {oFoundMP = oMP; break;}
			// An unknown name, for example a server that has since been removed, is silently
			// skipped.
			if (oFoundMP == null) return;
			
			ManagementObject moMP = m_oSiteSettings.Connection.GetObject(oFoundMP.WMIRelPath,m_oSiteSettings.Context);
			m_oSiteSettings.SetEmbeddedProperty(moMP,"MPDefault", bDefaultMP ? 1 : 0, "","");
			moMP.Put(new PutOptions(m_oSiteSettings.Context));
		}
	}

	/// <summary>
	/// This class abstracts the Data Processing and Storage Component Configuration
	/// </summary>
	public class SMSDataProcessingAndStorageComponentConfiguration
	{
		/// <summary>
		///  Setting this to false will disable creating data storage low on space condition milestone
		/// </summary>
		public bool CreateStatusMessageWhenFull;

		/// <summary>
		/// Percentage full when to create Data storage low on space milestone
		/// </summary>
		public int PercentageFullForStatusMessage;

		private SMSSiteSettings m_oSiteSettings = null;

		internal SMSDataProcessingAndStorageComponentConfiguration(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
			RefreshSettings();
		}

		/// <summary>
		/// Re-load setting configuration from SMS
		/// </summary>
		public void RefreshSettings()
		{
			ManagementObject moEmbdConfig = m_oSiteSettings.SMS_SCI_Component("SMS_SQL_MONITOR","SMS SQL Server");
			
			// Only a stored value of exactly 1 enables the warning.
			CreateStatusMessageWhenFull = (uint)m_oSiteSettings.GetEmbeddedProperty(moEmbdConfig,"IsActive").GetPropertyValue("Value") == 1 ? true : false;
			// The percentage is stored and written as given. No range is checked here.
			PercentageFullForStatusMessage = Convert.ToInt32(m_oSiteSettings.GetEmbeddedProperty(moEmbdConfig,"NotifyWhenDBFullPercent").GetPropertyValue("Value"));
		}

		/// <summary>
		/// Commit setting changes to SMS
		/// </summary>
		public void SaveSettings()
		{
			ManagementObject moEmbdConfig = m_oSiteSettings.SMS_SCI_Component("SMS_SQL_MONITOR","SMS SQL Server");

			m_oSiteSettings.SetEmbeddedProperty(moEmbdConfig,"IsActive",CreateStatusMessageWhenFull ? 1 : 0,"","");
			m_oSiteSettings.SetEmbeddedProperty(moEmbdConfig,"NotifyWhenDBFullPercent",PercentageFullForStatusMessage,"","");

			moEmbdConfig.Put(new PutOptions(m_oSiteSettings.Context));
			m_oSiteSettings.AutoCommit();
		}
	}

	#endregion Component Configurations

	#region Reports
	/// <summary>
	/// An enumerable collection of custom SMSReport objects
	/// </summary>
	public class SMSReports : IEnumerable
	{
		private SMSProvider m_oProvider = null;

		internal SMSReports(SMSProvider oProvider)
		{
			m_oProvider = oProvider;
		}

		/// <summary>
		/// Creates an object representing a custom SMS Report
		/// </summary>
		/// <param name="sName">Name of report</param>
		/// <param name="sCategory">Category of report</param>
		/// <param name="sSQLQuery">SQL Query for the custom report</param>
		/// <returns></returns>
		public SMSReport Create(string sName, string sCategory, string sSQLQuery)
		{
			return new SMSReport(m_oProvider, sName, sCategory, sSQLQuery);
		}

		/// <summary>
		/// Gets a report object given a report ID
		/// </summary>
		/// <param name="iReportID"></param>
		/// <returns></returns>
		public SMSReport Get(int iReportID)
		{
			// A report id that does not exist fails in GetObject, not with a null result.
			string sWMIRelPath = "SMS_Report.ReportID=" + iReportID;
			ManagementObject moReport = m_oProvider.Connection.GetObject(sWMIRelPath, m_oProvider.Context);
			// The third argument sets this report apart from the ones built by enumeration, which
			// use the two-argument constructor.
			return new SMSReport(m_oProvider, moReport, true);
		}

		/// <summary>
		/// Deletes a report
		/// </summary>
		/// <param name="oReport"></param>
		public void Delete(SMSReport oReport)
		{
			oReport.Delete();
		}

		/// <summary>
		/// Gets an enumerator object over collection of SMS Reports
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			ArrayList alReports = new ArrayList();

			// Every report returned by the provider is listed, and the query is run again on each
			// enumeration.
			ManagementObjectCollection moReports = m_oProvider.Connection.ExecuteQuery("SELECT * FROM SMS_Report");
			foreach(ManagementObject moReport in moReports)
			{
				alReports.Add(new SMSReport(m_oProvider, moReport));
			}

			return alReports.GetEnumerator();
		}
	}
	#endregion Reports
}
