/*
 * Connects to an SMS site through WMI, hands out manager objects that share that connection, and
 * manages collections and their parent–child links. Connect first binds to the site server's
 * root\sms namespace only to look up the provider machine and site code. It then opens the
 * site-specific namespace that later calls go through. Each manager is built with a reference back
 * to the provider, which exposes Connection and Context. SMSCollections turns collection IDs into
 * WMI object paths and into rows of SMS_CollectToSubCollect, where the reserved parent ID COLLROOT
 * stands for the top of the tree.
 */
using System;
using System.Collections;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	#region SMSProvider
	/// <summary>
	/// Holds the connection state for one site; both constructors call Connect at once, so the
	/// properties are filled as soon as construction returns.
	/// </summary>
	public class SMSProvider
	{
		/// <summary>
		/// Sent as the ApplicationName context value when the three-argument Connect is used.
		/// </summary>
		private const string c_sDefaultApplicationName = "SMS Automation Framework";
		private WMIConnection m_oWMIConnection = null;
		/// <summary>
		/// Passed with the gets, puts and deletes made through this provider; Connect fills it with
		/// the application name and the local machine name.
		/// </summary>
		private System.Management.ManagementNamedValueCollection m_oWMIContext = null;
		private string m_sSiteServer;
		/// <summary>
		/// The provider machine and site code come from the SMS_ProviderLocation lookup in Connect,
		/// and the site connection path is built from them.
		/// </summary>
		private string m_sProviderMachine;
		private string m_sSiteCode;
		private SMSPackages m_oPackages = null;
		private SMSCollections m_oCollections = null;
		private SMSAdvertisements m_oAdvertisements = null;
		private SMSMeteringRules m_oMeteringRules = null;
		private SMSReports m_oReports = null;
		private SMSDashboards m_oDashboards = null;
		private SMSQueries m_oQueries = null;
		private SMSSecurityManager m_oSecurity = null;

		public WMIConnection Connection 
		{
			get 
			{
				return m_oWMIConnection;
			}
		}
		public System.Management.ManagementNamedValueCollection Context
		{
			get 
			{
				return m_oWMIContext;
			}
		}
		public string SiteServer
		{
			get 
			{
				return m_sSiteServer;
			}
		}
		public string ProviderMachine
		{ 
			get 
			{
				return m_sProviderMachine;
			}
		} 
		public string SiteCode
		{ 
			get 
			{
				return m_sSiteCode;
			}
		}
		public SMSPackages Packages
		{
			get	{return m_oPackages;}
		}
		public SMSCollections Collections
		{ 
			get	{return m_oCollections;} 
		}
		public SMSAdvertisements Advertisements
		{
			get {return m_oAdvertisements;}
		}
		public SMSMeteringRules MeteringRules
		{
			get {return m_oMeteringRules;}
		}
		public SMSReports Reports
		{
			get	{return m_oReports;}
		}
		public SMSDashboards Dashboards
		{
			get	{return m_oDashboards;}
		}
		public SMSQueries Queries
		{
			get	{return m_oQueries;}
		}
		public SMSSecurityManager Security
		{
			get	{return m_oSecurity;}
		}

		public SMSProvider(string sSiteServer, string sWMIUsername, string sWMIPassword, string sAppName)
		{
			Connect(sSiteServer, sWMIUsername, sWMIPassword, sAppName);
		}

		public SMSProvider(string sSiteServer, string sWMIUsername, string sWMIPassword)
		{
			Connect(sSiteServer, sWMIUsername, sWMIPassword);
		}

		public void Connect(string sSiteServer, string sWMIUsername, string sWMIPassword)
		{
			Connect(sSiteServer, sWMIUsername, sWMIPassword, c_sDefaultApplicationName);
		}

		/// <summary>
		/// Can be called again on the same provider; it replaces the connection, the context and
		/// every manager with new instances.
		/// </summary>
		public void Connect(string sSiteServer, string sWMIUsername, string sWMIPassword, string sAppName)
		{
			// "." means the local computer and is swapped for its real name before it is
			// uppercased, so a machine named ws01 is stored as WS01.
			if (sSiteServer == ".") sSiteServer = System.Environment.MachineName;

			m_sSiteServer = sSiteServer.ToUpper();
			
			// This first connection serves only the provider lookup below and is not kept.
			WMIConnection oSMS = new WMIConnection(@"\\" + m_sSiteServer + @"\root\sms", sWMIUsername, sWMIPassword);
			
			ManagementObjectCollection oProvs = oSMS.ExecuteQuery(@"SELECT * FROM SMS_ProviderLocation WHERE ProviderForLocalSite=""TRUE""");
			// Only the first row is read. If the query returns no rows, ProviderMachine and
			// SiteCode keep their previous values, which are null on a first connect.
			foreach(ManagementObject oProv in oProvs)
			{
				m_sProviderMachine = oProv.GetPropertyValue("Machine").ToString();
				m_sSiteCode = oProv.GetPropertyValue("SiteCode").ToString();
				break;
			} 

			// Example: provider machine SRV1 and site code ABC give the namespace
			// \\SRV1\root\sms\site_ABC.
			m_oWMIConnection = new WMIConnection(@"\\" + m_sProviderMachine + @"\root\sms\site_" + m_sSiteCode, sWMIUsername, sWMIPassword);
			m_oWMIContext = new ManagementNamedValueCollection();
			m_oWMIContext.Add("ApplicationName", sAppName);
			m_oWMIContext.Add("MachineName", System.Environment.MachineName);

			// The managers are created last, once Connection and Context are set, because each one
			// is given this provider.
			m_oPackages = new SMSPackages(this);
			m_oCollections = new SMSCollections(this);
			m_oAdvertisements = new SMSAdvertisements(this);
			m_oMeteringRules = new SMSMeteringRules(this);
			m_oReports = new SMSReports(this);
			m_oDashboards = new SMSDashboards(this);
			m_oQueries = new SMSQueries(this);
			m_oSecurity = new SMSSecurityManager(this);
		}

		/// <summary>
		/// Returns settings for any site code; the parameterless overload passes the connected
		/// site's code.
		/// </summary>
		public SMSSiteSettings GetSiteSettings(string sSiteCode)
		{
			return new SMSSiteSettings(this, sSiteCode);
		}

		public SMSSiteSettings GetSiteSettings()
		{
			return GetSiteSettings(m_sSiteCode);
		}
	}
	#endregion

	#region Collections
	/// <summary>
	/// Built by SMSProvider.Connect; the internal constructor keeps other assemblies from creating
	/// one.
	/// </summary>
	public class SMSCollections : IEnumerable
	{
		private SMSProvider m_oProvider = null;

		internal SMSCollections(SMSProvider oProvider)
		{
			m_oProvider = oProvider;
		}

		// Escapes a value for use as a quoted key in a WMI object path
		private static string EscapeKeyValue(string sValue)
		{
			// Backslashes are doubled before quotes are escaped, because the reverse order would
			// also double the backslash added for each quote. Example: the input a"b\ becomes
			// a\"b\\. A null input comes back as null, which the string concatenation in the
			// callers turns into an empty key.
			if (sValue == null) return sValue;
			return sValue.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

		public SMSCollection Create(string sCollectionName)
		{
			return new SMSCollection(m_oProvider, sCollectionName);
		}

		public SMSCollection Get(string sCollectionID)
		{
			// Example: the ID ABC00010 gives the path SMS_Collection.CollectionID="ABC00010".
			string sPath = "SMS_Collection.CollectionID=\"" + EscapeKeyValue(sCollectionID) + "\"";
			ManagementObject oCollection = m_oProvider.Connection.GetObject(sPath, m_oProvider.Context);
			return new SMSCollection(m_oProvider, oCollection, true);
		}

		public SMSCollection[] RootCollections
		{
			get 
			{
				// Root collections are the ones linked under the reserved parent ID COLLROOT; if
				// there are none, the result is a zero-length array.
				string sQuery = "SELECT col.* FROM SMS_Collection as col " +
								"  INNER JOIN SMS_CollectToSubCollect as ctsc " +
								"  ON col.CollectionID = ctsc.subCollectionID " +
								"WHERE ctsc.parentCollectionID=\"COLLROOT\"";
				ManagementObjectCollection oCollections = m_oProvider.Connection.ExecuteQuery(sQuery);
				ArrayList cList = new ArrayList();
				foreach (ManagementObject oCollection in oCollections)
				{
					cList.Add(new SMSCollection(m_oProvider, oCollection));
				}
				// The ArrayList is copied into a typed array so that callers get SMSCollection[]
				// rather than objects.
				SMSCollection[] cRootCollections = new SMSCollection[cList.Count];
				for(int iCollection = 0; iCollection < cList.Count; iCollection++) cRootCollections[iCollection] = (SMSCollection) cList[iCollection];
				return cRootCollections;
			}
		}

		public void Delete(SMSCollection oCollection)
		{
			oCollection.Delete();
		}

		public void CreateCollectionLink(SMSCollection oParentCollection, SMSCollection oChildCollection)
		{
			// Set collection IDs
			string sParentCollectionID = "COLLROOT";
			// A null parent links the child at the top level under COLLROOT. A null child makes
			// the call return without creating a link.
			if (oParentCollection != null) sParentCollectionID = oParentCollection.CollectionID;
			if (oChildCollection == null) return;
			string sChildCollectionID = oChildCollection.CollectionID;

			// Create the collection link properties
			ManagementObject oCollectionLink = m_oProvider.Connection.CreateInstance("SMS_CollectToSubCollect");
			oCollectionLink.SetPropertyValue("parentCollectionID", sParentCollectionID);
			oCollectionLink.SetPropertyValue("subCollectionID", sChildCollectionID);

			// Create the collection link
			oCollectionLink.Put(new System.Management.PutOptions(m_oProvider.Context));
		}

		public void DeleteCollectionLink(SMSCollection oParentCollection, SMSCollection oChildCollection)
		{
			// Set collection IDs
			string sParentCollectionID = "COLLROOT";
			if (oParentCollection != null) sParentCollectionID = oParentCollection.CollectionID;
			if (oChildCollection == null) return;
			string sChildCollectionID = oChildCollection.CollectionID;

			// Delete the collection link
			string sQuery = @"SMS_CollectToSubCollect.parentCollectionID=""" + EscapeKeyValue(sParentCollectionID) + @""",subCollectionID=""" + EscapeKeyValue(sChildCollectionID) + @"""";
			// The two-key object path names the one link row to remove, and both IDs are escaped
			// the same way as in Get. A null child returns before this point, so nothing is
			// deleted.
			m_oProvider.Connection.DeleteObject(sQuery, m_oProvider.Context);
		}

		public IEnumerator GetEnumerator()
		{
	
			// Each call queries every SMS_Collection again and builds the whole list before
			// handing back an enumerator, so one enumeration walks a fixed snapshot.
			ArrayList cList = new ArrayList();
			ManagementObjectCollection oCollections = m_oProvider.Connection.ExecuteQuery("SELECT * FROM SMS_Collection");
			foreach (ManagementObject oCollection in oCollections)
			{
				cList.Add(new SMSCollection(m_oProvider, oCollection));
			}
			return cList.GetEnumerator();
		}
	}
	#endregion
}
