using System;
using System.Collections;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// This class represents the site boundary list and provides
	/// the methods to modify it
	/// </summary>
	public class SMSSiteBoundaries
	{
		/// <summary>
		/// Collection of IP-subnet based site boundaries
		/// </summary>
		public SMSSiteBoundaryIPSubnetCollection IPSubnets
		{
			get {return(m_cIPSubnets);}
			set {m_cIPSubnets=value;}
		}

		/// <summary>
		/// Collection of AD-site based site boundaries
		/// </summary>
		public SMSSiteBoundaryADSiteCollection ADSites
		{
			get {return(m_cADSites);}
			set {m_cADSites=value;}
		}

		private SMSSiteSettings m_oSiteSettings = null;
		private SMSSiteBoundaryIPSubnetCollection m_cIPSubnets=new SMSSiteBoundaryIPSubnetCollection();
		private SMSSiteBoundaryADSiteCollection m_cADSites=new SMSSiteBoundaryADSiteCollection();
		
		internal SMSSiteBoundaries(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
			RefreshSettings();
		}

		/// <summary>
		/// Sets the site boundary list to reflect the SMS_SCI_SiteAssignment object of the site settings
		/// (Unsaved changes)
		/// </summary>
		public void RefreshSettings()
		{
			m_cIPSubnets.Clear();
			m_cADSites.Clear();

			// Boundaries are stored as two parallel arrays, AssignDetails and AssignTypes, paired
			// by index.
			ManagementObject oSCIBoundary = m_oSiteSettings.SMS_SCI_SiteAssignment;
			
			Array oDetails = (Array) oSCIBoundary.GetPropertyValue("AssignDetails");
			Array oTypes = (Array) oSCIBoundary.GetPropertyValue("AssignTypes");
			// If either array is missing the collections stay empty.
			if(oDetails!=null && oTypes!=null)
			{
				for(int i=oDetails.GetLowerBound(0);i<=oDetails.GetUpperBound(0);i++)
				{
					// Types are compared in lower case; entries of any other type are dropped and
					// will be lost on the next save.
					string sType=((string) oTypes.GetValue(i)).ToLower();
					string sDetails=(string) oDetails.GetValue(i);
					// Add skips duplicates, so repeated stored entries collapse to one.
					if(sType=="ip subnets")
						m_cIPSubnets.Add(new SMSSiteBoundaryIPSubnet(sDetails));
					else if(sType=="ad site name")
						m_cADSites.Add(new SMSSiteBoundaryADSite(sDetails));
				}
			}
		}
		/// <summary>
		/// Saves site boundary settings (sets the SMS_SCI_SiteAssignment object)
		/// (Commits if so configured)
		/// </summary>
		public void SaveSettings()
		{
			ManagementObject oSCIBoundary = m_oSiteSettings.SMS_SCI_SiteAssignment;
			// The arrays are sized to hold every entry, so iIndex ends equal to iCount.
			int iCount = m_cIPSubnets.Count + m_cADSites.Count;
			int iIndex = 0;
			string[] aDetails = new string[iCount];
			string[] aTypes = new string[iCount];
			// Subnets are always written before AD sites, whatever the stored order was.
			foreach(SMSSiteBoundaryIPSubnet oItem in m_cIPSubnets)
			{
				aDetails[iIndex]=oItem.Subnet;
				aTypes[iIndex]="IP Subnets";
				iIndex++;
			}
			foreach(SMSSiteBoundaryADSite oItem in m_cADSites)
			{
				aDetails[iIndex]=oItem.ADSiteName;
				aTypes[iIndex]="AD Site Name";
				iIndex++;
			}
			// Writes replace the whole boundary list, not just the changed entries.
			oSCIBoundary.SetPropertyValue("AssignDetails",aDetails);
			oSCIBoundary.SetPropertyValue("AssignTypes",aTypes);
			oSCIBoundary.Put(new PutOptions(m_oSiteSettings.Context));
			m_oSiteSettings.AutoCommit();
		}

	}

	/// <summary>
	/// This class represets an IP-subnet based site boundary
	/// </summary>
	public class SMSSiteBoundaryIPSubnet
	{
		/// <summary>
		/// IP Subnet
		/// </summary>
		public string Subnet;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sSubnet"></param>
		public SMSSiteBoundaryIPSubnet(string sSubnet)
		{
			Subnet=sSubnet;
		}
	}

	/// <summary>
	/// Collection of IP-Subnet based site boundaries
	/// </summary>
	public class SMSSiteBoundaryIPSubnetCollection : IEnumerable
	{
		private ArrayList m_alItems = new ArrayList();

		internal SMSSiteBoundaryIPSubnetCollection()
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
			foreach(SMSSiteBoundaryIPSubnet oItem in m_alItems)
				if(oItem.Subnet.ToLower()==sSubnet.ToLower())
					return(true);
			return(false);
		}

		/// <summary>
		/// Adds an element to the collection.
		/// If an element already exists, no action is taken.
		/// </summary>
		public void Add(SMSSiteBoundaryIPSubnet oItem)
		{
			if(!Contains(oItem.Subnet))
				m_alItems.Add(oItem);
		}

		/// <summary>
		/// Removes an element from the collection.
		/// If the element does not exist, no action is taken
		/// </summary>
		public void Remove(SMSSiteBoundaryIPSubnet oItem)
		{
			m_alItems.Remove(oItem);
		}

		/// <summary>
		/// Removes an element from the collection.
		/// If the element does not exist, no action is taken
		/// </summary>
		public void Remove(string sSubNet)
		{
			// Returns right after removing, which keeps the foreach from continuing over a
			// modified list.
			foreach(SMSSiteBoundaryIPSubnet oItem in m_alItems)
				if(oItem.Subnet==sSubNet)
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
		public SMSSiteBoundaryIPSubnet this[int iIndex]
		{
			get {return((SMSSiteBoundaryIPSubnet) m_alItems[iIndex]);}
		}

		/// <summary>
		/// Supports looping through a collection of IP-Subnet based site boundaries
		/// using a foreach loop
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			return(m_alItems.GetEnumerator());
		}

	}

	/// <summary>
	/// This class represents an AD-Site based site boundary
	/// </summary>
	public class SMSSiteBoundaryADSite
	{
		/// <summary>
		/// AD Site name
		/// </summary>
		public string ADSiteName;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sADSiteName"></param>
		public SMSSiteBoundaryADSite(string sADSiteName)
		{
			ADSiteName=sADSiteName;
		}
	}

	/// <summary>
	/// Collection of AD-Site based site boundaries
	/// </summary>
	public class SMSSiteBoundaryADSiteCollection : IEnumerable
	{
		private ArrayList m_alItems = new ArrayList();

		internal SMSSiteBoundaryADSiteCollection()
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
			foreach(SMSSiteBoundaryADSite oItem in m_alItems)
				if(oItem.ADSiteName.ToLower()==sADSiteName.ToLower())
					return(true);
			return(false);
		}

		/// <summary>
		/// Adds an element to the collection.
		/// If an element already exists, no action is taken.
		/// </summary>
		public void Add(SMSSiteBoundaryADSite oItem)
		{
			if(!Contains(oItem.ADSiteName))
				m_alItems.Add(oItem);
		}

		/// <summary>
		/// Removes an element from the collection.
		/// If the element does not exist, no action is taken
		/// </summary>
		public void Remove(SMSSiteBoundaryADSite oItem)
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
			foreach(SMSSiteBoundaryADSite oItem in m_alItems)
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
		public SMSSiteBoundaryADSite this[int iIndex]
		{
			get {return((SMSSiteBoundaryADSite) m_alItems[iIndex]);}
		}

		/// <summary>
		/// Supports looping through a collection of AD-Site based site boundaries
		/// using a foreach loop
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			return(m_alItems.GetEnumerator());
		}

	}
}
