/*
 * Represents one SMS_PackageAccessByUsers entry that ties a Windows user or group to a package's
 * access rights. One constructor creates the entry on the server from a DOMAIN\name account and a
 * type, converting the account to a NAL path. The other constructor wraps a queried entry and
 * parses its NAL path back into the account and type. The relative path stored by both
 * constructors is what Rights and Delete use later.
 */
using System;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	public class SMSPackageAccessAccount
	{
		// Members

		private String m_sAccount;
		private AccessAccountTypes m_eType;
		private AccessAccountRights m_eRights;
		private String m_sRelPath;

		// Properties

		private SMSProvider m_oProvider = null;
		private SMSPackage m_oPackage = null;

		public SMSProvider Provider { get { return m_oProvider; } }
		public SMSPackage Package { get { return m_oPackage; } }

		public String Account { get { return m_sAccount; } }
		public AccessAccountTypes Type { get { return m_eType; } }
		public AccessAccountRights Rights 
		{ 
			get 
			{
				return m_eRights;
			}
			set
			{
				// Setting Rights writes the Access value to the stored entry at once rather than
				// waiting for a save.
				ManagementObject oMgmtObject = m_oProvider.Connection.GetObject(m_sRelPath, m_oProvider.Context);

				m_eRights = value;
				oMgmtObject.SetPropertyValue("Access", (uint) m_eRights);
				
				oMgmtObject.Put(new PutOptions(m_oProvider.Context));
			}
		}


		// Constructors

		internal SMSPackageAccessAccount(SMSPackage oPackage, String sAccount, AccessAccountTypes eType, AccessAccountRights eRights)
		{
			m_oProvider = oPackage.Provider;
			m_oPackage = oPackage;

			m_sAccount = sAccount;
			m_eType = eType;
			m_eRights = eRights;

			String sUserName = GetNALPathForAccount(sAccount, m_eType);

			ManagementObject oAccount = m_oProvider.Connection.CreateInstance("SMS_PackageAccessByUsers");
			oAccount.SetPropertyValue("PackageID", oPackage.PackageID);
			oAccount.SetPropertyValue("UserName", sUserName);
			oAccount.SetPropertyValue("Access", (uint) m_eRights);

			m_sRelPath = oAccount.Put(new PutOptions(m_oProvider.Context)).RelativePath;
		}

		internal SMSPackageAccessAccount(SMSPackage oPackage, ManagementObject oAccount)
		{
			m_oProvider = oPackage.Provider;
			m_oPackage = oPackage;

			m_sRelPath = oAccount.Path.RelativePath;

			m_eRights = (AccessAccountRights) (int) (uint) oAccount.GetPropertyValue("Access");

			String sUserName = (string) oAccount.GetPropertyValue("UserName");
			m_sAccount = GetAccountFromNALPath(sUserName, out m_eType);
		}
		// Methods

		internal String GetNALPathForAccount(String sAccount, AccessAccountTypes eType)
		{
			// The source looks like this: "NTAUTHORITY\ANONYMOUS LOGON"
			// The target should look like : "[\"Display=NTAUTHORITY\ANONYMOUS LOGON\",\"AccountType=user\"]MSWNET:[\"SMS_SITE=WST\"]NTAUTHORITY\user=ANONYMOUS LOGON\"

			string[] sTokens = sAccount.Split(new char[] { '\\' }, 2);

			// sAccount must contain a backslash, otherwise sTokens[1] throws
			// IndexOutOfRangeException; further backslashes stay in the second part. For example,
			// DOM\Staff as a group at site ABC gives
			// ["Display=DOM\Staff","AccountType=group"]MSWNET:["SMS_SITE=ABC"]DOM\group=Staff\.
			string sNALPath = ""; 
			if (eType == AccessAccountTypes.User)
				sNALPath = "[\"Display=" + sTokens[0] + "\\" + sTokens[1] + "\",\"AccountType=user\"]MSWNET:[\"SMS_SITE=" + m_oProvider.SiteCode + "\"]" + sTokens[0] + "\\user=" + sTokens[1] + "\\";
			else
				sNALPath = "[\"Display=" + sTokens[0] + "\\" + sTokens[1] + "\",\"AccountType=group\"]MSWNET:[\"SMS_SITE=" + m_oProvider.SiteCode + "\"]" + sTokens[0] + "\\group=" + sTokens[1] + "\\";

			return sNALPath;
		}

		internal String GetAccountFromNALPath(String sNALPath, out AccessAccountTypes eType)
		{
			// After the 10-character prefix, the account is the text up to the next quote, so the
			// example path from GetNALPathForAccount yields DOM\Staff.
			sNALPath = sNALPath.Substring(10); // Strip [\"Display=
			string sAccount = sNALPath.Substring(0, sNALPath.IndexOf('\"'));
			// Any path without the group marker, including the GENERIC:GROUP form, is reported as
			// User.
			if (sNALPath.IndexOf("AccountType=group") > 0)
				eType = AccessAccountTypes.Group;
			else
				eType = AccessAccountTypes.User;
			return sAccount;
		}

		public void Delete()
		{
			m_oProvider.Connection.DeleteObject(m_sRelPath, m_oProvider.Context);
		}
	}

	


}
