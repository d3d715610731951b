using System;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{

	/// <summary>
	/// This class is a repository for all the client installation methodology
	/// objects. The only method available is the ClientPushInstallation
	/// object.
	/// </summary>
	public class SMSClientInstallationMethods
	{
		/// <summary>
		/// This function returns the client push installation object.
		/// </summary>
		public SMSClientPushInstallation ClientPushInstallation
		{
			get
			{
				// One push-installation object is created and cached, so it holds the settings
				// read when it was first accessed until RefreshSettings is called.
				if (this.m_oClientPushInstallation == null)
					this.m_oClientPushInstallation = new SMSClientPushInstallation(this.m_oSiteSettings);
				return this.m_oClientPushInstallation;
			}
		}

		private SMSSiteSettings           m_oSiteSettings = null;
		private SMSClientPushInstallation m_oClientPushInstallation = null;

		internal SMSClientInstallationMethods(SMSSiteSettings oSiteSettings)
		{
			this.m_oSiteSettings = oSiteSettings;
		}
	}

	/// <summary>
	/// This class encapsulates client push installation functionality for 
	/// an SMS site.
	/// </summary>
	public class SMSClientPushInstallation
	{
		private const int FILTER_WORKSTATIONS     = 1;
		private const int FILTER_DOMAINCONTROLLERS = 2;
		private const int FILTER_SERVERS          = 4;

		/// <summary>
		/// Whether or not client push installation is enabled for this site.
		/// </summary>
		public bool Enabled;

		/// <summary>
		/// Whether or not client push installation is enabled for the site
		/// systems (or for just SMS_BACKUP_MACHINE and SMS_SITE_SYSTEM members
		/// of SMS_ALL_SERVERS).
		/// </summary>
		public bool InstallOnSiteSystems;

		/// <summary>
		/// True if automatic push client installation is enabled for workstations.
		/// </summary>
		public bool InstallOnWorkstations;

		/// <summary>
		/// True if automatic push client installation is enabled for servers.
		/// </summary>
		public bool InstallOnServers;

		/// <summary>
		/// True if automatic push client installation is enabled for domain controllers.
		/// </summary>
		public bool InstallOnDomainControllers;

		/// <summary>
		/// The default client type for push installations for new computers.
		/// </summary>
		public PushInstallationClientTypes PushClientType;

		private SMSSiteSettings m_oSiteSettings = null;

		internal SMSClientPushInstallation(SMSSiteSettings oSiteSettings)
		{
			this.m_oSiteSettings = oSiteSettings;
			this.RefreshSettings();
		}

		/// <summary>
		/// This method refreshes the local properties with the latest known
		/// values from the SMSDB.
		/// </summary>
		public void RefreshSettings()
		{
			ManagementObject oDDM = this.m_oSiteSettings.SMS_SCI_Component("SMS_DISCOVERY_DATA_MANAGER");
			ManagementObject oCCM = this.m_oSiteSettings.SMS_SCI_Component("SMS_CLIENT_CONFIG_MANAGER");

			// Active flag
			string sActive = (string)this.m_oSiteSettings.GetEmbeddedProperty(oDDM, "SETTINGS").GetPropertyValue("Value1");
			// Any value other than "ACTIVE" reads as disabled, and Save writes either "ACTIVE" or
			// "INACTIVE".
			this.Enabled = (sActive == "ACTIVE");

			// autoinstall flag (for servers)
			uint iAutoInstall = (uint)this.m_oSiteSettings.GetEmbeddedProperty(oDDM, "AutoInstallSiteSystem").GetPropertyValue("Value");
			this.InstallOnSiteSystems = (iAutoInstall == 1);

			// Flags
			int iFlags = Convert.ToInt32(this.m_oSiteSettings.GetEmbeddedProperty(oDDM, "FILTERS").GetPropertyValue("Value"));
			this.InstallOnWorkstations         = ((iFlags & FILTER_WORKSTATIONS)      == 0);
			this.InstallOnServers              = ((iFlags & FILTER_SERVERS)           == 0);
			this.InstallOnDomainControllers    = ((iFlags & FILTER_DOMAINCONTROLLERS) == 0);

			// Default client type
			string sDDT = (string)this.m_oSiteSettings.GetEmbeddedProperty(oCCM, "Default Client Type").GetPropertyValue("Value1");
			// An unknown stored value falls back to PlatformDependent, so a later Save writes it
			// back as "-1".
			switch (sDDT)
			{
				case "-1":
					this.PushClientType = PushInstallationClientTypes.PlatformDependent;
					break;
				case "0":
					this.PushClientType = PushInstallationClientTypes.LegacyClient;
					break;
				case "1":
					this.PushClientType = PushInstallationClientTypes.AdvancedClient;
					break;
				default:
					this.PushClientType = PushInstallationClientTypes.PlatformDependent;
					break;
			}
		}

		/// <summary>
		/// This method saves the current local properties to the SMSDB.
		/// </summary>
		public void SaveSettings()
		{
			ManagementObject oDDM = this.m_oSiteSettings.SMS_SCI_Component("SMS_DISCOVERY_DATA_MANAGER");
			ManagementObject oCCM = this.m_oSiteSettings.SMS_SCI_Component("SMS_CLIENT_CONFIG_MANAGER");

			// Active flag
			this.m_oSiteSettings.SetEmbeddedProperty(oDDM, "SETTINGS", 0,
				this.Enabled ? "ACTIVE" : "INACTIVE", "");

			// autoinstall flag (for servers)
			this.m_oSiteSettings.SetEmbeddedProperty(oDDM, "AutoInstallSiteSystem", 
				this.InstallOnSiteSystems ? 1 : 0, "", "");

			// Flags
			int iFlags =
				(this.InstallOnWorkstations      ? 0 : FILTER_WORKSTATIONS)        |
				(this.InstallOnServers           ? 0 : FILTER_SERVERS)             |
				(this.InstallOnDomainControllers ? 0 : FILTER_DOMAINCONTROLLERS);
			this.m_oSiteSettings.SetEmbeddedProperty(oDDM, "FILTERS", iFlags, "", "");

			// Default client type
			string sPushClientType = "-1";
			switch (this.PushClientType)
			{
				case PushInstallationClientTypes.PlatformDependent:
					sPushClientType = "-1";
					break;
				case PushInstallationClientTypes.LegacyClient:
					sPushClientType = "0";
					break;
				case PushInstallationClientTypes.AdvancedClient:
					sPushClientType = "1";
					break;
			}
			this.m_oSiteSettings.SetEmbeddedProperty(oCCM, "Default Client Type", 0, sPushClientType, "");

			// Both component objects are put before the commit, so the discovery and client-config
			// settings are committed together.
			oDDM.Put(new PutOptions(this.m_oSiteSettings.Context));
			oCCM.Put(new PutOptions(this.m_oSiteSettings.Context));
			this.m_oSiteSettings.AutoCommit();
		}
	}
}
