/*
 * Groups the client-agent settings objects of one site behind lazily built properties. Each
 * property builds its agent from the shared site settings on the first read and returns that same
 * object on later reads.
 */
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	public class SMSClientAgents
	{
		/// <summary>
		/// The same reference is handed to every agent constructor below, so all agents work
		/// against one site settings object.
		/// </summary>
		private SMSSiteSettings m_oSiteSettings = null;

		private SMSSoftwareDistributionClientAgent m_oSWDistClientAgent = null;

		private SMSHardwareInventoryClientAgent m_oHInvClientAgent = null;

		private SMSSoftwareInventoryClientAgent m_oSInvClientAgent = null;

		private SMSSoftwareMeteringClientAgent m_oSWMeteringClientAgent = null;

		private SMSRemoteToolsClientAgent m_oRemoteToolsClientAgent = null;

		/// <summary>
		/// Built on the first read only; later reads return the cached agent and never rebuild it.
		/// </summary>
		public SMSSoftwareDistributionClientAgent AdvertisedPrograms
		{
			get
			{
				if (m_oSWDistClientAgent == null)
					m_oSWDistClientAgent = new SMSSoftwareDistributionClientAgent(m_oSiteSettings);
				return m_oSWDistClientAgent;
			}
		}

		public SMSHardwareInventoryClientAgent HardwareInventory
		{
			get
			{
				if (m_oHInvClientAgent == null)
					m_oHInvClientAgent = new SMSHardwareInventoryClientAgent(m_oSiteSettings);
				return m_oHInvClientAgent;
			}
		}

		public SMSSoftwareInventoryClientAgent SoftwareInventory
		{
			get
			{
				if (m_oSInvClientAgent == null)
					m_oSInvClientAgent = new SMSSoftwareInventoryClientAgent(m_oSiteSettings);
				return m_oSInvClientAgent;
			}
		}

		public SMSSoftwareMeteringClientAgent SoftwareMetering
		{
			get
			{
				if (m_oSWMeteringClientAgent == null)
					m_oSWMeteringClientAgent = new SMSSoftwareMeteringClientAgent(m_oSiteSettings);
				return m_oSWMeteringClientAgent;
			}
		}

		public SMSRemoteToolsClientAgent RemoteTools
		{
			get
			{
				if (m_oRemoteToolsClientAgent == null)
					m_oRemoteToolsClientAgent = new SMSRemoteToolsClientAgent(m_oSiteSettings);
				return m_oRemoteToolsClientAgent;
			}
		}

		/// <summary>
		/// The constructor is internal and has no null check. A null settings object is passed on
		/// to each agent when it is first read.
		/// </summary>
		internal SMSClientAgents(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
		}
	}
}
