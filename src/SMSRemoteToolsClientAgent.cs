/*
 * Maps the Remote Control client component's site settings to typed fields and back.
 * RefreshSettings reads the component through the site settings object and turns its numeric
 * embedded values into booleans, enums and string lists. SaveSettings writes the current field
 * values back under the same names, puts the component and then calls AutoCommit on the site
 * settings. The constructor refreshes straight away, so the fields hold server values from the
 * moment the agent is created. Callers edit the public fields, the two string lists or the shared
 * permissions object, and nothing is written until SaveSettings runs.
 */
using System;
using System.Collections.Specialized;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	public class SMSRemoteToolsClientAgent
	{
		/// <summary>
		/// Name of the client component that both RefreshSettings and SaveSettings look up.
		/// </summary>
		private const string c_sSCIAgentName = "Remote Control";

		private SMSSiteSettings m_oSiteSettings = null;

		// Automation wrapper properties
		public bool Enabled;
		/// <summary>
		/// Stored inverted on the server: true is saved as Allow Client Change 0.
		/// </summary>
		public bool UsersCannotChangePolicy;
		public bool DoNotInstallOnXPPlus;
		public bool ManageRemoteAssistanceSettings;
		public bool OverrideRemoveAssistanceUserSettings;
		/// <summary>
		/// The list object is created once and kept. Refresh clears and refills it, so any
		/// reference a caller holds stays current.
		/// </summary>
		private StringCollection m_cPermittedViewers = new StringCollection();
		public bool DisplayMessageToAskForPermissions;
		public bool DisplayMessageOnWin98ClientsOnly;
		/// <summary>
		/// The single permissions object this agent owns. RemoteControlAccessLevel reads and sets
		/// its six flags, and SaveSettings writes them.
		/// </summary>
		private SMSRemoteAccessPermissions m_cRemoteAccessAllowed = new SMSRemoteAccessPermissions();
		public bool DisplayVisualIndicatorWhenNoSessionIsActive;
		public bool InstallAcceleration;
		private StringCollection m_cCompatibleDrivers = new StringCollection();
		public RemoteAssistanceAccessLevels RemoteAssistanceAccessLevel;
		public VisualIndicatorTypes VisualIndicator;
		public PlaySoundOptions PlaySoundOption;
		public CompressionLevels CompressionLevel;

		// Read-only properties
		public StringCollection PermittedViewers
		{
			get { return m_cPermittedViewers; }
		}
		public SMSRemoteAccessPermissions RemoteAccessAllowed
		{
			get { return m_cRemoteAccessAllowed; }
		}
		public StringCollection CompatibleDrivers 
		{
			get {return m_cCompatibleDrivers;} 
		}

		// Constructors
		internal SMSRemoteToolsClientAgent(SMSSiteSettings oSiteSettings)
		{
			m_oSiteSettings = oSiteSettings;
			RefreshSettings();
		}

		// Public members
		public void RefreshSettings()
		{
			// Each (uint) cast unboxes the stored value, so Flags and every embedded Value read
			// here must hold a uint; a value of any other type throws InvalidCastException. In the
			// flag checks, only exactly 1 counts as on.
			ManagementObject oRA = m_oSiteSettings.SMS_SCI_ClientComp(c_sSCIAgentName);

			Enabled = ((uint) oRA.GetPropertyValue("Flags") == 1);

			// Inverted: Allow Client Change 0 means users cannot change the policy, and any other
			// value gives false.
			UsersCannotChangePolicy = ((uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Allow Client Change").GetPropertyValue("Value") == 0);
			DoNotInstallOnXPPlus = ((uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Disable Tools on XP").GetPropertyValue("Value") == 1);
			ManageRemoteAssistanceSettings = ((uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Manage RA").GetPropertyValue("Value") == 1);
			OverrideRemoveAssistanceUserSettings = ((uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Enforce RA and TS Settings").GetPropertyValue("Value") == 1);
			
			// A missing list (null) leaves the collection empty instead of keeping the old
			// entries; the video driver list below is handled the same way.
			m_cPermittedViewers.Clear();
			string[] oPermittedViewers = m_oSiteSettings.GetEmbeddedRegMultiStringList(oRA, "PermittedViewers");
			if (oPermittedViewers != null) m_cPermittedViewers.AddRange(oPermittedViewers);

			// 0 turns the message off, 1 asks for permission on all clients and 2 asks only on
			// Win98 clients. A value such as 3 turns asking on without the Win98 limit.
			uint iPermissionRequired = (uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Permission Required").GetPropertyValue("Value");
			DisplayMessageToAskForPermissions = (iPermissionRequired != 0);
			DisplayMessageOnWin98ClientsOnly = (iPermissionRequired == 2);

			// These six flags are what RemoteControlAccessLevel is derived from; the Control Level
			// value that SaveSettings writes is not read back.
			m_cRemoteAccessAllowed.ExchangeTextMessagesWithClient = ((uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Allow Chat").GetPropertyValue("Value") == 1);
			m_cRemoteAccessAllowed.RestartClientComputer = ((uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Allow Reboot").GetPropertyValue("Value") == 1);
			m_cRemoteAccessAllowed.RunCommandsOnClientComputer = ((uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Allow Remote Execute").GetPropertyValue("Value") == 1);
			m_cRemoteAccessAllowed.TransferFilesToAndfromClientComputer = ((uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Allow File Transfer").GetPropertyValue("Value") == 1);
			m_cRemoteAccessAllowed.ViewClientComputerConfiguration = ((uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Allow View Configuration").GetPropertyValue("Value") == 1);
			m_cRemoteAccessAllowed.ViewClientScreenAndControlKeyboardAndMouse = ((uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Allow Takeover").GetPropertyValue("Value") == 1);

			// View 1 with Control 1 gives FullControl, and View 1 alone gives RemoteViewing. Any
			// other View value gives None, whatever Control holds.
			uint iRA_Control = (uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Allow RA Unsolicited Control").GetPropertyValue("Value");
			uint iRA_View = (uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Allow RA Unsolicited View").GetPropertyValue("Value");
			if (iRA_View == 1) if (iRA_Control == 1) RemoteAssistanceAccessLevel = RemoteAssistanceAccessLevels.FullControl; else RemoteAssistanceAccessLevel = RemoteAssistanceAccessLevels.RemoteViewing; else RemoteAssistanceAccessLevel = RemoteAssistanceAccessLevels.None;

			// IndicatorType is read only when Visible Signal is 1, and otherwise the indicator is
			// None. With the signal on, IndicatorType 1 means Desktop and any other value means
			// IconOnTaskbar.
			bool bIO = ((uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Visible Signal").GetPropertyValue("Value") == 1);
			if (bIO)
			{
				uint iIO = (uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "IndicatorType").GetPropertyValue("Value");
				if (iIO == 1) VisualIndicator = VisualIndicatorTypes.Desktop; else VisualIndicator = VisualIndicatorTypes.IconOnTaskbar;
			}
			else VisualIndicator = VisualIndicatorTypes.None;
			DisplayVisualIndicatorWhenNoSessionIsActive = ((uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Always Visible").GetPropertyValue("Value") == 1);			

			// The stored number is cast straight to the enum with no range check, so a number with
			// no named member still lands in the field and is written back unchanged.
			PlaySoundOption = (PlaySoundOptions) (uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Audible Signal").GetPropertyValue("Value");
			CompressionLevel = (CompressionLevels) (uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "CompressionType").GetPropertyValue("Value");
			InstallAcceleration = ((uint) m_oSiteSettings.GetEmbeddedProperty(oRA, "Use IDIS").GetPropertyValue("Value") == 1);

			m_cCompatibleDrivers.Clear();
			string[] oCompatibleDrivers = m_oSiteSettings.GetEmbeddedRegMultiStringList(oRA, "Video Drivers");
			if (oCompatibleDrivers != null) m_cCompatibleDrivers.AddRange(oCompatibleDrivers);
		}

		/// <summary>
		/// Writes back every field, including two values that Refresh never reads, Control Level
		/// and Enable RA. The component is looked up again here instead of reusing the one Refresh
		/// read.
		/// </summary>
		public void SaveSettings()
		{
			ManagementObject oRA = m_oSiteSettings.SMS_SCI_ClientComp(c_sSCIAgentName);

			// Flags is written only as 1 or 0, so a stored value other than 1 was read as disabled
			// and becomes 0 here.
			oRA.SetPropertyValue("Flags", (uint) ((Enabled) ? 1 : 0));

			// Inverted to match the read: true is written as 0.
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Allow Client Change", (UsersCannotChangePolicy) ? 0 : 1, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Disable Tools on XP", (DoNotInstallOnXPPlus) ? 1 : 0, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Manage RA", (ManageRemoteAssistanceSettings) ? 1 : 0, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Enforce RA and TS Settings", (OverrideRemoveAssistanceUserSettings) ? 1 : 0, "REG_DWORD", "");
			
			// Writes the current list contents, including any changes made through
			// PermittedViewers since the last refresh.
			m_oSiteSettings.SetEmbeddedRegMultiStringList(oRA, "PermittedViewers", m_cPermittedViewers);

			int iPermissionRequired = 0;
			// The Win98 limit is kept only when asking is on. Asking plus Win98 gives 2 and asking
			// alone gives 1. No asking gives 0, even if DisplayMessageOnWin98ClientsOnly is true.
			if (DisplayMessageToAskForPermissions) if (DisplayMessageOnWin98ClientsOnly) iPermissionRequired = 2; else iPermissionRequired = 1;
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Permission Required", iPermissionRequired, "REG_DWORD", "");
			
			// The level comes from the six permission flags through the RemoteControlAccessLevel
			// getter and is written as its number.
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Control Level", (int) RemoteControlAccessLevel, "REG_DWORD", "");

			m_oSiteSettings.SetEmbeddedProperty(oRA, "Allow Chat", (m_cRemoteAccessAllowed.ExchangeTextMessagesWithClient) ? 1 : 0, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Allow Reboot", (m_cRemoteAccessAllowed.RestartClientComputer) ? 1 : 0, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Allow Remote Execute", (m_cRemoteAccessAllowed.RunCommandsOnClientComputer) ? 1 : 0, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Allow File Transfer", (m_cRemoteAccessAllowed.TransferFilesToAndfromClientComputer) ? 1 : 0, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Allow View Configuration", (m_cRemoteAccessAllowed.ViewClientComputerConfiguration) ? 1 : 0, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Allow Takeover", (m_cRemoteAccessAllowed.ViewClientScreenAndControlKeyboardAndMouse) ? 1 : 0, "REG_DWORD", "");
			// FullControl writes Control 1 and View 1, RemoteViewing writes Control 0 and View 1,
			// and None writes 0 for both, which is how Refresh rebuilds the level. Enable RA
			// follows the View value.
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Allow RA Unsolicited Control", (RemoteAssistanceAccessLevel == RemoteAssistanceAccessLevels.FullControl)? 1 : 0, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Allow RA Unsolicited View", (RemoteAssistanceAccessLevel == RemoteAssistanceAccessLevels.None) ? 0 : 1, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Enable RA", (RemoteAssistanceAccessLevel == RemoteAssistanceAccessLevels.None) ? 0 : 1, "REG_DWORD", "");

			// None writes Visible Signal 0. IndicatorType is 1 only for Desktop, so None and
			// IconOnTaskbar both write 0 and only Visible Signal tells them apart on the next
			// read.
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Visible Signal", (VisualIndicator == VisualIndicatorTypes.None) ? 0 : 1, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oRA, "IndicatorType", (VisualIndicator == VisualIndicatorTypes.Desktop) ? 1 : 0, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Always Visible", (DisplayVisualIndicatorWhenNoSessionIsActive) ? 1 : 0, "REG_DWORD", "");
			
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Audible Signal", (int) PlaySoundOption, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oRA, "CompressionType", (int) CompressionLevel, "REG_DWORD", "");
			m_oSiteSettings.SetEmbeddedProperty(oRA, "Use IDIS", (InstallAcceleration ? 1 : 0), "REG_DWORD", "");
			
			m_oSiteSettings.SetEmbeddedRegMultiStringList(oRA, "Video Drivers", m_cCompatibleDrivers);

			// The component is put with the site settings' context, and AutoCommit is called only
			// after that.
			oRA.Put(new System.Management.PutOptions(m_oSiteSettings.Context));

			m_oSiteSettings.AutoCommit();
		}

		/// <summary>
		/// Derived, not stored: all six flags true give Full, all six false give None, and any mix
		/// gives Limited.
		/// </summary>
		public RemoteControlAccessLevels RemoteControlAccessLevel
		{
			get 
			{
				if (m_cRemoteAccessAllowed.ExchangeTextMessagesWithClient && 
					m_cRemoteAccessAllowed.RestartClientComputer && 
					m_cRemoteAccessAllowed.RunCommandsOnClientComputer &&
					m_cRemoteAccessAllowed.TransferFilesToAndfromClientComputer &&
					m_cRemoteAccessAllowed.ViewClientComputerConfiguration && 
					m_cRemoteAccessAllowed.ViewClientScreenAndControlKeyboardAndMouse == true) 
					return RemoteControlAccessLevels.Full;
				else if (!m_cRemoteAccessAllowed.ExchangeTextMessagesWithClient && 
					!m_cRemoteAccessAllowed.RestartClientComputer && 
					!m_cRemoteAccessAllowed.RunCommandsOnClientComputer &&
					!m_cRemoteAccessAllowed.TransferFilesToAndfromClientComputer &&
					!m_cRemoteAccessAllowed.ViewClientComputerConfiguration && 
					!m_cRemoteAccessAllowed.ViewClientScreenAndControlKeyboardAndMouse == true) 
					return RemoteControlAccessLevels.None;
				else return RemoteControlAccessLevels.Limited;
			}
			// Only Full and None change the flags. Setting Limited leaves them as they are, so if
			// all six are true the getter still returns Full afterwards.
			set
			{
				// Change the m_cRemoteAccessAllowed object to match the passed RemoteControlAccessLevel
				if (value == RemoteControlAccessLevels.Full)
				{
					m_cRemoteAccessAllowed.ExchangeTextMessagesWithClient = true;
					m_cRemoteAccessAllowed.RestartClientComputer = true;
					m_cRemoteAccessAllowed.RunCommandsOnClientComputer = true;
					m_cRemoteAccessAllowed.TransferFilesToAndfromClientComputer = true;
					m_cRemoteAccessAllowed.ViewClientComputerConfiguration = true;
					m_cRemoteAccessAllowed.ViewClientScreenAndControlKeyboardAndMouse = true;
				}
				else if (value == RemoteControlAccessLevels.None)
				{	
					m_cRemoteAccessAllowed.ExchangeTextMessagesWithClient = false;
					m_cRemoteAccessAllowed.RestartClientComputer = false;
					m_cRemoteAccessAllowed.RunCommandsOnClientComputer = false;
					m_cRemoteAccessAllowed.TransferFilesToAndfromClientComputer = false;
					m_cRemoteAccessAllowed.ViewClientComputerConfiguration = false;
					m_cRemoteAccessAllowed.ViewClientScreenAndControlKeyboardAndMouse = false;
				}
			}
		}
	}


	#region SMSRemoteAccessPermissions
	/// <summary>
	/// Plain flag holder handed out by reference through RemoteAccessAllowed. Its internal
	/// constructor keeps other assemblies from creating one, so each agent's own instance is the
	/// one its Refresh and Save use.
	/// </summary>
	public sealed class SMSRemoteAccessPermissions
	{
		public bool ViewClientScreenAndControlKeyboardAndMouse;
		public bool RunCommandsOnClientComputer;
		public bool TransferFilesToAndfromClientComputer;
		public bool RestartClientComputer;
		public bool ExchangeTextMessagesWithClient;
		public bool ViewClientComputerConfiguration;
		internal SMSRemoteAccessPermissions() { }
	}
	#endregion
}
