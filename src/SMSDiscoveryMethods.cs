/*
 * Gives access to one site's discovery agent settings. Each agent object is created on first
 * request, then cached, and all of them share the site settings object given to the internal
 * constructor. The Windows user agent reads its component from those settings when it is created
 * and again on RefreshSettings, and exposes the values as public fields. SaveSettings writes those
 * fields back into the same component, puts it, and then calls AutoCommit.
 */
using System;
using System.Collections.Specialized;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// Represents the container of the discovery agents
	/// </summary>
	public class SMSDiscoveryMethods
	{
		// All these are lazy properties
		private SMSWindowsUserDiscovery m_oWindowsUserDiscovery = null;
		public SMSWindowsUserDiscovery WindowsUserDiscovery
		{
			get
			{
				// The first access builds the agent, whose constructor reads its settings at once.
				// Later accesses return that same instance, so edits made on it persist until they
				// are saved or refreshed.
				if (m_oWindowsUserDiscovery == null) m_oWindowsUserDiscovery = new SMSWindowsUserDiscovery(m_oSiteSettings);
				return m_oWindowsUserDiscovery;
			}
		}

		private SMSWindowsUserGroupDiscovery m_oWindowsUserGroupDiscovery = null;
		public SMSWindowsUserGroupDiscovery WindowsUserGroupDiscovery
		{
			get
			{
				if (m_oWindowsUserGroupDiscovery == null) m_oWindowsUserGroupDiscovery = new SMSWindowsUserGroupDiscovery(m_oSiteSettings);
				return m_oWindowsUserGroupDiscovery;
			}
		}

		private SMSHeartbeatDiscovery m_oHeartbeatDiscovery = null;
		public SMSHeartbeatDiscovery HeartbeatDiscovery
		{
			get
			{
				if (m_oHeartbeatDiscovery == null) m_oHeartbeatDiscovery = new SMSHeartbeatDiscovery(m_oSiteSettings);
				return m_oHeartbeatDiscovery;
			}
		}

		private SMSNetworkDiscovery m_oNetworkDiscovery = null;
		public SMSNetworkDiscovery NetworkDiscovery
		{
			get
			{
				if (m_oNetworkDiscovery == null) m_oNetworkDiscovery = new SMSNetworkDiscovery(m_oSiteSettings);
				return m_oNetworkDiscovery;
			}
		}

		private SMSActiveDirectoryUserDiscovery m_oADUserDiscovery = null;
		public SMSActiveDirectoryUserDiscovery ActiveDirectoryUserDiscovery
		{
			get
			{
				if (m_oADUserDiscovery == null) m_oADUserDiscovery = new SMSActiveDirectoryUserDiscovery(m_oSiteSettings);
				return m_oADUserDiscovery;
			}
		}

		private SMSActiveDirectorySystemDiscovery m_oADSystemDiscovery = null;
		public SMSActiveDirectorySystemDiscovery ActiveDirectorySystemDiscovery
		{
			get
			{
				if (m_oADSystemDiscovery == null) m_oADSystemDiscovery = new SMSActiveDirectorySystemDiscovery(m_oSiteSettings);
				return m_oADSystemDiscovery;
			}
		}

		private SMSActiveDirectorySystemGroupDiscovery m_oADSystemGroupDiscovery = null;
		public SMSActiveDirectorySystemGroupDiscovery ActiveDirectorySystemGroupDiscovery
		{
			get
			{
				if (m_oADSystemGroupDiscovery == null) m_oADSystemGroupDiscovery = new SMSActiveDirectorySystemGroupDiscovery(m_oSiteSettings);
				return m_oADSystemGroupDiscovery;
			}
		}
	

		private SMSSiteSettings m_oSiteSettings = null;

		internal SMSDiscoveryMethods(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
		}
	}

	public class SMSWindowsUserDiscovery
	{
		// Core settings
		public bool Enabled;
		public bool RunNow;
		public SMSScheduleToken PollingSchedule;
		/// <summary>
		/// The list is cleared and refilled in place by RefreshSettings, so a reference taken from
		/// Domains stays valid across refreshes.
		/// </summary>
		private StringCollection m_cDomains = new StringCollection();
		public StringCollection Domains { get { return m_cDomains; } }

		// Constructor

		private SMSSiteSettings m_oSiteSettings = null;

		internal SMSWindowsUserDiscovery(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
			RefreshSettings();
		}

		public void RefreshSettings()
		{
			ManagementObject oUserDA = m_oSiteSettings.SMS_SCI_Component("SMS_NT_USER_DISCOVERY_AGENT");

			// Enabled is true only when Value1 of the SETTINGS embedded property equals ACTIVE
			// exactly; any other text, including a different case, reads as disabled.
			Enabled = ((string) m_oSiteSettings.GetEmbeddedProperty(oUserDA, "SETTINGS").GetPropertyValue("Value1") == "ACTIVE");
			// RunNow is a one-shot request that is never read back from the component, so each
			// refresh clears it.
			RunNow = false;

			// Domains
			m_cDomains.Clear();
			// The list holds four slots per domain and only the first of each group is kept. For
			// eight entries, indices 0 and 4 become two domains. An empty list has an upper bound
			// of -1, so no domain is added.
			string[] aDomains = m_oSiteSettings.GetEmbeddedPropertyList(oUserDA, "NT Domains");
			for (int iIndex=0; iIndex<=aDomains.GetUpperBound(0); iIndex += 4)
				m_cDomains.Add(aDomains[iIndex + 0]);

			// Schedule

			string sSchedule = (string) m_oSiteSettings.GetEmbeddedProperty(oUserDA, "Startup Schedule").GetPropertyValue("Value1");
			if (sSchedule == "")
				PollingSchedule = null;
			else
				PollingSchedule = SMSScheduleToken.ReadFromTokenString(sSchedule);
		}

		public void SaveSettings()
		{
			ManagementObject oUserDA = m_oSiteSettings.SMS_SCI_Component("SMS_NT_USER_DISCOVERY_AGENT");
			
			oUserDA.SetPropertyValue("Flag", (uint) (Enabled ? 6 : 2));

			m_oSiteSettings.SetEmbeddedProperty(oUserDA, "SETTINGS", 0, Enabled ? "ACTIVE" : "INACTIVE", "");

			// A run request increments Run Count, so a stored 3 becomes 4, and a missing property
			// starts it at 1. RunNow is then cleared so that a second save does not request
			// another run.
			if (RunNow)
			{
				int iCurrent = 1;
				ManagementBaseObject oPropertyValue = m_oSiteSettings.GetEmbeddedProperty(oUserDA, "Run Count");
				if (oPropertyValue != null)
				{
					iCurrent = Convert.ToInt32(oPropertyValue.GetPropertyValue("Value"));
					iCurrent++;
				}
				m_oSiteSettings.SetEmbeddedProperty(oUserDA, "Run Count", iCurrent, "", "");
						
				RunNow = false;
			}

			// Rebuilds the four-slot layout that RefreshSettings reads, filling only slot 0 of
			// each group and leaving the other three null; two domains produce an eight-element
			// array.
			string[] aDomains = new string[m_cDomains.Count * 4];
			for (int iIndex=0; iIndex<m_cDomains.Count; iIndex++)
				aDomains[(iIndex * 4) + 0] = m_cDomains[iIndex];
			m_oSiteSettings.SetEmbeddedPropertyList(oUserDA, "NT Domains", aDomains);

			// A null schedule is saved as an empty string, which RefreshSettings reads back as
			// null.
			string sSchedule = "";
			if (PollingSchedule != null) sSchedule = PollingSchedule.GetTokenString();

			m_oSiteSettings.SetEmbeddedProperty(oUserDA, "Startup Schedule", 0, sSchedule, "");

			// The embedded property edits above reach the component only through this Put, and
			// AutoCommit runs after the component has been written.
			oUserDA.Put(new PutOptions(m_oSiteSettings.Context));

			m_oSiteSettings.AutoCommit();
		}
	}
}
