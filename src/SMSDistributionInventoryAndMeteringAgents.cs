using System;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	#region SMSSoftwareDistributionClientAgent class
	/// <summary>
	/// Manages the properties of the Software Distribution Client Agent
	/// </summary>
	public class SMSSoftwareDistributionClientAgent
	{	
		/// <summary>
		/// This is set only by the constructor, so every refresh and save goes through the same
		/// site settings and context.
		/// </summary>
		private SMSSiteSettings m_oSiteSettings = null;
		/// <summary>
		/// This is the component name used to look up this agent's object on each refresh and save.
		/// </summary>
		private const string c_sSCIAgentName = "Software Distribution";

		/// <summary>Whether the agent is enabled</summary>
		public bool Enabled;
		/// <summary>Whether the client is prevented from changing the agent settings</summary>
		public bool ClientCannotChangeAgentSettings;
		/// <summary>Program refresh interval in minutes</summary>
		public int ProgramPollingInterval;
		/// <summary>Client policy polling interval in minutes</summary>
		public int PolicyPollingInterval;
		
		// agent UI
		/// <summary>Whether the new program notification opens Add or Remove Programs</summary>
		public bool NotificationOpensARP;
		/// <summary>Whether to display the advertisement message notification</summary>
		public bool DisplayNotificationMessage;
		/// <summary>Whether to play sounds at advertisement</summary>
		public bool PlaySound;
		/// <summary>Whether to provide a countdown prompt</summary>
		public bool ProvideCountdown;
		/// <summary>Countdown time in minutes</summary>
		public int CountdownTime;
		/// <summary>Countdown sound settting</summary>
		public CountdownSoundSettings CountdownSounds;

		/// <summary>Whether to display status icons in the SMS programs status area</summary>
		public bool ShowAdvertNotificationIcons;

		// error settings
		/// <summary>Return codes that indicate successful installation</summary>
		public int[] SuccessReturnCodes;
		/// <summary>Return codes that indicate that a reboot is required</summary>
		public int[] RebootReturnCodes;
		/// <summary>Return codes that indicate logoff is required</summary>
		public int[] LogoffReturnCodes;
		/// <summary>Return codes that indicate an execution failure which may be corrected by a retry</summary>
		public int[] ExecutionFailureRetryErrorCodes;
		/// <summary>Count of retry attempts before advertisement suspension</summary>
		public int ExecutionFailureRetryCount;
		/// <summary>Retry interval in minutes</summary>
		public int ExecutionFailureRetryInterval;

		
	
		/// <summary>
		/// The settings are loaded at once, so a new agent object reflects the site's current
		/// values.
		/// </summary>
		internal SMSSoftwareDistributionClientAgent(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings=oSiteSettings;
			RefreshSettings();
		} 

		/// <summary>
		/// Refreshes the local copy of the settings from WMI
		/// </summary>
		public void RefreshSettings()
		{
			ManagementObject oAgent=m_oSiteSettings.SMS_SCI_ClientComp(c_sSCIAgentName);

			// Only a Flags value of exactly 1 counts as enabled. Saving writes 1 or 0.
			Enabled=((uint)oAgent.GetPropertyValue("Flags")==1);

			// Boolean settings are stored as DWORDs. Only exactly 1 reads as true, and saving
			// writes 1 or 0.
			ClientCannotChangeAgentSettings=((uint)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Use Settings")).GetPropertyValue("Value")==1);
			ProgramPollingInterval=Convert.ToInt32(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Refresh Minutes").GetPropertyValue("Value"));
			PolicyPollingInterval=Convert.ToInt32(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Policy Refresh Interval").GetPropertyValue("Value"));

			// Only the exact string "ARP" counts as true. Any other stored text, including a
			// different letter case, reads as false.
			NotificationOpensARP=((string)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "New Program Notification UI")).GetPropertyValue("Value2")=="ARP");
			DisplayNotificationMessage=((uint)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Visible Signal on Available")).GetPropertyValue("Value")==1);
			PlaySound=((uint)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Audible Signal on Available")).GetPropertyValue("Value")==1);
			ProvideCountdown=((uint)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Countdown Signal")).GetPropertyValue("Value")==1);
			CountdownTime=Convert.ToInt32(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Countdown Minutes").GetPropertyValue("Value"));
			ShowAdvertNotificationIcons=((uint)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Show Icon")).GetPropertyValue("Value")==1);

			ExecutionFailureRetryCount=Convert.ToInt32(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Execution Failure Retry Count").GetPropertyValue("Value"));
			ExecutionFailureRetryInterval=Convert.ToInt32(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Execution Failure Retry Interval").GetPropertyValue("Value"));

			SuccessReturnCodes=GetInt32ArrayFromErrorCodeString((string)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Success Return Codes")).GetPropertyValue("Value2"));
			RebootReturnCodes=GetInt32ArrayFromErrorCodeString((string)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Reboot Return Codes")).GetPropertyValue("Value2"));
			LogoffReturnCodes=GetInt32ArrayFromErrorCodeString((string)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Logoff Return Codes")).GetPropertyValue("Value2"));
			ExecutionFailureRetryErrorCodes=GetInt32ArrayFromErrorCodeString((string)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Execution Failure Retry Error Codes")).GetPropertyValue("Value2"));
			
			// Only 1 and 2 map to sound settings. Any other stored number reads back as
			// DontPlayCountdownSounds.
			switch((uint)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Audible Countdown Signal")).GetPropertyValue("Value"))
			{
				case 1:
					CountdownSounds=CountdownSoundSettings.OnlyPlayWhenCountdownBeginsAndEnds;
					break;
				case 2:
					CountdownSounds=CountdownSoundSettings.PlayRepeatedlyDuringCountdown;
					break;
				default:
					CountdownSounds=CountdownSoundSettings.DontPlayCountdownSounds;
					break;
			}
		}

		/// <summary>
		/// Saves the local settings to WMI
		/// </summary>
		public void SaveSettings()
		{
			// A fresh agent object is fetched, so every field in this instance overwrites what is
			// stored. Changes made elsewhere since the last refresh are replaced.
			ManagementObject oAgent=m_oSiteSettings.SMS_SCI_ClientComp(c_sSCIAgentName);
			oAgent.SetPropertyValue("Flags", (uint)(Enabled?1:0));
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Use Settings", ClientCannotChangeAgentSettings?1:0, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Refresh Minutes", ProgramPollingInterval, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Policy Refresh Interval", PolicyPollingInterval, "REG_DWORD", "");

			// The 'New Program Notification UI' value is stored in 'Value2' value of a REG_SZ
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "New Program Notification UI", 0, "REG_SZ", NotificationOpensARP?"ARP":"RAP");
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Visible Signal on Available", DisplayNotificationMessage?1:0, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Audible Signal on Available", PlaySound?1:0, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Countdown Signal", ProvideCountdown?1:0, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Countdown Minutes", CountdownTime, "REG_DWORD", "");
			// The enum's numeric value is written as is. It round-trips through RefreshSettings
			// only while the members keep the numbers 1 and 2 that the switch there expects.
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Audible Countdown Signal", (int)CountdownSounds, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Show Icon", ShowAdvertNotificationIcons?1:0, "REG_DWORD", "");

			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Success Return Codes", 0, "REG_SZ", GetErrorCodeStringFromInt32Array(SuccessReturnCodes));
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Reboot Return Codes", 0, "REG_SZ", GetErrorCodeStringFromInt32Array(RebootReturnCodes));
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Logoff Return Codes", 0, "REG_SZ", GetErrorCodeStringFromInt32Array(LogoffReturnCodes));

			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Execution Failure Retry Error Codes", 0, "REG_SZ", GetErrorCodeStringFromInt32Array(ExecutionFailureRetryErrorCodes));
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Execution Failure Retry Count", ExecutionFailureRetryCount, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Execution Failure Retry Interval", ExecutionFailureRetryInterval, "REG_DWORD", "");

			// Put must come before AutoCommit, so the changed agent object is written through the
			// site context before any commit.
			oAgent.Put(new PutOptions(m_oSiteSettings.Context));
		
			// Every SaveSettings ends with Put and then AutoCommit. Adding a save path without
			// both leaves the change unsaved.
			m_oSiteSettings.AutoCommit();
		}

		private int[] GetInt32ArrayFromErrorCodeString(string sValue)
		{
			// Expects a brace-wrapped list such as "{0,3010}", giving [0, 3010]. An empty string
			// and "{}" both yield an empty array. The first and last characters are cut off
			// without checking that they are braces.
			if(sValue.Length==0)
				return new int[0];
			sValue=sValue.Substring(1, sValue.Length-2);
			if(sValue.Length==0)
				return new int[0];

			// Each comma-separated item must parse as an Int32, or Convert.ToInt32 throws. A
			// trailing comma yields an empty item, which also throws.
			string[] saValues=sValue.Split(',');
			int[] iaValues=new int[saValues.GetUpperBound(0)+1];
			for(int i=0; i<=saValues.GetUpperBound(0); i++)
				iaValues[i]=Convert.ToInt32(saValues[i]);
			return iaValues;
		}

		/// <summary>
		/// This is the inverse of GetInt32ArrayFromErrorCodeString. [0, 3010] becomes "{0,3010}",
		/// and an empty array becomes "{}". A null array throws.
		/// </summary>
		private string GetErrorCodeStringFromInt32Array(int[] iaValues)
		{
			if(iaValues.GetUpperBound(0)==-1)
				return "{}";
			string sValue="";
			foreach(int iValue in iaValues)
				sValue+=iValue+",";
			// Drops the trailing comma left by the loop, so "0,3010," becomes "0,3010".
			sValue=sValue.Substring(0, sValue.Length-1);
			return "{"+sValue+"}";
		}
	}
	#endregion

	#region SMSHardwareInventoryClientAgent class
	/// <summary>
	/// Manages the properties of the Hardware Inventory Client Agent
	/// </summary>
	public class SMSHardwareInventoryClientAgent
	{	
		private SMSSiteSettings m_oSiteSettings = null;
		private const string c_sSCIAgentName = "Hardware Inventory Agent";
    
		/// <summary>
		/// These are bit flags in the "MIF Collection" DWORD. Each must stay a distinct single bit
		/// so the four settings do not overlap.
		/// </summary>
		private const int STANDARDCLIENT_COLLECT_NOIDMIFS=0x01;
		private const int STANDARDCLIENT_COLLECT_IDMIFS=0x02;
		private const int ADVANCEDCLIENT_COLLECT_NOIDMIFS=0x04;
		private const int ADVANCEDCLIENT_COLLECT_IDMIFS=0x08;
    
		/// <summary>Whether the agent is enabled</summary>
		public bool Enabled;
		/// <summary>The inventory schedule</summary>
		public SMSScheduleToken InventorySchedule;
		/// <summary>Maximum size of custom MIFs to collect in KB</summary>
		public int MaxCustomMIFSize;
		/// <summary>For the standard client, whether to collect ID MIF files</summary>
		public bool LegacyClient_CollectIDMIFFiles;
		/// <summary>For the standard client, whether to collect NOIDMIF files</summary>
		public bool LegacyClient_CollectNOIDMIFFiles;
		/// <summary>For the advanced client, whether to collect ID MIF files</summary>
		public bool AdvancedClient_CollectIDMIFFiles;
		/// <summary>For the advanced client, whether to collect NOIDMIF files</summary>
		public bool AdvancedClient_CollectNOIDMIFFiles;
	
		internal SMSHardwareInventoryClientAgent(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings=oSiteSettings;
			RefreshSettings();
		} 

		/// <summary>
		/// Refreshes the local copy of the settings from WMI
		/// </summary>
		public void RefreshSettings()
		{
			ManagementObject oAgent=m_oSiteSettings.SMS_SCI_ClientComp(c_sSCIAgentName);

			Enabled=((uint)oAgent.GetPropertyValue("Flags")==1);

			MaxCustomMIFSize=Convert.ToInt32(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Maximum 3rd Party MIF Size").GetPropertyValue("Value"));

			// One DWORD holds four independent bit flags, one per client type and MIF kind. For
			// example, 0x0A means ID MIFs are collected for both client types and NOIDMIFs for
			// neither.
			uint iValue=(uint)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "MIF Collection")).GetPropertyValue("Value");
			LegacyClient_CollectIDMIFFiles=((iValue & STANDARDCLIENT_COLLECT_IDMIFS)!=0);
			LegacyClient_CollectNOIDMIFFiles=((iValue & STANDARDCLIENT_COLLECT_NOIDMIFS)!=0);
			AdvancedClient_CollectIDMIFFiles=((iValue & ADVANCEDCLIENT_COLLECT_IDMIFS)!=0);
			AdvancedClient_CollectNOIDMIFFiles=((iValue & ADVANCEDCLIENT_COLLECT_NOIDMIFS)!=0);

			// An empty token means no schedule is set and is exposed as null. SaveSettings writes
			// null back as an empty string.
			string sToken=(string)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Inventory Schedule")).GetPropertyValue("Value2");
			if(sToken=="")
				InventorySchedule=null;
			else
				InventorySchedule=SMSScheduleToken.ReadFromTokenString(sToken);
		}

		/// <summary>
		/// Saves the local settings to WMI
		/// </summary>
		public void SaveSettings()
		{
			// A fresh agent object is fetched, so every field in this instance overwrites what is
			// stored.
			ManagementObject oAgent=m_oSiteSettings.SMS_SCI_ClientComp(c_sSCIAgentName);
			oAgent.SetPropertyValue("Flags", (uint)(Enabled?1:0));

			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Maximum 3rd Party MIF Size", MaxCustomMIFSize, "REG_DWORD", "");

  			// The 'Inventory Schedule' value is stored in 'Value2' value of a REG_SZ
			string sToken="";
			if(InventorySchedule!=null)
				sToken=InventorySchedule.GetTokenString();
 			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Inventory Schedule", 1, "REG_SZ", sToken);

  			// The 'MIF Collection' value is stored in 'Value' value of a REG_DWORD long
			int iValue=0;
			if(LegacyClient_CollectIDMIFFiles)
				iValue|=STANDARDCLIENT_COLLECT_IDMIFS;
			if(LegacyClient_CollectNOIDMIFFiles)
				iValue|=STANDARDCLIENT_COLLECT_NOIDMIFS;
			if(AdvancedClient_CollectIDMIFFiles)
				iValue|=ADVANCEDCLIENT_COLLECT_IDMIFS;
			if(AdvancedClient_CollectNOIDMIFFiles)
				iValue|=ADVANCEDCLIENT_COLLECT_NOIDMIFS;
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "MIF Collection", iValue, "REG_DWORD", "");

			// Put writes the agent object before AutoCommit runs, in the same order as the other
			// agents.
			oAgent.Put(new PutOptions(m_oSiteSettings.Context));
		
			m_oSiteSettings.AutoCommit();
		}
	}
	#endregion

	#region SMSSoftwareInventoryClientAgent class
	/// <summary>
	/// Manages the properties of the Software Inventory Client Agent
	/// </summary>
	public class SMSSoftwareInventoryClientAgent
	{	
		private SMSSiteSettings m_oSiteSettings = null;
		private const string c_sSCIAgentName = "Software Inventory Agent";

		/// <summary>
		/// These are masks tested against the "Report Options" DWORD.
		/// </summary>
		private const int REPORTDETAILS_FILE=6;
		private const int REPORTDETAILS_PRODUCT=1;

		/// <summary>Whether the agent is enabled</summary>
		public bool Enabled;
		/// <summary>Whether to report details about software files</summary>
		public bool ReportFileDetails;
		/// <summary>Whether to report details about software products</summary>
		public bool ReportProductDetails;
		/// <summary>The inventory schedule</summary>
		public SMSScheduleToken InventorySchedule;
		
        /// <summary>The product name conversion rules</summary>
		public SMSSoftwareConversionRules InventoryNames
        {get{return m_oConversionRules;}}
        
        /// <summary>The inventoried file types</summary>
		public SMSInventoriedFileTypeCollection InventoriedFileTypes
		{get{return m_cInventoriedFileTypes;}}
		private SMSInventoriedFileTypeCollection m_cInventoriedFileTypes=new SMSInventoriedFileTypeCollection();

        /// <summary>The collectable file types</summary>
		public SMSCollectedFileTypeCollection CollectedFileTypes
		{get{return m_cCollectedFileTypes;}}
		private SMSCollectedFileTypeCollection m_cCollectedFileTypes=new SMSCollectedFileTypeCollection();
        
		/// <summary>The product name conversion rules</summary>
		private SMSSoftwareConversionRules m_oConversionRules=null;

		
		/// <summary>
		/// RefreshSettings runs before the conversion rules are created, so the rules are still
		/// null if the refresh throws.
		/// </summary>
		internal SMSSoftwareInventoryClientAgent(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings=oSiteSettings;
			RefreshSettings();
			
			// The conversion rules are built only here. RefreshSettings does not reload them.
			m_oConversionRules=new SMSSoftwareConversionRules(m_oSiteSettings.Provider);
		} 

		/// <summary>
		/// Refreshes the local copy of the settings from WMI
		/// </summary>
		public void RefreshSettings()
		{
			ManagementObject oAgent=m_oSiteSettings.SMS_SCI_ClientComp(c_sSCIAgentName);
			Enabled=((uint)oAgent.GetPropertyValue("Flags")==1);

			string sToken=(string)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Inventory Schedule")).GetPropertyValue("Value2");
			if(sToken=="")
				InventorySchedule=null;
			else
				InventorySchedule=SMSScheduleToken.ReadFromTokenString(sToken);

			uint iValue=(uint)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Report Options")).GetPropertyValue("Value");
			// Any bit of REPORTDETAILS_FILE being set marks file details as reported. Saving
			// writes back the whole constant, not just the bits that were read.
			ReportFileDetails=((iValue & REPORTDETAILS_FILE)!=0);
			ReportProductDetails=((iValue & REPORTDETAILS_PRODUCT)!=0);

			string[] saFileName=m_oSiteSettings.GetEmbeddedRegMultiStringList(oAgent, "Inventoriable Types");
			string[] saFilePath=m_oSiteSettings.GetEmbeddedRegMultiStringList(oAgent, "Path");
			string[] saFileIncludeSubDirs=m_oSiteSettings.GetEmbeddedRegMultiStringList(oAgent, "Subdirectories");
			string[] saExcludeEncryptedCompressed=m_oSiteSettings.GetEmbeddedRegMultiStringList(oAgent, "Exclude");
			string[] saExcludeWindowsFiles=m_oSiteSettings.GetEmbeddedRegMultiStringList(oAgent, "Exclude Windir and Subfolders");

			// Both collections are cleared before they are refilled. A refresh therefore discards
			// local additions and edits that were not saved.
			m_cInventoriedFileTypes.Clear();
			// The five lists are parallel, and entry i of each describes one file type. They must
			// be at least as long as the name list, or indexing throws.
			for(int i=0; i<=saFileName.GetUpperBound(0); i++)
			{
				// Flags are stored as text. Any case of "TRUE" counts as true, and every other
				// value counts as false.
				m_cInventoriedFileTypes.Add(new SMSInventoriedFileType(saFileName[i], saFilePath[i], saFileIncludeSubDirs[i].ToUpper()=="TRUE", saExcludeEncryptedCompressed[i].ToUpper()=="TRUE", saExcludeWindowsFiles[i].ToUpper()=="TRUE"));
			}


			string[] saColFileName=m_oSiteSettings.GetEmbeddedRegMultiStringList(oAgent, "Collectable Files");
			string[] saColFilePath=m_oSiteSettings.GetEmbeddedRegMultiStringList(oAgent, "Collectable File Path");
			string[] saColFileIncludeSubDirs=m_oSiteSettings.GetEmbeddedRegMultiStringList(oAgent, "Collectable File Subdirectories");
			string[] saColFileExclude=m_oSiteSettings.GetEmbeddedRegMultiStringList(oAgent, "Collectable File Exclude");
			string[] saColFileMaxSize=m_oSiteSettings.GetEmbeddedRegMultiStringList(oAgent, "Collectable File Max Size");

			// The collection is cleared before it is refilled, so local changes that were not
			// saved are lost.
			m_cCollectedFileTypes.Clear();
			// These lists are parallel in the same way as the inventoried type lists. The max size
			// text must parse as an Int32.
			for(int i=0; i<=saColFileName.GetUpperBound(0); i++)
			{
				m_cCollectedFileTypes.Add(new SMSCollectedFileType(saColFileName[i], saColFilePath[i], saColFileIncludeSubDirs[i].ToUpper()=="TRUE", saColFileExclude[i].ToUpper()=="TRUE", Convert.ToInt32(saColFileMaxSize[i])));
			}
		}
			
		/// <summary>
		/// Saves the local settings to WMI
		/// </summary>
		public void SaveSettings()
		{
			// A fresh agent object is fetched. The two file type collections replace the stored
			// lists completely.
			ManagementObject oAgent=m_oSiteSettings.SMS_SCI_ClientComp(c_sSCIAgentName);
			oAgent.SetPropertyValue("Flags", (uint)(Enabled?1:0));

			// The 'Inventory Schedule' value is stored in 'Value2' value of a REG_SZ
			string sToken="";
			if(InventorySchedule!=null)
				sToken=InventorySchedule.GetTokenString();
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Inventory Schedule", 1, "REG_SZ", sToken);

  			// The 'Report Options' value is stored in 'Value' value of a REG_DWORD
			int iValue=(ReportFileDetails?REPORTDETAILS_FILE:0) | (ReportProductDetails?REPORTDETAILS_PRODUCT:0);
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Report Options", iValue, "REG_DWORD", "");

			// The five lists are filled in one pass, so they keep the same length and order.
			// RefreshSettings relies on that to rebuild each entry by index.
			System.Collections.ArrayList saFileName=new System.Collections.ArrayList();
			System.Collections.ArrayList saFilePath=new System.Collections.ArrayList();
			System.Collections.ArrayList saFileIncludeSubDirs=new System.Collections.ArrayList();
			System.Collections.ArrayList saExcludeEncryptedCompressed=new System.Collections.ArrayList();
			System.Collections.ArrayList saExcludeWindowsFiles=new System.Collections.ArrayList();

			// Entries are written in collection order, and RefreshSettings restores them in that
			// order.
			foreach(SMSInventoriedFileType oType in m_cInventoriedFileTypes)
			{
				saFileName.Add(oType.Name);
				saFilePath.Add(oType.Path);
				saFileIncludeSubDirs.Add(oType.IncludeSubDirectories?"TRUE":"FALSE");
				saExcludeEncryptedCompressed.Add(oType.ExcludeEncryptedAndCompressedFiles?"TRUE":"FALSE");
				saExcludeWindowsFiles.Add(oType.ExcludeFilesInWindowsDirectory?"TRUE":"FALSE");
			}

			m_oSiteSettings.SetEmbeddedRegMultiStringList(oAgent, "Inventoriable Types", saFileName);
			m_oSiteSettings.SetEmbeddedRegMultiStringList(oAgent, "Path", saFilePath);
			m_oSiteSettings.SetEmbeddedRegMultiStringList(oAgent, "Subdirectories", saFileIncludeSubDirs);
			m_oSiteSettings.SetEmbeddedRegMultiStringList(oAgent, "Exclude", saExcludeEncryptedCompressed);
			m_oSiteSettings.SetEmbeddedRegMultiStringList(oAgent, "Exclude Windir and Subfolders", saExcludeWindowsFiles);

			// The lists are kept parallel for the same reason as the inventoried type lists. The
			// max size is stored as decimal text.
			System.Collections.ArrayList saColFileName=new System.Collections.ArrayList();
			System.Collections.ArrayList saColFilePath=new System.Collections.ArrayList();
			System.Collections.ArrayList saColFileIncludeSubDirs=new System.Collections.ArrayList();
			System.Collections.ArrayList saColFileExclude=new System.Collections.ArrayList();
			System.Collections.ArrayList saColFileMaxSize=new System.Collections.ArrayList();

			foreach(SMSCollectedFileType oColFile in m_cCollectedFileTypes)
			{
				saColFileName.Add(oColFile.Name);
				saColFilePath.Add(oColFile.Path);
				saColFileIncludeSubDirs.Add(oColFile.IncludeSubDirectories?"TRUE":"FALSE");
				saColFileExclude.Add(oColFile.ExcludeEncryptedAndCompressedFiles?"TRUE":"FALSE");
				saColFileMaxSize.Add(Convert.ToString(oColFile.MaxSize));
			}

			m_oSiteSettings.SetEmbeddedRegMultiStringList(oAgent, "Collectable Files", saColFileName);
			m_oSiteSettings.SetEmbeddedRegMultiStringList(oAgent, "Collectable File Path", saColFilePath);
			m_oSiteSettings.SetEmbeddedRegMultiStringList(oAgent, "Collectable File Subdirectories", saColFileIncludeSubDirs);
			m_oSiteSettings.SetEmbeddedRegMultiStringList(oAgent, "Collectable File Exclude", saColFileExclude);
			m_oSiteSettings.SetEmbeddedRegMultiStringList(oAgent, "Collectable File Max Size", saColFileMaxSize);

			// Put writes the agent object before AutoCommit runs, in the same order as the other
			// agents.
			oAgent.Put(new PutOptions(m_oSiteSettings.Context));
			m_oSiteSettings.AutoCommit();
		}
	}
	#endregion

	#region SMSInventoriedFileType class
	/// <summary>
	/// Manages the properties of inventoried file types
	/// </summary>
	public class SMSInventoriedFileType
	{	
		/// <summary>The type name</summary>
		public string Name;
		/// <summary>The file name and path spec</summary>
		public string Path;
		/// <summary>Whether to include subdirectories in the search</summary>
		public bool IncludeSubDirectories;
		/// <summary>Whether to exclude encrypted and compressed files from the search</summary>
		public bool ExcludeEncryptedAndCompressedFiles;
		/// <summary>Whether to exclude files in the Windows directory from the search</summary>
		public bool ExcludeFilesInWindowsDirectory;
				
		/// <summary>
		/// Convenience property for configuring inventory of all client hard disks
		/// </summary>
		public bool InventoryAllClientHardDisks
		{get{return (Path=="*");} set{if(value) Path="*"; else if(Path=="*") Path="";} }
		public SMSInventoriedFileType(string sName, string sPath, bool bIncludeSubDirectories, bool bExcludeEncryptedAndCompressedFiles, bool bExcludeFilesInWindowsDirectory)
		{
			Name=sName; Path=sPath; IncludeSubDirectories=bIncludeSubDirectories; ExcludeEncryptedAndCompressedFiles=bExcludeEncryptedAndCompressedFiles; ExcludeFilesInWindowsDirectory=bExcludeFilesInWindowsDirectory;
		}
	}
	#endregion

	#region SMSInventoriedFileTypeCollection class
	/// <summary>
	/// A collection of SMSInventoriedFileType objects
	/// </summary>
	public class SMSInventoriedFileTypeCollection : System.Collections.IEnumerable
	{	
		/// <summary>
		/// The items are untyped, but only the typed Add and Insert methods can place them here, so
		/// the indexer's cast holds.
		/// </summary>
		private System.Collections.ArrayList m_alItems=new System.Collections.ArrayList();
			
		/// <summary>
		/// The constructor is internal, so collections are created only by the owning agent and
		/// exposed through read-only properties.
		/// </summary>
		internal SMSInventoriedFileTypeCollection()
		{
		}

		/// <summary>
		/// The count of objects in the collection
		/// </summary>
		public int Count {get{return m_alItems.Count;} }

		/// <summary>
		/// Clears the all of the objects from the collection
		/// </summary>
		public void Clear() {m_alItems.Clear();}
		/// <summary>
		/// Adds an SMSInventoriedFileType object to the end of the collection
		/// </summary>
		public void Add(SMSInventoriedFileType oItem) {m_alItems.Add(oItem);}
		/// <summary>
		/// Inserts an SMSInventoriedFileType object into the collection
		/// </summary>
		public void Insert(SMSInventoriedFileType oItem, int iIndex) {m_alItems.Insert(iIndex, oItem);}
		/// <summary>
		/// Removes an SMSInventoriedFileType object from the collection
		/// </summary>
		public void Remove(SMSInventoriedFileType oItem) {m_alItems.Remove(oItem);}
		/// <summary>
		/// Removes an SMSInventoriedFileType object from the collection by index
		/// </summary>
		public void RemoveAt(int iIndex) {m_alItems.RemoveAt(iIndex);}

		/// <summary>
		/// Returns the item at iIndex. An index outside 0 to Count-1 throws.
		/// </summary>
		public SMSInventoriedFileType this[int iIndex]
		{get{return (SMSInventoriedFileType)m_alItems[iIndex];}}
		/// <summary>
		/// Enumerates in insertion order. SaveSettings relies on this to keep its parallel lists
		/// aligned.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator() {return m_alItems.GetEnumerator();}
	}
	#endregion

	#region SMSCollectedFileType class
	/// <summary>
	/// Manages the properties of collected file types
	/// </summary>
	public class SMSCollectedFileType
	{	
		/// <summary>The type name</summary>
		public string Name;
		/// <summary>The file name and path spec</summary>
		public string Path;
		/// <summary>Whether to include subdirectories in the search</summary>
		public bool IncludeSubDirectories;
		/// <summary>Whether to exclude encrypted and compressed files from the search</summary>
		public bool ExcludeEncryptedAndCompressedFiles;
		/// <summary>The maximum file size to collect in KB</summary>
		public int MaxSize;

		/// <summary>
		/// Convenience property for configuring inventory of all client hard disks
		/// </summary>
		public bool InventoryAllClientHardDisks
		{get{return (Path=="*");} set{if(value) Path="*"; else if(Path=="*") Path="";} }
		public SMSCollectedFileType(string sName, string sPath, bool bIncludeSubDirectories, bool bExcludeEncryptedAndCompressedFiles, int iMaxSize)
		{
			Name=sName; Path=sPath; IncludeSubDirectories=bIncludeSubDirectories; ExcludeEncryptedAndCompressedFiles=bExcludeEncryptedAndCompressedFiles; MaxSize=iMaxSize;
		}
	}
	#endregion

	#region SMSCollectedFileTypeCollection class
	/// <summary>
	/// A collection of SMSCollectedFileType objects
	/// </summary>
	public class SMSCollectedFileTypeCollection : System.Collections.IEnumerable
	{	
		/// <summary>
		/// The items are untyped, but only the typed Add and Insert methods can place them here, so
		/// the indexer's cast holds.
		/// </summary>
		private System.Collections.ArrayList m_alItems=new System.Collections.ArrayList();
			
		/// <summary>
		/// The constructor is internal, so collections are created only by the owning agent and
		/// exposed through read-only properties.
		/// </summary>
		internal SMSCollectedFileTypeCollection()
		{
		}

		/// <summary>
		/// The count of objects in the collection
		/// </summary>
		public int Count {get{return m_alItems.Count;} }

		/// <summary>
		/// Clears the all of the objects from the collection
		/// </summary>
		public void Clear() {m_alItems.Clear();}
		/// <summary>
		/// Adds an SMSCollectedFileType object to the end of the collection
		/// </summary>
		public void Add(SMSCollectedFileType oItem) {m_alItems.Add(oItem);}
		/// <summary>
		/// Inserts an SMSCollectedFileType object into the collection
		/// </summary>
		public void Insert(SMSCollectedFileType oItem, int iIndex) {m_alItems.Insert(iIndex, oItem);}
		/// <summary>
		/// Removes an SMSCollectedFileType object from the collection
		/// </summary>
		public void Remove(SMSCollectedFileType oItem) {m_alItems.Remove(oItem);}
		/// <summary>
		/// Removes an SMSCollectedFileType object from the collection by index
		/// </summary>
		public void RemoveAt(int iIndex) {m_alItems.RemoveAt(iIndex);}

		/// <summary>
		/// Returns the item at iIndex. An index outside 0 to Count-1 throws.
		/// </summary>
		public SMSCollectedFileType this[int iIndex]
		{get{return (SMSCollectedFileType)m_alItems[iIndex];}}
		/// <summary>
		/// Enumerates in insertion order. SaveSettings relies on this to keep its parallel lists
		/// aligned.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator() {return m_alItems.GetEnumerator();}
	}
	#endregion

	#region SMSSoftwareMeteringClientAgent class
	/// <summary>
	/// Manages the properties of the Software Metering Client Agent
	/// </summary>
	public class SMSSoftwareMeteringClientAgent
	{	
		private SMSSiteSettings m_oSiteSettings = null;
		private const string c_sSCIAgentName = "Software Metering Agent";

		/// <summary>Whether the agent is enabled</summary>
		public bool Enabled;
		/// <summary>The data collection schedule</summary>
		public SMSScheduleToken DataCollectionSchedule;
		/// <summary>The metering rule download schedule</summary>
		public SMSScheduleToken MeteringRulesDownloadSchedule;
		
	
		internal SMSSoftwareMeteringClientAgent(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings=oSiteSettings;
			RefreshSettings();
		} 

		/// <summary>
		/// Refreshes the local copy of the settings from WMI
		/// </summary>
		public void RefreshSettings()
		{
			ManagementObject oAgent=m_oSiteSettings.SMS_SCI_ClientComp(c_sSCIAgentName);

			Enabled=((uint)oAgent.GetPropertyValue("Flags")==1);

			// Each schedule follows the same rule: an empty token string maps to null, and null
			// saves as an empty string.
			string sToken=(string)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Data Collection Schedule")).GetPropertyValue("Value2");
			if(sToken=="")
				DataCollectionSchedule=null;
			else
				DataCollectionSchedule=SMSScheduleToken.ReadFromTokenString(sToken);

			sToken=(string)(m_oSiteSettings.GetEmbeddedProperty(oAgent, "Application Download Schedule")).GetPropertyValue("Value2");
			if(sToken=="")
				MeteringRulesDownloadSchedule=null;
			else
				MeteringRulesDownloadSchedule=SMSScheduleToken.ReadFromTokenString(sToken);
		}

		/// <summary>
		/// Saves the local settings to WMI
		/// </summary>
		public void SaveSettings()
		{
			// A fresh agent object is fetched, so every field in this instance overwrites what is
			// stored.
			ManagementObject oAgent=m_oSiteSettings.SMS_SCI_ClientComp(c_sSCIAgentName);
			oAgent.SetPropertyValue("Flags", (uint)(Enabled?1:0));

			// The 'Data Collection Schedule' value is stored in 'Value2' value of a REG_SZ
			string sToken="";
			if(DataCollectionSchedule!=null)
				sToken=DataCollectionSchedule.GetTokenString();
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Data Collection Schedule", 0, "REG_SZ", sToken);

			// The 'Application Download Schedule' value is stored in 'Value2' value of a REG_SZ
			sToken="";
			if(MeteringRulesDownloadSchedule!=null)
				sToken=MeteringRulesDownloadSchedule.GetTokenString();
			m_oSiteSettings.SetEmbeddedProperty(oAgent, "Application Download Schedule", 0, "REG_SZ", sToken);

			// Put writes the agent object before AutoCommit runs, in the same order as the other
			// agents.
			oAgent.Put(new PutOptions(m_oSiteSettings.Context));
		
			m_oSiteSettings.AutoCommit();
		}
	}
	#endregion
}
