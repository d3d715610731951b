/*
 * Wraps a rights bit mask in typed objects whose bool properties each read or set one bit of
 * m_iPermissions. The base class defines the six shared rights on bits 0, 1, 2, 8, 10 and 13. Each
 * subclass adds the bits specific to one kind of secured object and extends ToString with their
 * names. Internal constructors copy either an int or another object's mask, which is how query
 * results become typed objects. The public bool constructor sets or clears every flag the type
 * knows.
 */
using System;
using System.Management;




namespace Microsoft.SystemsManagementServer.Automation {
	public class SMSSecurityPermissions {
		/// <summary>
		/// The raw mask, which the instance permission code reads directly when masking and which
		/// the typed copy constructors copy.
		/// </summary>
		internal int m_iPermissions = 0;

		/// <summary>
		/// As values, Read is 1, Modify 2, Delete 4, Administer 256, Create 1024 and Delegate 8192.
		/// </summary>
		public bool Read {get {return GetBit(0);} set{SetBit(0,value);}}
		public bool Modify {get {return GetBit(1);} set{SetBit(1,value);}}
		public bool Delete {get {return GetBit(2);} set{SetBit(2,value);}}
		public bool Administer {get {return GetBit(8);} set{SetBit(8,value);}}
		public bool Create {get {return GetBit(10);} set{SetBit(10,value);}}
		public bool Delegate {get {return GetBit(13);} set{SetBit(13,value);}}
		
		// Constructor
		internal SMSSecurityPermissions(){
			m_iPermissions = 0;
		}

		internal SMSSecurityPermissions(int iPermissions){
			m_iPermissions = iPermissions;
		}

		/// <summary>
		/// The test is &gt; 0 rather than != 0. This holds for every bit used in these classes (0
		/// to 17), because each mask is positive.
		/// </summary>
		internal bool GetBit(int iBitNumber){
			int iMask = 1 << iBitNumber;
			return ((m_iPermissions & iMask) > 0) ;
		}
		
		/// <summary>
		/// Only the named bit changes; for example, with a mask of 5, SetBit(0, false) gives 4 and
		/// SetBit(1, true) gives 7.
		/// </summary>
		internal void SetBit(int iBitNumber, bool bSet){
			int iMask = 1 << iBitNumber;
			if(bSet)
				m_iPermissions |= iMask;
			else
				m_iPermissions &= ~iMask;
		}

		// Methods
		public override string ToString(){
			// Zero is the only mask that yields this text.
			if(m_iPermissions == 0)
				return "(No Permissions)";
			else {
				// Names follow a fixed order (Read, Modify, Delete, Administer, Create, Delegate),
				// whatever order the flags were set in.
				string s = "";
				if(Read)
					s = AddPermission(s, "Read");
				if(Modify)
					s = AddPermission(s, "Modify");
				if(Delete)
					s = AddPermission(s, "Delete");
				if(Administer)
					s = AddPermission(s, "Administer");
				if(Create)
					s = AddPermission(s, "Create");
				if(Delegate)
					s = AddPermission(s, "Delegate");
				return s;
			}			
		}

		/// <summary>
		/// Adds a ", " separator only after the first name, so a single flag gives just its name.
		/// </summary>
		internal string AddPermission(string sOriginal, string sPermissionName){
			if(sOriginal == "")
				return sPermissionName;
			else
				return sOriginal + ", " + sPermissionName;
		}


	}

	




	/// <summary>
	/// Package rights, with Distribute on bit 3 (8) and ManageFolders on bit 17 (131072).
	/// </summary>
	public class SMSPackagePermissions : SMSSecurityPermissions {

		public bool Distribute {get {return GetBit(3);} set{SetBit(3,value);}}
		public bool ManageFolders {get {return GetBit(17);} set{SetBit(17,value);}}

		// Constructors
		internal SMSPackagePermissions(SMSSecurityPermissions oPerms) : base(oPerms.m_iPermissions) {		
		}

		/// <summary>
		/// Used by the class-level query code to wrap each row's raw bits.
		/// </summary>
		internal SMSPackagePermissions(int iPermissions) : base(iPermissions) {		
		}

		public SMSPackagePermissions() : base() {
		}

		/// <summary>
		/// The implicit base constructor starts the mask at 0. Passing true sets bits 0, 1, 2, 3,
		/// 8, 10, 13 and 17, a mask of 140559, while false leaves it at 0.
		/// </summary>
		public SMSPackagePermissions(bool bSetAllPermissions){
			this.Administer = bSetAllPermissions;
			this.Create = bSetAllPermissions;
			this.Delegate = bSetAllPermissions;
			this.Delete = bSetAllPermissions;
			this.Distribute = bSetAllPermissions;
			this.ManageFolders = bSetAllPermissions;
			this.Modify = bSetAllPermissions;
			this.Read = bSetAllPermissions;
		}
		
		public override string ToString(){
			// If only Distribute is set (mask 8), none of the six shared flags match, so the base
			// builds no text and the result is "Distribute".
			string sPermissions = base.ToString();
			if(Distribute)
				sPermissions = AddPermission(sPermissions, "Distribute");
			if(ManageFolders)
				sPermissions = AddPermission(sPermissions, "Manage Folders");
			return sPermissions;
		}
	}

	
	
	
	/// <summary>
	/// Advertisement rights, with ManageFolders on bit 17.
	/// </summary>
	public class SMSAdvertisementPermissions : SMSSecurityPermissions {

		public bool ManageFolders {get {return GetBit(17);} set{SetBit(17,value);}}
	
		// Constructors
		internal SMSAdvertisementPermissions(SMSSecurityPermissions oPerms) : base(oPerms.m_iPermissions) {		
		}

		internal SMSAdvertisementPermissions(int iPermissions) : base(iPermissions) {		
		}

		public SMSAdvertisementPermissions() : base() {
		}

		/// <summary>
		/// Passing true gives a mask of 140551: the shared 9479 plus 131072.
		/// </summary>
		public SMSAdvertisementPermissions(bool bSetAllPermissions){
			this.Administer = bSetAllPermissions;
			this.Create = bSetAllPermissions;
			this.Delegate = bSetAllPermissions;
			this.Delete = bSetAllPermissions;
			this.ManageFolders = bSetAllPermissions;
			this.Modify = bSetAllPermissions;
			this.Read = bSetAllPermissions;
		}
		
		public override string ToString(){
			string sPermissions = base.ToString();
			if(ManageFolders)
				sPermissions = AddPermission(sPermissions, "Manage Folders");
			return sPermissions;
		}
	}

	
	
	
	

	/// <summary>
	/// Collection rights. These six extra flags fill bits 5, 6, 7, 9, 11 and 12.
	/// </summary>
	public class SMSCollectionPermissions : SMSSecurityPermissions {

		public bool Advertise {get {return GetBit(6);} set{SetBit(6,value);}}
		public bool DeleteResources {get {return GetBit(9);} set{SetBit(9,value);}}
		public bool ModifyResources {get {return GetBit(7);} set{SetBit(7,value);}}
		public bool ReadResources {get {return GetBit(12);} set{SetBit(12,value);}}
		public bool ViewCollectedFiles {get {return GetBit(11);} set{SetBit(11,value);}}
		public bool RemoteControl {get {return GetBit(5);} set{SetBit(5,value);}}

		// Constructors
		internal SMSCollectionPermissions(SMSSecurityPermissions oPerms) : base(oPerms.m_iPermissions) {		
		}

		internal SMSCollectionPermissions(int iPermissions) : base(iPermissions) {		
		}

		public SMSCollectionPermissions() : base() {
		}

		/// <summary>
		/// Passing true sets bits 0 to 13 except 3 and 4, a mask of 16359.
		/// </summary>
		public SMSCollectionPermissions(bool bSetAllPermissions){
			this.Administer = bSetAllPermissions;
			this.Create = bSetAllPermissions;
			this.Delegate = bSetAllPermissions;
			this.Delete = bSetAllPermissions;
			this.Modify = bSetAllPermissions;
			this.Read = bSetAllPermissions;

			this.Advertise = bSetAllPermissions;
			this.DeleteResources = bSetAllPermissions;
			this.ModifyResources = bSetAllPermissions;
			this.ReadResources = bSetAllPermissions;
			this.ViewCollectedFiles = bSetAllPermissions;
			this.RemoteControl = bSetAllPermissions;
		
		}
		
		public override string ToString(){
			string sPermissions = base.ToString();
			// Extra names are appended in this order, which differs from the property declaration
			// order. RemoteControl prints as "Use Remote Tools".
			if(Advertise)
				sPermissions = AddPermission(sPermissions, "Advertise");
			if(ReadResources)
				sPermissions = AddPermission(sPermissions, "Read Resources");
			if(DeleteResources)
				sPermissions = AddPermission(sPermissions, "Delete Resources");
			if(ModifyResources)
				sPermissions = AddPermission(sPermissions, "Modify Resources");
			if(ViewCollectedFiles)
				sPermissions = AddPermission(sPermissions, "View Collected Files");
			if(RemoteControl)
				sPermissions = AddPermission(sPermissions, "Use Remote Tools");
			return sPermissions;
		}
	}





	/// <summary>
	/// Status message rights. This type adds no flags and keeps the base ToString.
	/// </summary>
	public class SMSStatusMessagePermissions : SMSSecurityPermissions {

		// Constructors
		internal SMSStatusMessagePermissions(SMSSecurityPermissions oPerms) : base(oPerms.m_iPermissions) {		
		}

		internal SMSStatusMessagePermissions(int iPermissions) : base(iPermissions) {		
		}

		public SMSStatusMessagePermissions() : base() {
		}

		/// <summary>
		/// Passing true sets only the shared bits, a mask of 9479.
		/// </summary>
		public SMSStatusMessagePermissions(bool bSetAllPermissions){
			this.Administer = bSetAllPermissions;
			this.Create = bSetAllPermissions;
			this.Delegate = bSetAllPermissions;
			this.Delete = bSetAllPermissions;
			this.Modify = bSetAllPermissions;
			this.Read = bSetAllPermissions;
		}
	}
	





	/// <summary>
	/// Site rights, with Meter on bit 14, ManageSQLCommands on bit 15 and ManageStatusFilters on
	/// bit 16.
	/// </summary>
	public class SMSSitePermissions : SMSSecurityPermissions {

		public bool Meter {get {return GetBit(14);} set{SetBit(14,value);}}
		public bool ManageSQLCommands {get {return GetBit(15);} set{SetBit(15,value);}}
		public bool ManageStatusFilters {get {return GetBit(16);} set{SetBit(16,value);}}

		// Constructors
		internal SMSSitePermissions(SMSSecurityPermissions oPerms) : base(oPerms.m_iPermissions) {		
		}

		internal SMSSitePermissions(int iPermissions) : base(iPermissions) {		
		}

		public SMSSitePermissions() : base() {
		}

		/// <summary>
		/// Passing true gives 9479 + 16384 + 32768 + 65536 = 124167.
		/// </summary>
		public SMSSitePermissions(bool bSetAllPermissions){
			this.Administer = bSetAllPermissions;
			this.Create = bSetAllPermissions;
			this.Delegate = bSetAllPermissions;
			this.Delete = bSetAllPermissions;
			this.Modify = bSetAllPermissions;
			this.Read = bSetAllPermissions;

			this.Meter = bSetAllPermissions;
			this.ManageSQLCommands = bSetAllPermissions;
			this.ManageStatusFilters = bSetAllPermissions;
		}
		
		public override string ToString(){
			string sPermissions = base.ToString();
			if(Meter)
				sPermissions = AddPermission(sPermissions, "Meter");
			if(ManageSQLCommands)
				sPermissions = AddPermission(sPermissions, "Manage SQL Commands");
			if(ManageStatusFilters)
				sPermissions = AddPermission(sPermissions, "Manage Status Filters");
			return sPermissions;
		}
	}

	
	
	



	/// <summary>
	/// Query rights, with ManageFolders on bit 17 like packages, advertisements and reports.
	/// </summary>
	public class SMSQueryPermissions : SMSSecurityPermissions {
		
		public bool ManageFolders {get {return GetBit(17);} set{SetBit(17,value);}}
		
		// Constructors
		internal SMSQueryPermissions(SMSSecurityPermissions oPerms) : base(oPerms.m_iPermissions) {		
		}

		internal SMSQueryPermissions(int iPermissions) : base(iPermissions) {		
		}

		public SMSQueryPermissions() : base() {
		}

		/// <summary>
		/// Passing true gives 140551, the same mask as the advertisement and report types.
		/// </summary>
		public SMSQueryPermissions(bool bSetAllPermissions){
			this.Administer = bSetAllPermissions;
			this.Create = bSetAllPermissions;
			this.Delegate = bSetAllPermissions;
			this.Delete = bSetAllPermissions;
			this.Modify = bSetAllPermissions;
			this.Read = bSetAllPermissions;
			this.ManageFolders = bSetAllPermissions;
		}
		
		public override string ToString(){
			string sPermissions = base.ToString();
			if(ManageFolders)
				sPermissions = AddPermission(sPermissions, "Manage Folders");
			return sPermissions;
		}
	}
	
	

	
	

	/// <summary>
	/// Report rights, with ManageFolders on bit 17.
	/// </summary>
	public class SMSReportPermissions : SMSSecurityPermissions {

		public bool ManageFolders {get {return GetBit(17);} set{SetBit(17,value);}}
	
		// Constructors
		internal SMSReportPermissions(SMSSecurityPermissions oPerms) : base(oPerms.m_iPermissions) {		
		}

		internal SMSReportPermissions(int iPermissions) : base(iPermissions) {		
		}

		public SMSReportPermissions() : base() {
		}

		public SMSReportPermissions(bool bSetAllPermissions){
			this.Administer = bSetAllPermissions;
			this.Create = bSetAllPermissions;
			this.Delegate = bSetAllPermissions;
			this.Delete = bSetAllPermissions;
			this.Modify = bSetAllPermissions;
			this.Read = bSetAllPermissions;
			this.ManageFolders = bSetAllPermissions;
		}
		
		/// <summary>
		/// Appends "Manage Folders" after the shared names when bit 17 is set.
		/// </summary>
		public override string ToString(){
			string sPermissions = base.ToString();
			if(ManageFolders)
				sPermissions = AddPermission(sPermissions, "Manage Folders");
			return sPermissions;
		}
	}
	
}
