using System;
using System.Collections;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// This class represents the roaming boundary list and provides
	/// the methods to modify it
	/// </summary>
	public class SMSRoamingBoundaries
	{
		/// <summary>
		/// Collection of IP-subnet based roaming boundaries
		/// </summary>
		public SMSRoamingBoundaryIPSubnetCollection IPSubnets
		{
			get {return(m_cIPSubnets);}
			set {m_cIPSubnets=value;}
		}

		/// <summary>
		/// Collection of AD-site based roaming boundaries
		/// </summary>
		public SMSRoamingBoundaryADSiteCollection ADSites
		{
			get {return(m_cADSites);}
			set {m_cADSites=value;}
		}

		/// <summary>
		/// Collection of IP-range based roaming boundaries
		/// </summary>
		public SMSRoamingBoundaryIPRangeCollection IPRanges
		{
			get {return(m_cIPRanges);}
			set {m_cIPRanges=value;}
		}


		private SMSSiteSettings m_oSiteSettings = null;
		private SMSRoamingBoundaryIPSubnetCollection m_cIPSubnets= new SMSRoamingBoundaryIPSubnetCollection();
		private SMSRoamingBoundaryADSiteCollection m_cADSites=new SMSRoamingBoundaryADSiteCollection();
		private SMSRoamingBoundaryIPRangeCollection m_cIPRanges=new SMSRoamingBoundaryIPRangeCollection();
		
		internal SMSRoamingBoundaries(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
			RefreshSettings();
		}

		/// <summary>
		/// Sets the roaming boundary list to reflect the global roaming boundary object
		/// of the site settings (Unsaved changes)
		/// </summary>
		public void RefreshSettings()
		{
			m_cIPSubnets.Clear();
			m_cADSites.Clear();
			m_cIPRanges.Clear();

			ManagementObject oGlobalRoamingBoundary = m_oSiteSettings.SMS_SCI_RoamingBoundary;
			
			// Roaming boundaries are three parallel arrays, Details, Types and Flags, paired by
			// index.
			Array oDetails = (Array) oGlobalRoamingBoundary.GetPropertyValue("Details");
			Array oTypes = (Array) oGlobalRoamingBoundary.GetPropertyValue("Types");
			Array oFlags = (Array) oGlobalRoamingBoundary.GetPropertyValue("Flags");
			// If any of the three arrays is missing the collections stay empty.
			if(oDetails!=null && oTypes!=null && oFlags!=null)
			{
				for(int i=oDetails.GetLowerBound(0);i<=oDetails.GetUpperBound(0);i++)
				{
					string sType=((string) oTypes.GetValue(i)).ToLower();
					string sDetails=(string) oDetails.GetValue(i);
					uint iLocalFlag=(uint) oFlags.GetValue(i);
					// Flag 0 means a local roaming boundary; any other value is treated as not
					// local.
					bool bLocalRoamingBoundary=iLocalFlag==0?true:false;
					// Types are compared in lower case; unrecognised types are dropped and lost on
					// the next save.
					if(sType=="ip subnets")
						m_cIPSubnets.Add(new SMSRoamingBoundaryIPSubnet(sDetails,bLocalRoamingBoundary));
					else if(sType=="ad site name")
						m_cADSites.Add(new SMSRoamingBoundaryADSite(sDetails,bLocalRoamingBoundary));
					else if(sType=="ip ranges")
					{
						string[] aIPs=sDetails.Split(new char[] {'-'});
						m_cIPRanges.Add(new SMSRoamingBoundaryIPRange(aIPs[0],aIPs[1],bLocalRoamingBoundary));
					}
				}
			}
		}
		/// <summary>
		/// Saves roaming boundary settings (sets the SMS_SCI_RoamingBoundary object)
		/// (Commits to database if so configured)
		/// </summary>
		public void SaveSettings()
		{
			ManagementObject oGlobalRoamingBoundary = m_oSiteSettings.SMS_SCI_RoamingBoundary;
			// Arrays are sized to hold every entry across the three collections, so iIndex ends
			// equal to iCount.
			int iCount =  m_cIPSubnets.Count + m_cADSites.Count + m_cIPRanges.Count;
			int iIndex = 0;
			string[] aDetails = new string[iCount];
			string[] aTypes = new string[iCount];
			// Flags are unsigned to match the values read back as uint in RefreshSettings.
			uint[] aFlags = new uint[iCount];

			// Order written is subnets, then AD sites, then ranges, whatever the stored order was.
			foreach(SMSRoamingBoundaryIPSubnet oItem in m_cIPSubnets)
			{
				aDetails[iIndex]=oItem.Subnet;
				aTypes[iIndex]="IP Subnets";
				// Inverse of the read: local is written as 0, not local as 1.
				aFlags[iIndex]=oItem.LocalRoamingBoundary?0u:1u;
				iIndex++;
			}
			foreach(SMSRoamingBoundaryADSite oItem in m_cADSites)
			{
				aDetails[iIndex]=oItem.ADSiteName;
				aTypes[iIndex]="AD Site Name";
				aFlags[iIndex]=oItem.LocalRoamingBoundary?0u:1u;
				iIndex++;
			}
			foreach(SMSRoamingBoundaryIPRange oItem in m_cIPRanges)
			{
				// Joined with a dash so RefreshSettings can split it back into start and end.
				aDetails[iIndex]=oItem.StartingIP + "-" + oItem.EndingIP;
				aTypes[iIndex]="IP Ranges";
				aFlags[iIndex]=oItem.LocalRoamingBoundary?0u:1u;
				iIndex++;
			}

			// The three arrays are replaced as a whole and must stay the same length so the
			// entries keep pairing by index.
			oGlobalRoamingBoundary.SetPropertyValue("Details",aDetails);
			oGlobalRoamingBoundary.SetPropertyValue("Types",aTypes);
			oGlobalRoamingBoundary.SetPropertyValue("Flags",aFlags);
			oGlobalRoamingBoundary.Put(new PutOptions(m_oSiteSettings.Context));
			m_oSiteSettings.AutoCommit();
		}

	}

	/// <summary>
	/// This class represets an IP-subnet based roaming boundary
	/// </summary>
	public class SMSRoamingBoundaryIPSubnet
	{
		/// <summary>
		/// IP Subnet
		/// </summary>
		public string Subnet;

		/// <summary>
		/// Local Roaming Boundary (FALSE means it is an Auto-roaming boundary)
		/// </summary>
		public bool LocalRoamingBoundary;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sSubnet"></param>
		/// <param name="bLocalRoamingBoundary"></param>
		public SMSRoamingBoundaryIPSubnet(string sSubnet,bool bLocalRoamingBoundary)
		{
			Subnet=sSubnet;
			LocalRoamingBoundary=bLocalRoamingBoundary;
		}
	}

	/// <summary>
	/// Collection of IP-Subnet based roaming boundaries
	/// </summary>
	public class SMSRoamingBoundaryIPSubnetCollection : IEnumerable
	{
		private ArrayList m_alItems = new ArrayList();

		internal SMSRoamingBoundaryIPSubnetCollection()
		{
		}
		/// <summary>
		/// Number of items in the collection
		/// </summary>
		public int Count
		{
			get {return(m_alItems.Count);}
		}

		/// <summary>
		/// Clears collection
		/// </summary>
		public void Clear()
		{
			m_alItems.Clear();
		}

		/// <summary>
		/// Checks whether a collection already contains a specific element
		/// </summary>
		public bool Contains(string sSubnet)
		{
			// Duplicate detection ignores case, while Remove(string) compares with exact case.
			foreach(SMSRoamingBoundaryIPSubnet oItem in m_alItems)
				if(oItem.Subnet.ToLower()==sSubnet.ToLower())
					return(true);
			return(false);
		}

		/// <summary>
		/// Adds an element to the collection.
		/// If an element already exists, no action is taken.
		/// </summary>
		public void Add(SMSRoamingBoundaryIPSubnet oItem)
		{
			if(!Contains(oItem.Subnet))
				m_alItems.Add(oItem);
		}

		/// <summary>
		/// Removes an element from the collection.
		/// If the element does not exist, no action is taken
		/// </summary>
		public void Remove(SMSRoamingBoundaryIPSubnet oItem)
		{
			m_alItems.Remove(oItem);
		}

		/// <summary>
		/// Removes an element from the collection.
		/// If the element does not exist, no action is taken
		/// </summary>
		public void Remove(string sSubnet)
		{
			// Returns right after removing, which keeps the foreach from continuing over a
			// modified list.
			foreach(SMSRoamingBoundaryIPSubnet oItem in m_alItems)
				if(oItem.Subnet==sSubnet)
				{
					m_alItems.Remove(oItem);
					return;
				}
		}

		/// <summary>
		/// Removes an element from the collection.
		/// </summary>
		public void RemoveAt(int iIndex)
		{
			m_alItems.RemoveAt(iIndex);
		}

		/// <summary>
		/// Gets the element at the specified index
		/// </summary>
		public SMSRoamingBoundaryIPSubnet this[int iIndex]
		{
			get {return((SMSRoamingBoundaryIPSubnet) m_alItems[iIndex]);}
		}

		/// <summary>
		/// Supports looping through a collection of IP-Subnet based roaming boundaries
		/// using a foreach loop
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			return(m_alItems.GetEnumerator());
		}

	}

	/// <summary>
	/// This class represents an AD-Site based roaming boundary
	/// </summary>
	public class SMSRoamingBoundaryADSite
	{
		/// <summary>
		/// AD Site name
		/// </summary>
		public string ADSiteName;

		/// <summary>
		/// Local Roaming Boundary (FALSE means it is an Auto-roaming boundary)
		/// </summary>
		public bool LocalRoamingBoundary;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sADSiteName"></param>
		/// <param name="bLocalRoamingBoundary"></param>
		public SMSRoamingBoundaryADSite(string sADSiteName,bool bLocalRoamingBoundary)
		{
			ADSiteName=sADSiteName;
			LocalRoamingBoundary=bLocalRoamingBoundary;
		}
	}

	/// <summary>
	/// Collection of AD-Site based roaming boundaries
	/// </summary>
	public class SMSRoamingBoundaryADSiteCollection : IEnumerable
	{
		private ArrayList m_alItems = new ArrayList();

		internal SMSRoamingBoundaryADSiteCollection()
		{
		}
		/// <summary>
		/// Number of items in the collection
		/// </summary>
		public int Count
		{
			get {return(m_alItems.Count);}
		}

		/// <summary>
		/// Clears collection
		/// </summary>
		public void Clear()
		{
			m_alItems.Clear();
		}

		/// <summary>
		/// Checks whether a collection already contains a specific element
		/// </summary>
		public bool Contains(string sADSiteName)
		{
			// Duplicate detection ignores case, while Remove(string) compares with exact case.
			foreach(SMSRoamingBoundaryADSite oItem in m_alItems)
				if(oItem.ADSiteName.ToLower()==sADSiteName.ToLower())
					return(true);
			return(false);
		}

		/// <summary>
		/// Adds an element to the collection.
		/// If an element already exists, no action is taken.
		/// </summary>
		public void Add(SMSRoamingBoundaryADSite oItem)
		{
			if(!Contains(oItem.ADSiteName))
				m_alItems.Add(oItem);
		}

		/// <summary>
		/// Removes an element from the collection.
		/// If the element does not exist, no action is taken
		/// </summary>
		public void Remove(SMSRoamingBoundaryADSite oItem)
		{
			m_alItems.Remove(oItem);
		}

		/// <summary>
		/// Removes an element from the collection.
		/// If the element does not exist, no action is taken
		/// </summary>
		public void Remove(string sADSiteName)
		{
			// Returns right after removing, which keeps the foreach from continuing over a
			// modified list.
			foreach(SMSRoamingBoundaryADSite oItem in m_alItems)
				if(oItem.ADSiteName==sADSiteName)
				{
					m_alItems.Remove(oItem);
					return;
				}
		}

		/// <summary>
		/// Removes an element from the collection.
		/// </summary>
		public void RemoveAt(int iIndex)
		{
			m_alItems.RemoveAt(iIndex);
		}

		/// <summary>
		/// Gets the element at the specified index
		/// </summary>
		public SMSRoamingBoundaryADSite this[int iIndex]
		{
			get {return((SMSRoamingBoundaryADSite) m_alItems[iIndex]);}
		}

		/// <summary>
		/// Supports looping through a collection of AD-Site based roaming boundaries
		/// using a foreach loop
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			return(m_alItems.GetEnumerator());
		}

	}

	/// <summary>
	/// This class represets an IP-range based roaming boundary
	/// </summary>
	public class SMSRoamingBoundaryIPRange
	{
		/// <summary>
		/// Start IP in assigned range
		/// </summary>
		public string StartingIP;

		/// <summary>
		/// Last IP in assigned range
		/// </summary>
		public string EndingIP;

		/// <summary>
		/// Local Roaming Boundary (FALSE means it is an Auto-roaming boundary)
		/// </summary>
		public bool LocalRoamingBoundary;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sStartingIP"></param>
		/// <param name="sEndingIP"></param>
		/// <param name="bLocalRoamingBoundary"></param>
		public SMSRoamingBoundaryIPRange(string sStartingIP,string sEndingIP,bool bLocalRoamingBoundary)
		{
			StartingIP=sStartingIP;
			EndingIP=sEndingIP;
			LocalRoamingBoundary=bLocalRoamingBoundary;
		}
	}

	/// <summary>
	/// Collection of IP-range based roaming boundaries
	/// </summary>
	public class SMSRoamingBoundaryIPRangeCollection : IEnumerable
	{
		private ArrayList m_alItems = new ArrayList();

		internal SMSRoamingBoundaryIPRangeCollection()
		{
		}
		/// <summary>
		/// Number of items in the collection
		/// </summary>
		public int Count
		{
			get {return(m_alItems.Count);}
		}

		/// <summary>
		/// Clears collection
		/// </summary>
		public void Clear()
		{
			m_alItems.Clear();
		}

		/// <summary>
		/// Checks whether a collection already contains a specific element
		/// </summary>
		public bool Contains(string sStartingIP,string sEndingIP)
		{
			// A range matches only when both ends match, ignoring case; the local flag is not
			// compared.
			foreach(SMSRoamingBoundaryIPRange oItem in m_alItems)
				if(oItem.StartingIP.ToLower()==sStartingIP.ToLower() && oItem.EndingIP.ToLower()==sEndingIP.ToLower())
					return(true);
			return(false);
		}

		/// <summary>
		/// Adds an element to the collection.
		/// If an element already exists, no action is taken.
		/// </summary>
		public void Add(SMSRoamingBoundaryIPRange oItem)
		{
			if(!Contains(oItem.StartingIP,oItem.EndingIP))
				m_alItems.Add(oItem);
		}

		/// <summary>
		/// Removes an element from the collection.
		/// If the element does not exist, no action is taken
		/// </summary>
		public void Remove(SMSRoamingBoundaryIPRange oItem)
		{
			m_alItems.Remove(oItem);
		}

		/// <summary>
		/// Removes an element from the collection.
		/// If the element does not exist, no action is taken
		/// </summary>
		public void Remove(string sStartingIP,string sEndingIP)
		{
			// Exact-case match on both ends; returns right after removing so the foreach does not
			// continue over a modified list.
			foreach(SMSRoamingBoundaryIPRange oItem in m_alItems)
				if(oItem.StartingIP==sStartingIP && oItem.EndingIP==sEndingIP)
				{
					m_alItems.Remove(oItem);
					return;
				}
		}

		/// <summary>
		/// Removes an element from the collection.
		/// </summary>
		public void RemoveAt(int iIndex)
		{
			m_alItems.RemoveAt(iIndex);
		}

		/// <summary>
		/// Gets the element at the specified index
		/// </summary>
		public SMSRoamingBoundaryIPRange this[int iIndex]
		{
			get {return((SMSRoamingBoundaryIPRange) m_alItems[iIndex]);}
		}

		/// <summary>
		/// Supports looping through a collection of IP-range based roaming boundaries
		/// using a foreach loop
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			return(m_alItems.GetEnumerator());
		}

	}

}
