/*
 * Lists and edits the access accounts of one package. Add and Remove write to the server at once,
 * and enumeration runs a fresh query on each call and returns a snapshot. The three generic-group
 * rights read or write the entry whose UserName has the GENERIC:GROUP form.
 */
using System;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{

	public class SMSPackageAccessAccounts : System.Collections.IEnumerable
	{
		private SMSProvider m_oProvider = null;
		private SMSPackage m_oPackage = null;

		internal SMSPackageAccessAccounts(SMSPackage oPackage)
		{
			m_oProvider = oPackage.Provider;
			m_oPackage = oPackage;
		}

		public SMSPackageAccessAccount Add(String sAccount, AccessAccountTypes eType, AccessAccountRights eRights)
		{
			return new SMSPackageAccessAccount(m_oPackage, sAccount, eType, eRights);
		}

		public void Remove(SMSPackageAccessAccount oAccount)
		{
			oAccount.Delete();
		}


		/// <summary>
		/// Each call queries the server again, so entries added or removed afterwards are not seen
		/// by an enumerator that was already obtained.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			System.Collections.ArrayList aAccounts = new System.Collections.ArrayList();

			// Execute WMI query to retrieve the package access accounts

			ManagementObjectCollection oAccounts = m_oProvider.Connection.ExecuteQuery("SELECT * FROM SMS_PackageAccessByUsers WHERE PackageID=\"" + m_oPackage.PackageID + "\"");
			
			foreach (ManagementObject oAccount in oAccounts)
			{
				// Add to the collection

				aAccounts.Add(new SMSPackageAccessAccount(m_oPackage, oAccount));
			}

			return aAccounts.GetEnumerator();
		}
		
		public AccessAccountRights GenericAdministratorsRights
		{
			get
			{
				return GetGenericGroupRights("Administrators");
			}
			set
			{
				SetGenericGroupRights("Administrators", value); 
			}
		}

		public AccessAccountRights GenericUsersRights
		{
			get
			{
				return GetGenericGroupRights("Users");
			}
			set
			{
				SetGenericGroupRights("Users", value); 
			}
		}

		public AccessAccountRights GenericGuestsRights
		{
			get
			{
				return GetGenericGroupRights("Guests");
			}
			set
			{
				SetGenericGroupRights("Guests", value); 
			}
		}

		internal AccessAccountRights GetGenericGroupRights(String sGroupName)
		{
			try
			{
				// The UserName key escapes its quotes for the object path and must match the
				// logical name that SetGenericGroupRights writes.
				string sRelPath = "SMS_PackageAccessByUsers.PackageID=\"" + m_oPackage.PackageID + 
					"\",UserName=\"[\\\"Display=" + sGroupName + "\\\"]GENERIC:GROUP=" + sGroupName + "\"";
				ManagementObject oAccess = m_oProvider.Connection.GetObject(sRelPath, m_oProvider.Context);
				return (AccessAccountRights) (int) (uint) oAccess.GetPropertyValue("Access");
			}
			catch (ManagementException)
			{
				// A missing entry makes GetObject throw ManagementException, and that case is
				// reported as NoAccess.
				return AccessAccountRights.NoAccess;
			}
		}

		internal void SetGenericGroupRights(String sGroupName, AccessAccountRights eRights)
		{
			ManagementObject oAccount = m_oProvider.Connection.CreateInstance("SMS_PackageAccessByUsers");
			string sLogicalName = "[\"Display=" + sGroupName + "\"]GENERIC:GROUP=" + sGroupName;

			oAccount.SetPropertyValue("PackageID", m_oPackage.PackageID);
			oAccount.SetPropertyValue("UserName", sLogicalName);
			oAccount.SetPropertyValue("Access", (uint) eRights);
			// Put uses the default UpdateOrCreate type, so an existing entry for the group has its
			// Access replaced instead of being duplicated.
			oAccount.Put(new PutOptions(m_oProvider.Context));
		}


	}

	
}
