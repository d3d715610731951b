// Stand-in for WMI and the site's provider (see README.md): the class schema, read from
// schema.txt beside this file. Each class lists its keys, its properties with their CIM types,
// class defaults (=value) and what the provider fills on Put (@id, @seq, @site, @now).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace System.Management
{
	#region CimProperty
	internal sealed class CimProperty
	{
		public string Name;
		public string Type;
		public bool IsArray;
		public bool IsKey;
		public string Default;
		public string Fill;

		/// <summary>
		/// Converts a value to the declared CIM type, as WMI does on Put: an int written to a
		/// uint32 reads back as UInt32, and an object[] of instances reads back as
		/// ManagementBaseObject[]. Null stays null.
		/// </summary>
		public object Convert(object oValue)
		{
			if (oValue == null)
				return null;
			try
			{
				if (!IsArray)
					return ConvertScalar(oValue);
				Array aValues = oValue as Array;
				if (aValues == null)
					throw new InvalidCastException();
				Array aResult = Array.CreateInstance(ElementType, aValues.Length);
				for (int i = 0; i < aValues.Length; i++)
					aResult.SetValue(ConvertScalar(aValues.GetValue(i)), i);
				return aResult;
			}
			catch (SystemException oError) when (!(oError is ManagementException))
			{
				throw new ManagementException(ManagementStatus.TypeMismatch, Name + " (" + Type + "): " + oError.Message);
			}
		}

		private Type ElementType
		{
			get
			{
				switch (Type)
				{
					case "boolean": return typeof(bool);
					case "uint32": return typeof(uint);
					case "sint32": return typeof(int);
					case "object": return typeof(ManagementBaseObject);
					default: return typeof(string);
				}
			}
		}

		private object ConvertScalar(object oValue)
		{
			if (oValue == null)
				return null;
			switch (Type)
			{
				case "boolean":
					return System.Convert.ToBoolean(oValue, CultureInfo.InvariantCulture);
				case "uint32":
					return unchecked((uint) ToInt64(oValue));
				case "sint32":
					return unchecked((int) ToInt64(oValue));
				case "object":
					if (!(oValue is ManagementBaseObject))
						throw new InvalidCastException("not an embedded object");
					return oValue;
				default:
					return System.Convert.ToString(oValue, CultureInfo.InvariantCulture);
			}
		}

		private static long ToInt64(object oValue)
		{
			if (oValue is string)
				return long.Parse((string) oValue, CultureInfo.InvariantCulture);
			if (oValue is uint || oValue is ulong)
				return unchecked((long) System.Convert.ToUInt64(oValue));
			return System.Convert.ToInt64(oValue, CultureInfo.InvariantCulture);
		}
	}
	#endregion

	#region CimClass
	internal sealed class CimClass
	{
		public string Name;
		public List<CimProperty> Properties = new List<CimProperty>();
		public List<CimProperty> Keys = new List<CimProperty>();
		private Dictionary<string, CimProperty> m_dProperties = new Dictionary<string, CimProperty>(StringComparer.OrdinalIgnoreCase);

		public void Add(CimProperty oProperty)
		{
			Properties.Add(oProperty);
			m_dProperties[oProperty.Name] = oProperty;
			if (oProperty.IsKey)
				Keys.Add(oProperty);
		}

		public bool Has(string sName)
		{
			return m_dProperties.ContainsKey(sName);
		}

		/// <summary>
		/// A property the class does not declare is an error, as in WMI.
		/// </summary>
		public CimProperty Find(string sName, string sClassName)
		{
			CimProperty oProperty;
			if (!m_dProperties.TryGetValue(sName, out oProperty))
				throw new ManagementException(ManagementStatus.NotFound, sClassName + "." + sName);
			return oProperty;
		}
	}
	#endregion

	#region Schema
	internal sealed class Schema
	{
		/// <summary>
		/// The members of every collection share this shape; their class is named per collection.
		/// </summary>
		public const string c_sMemberClassPrefix = "SMS_CM_RES_COLL_";

		private Dictionary<string, CimClass> m_dClasses = new Dictionary<string, CimClass>(StringComparer.OrdinalIgnoreCase);

		public Schema(TextReader oReader)
		{
			CimClass oClass = null;
			string sLine;
			while ((sLine = oReader.ReadLine()) != null)
			{
				string sText = sLine.Trim();
				if (sText.Length == 0 || sText.StartsWith("#"))
					continue;
				if (!char.IsWhiteSpace(sLine[0]))
				{
					oClass = new CimClass();
					oClass.Name = sText;
					m_dClasses[sText] = oClass;
					continue;
				}
				string[] aParts = sText.Split(new char[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
				CimProperty oProperty = new CimProperty();
				oProperty.IsKey = aParts[0].StartsWith("*");
				oProperty.Name = aParts[0].TrimStart('*');
				oProperty.IsArray = aParts[1].EndsWith("[]");
				oProperty.Type = aParts[1].Replace("[]", "");
				if (aParts.Length > 2 && aParts[2].StartsWith("="))
					oProperty.Default = aParts[2].Substring(1);
				else if (aParts.Length > 2)
					oProperty.Fill = aParts[2];
				oClass.Add(oProperty);
			}
		}

		public CimClass Find(string sClassName)
		{
			CimClass oClass;
			if (m_dClasses.TryGetValue(sClassName, out oClass))
				return oClass;
			if (sClassName.StartsWith(c_sMemberClassPrefix, StringComparison.OrdinalIgnoreCase))
				return m_dClasses[c_sMemberClassPrefix.TrimEnd('_')];
			throw new ManagementException(ManagementStatus.InvalidClass, sClassName);
		}

		public ManagementObject NewInstance(ManagementScope oScope, string sClassName)
		{
			CimClass oClass = Find(sClassName);
			ManagementObject oObject = new ManagementObject(oScope, oClass, oClass.Name, null);
			foreach (CimProperty oProperty in oClass.Properties)
				if (oProperty.Default != null)
					oObject.m_dValues[oProperty.Name] = oProperty.Convert(oProperty.Default);
			return oObject;
		}
	}
	#endregion
}
