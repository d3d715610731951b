using System;
using System.Collections;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// A collection of SMSSoftwareConversionRule objects
	/// </summary>
	public class SMSSoftwareConversionRules : IEnumerable
	{
		private SMSProvider m_oProvider = null;

		internal SMSSoftwareConversionRules(SMSProvider oProvider)
		{
			m_oProvider = oProvider;
		}

		/// <summary>
		/// Creates a new software conversion rule
		/// </summary>
		/// <param name="eRuleType">The RuleType(Manufacturer or Product)</param>
		/// <param name="sDisplayName">Display name of the rule</param>
		/// <param name="sInventoriedName">Inventoried software name of the rule</param>
		/// <returns></returns>
		public SMSSoftwareConversionRule Create(ConversionRuleTypes eRuleType, string sDisplayName, string sInventoriedName)
		{
			return new SMSSoftwareConversionRule(m_oProvider, eRuleType, sDisplayName, sInventoriedName);
		}
		
		/// <summary>
		/// Gets a conversion rule
		/// </summary>
		/// <param name="eRuleType">The RuleType(Manufacturer or Product)</param>
		/// <param name="sDisplayName">Display name of the rule</param>
		/// <param name="sInventoriedName">Inventoried software name of the rule</param>
		/// <returns></returns>
		public SMSSoftwareConversionRule Get(ConversionRuleTypes eRuleType, string sDisplayName, string sInventoriedName)
		{
			string sQuery;
			ManagementObjectCollection moRules;
			// Get and the rule constructor build the same filter, so a change to the ConvertType
			// values or quoting must be made in both places.
			string sConvertType = eRuleType == ConversionRuleTypes.Manufacturer ? "Manufacturer" : "Product";
			// Both names pass through the WMI string escaper so that a quote in a name cannot end
			// the literal. The rule type never does, because it is always one of two fixed words.
			sQuery = "SELECT * FROM SMS_SoftwareConversionRules WHERE ConvertType=\""+sConvertType+"\" AND NewName=\"" + SDKHelper.EscapeWMIString(sDisplayName) + "\"  AND OriginalName=\"" + SDKHelper.EscapeWMIString(sInventoriedName) + "\"";
			moRules = m_oProvider.Connection.ExecuteQuery(sQuery);
			// Only the first match is used, and null is returned when nothing matches. A duplicate
			// rule with the same three values is never seen here.
			foreach(ManagementObject moRule in moRules)
				return new SMSSoftwareConversionRule(m_oProvider, moRule); 
			return null;
		}

		/// <summary>
		/// Deletes a Software Conversion Rule
		/// </summary>
		/// <param name="oRule">The rule to delete</param>
		public void Delete(SMSSoftwareConversionRule oRule)
		{
			// The rule deletes itself by its id. This collection keeps no list of its own to
			// update.
			oRule.Delete();
		}

		/// <summary>
		/// Gets an enumerator object
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			// The rules are copied into a list on each call, so every enumeration queries the
			// provider again and sees a snapshot.
			ArrayList alRules = new ArrayList();
			ManagementObjectCollection moRules =
				m_oProvider.Connection.ExecuteQuery("SELECT * FROM SMS_SoftwareConversionRules");
			foreach(ManagementObject moRule in moRules)
			{
				alRules.Add(new SMSSoftwareConversionRule(m_oProvider, moRule));
			}

			return alRules.GetEnumerator();
		}

	}

	/// <summary>
	/// This class models a Software Conversion Rule
	/// necessary to provide mappings from inventoried vendor and product codes to a "friendly name" for use when classifying inventory software.
	/// Reference: System Management Server 2003 Software Development Kit - Administration Concepts - Admin.chm::/introduce/SMS03MgmtIntro3.htm
	/// </summary>
	public class SMSSoftwareConversionRule
	{
		/// <summary>
		/// The Rule Type (Manufacturer, Product)
		/// </summary>
		public ConversionRuleTypes ConversionType;

		/// <summary>
		/// The display name
		/// </summary>
		public string DisplayName;

		/// <summary>
		/// The inventoried software name
		/// </summary>
		public string InventoriedName;

		private SMSProvider m_oProvider = null;
		private uint m_uiRuleID = 0;

		/// <summary>
		/// A rule that already has the same type, display name and inventoried name is loaded
		/// instead of being created, so calling Create twice never adds a duplicate.
		/// </summary>
		internal SMSSoftwareConversionRule(SMSProvider oProvider, ConversionRuleTypes eRuleType, string sDisplayName, string sInventoriedName)
		{
			m_oProvider = oProvider;

			string sQuery, sWMIRelPath;
			ManagementObjectCollection moRules;
			ManagementObject moRule;
			string sConvertType = eRuleType == ConversionRuleTypes.Manufacturer ? "Manufacturer" : "Product";
			sQuery = "SELECT * FROM SMS_SoftwareConversionRules WHERE ConvertType=\""+sConvertType+"\" AND NewName=\"" + SDKHelper.EscapeWMIString(sDisplayName) + "\"  AND OriginalName=\"" + SDKHelper.EscapeWMIString(sInventoriedName) + "\"";
			moRules = m_oProvider.Connection.ExecuteQuery(sQuery);
			// The first match is loaded and the constructor returns at once, skipping the creation
			// below.
			foreach(ManagementObject moExistingRule in moRules)
			{
				Load(moExistingRule);
				return;
			}

			moRule = m_oProvider.Connection.CreateInstance("SMS_SoftwareConversionRules");
			sConvertType = eRuleType == ConversionRuleTypes.Manufacturer ? "Manufacturer" : "Product";
			moRule.SetPropertyValue("ConvertType",sConvertType);
			moRule.SetPropertyValue("NewName",sDisplayName);
			moRule.SetPropertyValue("OriginalName",sInventoriedName);
			// The object is read back through the path returned by Put, because the provider
			// assigns RuleId on creation and the local instance does not carry it.
			sWMIRelPath = moRule.Put(new PutOptions(m_oProvider.Context)).RelativePath;
			moRule = m_oProvider.Connection.GetObject(sWMIRelPath,m_oProvider.Context);
			Load(moRule);
		}

		internal SMSSoftwareConversionRule(SMSProvider oProvider, ManagementObject oRule)
		{
			m_oProvider = oProvider;
			Load(oRule);
		}
			
		private void Load(ManagementObject oRule)
		{
			string sConversionType;
			// RuleId is the key that Save and Delete use to find the rule again. It stays zero
			// only if Load has never run.
			m_uiRuleID = (uint)oRule.GetPropertyValue("RuleId");
			DisplayName = (string)oRule.GetPropertyValue("NewName");
			InventoriedName = (string)oRule.GetPropertyValue("OriginalName");
			sConversionType = (string)oRule.GetPropertyValue("ConvertType");

			// Any ConvertType other than "manufacturer", in any letter case, is read as Product. A
			// null value throws here.
			switch (sConversionType.ToLower())
			{
				case "manufacturer":
					ConversionType = ConversionRuleTypes.Manufacturer;
					break;
				default:
					ConversionType = ConversionRuleTypes.Product;
					break;
			}
		}

		/// <summary>
		/// Save changes made to this rule
		/// </summary>
		public void Save()
		{
			ManagementObject moRule;
			// The rule is fetched fresh by its id, and all three fields are overwritten from this
			// object. Changes made elsewhere since loading are lost.
			moRule = m_oProvider.Connection.GetObject("SMS_SoftwareConversionRules.RuleId=" + m_uiRuleID,m_oProvider.Context);
			string sConversionType = ConversionType == ConversionRuleTypes.Manufacturer ? "Manufacturer" : "Product";
			moRule.SetPropertyValue("ConvertType",sConversionType);
			moRule.SetPropertyValue("NewName",DisplayName);
			moRule.SetPropertyValue("OriginalName",InventoriedName);
			moRule.Put(new PutOptions(m_oProvider.Context));
		}

		/// <summary>
		/// Deletes a rule. Note: Make sure your objects references are updated after updating or deleting a rule.
		/// </summary>
		public void Delete()
		{
			// After this the object still holds its old id. Saving it again would address a rule
			// that no longer exists.
			string sWMIRelPath = "SMS_SoftwareConversionRules.RuleId=" + m_uiRuleID;
			m_oProvider.Connection.DeleteObject(sWMIRelPath, m_oProvider.Context);
		}
	}

}
