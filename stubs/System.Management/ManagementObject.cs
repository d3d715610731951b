// Stand-in for WMI and the site's provider (see README.md): objects, classes and methods, with
// only the members the library calls. Values are converted to the CIM type the schema declares,
// as WMI does, and every object read from the repository is a copy.
using System;
using System.Collections.Generic;

namespace System.Management
{
	#region ManagementBaseObject
	public class ManagementBaseObject
	{
		internal CimClass m_oClass;
		internal string m_sClassName;
		internal Dictionary<string, object> m_dValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		internal ManagementBaseObject(CimClass oClass, string sClassName)
		{
			m_oClass = oClass;
			m_sClassName = sClassName;
		}

		public ManagementPath ClassPath
		{
			get { return new ManagementPath(m_sClassName); }
		}

		public object GetPropertyValue(string sPropertyName)
		{
			CimProperty oProperty = m_oClass.Find(sPropertyName, m_sClassName);
			object oValue;
			return m_dValues.TryGetValue(oProperty.Name, out oValue) ? oValue : null;
		}

		public void SetPropertyValue(string sPropertyName, object oValue)
		{
			CimProperty oProperty = m_oClass.Find(sPropertyName, m_sClassName);
			m_dValues[oProperty.Name] = oProperty.Convert(oValue);
		}

		/// <summary>
		/// A deep copy: arrays and embedded objects are copied too, so nothing the caller holds
		/// is shared with the repository.
		/// </summary>
		internal T CopyTo<T>(T oCopy) where T : ManagementBaseObject
		{
			foreach (KeyValuePair<string, object> oPair in m_dValues)
				oCopy.m_dValues[oPair.Key] = CopyValue(oPair.Value);
			return oCopy;
		}

		private static object CopyValue(object oValue)
		{
			ManagementBaseObject oEmbedded = oValue as ManagementBaseObject;
			if (oEmbedded != null)
				return oEmbedded.CopyTo(new ManagementBaseObject(oEmbedded.m_oClass, oEmbedded.m_sClassName));
			Array aValues = oValue as Array;
			if (aValues == null)
				return oValue;
			Array aCopy = Array.CreateInstance(aValues.GetType().GetElementType(), aValues.Length);
			for (int i = 0; i < aValues.Length; i++)
				aCopy.SetValue(CopyValue(aValues.GetValue(i)), i);
			return aCopy;
		}
	}
	#endregion

	#region ManagementObject
	public class ManagementObject : ManagementBaseObject
	{
		private ManagementScope m_oScope;
		private ManagementPath m_oPath;
		private ObjectGetOptions m_oOptions;

		public ManagementObject(ManagementScope oScope, ManagementPath oPath, ObjectGetOptions oOptions) : base(null, oPath.ClassName)
		{
			m_oScope = oScope;
			m_oPath = oPath;
			m_oOptions = oOptions;
		}

		internal ManagementObject(ManagementScope oScope, CimClass oClass, string sClassName, string sPath) : base(oClass, sClassName)
		{
			m_oScope = oScope;
			m_oPath = sPath == null ? null : new ManagementPath(sPath);
		}

		public ManagementPath Path
		{
			get { return m_oPath; }
		}

		/// <summary>
		/// Fills this object from the repository copy that its path names.
		/// </summary>
		public void Get()
		{
			ManagementObject oStored = Repository.Instance.GetObject(m_oScope, m_oPath.RelativePath, m_oOptions == null ? null : m_oOptions.Context);
			m_oClass = oStored.m_oClass;
			m_sClassName = oStored.m_sClassName;
			m_dValues = oStored.m_dValues;
			m_oPath = oStored.m_oPath;
		}

		public ManagementPath Put(PutOptions oOptions)
		{
			m_oPath = new ManagementPath(Repository.Instance.Put(m_oScope, this, oOptions == null ? null : oOptions.Context));
			return m_oPath;
		}

		public void Delete()
		{
			Delete(new DeleteOptions());
		}

		public void Delete(DeleteOptions oOptions)
		{
			Repository.Instance.Delete(m_oScope, m_oPath.RelativePath, oOptions == null ? null : oOptions.Context);
		}

		public ManagementBaseObject GetMethodParameters(string sMethodName)
		{
			return Provider.InParameters(m_sClassName, sMethodName);
		}

		public ManagementBaseObject InvokeMethod(string sMethodName, ManagementBaseObject oInParameters, InvokeMethodOptions oOptions)
		{
			return Provider.Invoke(m_oScope, m_sClassName, this, sMethodName, oInParameters, oOptions == null ? null : oOptions.Context);
		}
	}
	#endregion

	#region ManagementClass
	public class ManagementClass
	{
		private ManagementScope m_oScope;
		private string m_sClassName;

		public ManagementClass(string sPath)
		{
			m_sClassName = new ManagementPath(sPath).ClassName;
		}

		/// <summary>
		/// The class is not looked up here, so a wrong name shows only when it is used.
		/// </summary>
		public ManagementClass(ManagementScope oScope, ManagementPath oPath, ObjectGetOptions oOptions)
		{
			m_oScope = oScope;
			m_sClassName = oPath.ClassName;
		}

		public ManagementScope Scope
		{
			set { m_oScope = value; }
		}

		/// <summary>
		/// A new, unsaved instance holding the class defaults of the schema.
		/// </summary>
		public ManagementObject CreateInstance()
		{
			return Repository.Instance.Schema.NewInstance(m_oScope, m_sClassName);
		}

		public MethodDataCollection Methods
		{
			get { return new MethodDataCollection(m_sClassName); }
		}

		public ManagementBaseObject InvokeMethod(string sMethodName, ManagementBaseObject oInParameters, InvokeMethodOptions oOptions)
		{
			return Provider.Invoke(m_oScope, m_sClassName, null, sMethodName, oInParameters, oOptions == null ? null : oOptions.Context);
		}
	}

	public class MethodDataCollection
	{
		private string m_sClassName;

		internal MethodDataCollection(string sClassName)
		{
			m_sClassName = sClassName;
		}

		public MethodData this[string sMethodName]
		{
			get { return new MethodData(Provider.InParameters(m_sClassName, sMethodName)); }
		}
	}

	public class MethodData
	{
		private ManagementBaseObject m_oInParameters;

		internal MethodData(ManagementBaseObject oInParameters)
		{
			m_oInParameters = oInParameters;
		}

		public ManagementBaseObject InParameters
		{
			get { return m_oInParameters; }
		}
	}
	#endregion
}
