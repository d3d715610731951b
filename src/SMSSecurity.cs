/*
 * Reads and writes per-user class-level permissions as SMS_UserClassPermissions WMI instances,
 * each addressed by an integer object key and a user name. The base class reads the permission
 * bits its key supports from SMS_SecuredObject once, at construction, and masks every write with
 * them. The package and collection subclasses fix the key and expose the base operations with
 * typed permission objects. Their GetAllPermissions methods query every row for the key into a
 * hashtable keyed by user name.
 */
using System;
using System.Management;
using System.Collections;
using System.Collections.Specialized;

namespace Microsoft.SystemsManagementServer.Automation
{
	// Generic class-level security interface
	public class SMSSecurityClassPermissions
	{
		internal SMSProvider m_oProvider;
		internal SecurityObjectKeys m_eObjectKey;
		/// <summary>
		/// Supported permission bits for this key. They are read only in the constructor, so a
		/// later change on the server is not seen by this instance.
		/// </summary>
		internal int m_iAvailableClassPermissions;

		internal SMSSecurityClassPermissions(SMSProvider oProvider, SecurityObjectKeys eObjectKey) 
		{
			this.m_oProvider = oProvider;
			this.m_eObjectKey = eObjectKey;

			ManagementObject oObject = 
				this.m_oProvider.Connection.GetObject("SMS_SecuredObject.ObjectKey=" + (int)this.m_eObjectKey);
			this.m_iAvailableClassPermissions = Convert.ToInt32(oObject.GetPropertyValue("AvailableClassPermissions"));
		}

		internal void SetUserPermissions(string sUser, SMSSecurityPermissions oPermissions)
		{
			// Bits the class does not support are dropped before writing. For example, available
			// 0b0111 and requested 0b1101 store 0b0101.
			int iClassPermissions = this.m_iAvailableClassPermissions & oPermissions.m_iPermissions;

			ManagementObject oUCPObject = this.m_oProvider.Connection.CreateInstance("SMS_UserClassPermissions");
			oUCPObject.SetPropertyValue("ClassPermissions", iClassPermissions);
			oUCPObject.SetPropertyValue("ObjectKey", (int)this.m_eObjectKey);
			oUCPObject.SetPropertyValue("UserName", sUser);
			// Put with default options updates the instance for this key and user if it exists, or
			// creates it.
			oUCPObject.Put(new PutOptions(this.m_oProvider.Context));
		}

		internal SMSSecurityPermissions GetUserPermissions(string sUser)
		{
			try 
			{
				string sObjectEscape = "SMS_UserClassPermissions.ObjectKey=" + (int)this.m_eObjectKey + ",UserName=\"" + sUser.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
				ManagementObject oUCPObject = this.m_oProvider.Connection.GetObject(sObjectEscape);

				int iClassPermissions = Convert.ToInt32(oUCPObject.GetPropertyValue("ClassPermissions"));
				return new SMSSecurityPermissions(iClassPermissions);
			} 
			catch (ManagementException) 
			{
				// Any ManagementException, including a missing row, reads as no permissions rather
				// than an error. Callers cannot tell "none granted" from a failed lookup.
				return new SMSSecurityPermissions(0);
			}
		}

		internal void DeleteUserPermissions(string sUser)
		{
			// This must build the same escaped path as GetUserPermissions, or the delete addresses
			// a different instance.
			string sObjectEscape = "SMS_UserClassPermissions.ObjectKey=" + (int)this.m_eObjectKey + ",UserName=\"" + sUser.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
			this.m_oProvider.Connection.DeleteObject(sObjectEscape, this.m_oProvider.Context);
		}

		internal StringCollection GetAllUsers()
		{
			string sQuery = "SELECT UserName FROM SMS_UserClassPermissions WHERE ObjectKey=" + (int)this.m_eObjectKey;

			ManagementObjectCollection oUCPCollection = 
				this.m_oProvider.Connection.ExecuteQuery(sQuery);
			StringCollection oUsers = new StringCollection();
			string sUser;
			foreach (ManagementObject oUCPObject in oUCPCollection)
			{
				sUser = (string)oUCPObject.GetPropertyValue("UserName");
				oUsers.Add(sUser);
			}

			return oUsers;
		}
	}
	
	// Package-level security interface
	public class SMSPackageClassPermissions : SMSSecurityClassPermissions
	{
		internal SMSPackageClassPermissions(SMSProvider oProvider) : base (oProvider, SecurityObjectKeys.Packages) {}
		/// <summary>
		/// This hides the internal base method with a typed parameter. The masking against
		/// available permissions still happens in the base.
		/// </summary>
		public void SetUserPermissions(string sUser, SMSPackagePermissions oPermissions)
		{
			base.SetUserPermissions(sUser, oPermissions);
		}

		public SMSPackagePermissions GetUserPermissions(string sUser)
		{
			return new SMSPackagePermissions(base.GetUserPermissions(sUser));
		}

		public void DeleteUserPermissions(string sUser)
		{
			base.DeleteUserPermissions(sUser);
		}

		public StringCollection GetAllUsers()
		{
			return base.GetAllUsers();
		}

		public Hashtable GetAllPermissions()
		{
			string sQuery = "SELECT UserName, ClassPermissions FROM SMS_UserClassPermissions WHERE ObjectKey=" + (int)this.m_eObjectKey;
			ManagementObjectCollection oUCPCollection = 
				this.m_oProvider.Connection.ExecuteQuery(sQuery);
			Hashtable oHash = new Hashtable();
			string sUser;
			int iClassPermissions;
			foreach (ManagementObject oUCPObject in oUCPCollection)
			{
				sUser = (string)oUCPObject.GetPropertyValue("UserName");
				iClassPermissions = Convert.ToInt32(oUCPObject.GetPropertyValue("ClassPermissions"));
				// Hashtable.Add throws on a repeated key, and keys compare case-sensitively.
				// Stored values are the raw bits as read, not masked by the available permissions.
				oHash.Add(sUser, new SMSPackagePermissions(iClassPermissions));
			}

			return oHash;
		}
	}

	// Collection-level security interface
	public class SMSCollectionClassPermissions : SMSSecurityClassPermissions
	{
		internal SMSCollectionClassPermissions(SMSProvider oProvider) : base (oProvider, SecurityObjectKeys.Collections) {}

		public void SetUserPermissions(string sUser, SMSCollectionPermissions oPermissions)
		{
			base.SetUserPermissions(sUser, oPermissions);
		}

		public SMSCollectionPermissions GetUserPermissions(string sUser)
		{
			return new SMSCollectionPermissions(base.GetUserPermissions(sUser));
		}

		public void DeleteUserPermissions(string sUser)
		{
			base.DeleteUserPermissions(sUser);
		}

		public StringCollection GetAllUsers()
		{
			return base.GetAllUsers();
		}

		public Hashtable GetAllPermissions()
		{
			string sQuery = "SELECT UserName, ClassPermissions FROM SMS_UserClassPermissions WHERE ObjectKey=" + (int)this.m_eObjectKey;
			ManagementObjectCollection oUCPCollection = 
				this.m_oProvider.Connection.ExecuteQuery(sQuery);
			Hashtable oHash = new Hashtable();
			string sUser;
			int iClassPermissions;
			foreach (ManagementObject oUCPObject in oUCPCollection)
			{
				sUser = (string)oUCPObject.GetPropertyValue("UserName");
				iClassPermissions = Convert.ToInt32(oUCPObject.GetPropertyValue("ClassPermissions"));
				// The same rules as the package version apply: names are case-sensitive keys, and
				// values are unmasked stored bits.
				oHash.Add(sUser, new SMSCollectionPermissions(iClassPermissions));
			}

			return oHash;
		}
	}

}
