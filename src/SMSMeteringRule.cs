/*
 * Creates, loads, saves and deletes software metering rules stored as SMS_MeteredProductRule
 * instances keyed by RuleID. A rule object is a local copy: Load fills it, callers edit the public
 * fields, and Save writes those fields onto a freshly fetched instance. RuleID, SourceSite,
 * SiteCode and ApplyToChildSites cannot change after loading. Nothing here calls AutoCommit; each
 * Put or delete is sent straight to the provider connection.
 */
using System;
using System.Collections;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	public class SMSMeteringRules : IEnumerable
	{
		private SMSProvider m_oProvider = null;

		internal SMSMeteringRules(SMSProvider oProvider)
		{
			m_oProvider = oProvider;
		}

		public SMSMeteringRule Create(String sProductName, String sRuleSiteCode, bool bApplyToChildSites)
		{
			return new SMSMeteringRule(m_oProvider, sProductName, sRuleSiteCode, bApplyToChildSites);
		}

		/// <summary>
		/// Uses the provider's own site code as the owning site.
		/// </summary>
		public SMSMeteringRule Create(String sProductName, bool bApplyToChildSites)
		{
			return new SMSMeteringRule(m_oProvider, sProductName, m_oProvider.SiteCode, bApplyToChildSites);
		}

		/// <summary>
		/// Uses the provider's site code and sets ApplyToChildSites to true.
		/// </summary>
		public SMSMeteringRule Create(String sProductName)
		{
			return new SMSMeteringRule(m_oProvider, sProductName, m_oProvider.SiteCode, true);
		}

		/// <summary>
		/// Builds the key path directly, so RuleID 12 gives SMS_MeteredProductRule.RuleID=12.
		/// </summary>
		public SMSMeteringRule Get(int iRuleID)
		{
			String sObjPath = "SMS_MeteredProductRule.RuleID=" + iRuleID;
			ManagementObject oRule = m_oProvider.Connection.GetObject(sObjPath, m_oProvider.Context);
			return new SMSMeteringRule(m_oProvider, oRule);
		}

		public void Delete(SMSMeteringRule oRule)
		{
			oRule.Delete();
		}

		public IEnumerator GetEnumerator()
		{
			ArrayList alRules = new ArrayList();
			// The query has no filter and no context argument. A new snapshot list is built on
			// every enumeration.
			ManagementObjectCollection oCol = m_oProvider.Connection.ExecuteQuery("SELECT * FROM SMS_MeteredProductRule");
			foreach (ManagementObject oRule in oCol)
			{
				alRules.Add(new SMSMeteringRule(m_oProvider, oRule));
			}

			return alRules.GetEnumerator();
		}
	}

	public class SMSMeteringRule
	{
		private int m_iRuleID;

		private String m_sSourceSite;

		private String m_sSiteCode;

		private bool m_bApplyToChildSites;

		private SMSProvider m_oProvider = null;

		private String m_sSecurityKey;

		/// <summary>
		/// Built on the first read of Security from the SecurityKey captured by Load, then reused.
		/// </summary>
		private SMSMeteringRuleInstancePermissions m_oSecurity = null;

		public SMSProvider Provider
		{
			get { return m_oProvider; }
		}

		public int RuleID
		{
			get { return m_iRuleID; }
		}

		public String SourceSite
		{
			get { return m_sSourceSite; }
		}

		public String SiteCode
		{
			get { return m_sSiteCode; }
		}

		public bool ApplyToChildSites
		{
			get { return m_bApplyToChildSites; }
		}

		public String Comment;

		public bool Enabled;

		public String FileName;

		public String FileVersion;

		public int LanguageID;

		public DateTime LastUpdateTime;

		public String OriginalFileName;

		public String ProductName;

		public SMSMeteringRuleInstancePermissions Security
		{
			get
			{
				if (m_oSecurity == null)
					m_oSecurity = new SMSMeteringRuleInstancePermissions(m_oProvider, m_sSecurityKey);
				return m_oSecurity;
			}
		}

		/// <summary>
		/// Enabled is forced to true on creation. The new instance is fetched again by the path
		/// that Put returns, so Load sees values that were not set here, such as RuleID and
		/// SecurityKey.
		/// </summary>
		internal SMSMeteringRule(SMSProvider oProvider, String sProductName, String sOwnerSite, bool bApplyToChildSites)
		{
			m_oProvider = oProvider;

			ManagementObject oRule = m_oProvider.Connection.CreateInstance("SMS_MeteredProductRule");
			oRule.SetPropertyValue("ProductName", sProductName);
			oRule.SetPropertyValue("SiteCode", sOwnerSite);
			oRule.SetPropertyValue("ApplyToChildSites", bApplyToChildSites);
			oRule.SetPropertyValue("Enabled", true);
			String sObjPath = oRule.Put(new PutOptions(m_oProvider.Context)).RelativePath;

			oRule = m_oProvider.Connection.GetObject(sObjPath, m_oProvider.Context);
			Load(oRule);
		}

		internal SMSMeteringRule(SMSProvider oProvider, ManagementObject oRule)
		{
			m_oProvider = oProvider;
			Load(oRule);
		}

		/// <summary>
		/// Convert.ToInt32 turns a null RuleID or LanguageID into 0. A null ApplyToChildSites or
		/// Enabled throws when unboxed, and LastUpdateTime must parse as ConvertSMSTimeToDateTime
		/// expects.
		/// </summary>
		private void Load(ManagementObject oRule)
		{
			m_iRuleID = Convert.ToInt32(oRule.GetPropertyValue("RuleID"));
			m_sSourceSite = (String)oRule.GetPropertyValue("SourceSite");
			m_sSiteCode = (String)oRule.GetPropertyValue("SiteCode");
			m_bApplyToChildSites = (bool)oRule.GetPropertyValue("ApplyToChildSites");
			m_sSecurityKey = (String)oRule.GetPropertyValue("SecurityKey");
			Comment = (String)oRule.GetPropertyValue("Comment");
			Enabled = (bool)oRule.GetPropertyValue("Enabled");
			FileName = (String)oRule.GetPropertyValue("FileName");
			FileVersion = (String)oRule.GetPropertyValue("FileVersion");
			LanguageID = Convert.ToInt32(oRule.GetPropertyValue("LanguageID"));
			LastUpdateTime = SDKHelper.ConvertSMSTimeToDateTime((String)oRule.GetPropertyValue("LastUpdateTime"));
			OriginalFileName = (String)oRule.GetPropertyValue("OriginalFileName");
			ProductName = (String)oRule.GetPropertyValue("ProductName");
		}

		/// <summary>
		/// Fetches the rule again by RuleID and writes back only the editable public fields.
		/// LastUpdateTime passes through ConvertDateTimeToSMSTime, so sub-second parts are lost.
		/// </summary>
		public void Save()
		{
			String sObjPath = "SMS_MeteredProductRule.RuleID=" + m_iRuleID;
			ManagementObject oRule = m_oProvider.Connection.GetObject(sObjPath, m_oProvider.Context);
			oRule.SetPropertyValue("Comment", Comment);
			oRule.SetPropertyValue("Enabled", Enabled);
			oRule.SetPropertyValue("FileName", FileName);
			oRule.SetPropertyValue("FileVersion", FileVersion);
			oRule.SetPropertyValue("LanguageID", LanguageID);
			oRule.SetPropertyValue("LastUpdateTime", SDKHelper.ConvertDateTimeToSMSTime(LastUpdateTime));
			oRule.SetPropertyValue("OriginalFileName", OriginalFileName);
			oRule.SetPropertyValue("ProductName", ProductName);
			oRule.Put(new PutOptions(m_oProvider.Context));
		}

		/// <summary>
		/// Deletes by key only; the local fields keep their values afterwards.
		/// </summary>
		public void Delete()
		{
			String sObjPath = "SMS_MeteredProductRule.RuleID=" + m_iRuleID;
			m_oProvider.Connection.DeleteObject(sObjPath, m_oProvider.Context);
		}

	}

	/// <summary>
	/// Carries a message and an optional inner exception; it adds no fields of its own.
	/// </summary>
	public class AlreadyExistsException : Exception
	{
		public AlreadyExistsException(String sMessage, Exception innerException) : base(sMessage, innerException)
		{
		}

		public AlreadyExistsException(String sMessage) : base(sMessage)
		{
		}

		public AlreadyExistsException()
		{
		}
	}
}
