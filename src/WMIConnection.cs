/*
 * Wraps one WMI ManagementScope and routes object fetches, class lookups, instance creation,
 * queries and deletions through it. Each constructor calls the matching Connect, which replaces
 * the scope and connects at once, so a failed connection throws from the constructor. The
 * overloads that take a ManagementNamedValueCollection pass that context on to the options of the
 * underlying call.
 */
using System;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	public class WMIConnection
	{
		#region Properties
		private ManagementScope m_oScope = null;
		public ManagementScope Scope
		{
			get{return(m_oScope);}
		}

		private string m_sNameSpace = "";
		public string NameSpace
		{
			get{return(m_sNameSpace);}
		}
		#endregion

		#region Constructors
		public WMIConnection(string sNameSpace, ConnectionOptions oOptions)
		{
			Connect(sNameSpace, oOptions);
		}
		public WMIConnection(string sNameSpace, string sUserName, string sPassWord)
		{
			Connect(sNameSpace, sUserName, sPassWord);
		}
		public WMIConnection(string sNameSpace)
		{
			Connect(sNameSpace);
		}
		#endregion

		#region Connect
		public void Connect(string sNameSpace, ConnectionOptions oOptions)
		{
			m_oScope = new ManagementScope(sNameSpace, oOptions);
			m_oScope.Connect();
			// The namespace is stored only after Connect succeeds. If Connect throws, m_oScope
			// already holds the new, unconnected scope while NameSpace still reports the earlier
			// one.
			m_sNameSpace = sNameSpace;
		}
		public void Connect(string sNameSpace, string sUserName, string sPassWord)
		{
			ConnectionOptions oOptions = new ConnectionOptions();
			// Credentials are only set when the path names another machine; a relative path, or
			// \\THISHOST\root\..., \\.\root\... or \\LOCALHOST\root\... on host THISHOST, connects
			// without a user name or password.
			string sPath = sNameSpace.ToUpper();
			if(sPath.StartsWith(@"\\") && !sPath.StartsWith(@"\\" + System.Environment.MachineName.ToUpper() + @"\")
				&& !sPath.StartsWith(@"\\.\") && !sPath.StartsWith(@"\\LOCALHOST\"))
			{
				oOptions.Username = sUserName;
				oOptions.Password = sPassWord;
			}
			m_oScope = new ManagementScope(sNameSpace, oOptions);
			m_oScope.Connect();
			m_sNameSpace = sNameSpace;
		}
		public void Connect(string sNameSpace)
		{
			m_oScope = new ManagementScope(sNameSpace);
			m_oScope.Connect();
			m_sNameSpace = sNameSpace;
		}
		#endregion

		#region GetObject
		public ManagementObject GetObject(string sPath, ObjectGetOptions oOptions)
		{
			ManagementObject oResults = new ManagementObject(m_oScope, new ManagementPath(sPath), oOptions);
			// Get fetches the object now, so a bad path throws here and not on first property
			// access.
			oResults.Get();
			return(oResults);
		}
		public ManagementObject GetObject(string sPath, ManagementNamedValueCollection oContext)
		{
			return(GetObject(sPath, new ObjectGetOptions(oContext)));
		}
		public ManagementObject GetObject(string sPath)
		{
			return(GetObject(sPath, new ObjectGetOptions()));
		}
		#endregion

		#region GetClass
		public ManagementClass GetClass(string sClassName, ObjectGetOptions oOptions)
		{
			// Unlike GetObject, Get is not called here, so the class is bound lazily and a bad
			// name fails only when the class is first used.
			ManagementClass oResults = new ManagementClass(m_oScope, new ManagementPath(sClassName), oOptions);
			return(oResults);
		}
		public ManagementClass GetClass(string sClassName, ManagementNamedValueCollection oContext)
		{
			return(GetClass(sClassName, new ObjectGetOptions(oContext)));
		}
		public ManagementClass GetClass(string sClassName)
		{
			return(GetClass(sClassName, new ObjectGetOptions()));
		}
		#endregion

		#region CreateInstance
		public ManagementObject CreateInstance(string sClass)
		{
			// Scope is set after construction so the class resolves on this connection. The
			// returned instance exists only in memory until its Put is called.
			ManagementClass oClass = new ManagementClass(sClass);
			oClass.Scope = m_oScope;
			return(oClass.CreateInstance());
		}
		#endregion

		#region DeleteObject
		public void DeleteObject(string sPath, ManagementNamedValueCollection oContext)
		{
			ManagementObject oObj = GetObject(sPath, oContext);
			// The context overload waits without limit for the delete, while the plain overload
			// uses default DeleteOptions.
			DeleteOptions oOptions = new DeleteOptions(oContext, ManagementOptions.InfiniteTimeout);
			oObj.Delete(oOptions);
		}
		public void DeleteObject(string sPath)
		{
			ManagementObject oObj = GetObject(sPath);
			oObj.Delete(new DeleteOptions());
		}

		public void DeleteQueryResults(string sQuery, ManagementNamedValueCollection oContext)
		{
			DeleteOptions oOptions = new DeleteOptions(oContext, ManagementOptions.InfiniteTimeout);
			ManagementObjectCollection oResult = ExecuteQuery(sQuery, oContext);
			// Objects are deleted one at a time. If one delete throws, the loop stops and the
			// objects already deleted stay deleted.
			foreach(ManagementObject mboObject in oResult)
			{
				mboObject.Delete(oOptions);
			}
		}
		public void DeleteQueryResults(string sQuery)
		{
			ManagementObjectCollection oResult = ExecuteQuery(sQuery);
			foreach(ManagementObject mboObject in oResult)
			{
				mboObject.Delete();
			}
		}
		#endregion

		#region ExecuteQuery
		public ManagementObjectCollection ExecuteQuery(string sQuery, EnumerationOptions oEnumOptions)
		{
			ManagementObjectSearcher oSearcher = new ManagementObjectSearcher(m_oScope, new ObjectQuery(sQuery), oEnumOptions);
			return(oSearcher.Get());
		}
		public ManagementObjectCollection ExecuteQuery(string sQuery, ManagementNamedValueCollection oContext)
		{
			// The context is placed in otherwise default EnumerationOptions and passed on to the
			// searcher.
			EnumerationOptions oOptions = new EnumerationOptions();
			oOptions.Context = oContext;
			return(ExecuteQuery(sQuery, oOptions));
		}
		public ManagementObjectCollection ExecuteQuery(string sQuery)
		{
			ManagementObjectSearcher oSearcher = new ManagementObjectSearcher(m_oScope, new ObjectQuery(sQuery));
			return(oSearcher.Get());
		}
		#endregion
	}
}
