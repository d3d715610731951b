using System;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// Wrapper class to manage Network Discovery settings.
	/// </summary>
	public class SMSNetworkDiscovery
	{
		/// <summary>
		/// Indicates if Network Discovery is enabled or disabled.
		/// </summary>
		public bool Enabled = false;
		
		/// <summary>
		/// Indicates the scope of Network Discovery.
		/// </summary>
		public NetworkDiscoveryTypes DiscoveryType;

		/// <summary>
		/// Indicates if network discovery should be performed in a slow network environment.
		/// </summary>
		public bool SlowNetwork = false;

		/// <summary>
		/// Indicates if discovery should automatically include subnets local to the Site Server.
		/// </summary>
		public bool SearchLocalSubnets = false;

		/// <summary>
		/// Indicates if discovery should automatically include domains local to the Site Server.
		/// </summary>
		public bool SearchLocalDomain = false;

		/// <summary>
		/// Indicates the maximum SNMP Hop Count which is to be used during Network Discovery.
		/// </summary>
		public int MaxSNMPHops;

		/// <summary>
		/// Indicates if DHCP Servers local to the Site Server should be automatically included.
		/// </summary>
		public bool UseLocalDHCP = false;

		private SMSSiteSettings		m_oSiteSettings = null;
		private SMSNetworkDiscoverySubnetCollection
									m_cSubnets = new SMSNetworkDiscoverySubnetCollection();

		/// <summary>
		/// Subnets to be used during network discovery.
		/// </summary>
		public SMSNetworkDiscoverySubnetCollection Subnets
		{
			get { return m_cSubnets; }
		}

		private SMSNetworkDiscoveryDomainCollection
									m_cDomains = new SMSNetworkDiscoveryDomainCollection();

		/// <summary>
		/// Domains to be used during network discovery.		
		/// </summary>
		public SMSNetworkDiscoveryDomainCollection Domains
		{
			get { return m_cDomains; }
		}

		private System.Collections.Specialized.StringCollection
									m_cSNMPCommunityNames = new System.Collections.Specialized.StringCollection();

		/// <summary>
		/// Strings repreenting SNMP Community Names to be used during network discovery.
		/// </summary>
		public System.Collections.Specialized.StringCollection SNMPCommunityNames
		{
			get { return m_cSNMPCommunityNames; }
		}

		private System.Collections.Specialized.StringCollection
									m_cSNMPDevices = new System.Collections.Specialized.StringCollection();

		/// <summary>
		/// Strings representing devices which should be SNMP queried during network discovery.
		/// </summary>
		public System.Collections.Specialized.StringCollection SNMPDevices
		{
			get { return m_cSNMPDevices; }
		}

		private System.Collections.Specialized.StringCollection
									m_cDHCPServers = new System.Collections.Specialized.StringCollection();

		/// <summary>
		/// Strings representing DHCP Servers which should be queried for client information during network discovery.
		/// </summary>
		public System.Collections.Specialized.StringCollection DHCPServers
		{
			get { return m_cDHCPServers; }
		}
		
		private SMSScheduleTokenCollection
									m_cSchedules = new SMSScheduleTokenCollection();

		/// <summary>
		/// Schedules at which Network Discovery should periodically run.
		/// </summary>
		public SMSScheduleTokenCollection Schedules
		{
			get { return m_cSchedules; }
		}

		internal SMSNetworkDiscovery(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
			RefreshSettings();
		}

		/// <summary>
		/// Reloads settings for this class from database.
		/// </summary>
		public void RefreshSettings()
		{
			System.Management.ManagementObject oComponent = m_oSiteSettings.SMS_SCI_Component("SMS_NETWORK_DISCOVERY");
			System.Management.ManagementObject oConfiguration = m_oSiteSettings.SMS_SCI_Configuration("SMS_NETWORK_DISCOVERY");

			// unpack settings

			Enabled = ((uint) oComponent.GetPropertyValue("Flag") == 6);
			string discoveryType = (string) m_oSiteSettings.GetEmbeddedProperty(oConfiguration, "Discovery Type").GetPropertyValue("Value1");
			// The comparison ignores case. Any value other than the two listed, including
			// "Topology Client And Client OS", maps to the widest scope.
			switch (discoveryType.ToLower())
			{
				case "topology":
					DiscoveryType = NetworkDiscoveryTypes.Topology;
					break;

				case "topology and client":
					DiscoveryType = NetworkDiscoveryTypes.TopologyAndClient;
					break;

				default:
					DiscoveryType = NetworkDiscoveryTypes.TopologyClientAndClientOS;
					break;
			}
			// Only "slow" in any case sets SlowNetwork; "Fast" or anything else clears it.
			SlowNetwork = (((string) m_oSiteSettings.GetEmbeddedProperty(oConfiguration,
				"Network Speed").GetPropertyValue("Value1")).ToLower() == "slow");
			// Unlike the speed setting, the local-subnet flag is compared with case, so only
			// "TRUE" counts.
			SearchLocalSubnets = ((string) m_oSiteSettings.GetEmbeddedProperty(oComponent,
				"Subnet Include Local").GetPropertyValue("Value1") == "TRUE");
			// Include and exclude lists are merged into one collection, with Enabled marking which
			// list each entry came from. All includes come first, then all excludes.
			m_cSubnets.Clear();
			string[] values = m_oSiteSettings.GetEmbeddedPropertyList(oComponent, "Subnet Include");
			string[] values2 = m_oSiteSettings.GetEmbeddedPropertyList(oComponent, "Subnet Exclude");
			if (values != null)
			{
				foreach (string val in values)
				{
					int p = val.IndexOf(" ");
					string subnet = val.Substring(0, p);
					string mask = val.Substring(p + 1);
					m_cSubnets.Add(new SMSNetworkDiscoverySubnet(true, subnet, mask));
				}
			}
			if (values2 != null)
			{
				foreach (string val in values2)
				{
					int p = val.IndexOf(" ");
					string subnet = val.Substring(0, p);
					string mask = val.Substring(p + 1);
					m_cSubnets.Add(new SMSNetworkDiscoverySubnet(false, subnet, mask));
				}
			}
			SearchLocalDomain = ((string) m_oSiteSettings.GetEmbeddedProperty(oComponent,
				"Domain Include Local").GetPropertyValue("Value1") == "TRUE");
			// Domains follow the same include-then-exclude merge as subnets, marking excluded ones
			// with Enabled false.
			m_cDomains.Clear();
			values = m_oSiteSettings.GetEmbeddedPropertyList(oComponent, "Domain Include");
			values2 = m_oSiteSettings.GetEmbeddedPropertyList(oComponent, "Domain Exclude");
			if (values != null)
				foreach (string val in values)
					m_cDomains.Add(new SMSNetworkDiscoveryDomain(true, val));
			if (values2 != null)
				foreach (string val in values2)
					m_cDomains.Add(new SMSNetworkDiscoveryDomain(false, val));
			// The hop count is stored as a string; Convert.ToInt32 throws if it is not a number.
			MaxSNMPHops = System.Convert.ToInt32((string) m_oSiteSettings.GetEmbeddedProperty(oComponent, 
				"Router Hop Count").GetPropertyValue("Value1"));
			UseLocalDHCP = ((string) m_oSiteSettings.GetEmbeddedProperty(oComponent,
				"DHCP Include Local").GetPropertyValue("Value1") == "TRUE");
			m_cSNMPCommunityNames.Clear();
			values = m_oSiteSettings.GetEmbeddedPropertyList(oComponent, "Community Names");
			if (values != null) m_cSNMPCommunityNames.AddRange(values);
			m_cSNMPDevices.Clear();
			values = m_oSiteSettings.GetEmbeddedPropertyList(oComponent, "Address Include");
			if (values != null) m_cSNMPDevices.AddRange(values);
			m_cDHCPServers.Clear();
			values = m_oSiteSettings.GetEmbeddedPropertyList(oComponent, "DHCP Include");
			if (values != null) m_cDHCPServers.AddRange(values);
			// Clearing first leaves an empty collection when no Startup Schedule property exists;
			// otherwise a new collection parsed from the stored string replaces it.
			m_cSchedules.Clear();
			System.Management.ManagementBaseObject oSchedules = m_oSiteSettings.GetEmbeddedProperty(oComponent, "Startup Schedule");
			if (oSchedules != null)
			{
				string scheduleString = (string) oSchedules.GetPropertyValue("Value1");
				m_cSchedules = new SMSScheduleTokenCollection(scheduleString);
			}
		}

		/// <summary>
		/// Saves settings for this class to database.
		/// </summary>
		public void SaveSettings()
		{
			System.Management.ManagementObject oComponent = m_oSiteSettings.SMS_SCI_Component("SMS_NETWORK_DISCOVERY");
			System.Management.ManagementObject oConfiguration = m_oSiteSettings.SMS_SCI_Configuration("SMS_NETWORK_DISCOVERY");

			// pack settings

			oComponent.SetPropertyValue("Flag", (uint)(Enabled ? 6 : 2));
			// Discovery Enabled is written to both the component and the configuration object so
			// the two stay in step.
			m_oSiteSettings.SetEmbeddedProperty(oComponent, "Discovery Enabled", 0, (Enabled ? "TRUE" : "FALSE"), "");
			m_oSiteSettings.SetEmbeddedProperty(oConfiguration, "Discovery Enabled", 0, (Enabled ? "TRUE" : "FALSE"), "");
			// Each scope sets the discovery and validation protocol lists together with the
			// Discovery Type label that RefreshSettings reads back. Only the widest scope adds
			// NETBIOS validation, and Topology leaves out NETBIOS and DHCP discovery.
			switch (DiscoveryType)
			{
				case NetworkDiscoveryTypes.TopologyClientAndClientOS:
					m_oSiteSettings.SetEmbeddedPropertyList(oComponent, "Address Discovery Protocols",
						new string[] { "OSPF", "RIP", "NETBIOS", "DHCP" });
					m_oSiteSettings.SetEmbeddedPropertyList(oComponent, "Address Validation Protocols",
						new string[] { "ICMP", "NAME_RESOLVE", "NETBIOS" });
					m_oSiteSettings.SetEmbeddedProperty(oConfiguration, "Discovery Type", 0,
						"Topology Client And Client OS", "");
					break;

				case NetworkDiscoveryTypes.TopologyAndClient:
					m_oSiteSettings.SetEmbeddedPropertyList(oComponent, "Address Discovery Protocols",
						new string[] { "OSPF", "RIP", "NETBIOS", "DHCP" });
					m_oSiteSettings.SetEmbeddedPropertyList(oComponent, "Address Validation Protocols",
						new string[] { "ICMP", "NAME_RESOLVE" });
					m_oSiteSettings.SetEmbeddedProperty(oConfiguration, "Discovery Type", 0,
						"Topology And Client", "");
					break;

				case NetworkDiscoveryTypes.Topology:
					m_oSiteSettings.SetEmbeddedPropertyList(oComponent, "Address Discovery Protocols",
						new string[] { "OSPF", "RIP" });
					m_oSiteSettings.SetEmbeddedPropertyList(oComponent, "Address Validation Protocols",
						new string[] { "ICMP", "NAME_RESOLVE" });
					m_oSiteSettings.SetEmbeddedProperty(oConfiguration, "Discovery Type", 0,
						"Topology", "");
					break;
			}

			// Slow mode halves concurrency and doubles timeouts: 10 outstanding pings instead of
			// 50, 5 device sessions instead of 10, and 2000 instead of 1000 for both timeouts.
			// Only the Slow or Fast label is read back, so these tuning values are rebuilt from
			// SlowNetwork on each save.
			if (SlowNetwork)
			{
				m_oSiteSettings.SetEmbeddedProperty(oComponent, "NetToMediaTable Retrieval", 0, "ROUTERS_ONLY", "");
				m_oSiteSettings.SetEmbeddedProperty(oComponent, "Maximum Number Outstanding ICMP Pings", 0, "10", "");
				m_oSiteSettings.SetEmbeddedProperty(oComponent, "ICMP Ping Timeout", 0, "2000", "");
				m_oSiteSettings.SetEmbeddedProperty(oComponent, "Number Concurrent Device Sessions", 0, "5", "");
				m_oSiteSettings.SetEmbeddedProperty(oComponent, "SNMP Retry Timeout", 0, "2000", "");
				m_oSiteSettings.SetEmbeddedProperty(oConfiguration, "Network Speed", 0, "Slow", "");
			}
			else
			{
				m_oSiteSettings.SetEmbeddedProperty(oComponent, "NetToMediaTable Retrieval", 0, "ALL_DEVICES", "");
				m_oSiteSettings.SetEmbeddedProperty(oComponent, "Maximum Number Outstanding ICMP Pings", 0, "50", "");
				m_oSiteSettings.SetEmbeddedProperty(oComponent, "ICMP Ping Timeout", 0, "1000", "");
				m_oSiteSettings.SetEmbeddedProperty(oComponent, "Number Concurrent Device Sessions", 0, "10", "");
				m_oSiteSettings.SetEmbeddedProperty(oComponent, "SNMP Retry Timeout", 0, "1000", "");
				m_oSiteSettings.SetEmbeddedProperty(oConfiguration, "Network Speed", 0, "Fast", "");
			}
		
			m_oSiteSettings.SetEmbeddedProperty(oComponent, "Subnet Include Local", 0, (SearchLocalSubnets ? "TRUE" : "FALSE"), "");
			System.Collections.Specialized.StringCollection include = new System.Collections.Specialized.StringCollection();
			System.Collections.Specialized.StringCollection exclude = new System.Collections.Specialized.StringCollection();
			// The merged collection is split back into the two stored lists by Enabled, joining
			// address and mask with one space in the form that RefreshSettings splits.
			foreach (SMSNetworkDiscoverySubnet subnet in m_cSubnets)
			{
				if (subnet.Enabled) include.Add(subnet.Subnet + " " + subnet.Mask);
				else exclude.Add(subnet.Subnet + " " + subnet.Mask);
			}
			m_oSiteSettings.SetEmbeddedPropertyList(oComponent, "Subnet Include", include);
			m_oSiteSettings.SetEmbeddedPropertyList(oComponent, "Subnet Exclude", exclude);
			m_oSiteSettings.SetEmbeddedProperty(oComponent, "Domain Include Local", 0, (SearchLocalDomain ? "TRUE" : "FALSE"), "");
			include = new System.Collections.Specialized.StringCollection();
			exclude = new System.Collections.Specialized.StringCollection();
			foreach (SMSNetworkDiscoveryDomain domain in m_cDomains)
			{
				if (domain.Enabled) include.Add(domain.Domain);
				else exclude.Add(domain.Domain);
			}
			m_oSiteSettings.SetEmbeddedPropertyList(oComponent, "Domain Include", include);
			m_oSiteSettings.SetEmbeddedPropertyList(oComponent, "Domain Exclude", exclude);
			// The hop count is written to both objects, but RefreshSettings reads it only from the
			// component.
			m_oSiteSettings.SetEmbeddedProperty(oComponent, "Router Hop Count", 0, System.Convert.ToString(MaxSNMPHops), "");
			m_oSiteSettings.SetEmbeddedProperty(oConfiguration, "Router Hop Count", 0, System.Convert.ToString(MaxSNMPHops), "");
			m_oSiteSettings.SetEmbeddedProperty(oComponent, "DHCP Include Local", 0, (UseLocalDHCP ? "TRUE" : "FALSE"), "");
			m_oSiteSettings.SetEmbeddedPropertyList(oComponent, "Community Names", m_cSNMPCommunityNames);
			m_oSiteSettings.SetEmbeddedPropertyList(oConfiguration, "Community Names", m_cSNMPCommunityNames);
			m_oSiteSettings.SetEmbeddedPropertyList(oComponent, "Address Include", m_cSNMPDevices);
			m_oSiteSettings.SetEmbeddedPropertyList(oConfiguration, "Address Include", m_cSNMPDevices);
			m_oSiteSettings.SetEmbeddedPropertyList(oComponent, "DHCP Include", m_cDHCPServers);
			m_oSiteSettings.SetEmbeddedPropertyList(oConfiguration, "DHCP Include", m_cDHCPServers);
			// Both objects get the same token string, but RefreshSettings reads it only from the
			// component.
			string schedule = m_cSchedules.GetTokenString();
			m_oSiteSettings.SetEmbeddedProperty(oComponent, "Startup Schedule", 0, schedule, "");
			m_oSiteSettings.SetEmbeddedProperty(oConfiguration, "Startup Schedule", 0, schedule, "");

			// store everything...

			oComponent.Put(new System.Management.PutOptions(m_oSiteSettings.Context));
			oConfiguration.Put(new System.Management.PutOptions(m_oSiteSettings.Context));
			m_oSiteSettings.AutoCommit();
		}
	}

	/// <summary>
	/// Wrapper class to represent an item in a collection of subnet entries for network discovery.
	/// </summary>
	public class SMSNetworkDiscoverySubnet
	{
		/// <summary>
		/// Indicates if this subnet should be included or excluded by network discovery.
		/// </summary>
		public bool Enabled = false;

		/// <summary>
		/// Subnet network address.
		/// </summary>
		public string Subnet = null;

		/// <summary>
		/// Subnet network address mask.
		/// </summary>
		public string Mask = null;

		/// <summary>
		/// Creates a new SMSNetworkDiscoverySubnet object.
		/// </summary>
		/// <param name="bEnabled">Indicates if this subnet should be enabled.</param>
		/// <param name="sSubnet">The network address of the subnet.</param>
		/// <param name="sMask">The network address mask of the subnet.</param>
		public SMSNetworkDiscoverySubnet(bool bEnabled, string sSubnet, string sMask)
		{
			Enabled = bEnabled;
			Subnet = sSubnet;
			Mask = sMask;
		}
	}

	/// <summary>
	/// Wrapper class to represent a collection of subnet entries for network discovery.
	/// </summary>
	public class SMSNetworkDiscoverySubnetCollection : System.Collections.IEnumerable
	{
		private System.Collections.ArrayList		m_alItems = new System.Collections.ArrayList();

		/// <summary>
		/// The count of items in this SMSNetworkDiscoverySubnetCollection collection.
		/// </summary>
		public int Count
		{
			get { return m_alItems.Count; }
		}

		internal SMSNetworkDiscoverySubnetCollection()
		{
		}

		/// <summary>
		/// Clears all items from this SMSNetworkDiscoverySubnetCollection.
		/// </summary>
		public void Clear()
		{
			m_alItems.Clear();
		}

		/// <summary>
		/// Examines this SMSNetworkDiscoverySubnetCollection to see if a given subnet
		/// entry is contained in the collection.		
		/// </summary>
		/// <param name="sSubnet">The network address of the subnet to be tested.</param>
		/// <param name="sMask">The network address mask of the subnet to be tested.</param>
		/// <returns>True if the item exists in this SMSNetworkDiscoverySubnetCollection collection; otherwise False.</returns>
		public bool Contains(string sSubnet, string sMask)
		{
			// Matching ignores case on both address and mask. A null Subnet or Mask on any stored
			// item throws here.
			foreach (SMSNetworkDiscoverySubnet item in m_alItems)
				if (item.Subnet.ToLower() == sSubnet.ToLower() && item.Mask.ToLower() == sMask.ToLower())
					return true;
			return false;
		}

		/// <summary>
		/// Appends an item to the current SMSNetworkDiscoverySubnetCollection.
		/// </summary>
		/// <param name="oItem">The item to append to the end of the collection.</param>
		public void Add(SMSNetworkDiscoverySubnet oItem)
		{
			m_alItems.Add(oItem);
		}

		/// <summary>
		/// Inserts an item into the current SMSNetworkDiscoverySubnetCollection.
		/// </summary>
		/// <param name="oItem">The item to insert into the collection.</param>
		/// <param name="iIndex">The index at which the item should be inserted.</param>
		public void Insert(SMSNetworkDiscoverySubnet oItem, int iIndex)
		{
			// Argument order is item then index, the reverse of ArrayList.Insert.
			m_alItems.Insert(iIndex, oItem);
		}

		/// <summary>
		/// Removes an item from the current SMSNetworkDiscoverySubnetCollection.
		/// </summary>
		/// <param name="oItem">The item to remove from the collection.</param>
		public void Remove(SMSNetworkDiscoverySubnet oItem)
		{
			m_alItems.Remove(oItem);
		}

		/// <summary>
		/// Removes an item at a specified index from the current SMSNetworkDiscoverySubnetCollection.
		/// </summary>
		/// <param name="iIndex">The index of the item to remove from the collection.</param>
		public void RemoveAt(int iIndex)
		{
			m_alItems.RemoveAt(iIndex);
		}

		/// <summary>
		/// Indexer operator to provide access to individual items within a
		/// SMSNetworkDiscoverySubnetCollection collection.
		/// </summary>
		public SMSNetworkDiscoverySubnet this[int iIndex]
		{
			get { return (SMSNetworkDiscoverySubnet) m_alItems[iIndex]; }
		}

		/// <summary>
		/// Retrieves an IEnumerator for this SMSNetworkDiscoverySubnetCollection.
		/// </summary>
		/// <returns>An IEnumerator object that may be used to iterate this collection.</returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_alItems.GetEnumerator();
		}
	}

	/// <summary>
	/// Wrapper class to represent an item in a collection of domain entries for network discovery.
	/// </summary>
	public class SMSNetworkDiscoveryDomain
	{
		/// <summary>
		/// Indicates if this domain should be included or excluded by network discovery.
		/// </summary>
		public bool Enabled = false;

		/// <summary>
		/// Indicates the domain name entry.
		/// </summary>
		public string Domain = null;

		/// <summary>
		/// Creates a new SMSNetworkDiscoveryDomain object.
		/// </summary>
		/// <param name="bEnabled">Indicates if this domain should be enabled.</param>
		/// <param name="sDomain">The domain name.</param>
		public SMSNetworkDiscoveryDomain(bool bEnabled, string sDomain)
		{
			Enabled = bEnabled;
			Domain = sDomain;
		}
	}

	/// <summary>
	/// Wrapper class to represent a collection of domain entries for network discovery.
	/// </summary>
	public class SMSNetworkDiscoveryDomainCollection : System.Collections.IEnumerable
	{
		private System.Collections.ArrayList		m_alItems = new System.Collections.ArrayList();

		/// <summary>
		/// The count of items in this SMSNetworkDiscoveryDomainCollection collection.
		/// </summary>
		public int Count
		{
			get { return m_alItems.Count; }
		}

		internal SMSNetworkDiscoveryDomainCollection()
		{
		}

		/// <summary>
		/// Clears all items from this SMSNetworkDiscoveryDomainCollection.
		/// </summary>
		public void Clear()
		{
			m_alItems.Clear();
		}

		/// <summary>
		/// Examines this SMSNetworkDiscoveryDomainCollection to see if a given domain
		/// entry is contained in the collection.
		/// </summary>
		/// <param name="sDomain">The domain name of the entry to be tested.</param>
		/// <returns>True if the item exists in this SMSNetworkDiscoveryDomainCollection collection; otherwise False.</returns>
		public bool Contains(string sDomain)
		{
			// Matching ignores case; an item with a null Domain throws.
			foreach (SMSNetworkDiscoveryDomain item in m_alItems)
				if (item.Domain.ToLower() == sDomain.ToLower())
					return true;
			return false;
		}

		/// <summary>
		/// Appends an item to the current SMSNetworkDiscoveryDomainCollection.
		/// </summary>
		/// <param name="oItem">The item to append to the end of the collection.</param>
		public void Add(SMSNetworkDiscoveryDomain oItem)
		{
			m_alItems.Add(oItem);
		}

		/// <summary>
		/// Inserts an item into the current SMSNetworkDiscoveryDomainCollection.
		/// </summary>
		/// <param name="oItem">The item to insert into the collection.</param>
		/// <param name="iIndex">The index at which the item should be inserted.</param>
		public void Insert(SMSNetworkDiscoveryDomain oItem, int iIndex)
		{
			m_alItems.Insert(iIndex, oItem);
		}

		/// <summary>
		/// Removes an item from the current SMSNetworkDiscoveryDomainCollection.
		/// </summary>
		/// <param name="oItem">The item to remove from the collection.</param>
		public void Remove(SMSNetworkDiscoveryDomain oItem)
		{
			m_alItems.Remove(oItem);
		}

		/// <summary>
		/// Removes an item at a specified index from the current SMSNetworkDiscoveryDomainCollection.
		/// </summary>
		/// <param name="iIndex">The index of the item to remove from the collection.</param>
		public void RemoveAt(int iIndex)
		{
			m_alItems.RemoveAt(iIndex);
		}

		/// <summary>
		/// Indexer operator to provide access to individual items within a
		/// SMSNetworkDiscoveryDomainCollection collection.
		/// </summary>
		public SMSNetworkDiscoveryDomain this[int iIndex]
		{
			get { return (SMSNetworkDiscoveryDomain) m_alItems[iIndex]; }
		}

		/// <summary>
		/// Retrieves an IEnumerator for this SMSNetworkDiscoveryDomainCollection.
		/// </summary>
		/// <returns>An IEnumerator object that may be used to iterate this collection.</returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_alItems.GetEnumerator();
		}
	}
}
