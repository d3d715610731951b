using System;
using System.Collections;
using System.Collections.Specialized;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	// Wrapper class for SMS_AD_SYSTEM_GROUP_DISCOVERY_AGENT
	public class SMSActiveDirectorySystemGroupDiscovery
	{
		// Local Variables.
		public bool Enabled;
		public bool RunNow;
		public SMSScheduleToken PollingSchedule;
		
		// Public Properties
		public SMSActiveDirectoryContainerCollection Containers
		{
			get {return(m_cADContainers);}
		}

		// Private Properties and Variables
		private SMSSiteSettings m_oSiteSettings = null;
		private SMSActiveDirectoryContainerCollection m_cADContainers = new SMSActiveDirectoryContainerCollection();

		// Private Functions
		internal SMSActiveDirectorySystemGroupDiscovery(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
			RefreshSettings();
		}

		// Public Functions
		public void RefreshSettings()
		{
			// Collect the current settings from the site control file.
			
			ManagementObject oADAgent = m_oSiteSettings.SMS_SCI_Component("SMS_AD_SYSTEM_GROUP_DISCOVERY_AGENT");

			// Enabled State.
			Enabled = (string)m_oSiteSettings.GetEmbeddedProperty(oADAgent,"SETTINGS").GetPropertyValue("Value1") == "ACTIVE";

			// This setting is a trigger.
			RunNow = false;

			// Retrieve all of the groups.
			m_cADContainers.Clear();
			// The list is flat, three entries per container: LDAP path, recursive flag,
			// include-groups flag. A length not divisible by three makes the last pass read past
			// the end and throw.
			string[] sContainers = m_oSiteSettings.GetEmbeddedPropertyList(oADAgent, "AD Containers");
			if(sContainers != null)
			{
				for(int x = 0; x <= sContainers.GetUpperBound(0);x += 3)
				{
					string sLDAPPath = sContainers[x];
					// In these flags "0" means yes and anything else means no, so "0" gives true.
					// SaveSettings writes the same encoding back.
					bool bRecursive = sContainers[x + 1].ToLower() == "0";
					bool bIncludeGroups = sContainers[x + 2].ToLower() == "0";
					m_cADContainers.Add(new SMSActiveDirectoryContainer(sLDAPPath, bRecursive, bIncludeGroups));
				}
			}

			// Make sure there isn't already an empty schedule stored in the file.
			// And create a new token if it exists
			string sStartupSchedule = (string)m_oSiteSettings.GetEmbeddedProperty(oADAgent, "Startup Schedule").GetPropertyValue("Value1");
			// An empty token string means no schedule was stored; PollingSchedule stays null
			// rather than parsing an empty token.
			if(sStartupSchedule == "")
				PollingSchedule = null;
			else
				PollingSchedule = SMSScheduleToken.ReadFromTokenString(sStartupSchedule);

		}

		public void SaveSettings()
		{
			// Collect the current settings from the site control file.
			
			ManagementObject oADAgent = m_oSiteSettings.SMS_SCI_Component("SMS_AD_SYSTEM_GROUP_DISCOVERY_AGENT");

			// Enabled State.
			oADAgent.SetPropertyValue("Flag", (uint)(Enabled ? 6 : 2));
			// Value1 of SETTINGS is what RefreshSettings reads back, so "ACTIVE" here is the only
			// value that reloads as enabled.
			m_oSiteSettings.SetEmbeddedProperty(oADAgent, "SETTINGS", 0, Enabled ? "ACTIVE" : "INACTIVE","");
			
			// Update the run count so the agent runs again.
			if(RunNow)
			{
				// Get the current count.
				int iCount = 1;
				// A missing Run Count starts at 1; an existing one is incremented. The changed
				// count is what makes the agent run again.
				ManagementBaseObject mboProp = m_oSiteSettings.GetEmbeddedProperty(oADAgent, "Run Count");
				if(mboProp != null)
				{
					iCount = System.Convert.ToInt32(mboProp.GetPropertyValue("Value"));
					iCount ++;
				}
				m_oSiteSettings.SetEmbeddedProperty(oADAgent, "Run Count", iCount, "", "");

				// This setting is a trigger.
				RunNow = false;
			}

			// Store the containers as a string collection.
			StringCollection sADContainers = new StringCollection();
			// Written in the same three-entry order RefreshSettings expects, with "0" for true and
			// "1" for false. Reordering these adds breaks reloading.
			foreach(SMSActiveDirectoryContainer oContainer in m_cADContainers)
			{
				sADContainers.Add(oContainer.LDAPPath);
				sADContainers.Add(oContainer.Recursive ? "0" : "1");
				sADContainers.Add(oContainer.IncludeGroups ? "0" : "1");
			}
			m_oSiteSettings.SetEmbeddedPropertyList(oADAgent, "AD Containers", sADContainers);

			// Update the polling schedule.
			string sSchedToken = "";
			// A null schedule is stored as an empty string, which RefreshSettings turns back into
			// null.
			if(PollingSchedule != null)
				sSchedToken = PollingSchedule.GetTokenString();
			m_oSiteSettings.SetEmbeddedProperty(oADAgent, "Startup Schedule", 0, sSchedToken, "");

			// Save everything to the site.
			oADAgent.Put(new PutOptions(m_oSiteSettings.Context));
			// Put alone only writes the component; AutoCommit is called after it so the change
			// reaches the site.
			m_oSiteSettings.AutoCommit();
		}
	}

	// Wrapper class for SMS_SCI_ADSYSGROUPCONT
	public class SMSActiveDirectoryContainer
	{
		// Local variables
		public string LDAPPath;
		public bool Recursive;
		public bool IncludeGroups;
		
		// Public Functions
		public SMSActiveDirectoryContainer(string sLDAPPath, bool bRecursive, bool bIncludeGroups)
		{
			LDAPPath = sLDAPPath;
			Recursive = bRecursive;
			IncludeGroups = bIncludeGroups;
		}
	}

	// Collection of SMSActiveDirectoryContainer objects
	public class SMSActiveDirectoryContainerCollection : IEnumerable
	{
		// Local members.
		private ArrayList m_alItems = new ArrayList();

		// Private Functions.
		internal SMSActiveDirectoryContainerCollection(){}

		// Public Functions.
		public int Count
		{
			get{return(m_alItems.Count);}
		}

		public void Clear()
		{
			m_alItems.Clear();
		}

		public bool Contains(string sLDAPPath)
		{
			foreach(SMSActiveDirectoryContainer oADC in m_alItems)
				if(oADC.LDAPPath.ToLower() == sLDAPPath.ToLower())
					return(true);
			return(false);
		}

		public void Add(SMSActiveDirectoryContainer oItem)
		{
			m_alItems.Add(oItem);
		}
		
		public void Insert(SMSActiveDirectoryContainer oItem, int iIndex)
		{
			m_alItems.Insert(iIndex, oItem);
		}

		public void Remove(SMSActiveDirectoryContainer oItem)
		{
			m_alItems.Remove(oItem);
		}

		public void RemoveAt(int iIndex)
		{
			m_alItems.RemoveAt(iIndex);
		}

		public SMSActiveDirectoryContainer this [int iIndex]
		{
			get{return((SMSActiveDirectoryContainer) m_alItems[iIndex]);} 
		}

		public IEnumerator GetEnumerator()
		{
			return(m_alItems.GetEnumerator());
		}
	}
}
