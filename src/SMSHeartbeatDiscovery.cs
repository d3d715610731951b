namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// Wrapper class to manage Heartbeat Discovery settings.
	/// </summary>
	public class SMSHeartbeatDiscovery
	{
		/// <summary>
		/// Indicates if Heartbeat Discovery is enabled or disabled.
		/// </summary>
		public bool Enabled = false;

		/// <summary>
		/// Indicates the interval at which clients should send Heartbeat Discovery data updates.
		/// </summary>
		public SMSScheduleToken Schedule = null;

		private SMSSiteSettings		m_oSiteSettings = null;

		internal SMSHeartbeatDiscovery(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
			RefreshSettings();
		}

		/// <summary>
		/// Reloads settings for this class from database.
		/// </summary>
		public void RefreshSettings()
		{
			System.Management.ManagementObject oClientConfig = m_oSiteSettings.SMS_SCI_ClientConfig("Client Properties");
			// The stored value is cast to uint, so it must be an unsigned integer; only 1 counts
			// as enabled.
			Enabled = ((uint) m_oSiteSettings.GetEmbeddedProperty(oClientConfig, "Enable Heartbeat DDR").GetPropertyValue("Value") == 1);
			// The schedule is read from Value2, not Value1, matching the REG_SZ string that
			// SaveSettings writes into the fourth argument.
			string refresh = (string) m_oSiteSettings.GetEmbeddedProperty(oClientConfig, "DDR Refresh Interval").GetPropertyValue("Value2");
			if (refresh == "") Schedule = null;
			else Schedule = SMSScheduleToken.ReadFromTokenString(refresh);
		}

		/// <summary>
		/// Saves settings for this class to database.
		/// </summary>
		public void SaveSettings()
		{
			System.Management.ManagementObject oClientConfig = m_oSiteSettings.SMS_SCI_ClientConfig("Client Properties");
			// Enabled is written as the number 1 or 0 with type REG_DWORD, which RefreshSettings
			// compares with 1.
			m_oSiteSettings.SetEmbeddedProperty(oClientConfig, "Enable Heartbeat DDR", (Enabled ? 1 : 0), "REG_DWORD", "");
			string schedule = "";
			if (Schedule != null) schedule = Schedule.GetTokenString();
			// The schedule is passed as the string argument with type REG_SZ and a numeric value
			// of 0; an empty string means there is no schedule.
			m_oSiteSettings.SetEmbeddedProperty(oClientConfig, "DDR Refresh Interval", 0, "REG_SZ", schedule);
			oClientConfig.Put(new System.Management.PutOptions(m_oSiteSettings.Context));
			m_oSiteSettings.AutoCommit();
		}
	}
}
