using System;
using System.Collections;
using System.Collections.Specialized;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// SMSSiteSettings class implements the settings and manager behaviors for class SMS_Site --- it should be called SMS_Site_Manager but 
	/// the name is too long. It works through the SMS Provider connection of the given SMSProvider.
	/// 
	/// Method names when shown as SMS_Site.Method describe the WBEM Compliant Schema.
	/// 
	/// Remarks:
	/// Class SMS_Site "is not intended for public use". It should not be exposed in an SMS
	/// administrative UI.
	/// </summary>
	public class SMSSiteSettings : IDisposable
	{
		//--------------------------------
		// member variables
		//--------------------------------
		private SMSProvider				m_oProvider = null;			// provider currently being used
		private ManagementNamedValueCollection	m_oWMIContext = null;		// optional parameter used for calls to provider
		private bool					m_bAutoCommitEnabled = true;// port of SMSSCD Interface, Manager Std behavior
		private string					m_sSiteServer;
		private string					m_sSiteCode;
		private string					m_sSessionHandle;			// session handle used to prevent simultaneous changes

		private SiteTypes					m_eSiteType;				// derived property for the site
		private string						m_sSQLServer;				// site server SQL server
		private string						m_sSQLDatabase;				// site server SQL database
		private SMSSiteInstancePermissions	m_oSecurity = null;
		private SMSSiteBoundaries			m_oSiteBoundaries = null;
		private SMSRoamingBoundaries		m_oRoamingBoundaries = null;
		private SMSSiteSystems				m_oSiteSystems = null;
		private SMSDistributionPoints		m_oDistributionPoints = null;
		private SMSClientAccessPoints		m_oClientAccessPoints = null;
		private SMSServerLocatorPoints		m_oServerLocatorPoints = null;
		private SMSReportingPoints			m_oReportingPoints = null;
		private SMSManagementPoints			m_oManagementPoints = null;
		private SMSClientAgents				m_oClientAgents = null;
		private SMSClientInstallationMethods m_oClientInstallationMethods = null;
		private SMSComponentConfigurations	m_oComponentConfigurations = null;
		private SMSDiscoveryMethods			m_oDiscoveryMethods = null;
		private SMSIISPorts					m_oIISPorts = null;

		//--------------------------------
		// base class access
		//--------------------------------
		/// <summary>
		/// Property to return the current SMSProvider object.
		/// </summary>
		public SMSProvider	Provider
		{ 
			// This is the provider passed to the constructor; this class reads it but never
			// replaces it.
			get { return m_oProvider; } 
		} // SMSProvider Provider

		/// <summary>
		/// Property to return the current SMSSiteInstancePermissions object for this site.
		/// </summary>
		public SMSSiteInstancePermissions	Security 
		{ 
			get 
			{
				// The security object is created on first access and reused afterwards. Child
				// managers below follow the same lazy pattern.
				if ( m_oSecurity == null )
					m_oSecurity = new SMSSiteInstancePermissions( m_oProvider, m_sSiteCode ); 
				return ( m_oSecurity ); 
			} 
		} // SMSSiteInstancePermissions Security

		/// <summary>
		/// Property to return the current WMIConnection.
		/// </summary>
		public WMIConnection Connection 
		{ 
			get { return m_oProvider.Connection; } 
		} // WMIConnection Connection

		/// <summary>
		/// Property to return the connection context of the current provider.
		/// </summary>
		public ManagementNamedValueCollection Context 
		{ 
			get { return m_oWMIContext; } 
		} // ManagementNamedValueCollection Context

		/// <summary>
		/// Property to return the site server name of the current provider.
		/// </summary>
		public string SiteServer 
		{ 
			get { return m_sSiteServer; } 
		} // string SiteServer

		/// <summary>
		/// Property to return the site code of the current provider.
		/// </summary>
		public string SiteCode 
		{ 
			get { return m_sSiteCode; } 
		} // string SiteCode

		//--------------------------------
		// 'manager' member variables
		//--------------------------------
		/// <summary>
		/// Property to determine if Object AutoCommit Behavior is enabled.
		/// </summary>
		public bool AutoCommitEnabled
		{
			get { return m_bAutoCommitEnabled; }
			set { m_bAutoCommitEnabled = value; }
		} // bool AutoCommitEnabled
	
		//--------------------------------
		// 'manager' child classes
		//--------------------------------
		/// <summary>
		/// Property to return the SMS site boundary class, that encapsulates useful methods and properties.
		/// </summary>
		public SMSSiteBoundaries 		SiteBoundaries 
		{ 
			get 
			{ 
				if ( m_oSiteBoundaries == null )
					m_oSiteBoundaries = new SMSSiteBoundaries( this );
				return ( m_oSiteBoundaries ); 
			} 
		} // SMSSiteBoundaries SiteBoundaries

		/// <summary>
		/// Property to return the SMS site roaming boundary methods and properties encapsulation, if any.
		/// </summary>
		public SMSRoamingBoundaries	RoamingBoundaries 
		{ 
			get 
			{ 
				if ( m_oRoamingBoundaries == null )
					m_oRoamingBoundaries = new SMSRoamingBoundaries( this );
				return ( m_oRoamingBoundaries ); 
			} 
		} // SMSRoamingBoundaries RoamingBoundaries

		/// <summary>
		/// Property to return the SMS site system methods and properties encapsulation.
		/// </summary>
		public SMSSiteSystems SiteSystems
		{ 
			get 
			{ 
				if ( m_oSiteSystems == null )
					m_oSiteSystems = new SMSSiteSystems( this );
				return ( m_oSiteSystems ); 
			} 
		} // SMSSiteSystems SiteSystems

		/// <summary>
		/// Property to return the SMS site system distribution point methods and properties encapsulation.
		/// </summary>
		public SMSDistributionPoints DistributionPoints 
		{
			get 
			{ 
				if ( m_oDistributionPoints == null )
					m_oDistributionPoints = new SMSDistributionPoints( this );
				return ( m_oDistributionPoints ); 
			} 
		} // SMSDistributionPoints DistributionPoints

		/// <summary>
		/// Property to return the SMS site system client access point methods and properties encapsulation.
		/// </summary>
		public SMSClientAccessPoints ClientAccessPoints 
		{
			get 
			{ 
				if ( m_oClientAccessPoints == null )
					m_oClientAccessPoints = new SMSClientAccessPoints( this );
				return ( m_oClientAccessPoints ); 
			} 
		} // SMSClientAccessPoints ClientAccessPoints

		/// <summary>
		/// Property to return the SMS site system server locator point methods and properties encapsulation.
		/// </summary>
		public SMSServerLocatorPoints ServerLocatorPoints 
		{
			get 
			{ 
				if ( m_oServerLocatorPoints == null )
					m_oServerLocatorPoints = new SMSServerLocatorPoints( this );
				return ( m_oServerLocatorPoints ); 
			} 
		} // SMSServerLocatorPoints ServerLocatorPoints

		/// <summary>
		/// Property to return the SMS site system reporting point methods and properties encapsulation.
		/// </summary>
		public SMSReportingPoints ReportingPoints 
		{
			get 
			{ 
				if ( m_oReportingPoints == null )
					m_oReportingPoints = new SMSReportingPoints( this );
				return ( m_oReportingPoints ); 
			} 
		} // SMSReportingPoints ReportingPoints

		/// <summary>
		/// Property to return the SMS site system management point methods and properties encapsulation.
		/// </summary>
		public SMSManagementPoints ManagementPoints 
		{
			get 
			{ 
				if ( m_oManagementPoints == null )
					m_oManagementPoints = new SMSManagementPoints( this );
				return ( m_oManagementPoints ); 
			} 
		} // SMSManagementPoints ManagementPoints

		/// <summary>
		/// Property to return the SMS client agent methods and properties encapsulation.
		/// </summary>
		public SMSClientAgents ClientAgents 
		{
			get 
			{ 
				if ( m_oClientAgents == null )
					m_oClientAgents = new SMSClientAgents( this );
				return ( m_oClientAgents ); 
			} 
		} // SMSClientAgents ClientAgents

		/// <summary>
		/// Property to return the SMS client installations methods & properties encapsulation.
		/// </summary>
		public SMSClientInstallationMethods ClientInstallationMethods 
		{
			get 
			{ 
				if ( m_oClientInstallationMethods == null )
					m_oClientInstallationMethods = new SMSClientInstallationMethods( this );
				return ( m_oClientInstallationMethods ); 
			} 
		} // SMSClientInstallationMethods ClientInstallationMethods

		/// <summary>
		/// Property to return the SMS component confifuration items encapsulation.
		/// </summary>
		public SMSComponentConfigurations ComponentConfigurations 
		{
			get 
			{ 
				if ( m_oComponentConfigurations == null )
					m_oComponentConfigurations = new SMSComponentConfigurations( this );
				return ( m_oComponentConfigurations ); 
			} 
		} // SMSComponentConfigurations ComponentConfigurations

		/// <summary>
		/// Property to return the SMS discovery methods encapsulation.
		/// </summary>
		public SMSDiscoveryMethods DiscoveryMethods 
		{
			get 
			{ 
				if ( m_oDiscoveryMethods == null )
					m_oDiscoveryMethods = new SMSDiscoveryMethods( this );
				return ( m_oDiscoveryMethods ); 
			} 
		} // SMSDiscoveryMethods DiscoveryMethods

		/// <summary>
		/// Property to return the SMS IIS ports encapsulation.
		/// </summary>
		public SMSIISPorts IISPorts 
		{
			get 
			{ 
				if ( m_oIISPorts == null )
					m_oIISPorts = new SMSIISPorts( this );
				return ( m_oIISPorts ); 
			} 
		} // SMSIISPorts IISPorts

		//--------------------------------
		// constructors/destructors
		//--------------------------------
		/// <summary>
		/// Class SMSSiteSettings is the constructor for a system management site settings instance.
		/// 
		/// Inputs:
		///		oProvider		- SMSProvider					- top level provider object for this class
		///		sSiteCode		- System.String					- scope of the provider
		/// </summary>
		internal SMSSiteSettings( SMSProvider oProvider, string sSiteCode )
		{
			// produce a copy of the relevant input parameters
			m_oProvider = oProvider;
			m_sSiteCode = sSiteCode;

			// find out what server the site code is for
			ManagementObject SMS_Site = Connection.GetObject( "SMS_Site.SiteCode=\"" + EscapeWql( sSiteCode ) + "\"" );
			m_sSiteServer = (string) SMS_Site.GetPropertyValue( "ServerName" );
			
			// shallow copy the context and add the session handle
			// because the context is used with objects selected from this site.
			m_oWMIContext = oProvider.Context.Clone();			

			// The session handle is taken before the refresh, and every later call runs under the
			// cloned context that carries it. That is how changes made through this instance are
			// held under the session lock.
			m_sSessionHandle = GetSessionHandle ();
			m_oWMIContext.Add( "SessionHandle", m_sSessionHandle);

			// The site control file is reloaded before the site type and SQL settings are read, so
			// they reflect the latest committed state.
			Refresh ();

			// Fill out the derived properties.
			if ( (uint) this.SMS_Site.GetPropertyValue( "Type" ) == 1 )
				m_eSiteType = SiteTypes.SecondarySite;
			else
				m_eSiteType = SiteTypes.PrimarySite;

			foreach ( ManagementObject SMS_SCI_SysResUse in Connection.ExecuteQuery( "SELECT * FROM SMS_SCI_SysResUse WHERE SiteCode=\"" + EscapeWql( SiteCode ) + "\" AND RoleName=\"SMS SQL Server\"", Context ) )
			{
				m_sSQLServer = (string)SMS_SCI_SysResUse.GetPropertyValue( "NetworkOSPath" );
				// NetworkOSPath starts with a two-character prefix that is dropped here, so
				// "\\SQLBOX" becomes "SQLBOX". A value shorter than two characters would throw.
				m_sSQLServer = m_sSQLServer.Substring(2);
				string[] dbs;
				dbs = GetEmbeddedPropertyList (SMS_SCI_SysResUse, "Databases");
				// This throws when the "Databases" list is missing, because
				// GetEmbeddedPropertyList then returns null, or when the list is empty.
				string dbRecord = dbs[0];

				// The database record is a comma-separated string and the name is its last field,
				// trimmed. For "x, y, SMSDB" this gives "SMSDB". A record with no comma gives the
				// whole record, since LastIndexOf returns -1 and the substring starts at 0.
				m_sSQLDatabase = dbRecord.Substring( dbRecord.LastIndexOf(",") + 1 ).Trim();
				// Only the first matching SQL Server role record is used. If there is none,
				// SQLServer and SQLDatabase stay null.
				break; // pick the first record
			}
		} // SMSSiteSettings constructor

		/// <summary>
		/// Destructor frees memory.
		/// </summary>
		~SMSSiteSettings()
		{
			// Remove session lock used to prevent simultaneous changes
			ReleaseSessionHandle ();
			m_oWMIContext = null;
			m_oProvider = null;
		} // destructor

		/// <summary>
		/// Dispose removes the session lock at once, rather than when the finalizer runs.
		/// </summary>
		public void Dispose()
		{
			ReleaseSessionHandle ();
			GC.SuppressFinalize( this );
		} // Dispose

		/// <summary>
		/// EscapeWql escapes backslashes and double quotes of a value placed inside a quoted WQL string or object path key.
		/// </summary>
		private static string EscapeWql( string sValue )
		{
			if ( sValue == null )
				return sValue;
			// Backslashes are doubled before quotes are escaped. The opposite order would double
			// the backslash added for each quote. For example, a"b\c becomes a\"b\\c.
			return sValue.Replace( "\\", "\\\\" ).Replace( "\"", "\\\"" );
		} // EscapeWql

		//--------------------------------
		// instance literal methods
		//--------------------------------
		/// <summary>
		/// Refresh instructs the provider mechanism to reload the site control file (RefreshSCF).
		/// </summary>
		internal void Refresh( string sSiteCode )
		{
			// refresh the control file, getting latest file
			ManagementClass SMS_SiteControlFile = Connection.GetClass( "SMS_SiteControlFile", Context );
			MethodData		method = SMS_SiteControlFile.Methods["RefreshSCF"];
			ManagementBaseObject  inParams = method.InParameters;
			inParams.SetPropertyValue( "SiteCode", sSiteCode );
			// RefreshSCF runs with no timeout, so a provider that never answers blocks this call
			// indefinitely.
			SMS_SiteControlFile.InvokeMethod( "RefreshSCF", inParams, new InvokeMethodOptions( Context, ManagementOptions.InfiniteTimeout ) );
		} // void Refresh( string sSiteCode )

		/// <summary>
		/// Refresh instructs the provider mechanism to reload the site control file.
		/// </summary>
		public void Refresh()
		{
			Refresh( m_sSiteCode );
		} // void Refresh()

		/// <summary>
		/// Commit invokes CommitSCF on the site control file.
		/// </summary>
		internal void Commit( string sSiteCode )
		{
			// commit & distribute style changes
			ManagementClass SMS_SiteControlFile = Connection.GetClass( "SMS_SiteControlFile", Context );
			MethodData method = SMS_SiteControlFile.Methods["CommitSCF"];
			ManagementBaseObject  inParams = method.InParameters;
			inParams.SetPropertyValue( "SiteCode", sSiteCode );
			// CommitSCF also runs without a timeout. Only changes already Put under this session's
			// context are committed.
			SMS_SiteControlFile.InvokeMethod( "CommitSCF", inParams, new InvokeMethodOptions( Context, ManagementOptions.InfiniteTimeout ) );
		} // CommitSCF

		/// <summary>
		/// Commit invokes CommitSCF on the site control file of this site.
		/// </summary>
		public void Commit()
		{
			Commit( m_sSiteCode );
		} // void Commit()

		/// <summary>
		/// AutoCommit implements the instance COMMIT if autocommit behavior is enabled.
		/// </summary>
		internal void AutoCommit()
		{
			// allow manager behavior interface to determine
			// if auto commit should be triggered
			if ( m_bAutoCommitEnabled == false )
				return;
			Commit();
		} // void AutoCommit()

		//----------------------------------------------------
		// Methods used to write and read embedded properties
		//----------------------------------------------------

		/// <summary>
		/// GetSessionHandle invokes GetSessionHandle in SMS_SiteControlFile class.
		/// </summary>
		private string GetSessionHandle ()
		{
			ManagementClass SMS_SiteControlFile = Connection.GetClass( "SMS_SiteControlFile", Context );
			
			// Session handle calls are capped at one minute, unlike refresh and commit.
			TimeSpan timeoutSpan = new TimeSpan(0,1,0);

			ManagementBaseObject result =
				SMS_SiteControlFile.InvokeMethod
				(
					"GetSessionHandle",
					null,
					new InvokeMethodOptions( Context, timeoutSpan )
				);

			return ( (string) result.GetPropertyValue ( "SessionHandle" ) );
		} // GetSessionHandle()
		
		/// <summary>
		/// ReleaseSessionHandle invokes ReleaseSessionHandle in SMS_SiteControlFile class.
		/// </summary>
		private void ReleaseSessionHandle ()
		{
			ManagementClass SMS_SiteControlFile = Connection.GetClass( "SMS_SiteControlFile", Context );
			MethodData method = SMS_SiteControlFile.Methods["ReleaseSessionHandle"];
			ManagementBaseObject  inParams = method.InParameters;
			inParams.SetPropertyValue( "SessionHandle", m_sSessionHandle );
			TimeSpan timeoutSpan = new TimeSpan(0,1,0);

			ManagementBaseObject result =
				SMS_SiteControlFile.InvokeMethod
				(
				"ReleaseSessionHandle",
				inParams,
				new InvokeMethodOptions( Context, timeoutSpan )
				);

		} // ReleaseSessionHandle()
		

		/// <summary>
		/// SetEmbeddedProperty writes a dint, sString or sString pair property value to 
		/// an embedded property within an object.
		/// 
		/// Inputs:
		///		oSCFItem		- System.ManagementBaseObject	- the object with embedded properties to write
		///		sPropName		- System.String					- name of the property to set
		///		iValue			- System.Int32					- integer value
		///		sValue1			- System.String					- first string value
		///		sValue2			- System.String					- second string value
		/// </summary>
		public void SetEmbeddedProperty( ManagementBaseObject oSCFItem, string sPropName, int iValue, string sValue1, string sValue2 )
		{
			// check to see if old one we should kill first
			object propValue = oSCFItem.GetPropertyValue ("Props");
			
			// A non-array Props value falls through to the append path. There the cast to object[]
			// would throw, because only a null value is handled separately.
			if ( ( propValue != null ) && ( propValue.GetType().IsArray ) )
			{
				object[] propValues = (object[]) propValue;
				foreach ( ManagementBaseObject embeddedProp in propValues )
				{
					// Property names match without regard to case, so the first entry whose name
					// differs only in case is overwritten and no duplicate is added.
					if ( ((string) embeddedProp.GetPropertyValue ("PropertyName")).ToLower() == sPropName.ToLower() )
					{
						// use this same object
						embeddedProp.SetPropertyValue( "Value", iValue );
						embeddedProp.SetPropertyValue( "Value1", sValue1 );
						embeddedProp.SetPropertyValue( "Value2", sValue2 );
						// The array is written back to the item even though only an element inside
						// it changed. The caller must still Put the item for the change to reach
						// the provider.
						oSCFItem.SetPropertyValue( "Props", propValue );
						return;
					}
				}
			}

			// create instance, set props, add it
			ManagementClass PropertyClass = Connection.GetClass( "SMS_EmbeddedProperty", Context );
			// A new embedded entry is created only when no existing entry matches by name,
			// case-insensitively.
			ManagementObject PropertyInstance = PropertyClass.CreateInstance();
			PropertyInstance.SetPropertyValue( "PropertyName", sPropName );
			PropertyInstance.SetPropertyValue( "Value", iValue );
			PropertyInstance.SetPropertyValue( "Value1", sValue1 );
			PropertyInstance.SetPropertyValue( "Value2", sValue2 );
			
			if ( propValue == null )
			{
				oSCFItem.SetPropertyValue( "Props", new object[] { PropertyInstance } );
			}
			else
			{
				object[] propValues = (object[]) propValue;
				// This is the element count plus one, so an array of 3 with lower bound 0 gives 2
				// - 0 + 2 = 5... no, 4 slots. The last slot takes the new instance.
				int bound = propValues.GetUpperBound(0) - propValues.GetLowerBound(0) + 2;
				object[] newProps = new object[ bound ];
				for ( int i = 0; i < bound - 1 ; i++ )
					newProps[i] = propValues[ propValues.GetLowerBound(0) + i ];
				newProps[ bound - 1 ] = PropertyInstance;
				oSCFItem.SetPropertyValue( "Props", (object[]) newProps );
			}

			return;
		} // SetEmbeddedProperty ( ... dint ... )

		/// <summary>
		/// SetEmbeddedPropertyList sets or adds the embedded property list with the values specified.
		/// 
		/// Inputs:
		///		oSCFItem		- System.ManagementBaseObject	- the object with embedded properties to write
		///		sPropListName	- System.String					- name of the prop list property to set
		///		aValues			- System.String[]				- set of string values for this property
		/// </summary>
		public void SetEmbeddedPropertyList( ManagementBaseObject oSCFItem, string sPropListName, string[] aValues )
		{
			// check to see if old one we should kill first
			object propValue = oSCFItem.GetPropertyValue ("PropLists");
			
			if ( ( propValue != null ) && ( propValue.GetType().IsArray ) )
			{
				object[] propValues = (object[]) propValue;
				foreach ( ManagementBaseObject embeddedProp in propValues )
				{
					// List names match case-insensitively, and the whole Values array is replaced
					// rather than merged.
					if ( ((string) embeddedProp.GetPropertyValue ("PropertyListName")).ToLower() == sPropListName.ToLower() )
					{
						// use this same object
						embeddedProp.SetPropertyValue( "Values", aValues );
						oSCFItem.SetPropertyValue( "PropLists", propValue );
						return;
					}
				}
			}

			// create instance, set props, add it
			ManagementClass PropertyClass = Connection.GetClass( "SMS_EmbeddedPropertyList", Context );
			ManagementObject PropertyInstance = PropertyClass.CreateInstance();
			PropertyInstance.SetPropertyValue( "PropertyListName", sPropListName );
			PropertyInstance.SetPropertyValue( "Values", aValues );
			
			if ( propValue == null )
			{
				oSCFItem.SetPropertyValue( "PropLists", new object[] { PropertyInstance } );
			}
			else
			{
				object[] propValues = (object[]) propValue;
				int bound = propValues.GetUpperBound(0) - propValues.GetLowerBound(0) + 2;
				object[] newProps = new object[ bound ];
				for ( int i = 0; i < bound - 1 ; i++ )
					newProps[i] = propValues[ propValues.GetLowerBound(0) + i ];
				newProps[ bound - 1 ] = PropertyInstance;
				oSCFItem.SetPropertyValue( "PropLists", (object[]) newProps );
			}

			return;
		} // SetEmbeddedPropertyList ( ... string[] ... )

		/// <summary>
		/// SetEmbeddedPropertyList sets or adds the embedded property list with the values specified.
		/// 
		/// Inputs:
		///		oSCFItem		- System.ManagementBaseObject	- the object with embedded properties to write
		///		sPropListName	- System.String					- name of the prop list property to set
		///		alValues		- ArrayList						- set of string values for this property
		/// </summary>
		public void SetEmbeddedPropertyList( ManagementBaseObject oSCFItem, string sPropListName, ArrayList alValues )
		{
			// Every element must be a string; any other type throws InvalidCastException during
			// the copy.
			string[] values = new string[alValues.Count];
			for ( int i = 0; i < alValues.Count; i++ )
				values[i] = (string) alValues[i];
			SetEmbeddedPropertyList ( oSCFItem, sPropListName, values );
		} // SetEmbeddedPropertyList ( ... ArrayList ... )
		
		/// <summary>
		/// SetEmbeddedPropertyList sets or adds the embedded property list with the values specified.
		/// 
		/// Inputs:
		///		oSCFItem		- System.ManagementBaseObject	- the object with embedded properties to write
		///		sPropListName	- System.String					- name of the prop list property to set
		///		cValues			- StringCollection				- set of string values for this property
		/// </summary>
		public void SetEmbeddedPropertyList( ManagementBaseObject oSCFItem, string sPropListName, StringCollection cValues )
		{
			string[] values = new string[cValues.Count];
			for ( int i = 0; i < cValues.Count; i++ )
				values[i] = cValues[i] ;
			SetEmbeddedPropertyList ( oSCFItem, sPropListName, values );
		} // SetEmbeddedPropertyList ( ... StringCollection ... )
		
		/// <summary>
		/// SetEmbeddedRegMultiStringList sets or adds the embedded registry multi string list with the values specified.
		/// 
		/// Inputs:
		///		oSCFItem		- System.ManagementBaseObject	- the object with embedded properties to write
		///		sValueName		- System.String					- name of the value to set
		///		aValueStrings	- System.String[]				- set of string values for this property
		/// </summary>
		public void SetEmbeddedRegMultiStringList( ManagementBaseObject oSCFItem, string sValueName, string[] aValueStrings )
		{
			// check to see if old one we should kill first
			object propValue = oSCFItem.GetPropertyValue ("RegMultiStringLists");
			
			if ( ( propValue != null ) && ( propValue.GetType().IsArray ) )
			{
				object[] propValues = (object[]) propValue;
				foreach ( ManagementBaseObject embeddedProp in propValues )
				{
					// Value names match case-insensitively, and the strings replace the existing
					// list as a whole.
					if ( ((string) embeddedProp.GetPropertyValue ("ValueName")).ToLower() == sValueName.ToLower() )
					{
						// use this same object
						embeddedProp.SetPropertyValue( "ValueStrings", aValueStrings );
						oSCFItem.SetPropertyValue( "RegMultiStringLists", propValue );
						return;
					}
				}
			}

			// create instance, set props, add it
			ManagementClass PropertyClass = Connection.GetClass( "SMS_Client_Reg_MultiString_List", Context );
			ManagementObject PropertyInstance = PropertyClass.CreateInstance();
			PropertyInstance.SetPropertyValue( "ValueName", sValueName );
			PropertyInstance.SetPropertyValue( "ValueStrings", aValueStrings );
			
			if ( propValue == null )
			{
				oSCFItem.SetPropertyValue( "RegMultiStringLists", new object[] { PropertyInstance } );
			}
			else
			{
				object[] propValues = (object[]) propValue;
				int bound = propValues.GetUpperBound(0) - propValues.GetLowerBound(0) + 2;
				object[] newProps = new object[ bound ];
				for ( int i = 0; i < bound - 1 ; i++ )
					newProps[i] = propValues[ propValues.GetLowerBound(0) + i ];
				newProps[ bound - 1 ] = PropertyInstance;
				oSCFItem.SetPropertyValue( "RegMultiStringLists", (object[]) newProps );
			}

			return;
		} // SetEmbeddedRegMultiStringList ( ... string[] ... )

		/// <summary>
		/// SetEmbeddedRegMultiStringList sets or adds the embedded registry multi string list with the values specified.
		/// 
		/// Inputs:
		///		oSCFItem		- System.ManagementBaseObject	- the object with embedded properties to write
		///		sValueName		- System.String					- name of the value to set
		///		alValueStrings	- ArrayList						- set of string values for this property
		/// </summary>
		public void SetEmbeddedRegMultiStringList( ManagementBaseObject oSCFItem, string sValueName, ArrayList alValueStrings )
		{
			string[] values = new string[alValueStrings.Count];
			for ( int i = 0; i < alValueStrings.Count; i++ )
				values[i] = (string) alValueStrings[i] ;
			SetEmbeddedRegMultiStringList ( oSCFItem, sValueName, values );
		} // SetEmbeddedRegMultiStringList ( ... ArrayList ... )
		
		/// <summary>
		/// SetEmbeddedRegMultiStringList sets or adds the embedded registry multi string list with the values specified.
		/// 
		/// Inputs:
		///		oSCFItem		- System.ManagementBaseObject	- the object with embedded properties to write
		///		sValueName		- System.String					- name of the value to set
		///		cValueStrings	- StringCollection				- set of string values for this property
		/// </summary>
		public void SetEmbeddedRegMultiStringList( ManagementBaseObject oSCFItem, string sValueName, StringCollection cValueStrings )
		{
			string[] values = new string[cValueStrings.Count];
			for ( int i = 0; i < cValueStrings.Count; i++ )
				values[i] = cValueStrings[i] ;
			SetEmbeddedRegMultiStringList ( oSCFItem, sValueName, values );
		} // SetEmbeddedRegMultiStringList ( ... StringCollection ... )

		/// <summary>
		/// GetEmbeddedProperty returns the embedded property with the given name, or null if not found.
		/// 
		/// Inputs:
		///		oSCFItem		- System.ManagementBaseObject	- the object with embedded properties to read
		///		sPropName		- System.String					- name of the property to return
		/// </summary>
		public ManagementBaseObject GetEmbeddedProperty ( ManagementBaseObject oSCFItem, string sPropName )
		{
			object propValue = oSCFItem.GetPropertyValue ("Props");
			
			// A missing or non-array Props value is reported as "not found" (null) rather than as
			// an error.
			if ( ( propValue == null ) || ( !propValue.GetType().IsArray ) )
			{
				return null;
			}

			object[] propValues = (object[]) propValue;
			foreach ( ManagementBaseObject embeddedProp in propValues )
			{
				if ( ((string) embeddedProp.GetPropertyValue ("PropertyName")).ToLower() == sPropName.ToLower() )
				{
					return embeddedProp;
				}
			}

			return null;
		} // GetEmbeddedProperty

		/// <summary>
		/// GetEmbeddedPropertyList returns the values of the embedded property list with the given name, or null if not found.
		/// 
		/// Inputs:
		///		oSCFItem		- System.ManagementBaseObject	- the object with embedded properties to read
		///		sPropListName	- System.String					- name of the property list to return
		/// </summary>
		public string[] GetEmbeddedPropertyList ( ManagementBaseObject oSCFItem, string sPropListName )
		{
			object propValue = oSCFItem.GetPropertyValue ("PropLists");
			
			if ( ( propValue == null ) || ( !propValue.GetType().IsArray ) )
			{
				return null;
			}

			object[] propValues = (object[]) propValue;
			foreach ( ManagementBaseObject embeddedProp in propValues )
			{
				if ( ((string) embeddedProp.GetPropertyValue ("PropertyListName")).ToLower() == sPropListName.ToLower() )
				{
					// A matching list whose Values is null makes values.Length throw, rather than
					// returning null.
					Array values = (Array) embeddedProp.GetPropertyValue ("Values");
					string[] result = new string[values.Length];
					values.CopyTo ( result, 0 );
					return result;
				}
			}

			return null;
		} // GetEmbeddedPropertyList
		
		/// <summary>
		/// GetEmbeddedRegMultiStringList returns the strings of the embedded registry multi string list with the given name, or null if not found.
		/// 
		/// Inputs:
		///		oSCFItem		- System.ManagementBaseObject	- the object with embedded properties to read
		///		sValueName		- System.String					- name of the value to return
		/// </summary>
		public string[] GetEmbeddedRegMultiStringList ( ManagementBaseObject oSCFItem, string sValueName )
		{
			object propValue = oSCFItem.GetPropertyValue ("RegMultiStringLists");
			
			if ( ( propValue == null ) || ( !propValue.GetType().IsArray ) )
			{
				return null;
			}

			object[] propValues = (object[]) propValue;
			foreach ( ManagementBaseObject embeddedProp in propValues )
			{
				if ( ((string) embeddedProp.GetPropertyValue ("ValueName")).ToLower() == sValueName.ToLower() )
				{
					Array values = (Array) embeddedProp.GetPropertyValue ("ValueStrings");
					string[] result = new string[values.Length];
					values.CopyTo ( result, 0 );
					return result;
				}
			}

			return null;
		} // GetEmbeddedRegMultiStringList

		//-----------------------------------------------------
		// key instances available from the SMSSiteSettings class
		//-----------------------------------------------------
		/// <summary>
		/// Object SMS_Site
		/// </summary>
		public ManagementObject SMS_Site 
		{ 
			// Each access fetches a fresh object from the provider. Setters must Put the same
			// instance they modified, not read this property again.
			get 
			{ 
				return Connection.GetObject( "SMS_Site.SiteCode=\"" + EscapeWql( m_sSiteCode ) + "\"", Context );
			} 
		} // ManagementObject SMS_Site

		/// <summary>
		/// Object SMS_SiteControlFile
		/// </summary>
		public ManagementObject SMS_SiteControlFile 
		{ 
			get 
			{ 
				return Connection.GetObject( "SMS_SiteControlFile.SiteCode=\"" + EscapeWql( m_sSiteCode ) + "\"", Context );
			} 
		} // ManagementObject SMS_SiteControlFile

		/// <summary>
		/// Object SMS_SCI_SiteDefinition
		/// </summary>
		public ManagementObject SMS_SCI_SiteDefinition 
		{ 
			get 
			{ 
				return Connection.GetObject( "SMS_SCI_SiteDefinition.FileType=2,ItemName=\"Site Definition\",ItemType=\"Site Definition\",SiteCode=\"" + EscapeWql( m_sSiteCode ) + "\"", Context );
			} 
		} // ManagementObject SMS_SCI_SiteDefinition

		/// <summary>
		/// Object SMS_SCI_SiteAssignment
		/// </summary>
		public ManagementObject SMS_SCI_SiteAssignment 
		{ 
			get 
			{ 
				return Connection.GetObject( "SMS_SCI_SiteAssignment.FileType=2,ItemName=\"Site Assignment\",ItemType=\"Site Assignment\",SiteCode=\"" + EscapeWql( m_sSiteCode ) + "\"", Context );
			} 
		} // ManagementObject SMS_SCI_SiteAssignment

		/// <summary>
		/// Object SMS_SCI_RoamingBoundary
		/// </summary>
		public ManagementObject SMS_SCI_RoamingBoundary 
		{ 
			get 
			{ 
				return Connection.GetObject( "SMS_SCI_RoamingBoundary.FileType=2,ItemName=\"Roaming Boundary\",ItemType=\"Roaming Boundary\",SiteCode=\"" + EscapeWql( m_sSiteCode ) + "\"", Context );
			} 
		} // ManagementObject SMS_SCI_RoamingBoundary

		/// <summary>
		/// Object SMS_SCI_ClientComp
		/// </summary>
		public ManagementObject SMS_SCI_ClientComp( string sClientComponentName )
		{ 
			return Connection.GetObject( "SMS_SCI_ClientComp.FileType=2,ItemName=\"" + EscapeWql( sClientComponentName ) + "\",ItemType=\"Client Component\",SiteCode=\"" + EscapeWql( m_sSiteCode ) + "\"", Context );
		} // ManagementObject SMS_SCI_ClientComp

		/// <summary>
		/// Object SMS_SCI_Component
		/// </summary>
		public ManagementObject SMS_SCI_Component( string sComponentName ) 
		{ 
			// With no server given, the component is looked up on this site's own server.
			return SMS_SCI_Component( sComponentName, m_sSiteServer );
		} // ManagementObject SMS_SCI_Component

		/// <summary>
		/// Object SMS_SCI_Component
		/// </summary>
		public ManagementObject SMS_SCI_Component( string sComponentName, string sServer ) 
		{ 
			// The component key is the component name and server joined by "|". For example,
			// "SMS_POLICY_PROVIDER|SERVER1". Both parts are escaped separately.
			return Connection.GetObject( "SMS_SCI_Component.FileType=2,ItemName=\"" + EscapeWql( sComponentName ) + "|" + EscapeWql( sServer ) + "\",ItemType=\"Component\",SiteCode=\"" + EscapeWql( m_sSiteCode ) + "\"", Context );
		} // ManagementObject SMS_SCI_Component

		/// <summary>
		/// Object SMS_SCI_Configuration
		/// </summary>
		public ManagementObject SMS_SCI_Configuration( string sConfigName )
		{ 
			return Connection.GetObject( "SMS_SCI_Configuration.FileType=2,ItemName=\"" + EscapeWql( sConfigName ) + "\",ItemType=\"Configuration\",SiteCode=\"" + EscapeWql( m_sSiteCode ) + "\"", Context );
		} // ManagementObject SMS_SCI_Configuration

		/// <summary>
		/// Object SMS_SCI_ClientConfig
		/// </summary>
		public ManagementObject SMS_SCI_ClientConfig( string sClientConfigName )
		{
			return Connection.GetObject( "SMS_SCI_ClientConfig.FileType=2,ItemName=\"" + EscapeWql( sClientConfigName ) + "\",ItemType=\"Client Configuration\",SiteCode=\"" + EscapeWql( m_sSiteCode ) + "\"", Context );
		} // ManagementObject SMS_SCI_ClientConfig

		//--------------------------------
		// instance site properties
		//--------------------------------

		/// <summary>
		/// property to access type of site server, primary or secondary, Read Only
		/// </summary>
		public SiteTypes SiteType 
		{ 
			get { return m_eSiteType; }
		} // SiteTypes SiteType

		/// <summary>
		/// property to access buildnumber of site server
		/// </summary>
		public int BuildNumber 
		{ 
			get { return Convert.ToInt32 ( SMS_Site.GetPropertyValue ("BuildNumber") ); }
		} // int BuildNumber

		/// <summary>
		/// property to access siteserver install path
		/// </summary>
		public string SiteInstallPath 
		{ 
			get { return (string) SMS_Site.GetPropertyValue ("InstallDir"); }
		} // string SiteInstallPath

		/// <summary>
		/// property to access siteserver version
		/// </summary>
		public string Version 
		{ 
			get { return (string) SMS_Site.GetPropertyValue ("Version"); }
		} // string Version

		/// <summary>
		/// property to access addresspublickey value held in SMS_SCI_SiteDefinition object
		/// </summary>
		public string AddressPublicKey 
		{ 
			get { return (string) SMS_SCI_SiteDefinition.GetPropertyValue ("AddressPublicKey"); }
		} // string AddressPublicKey

		/// <summary>
		/// property to access status value held in SMS_Site object, Read Only
		/// </summary>
		public SiteStatusValues Status 
		{ 
			get { return ( (SiteStatusValues) (uint) SMS_Site.GetPropertyValue ("Status")) ; }
		} // SiteStatusValues Status

		/// <summary>
		/// property to access site server SQL server held in SMSSiteSettings object
		/// </summary>
		public string SQLServer 
		{ 
			get { return m_sSQLServer; }
		} // string SQLServer

		/// <summary>
		/// property to access site server SQL database held in SMSSiteSettings object
		/// </summary>
		public string SQLDatabase 
		{ 
			get { return m_sSQLDatabase; }
		} // string SQLDatabase

		/// <summary>
		/// property to access security mode of site server
		/// </summary>
		public SecurityModes SecurityMode
		{ 
			get 
			{
				// check for existing prop first... return advanced mode if not found
				ManagementBaseObject Prop = GetEmbeddedProperty( SMS_SCI_SiteDefinition, "Security Mode" );
				// A missing "Security Mode" entry, or any value other than STANDARD, is reported
				// as Advanced.
				if ( Prop == null ) 
					return SecurityModes.Advanced; 

				string value = (string) Prop.GetPropertyValue ("Value1");
				if ( value.ToUpper() == "STANDARD" )
					return SecurityModes.Standard;
				return SecurityModes.Advanced; // failsafe, on strange or unknown values
			}
			set 
			{ 
				// Only a change to Advanced is accepted. Asking for Standard throws before
				// anything is written.
				if ( value == SecurityModes.Standard )
					throw new ArgumentException ("Changing Site Server security mode to Standard is NOT SUPPORTED!");

				ManagementObject smsSiteDefinition = SMS_SCI_SiteDefinition;
				SetEmbeddedProperty( smsSiteDefinition, "Security Mode", 0, "Advanced", "" );
				smsSiteDefinition.Put( new PutOptions( Context ) );
				AutoCommit ();
			}
		} // SecurityMode

		/// <summary>
		/// property indicating parent site code of site server
		/// 
		/// empty string is top level site or X-enterprise site
		/// </summary>
		public string ParentSiteCode 
		{ 
			get 
			{
				string value = (string) SMS_SCI_SiteDefinition.GetPropertyValue ("ParentSiteCode");
				return value;
			}
			set 
			{
				string str = value;
				// A null value is stored as the empty string, which the summary above treats as a
				// top-level site.
				if ( str == null ) 
					str = "";
				ManagementObject smsSiteDefinition = SMS_SCI_SiteDefinition;
				smsSiteDefinition.SetPropertyValue( "ParentSiteCode", str );
				smsSiteDefinition.Put( new PutOptions( Context ) );
				AutoCommit ();
			}
		} // ParentSiteCode

		/// <summary>
		/// property to tell SiteName of site
		/// </summary>
		public string SiteName
		{ 
			get { return (string) SMS_Site.GetPropertyValue ("SiteName"); }
			set {
				string str = value;
				ManagementObject obj = SMS_Site;
				// SiteName is written to SMS_Site and is not auto-committed, unlike the settings
				// stored in the site control file.
				obj.SetPropertyValue( "SiteName", str );
				obj.Put( new PutOptions( Context ) ); // set it
			}
		} // string SiteName

		/// <summary>
		/// property to access comment of site server
		/// </summary>
		public string Comment 
		{ 
			get 
			{ 
				ManagementBaseObject comment = GetEmbeddedProperty( SMS_SCI_SiteDefinition, "Comments" );
				// A missing "Comments" entry reads as the empty string rather than null.
				if ( comment == null )
					return "";
				return (string) comment.GetPropertyValue ("Value1"); 
			}
			set 
			{
				string comment = value;
				ManagementObject smsSiteDefinition = SMS_SCI_SiteDefinition;
				SetEmbeddedProperty( smsSiteDefinition, "Comments", 0, comment, "" );
				smsSiteDefinition.Put( new PutOptions( Context ) );
				AutoCommit ();
			}
		} // string Comment

		/// <summary>
		/// property to access AD is updated with client addresses
		/// </summary>
		public bool PublishIdentityToAD 
		{
			get 
			{ 
				ManagementBaseObject UpdateAD = GetEmbeddedProperty( SMS_SCI_SiteDefinition, "Update Active Directory" );
				if ( UpdateAD == null )
					return false;
				// The stored flag must be a uint. Only 1 reads as true, and a missing entry reads
				// as false.
				return (uint) UpdateAD.GetPropertyValue ("Value") == 1 ? true : false; 
			}
			set
			{
				int updateAD = value ? 1 : 0;
				ManagementObject smsSiteDefinition = SMS_SCI_SiteDefinition;
				SetEmbeddedProperty( smsSiteDefinition, "Update Active Directory", updateAD, "", "" );
				smsSiteDefinition.Put( new PutOptions( Context ) );
				AutoCommit ();
			}	
		} // bool PublishIdentityToAD

		/// <summary>
		/// property to access alow 2.0 child sites
		/// </summary>
		public bool DoNotAcceptUnsignedDataFromOldChildSites 
		{
			get 
			{ 
				ManagementBaseObject AllowOldChild = GetEmbeddedProperty( SMS_SCI_SiteDefinition, "Allow 2.0 child sites" );
				if ( AllowOldChild == null )
					return false;
				// The stored flag is inverted: 0 means true here. A missing entry still reads as
				// false, not as the inverse of a default.
				return (uint) AllowOldChild.GetPropertyValue ("Value") == 0 ? true : false; 
			}
			set 
			{
				// The value is written inverted to match the getter, so true stores 0.
				int allowOldChild = value ? 0 : 1;
				ManagementObject smsSiteDefinition = SMS_SCI_SiteDefinition;
				SetEmbeddedProperty( smsSiteDefinition, "Allow 2.0 child sites", allowOldChild, "", "" );
				smsSiteDefinition.Put( new PutOptions( Context ) );
				AutoCommit ();
			}	
		} // bool DoNotAcceptUnsignedDataFromOldChildSites

		/// <summary>
		/// property to access alow unknown child sites
		/// </summary>
		public bool RequireSecureKeyExchange 
		{
			get 
			{ 
				ManagementBaseObject AllowUnknown = GetEmbeddedProperty( SMS_SCI_SiteDefinition, "Allow unknown child sites" );
				if ( AllowUnknown == null )
					return false;
				// As above, 0 reads as true, and a missing entry reads as false.
				return (uint) AllowUnknown.GetPropertyValue ("Value") == 0 ? true : false; 
			}
			set 
			{
				int allowUnknown = value ? 0 : 1;
				ManagementObject smsSiteDefinition = SMS_SCI_SiteDefinition;
				SetEmbeddedProperty( smsSiteDefinition, "Allow unknown child sites", allowUnknown, "", "" );
				smsSiteDefinition.Put( new PutOptions( Context ) );
				AutoCommit ();
			}	
		} // bool RequireSecureKeyExchange
		
		/// <summary>
		/// property indicating whether inventory data is signed or not
		/// </summary>
		public bool SignInventoryData 
		{ 
			get 
			{
				// Signing and encryption live on the policy provider component of this site's own
				// server, not on the site definition.
				ManagementObject obj = SMS_SCI_Component( "SMS_POLICY_PROVIDER" );
				ManagementBaseObject Prop = GetEmbeddedProperty( obj, "Use Signing" );
				if ( Prop == null ) 
					return false; 
				return (uint) Prop.GetPropertyValue ("Value") == 1 ? true : false; 
			}
			set 
			{
				int useSigning = value ? 1 : 0;
				ManagementObject obj = SMS_SCI_Component( "SMS_POLICY_PROVIDER" );
				SetEmbeddedProperty( obj, "Use Signing", useSigning, "", "" );
				obj.Put( new PutOptions( Context ) );
				AutoCommit ();
			}
		} // bool SignInventoryData

		/// <summary>
		/// property indicating whether inventory data is encrypted or not
		/// </summary>
		public bool EncryptInventoryData 
		{ 
			get 
			{ 
				ManagementObject obj = SMS_SCI_Component( "SMS_POLICY_PROVIDER" );
				ManagementBaseObject Prop = GetEmbeddedProperty( obj, "Use Encryption" );
				if ( Prop == null ) 
					return false; 
				return (uint) Prop.GetPropertyValue ("Value") == 1 ? true : false; 
			}
			set 
			{
				int useEncryption = value ? 1 : 0;
				ManagementObject obj = SMS_SCI_Component( "SMS_POLICY_PROVIDER" );
				SetEmbeddedProperty( obj, "Use Encryption", useEncryption, "", "" );
				obj.Put( new PutOptions( Context ) );
				AutoCommit ();
			}
		} // bool EncryptInventoryData

		/// <summary>
		/// property returning settings for all child sites, Read Only
		/// </summary>
		public SMSSiteSettings[] ChildSites 
		{ 
			get 
			{
				// remember the list of child sites
				ArrayList tempChildren = new ArrayList();
				
				string query = "SELECT SiteCode FROM SMS_Site WHERE ReportingSiteCode=\"" + EscapeWql( SiteCode ) + "\"";
				// This query omits Context, so it runs without this instance's session handle.
				foreach ( ManagementObject sms_site in Connection.ExecuteQuery( query ) )
					tempChildren.Add( (string) sms_site.GetPropertyValue ("SiteCode") );

				// don't use ArrayList because we can return this result, so convert to a types array
				SMSSiteSettings[] result = new SMSSiteSettings[tempChildren.Count];
				int i = 0;
				foreach ( string childSiteCode in tempChildren )
				{
					// Each child gets its own SMSSiteSettings, so constructing the array takes a
					// session handle and refreshes the control file once per child.
					result[i] = new SMSSiteSettings( m_oProvider, childSiteCode );
					i++;
				}

				return result;
			}
		} // SMSSiteSettings[] ChildSites 

		/// <summary>
		/// property returning settings for all other sites, Read Only
		/// </summary>
		public SMSSiteSettings[] DescendingSites 
		{ 
			get 
			{
				// remember the list of child sites
				ArrayList tempChildren = new ArrayList();
				
				// Despite the name, this returns every site except this one, not only those below
				// it in the hierarchy.
				string query = "SELECT SiteCode FROM SMS_Site WHERE SiteCode != \"" + EscapeWql( SiteCode ) + "\"";
				foreach ( ManagementObject sms_site in Connection.ExecuteQuery( query ) )
					tempChildren.Add( (string) sms_site.GetPropertyValue ("SiteCode") );

				// don't use ArrayList because we can return this result, so convert to a types array
				SMSSiteSettings[] result = new SMSSiteSettings[tempChildren.Count];
				int i = 0;
				foreach ( string childSiteCode in tempChildren )
				{
					result[i] = new SMSSiteSettings( m_oProvider, childSiteCode );
					i++;
				}

				return result;
			}
		} // SMSSiteSettings[] DescendingSites 

		/// <summary>
		/// property returning settings for all child primary sites, Read Only
		/// </summary>
		public SMSSiteSettings[] ChildPrimarySites 
		{ 
			get 
			{
				// remember the list of child sites
				ArrayList tempChildren = new ArrayList();
				
				// Type=2 selects primary children and Type=1 secondary ones, matching the
				// constructor's test that treats 1 as secondary.
				string query = "SELECT SiteCode FROM SMS_Site WHERE ReportingSiteCode=\"" + EscapeWql( SiteCode ) + "\" AND Type=2";
				foreach ( ManagementObject sms_site in Connection.ExecuteQuery( query ) )
					tempChildren.Add( (string) sms_site.GetPropertyValue ("SiteCode") );

				// don't use ArrayList because we can return this result, so convert to a types array
				SMSSiteSettings[] result = new SMSSiteSettings[tempChildren.Count];
				int i = 0;
				foreach ( string childSiteCode in tempChildren )
				{
					result[i] = new SMSSiteSettings( m_oProvider, childSiteCode );
					i++;
				}

				return result;
				 
			}
		} // SMSSiteSettings[] ChildPrimarySites 

		/// <summary>
		/// property returning settings for all child secondary sites, Read Only
		/// </summary>
		public SMSSiteSettings[] ChildSecondarySites 
		{ 
			get 
			{
				// remember the list of child sites
				ArrayList tempChildren = new ArrayList();
				
				string query = "SELECT SiteCode FROM SMS_Site WHERE ReportingSiteCode=\"" + EscapeWql( SiteCode ) + "\" AND Type=1";
				foreach ( ManagementObject sms_site in Connection.ExecuteQuery( query ) )
					tempChildren.Add( (string) sms_site.GetPropertyValue ("SiteCode") );

				// don't use ArrayList because we can return this result, so convert to a types array
				SMSSiteSettings[] result = new SMSSiteSettings[tempChildren.Count];
				int i = 0;
				foreach ( string childSiteCode in tempChildren )
				{
					result[i] = new SMSSiteSettings( m_oProvider, childSiteCode );
					i++;
				}

				return result;
				
			}
		} // SMSSiteSettings[] ChildSecondarySites 

	} // class SMSSiteSettings 
} // namespace Microsoft.SystemsManagementServer.Automation
