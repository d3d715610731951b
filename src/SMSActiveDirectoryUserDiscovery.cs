using System;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// Wrapper class to manage Active Directory User Discovery Agent settings.
	/// </summary>
	public class SMSActiveDirectoryUserDiscovery
	{
		/// <summary>
		/// Indicates if the Active Directory User Discovery Agent is enabled or disabled.
		/// </summary>
		public bool Enabled = false;

		/// <summary>
		/// Indicates if the Active Directory User Discovery Agent should be asked to run now.
		/// </summary>
		public bool RunNow = false;

		/// <summary>
		/// Indicates the polling schedule to be used by the Active Directory User Discovery Agent.
		/// </summary>
		public SMSScheduleToken PollingSchedule = null;

		private SMSSiteSettings		m_oSiteSettings = null;
		private SMSActiveDirectoryContainerCollection
									m_cADContainers = new SMSActiveDirectoryContainerCollection();

		/// <summary>
		/// Strings representing Active Directory Containers which the Active Directory
		/// User Discovery Agent should scan.
		/// </summary>
		public SMSActiveDirectoryContainerCollection Containers
		{
			get { return m_cADContainers; }
		}

		internal SMSActiveDirectoryUserDiscovery(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
			RefreshSettings();
		}

		/// <summary>
		/// Reloads settings for this class from database.
		/// </summary>
		public void RefreshSettings()
		{
			// Same pattern as the other agents: enabled only for the exact string "ACTIVE".
			System.Management.ManagementObject oComponent = m_oSiteSettings.SMS_SCI_Component("SMS_AD_USER_DISCOVERY_AGENT");
			Enabled = ((string) m_oSiteSettings.GetEmbeddedProperty(oComponent, "SETTINGS").GetPropertyValue("Value1") == "ACTIVE");
			RunNow = false;
			m_cADContainers.Clear();
			string[] values = m_oSiteSettings.GetEmbeddedPropertyList(oComponent, "AD Containers");
			if (values != null)
			{
				// Containers are stored three values per entry: path, recursive flag,
				// include-groups flag. "0" means true and any other value means false. A list
				// whose length is not a multiple of three throws on the final entry.
				for (int i = 0; i <= values.GetUpperBound(0); i += 3)
				{
					string ADPath = values[i];
					bool recursive = (values[i + 1].ToLower() == "0");
					bool includeGroups = (values[i + 2].ToLower() == "0");
					m_cADContainers.Add(new SMSActiveDirectoryContainer(ADPath, recursive, includeGroups));
				}
			}
			string polling = (string) m_oSiteSettings.GetEmbeddedProperty(oComponent, "Startup Schedule").GetPropertyValue("Value1");
			// An empty schedule string maps to null.
			if (polling == "") PollingSchedule = null;
			else PollingSchedule = SMSScheduleToken.ReadFromTokenString(polling);
		}

		/// <summary>
		/// Saves settings for this class to database.
		/// </summary>
		public void SaveSettings()
		{
			System.Management.ManagementObject oComponent = m_oSiteSettings.SMS_SCI_Component("SMS_AD_USER_DISCOVERY_AGENT");
			oComponent.SetPropertyValue("Flag", (uint)(Enabled ? 6 : 2));
			m_oSiteSettings.SetEmbeddedProperty(oComponent, "SETTINGS", 0, (Enabled ? "ACTIVE" : "INACTIVE"), "");
			if (RunNow)
			{
				// The run count starts at 1 or goes up by one from the stored value; RunNow is
				// then cleared so the request is written once.
				int runCount = 1; // initial run to perform
				System.Management.ManagementBaseObject oProp = m_oSiteSettings.GetEmbeddedProperty(oComponent, "Run Count");
				if (oProp != null)
				{
					runCount = System.Convert.ToInt32(oProp.GetPropertyValue("Value"));
					++runCount;
				}
				m_oSiteSettings.SetEmbeddedProperty(oComponent, "Run Count", runCount, "", "");
				RunNow = false;
			}
			// Writes the three values per container in the order RefreshSettings reads them, with
			// "0" for true and "1" for false.
			System.Collections.Specialized.StringCollection values = new System.Collections.Specialized.StringCollection();
			foreach (SMSActiveDirectoryContainer container in m_cADContainers)
			{
				values.Add(container.LDAPPath);
				values.Add(container.Recursive ? "0" : "1");
				values.Add(container.IncludeGroups ? "0" : "1");
			}
			m_oSiteSettings.SetEmbeddedPropertyList(oComponent, "AD Containers", values);
			string schedule = "";
			if (PollingSchedule != null) schedule = PollingSchedule.GetTokenString();
			m_oSiteSettings.SetEmbeddedProperty(oComponent, "Startup Schedule", 0, schedule, "");
			oComponent.Put(new System.Management.PutOptions(m_oSiteSettings.Context));
			m_oSiteSettings.AutoCommit();
		}
	}
}
