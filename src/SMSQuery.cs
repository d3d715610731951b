using System;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// Represents an SMS query
	/// </summary>
	public class SMSQuery
	{
		#region Private fields
		private SMSProvider m_oProvider = null;
		private SMSQueryInstancePermissions m_oSecurity = null;
		#endregion

		#region Object operations
		/// <summary>
		/// Creates a new query
		/// </summary>
		/// <param name="oProvider">Associated SMSProvider object</param>
		/// <param name="sName">Query name</param>
		internal SMSQuery(SMSProvider oProvider, string sName)
		{
			// Store the object's parent provider
			m_oProvider = oProvider;

			// Create a new SMS Query instance using the SMS_Query class
			ManagementObject oQuery = m_oProvider.Connection.CreateInstance("SMS_Query");
			// Only the name is set here; the server assigns QueryID on Put, so the instance is
			// read back by its returned path before loading.
			oQuery.SetPropertyValue("Name",sName);

			// Step 3: Store the object to the database
			string sResult = oQuery.Put(new PutOptions(m_oProvider.Context)).RelativePath;

			// Get the query properties back into the object
			oQuery = m_oProvider.Connection.GetObject(sResult,m_oProvider.Context);
			// Load is what fills m_sQueryID, which Save, Delete and Security all build their WMI
			// path from.
			Load(oQuery);
		}

		/// <summary>
		/// Loads the object with information from a ManagementObject
		/// </summary>
		/// <param name="oQuery">ManagementObject for a query</param>
		internal SMSQuery(SMSProvider oProvider, ManagementObject oQuery)
		{
			m_oProvider = oProvider;
			Load(oQuery);
		}

		/// <summary>
		/// Loads the object with information from a ManagementObject
		/// </summary>
		/// <param name="oQuery">ManagementObject for a query</param>
		private void Load(ManagementObject oQuery)
		{
			// Populate fields
			Name = (string)oQuery.GetPropertyValue("Name");
			Comment = (string)oQuery.GetPropertyValue("Comments");
			SQLExpression = (string)oQuery.GetPropertyValue("Expression");
			m_sQueryID = (string) oQuery.GetPropertyValue("QueryID");

			// This mapping must stay the mirror of the switch in Save; a target class not listed
			// here loads as Unspecified and is kept, so Save writes it back unchanged.
			switch ((string) oQuery.GetPropertyValue("TargetClassName"))
			{
				case "SMS_Advertisement":
					ObjectType = QueryObjectTypes.Advertisement;
					break;
				case "SMS_Package":
					ObjectType = QueryObjectTypes.Package;
					break;
				case "SMS_Program":
					ObjectType = QueryObjectTypes.Program;
					break;
				case "SMS_Site":
					ObjectType = QueryObjectTypes.Site;
					break;
				case "SMS_MeteredProductRule":
					ObjectType = QueryObjectTypes.SoftwareMeteringRule;
					break;
				case "SMS_SoftwareProductCompliance":
					ObjectType = QueryObjectTypes.SoftwareProductCompliance;
					break;
				case "SMS_R_System":
					ObjectType = QueryObjectTypes.SystemResource;
					break;
				case "SMS_R_UserGroup":
					ObjectType = QueryObjectTypes.UserGroupResource;
					break;
				case "SMS_R_User":
					ObjectType = QueryObjectTypes.UserResource;
					break;
				default:
					ObjectType = QueryObjectTypes.Unspecified;
					m_sUnlistedTargetClass = (string) oQuery.GetPropertyValue("TargetClassName");
					break;
			}

			string sLimitCollection = (string) oQuery.GetPropertyValue("LimitToCollectionID");

			// Reset first so LimitToCollectionID only holds a value when CollectionLimit is
			// LimitToCollection.
			LimitToCollectionID = "";
			// "<Prompt>" is a literal marker stored in the ID property; null and empty are both
			// read as no limit.
			if (sLimitCollection == "<Prompt>")
				CollectionLimit = CollectionLimitingTypes.Prompt;
			else if (sLimitCollection == null || sLimitCollection.Length == 0)
				CollectionLimit = CollectionLimitingTypes.NoLimit;
			else
			{
				CollectionLimit = CollectionLimitingTypes.LimitToCollection;
				LimitToCollectionID = sLimitCollection;
			}
		}

		/// <summary>
		/// Stores the object to the database
		/// </summary>
		/// <exception cref="UnauthorizedAccessException">Occurs when the caller has insufficient security rights to save changes to the query.</exception>
		/// <exception cref="COMException">A general underlying COM exception that does not fall into one of the other categories.</exception>
		public void Save()
		{
			// Re-generate the WMI relative path
			string sPath = "SMS_Query.QueryID=\"" + m_sQueryID + "\"";

			// Retrieve a reference to the query in WMI
			ManagementObject oQuery = m_oProvider.Connection.GetObject(sPath,m_oProvider.Context);
			// Setup all 'items that can be edited'
			oQuery.SetPropertyValue("Name",Name);
			oQuery.SetPropertyValue("Comments",Comment);
			oQuery.SetPropertyValue("Expression",SQLExpression);

			// Unspecified, or any value not listed, falls through and writes the target class that
			// Load did not map, or an empty name when Load mapped it.
			string sTargetClass = m_sUnlistedTargetClass;
			switch (ObjectType)
			{
				case QueryObjectTypes.Advertisement:
					sTargetClass = "SMS_Advertisement";
					break;
				case QueryObjectTypes.Package:
					sTargetClass = "SMS_Package";
					break;
				case QueryObjectTypes.Program:
					sTargetClass = "SMS_Program";
					break;
				case QueryObjectTypes.Site:
					sTargetClass = "SMS_Site";
					break;
				case QueryObjectTypes.SoftwareMeteringRule:
					sTargetClass = "SMS_MeteredProductRule";
					break;
				case QueryObjectTypes.SoftwareProductCompliance:
					sTargetClass = "SMS_SoftwareProductCompliance";
					break;
				case QueryObjectTypes.SystemResource:
					sTargetClass = "SMS_R_System";
					break;
				case QueryObjectTypes.UserGroupResource:
					sTargetClass = "SMS_R_UserGroup";
					break;
				case QueryObjectTypes.UserResource:
					sTargetClass = "SMS_R_User";
					break;
			}

			oQuery.SetPropertyValue("TargetClassName",sTargetClass);


			// NoLimit writes an empty string, which Load reads back as NoLimit;
			// LimitToCollectionID is written only for LimitToCollection, so an ID left set under
			// another mode is dropped on save.
			string sLimitCollection = "";
			switch (CollectionLimit)
			{
				case CollectionLimitingTypes.LimitToCollection:
					sLimitCollection = LimitToCollectionID;
					break;
				case CollectionLimitingTypes.Prompt:
					sLimitCollection = "<Prompt>";
					break;
			}

			oQuery.SetPropertyValue("LimitToCollectionID",sLimitCollection);


			// Step 3 : Store changes back to the WMI database
			oQuery.Put(new PutOptions(m_oProvider.Context));
		}

		/// <summary>
		/// Remove an object from the database
		/// </summary>
		/// <exception cref="UnauthorizedAccessException">Occurs when the caller has insufficient security rights to delete the query.</exception>
		/// <exception cref="COMException">A general underlying COM exception that does not fall into one of the other categories.</exception>
		public void Delete()
		{
			// Re-generate the WMI relative path
			string sPath = "SMS_Query.QueryID=\"" + m_sQueryID + "\"";

			m_oProvider.Connection.DeleteObject(sPath,m_oProvider.Context);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the associated SMSProvider object for this instance
		/// </summary>
		public SMSProvider Provider
		{
			get
			{
				return m_oProvider;
			}
		}

		/// <summary>
		/// Gets the query's unique identifier for this instance
		/// </summary>
		public string QueryID
		{
			get
			{
				return m_sQueryID;
			}
		}

		/// <summary>
		/// Gets the SMSQueryInstancePermissions object which contains the instance permissions (administrative access) for this query
		/// </summary>
		public SMSQueryInstancePermissions Security
		{
			get
			{
				// Built on first access and cached for the life of this object, keyed by the
				// QueryID loaded at construction.
				if (m_oSecurity == null)
					m_oSecurity = new SMSQueryInstancePermissions(m_oProvider,m_sQueryID);
				return m_oSecurity;
			}

		}
		#endregion

		private string m_sQueryID;
		private string m_sUnlistedTargetClass = "";

		/// <summary>
		/// These fields are edited in memory only; nothing reaches the server until Save is called.
		/// </summary>
		public string Name;
		public string Comment;
		public QueryObjectTypes ObjectType;
		public string SQLExpression;
		public CollectionLimitingTypes CollectionLimit;
		public string LimitToCollectionID;
	}
}
