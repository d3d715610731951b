/*
 * Tests site settings: client agents, client push, software inventory name rules and discovery
 * methods. Each test opens the settings, checks seeded values, edits one or more components and
 * saves them with SaveSettings. It then opens the settings again and asserts both the changed
 * values and the untouched ones beside them. Schedules are compared by GetTokenString. Run counts
 * and component flags are read from the stored SMS_SCI_Component instances.
 */
using System;
using System.Linq;
using Xunit;
using Microsoft.SystemsManagementServer.Automation;

namespace Automation.Tests
{
	/// <summary>
	/// Client agents, client push and discovery: each change is saved and read back from a new
	/// session.
	/// </summary>
	public class AgentTests
	{
		/// <summary>
		/// Each call builds a fresh provider and settings object. That is why tests that assert
		/// stored values call it a second time instead of reusing their first object.
		/// </summary>
		private static SMSSiteSettings Open()
		{
			return Site.Connect().GetSiteSettings();
		}

		/// <summary>
		/// Shared by several tests. It is compared by GetTokenString rather than by reference,
		/// because the schedule read back is a different object.
		/// </summary>
		private static readonly SMSScheduleToken s_oDaily = new SMSScheduleToken_RecurInterval(IntervalTypes.Days, 1, new DateTime(2006, 1, 1, 2, 0, 0));

		[Fact]
		public void AdvertisedProgramsAgent()
		{
			SMSSoftwareDistributionClientAgent oAgent = Open().ClientAgents.AdvertisedPrograms;
			Assert.True(oAgent.Enabled);
			Assert.True(oAgent.NotificationOpensARP);
			Assert.Equal(new[] { 0, 3010 }, oAgent.SuccessReturnCodes);
			Assert.Empty(oAgent.LogoffReturnCodes);
			Assert.Empty(oAgent.ExecutionFailureRetryErrorCodes);
			Assert.Equal(CountdownSoundSettings.OnlyPlayWhenCountdownBeginsAndEnds, oAgent.CountdownSounds);
			oAgent.Enabled = false;
			oAgent.PolicyPollingInterval = 30;
			oAgent.NotificationOpensARP = false;
			oAgent.CountdownSounds = CountdownSoundSettings.PlayRepeatedlyDuringCountdown;
			oAgent.LogoffReturnCodes = new int[] { 1641 };
			oAgent.SaveSettings();

			SMSSoftwareDistributionClientAgent oAgain = Open().ClientAgents.AdvertisedPrograms;
			Assert.False(oAgain.Enabled);
			Assert.Equal(30, oAgain.PolicyPollingInterval);
			Assert.False(oAgain.NotificationOpensARP);
			Assert.Equal(CountdownSoundSettings.PlayRepeatedlyDuringCountdown, oAgain.CountdownSounds);
			Assert.Equal(new[] { 1641 }, oAgain.LogoffReturnCodes);
			// Asserted again to check that saving new logoff codes leaves the seeded success codes
			// unchanged.
			Assert.Equal(new[] { 0, 3010 }, oAgain.SuccessReturnCodes);
		}

		[Fact]
		public void InventoryAndMeteringAgents()
		{
			SMSClientAgents oAgents = Open().ClientAgents;
			SMSHardwareInventoryClientAgent oHardware = oAgents.HardwareInventory;
			Assert.Equal(250, oHardware.MaxCustomMIFSize);
			// The cast assumes the seeded inventory schedule is an interval token; the test
			// expects an interval of 7.
			Assert.Equal(7, ((SMSScheduleToken_RecurInterval) oHardware.InventorySchedule).Interval);
			oHardware.AdvancedClient_CollectIDMIFFiles = true;
			oHardware.LegacyClient_CollectNOIDMIFFiles = true;
			oHardware.InventorySchedule = s_oDaily;
			oHardware.SaveSettings();

			SMSSoftwareInventoryClientAgent oSoftware = oAgents.SoftwareInventory;
			Assert.Equal("*.exe", oSoftware.InventoriedFileTypes[0].Name);
			Assert.True(oSoftware.InventoriedFileTypes[0].InventoryAllClientHardDisks);
			oSoftware.ReportFileDetails = false;
			SMSInventoriedFileType oNewDlls = new SMSInventoriedFileType("*.dll", "C:\\Program Files", true, false, true);
			SMSCollectedFileType oBootIni = new SMSCollectedFileType("boot.ini", "C:\\", false, false, 100);
			// The chained assignment sets InventoryAllClientHardDisks to false on both new entries
			// after construction, whatever the constructors chose.
			oNewDlls.InventoryAllClientHardDisks = oBootIni.InventoryAllClientHardDisks = false;
			oSoftware.InventoriedFileTypes.Add(oNewDlls);
			oSoftware.CollectedFileTypes.Add(oBootIni);
			oSoftware.SaveSettings();

			SMSSoftwareMeteringClientAgent oMetering = oAgents.SoftwareMetering;
			Assert.NotNull(oMetering.DataCollectionSchedule);
			oMetering.DataCollectionSchedule = null;
			oMetering.SaveSettings();

			SMSClientAgents oAgain = Open().ClientAgents;
			Assert.True(oAgain.HardwareInventory.AdvancedClient_CollectIDMIFFiles);
			Assert.True(oAgain.HardwareInventory.LegacyClient_CollectNOIDMIFFiles);
			// Only the two MIF flags above were set, so this one must keep its seeded false value.
			Assert.False(oAgain.HardwareInventory.LegacyClient_CollectIDMIFFiles);
			Assert.Equal(s_oDaily.GetTokenString(), oAgain.HardwareInventory.InventorySchedule.GetTokenString());
			Assert.False(oAgain.SoftwareInventory.ReportFileDetails);
			Assert.True(oAgain.SoftwareInventory.ReportProductDetails);
			// Index 1, because the new entry is appended after the seeded *.exe entry at index 0.
			// The three flags checked here are the three booleans passed to the constructor, in
			// that order.
			SMSInventoriedFileType oDlls = oAgain.SoftwareInventory.InventoriedFileTypes[1];
			Assert.Equal("C:\\Program Files", oDlls.Path);
			Assert.True(oDlls.IncludeSubDirectories && !oDlls.ExcludeEncryptedAndCompressedFiles && oDlls.ExcludeFilesInWindowsDirectory);
			// The test expects no seeded collected file types, so the entry added above is first.
			Assert.Equal(100, oAgain.SoftwareInventory.CollectedFileTypes[0].MaxSize);
			Assert.Equal("C:\\", oAgain.SoftwareInventory.CollectedFileTypes[0].Path);
			// Setting one schedule to null must store no schedule, while the separate rules
			// download schedule stays set.
			Assert.Null(oAgain.SoftwareMetering.DataCollectionSchedule);
			Assert.NotNull(oAgain.SoftwareMetering.MeteringRulesDownloadSchedule);
		}

		[Fact]
		public void RemoteToolsAgent()
		{
			SMSRemoteToolsClientAgent oAgent = Open().ClientAgents.RemoteTools;
			Assert.Equal(RemoteControlAccessLevels.Full, oAgent.RemoteControlAccessLevel);
			Assert.Equal(VisualIndicatorTypes.IconOnTaskbar, oAgent.VisualIndicator);
			Assert.Equal(new[] { "CORP\\Helpdesk" }, oAgent.PermittedViewers.Cast<string>().ToArray());
			oAgent.RemoteAccessAllowed.RestartClientComputer = false;
			oAgent.VisualIndicator = VisualIndicatorTypes.Desktop;
			oAgent.RemoteAssistanceAccessLevel = RemoteAssistanceAccessLevels.RemoteViewing;
			oAgent.DisplayMessageOnWin98ClientsOnly = true;
			oAgent.UsersCannotChangePolicy = true;
			oAgent.PermittedViewers.Add("CORP\\Admins");
			oAgent.CompressionLevel = CompressionLevels.High;
			oAgent.SaveSettings();

			SMSRemoteToolsClientAgent oAgain = Open().ClientAgents.RemoteTools;
			// Only RestartClientComputer was turned off, yet the access level reads Limited
			// instead of Full. The level is derived from the individual permissions rather than
			// stored apart from them.
			Assert.Equal(RemoteControlAccessLevels.Limited, oAgain.RemoteControlAccessLevel);
			Assert.False(oAgain.RemoteAccessAllowed.RestartClientComputer);
			Assert.Equal(VisualIndicatorTypes.Desktop, oAgain.VisualIndicator);
			Assert.Equal(RemoteAssistanceAccessLevels.RemoteViewing, oAgain.RemoteAssistanceAccessLevel);
			// DisplayMessageToAskForPermissions was not set in this test; it is expected true
			// alongside the Win98 option that was.
			Assert.True(oAgain.DisplayMessageToAskForPermissions && oAgain.DisplayMessageOnWin98ClientsOnly);
			Assert.True(oAgain.UsersCannotChangePolicy);
			Assert.Equal(2, oAgain.PermittedViewers.Count);
			Assert.Equal(CompressionLevels.High, oAgain.CompressionLevel);
			Assert.Empty(oAgain.CompatibleDrivers);

			// Not saved: setting the level to None must at once clear the individual permissions,
			// and the level must read back None from them.
			oAgain.RemoteControlAccessLevel = RemoteControlAccessLevels.None;
			Assert.False(oAgain.RemoteAccessAllowed.ViewClientScreenAndControlKeyboardAndMouse);
			Assert.Equal(RemoteControlAccessLevels.None, oAgain.RemoteControlAccessLevel);
		}

		[Fact]
		public void SoftwareInventoryNames()
		{
			SMSSoftwareConversionRules oNames = Open().ClientAgents.SoftwareInventory.InventoryNames;
			SMSSoftwareConversionRule oRule = oNames.Create(ConversionRuleTypes.Manufacturer, "Example Corp", "EXAMPLE \"CORP\"");
			// The same rule is created a second time. Single then expects the duplicate not to add
			// a second entry.
			oNames.Create(ConversionRuleTypes.Manufacturer, "Example Corp", "EXAMPLE \"CORP\"");
			Assert.Single(oNames.Cast<SMSSoftwareConversionRule>(), r => r.DisplayName == "Example Corp");

			SMSSoftwareConversionRule oFound = oNames.Get(ConversionRuleTypes.Manufacturer, "Example Corp", "EXAMPLE \"CORP\"");
			Assert.Equal(ConversionRuleTypes.Manufacturer, oFound.ConversionType);
			// A rule with a different conversion type is not found. Here Get returns null rather
			// than throwing, unlike Queries.Get.
			Assert.Null(oNames.Get(ConversionRuleTypes.Product, "Example Corp", "EXAMPLE \"CORP\""));

			oFound.DisplayName = "Example Corporation";
			oFound.Save();
			Assert.NotNull(oNames.Get(ConversionRuleTypes.Manufacturer, "Example Corporation", "EXAMPLE \"CORP\""));
			// Delete is given the object from the first Create, which was never renamed. The test
			// still expects the renamed rule to go.
			oNames.Delete(oRule);
			Assert.Null(oNames.Get(ConversionRuleTypes.Manufacturer, "Example Corporation", "EXAMPLE \"CORP\""));
		}

		[Fact]
		public void ClientPushInstallation()
		{
			SMSClientPushInstallation oPush = Open().ClientInstallationMethods.ClientPushInstallation;
			Assert.False(oPush.Enabled);
			Assert.Equal(PushInstallationClientTypes.PlatformDependent, oPush.PushClientType);
			oPush.Enabled = true;
			oPush.InstallOnSiteSystems = true;
			oPush.InstallOnServers = false;
			oPush.PushClientType = PushInstallationClientTypes.AdvancedClient;
			oPush.SaveSettings();

			SMSClientPushInstallation oAgain = Open().ClientInstallationMethods.ClientPushInstallation;
			Assert.True(oAgain.Enabled);
			Assert.True(oAgain.InstallOnSiteSystems);
			Assert.False(oAgain.InstallOnServers);
			// Neither option was touched, so both must keep their seeded true values after the
			// save.
			Assert.True(oAgain.InstallOnWorkstations && oAgain.InstallOnDomainControllers);
			Assert.Equal(PushInstallationClientTypes.AdvancedClient, oAgain.PushClientType);
		}

		[Fact]
		public void WindowsDiscoveryAndHeartbeat()
		{
			// One settings object serves all three discovery methods below, and each is saved in
			// turn.
			SMSSiteSettings oSite = Open();
			SMSWindowsUserDiscovery oUsers = oSite.DiscoveryMethods.WindowsUserDiscovery;
			Assert.Equal(new[] { "CORP" }, oUsers.Domains.Cast<string>().ToArray());
			oUsers.Enabled = true;
			oUsers.Domains.Add("LAB");
			oUsers.PollingSchedule = s_oDaily;
			oUsers.RunNow = true;
			oUsers.SaveSettings();
			// RunNow is set and saved a second time, and Run Count later reads 2. Each save with
			// RunNow counts once; the group discovery, saved once, reads 1.
			oUsers.RunNow = true;
			oUsers.SaveSettings();
			SMSWindowsUserGroupDiscovery oGroups = oSite.DiscoveryMethods.WindowsUserGroupDiscovery;
			oGroups.Domains.Clear();
			oGroups.RunNow = true;
			oGroups.SaveSettings();
			SMSHeartbeatDiscovery oHeartbeat = oSite.DiscoveryMethods.HeartbeatDiscovery;
			Assert.True(oHeartbeat.Enabled);
			oHeartbeat.Enabled = false;
			oHeartbeat.Schedule = null;
			oHeartbeat.SaveSettings();

			SMSSiteSettings oAgain = Open();
			SMSWindowsUserDiscovery oUsersAgain = oAgain.DiscoveryMethods.WindowsUserDiscovery;
			Assert.True(oUsersAgain.Enabled);
			Assert.Equal(new[] { "CORP", "LAB" }, oUsersAgain.Domains.Cast<string>().ToArray());
			Assert.Equal(s_oDaily.GetTokenString(), oUsersAgain.PollingSchedule.GetTokenString());
			// Run Count is read from the embedded property of the stored component, not through
			// the library's discovery objects.
			Assert.Equal(2u, oAgain.GetEmbeddedProperty(oAgain.SMS_SCI_Component("SMS_NT_USER_DISCOVERY_AGENT"), "Run Count").GetPropertyValue("Value"));
			Assert.Equal(6u, oAgain.SMS_SCI_Component("SMS_NT_USER_DISCOVERY_AGENT").GetPropertyValue("Flag"));
			Assert.Empty(oAgain.DiscoveryMethods.WindowsUserGroupDiscovery.Domains);
			Assert.Equal(1u, oAgain.GetEmbeddedProperty(oAgain.SMS_SCI_Component("SMS_NT_USER_GROUP_DISCOVERY_AGENT"), "Run Count").GetPropertyValue("Value"));
			Assert.False(oAgain.DiscoveryMethods.HeartbeatDiscovery.Enabled);
			// Clearing the heartbeat schedule must store no schedule, not the seeded one.
			Assert.Null(oAgain.DiscoveryMethods.HeartbeatDiscovery.Schedule);
		}

		[Fact]
		public void ActiveDirectoryDiscovery()
		{
			SMSDiscoveryMethods oMethods = Open().DiscoveryMethods;
			// User discovery starts with no containers, so the container added below is at index 0
			// when read back.
			Assert.Equal(0, oMethods.ActiveDirectoryUserDiscovery.Containers.Count);
			SMSActiveDirectoryContainer oSeeded = oMethods.ActiveDirectorySystemDiscovery.Containers[0];
			Assert.True(oSeeded.Recursive);
			Assert.False(oSeeded.IncludeGroups);

			// Passed as false and true, and read back as Recursive false and IncludeGroups true.
			oMethods.ActiveDirectoryUserDiscovery.Containers.Add(new SMSActiveDirectoryContainer("LDAP://OU=Users,DC=corp,DC=example", false, true));
			oMethods.ActiveDirectoryUserDiscovery.Enabled = true;
			oMethods.ActiveDirectoryUserDiscovery.SaveSettings();
			oMethods.ActiveDirectorySystemDiscovery.RunNow = true;
			oMethods.ActiveDirectorySystemDiscovery.SaveSettings();
			oMethods.ActiveDirectorySystemGroupDiscovery.Containers.Add(new SMSActiveDirectoryContainer("LDAP://OU=Groups,DC=corp,DC=example", true, true));
			oMethods.ActiveDirectorySystemGroupDiscovery.PollingSchedule = s_oDaily;
			oMethods.ActiveDirectorySystemGroupDiscovery.SaveSettings();

			SMSSiteSettings oAgain = Open();
			SMSActiveDirectoryContainer oUsers = oAgain.DiscoveryMethods.ActiveDirectoryUserDiscovery.Containers[0];
			Assert.True(oAgain.DiscoveryMethods.ActiveDirectoryUserDiscovery.Enabled);
			Assert.False(oUsers.Recursive);
			Assert.True(oUsers.IncludeGroups);
			Assert.Equal(1u, oAgain.GetEmbeddedProperty(oAgain.SMS_SCI_Component("SMS_AD_SYSTEM_DISCOVERY_AGENT"), "Run Count").GetPropertyValue("Value"));
			// The seeded system container is looked up with a lower-case path. The group container
			// just below is checked in the case it was added with.
			Assert.True(oAgain.DiscoveryMethods.ActiveDirectorySystemDiscovery.Containers.Contains("ldap://dc=corp,dc=example"));
			Assert.True(oAgain.DiscoveryMethods.ActiveDirectorySystemGroupDiscovery.Containers.Contains("LDAP://OU=Groups,DC=corp,DC=example"));
			Assert.NotNull(oAgain.DiscoveryMethods.ActiveDirectorySystemGroupDiscovery.PollingSchedule);
		}

		[Fact]
		public void NetworkDiscovery()
		{
			SMSNetworkDiscovery oNetwork = Open().DiscoveryMethods.NetworkDiscovery;
			Assert.False(oNetwork.Enabled);
			Assert.Equal(NetworkDiscoveryTypes.Topology, oNetwork.DiscoveryType);
			// Subnets.Contains takes both address and mask; the seeded subnet is expected.
			Assert.True(oNetwork.Subnets.Contains("10.1.0.0", "255.255.0.0"));
			Assert.Equal(new[] { "public" }, oNetwork.SNMPCommunityNames.Cast<string>().ToArray());
			oNetwork.Enabled = true;
			oNetwork.DiscoveryType = NetworkDiscoveryTypes.TopologyAndClient;
			oNetwork.SlowNetwork = true;
			oNetwork.MaxSNMPHops = 3;
			// Appended after the seeded subnet, so it is read back at index 1 with its enabled
			// flag false.
			oNetwork.Subnets.Add(new SMSNetworkDiscoverySubnet(false, "10.9.0.0", "255.255.0.0"));
			oNetwork.Domains.Add(new SMSNetworkDiscoveryDomain(true, "CORP"));
			oNetwork.DHCPServers.Add("10.1.0.2");
			oNetwork.Schedules.Add(s_oDaily);
			oNetwork.Schedules.Add(new SMSScheduleToken_NonRecurring(new DateTime(2006, 2, 1, 3, 0, 0)));
			oNetwork.SaveSettings();

			SMSNetworkDiscovery oAgain = Open().DiscoveryMethods.NetworkDiscovery;
			Assert.True(oAgain.Enabled);
			Assert.Equal(NetworkDiscoveryTypes.TopologyAndClient, oAgain.DiscoveryType);
			Assert.True(oAgain.SlowNetwork);
			Assert.Equal(3, oAgain.MaxSNMPHops);
			Assert.False(oAgain.Subnets[1].Enabled);
			Assert.Equal("255.255.0.0", oAgain.Subnets[1].Mask);
			Assert.True(oAgain.Domains.Contains("CORP"));
			Assert.Equal(new[] { "10.1.0.2" }, oAgain.DHCPServers.Cast<string>().ToArray());
			// Two schedules were added and two come back, so the test expects no seeded schedules;
			// the second keeps its non-recurring type.
			Assert.Equal(2, oAgain.Schedules.Count);
			Assert.IsType<SMSScheduleToken_NonRecurring>(oAgain.Schedules[1]);
		}
	}
}
