using System;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// Wrapper class to manage Windows User Group Discovery Agent settings.
	/// </summary>
	public class SMSWindowsUserGroupDiscovery
	{
		/// <summary>
		/// Indicates if the Windows User Group Discovery Agent is enabled or disabled.
		/// </summary>
		public bool Enabled = false;

		/// <summary>
		/// Indicates if the Windows User Group Discovery Agent should be asked to run now.
		/// </summary>
		public bool RunNow = false;

		/// <summary>
		/// Indicates the polling schedule to be used by the Windows User Group Discovery Agent.
		/// </summary>
		public SMSScheduleToken PollingSchedule = null;

		private SMSSiteSettings		m_oSiteSettings = null;
		private System.Collections.Specialized.StringCollection
									m_cDomains = new System.Collections.Specialized.StringCollection();

		/// <summary>
		/// Strings representing domains which the Windows User Group Discovery Agent should scan.
		/// </summary>
		public System.Collections.Specialized.StringCollection Domains
		{
			get { return m_cDomains; }
		}

		internal SMSWindowsUserGroupDiscovery(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
			RefreshSettings();
		}

		/// <summary>
		/// Reloads settings for this class from database.
		/// </summary>
		public void RefreshSettings()
		{
			System.Management.ManagementObject oComponent = m_oSiteSettings.SMS_SCI_Component("SMS_NT_USER_GROUP_DISCOVERY_AGENT");
			// Enabled is true only for the exact string "ACTIVE"; any other value, including a
			// different case, reads as disabled.
			Enabled = ((string) m_oSiteSettings.GetEmbeddedProperty(oComponent, "SETTINGS").GetPropertyValue("Value1") == "ACTIVE");
			RunNow = false;
			m_cDomains.Clear();
			string[] values = m_oSiteSettings.GetEmbeddedPropertyList(oComponent, "NT Domains");
			// Domains are stored four slots per entry with the name in the first slot, so only
			// every fourth value is read. Example: 8 values yield 2 domains, from indexes 0 and 4.
			for (int i = 0; i <= values.GetUpperBound(0); i += 4)
				m_cDomains.Add(values[i]);
			string polling = (string) m_oSiteSettings.GetEmbeddedProperty(oComponent, "Startup Schedule").GetPropertyValue("Value1");
			// An empty stored schedule maps to null, and SaveSettings writes null back as an empty
			// string.
			if (polling == "") PollingSchedule = null;
			else PollingSchedule = SMSScheduleToken.ReadFromTokenString(polling);
		}

		/// <summary>
		/// Saves settings for this class to database.
		/// </summary>
		public void SaveSettings()
		{
			System.Management.ManagementObject oComponent = m_oSiteSettings.SMS_SCI_Component("SMS_NT_USER_GROUP_DISCOVERY_AGENT");
			// Flag is written as 6 when enabled and 2 when disabled, the same values the other
			// discovery classes use.
			oComponent.SetPropertyValue("Flag", (uint)(Enabled ? 6 : 2));
			m_oSiteSettings.SetEmbeddedProperty(oComponent, "SETTINGS", 0, (Enabled ? "ACTIVE" : "INACTIVE"), "");
			if (RunNow)
			{
				// Without a stored Run Count the first request writes 1; otherwise the stored
				// value goes up by one, so each save with RunNow set makes a new request.
				int runCount = 1; // initial run to perform
				System.Management.ManagementBaseObject oProp = m_oSiteSettings.GetEmbeddedProperty(oComponent, "Run Count");
				if (oProp != null)
				{
					runCount = System.Convert.ToInt32(oProp.GetPropertyValue("Value"));
					++runCount;
				}
				m_oSiteSettings.SetEmbeddedProperty(oComponent, "Run Count", runCount, "", "");
				// RunNow is cleared once the request is written, so a second save does not ask for
				// another run.
				RunNow = false;
			}
			// The other three slots of each entry are left null, which keeps the four-slot layout
			// that RefreshSettings reads.
			string[] data = new string[m_cDomains.Count * 4];
			for (int i = 0; i < m_cDomains.Count; i++) data[i * 4] = m_cDomains[i];
			m_oSiteSettings.SetEmbeddedPropertyList(oComponent, "NT Domains", data);
			string schedule = "";
			if (PollingSchedule != null) schedule = PollingSchedule.GetTokenString();
			m_oSiteSettings.SetEmbeddedProperty(oComponent, "Startup Schedule", 0, schedule, "");
			oComponent.Put(new System.Management.PutOptions(m_oSiteSettings.Context));
			// Put sends the object with the shared context before AutoCommit runs, so the changed
			// object is in place when the commit happens.
			m_oSiteSettings.AutoCommit();
		}
	}
}
