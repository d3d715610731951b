/*
 * Manages class-wide security rights for seven kinds of secured objects, each as a thin typed
 * layer over SMSSecurityClassPermissions. Each subclass passes its SecurityObjectKeys value to the
 * base constructor, and the inherited m_oProvider and m_eObjectKey then steer every call. Set,
 * Get, Delete and GetAllUsers forward to the base, and Get converts the generic
 * SMSSecurityPermissions result into the matching typed class so callers can reach that kind's
 * extra flags. GetAllPermissions runs its own WQL query on SMS_UserClassPermissions, filtered by
 * the object key, and builds a table that maps each user name to a typed permissions object.
 */
using System;
using System.Management;
using System.Collections;
using System.Collections.Specialized;




namespace Microsoft.SystemsManagementServer.Automation {
	/// <summary>
	/// Class-level rights for advertisements; the key fixed in the constructor selects which
	/// SMS_UserClassPermissions rows every call reads or writes.
	/// </summary>
	public class SMSAdvertisementClassPermissions : SMSSecurityClassPermissions {

		/// <summary>
		/// Internal, so callers outside the assembly get an instance only through members such as
		/// SMSSecurityManager.Advertisements.
		/// </summary>
		internal SMSAdvertisementClassPermissions(SMSProvider oProvider)
			: base(oProvider, SecurityObjectKeys.Advertisements) {
		}

		public void SetUserPermissions(string sUser, SMSAdvertisementPermissions oPermissions){
			base.SetUserPermissions(sUser, oPermissions);
		}
		public SMSAdvertisementPermissions GetUserPermissions(string sUser){
			// The generic result's bit mask is copied into a new SMSAdvertisementPermissions,
			// which adds ManageFolders on bit 17 to the six shared flags.
			return new SMSAdvertisementPermissions(base.GetUserPermissions(sUser));
		}
		public void DeleteUserPermissions(string sUser){
			base.DeleteUserPermissions(sUser);
		}
		public StringCollection GetAllUsers(){
			return base.GetAllUsers();
		}

		public Hashtable GetAllPermissions(){
			// The enum is written as its integer value, and the filter has no user name, so one
			// row comes back for each user who holds rights on this kind.
			string sQuery = "SELECT UserName, ClassPermissions FROM SMS_UserClassPermissions WHERE ObjectKey=" + (int)m_eObjectKey;
			ManagementObjectCollection oInstances = m_oProvider.Connection.ExecuteQuery(sQuery);
			Hashtable oTable = new Hashtable();
			string sUser;
			int iPermissionsBits;
			// Each returned row becomes one table entry.
			foreach(ManagementObject oEntry in oInstances){
				sUser = (string)oEntry.GetPropertyValue("UserName");
				// Convert.ToInt32 accepts the boxed WMI value whatever integral type it arrives
				// as, and a null property becomes 0, which reads as no permissions.
				iPermissionsBits = Convert.ToInt32(oEntry.GetPropertyValue("ClassPermissions"));
				// Hashtable.Add throws ArgumentException if the same UserName appears twice, and
				// that ends the whole call without returning a partial table.
				oTable.Add(sUser, new SMSAdvertisementPermissions(iPermissionsBits));
			}
			// An empty result set yields an empty table, not null.
			return oTable;
		}
		
	}



	/// <summary>
	/// Class-level rights for sites, keyed by SecurityObjectKeys.Sites.
	/// </summary>
	public class SMSSiteClassPermissions : SMSSecurityClassPermissions {

		internal SMSSiteClassPermissions(SMSProvider oProvider)
			: base(oProvider, SecurityObjectKeys.Sites) {
		}

		public void SetUserPermissions(string sUser, SMSSitePermissions oPermissions){
			base.SetUserPermissions(sUser, oPermissions);
		}
		public SMSSitePermissions GetUserPermissions(string sUser){
			// SMSSitePermissions exposes Meter, ManageSQLCommands and ManageStatusFilters on bits
			// 14 to 16 in addition to the shared flags.
			return new SMSSitePermissions(base.GetUserPermissions(sUser));
		}
		public void DeleteUserPermissions(string sUser){
			base.DeleteUserPermissions(sUser);
		}
		public StringCollection GetAllUsers(){
			return base.GetAllUsers();
		}
	
		public Hashtable GetAllPermissions(){
			string sQuery = "SELECT UserName, ClassPermissions FROM SMS_UserClassPermissions WHERE ObjectKey=" + (int)m_eObjectKey;
			ManagementObjectCollection oInstances = m_oProvider.Connection.ExecuteQuery(sQuery);
			Hashtable oTable = new Hashtable();
			string sUser;
			int iPermissionsBits;
			foreach(ManagementObject oEntry in oInstances){
				sUser = (string)oEntry.GetPropertyValue("UserName");
				iPermissionsBits = Convert.ToInt32(oEntry.GetPropertyValue("ClassPermissions"));
				// Entries are typed as SMSSitePermissions, so callers must cast each Hashtable
				// value to that type.
				oTable.Add(sUser, new SMSSitePermissions(iPermissionsBits));
			}
			return oTable;
		}
		
	}
	


	/// <summary>
	/// Class-level rights for queries, keyed by SecurityObjectKeys.Queries.
	/// </summary>
	public class SMSQueryClassPermissions : SMSSecurityClassPermissions {

		internal SMSQueryClassPermissions(SMSProvider oProvider)
			: base(oProvider, SecurityObjectKeys.Queries) {
		}

		public void SetUserPermissions(string sUser, SMSQueryPermissions oPermissions){
			base.SetUserPermissions(sUser, oPermissions);
		}
		public SMSQueryPermissions GetUserPermissions(string sUser){
			// SMSQueryPermissions adds ManageFolders on bit 17.
			return new SMSQueryPermissions(base.GetUserPermissions(sUser));
		}
		public void DeleteUserPermissions(string sUser){
			base.DeleteUserPermissions(sUser);
		}
		public StringCollection GetAllUsers(){
			return base.GetAllUsers();
		}
	
		public Hashtable GetAllPermissions(){
			string sQuery = "SELECT UserName, ClassPermissions FROM SMS_UserClassPermissions WHERE ObjectKey=" + (int)m_eObjectKey;
			ManagementObjectCollection oInstances = m_oProvider.Connection.ExecuteQuery(sQuery);
			Hashtable oTable = new Hashtable();
			string sUser;
			int iPermissionsBits;
			foreach(ManagementObject oEntry in oInstances){
				sUser = (string)oEntry.GetPropertyValue("UserName");
				iPermissionsBits = Convert.ToInt32(oEntry.GetPropertyValue("ClassPermissions"));
				// The same query shape as the other kinds; only the object key and the value type
				// differ.
				oTable.Add(sUser, new SMSQueryPermissions(iPermissionsBits));
			}
			return oTable;
		}
	}
	



	/// <summary>
	/// Class-level rights for status messages, keyed by SecurityObjectKeys.StatusMessages.
	/// </summary>
	public class SMSStatusMessageClassPermissions : SMSSecurityClassPermissions {

		internal SMSStatusMessageClassPermissions(SMSProvider oProvider)
			: base(oProvider, SecurityObjectKeys.StatusMessages) {
		}

		public void SetUserPermissions(string sUser, SMSStatusMessagePermissions oPermissions){
			base.SetUserPermissions(sUser, oPermissions);
		}
		public SMSStatusMessagePermissions GetUserPermissions(string sUser){
			// SMSStatusMessagePermissions adds no flags beyond the six shared ones, so this
			// conversion only changes the static type.
			return new SMSStatusMessagePermissions(base.GetUserPermissions(sUser));
		}
		public void DeleteUserPermissions(string sUser){
			base.DeleteUserPermissions(sUser);
		}
		public StringCollection GetAllUsers(){
			return base.GetAllUsers();
		}
	
		public Hashtable GetAllPermissions(){
			string sQuery = "SELECT UserName, ClassPermissions FROM SMS_UserClassPermissions WHERE ObjectKey=" + (int)m_eObjectKey;
			ManagementObjectCollection oInstances = m_oProvider.Connection.ExecuteQuery(sQuery);
			Hashtable oTable = new Hashtable();
			string sUser;
			int iPermissionsBits;
			foreach(ManagementObject oEntry in oInstances){
				sUser = (string)oEntry.GetPropertyValue("UserName");
				iPermissionsBits = Convert.ToInt32(oEntry.GetPropertyValue("ClassPermissions"));
				oTable.Add(sUser, new SMSStatusMessagePermissions(iPermissionsBits));
			}
			return oTable;
		}
	}
	



	/// <summary>
	/// Class-level rights for reports, keyed by SecurityObjectKeys.Reports.
	/// </summary>
	public class SMSReportClassPermissions : SMSSecurityClassPermissions {

		internal SMSReportClassPermissions(SMSProvider oProvider)
			: base(oProvider, SecurityObjectKeys.Reports) {
		}

		public void SetUserPermissions(string sUser, SMSReportPermissions oPermissions){
			base.SetUserPermissions(sUser, oPermissions);
		}
		public SMSReportPermissions GetUserPermissions(string sUser){
			// SMSReportPermissions adds ManageFolders on bit 17.
			return new SMSReportPermissions(base.GetUserPermissions(sUser));
		}
		public void DeleteUserPermissions(string sUser){
			base.DeleteUserPermissions(sUser);
		}
		public StringCollection GetAllUsers(){
			return base.GetAllUsers();
		}
	
		public Hashtable GetAllPermissions(){
			string sQuery = "SELECT UserName, ClassPermissions FROM SMS_UserClassPermissions WHERE ObjectKey=" + (int)m_eObjectKey;
			ManagementObjectCollection oInstances = m_oProvider.Connection.ExecuteQuery(sQuery);
			Hashtable oTable = new Hashtable();
			string sUser;
			int iPermissionsBits;
			foreach(ManagementObject oEntry in oInstances){
				sUser = (string)oEntry.GetPropertyValue("UserName");
				iPermissionsBits = Convert.ToInt32(oEntry.GetPropertyValue("ClassPermissions"));
				oTable.Add(sUser, new SMSReportPermissions(iPermissionsBits));
			}
			return oTable;
		}
	}
	



	/// <summary>
	/// Class-level rights for metering rules, keyed by SecurityObjectKeys.MeteringRules.
	/// </summary>
	public class SMSMeteringRuleClassPermissions : SMSSecurityClassPermissions {

		internal SMSMeteringRuleClassPermissions(SMSProvider oProvider)
			: base(oProvider, SecurityObjectKeys.MeteringRules) {
		}

		public void SetUserPermissions(string sUser, SMSMeteringRulePermissions oPermissions){
			base.SetUserPermissions(sUser, oPermissions);
		}
		public SMSMeteringRulePermissions GetUserPermissions(string sUser){
			return new SMSMeteringRulePermissions(base.GetUserPermissions(sUser));
		}
		public void DeleteUserPermissions(string sUser){
			base.DeleteUserPermissions(sUser);
		}
		public StringCollection GetAllUsers(){
			return base.GetAllUsers();
		}
	
		public Hashtable GetAllPermissions(){
			string sQuery = "SELECT UserName, ClassPermissions FROM SMS_UserClassPermissions WHERE ObjectKey=" + (int)m_eObjectKey;
			ManagementObjectCollection oInstances = m_oProvider.Connection.ExecuteQuery(sQuery);
			Hashtable oTable = new Hashtable();
			string sUser;
			int iPermissionsBits;
			foreach(ManagementObject oEntry in oInstances){
				sUser = (string)oEntry.GetPropertyValue("UserName");
				iPermissionsBits = Convert.ToInt32(oEntry.GetPropertyValue("ClassPermissions"));
				// Values are SMSMeteringRulePermissions built straight from the raw bits, with no
				// masking step.
				oTable.Add(sUser, new SMSMeteringRulePermissions(iPermissionsBits));
			}
			return oTable;
		}
	}
	



	

	/// <summary>
	/// Class-level rights for software updates, keyed by SecurityObjectKeys.SoftwareUpdates.
	/// </summary>
	public class SMSSoftwareUpdateClassPermissions : SMSSecurityClassPermissions {

		internal SMSSoftwareUpdateClassPermissions(SMSProvider oProvider)
			: base(oProvider, SecurityObjectKeys.SoftwareUpdates) {
		}

		public void SetUserPermissions(string sUser, SMSSoftwareUpdatePermissions oPermissions){
			base.SetUserPermissions(sUser, oPermissions);
		}
		public SMSSoftwareUpdatePermissions GetUserPermissions(string sUser){
			return new SMSSoftwareUpdatePermissions(base.GetUserPermissions(sUser));
		}
		public void DeleteUserPermissions(string sUser){
			base.DeleteUserPermissions(sUser);
		}
		public StringCollection GetAllUsers(){
			return base.GetAllUsers();
		}
	
		public Hashtable GetAllPermissions(){
			string sQuery = "SELECT UserName, ClassPermissions FROM SMS_UserClassPermissions WHERE ObjectKey=" + (int)m_eObjectKey;
			ManagementObjectCollection oInstances = m_oProvider.Connection.ExecuteQuery(sQuery);
			Hashtable oTable = new Hashtable();
			string sUser;
			int iPermissionsBits;
			foreach(ManagementObject oEntry in oInstances){
				sUser = (string)oEntry.GetPropertyValue("UserName");
				iPermissionsBits = Convert.ToInt32(oEntry.GetPropertyValue("ClassPermissions"));
				// Values are SMSSoftwareUpdatePermissions built from the raw ClassPermissions bits
				// of each row.
				oTable.Add(sUser, new SMSSoftwareUpdatePermissions(iPermissionsBits));
			}
			return oTable;
		}
	}




}
