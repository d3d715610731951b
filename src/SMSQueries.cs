using System.Collections;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// This class represents the collection of all Queries in the site
	/// and provides the methods to create and delete queries
	/// </summary>
	public class SMSQueries:IEnumerable
	{
		private SMSProvider m_oProvider = null;

		internal SMSQueries(SMSProvider oProvider)
		{
			m_oProvider = oProvider;
		}

		/// <summary>
		/// Creates a new query
		/// </summary>
		public SMSQuery Create(string sName)
		{
			return(new SMSQuery(m_oProvider,sName));
		}

		/// <summary>
		/// Returns a query with a specific ID
		/// </summary>
		public SMSQuery Get(string sQueryID)
		{
			// The query ID is escaped before being placed inside the quoted key of the object
			// path.
			string sPath = "SMS_Query.QueryID=\"" + SDKHelper.EscapeWMIString(sQueryID) + "\"";
			ManagementObject oQuery=m_oProvider.Connection.GetObject(sPath,m_oProvider.Context);
			return(new SMSQuery(m_oProvider,oQuery));
		}

		/// <summary>
		/// Removes a query
		/// </summary>
		public void Delete(SMSQuery oQuery)
		{
			oQuery.Delete();
		}

		/// <summary>
		/// Supports looping through a collection of Queries using a foreach loop
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			ArrayList alQueries=new ArrayList();
			// Lists every saved query with a fresh query on each enumeration; unlike Get, no
			// context is passed.
			ManagementObjectCollection oQueries = m_oProvider.Connection.ExecuteQuery("SELECT * FROM SMS_Query");
			foreach(ManagementObject oQuery in oQueries)
			{	
				alQueries.Add(new SMSQuery(m_oProvider, oQuery));
			}
			return(alQueries.GetEnumerator());
		}
	}
}
