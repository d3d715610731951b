// Stand-in for WMI and the site's provider (see README.md): what the site's provider does
// beyond storing objects. It fills generated keys, timestamps and other values it owns on Put,
// runs the SMS_SiteControlFile session methods and SMS_Package.RefreshPkgSource, deletes what
// goes with a deleted collection, and works out the members of a collection
// (SMS_CM_RES_COLL_<CollectionID>) from the collection's rules.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace System.Management
{
	internal static class Provider
	{
		#region Methods
		/// <summary>
		/// The in-parameters of each method the provider runs.
		/// </summary>
		private static readonly Dictionary<string, string[]> s_dMethods = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
		{
			{ "SMS_SiteControlFile.GetSessionHandle", new string[0] },
			{ "SMS_SiteControlFile.ReleaseSessionHandle", new string[] { "SessionHandle" } },
			{ "SMS_SiteControlFile.RefreshSCF", new string[] { "SiteCode" } },
			{ "SMS_SiteControlFile.CommitSCF", new string[] { "SiteCode" } },
			{ "SMS_Package.RefreshPkgSource", new string[0] }
		};

		private static ManagementBaseObject Parameters(params string[] aNames)
		{
			CimClass oClass = new CimClass();
			oClass.Name = "__PARAMETERS";
			foreach (string sName in aNames)
			{
				CimProperty oProperty = new CimProperty();
				oProperty.Name = sName;
				oProperty.Type = "string";
				oClass.Add(oProperty);
			}
			return new ManagementBaseObject(oClass, oClass.Name);
		}

		/// <summary>
		/// A method without in-parameters has none to fill, so null is returned for it.
		/// </summary>
		public static ManagementBaseObject InParameters(string sClassName, string sMethodName)
		{
			string[] aNames;
			if (!s_dMethods.TryGetValue(sClassName + "." + sMethodName, out aNames))
				throw new ManagementException(ManagementStatus.InvalidMethod, sClassName + "." + sMethodName);
			return aNames.Length == 0 ? null : Parameters(aNames);
		}

		private static string In(ManagementBaseObject oInParameters, string sName)
		{
			return oInParameters == null ? null : (string) oInParameters.GetPropertyValue(sName);
		}

		public static ManagementBaseObject Invoke(ManagementScope oScope, string sClassName, ManagementObject oInstance, string sMethodName, ManagementBaseObject oInParameters, ManagementNamedValueCollection oContext)
		{
			InParameters(sClassName, sMethodName);
			Repository oRepository = Repository.Instance;
			ManagementBaseObject oOut = Parameters("ReturnValue");
			switch (sMethodName.ToLowerInvariant())
			{
				case "getsessionhandle":
					oOut = Parameters("ReturnValue", "SessionHandle");
					oOut.SetPropertyValue("SessionHandle", oRepository.OpenSession());
					break;
				case "releasesessionhandle":
					oRepository.CloseSession(In(oInParameters, "SessionHandle"));
					break;
				case "refreshscf":
					oRepository.EndHeld(oContext, In(oInParameters, "SiteCode"), false);
					break;
				case "commitscf":
					oRepository.EndHeld(oContext, In(oInParameters, "SiteCode"), true);
					break;
				case "refreshpkgsource":
					// Marks each distribution point of the package as refreshed now.
					string sPackageID = (string) oInstance.GetPropertyValue("PackageID");
					foreach (ManagementBaseObject oPoint in oRepository.Rows(oScope.NamespaceKey, "SMS_DistributionPoint", null))
						if (string.Equals((string) oPoint.GetPropertyValue("PackageID"), sPackageID, StringComparison.OrdinalIgnoreCase))
							oPoint.SetPropertyValue("LastRefreshTime", Now());
					break;
			}
			oOut.SetPropertyValue("ReturnValue", "0");
			return oOut;
		}
		#endregion

		#region Put
		private static string Now()
		{
			return DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".000000+000";
		}

		/// <summary>
		/// Fills, where they are not set, the values the provider owns: @id gives the site code
		/// and the next hex number ("ABC0000A"), @seq the next integer, @site the site code and
		/// @now the time. A number is never given twice: the next one follows the highest handed
		/// out, seeded or put for that class and property in the namespace, even after it is
		/// deleted. A collection also gets its member class and numbers for its new query rules.
		/// </summary>
		public static void Fill(Repository oRepository, string sNamespace, ManagementBaseObject oObject)
		{
			string sSiteCode = Repository.SiteCodeOf(sNamespace);
			foreach (CimProperty oProperty in oObject.m_oClass.Properties)
			{
				if (oProperty.Fill == null)
					continue;
				string sKey = sNamespace + "|" + oObject.m_oClass.Name + "." + oProperty.Name;
				long iLast;
				oRepository.HighestKeys.TryGetValue(sKey, out iLast);
				if (oObject.GetPropertyValue(oProperty.Name) == null)
					switch (oProperty.Fill)
					{
						case "@id": oObject.SetPropertyValue(oProperty.Name, sSiteCode + (iLast + 1).ToString("X5", CultureInfo.InvariantCulture)); break;
						case "@seq": oObject.SetPropertyValue(oProperty.Name, iLast + 1); break;
						case "@site": oObject.SetPropertyValue(oProperty.Name, sSiteCode); break;
						case "@now": oObject.SetPropertyValue(oProperty.Name, Now()); break;
					}
				long iUsed;
				string sUsed = Convert.ToString(oObject.GetPropertyValue(oProperty.Name), CultureInfo.InvariantCulture);
				if (oProperty.Fill == "@id" && sUsed.StartsWith(sSiteCode, StringComparison.OrdinalIgnoreCase)
					&& long.TryParse(sUsed.Substring(sSiteCode.Length), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out iUsed))
					oRepository.HighestKeys[sKey] = Math.Max(iLast, iUsed);
				else if (oProperty.Fill == "@seq" && long.TryParse(sUsed, out iUsed))
					oRepository.HighestKeys[sKey] = Math.Max(iLast, iUsed);
			}
			if (oObject.m_sClassName == "SMS_Collection")
			{
				if (oObject.GetPropertyValue("MemberClassName") == null)
					oObject.SetPropertyValue("MemberClassName", Schema.c_sMemberClassPrefix + oObject.GetPropertyValue("CollectionID"));
				Array aRules = (Array) oObject.GetPropertyValue("CollectionRules");
				uint iNextQueryID = 1;
				if (aRules != null)
				{
					foreach (ManagementBaseObject oRule in aRules)
						if (oRule != null && oRule.m_oClass.Has("QueryID"))
							iNextQueryID = Math.Max(iNextQueryID, Convert.ToUInt32(oRule.GetPropertyValue("QueryID")) + 1);
					foreach (ManagementBaseObject oRule in aRules)
						if (oRule != null && oRule.m_oClass.Has("QueryID") && Convert.ToUInt32(oRule.GetPropertyValue("QueryID")) == 0)
							oRule.SetPropertyValue("QueryID", iNextQueryID++);
				}
			}
		}
		#endregion

		#region Delete
		/// <summary>
		/// What the site deletes with an object: with a collection, its links as parent and as
		/// child, and the advertisements to it.
		/// </summary>
		public static bool GoesWith(ManagementBaseObject oObject, ManagementBaseObject oDeleted)
		{
			if (oDeleted.m_oClass.Name != "SMS_Collection")
				return false;
			string sID = (string) oDeleted.GetPropertyValue("CollectionID");
			switch (oObject.m_oClass.Name)
			{
				case "SMS_CollectToSubCollect":
					return Names(oObject, "parentCollectionID", sID) || Names(oObject, "subCollectionID", sID);
				case "SMS_Advertisement":
					return Names(oObject, "CollectionID", sID);
			}
			return false;
		}

		private static bool Names(ManagementBaseObject oObject, string sProperty, string sID)
		{
			return string.Equals((string) oObject.GetPropertyValue(sProperty), sID, StringComparison.OrdinalIgnoreCase);
		}
		#endregion

		#region Collection members
		private static object Value(ManagementBaseObject oObject, string sName)
		{
			object oValue;
			return oObject.m_oClass.Has(sName) && oObject.m_dValues.TryGetValue(sName, out oValue) ? oValue : null;
		}

		private static bool IsOne(ManagementBaseObject oObject, string sName)
		{
			object oValue = Value(oObject, sName);
			return oValue != null && Convert.ToInt64(oValue) == 1;
		}

		/// <summary>
		/// A direct rule brings in the resource it names; a query rule brings in what its query
		/// selects, within the members of its limiting collection when it names one.
		/// </summary>
		public static List<ManagementBaseObject> Members(Repository oRepository, string sNamespace, string sCollectionID, int iDepth)
		{
			ManagementBaseObject oCollection = oRepository.Rows(sNamespace, "SMS_Collection", null).Find(
				o => string.Equals((string) o.GetPropertyValue("CollectionID"), sCollectionID, StringComparison.OrdinalIgnoreCase));
			if (oCollection == null || iDepth > 16)
				throw new ManagementException(ManagementStatus.InvalidClass, Schema.c_sMemberClassPrefix + sCollectionID);

			List<ManagementBaseObject> alResources = new List<ManagementBaseObject>();
			List<ManagementBaseObject> alDirect = new List<ManagementBaseObject>();
			Array aRules = (Array) oCollection.GetPropertyValue("CollectionRules");
			foreach (ManagementBaseObject oRule in aRules ?? new ManagementBaseObject[0])
			{
				if (oRule == null)
					continue;
				if (oRule.m_sClassName == "SMS_CollectionRuleDirect")
				{
					long iResourceID = Convert.ToInt64(oRule.GetPropertyValue("ResourceID"));
					foreach (ManagementBaseObject oResource in oRepository.Rows(sNamespace, (string) oRule.GetPropertyValue("ResourceClassName"), null))
						if (Convert.ToInt64(oResource.GetPropertyValue("ResourceID")) == iResourceID && !alDirect.Contains(oResource))
							alDirect.Add(oResource);
				}
				else if (oRule.m_sClassName == "SMS_CollectionRuleQuery")
				{
					List<ManagementBaseObject> alFound = Wql.Run(oRepository, sNamespace, (string) oRule.GetPropertyValue("QueryExpression"), null);
					string sLimit = (string) oRule.GetPropertyValue("LimitToCollectionID");
					if (!string.IsNullOrEmpty(sLimit))
					{
						List<ManagementBaseObject> alLimit = Members(oRepository, sNamespace, sLimit, iDepth + 1);
						alFound = alFound.FindAll(r => alLimit.Exists(m => Convert.ToInt64(m.GetPropertyValue("ResourceID")) == Convert.ToInt64(Value(r, "ResourceID"))));
					}
					foreach (ManagementBaseObject oResource in alFound)
						if (!alResources.Contains(oResource))
							alResources.Add(oResource);
				}
			}

			List<ManagementBaseObject> alMembers = new List<ManagementBaseObject>();
			CimClass oMemberClass = oRepository.Schema.Find(Schema.c_sMemberClassPrefix + sCollectionID);
			foreach (ManagementBaseObject oResource in alDirect)
				alResources.Remove(oResource);
			alResources.InsertRange(0, alDirect);
			foreach (ManagementBaseObject oResource in alResources)
			{
				ManagementBaseObject oMember = new ManagementBaseObject(oMemberClass, Schema.c_sMemberClassPrefix + sCollectionID);
				Array aSites = (Array) Value(oResource, "SMSAssignedSites");
				oMember.SetPropertyValue("ResourceID", Value(oResource, "ResourceID"));
				oMember.SetPropertyValue("ResourceType", Value(oResource, "ResourceType"));
				oMember.SetPropertyValue("Name", Value(oResource, "Name"));
				oMember.SetPropertyValue("Domain", Value(oResource, "ResourceDomainORWorkgroup") ?? Value(oResource, "WindowsNTDomain"));
				oMember.SetPropertyValue("SMSID", Value(oResource, "SMSUniqueIdentifier"));
				oMember.SetPropertyValue("SiteCode", aSites != null && aSites.Length > 0 ? aSites.GetValue(0) : null);
				oMember.SetPropertyValue("ClientType", Value(oResource, "ClientType"));
				oMember.SetPropertyValue("IsAssigned", aSites != null && aSites.Length > 0);
				oMember.SetPropertyValue("IsClient", IsOne(oResource, "Client"));
				oMember.SetPropertyValue("IsActive", IsOne(oResource, "Active"));
				oMember.SetPropertyValue("IsObsolete", IsOne(oResource, "Obsolete"));
				oMember.SetPropertyValue("IsDirect", alDirect.Contains(oResource));
				alMembers.Add(oMember);
			}
			return alMembers;
		}
		#endregion
	}
}
