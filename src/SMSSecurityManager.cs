/*
 * Gathers the class-level permission objects for nine kinds of secured objects behind one entry
 * point, building all of them from one SMSProvider so they share its connection.
 */
using System.Management;




namespace Microsoft.SystemsManagementServer.Automation {
	public class SMSSecurityManager {

		/// <summary>
		/// Each property returns the same object on every call, built in the constructor, with no
		/// lazy creation.
		/// </summary>
		public SMSPackageClassPermissions Packages {get {return m_oPackages;}}
		public SMSCollectionClassPermissions Collections {get {return m_oCollections;}}
		public SMSAdvertisementClassPermissions Advertisements {get {return m_oAdvertisements;}}
		public SMSSiteClassPermissions Sites {get {return m_oSites;}}
		public SMSQueryClassPermissions Queries {get {return m_oQueries;}}
		public SMSStatusMessageClassPermissions StatusMessages {get {return m_oStatusMessages;}}
		public SMSReportClassPermissions Reports {get {return m_oReports;}}
		public SMSMeteringRuleClassPermissions MeteringRules {get {return m_oMeteringRules;}}
		public SMSSoftwareUpdateClassPermissions SoftwareUpdates {get {return m_oSoftwareUpdates;}}

		/// <summary>
		/// The null initializers are always replaced before the constructor returns.
		/// </summary>
		private SMSPackageClassPermissions m_oPackages = null;
		private SMSCollectionClassPermissions m_oCollections = null;
		private SMSAdvertisementClassPermissions m_oAdvertisements = null;
		private SMSSiteClassPermissions m_oSites = null;
		private SMSQueryClassPermissions m_oQueries = null;
		private SMSStatusMessageClassPermissions m_oStatusMessages = null;
		private SMSReportClassPermissions m_oReports = null;
		private SMSMeteringRuleClassPermissions m_oMeteringRules = null;
		private SMSSoftwareUpdateClassPermissions m_oSoftwareUpdates = null;
		
		// Constructor
		internal SMSSecurityManager(SMSProvider oProvider){
			// All nine objects are created eagerly and in this order, so none of the properties
			// returns null once construction succeeds.
			m_oPackages = new SMSPackageClassPermissions(oProvider);
			m_oCollections = new SMSCollectionClassPermissions(oProvider);
			m_oAdvertisements = new SMSAdvertisementClassPermissions(oProvider);
			m_oSites = new SMSSiteClassPermissions(oProvider);
			m_oQueries = new SMSQueryClassPermissions(oProvider);
			m_oStatusMessages = new SMSStatusMessageClassPermissions(oProvider);
			m_oReports = new SMSReportClassPermissions(oProvider);
			m_oMeteringRules = new SMSMeteringRuleClassPermissions(oProvider);
			m_oSoftwareUpdates = new SMSSoftwareUpdateClassPermissions(oProvider);
		}
	}
}
