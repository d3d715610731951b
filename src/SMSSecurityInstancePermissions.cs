/*
 * Manages rights on a single secured object. Each instance pairs one kind of object with one
 * instance key, and it reads, writes, deletes and lists the SMS_UserInstancePermissions rows for
 * that pair through the provider connection. The constructor first reads the kind's
 * AvailableInstancePermissions from SMS_SecuredObject, and SetUserPermissions masks the requested
 * bits with it before saving. Object paths and queries embed the instance key and user name
 * through EscapeWqlString. Seven typed subclasses fix the kind and convert results into the
 * matching permissions class.
 */
using System;
using System.Management;
using System.Collections.Specialized;




namespace Microsoft.SystemsManagementServer.Automation {
	/// <summary>
	/// The base class holds the shared logic; its members are internal, and the typed public
	/// wrappers in the subclasses are the intended entry points.
	/// </summary>
	public class SMSSecurityInstancePermissions {
		internal SMSProvider m_oProvider;
		/// <summary>
		/// Written into paths and queries as its integer value.
		/// </summary>
		internal SecurityObjectKeys m_eObjectKey;
		/// <summary>
		/// Identifies the single object whose rights this instance manages; it is quoted and
		/// escaped wherever it is embedded.
		/// </summary>
		internal string m_sInstanceKey;
		/// <summary>
		/// Bit mask of the rights this kind supports on a single object, read once when the object
		/// is constructed.
		/// </summary>
		internal int m_iAvailableInstancePermissions;

		// Constructor
		internal SMSSecurityInstancePermissions(SMSProvider oProvider, SecurityObjectKeys eObjectKey, string sInstanceKey){
			m_oProvider = oProvider;
			m_eObjectKey = eObjectKey;
			m_sInstanceKey = sInstanceKey;
			ManagementObject oSecurable;
			// Building an instance therefore costs one provider lookup before any rights are
			// touched.
			oSecurable = m_oProvider.Connection.GetObject("SMS_SecuredObject.ObjectKey=" + (int)m_eObjectKey);
			m_iAvailableInstancePermissions = Convert.ToInt32(oSecurable.GetPropertyValue("AvailableInstancePermissions"));
		}

		// Methods
		internal void SetUserPermissions(string sUser, SMSSecurityPermissions oPermissions){
			// Unsupported bits are dropped silently. For example, with 7 available and Read plus
			// Administer requested (1 + 256 = 257), 7 & 257 gives 1, so only Read is stored.
			int iBits = m_iAvailableInstancePermissions & oPermissions.m_iPermissions;
			// A new instance is built rather than fetched; writing it with the same InstanceKey,
			// ObjectKey and UserName as an existing row addresses that row.
			ManagementObject oInstance = m_oProvider.Connection.CreateInstance("SMS_UserInstancePermissions");
			oInstance.SetPropertyValue("InstancePermissions", iBits);
			oInstance.SetPropertyValue("ObjectKey", (int) m_eObjectKey);
			oInstance.SetPropertyValue("InstanceKey", m_sInstanceKey);
			oInstance.SetPropertyValue("UserName", sUser);

			// The provider's context is passed on the write, as it is on DeleteObject.
			oInstance.Put(new PutOptions(m_oProvider.Context));
		}
		
		internal SMSSecurityPermissions GetUserPermissions(string sUser){
			try {
				string sInstancePath = "SMS_UserInstancePermissions.InstanceKey=\"" + EscapeWqlString(m_sInstanceKey) + "\",ObjectKey=" + (int)m_eObjectKey + ",UserName=\"" + EscapeWqlString(sUser) + "\"";				
				ManagementObject oInstance = m_oProvider.Connection.GetObject(sInstancePath);
				int iPermissionsBits = Convert.ToInt32(oInstance.GetPropertyValue("InstancePermissions"));
				return new SMSSecurityPermissions(iPermissionsBits);
			} catch(ManagementException){
				return new SMSSecurityPermissions(0);
			}
		}

		internal void DeleteUserPermissions(string sUser){
			string sInstancePath = "SMS_UserInstancePermissions.InstanceKey=\"" + EscapeWqlString(m_sInstanceKey) + "\",ObjectKey=" + (int)m_eObjectKey + ",UserName=\"" + EscapeWqlString(sUser) + "\"";
			// No exception is caught here, so a failed delete reaches the caller.
			m_oProvider.Connection.DeleteObject(sInstancePath, m_oProvider.Context);
		}

		internal StringCollection GetAllUsers(){
			// Both filters are needed because instance keys of different kinds are stored in the
			// same class.
			string sQuery = "SELECT UserName FROM SMS_UserInstancePermissions WHERE InstanceKey=\"" + EscapeWqlString(m_sInstanceKey) + "\" AND ObjectKey=" + (int)m_eObjectKey;
			ManagementObjectCollection oInstances = m_oProvider.Connection.ExecuteQuery(sQuery);
			StringCollection sUserNames = new StringCollection();
			string sUser;
			foreach(ManagementObject oEntry in oInstances){
				sUser = (string)oEntry.GetPropertyValue("UserName");
				sUserNames.Add(sUser);
			}
			// Returns an empty collection when no user has rights on this object.
			return sUserNames;
		}

		internal static string EscapeWqlString(string sValue){
			if(sValue == null)
				return null;
			// Backslashes must be doubled before quotes are escaped; in the reverse order the
			// backslash added for each quote would be doubled too, turning a"b into a\\"b instead
			// of a\"b.
			return sValue.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}
		
	}
	




	/// <summary>
	/// Rights on one package, with SecurityObjectKeys.Packages fixed in the constructor.
	/// </summary>
	public class SMSPackageInstancePermissions : SMSSecurityInstancePermissions {

		internal SMSPackageInstancePermissions(SMSProvider oProvider, string sInstanceKey)
			: base(oProvider, SecurityObjectKeys.Packages, sInstanceKey) {
		}

		public void SetUserPermissions(string sUser, SMSPackagePermissions oPermissions){
			base.SetUserPermissions(sUser, oPermissions);
		}
		public SMSPackagePermissions GetUserPermissions(string sUser){
			// Converts to SMSPackagePermissions, which exposes Distribute on bit 3 and
			// ManageFolders on bit 17.
			return new SMSPackagePermissions(base.GetUserPermissions(sUser));
		}
		public void DeleteUserPermissions(string sUser){
			base.DeleteUserPermissions(sUser);
		}
		public StringCollection GetAllUsers(){
			return base.GetAllUsers();
		}
	
		
	}

	


	/// <summary>
	/// Rights on one advertisement, keyed by SecurityObjectKeys.Advertisements.
	/// </summary>
	public class SMSAdvertisementInstancePermissions : SMSSecurityInstancePermissions {

		internal SMSAdvertisementInstancePermissions(SMSProvider oProvider, string sInstanceKey)
			: base(oProvider, SecurityObjectKeys.Advertisements, sInstanceKey) {
		}

		public void SetUserPermissions(string sUser, SMSAdvertisementPermissions oPermissions){
			base.SetUserPermissions(sUser, oPermissions);
		}
		public SMSAdvertisementPermissions GetUserPermissions(string sUser){
			return new SMSAdvertisementPermissions(base.GetUserPermissions(sUser));
		}
		public void DeleteUserPermissions(string sUser){
			base.DeleteUserPermissions(sUser);
		}
		public StringCollection GetAllUsers(){
			return base.GetAllUsers();
		}
		

	}





	/// <summary>
	/// Rights on one collection, keyed by SecurityObjectKeys.Collections.
	/// </summary>
	public class SMSCollectionInstancePermissions : SMSSecurityInstancePermissions {

		internal SMSCollectionInstancePermissions(SMSProvider oProvider, string sInstanceKey)
			: base(oProvider, SecurityObjectKeys.Collections, sInstanceKey) {
		}

		public void SetUserPermissions(string sUser, SMSCollectionPermissions oPermissions){
			base.SetUserPermissions(sUser, oPermissions);
		}
		public SMSCollectionPermissions GetUserPermissions(string sUser){
			// SMSCollectionPermissions adds six resource-related flags on bits 5, 6, 7, 9, 11 and
			// 12.
			return new SMSCollectionPermissions(base.GetUserPermissions(sUser));
		}
		public void DeleteUserPermissions(string sUser){
			base.DeleteUserPermissions(sUser);
		}
		public StringCollection GetAllUsers(){
			return base.GetAllUsers();
		}
		

	}








	/// <summary>
	/// Rights on one site, keyed by SecurityObjectKeys.Sites.
	/// </summary>
	public class SMSSiteInstancePermissions : SMSSecurityInstancePermissions {

		internal SMSSiteInstancePermissions(SMSProvider oProvider, string sInstanceKey)
			: base(oProvider, SecurityObjectKeys.Sites, sInstanceKey) {
		}

		public void SetUserPermissions(string sUser, SMSSitePermissions oPermissions){
			base.SetUserPermissions(sUser, oPermissions);
		}
		public SMSSitePermissions GetUserPermissions(string sUser){
			return new SMSSitePermissions(base.GetUserPermissions(sUser));
		}
		public void DeleteUserPermissions(string sUser){
			base.DeleteUserPermissions(sUser);
		}
		public StringCollection GetAllUsers(){
			return base.GetAllUsers();
		}
		

	}


	
	/// <summary>
	/// Rights on one query, keyed by SecurityObjectKeys.Queries.
	/// </summary>
	public class SMSQueryInstancePermissions : SMSSecurityInstancePermissions {

		internal SMSQueryInstancePermissions(SMSProvider oProvider, string sInstanceKey)
			: base(oProvider, SecurityObjectKeys.Queries, sInstanceKey) {
		}

		public void SetUserPermissions(string sUser, SMSQueryPermissions oPermissions){
			base.SetUserPermissions(sUser, oPermissions);
		}
		public SMSQueryPermissions GetUserPermissions(string sUser){
			return new SMSQueryPermissions(base.GetUserPermissions(sUser));
		}
		public void DeleteUserPermissions(string sUser){
			base.DeleteUserPermissions(sUser);
		}
		public StringCollection GetAllUsers(){
			return base.GetAllUsers();
		}
	

	}

	



	/// <summary>
	/// Rights on one report, keyed by SecurityObjectKeys.Reports.
	/// </summary>
	public class SMSReportInstancePermissions : SMSSecurityInstancePermissions {

		internal SMSReportInstancePermissions(SMSProvider oProvider, string sInstanceKey)
			: base(oProvider, SecurityObjectKeys.Reports, sInstanceKey) {
		}

		public void SetUserPermissions(string sUser, SMSReportPermissions oPermissions){
			base.SetUserPermissions(sUser, oPermissions);
		}
		public SMSReportPermissions GetUserPermissions(string sUser){
			return new SMSReportPermissions(base.GetUserPermissions(sUser));
		}
		public void DeleteUserPermissions(string sUser){
			base.DeleteUserPermissions(sUser);
		}
		public StringCollection GetAllUsers(){
			return base.GetAllUsers();
		}
	

	}

	







	/// <summary>
	/// Rights on one metering rule, keyed by SecurityObjectKeys.MeteringRules.
	/// </summary>
	public class SMSMeteringRuleInstancePermissions : SMSSecurityInstancePermissions {

		internal SMSMeteringRuleInstancePermissions(SMSProvider oProvider, string sInstanceKey)
			: base(oProvider, SecurityObjectKeys.MeteringRules, sInstanceKey) {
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
	

	}

}
