// Stand-in for WMI and the site's provider (see README.md): the in-memory repository that plays
// the site server. It holds one store of objects per namespace, loaded once per process from
// seed.json beside this file, and the site control changes that each session holds until it
// commits them. Every call takes one lock, so sessions may be released from any thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace System.Management
{
	internal sealed class Repository
	{
		#region Instance
		private static readonly object s_oLock = new object();
		private static Repository s_oInstance;

		public static Repository Instance
		{
			get
			{
				lock (s_oLock)
				{
					if (s_oInstance == null)
						s_oInstance = new Repository();
					return s_oInstance;
				}
			}
		}

		public readonly Schema Schema;
		private Dictionary<string, List<ManagementBaseObject>> m_dStores = new Dictionary<string, List<ManagementBaseObject>>();
		private Dictionary<string, List<Held>> m_dSessions = new Dictionary<string, List<Held>>();
		/// <summary>
		/// The highest generated key given so far, by namespace, class and property.
		/// </summary>
		public readonly Dictionary<string, long> HighestKeys = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// A site control item put or deleted under a session: Object is the new item, or null
		/// for a delete.
		/// </summary>
		private sealed class Held
		{
			public string Namespace;
			public string Identity;
			public string SiteCode;
			public ManagementBaseObject Object;
		}

		/// <summary>
		/// The schema and seed are read from resources embedded in the assembly when a process
		/// first uses the repository, and nothing written later is saved. Every process therefore
		/// starts from the seed, unlike a real site, whose objects outlast the process.
		/// </summary>
		private Repository()
		{
			using (StreamReader oReader = new StreamReader(typeof(Repository).Assembly.GetManifestResourceStream("schema.txt")))
				Schema = new Schema(oReader);
			using (Stream oStream = typeof(Repository).Assembly.GetManifestResourceStream("seed.json"))
			using (JsonDocument oSeed = JsonDocument.Parse(oStream))
			{
				foreach (JsonProperty oNamespace in oSeed.RootElement.EnumerateObject())
				{
					if (oNamespace.Value.ValueKind != JsonValueKind.Array)
						continue;
					string sNamespace = oNamespace.Name.ToLowerInvariant();
					List<ManagementBaseObject> alObjects = new List<ManagementBaseObject>();
					m_dStores[sNamespace] = alObjects;
					foreach (JsonElement oItem in oNamespace.Value.EnumerateArray())
					{
						ManagementBaseObject oObject = (ManagementBaseObject) FromJson(oItem);
						Provider.Fill(this, sNamespace, oObject);
						alObjects.Add(oObject);
					}
				}
			}
		}

		private object FromJson(JsonElement oValue)
		{
			switch (oValue.ValueKind)
			{
				case JsonValueKind.String: return oValue.GetString();
				case JsonValueKind.Number: return oValue.GetInt64();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Array:
					List<object> alValues = new List<object>();
					foreach (JsonElement oElement in oValue.EnumerateArray())
						alValues.Add(FromJson(oElement));
					return alValues.ToArray();
				case JsonValueKind.Object:
					ManagementBaseObject oObject = Schema.NewInstance(null, oValue.GetProperty("class").GetString());
					foreach (JsonProperty oProperty in oValue.EnumerateObject())
						if (oProperty.Name != "class")
							oObject.SetPropertyValue(oProperty.Name, FromJson(oProperty.Value));
					return oObject.CopyTo(new ManagementBaseObject(oObject.m_oClass, oObject.m_sClassName));
				default: return null;
			}
		}
		#endregion

		#region Namespaces and identities
		public void CheckNamespace(string sNamespace)
		{
			Store(sNamespace);
		}

		private List<ManagementBaseObject> Store(string sNamespace)
		{
			List<ManagementBaseObject> alObjects;
			if (!m_dStores.TryGetValue(sNamespace, out alObjects))
				throw new ManagementException(ManagementStatus.InvalidNamespace, sNamespace);
			return alObjects;
		}

		/// <summary>
		/// root\sms\site_abc gives ABC; a namespace of no site gives "".
		/// </summary>
		public static string SiteCodeOf(string sNamespace)
		{
			int iSite = sNamespace.LastIndexOf("site_");
			return iSite < 0 ? "" : sNamespace.Substring(iSite + 5).ToUpperInvariant();
		}

		private static bool IsSiteControlItem(string sClassName)
		{
			return sClassName.StartsWith("SMS_SCI_", StringComparison.OrdinalIgnoreCase);
		}

		private static string KeyText(CimProperty oKey, object oValue)
		{
			if (oValue == null)
				return "";
			if (oKey.Type == "uint32" || oKey.Type == "sint32")
				return Convert.ToInt64(oValue).ToString(CultureInfo.InvariantCulture);
			return Convert.ToString(oValue, CultureInfo.InvariantCulture).ToLowerInvariant();
		}

		private static string IdentityOf(ManagementBaseObject oObject)
		{
			StringBuilder sbIdentity = new StringBuilder(oObject.m_sClassName.ToLowerInvariant());
			foreach (CimProperty oKey in oObject.m_oClass.Keys)
				sbIdentity.Append('|').Append(KeyText(oKey, oObject.GetPropertyValue(oKey.Name)));
			return sbIdentity.ToString();
		}

		private string IdentityOf(ManagementPath oPath)
		{
			CimClass oClass = Schema.Find(oPath.ClassName);
			if (oClass.Keys.Count == 0 || oPath.Keys.Count != oClass.Keys.Count)
				throw new ManagementException(ManagementStatus.InvalidObjectPath, oPath.RelativePath);
			StringBuilder sbIdentity = new StringBuilder(oPath.ClassName.ToLowerInvariant());
			foreach (CimProperty oKey in oClass.Keys)
			{
				string sValue;
				if (!oPath.Keys.TryGetValue(oKey.Name, out sValue))
					throw new ManagementException(ManagementStatus.InvalidObjectPath, oPath.RelativePath);
				sbIdentity.Append('|').Append(KeyText(oKey, oKey.Convert(sValue)));
			}
			return sbIdentity.ToString();
		}

		/// <summary>
		/// Class.Key="v",Key2=3: string keys quoted with \" and \\ escaped, integer keys bare,
		/// keys in schema order.
		/// </summary>
		private static string RelativePathOf(ManagementBaseObject oObject)
		{
			StringBuilder sbPath = new StringBuilder(oObject.m_sClassName);
			string sSeparator = ".";
			foreach (CimProperty oKey in oObject.m_oClass.Keys)
			{
				object oValue = oObject.GetPropertyValue(oKey.Name);
				sbPath.Append(sSeparator).Append(oKey.Name).Append('=');
				if (oKey.Type == "uint32" || oKey.Type == "sint32")
					sbPath.Append(Convert.ToInt64(oValue).ToString(CultureInfo.InvariantCulture));
				else
					sbPath.Append('"').Append(Convert.ToString(oValue, CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("\"", "\\\"")).Append('"');
				sSeparator = ",";
			}
			return sbPath.ToString();
		}

		private List<Held> SessionOf(ManagementNamedValueCollection oContext)
		{
			string sHandle = oContext == null ? null : oContext["SessionHandle"] as string;
			List<Held> alHeld;
			return sHandle != null && m_dSessions.TryGetValue(sHandle, out alHeld) ? alHeld : null;
		}

		private static Held FindHeld(List<Held> alHeld, string sNamespace, string sIdentity)
		{
			if (alHeld != null)
				foreach (Held oHeld in alHeld)
					if (oHeld.Namespace == sNamespace && oHeld.Identity == sIdentity)
						return oHeld;
			return null;
		}

		/// <summary>
		/// The entry a session holds for an item, added if it holds none yet.
		/// </summary>
		private static Held Hold(List<Held> alHeld, string sNamespace, ManagementBaseObject oItem)
		{
			string sIdentity = IdentityOf(oItem);
			Held oHeld = FindHeld(alHeld, sNamespace, sIdentity);
			if (oHeld == null)
			{
				oHeld = new Held();
				oHeld.Namespace = sNamespace;
				oHeld.Identity = sIdentity;
				oHeld.SiteCode = (string) oItem.GetPropertyValue("SiteCode");
				alHeld.Add(oHeld);
			}
			return oHeld;
		}

		private ManagementObject CopyOut(ManagementScope oScope, ManagementBaseObject oObject)
		{
			return oObject.CopyTo(new ManagementObject(oScope, oObject.m_oClass, oObject.m_sClassName, oObject.m_oClass.Keys.Count == 0 ? null : RelativePathOf(oObject)));
		}
		#endregion

		#region Get, Put, Delete, Query
		/// <summary>
		/// Under a session, the site control items it holds stand in for the site's own.
		/// </summary>
		public ManagementObject GetObject(ManagementScope oScope, string sPath, ManagementNamedValueCollection oContext)
		{
			lock (s_oLock)
			{
				string sNamespace = oScope.NamespaceKey;
				List<ManagementBaseObject> alStore = Store(sNamespace);
				string sIdentity = IdentityOf(new ManagementPath(sPath));
				Held oHeld = FindHeld(SessionOf(oContext), sNamespace, sIdentity);
				ManagementBaseObject oFound = oHeld != null ? oHeld.Object : alStore.Find(o => IdentityOf(o) == sIdentity);
				if (oFound == null)
					throw new ManagementException(ManagementStatus.NotFound, sPath);
				return CopyOut(oScope, oFound);
			}
		}

		/// <summary>
		/// Creates or replaces the object after the provider fills what it owns. A site control
		/// item put under a session is held for that session until CommitSCF.
		/// </summary>
		public string Put(ManagementScope oScope, ManagementBaseObject oObject, ManagementNamedValueCollection oContext)
		{
			lock (s_oLock)
			{
				string sNamespace = oScope.NamespaceKey;
				List<ManagementBaseObject> alStore = Store(sNamespace);
				ManagementBaseObject oStored = oObject.CopyTo(new ManagementBaseObject(oObject.m_oClass, oObject.m_sClassName));
				Provider.Fill(this, sNamespace, oStored);
				foreach (CimProperty oKey in oStored.m_oClass.Keys)
					if (oStored.GetPropertyValue(oKey.Name) == null)
						throw new ManagementException(ManagementStatus.InvalidParameter, oStored.m_sClassName + "." + oKey.Name + " is not set");
				string sIdentity = IdentityOf(oStored);
				List<Held> alHeld = SessionOf(oContext);
				if (alHeld != null && IsSiteControlItem(oStored.m_sClassName))
					Hold(alHeld, sNamespace, oStored).Object = oStored;
				else
				{
					int iIndex = alStore.FindIndex(o => IdentityOf(o) == sIdentity);
					if (iIndex < 0)
						alStore.Add(oStored);
					else
						alStore[iIndex] = oStored;
				}
				// The returned path holds only the class and keys, with no server or namespace
				// part, unlike the path WMI returns from Put.
				return RelativePathOf(oStored);
			}
		}

		public void Delete(ManagementScope oScope, string sPath, ManagementNamedValueCollection oContext)
		{
			lock (s_oLock)
			{
				ManagementObject oObject = GetObject(oScope, sPath, oContext);
				string sNamespace = oScope.NamespaceKey;
				string sIdentity = IdentityOf(oObject);
				List<Held> alHeld = SessionOf(oContext);
				if (alHeld != null && IsSiteControlItem(oObject.m_sClassName))
					Hold(alHeld, sNamespace, oObject).Object = null;
				else
					Store(sNamespace).RemoveAll(o => IdentityOf(o) == sIdentity || Provider.GoesWith(o, oObject));
			}
		}

		public List<ManagementObject> Query(ManagementScope oScope, string sQuery, ManagementNamedValueCollection oContext)
		{
			lock (s_oLock)
			{
				List<ManagementObject> alResults = new List<ManagementObject>();
				foreach (ManagementBaseObject oRow in Wql.Run(this, oScope.NamespaceKey, sQuery, oContext))
					alResults.Add(CopyOut(oScope, oRow));
				return alResults;
			}
		}

		/// <summary>
		/// The objects of one class as the given context sees them; the members of a collection
		/// are worked out from its rules.
		/// </summary>
		public List<ManagementBaseObject> Rows(string sNamespace, string sClassName, ManagementNamedValueCollection oContext)
		{
			lock (s_oLock)
			{
				List<ManagementBaseObject> alStore = Store(sNamespace);
				CimClass oClass = Schema.Find(sClassName);
				// Members are worked out from the current rules at every read. A site changes a
				// collection's members only when it evaluates the collection.
				if (sClassName.StartsWith(Schema.c_sMemberClassPrefix, StringComparison.OrdinalIgnoreCase))
					return Provider.Members(this, sNamespace, sClassName.Substring(Schema.c_sMemberClassPrefix.Length), 0);
				List<Held> alHeld = SessionOf(oContext);
				List<ManagementBaseObject> alRows = new List<ManagementBaseObject>();
				foreach (ManagementBaseObject oObject in alStore)
				{
					if (!string.Equals(oObject.m_sClassName, oClass.Name, StringComparison.OrdinalIgnoreCase))
						continue;
					Held oHeld = FindHeld(alHeld, sNamespace, IdentityOf(oObject));
					if (oHeld == null)
						alRows.Add(oObject);
					else if (oHeld.Object != null)
						alRows.Add(oHeld.Object);
				}
				if (alHeld != null)
					foreach (Held oHeld in alHeld)
						if (oHeld.Namespace == sNamespace && oHeld.Object != null && !alRows.Contains(oHeld.Object)
							&& string.Equals(oHeld.Object.m_sClassName, oClass.Name, StringComparison.OrdinalIgnoreCase))
							alRows.Add(oHeld.Object);
				return alRows;
			}
		}
		#endregion

		#region Sessions
		public string OpenSession()
		{
			lock (s_oLock)
			{
				string sHandle = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
				m_dSessions[sHandle] = new List<Held>();
				return sHandle;
			}
		}

		/// <summary>
		/// Lenient: an unknown or null handle releases nothing.
		/// </summary>
		public void CloseSession(string sHandle)
		{
			lock (s_oLock)
			{
				if (sHandle != null)
					m_dSessions.Remove(sHandle);
			}
		}

		/// <summary>
		/// Drops (bPublish false) or publishes to the site's store (bPublish true) what the
		/// context's session holds for one site.
		/// </summary>
		public void EndHeld(ManagementNamedValueCollection oContext, string sSiteCode, bool bPublish)
		{
			lock (s_oLock)
			{
				List<Held> alHeld = SessionOf(oContext);
				if (alHeld == null)
					return;
				foreach (Held oHeld in alHeld.FindAll(h => string.Equals(h.SiteCode, sSiteCode, StringComparison.OrdinalIgnoreCase)))
				{
					alHeld.Remove(oHeld);
					if (!bPublish)
						continue;
					List<ManagementBaseObject> alStore = Store(oHeld.Namespace);
					int iIndex = alStore.FindIndex(o => IdentityOf(o) == oHeld.Identity);
					if (oHeld.Object == null)
					{
						if (iIndex >= 0) alStore.RemoveAt(iIndex);
					}
					else if (iIndex < 0)
						alStore.Add(oHeld.Object);
					else
						alStore[iIndex] = oHeld.Object;
				}
			}
		}
		#endregion
	}
}
