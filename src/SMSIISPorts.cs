using System;
using System.Collections;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// This class represents the list of ports used by Management points
	/// and provides the methods to modify them.
	/// </summary>
	public class SMSIISPorts : IEnumerable
	{
		/// <summary>
		/// The port used in Management point URLs. 
		/// If it is not in the list when saving, the first port of the list is used (see Add, Remove)
		/// </summary>
		public int PreferedPort;
		/// <summary>
		/// Entries keep their load or insertion order; SaveSettings writes them in this order and
		/// falls back to the first one as preferred port.
		/// </summary>
		private ArrayList  m_alPorts = new ArrayList();
		private SMSSiteSettings m_oSiteSettings = null;

		// ----------------------------------------------------------------------------
		internal SMSIISPorts(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
			RefreshSettings();
		}

		/// <summary>
		/// Returns the number of items in the list
		/// </summary>
		public int Count
		{
			get {return(m_alPorts.Count);}
		}

		/// <summary>
		/// Clears collection (Unsaved changes)
		/// </summary>
		public void Clear()
		{
			m_alPorts.Clear();
		}

		/// <summary>
		/// Verifies if a specific port number is already defined in the list
		/// </summary>
		public bool PortDefined(int iPort)
		{
			foreach(SMSIISPort oPort in m_alPorts)
				if(oPort.Port==iPort)
					return(true);
			return(false);
		}


		/// <summary>
		/// Adds a port to the list (No effect if already in the list)
		/// </summary>
		public void Add(SMSIISPort oPort)
		{
			if(!PortDefined(oPort.Port))
				m_alPorts.Add(oPort);
		}

		/// <summary>
		/// Removes a port from the list (No effect if not in the list)
		/// </summary>
		public void Remove(SMSIISPort oPort)
		{
			m_alPorts.Remove(oPort);
		}

		/// <summary>
		/// Removes a port from the list (No effect if not in the list)
		/// </summary>
		public void Remove(int iPortNumber)
		{
			foreach(SMSIISPort oPort in m_alPorts)
				if(oPort.Port==iPortNumber)
				{
					m_alPorts.Remove(oPort);
					return;
				}
		}


		/// <summary>
		/// Gets an SMSIISPort from the list based on the characteristics
		/// of the specific port number.
		/// </summary>
		public SMSIISPort this[int iPortNumber]
		{
			get
			{
				foreach(SMSIISPort oPort in m_alPorts)
					if(oPort.Port==iPortNumber)
						return(oPort);
				return(null);
			}
		}


		/// <summary>
		/// Supports looping through a collection of SMSIISPorts using a foreach loop
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			return(m_alPorts.GetEnumerator());
		}


		/// <summary>
		/// Refreshes the list and PreferedPort settings from the Management-Site settings
		/// (Unsaved changes)
		/// </summary>
		public void RefreshSettings()
		{
			m_alPorts.Clear();
			// Ports and descriptions live as embedded properties of the management point
			// component, stored as strings in Value1.
			ManagementObject oMPSCAgent=m_oSiteSettings.SMS_SCI_Component("SMS_MP_CONTROL_MANAGER","SMS Management Point");
			ManagementBaseObject oPorts=m_oSiteSettings.GetEmbeddedProperty(oMPSCAgent,"IISPortsList");
			ManagementBaseObject oPortDescs=m_oSiteSettings.GetEmbeddedProperty(oMPSCAgent,"IISPortsListDesc");
			if(oPorts!=null)
			{
				string sPorts=(string)oPorts.GetPropertyValue("Value1");
				// Without a description list the port list, tab separated, stands in for it, so each
				// port becomes its own description.
				string sPortDescs="";
				if(oPortDescs!=null)
					sPortDescs=(string)oPortDescs.GetPropertyValue("Value1");
				else
					sPortDescs=sPorts.Replace(',','\t');
				// An empty port string leaves the list empty rather than parsing one blank entry;
				// an empty description string is one port's empty description.
				if(sPorts!="")
				{
					// Ports are comma separated while descriptions are tab separated, so a
					// description may contain commas but not tabs.
					string[] aPorts=sPorts.Split(new char[] {','});
					string[] aDescs=sPortDescs.Split(new char[] {'\t'});
					if (aPorts!=null && aDescs!=null)
						for(int i=aPorts.GetLowerBound(0);i<=aPorts.GetUpperBound(0);i++)
						{
							// Descriptions are matched by position; a port with no matching
							// description uses its own number text, e.g. ports "80,8080" with
							// descriptions "Web" give 8080 the description "8080".
							string sDesc=i<=aDescs.GetUpperBound(0)?aDescs[i]:aPorts[i];
							// A non-numeric port entry makes Convert.ToInt32 throw, and the list
							// stays partly filled.
							m_alPorts.Add(new SMSIISPort(Convert.ToInt32(aPorts[i]),sDesc));
						}
				}
			}

			ManagementBaseObject oPort=m_oSiteSettings.GetEmbeddedProperty(oMPSCAgent,"IISPreferedPort");
			if(oPort!=null)
				PreferedPort=Convert.ToInt32((string) oPort.GetPropertyValue("Value1"));
			else
				PreferedPort = m_alPorts.Count > 0 ? ((SMSIISPort)m_alPorts[0]).Port : 0;
		}


		/// <summary>
		/// Saves changes to the Management-Site settings (Changes the CI_SCI entries and commits, if configured to)
		/// </summary>
		public void SaveSettings()
		{
			// The preferred port must be one of the listed ports; otherwise it is reset to the
			// first port, or 0 when the list is empty.
			if(!PortDefined(PreferedPort))
			{
				if(m_alPorts.Count>0)
					PreferedPort = ((SMSIISPort)m_alPorts[0]).Port;
				else
					PreferedPort = 0;
			}
			
			ManagementObject oMPSCAgent=m_oSiteSettings.SMS_SCI_Component("SMS_MP_CONTROL_MANAGER","SMS Management Point");


			// Builds the same separators RefreshSettings splits on, e.g. ports 80 and 443 give
			// "80,443" and descriptions joined by a tab.
			string sPorts="",sDescriptions="";
			bool bFirst = true;
			foreach(SMSIISPort oPort in m_alPorts)
			{
				if(bFirst)
					bFirst=false;
				else
				{
					sPorts+=",";
					sDescriptions+="\t";
				}
				sPorts+=oPort.Port;
				sDescriptions+=oPort.Description;
			}
			m_oSiteSettings.SetEmbeddedProperty(oMPSCAgent,"IISPortsList",0,sPorts,"");
			m_oSiteSettings.SetEmbeddedProperty(oMPSCAgent,"IISPortsListDesc",0,sDescriptions,"");

			m_oSiteSettings.SetEmbeddedProperty(oMPSCAgent,"IISPreferedPort",0,Convert.ToString(PreferedPort),"");
			// Nothing reaches the site until this Put; AutoCommit then commits only if the site
			// settings are so configured.
			oMPSCAgent.Put(new PutOptions(m_oSiteSettings.Context));
			m_oSiteSettings.AutoCommit();
		}

	}

	/// <summary>
	/// This class represents one port used by Management points
	/// </summary>
	public class SMSIISPort
	{
		/// <summary>
		/// Port Number
		/// </summary>
		public int Port;

		/// <summary>
		/// Port description
		/// </summary>
		public string Description;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="iPort"></param>
		/// <param name="sDescription"></param>
		public SMSIISPort(int iPort,string sDescription)
		{
			Port=iPort;
			Description=sDescription;
		}

	}
}
