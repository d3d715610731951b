using System;
using System.Management;
using System.Collections;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	///     This class encapsulates a collection object in Systems
	///     Management Server.  There are two ways of obtaining a SMSCollection object
	///     instance. The first is to call SMSProvider.Collections.Add to add a new
	///     collection object. The second is to call SMSProvider.Collections.Item to
	///     retrieve an existing collection object. 
	/// </summary>
	public class SMSCollection
	{
		/// <summary>
		/// SMSProvider object associated with this instance.
		/// </summary>
		public SMSProvider Provider { get { return this.m_oProvider; } }

		/// <summary>
		/// Collection ID of the SMSCollection object.
		/// </summary>
		public string CollectionID { get { return this.m_sCollectionID; } }

		/// <summary>
		/// Name of the SMSCollection object instance.
		/// </summary>
		public string Name;

		/// <summary>
		/// Comment describing the collection.
		/// </summary>
		public string Comment;

		/// <summary>
		/// Member class name for this collection (SMS_R_System or SMS_R_User).
		/// </summary>
		public string MemberClassName { get { return this.m_sMemberClassName; } }

		/// <summary>
		/// Date/time that the collection was last edited.
		/// </summary>
		public DateTime LastChangeTime { get { return this.m_dtLastChangeTime; } }

		/// <summary>
		/// Date/time that the collection membership was last changed.
		/// </summary>
		public DateTime LastMemberChangeTime { get { return this.m_dtLastMemberChangeTime; } }

		/// <summary>
		/// Date/time that the collection membership was last calculated.
		/// </summary>
		public DateTime LastRefreshTime { get { return this.m_dtLastRefreshTime; } }

		/// <summary>
		/// True if this site owns the collection.
		/// </summary>
		public bool OwnedByThisSite
		{
			// Changing this only updates the local copy; the server sees it after Save is called.
			get { return this.m_bOwnedByThisSite; }
			set { this.m_bOwnedByThisSite = value; }
		}

		/// <summary>
		/// Permissions object for the SMSCollection object instance. This object is
		/// used to grant, revoke, and modify security permissions for this instance.
		/// </summary>
		public SMSCollectionInstancePermissions Security
		{
			get
			{
				// The permissions object is created on first access and reused after that, so it
				// keeps whatever CollectionID this instance had at that moment.
				if (this.m_oSecurity == null)
					this.m_oSecurity = new SMSCollectionInstancePermissions(this.m_oProvider, this.m_sCollectionID);
				return this.m_oSecurity;
			}
		}

		/// <summary>
		/// RefreshType value for this collection.
		/// </summary>
		public CollectionRefreshTypes RefreshType
		{
			get 
			{
				// Reading the refresh type may fetch the full SMS_Collection object from the
				// server if the lazy properties were never loaded.
				this.EnsureLazyPropertiesLoaded();
				return this.m_eRefreshType;
			}
			// The lazy load runs first, so it cannot later replace the value set here.
			set { this.EnsureLazyPropertiesLoaded(); this.m_eRefreshType = value; }
		}

		/// <summary>
		/// Optional RefreshSchedule object for this collection.
		/// </summary>
		public SMSScheduleToken RefreshSchedule;

		/// <summary>
		/// Collection membership rules collection object.
		/// </summary>
		public SMSCollectionRuleCollection CollectionRules
		{
			get
			{
				// Callers may add or remove rules on the returned object, and Save writes the
				// whole list back, so the lazy load has to happen first or the server rules would
				// be lost.
				this.EnsureLazyPropertiesLoaded();
				return this.m_cCollectionRules;
			}
		}

		private SMSProvider m_oProvider             = null;
		private string      m_sCollectionID         = null;
		private string      m_sMemberClassName      = null;
		private DateTime    m_dtLastChangeTime;
		private DateTime    m_dtLastMemberChangeTime;
		private DateTime    m_dtLastRefreshTime;
		private SMSCollectionInstancePermissions m_oSecurity = null;
		private bool        m_bOwnedByThisSite = false;
		private bool        m_bLazyPropertiesLoaded = false;
		private CollectionRefreshTypes m_eRefreshType = CollectionRefreshTypes.Manual;
		/// <summary>
		/// The rule list is created once and only cleared and refilled on later loads, so
		/// references held by callers stay valid after a reload.
		/// </summary>
		private SMSCollectionRuleCollection m_cCollectionRules = new SMSCollectionRuleCollection();

		// Constructor for creating new objects
		internal SMSCollection(SMSProvider oProvider, string sCollectionName)
		{
			this.m_oProvider = oProvider;

			// Create a new collection object in the SMS Database
			ManagementObject oCollection = this.m_oProvider.Connection.CreateInstance("SMS_Collection");
			oCollection.SetPropertyValue("Name", sCollectionName);
			oCollection.SetPropertyValue("OwnedByThisSite", true);
			string collectionPath = oCollection.Put(new PutOptions(this.m_oProvider.Context)).RelativePath;

			// Grab the new collection's identifing information from the
			// SMSDB, and copy it into the local member variables.
			oCollection = this.m_oProvider.Connection.GetObject(collectionPath, this.m_oProvider.Context);
			this.Load(oCollection, true);
		}

		// Constructor used for enumerating existing collections
		internal SMSCollection(SMSProvider oProvider, ManagementObject oCollection, bool bHasLazyProperties)
		{
			this.m_oProvider = oProvider;
			this.Load(oCollection, bHasLazyProperties);
		}

		// No-lazy-properties constructor
		internal SMSCollection(SMSProvider oProvider, ManagementObject oCollection) : this(oProvider, oCollection, false) {}

		// Populate lazy properties from an SMS_Collection object
		private void LoadLazyProperties(ManagementObject oCollection)
		{
			// A server value of 1 maps to Manual and any other value maps to Periodic; Save writes
			// 1 and 2 back for these two cases.
			uint eRefreshType = (uint)oCollection.GetPropertyValue("RefreshType");
			if (eRefreshType == (uint) CollectionRefreshTypes.Manual)
				m_eRefreshType = CollectionRefreshTypes.Manual;
			else
				m_eRefreshType = CollectionRefreshTypes.Periodic;
			
			// Clearing first keeps rules from being duplicated when the object is loaded again
			// after Save.
			this.m_cCollectionRules.Clear();
			Array oMemRuleArray = (Array)oCollection.GetPropertyValue("CollectionRules");
			if (oMemRuleArray != null)
			{
				string sLimitToCollectionID;
				string sRuleName;
				string sQueryExpression;
				int iQueryID;

				string sResourceClassName;
				int iResourceID;

				// Rules of any class other than query or direct are skipped, so a later Save will
				// not write them back.
				foreach (ManagementBaseObject oMemRule in oMemRuleArray)
					if (oMemRule.ClassPath.ClassName == "SMS_CollectionRuleQuery")
					{
						sLimitToCollectionID = (string)oMemRule.GetPropertyValue("LimitToCollectionID");
						sRuleName = (string)oMemRule.GetPropertyValue("RuleName");
						sQueryExpression = (string)oMemRule.GetPropertyValue("QueryExpression");
						iQueryID = Convert.ToInt32(oMemRule.GetPropertyValue("QueryID"));
						this.m_cCollectionRules.Add(new SMSCollectionRuleQuery(sLimitToCollectionID, sQueryExpression, iQueryID, sRuleName));
					}
					else if (oMemRule.ClassPath.ClassName == "SMS_CollectionRuleDirect")
					{
						sResourceClassName = (string)oMemRule.GetPropertyValue("ResourceClassName");
						sRuleName = (string)oMemRule.GetPropertyValue("RuleName");
						iResourceID = Convert.ToInt32(oMemRule.GetPropertyValue("ResourceID"));
						this.m_cCollectionRules.Add(new SMSCollectionRuleDirect(sResourceClassName, iResourceID, sRuleName));
					}
			}

			this.m_bLazyPropertiesLoaded = true;
		}

		// Called before any lazy property is processed.
		private void EnsureLazyPropertiesLoaded()
		{
			// The flag is set only by LoadLazyProperties, so the full object is fetched at most
			// once until Save reloads it.
			if (!this.m_bLazyPropertiesLoaded)
			{
				// Get the full collection object, since the object this instance
				// was loaded from did not carry the lazy properties.
				string sObjectPath = "SMS_Collection.CollectionID=\"" + this.CollectionID + "\"";
				ManagementObject oCollection = this.m_oProvider.Connection.GetObject(sObjectPath, this.m_oProvider.Context);
				this.LoadLazyProperties(oCollection);
			}
		}

		// Loads local member variables from an SMS_Collection object
		private void Load(ManagementObject oCollection, bool bHasLazyProperties)
		{
			this.m_sCollectionID             = (string)oCollection.GetPropertyValue("CollectionID");
			this.Name                        = (string)oCollection.GetPropertyValue("Name");
			this.Comment                     = (string)oCollection.GetPropertyValue("Comment");
			this.m_dtLastChangeTime          = SDKHelper.ConvertSMSTimeToDateTime((string)oCollection.GetPropertyValue("LastChangeTime"));
			this.m_dtLastMemberChangeTime    = SDKHelper.ConvertSMSTimeToDateTime((string)oCollection.GetPropertyValue("LastMemberChangeTime"));
			this.m_dtLastRefreshTime         = SDKHelper.ConvertSMSTimeToDateTime((string)oCollection.GetPropertyValue("LastRefreshTime"));
			this.m_bOwnedByThisSite          = (bool)oCollection.GetPropertyValue("OwnedByThisSite");
			this.m_sMemberClassName			 = (string)oCollection.GetPropertyValue("MemberClassName");

			object oRefreshSchedule = oCollection.GetPropertyValue("RefreshSchedule");
			// Only the first schedule token is kept; any other entries in the array are dropped
			// here and are not written back by Save.
			if ((oRefreshSchedule != null) && oRefreshSchedule.GetType().IsArray)
			{
				ManagementBaseObject[] oRslArray = (ManagementBaseObject[])oRefreshSchedule;
				this.RefreshSchedule = SMSScheduleToken.ReadFromWMIToken(oRslArray[0]);
			}
			else
			{
				// When there is no schedule the refresh type is forced to Manual, which matches
				// the way Save writes a refresh type of 1 whenever RefreshSchedule is null.
				this.m_eRefreshType = CollectionRefreshTypes.Manual;
				this.RefreshSchedule = null;
			}

			// The rest of the properties are lazy because they require an extra
			// query to SMSDB to load.
			if (bHasLazyProperties)
				this.LoadLazyProperties(oCollection);
		}

		/// <summary>
		/// Save changes to collection properties made to an SMSCollection instance. For every
		/// property change made, you must call the SMSCollection.Save method. You can group a
		/// number of changes together into one call to Save.
		/// </summary>
		public void Save()
		{
			string sCollectionPath;

			// The rules must be loaded before saving, because the full rule list from this
			// instance replaces the list on the server.
			this.EnsureLazyPropertiesLoaded();

			// Update the info at SMSDB
			sCollectionPath = "SMS_Collection.CollectionID=\"" + this.m_sCollectionID + "\"";
			// A fresh copy is read from the server so that any properties this class does not
			// model keep their stored values through the Put.
			ManagementObject oCollection = this.m_oProvider.Connection.GetObject(sCollectionPath, this.m_oProvider.Context);

			// Set the collection's properties
			oCollection.SetPropertyValue("Name", this.Name);
			oCollection.SetPropertyValue("Comment", this.Comment);
			oCollection.SetPropertyValue("OwnedByThisSite", this.m_bOwnedByThisSite);

			if (this.RefreshSchedule == null)
			{
				// A null schedule always saves as a manual refresh, whatever RefreshType is set
				// to.
				oCollection.SetPropertyValue("RefreshType", (uint) CollectionRefreshTypes.Manual); // must be manual refresh
				oCollection.SetPropertyValue("RefreshSchedule", null);
			}
			else
			{
				ManagementObject[] oRslArray = new ManagementObject[1];
				oRslArray[0] = this.RefreshSchedule.GetWMIToken(this.m_oProvider.Connection);
				oCollection.SetPropertyValue("RefreshSchedule", oRslArray);

				// Set the refresh type
				if (this.m_eRefreshType == CollectionRefreshTypes.Manual)
					oCollection.SetPropertyValue("RefreshType", (uint) CollectionRefreshTypes.Manual);
				else
					oCollection.SetPropertyValue("RefreshType", (uint) CollectionRefreshTypes.Periodic);
			}

			// Set the membership rules
			Array oRuleArray;
			// Rules of any other SMSCollectionRule subclass leave a null entry at their index,
			// because curIndex is still advanced for them.
			if (this.CollectionRules.Count > 0)
			{
				oRuleArray = Array.CreateInstance(typeof(ManagementBaseObject), this.CollectionRules.Count);
				int curIndex=0;
				SMSCollectionRuleDirect oDirect;
				SMSCollectionRuleQuery oQuery;
				ManagementObject oCollRule;
				foreach (SMSCollectionRule oRule in this.CollectionRules)
				{
					if (oRule is SMSCollectionRuleDirect)
					{
						oDirect = (SMSCollectionRuleDirect)oRule;
						oCollRule = this.m_oProvider.Connection.CreateInstance("SMS_CollectionRuleDirect");
						oCollRule.SetPropertyValue("ResourceClassName", oDirect.ResourceClassName);
						oCollRule.SetPropertyValue("ResourceID", oDirect.ResourceID);
						oCollRule.SetPropertyValue("RuleName", oDirect.RuleName);
						oRuleArray.SetValue(oCollRule, curIndex);
					}
					else if (oRule is SMSCollectionRuleQuery)
					{
						oQuery = (SMSCollectionRuleQuery)oRule;
						oCollRule = this.m_oProvider.Connection.CreateInstance("SMS_CollectionRuleQuery");
						oCollRule.SetPropertyValue("LimitToCollectionID", oQuery.LimitToCollectionID);
						oCollRule.SetPropertyValue("QueryExpression", oQuery.QueryExpression);
						oCollRule.SetPropertyValue("QueryID", oQuery.QueryID);
						oCollRule.SetPropertyValue("RuleName", oQuery.RuleName);
						oRuleArray.SetValue(oCollRule, curIndex);
					}
					curIndex++;
				}
				oCollection.SetPropertyValue("CollectionRules", oRuleArray);
			}
			else
			{
				// An empty array is written instead of leaving the old value, so removing every
				// rule locally also removes every rule on the server.
				oRuleArray = Array.CreateInstance(typeof(ManagementBaseObject), 0);
				oCollection.SetPropertyValue("CollectionRules", oRuleArray);
			}
		
			oCollection.Put(new PutOptions(this.m_oProvider.Context));
			// The object is read back after the Put so that the server-computed timestamps and the
			// assigned QueryIDs are loaded into this instance.
			oCollection = this.m_oProvider.Connection.GetObject(sCollectionPath, this.m_oProvider.Context);

			this.Load(oCollection, true);
		}

		/// <summary>
		/// Delete the collection object from the SMS database.
		/// </summary>
		public void Delete()
		{
			string sCollectionPath = "SMS_Collection.CollectionID=\"" + this.m_sCollectionID + "\"";
			this.m_oProvider.Connection.DeleteObject(sCollectionPath, this.m_oProvider.Context);
		}
		
		/// <summary>
		///     This method appends a new SMSCollection object to the ChildCollections array
		/// </summary>
		/// <param name="oChildCollection">The new SMSCollection object</param>
		public void AddChildCollection(SMSCollection oChildCollection)
		{
			if (oChildCollection == null)
				return;
			string sChildCollectionID = oChildCollection.CollectionID;
			// The parent link is stored as its own association object, and the parent and child
			// collections themselves are left unchanged.
			ManagementObject oCTSC = this.m_oProvider.Connection.CreateInstance("SMS_CollectToSubCollect");
			oCTSC.SetPropertyValue("parentCollectionID", this.CollectionID);
			oCTSC.SetPropertyValue("subCollectionID", sChildCollectionID);
			oCTSC.Put(new PutOptions(this.m_oProvider.Context));
		}

		/// <summary>
		///     This method removes a SMSCollection object from the ChildCollections array
		/// </summary>
		/// <param name="oChildCollection">The child SMSCollection object to remove</param>
		public void RemoveChildCollection(SMSCollection oChildCollection)
		{
			if (oChildCollection == null)
				return;
			string sChildCollectionID = oChildCollection.CollectionID;
			// The key holds both IDs; deleting a pair that is not linked makes the provider raise
			// an error.
			string sCTSC = "SMS_CollectToSubCollect.parentCollectionID=\"" + CollectionID +
				"\",subCollectionID=\"" + sChildCollectionID + "\"";
		    
			this.m_oProvider.Connection.DeleteObject(sCTSC, this.m_oProvider.Context);
		}

		/// <summary>
		///     This method is used to move an SMSCollection object under COLLROOT
		/// </summary>
        public void OrphanCollection()
        {
            // Every parent link except the link to COLLROOT is deleted, and the collection is then
            // linked under COLLROOT unless it already is.
            string sQuery = "SELECT * FROM SMS_CollectToSubCollect WHERE subCollectionID=\"" + CollectionID +
                            "\" AND parentCollectionID != \"COLLROOT\"";

            ManagementObjectCollection oCTSCs = m_oProvider.Connection.ExecuteQuery(sQuery);

            foreach (ManagementObject oCTSC in oCTSCs)
            {
                oCTSC.Delete(new DeleteOptions(m_oProvider.Context, ManagementOptions.InfiniteTimeout));
            }

            sQuery = "SELECT * FROM SMS_CollectToSubCollect WHERE subCollectionID=\"" + SDKHelper.EscapeWMIString(CollectionID) +
                     "\" AND parentCollectionID=\"COLLROOT\"";
            if (m_oProvider.Connection.ExecuteQuery(sQuery).Count == 0)
                m_oProvider.Collections.CreateCollectionLink(null, this);
        }
        
        /// <summary>
		///     This method returns an array of SMSCollection objects that
		///     belong directly under an SMSCollection object.
		/// </summary>
		/// <returns>An array of SMSCollection objects</returns>
		public SMSCollection[] ChildCollections
		{
			get
			{
				string szQuery = "SELECT col.* from SMS_Collection AS col " + 
					"INNER JOIN SMS_CollectToSubCollect AS ctsc ON col.CollectionID = ctsc.subCollectionID " +
					"WHERE ctsc.parentCollectionID=\"" + CollectionID + "\"";
				// Each child is built without its lazy properties, so reading its rules or refresh
				// type later costs one more server call per child.
				ManagementObjectCollection oSubCollections =
					this.m_oProvider.Connection.ExecuteQuery(szQuery);
				ArrayList szSubCollArray = new ArrayList();
				foreach (ManagementObject oSubCollection in oSubCollections)
				{
					szSubCollArray.Add(new SMSCollection(this.m_oProvider, oSubCollection));
				}
				SMSCollection[] oSubCollectionArray = new SMSCollection[szSubCollArray.Count];
				for(int i = 0; i < szSubCollArray.Count; i++)
					oSubCollectionArray[i] = (SMSCollection)szSubCollArray[i];
				return (oSubCollectionArray);
			}
		}
		
		/// <summary>
		///     This method returns an array of SMSCollectionMember objects that
		///     belong directly to an SMSCollection object.
		/// </summary>
		/// <returns>An array of SMSCollectionMember objects</returns>
		public SMSCollectionMember[] Members
		{
			get
			{
				// Members are read from a class named per collection, so the CollectionID must
				// already be set and must exist on the server.
				string szQuery = "SELECT * FROM SMS_CM_RES_COLL_" + this.m_sCollectionID;
				ManagementObjectCollection oMembers =
					this.m_oProvider.Connection.ExecuteQuery(szQuery);
				ArrayList szMemberArray = new ArrayList();
				foreach (ManagementObject oMember in oMembers)
				{
					szMemberArray.Add(new SMSCollectionMember(oMember));
				}
				SMSCollectionMember[] oMemberArray = new SMSCollectionMember[szMemberArray.Count];
				for(int i = 0; i < szMemberArray.Count; i++)
					oMemberArray[i] = (SMSCollectionMember)szMemberArray[i];
				return (oMemberArray);
			}
		}
	}

	/// <summary>
	///     This class serves as a base for all collection membership rule objects
	/// </summary>
	public abstract class SMSCollectionRule : ICloneable
	{
		/// <summary>
		/// Gets or sets the collection membership rule name.
		/// </summary>
		public string RuleName;
		
		/// <summary>
		///     Returns a clone of the SMSCollectionRule object
		/// </summary>
		/// <returns>A clone of the SMSCollectionRule object</returns>
		public abstract object Clone();

		internal SMSCollectionRule(string sRuleName)
		{
			this.RuleName = sRuleName;
		}
	}

	/// <summary>
	///     This class represents a direct collection membership rule
	/// </summary>
	public class SMSCollectionRuleDirect : SMSCollectionRule
	{
		/// <summary>
		///     The class of the resource to be added to the collection
		/// </summary>
		public string ResourceClassName;

		/// <summary>
		///     The ID of the resource to be added to the collection
		/// </summary>
		public int    ResourceID;

		/// <summary>
		///     Creates a new SMSCollectionRuleDirect object to be added to a SMSCollectionRuleCollection
		/// </summary>
		/// <param name="sResourceClassName">
		/// The class of the resource to be added to the collection
		/// </param>
		/// <param name="iResourceID">
		/// The ID of the resource to be added to the collection
		/// </param>
		/// <param name="sRuleName">
		/// The name of the collection membership rule
		/// </param>
		public SMSCollectionRuleDirect(string sResourceClassName, int iResourceID, string sRuleName) : base(sRuleName)
		{
			this.ResourceClassName = sResourceClassName;
			this.ResourceID = iResourceID;
		}
		
		/// <summary>
		///     Returns a clone of the SMSCollectionRuleDirect object
		/// </summary>
		/// <returns>A clone of the SMSCollectionRuleDirect object</returns>
		public override object Clone()
		{
			return new SMSCollectionRuleDirect(this.ResourceClassName, this.ResourceID, this.RuleName);
		}
	}

	/// <summary>
	///     This class represents a nondirect collection membership rule
	/// </summary>
	public class SMSCollectionRuleQuery : SMSCollectionRule
	{
		/// <summary>
		/// Gets or sets limiting collection ID for the collection
		/// membership rule.
		/// </summary>
		public string LimitToCollectionID;

		/// <summary>
		///     SQL expression defining the SMS_R_System or SMS_R_User
		///     resources that will be added to the collection
		/// </summary>
		public string QueryExpression;
		
		private int m_iQueryID;
		/// <summary>
		/// Collection membership rule object identifier.
		/// </summary>
		public int QueryID
		{
			get { return this.m_iQueryID; }
		}

		/// <summary>
		/// Only the library sets a server-assigned QueryID; callers use the public constructor,
		/// which sets it to 0 for new rules.
		/// </summary>
		internal SMSCollectionRuleQuery(string sLimitToCollectionID, string sQueryExpression, int iQueryID, string sRuleName)
			: base(sRuleName)
		{
			this.LimitToCollectionID = sLimitToCollectionID;
			this.QueryExpression = sQueryExpression;
			this.m_iQueryID = iQueryID;
		}
		
		/// <summary>
		///     Creates a new SMSCollectionRuleQuery object to be added to an
		///     SMSCollectionRuleCollection object
		/// </summary>
		/// <param name="sLimitToCollectionID">
		///     The ID of the collection that this collection is being limited to
		/// </param>
		/// <param name="sQueryExpression">
		///     SQL expression defining the SMS_R_System or SMS_R_User
		///     resources that will be added to the collection
		/// </param>
		/// <param name="sRuleName">
		/// The name of the collection membership rule
		/// </param>
		public SMSCollectionRuleQuery(string sLimitToCollectionID, string sQueryExpression, string sRuleName)
			: base(sRuleName)
		{
			this.LimitToCollectionID = sLimitToCollectionID;
			this.QueryExpression = sQueryExpression;
			this.m_iQueryID = 0;
		}
		
		/// <summary>
		///     Returns a clone of the SMSCollectionRuleQuery object
		/// </summary>
		/// <returns>A clone of the SMSCollectionRuleQuery object</returns>
		public override object Clone()
		{
			return new SMSCollectionRuleQuery(this.LimitToCollectionID, this.QueryExpression, this.QueryID, this.RuleName);
		}
	}

	/// <summary>
	///     This class implements a collection of SMSCollectionRule objects
	/// </summary>
	public class SMSCollectionRuleCollection : IEnumerable
	{
		ArrayList m_alRules = new ArrayList();

		/// <summary>
		/// The number of collection membership rules in the collection.
		/// </summary>
		public int Count
		{
			get { return this.m_alRules.Count; }
		}
		
		/// <summary>
		///     Returns whether or not the collection contains a rule of a specific name
		/// </summary>
		/// <param name="sRuleName">The name to look for</param>
		/// <returns>True if a rule of the name specified exists; false otherwise.</returns>
		public bool Contains(string sRuleName)
		{
			// Names are compared without regard to case, and a rule with a null RuleName or a null
			// argument throws.
			foreach (SMSCollectionRule oRule in this.m_alRules)
				if (oRule.RuleName.ToLower() == sRuleName.ToLower())
					return true;
			return false;
		}
		
		/// <summary>
		///     Removes all the rules from the rule collection.
		/// </summary>
		public void Clear()
		{
			this.m_alRules.Clear();
		}

		/// <summary>
		///     Appends a new rule object to the end of the rules collection
		/// </summary>
		/// <param name="oRule">The new SMSCollectionRule object</param>
		public void Add(SMSCollectionRule oRule)
		{
			this.m_alRules.Add(oRule);
		}

		/// <summary>
		///     Inserts a new SMSCollectionRule object to the index before iIndex
		/// </summary>
		/// <param name="oRule">The new SMSCollectionRule object</param>
		/// <param name="iIndex">The index to insert the rule before</param>
		public void Insert(SMSCollectionRule oRule, int iIndex)
		{
			this.m_alRules.Insert(iIndex, oRule);
		}

		/// <summary>
		///     Removes the SMSCollectionRule object specified by its reference from the
		///     SMSCollectionRuleCollection object
		/// </summary>
		/// <param name="oRule">The SMSCollectionRule object to remove</param>
		public void Remove(SMSCollectionRule oRule)
		{
			this.m_alRules.Remove(oRule);
		}

		/// <summary>
		///     Removes the SMSCollectionRule object specified by its index from the
		///     SMSCollectionRuleCollection object
		/// </summary>
		/// <param name="iIndex">The index of the SMSCollectionRule object to remove</param>
		public void RemoveAt(int iIndex)
		{
			this.m_alRules.RemoveAt(iIndex);
		}

		/// <summary>
		///     Retrieves the SMSCollectionRule object at the specified index
		/// </summary>
		/// <param name="iIndex">The index of the SMSCollectionRule object to retrieve</param>
		public SMSCollectionRule this[int iIndex]
		{
			get { return (SMSCollectionRule)this.m_alRules[iIndex]; }
		}

		/// <summary>
		///     Retrieves a generic enumerator object for this collection
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.m_alRules.GetEnumerator();
		}

		internal SMSCollectionRuleCollection() {}
	}

	/// <summary>
	///     This class represents a member of a collection
	/// </summary>
	public class SMSCollectionMember
	{
		/// <summary>
		/// Client type of the collection member.
		/// </summary>
		public ClientTypes ClientType { get { return this.m_eClientType; } }
		
		/// <summary>
		/// Collection member domain.
		/// </summary>
		public string Domain { get { return this.m_sDomain; } }

		/// <summary>
		/// True if the collection member is currently active.
		/// In this context, active means that the collection member (computer or user)
		/// is within an IP range supported by the site.
		/// </summary>
		public bool IsActive { get { return this.m_bIsActive; } }

		/// <summary>
		/// True if the collection member is assigned to the SMS site.
		/// </summary>
		public bool IsAssigned { get { return this.m_bIsAssigned; } }

		/// <summary>
		/// True if the collection member has an SMS client installed on it.
		/// </summary>
		public bool IsClient { get { return this.m_bIsClient; } }

		/// <summary>
		/// True if the collection member was directly added to the collection.
		/// </summary>
		public bool IsDirect { get { return this.m_bIsDirect; } }

		/// <summary>
		/// True if the collection member is obsolete.  An obsoleted computer member is one that
		/// has had its SMS client uninstalled.
		/// </summary>
		public bool IsObsolete { get { return this.m_bIsObsolete; } }

		/// <summary>
		/// Collection member name.
		/// </summary>
		public string Name { get { return this.m_sName; } }

		/// <summary>
		/// Collection member resource ID.
		/// </summary>
		public int ResourceID { get { return this.m_iResourceID; } }

		/// <summary>
		/// Collection member resource type (from SMS_R_*).
		/// </summary>
		public int ResourceType { get { return this.m_iResourceType; } }

		/// <summary>
		/// Collection member site code.
		/// </summary>
		public string SiteCode { get { return this.m_sSiteCode; } }

		/// <summary>
		/// Collection member SMSID.
		/// </summary>
		public string SMSID { get { return this.m_sSMSID; } }

		private ClientTypes m_eClientType;
		private string m_sDomain;
		private bool m_bIsActive;
		private bool m_bIsAssigned;
		private bool m_bIsClient;
		private bool m_bIsDirect;
		private bool m_bIsObsolete;
		private string m_sName;
		private int m_iResourceID;
		private int m_iResourceType;
		private string m_sSiteCode;
		private string m_sSMSID;

		internal SMSCollectionMember(ManagementObject oResource )
		{
			// Properties missing from the member class fall back to these defaults, for example a
			// ResourceType of 5 when none is stored.
			this.m_eClientType   = (ClientTypes)Convert.ToInt32(this.GetPropertyValue(oResource, "ClientType", 0));
			this.m_sDomain       = (string)this.GetPropertyValue(oResource, "Domain", "");
			this.m_bIsActive     = (bool)this.GetPropertyValue(oResource, "IsActive", false);
			this.m_bIsAssigned   = (bool)this.GetPropertyValue(oResource, "IsAssigned", false);
			this.m_bIsClient     = (bool)this.GetPropertyValue(oResource, "IsClient", false);
			this.m_bIsDirect     = (bool)this.GetPropertyValue(oResource, "IsDirect", false);
			this.m_bIsObsolete   = (bool)this.GetPropertyValue(oResource, "IsObsolete", false);
			this.m_sName         = (string)this.GetPropertyValue(oResource, "Name", "");
			this.m_iResourceID   = Convert.ToInt32(this.GetPropertyValue(oResource, "ResourceID", 0));
			this.m_iResourceType = Convert.ToInt32(this.GetPropertyValue(oResource, "ResourceType", 5));
			this.m_sSiteCode     = (string)this.GetPropertyValue(oResource, "SiteCode", "");
			this.m_sSMSID        = (string)this.GetPropertyValue(oResource, "SMSID", "");
		}

		internal object GetPropertyValue(ManagementObject oObject, string sPropertyName, object oDefaultValue)
		{
			object oRet = oObject.GetPropertyValue(sPropertyName);
			if (oRet == null)
				return oDefaultValue;
			else
				return oRet;
		}
	}
}
