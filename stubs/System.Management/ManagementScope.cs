// Stand-in for WMI and the site's provider (see README.md): scopes, paths, options, queries
// and errors, with only the members the library calls. Every call goes to the in-process
// Repository, which plays the site server.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace System.Management
{
	#region Errors
	internal enum ManagementStatus
	{
		NotFound = -2147217406,
		InvalidParameter = -2147217400,
		TypeMismatch = -2147217403,
		InvalidNamespace = -2147217394,
		InvalidClass = -2147217392,
		InvalidQuery = -2147217385,
		InvalidMethod = -2147217363,
		InvalidObjectPath = -2147217350
	}

	/// <summary>
	/// The message starts with the status name. Unlike System.Management, whose ManagementException
	/// has an ErrorCode property, this stub keeps the status only in the message text.
	/// </summary>
	public class ManagementException : SystemException
	{
		internal ManagementException(ManagementStatus eErrorCode, string sMessage) : base(eErrorCode + ": " + sMessage)
		{
		}
	}
	#endregion

	#region Connection
	public class ConnectionOptions
	{
		public string Username;
		public string Password;
	}

	public class ManagementScope
	{
		private string m_sPath;

		public ManagementScope(string sPath) : this(sPath, new ConnectionOptions()) {}
		public ManagementScope(string sPath, ConnectionOptions oOptions)
		{
			// No sign-in is checked: the credentials are not used.
			m_sPath = sPath;
		}

		/// <summary>
		/// Any server name reaches the same repository, so only the namespace part of
		/// \\SERVER\root\sms\site_ABC is kept, in lower case.
		/// </summary>
		internal string NamespaceKey
		{
			get
			{
				string sPath = m_sPath.Replace('/', '\\');
				if (sPath.StartsWith("\\\\"))
				{
					int iSlash = sPath.IndexOf('\\', 2);
					sPath = iSlash < 0 ? "" : sPath.Substring(iSlash + 1);
				}
				return sPath.Trim('\\').ToLowerInvariant();
			}
		}

		public void Connect()
		{
			Repository.Instance.CheckNamespace(NamespaceKey);
		}
	}
	#endregion

	#region Paths
	public class ManagementPath
	{
		private string m_sRelativePath;
		private string m_sClassName;
		private Dictionary<string, string> m_dKeys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Reads Class or Class.Key="v",Key2=3. Quoted values take \" and \\ escapes; bare values
		/// are kept as written.
		/// </summary>
		public ManagementPath(string sPath)
		{
			m_sRelativePath = sPath;
			// Unlike System.Management, no server or namespace prefix is split off. All text
			// before the first '.' or '=' becomes the class name, and RelativePath gives back the
			// whole string as passed.
			int iEnd = sPath.IndexOfAny(new char[] { '.', '=' });
			m_sClassName = iEnd < 0 ? sPath : sPath.Substring(0, iEnd);
			if (iEnd < 0 || sPath[iEnd] == '=')
				return;
			int i = iEnd + 1;
			while (i < sPath.Length)
			{
				int iEquals = sPath.IndexOf('=', i);
				if (iEquals < 0)
					throw new ManagementException(ManagementStatus.InvalidObjectPath, sPath);
				string sName = sPath.Substring(i, iEquals - i).Trim();
				StringBuilder sbValue = new StringBuilder();
				i = iEquals + 1;
				if (i < sPath.Length && sPath[i] == '"')
				{
					for (i++; i < sPath.Length && sPath[i] != '"'; i++)
					{
						if (sPath[i] == '\\' && i + 1 < sPath.Length)
							i++;
						sbValue.Append(sPath[i]);
					}
					if (i >= sPath.Length)
						throw new ManagementException(ManagementStatus.InvalidObjectPath, sPath);
					i++;
					m_dKeys[sName] = sbValue.ToString();
				}
				else
				{
					int iComma = sPath.IndexOf(',', i);
					if (iComma < 0) iComma = sPath.Length;
					m_dKeys[sName] = sPath.Substring(i, iComma - i).Trim();
					i = iComma;
				}
				if (i < sPath.Length && sPath[i] != ',')
					throw new ManagementException(ManagementStatus.InvalidObjectPath, sPath);
				i++;
			}
		}

		public string RelativePath { get { return m_sRelativePath; } }
		public string ClassName { get { return m_sClassName; } }
		internal Dictionary<string, string> Keys { get { return m_dKeys; } }
	}
	#endregion

	#region Options
	public class ManagementNamedValueCollection
	{
		private Dictionary<string, object> m_dValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public void Add(string sName, object oValue)
		{
			m_dValues[sName] = oValue;
		}

		public object this[string sName]
		{
			get
			{
				object oValue;
				return m_dValues.TryGetValue(sName, out oValue) ? oValue : null;
			}
		}

		public ManagementNamedValueCollection Clone()
		{
			ManagementNamedValueCollection oCopy = new ManagementNamedValueCollection();
			foreach (KeyValuePair<string, object> oPair in m_dValues)
				oCopy.Add(oPair.Key, oPair.Value);
			return oCopy;
		}
	}

	public abstract class ManagementOptions
	{
		public static readonly TimeSpan InfiniteTimeout = TimeSpan.MaxValue;
		public ManagementNamedValueCollection Context;
	}

	public class ObjectGetOptions : ManagementOptions
	{
		public ObjectGetOptions() {}
		public ObjectGetOptions(ManagementNamedValueCollection oContext) { Context = oContext; }
	}

	public class PutOptions : ManagementOptions
	{
		public PutOptions(ManagementNamedValueCollection oContext) { Context = oContext; }
	}

	public class DeleteOptions : ManagementOptions
	{
		public DeleteOptions() {}
		/// <summary>
		/// The timeout is dropped here and in InvokeMethodOptions. System.Management keeps it in
		/// the Timeout property.
		/// </summary>
		public DeleteOptions(ManagementNamedValueCollection oContext, TimeSpan tsTimeout) { Context = oContext; }
	}

	public class InvokeMethodOptions : ManagementOptions
	{
		public InvokeMethodOptions(ManagementNamedValueCollection oContext, TimeSpan tsTimeout) { Context = oContext; }
	}

	public class EnumerationOptions : ManagementOptions
	{
	}
	#endregion

	#region Queries
	public class ObjectQuery
	{
		private string m_sQueryString;
		public ObjectQuery(string sQuery) { m_sQueryString = sQuery; }
		public string QueryString { get { return m_sQueryString; } }
	}

	public class ManagementObjectSearcher
	{
		private ManagementScope m_oScope;
		private ObjectQuery m_oQuery;
		private EnumerationOptions m_oOptions;

		public ManagementObjectSearcher(ManagementScope oScope, ObjectQuery oQuery) : this(oScope, oQuery, new EnumerationOptions()) {}
		public ManagementObjectSearcher(ManagementScope oScope, ObjectQuery oQuery, EnumerationOptions oOptions)
		{
			m_oScope = oScope;
			m_oQuery = oQuery;
			m_oOptions = oOptions;
		}

		/// <summary>
		/// Runs the query at once; the rows are copies, each bound to this scope by its path.
		/// </summary>
		public ManagementObjectCollection Get()
		{
			return new ManagementObjectCollection(Repository.Instance.Query(m_oScope, m_oQuery.QueryString, m_oOptions == null ? null : m_oOptions.Context));
		}
	}

	public class ManagementObjectCollection : IEnumerable
	{
		private List<ManagementObject> m_alObjects;

		internal ManagementObjectCollection(List<ManagementObject> alObjects)
		{
			m_alObjects = alObjects;
		}

		public int Count { get { return m_alObjects.Count; } }

		public IEnumerator GetEnumerator()
		{
			return m_alObjects.GetEnumerator();
		}
	}
	#endregion
}
