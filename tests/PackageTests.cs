/*
 * Covers packages and what hangs off them: package properties, programs, access accounts and
 * distribution points, all against a live provider. Most tests save through the object model and
 * read back through Get or enumeration. Where the stored form differs from what the API shows, the
 * test reads the raw WMI object through oProvider.Connection. Those raw checks pin how the API
 * translates values, such as the sender behind PreferredAddressType and the flag written for an
 * empty source path. Each test builds its own package, so none depends on another's order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Xunit;
using Microsoft.SystemsManagementServer.Automation;

namespace Automation.Tests
{
	public class PackageTests
	{
		[Fact]
		public void CreateEditAndSaveAPackage()
		{
			SMSProvider oProvider = Site.Connect();
			SMSPackage oPackage = oProvider.Packages.Create("Office");
			oPackage.Version = "11";
			oPackage.Manufacturer = "Example";
			// The verbatim string keeps the UNC backslashes literal.
			oPackage.PkgSourcePath = @"\\SRC\office";
			oPackage.UseCompressedSource = true;
			oPackage.ShareType = PackageShareTypes.CustomShare;
			oPackage.ShareName = "office$";
			oPackage.Priority = PackagePriorityLevels.High;
			oPackage.ForcedDisconnectEnabled = true;
			oPackage.ForcedDisconnectDelay = 10;
			oPackage.UseCustomMIFSettings = true;
			oPackage.MIFName = "Office";
			oPackage.RefreshSchedule = new SMSScheduleToken_RecurInterval(IntervalTypes.Days, 7, new DateTime(2006, 1, 1, 2, 0, 0));
			oPackage.Save();

			SMSPackage oLoaded = oProvider.Packages.Get(oPackage.PackageID);
			Assert.Equal("Office", oLoaded.Name);
			Assert.Equal("Example", oLoaded.Manufacturer);
			Assert.True(oLoaded.UseCompressedSource);
			Assert.Equal(PackageShareTypes.CustomShare, oLoaded.ShareType);
			Assert.Equal("office$", oLoaded.ShareName);
			Assert.Equal(PackagePriorityLevels.High, oLoaded.Priority);
			Assert.True(oLoaded.ForcedDisconnectEnabled);
			Assert.Equal(10, oLoaded.ForcedDisconnectDelay);
			Assert.True(oLoaded.UseCustomMIFSettings);
			Assert.Equal("Office", oLoaded.MIFName);
			// SourceSite was never set; it reads back as the provider's site code ABC.
			Assert.Equal("ABC", oLoaded.SourceSite);
			SMSScheduleToken_RecurInterval oSchedule = Assert.IsType<SMSScheduleToken_RecurInterval>(oLoaded.RefreshSchedule);
			Assert.Equal(7, oSchedule.Interval);

			oLoaded.UseCustomMIFSettings = false;
			// Saving an empty source path leaves PkgSourceFlag 1 on the raw SMS_Package; the
			// literal is 1u because the boxed value is a uint, and a boxed int would not compare
			// equal.
			oLoaded.PkgSourcePath = "";
			oLoaded.Save();
			Assert.False(oProvider.Packages.Get(oPackage.PackageID).UseCustomMIFSettings);
			Assert.Equal(1u, oProvider.Connection.GetObject("SMS_Package.PackageID=\"" + oPackage.PackageID + "\"").GetPropertyValue("PkgSourceFlag"));
		}

		[Fact]
		public void GetListAndDeletePackages()
		{
			SMSProvider oProvider = Site.Connect();
			SMSPackage oPackage = oProvider.Packages.Create("To delete");

			Assert.Equal("To delete", oProvider.Packages.Get(oPackage.PackageID).Name);
			Assert.Contains(oProvider.Packages.Cast<SMSPackage>().ToList(), p => p.PackageID == oPackage.PackageID);
			oProvider.Packages.Delete(oPackage);
			Assert.DoesNotContain(oProvider.Packages.Cast<SMSPackage>().ToList(), p => p.PackageID == oPackage.PackageID);
			Assert.Throws<ManagementException>(() => oProvider.Packages.Get(oPackage.PackageID));
		}

		[Fact]
		public void AsynchronousRASSenderSurvivesSave()
		{
			SMSProvider oProvider = Site.Connect();
			SMSPackage oPackage = oProvider.Packages.Create("Over RAS");
			// The API takes the enum name as a string, but the raw property holds
			// SMS_ASYNC_RAS_SENDER, so the property has to translate both ways for Get to return
			// the name again.
			oPackage.PreferredAddressType = AddressTypes.AsynchronousRAS.ToString();
			oPackage.Save();

			Assert.Equal("AsynchronousRAS", oProvider.Packages.Get(oPackage.PackageID).PreferredAddressType);
			Assert.Equal("SMS_ASYNC_RAS_SENDER", oProvider.Connection.GetObject("SMS_Package.PackageID=\"" + oPackage.PackageID + "\"").GetPropertyValue("PreferredAddressType"));
		}

		[Fact]
		public void ListedPackageKeepsANewRefreshSchedule()
		{
			SMSProvider oProvider = Site.Connect();
			SMSPackage oPackage = oProvider.Packages.Create("Refreshed");
			oPackage.RefreshSchedule = new SMSScheduleToken_RecurInterval(IntervalTypes.Days, 1);
			oPackage.Save();

			// Loaded by enumeration and given a new schedule; the Get below must show hourly
			// replacing daily, so saving a listed object writes its schedule.
			SMSPackage oListed = oProvider.Packages.Cast<SMSPackage>().ToList().Find(p => p.PackageID == oPackage.PackageID);
			oListed.RefreshSchedule = new SMSScheduleToken_RecurInterval(IntervalTypes.Hours, 6);
			oListed.Save();

			SMSScheduleToken_RecurInterval oSchedule = (SMSScheduleToken_RecurInterval) oProvider.Packages.Get(oPackage.PackageID).RefreshSchedule;
			Assert.Equal(IntervalTypes.Hours, oSchedule.IntervalType);
			Assert.Equal(6, oSchedule.Interval);
		}

		[Fact]
		public void UpdateDistributionPointsRefreshesThem()
		{
			SMSProvider oProvider = Site.Connect();
			SMSPackage oPackage = oProvider.Packages.Create("Distributed");
			oPackage.DistributionPoints.Add(oProvider.GetSiteSettings().DistributionPoints.Cast<SMSDistributionPoint>().ToList()[0]);
			// Time read right after the DP is added, before the refresh.
			DateTime dtBefore = oPackage.DistributionPoints.Cast<SMSPackageDistributionPoint>().ToList()[0].LastRefreshTime;

			oPackage.UpdateDistributionPoints();

			DateTime dtAfter = oPackage.DistributionPoints.Cast<SMSPackageDistributionPoint>().ToList()[0].LastRefreshTime;
			// The refresh must move LastRefreshTime forward and to within five minutes of the
			// local clock, since the comparison uses DateTime.Now.
			Assert.True(dtAfter > dtBefore);
			Assert.True(dtAfter > DateTime.Now.AddMinutes(-5));
		}

		[Fact]
		public void CreateEditGetListAndDeletePrograms()
		{
			SMSProvider oProvider = Site.Connect();
			SMSPackage oPackage = oProvider.Packages.Create("With programs");
			SMSProgram oSetup = oPackage.Programs.Create("Setup", "setup.exe");
			// A name with a backslash and double quotes checks that Get, listing and Delete all
			// handle such a name given as the same raw string.
			SMSProgram oPatch = oPackage.Programs.Create("Tools\\Patch \"quiet\"", "patch.exe /q");
			oPatch.Comment = "After setup";
			oPatch.RunMode = ProgramRunModes.Hidden;
			oPatch.AfterRunningFlag = ProgramAfterRunningFlags.SMSReboots;
			oPatch.WhenAssignedToComputer = ProgramRunAssignments.RunForEveryUser;
			oPatch.ProgramEnabled = false;
			oPatch.RemovalKey = "Patch";
			// Depends on another program in the same package; the reload returns it as a program
			// object named Setup.
			oPatch.DependentProgram = oSetup;
			oPatch.SupportedOperatingSystems.Add(SMSSupportedPlatform.AllWin2000);
			oPatch.SupportedOperatingSystems.Add(SMSSupportedPlatform.Allx64Vista);
			oPatch.Save();

			SMSProgram oLoaded = oPackage.Programs.Get("Tools\\Patch \"quiet\"");
			Assert.Equal("patch.exe /q", oLoaded.CommandLine);
			Assert.Equal("After setup", oLoaded.Comment);
			Assert.Equal(ProgramRunModes.Hidden, oLoaded.RunMode);
			Assert.Equal(ProgramAfterRunningFlags.SMSReboots, oLoaded.AfterRunningFlag);
			Assert.Equal(ProgramRunAssignments.RunForEveryUser, oLoaded.WhenAssignedToComputer);
			// UserRequirements was never set, yet it reads back OnlyRunWhenUserLoggedOn as a new
			// program's default.
			Assert.Equal(UserRequirementsFlags.OnlyRunWhenUserLoggedOn, oLoaded.UserRequirements);
			Assert.False(oLoaded.ProgramEnabled);
			Assert.Equal("Patch", oLoaded.RemovalKey);
			Assert.Equal("Setup", oLoaded.DependentProgram.ProgramName);
			Assert.Equal(2, oLoaded.SupportedOperatingSystems.Count);
			Assert.True(oLoaded.SupportedOperatingSystems.Contains(SMSSupportedPlatform.Allx64Vista));

			// The test does not rely on listing order; names are sorted before the comparison.
			Assert.Equal(new[] { "Setup", "Tools\\Patch \"quiet\"" }, oPackage.Programs.Cast<SMSProgram>().ToList().ConvertAll(p => p.ProgramName).OrderBy(s => s).ToArray());
			oPackage.Programs.Delete(oLoaded);
			// Delete removes only the patch, so the setup program remains.
			Assert.Single(oPackage.Programs.Cast<SMSProgram>().ToList());
			Assert.Throws<ManagementException>(() => oPackage.Programs.Get("Tools\\Patch \"quiet\""));
		}

		[Fact]
		public void ProgramFlagsKeepEachOther()
		{
			SMSProgram oProgram = Site.Connect().Packages.Create("Flags").Programs.Create("Run", "run.exe");
			oProgram.RunMode = ProgramRunModes.Minimized;
			// The second RunMode must replace the first one's bits rather than add to them, and
			// each setter must keep the others' bits; ProgramFlags is checked as one combined
			// mask.
			oProgram.RunMode = ProgramRunModes.Maximized;
			oProgram.UserRequirements = UserRequirementsFlags.OnlyRunWhenUserLoggedOff;
			oProgram.AlwaysRunDependentProgram = true;
			oProgram.AllowUserToInteractWithProgram = false;
			Assert.Equal(ProgramRunModes.Maximized, oProgram.RunMode);
			Assert.Equal(UserRequirementsFlags.OnlyRunWhenUserLoggedOff, oProgram.UserRequirements);
			Assert.Equal(0x280 | 0x2000 | 0x20000 | 0x800000, oProgram.ProgramFlags);

			// Clearing these three settings must clear only their own bits, so the expected mask
			// keeps two of its four parts.
			oProgram.RemovalKey = "";
			oProgram.AlwaysRunDependentProgram = false;
			oProgram.RunMode = ProgramRunModes.Normal;
			Assert.Equal(0x2000 | 0x20000, oProgram.ProgramFlags);
		}

		[Fact]
		public void ProgramWhoseDependencyPackageIsGoneListsWithoutIt()
		{
			SMSProvider oProvider = Site.Connect();
			SMSPackage oBase = oProvider.Packages.Create("Base");
			SMSProgram oBaseProgram = oBase.Programs.Create("Base setup", "base.exe");
			SMSPackage oPackage = oProvider.Packages.Create("Addon");
			SMSProgram oProgram = oPackage.Programs.Create("Addon setup", "addon.exe");
			oProgram.DependentProgram = oBaseProgram;
			oProgram.Save();

			// Deleting the base package removes the program the addon depends on.
			oProvider.Packages.Delete(oBase);

			// Listing the addon's programs must still work, with the broken dependency read as
			// null rather than throwing.
			SMSProgram oListed = oPackage.Programs.Cast<SMSProgram>().ToList()[0];
			Assert.Equal("Addon setup", oListed.ProgramName);
			Assert.Null(oListed.DependentProgram);
		}

		[Fact]
		public void AccessAccountsAddListChangeAndRemove()
		{
			SMSProvider oProvider = Site.Connect();
			SMSPackage oPackage = oProvider.Packages.Create("Shared");
			// Accounts are given as DOMAIN\name, and the domain is required, as the next test
			// shows.
			SMSPackageAccessAccount oAccount = oPackage.AccessAccounts.Add("CORP\\alice", AccessAccountTypes.User, AccessAccountRights.Read);
			oPackage.AccessAccounts.Add("CORP\\Helpdesk", AccessAccountTypes.Group, AccessAccountRights.FullControl);
			Assert.Equal("CORP\\alice", oAccount.Account);

			List<SMSPackageAccessAccount> alAccounts = oPackage.AccessAccounts.Cast<SMSPackageAccessAccount>().ToList();
			SMSPackageAccessAccount oUser = alAccounts.Find(a => a.Account == "CORP\\alice");
			SMSPackageAccessAccount oGroup = alAccounts.Find(a => a.Account == "CORP\\Helpdesk");
			Assert.Equal(AccessAccountTypes.User, oUser.Type);
			Assert.Equal(AccessAccountRights.Read, oUser.Rights);
			Assert.Equal(AccessAccountTypes.Group, oGroup.Type);
			// Pins the exact raw UserName text that the save writes for the user account row.
			Assert.Equal("[\"Display=CORP\\alice\",\"AccountType=user\"]MSWNET:[\"SMS_SITE=ABC\"]CORP\\user=alice\\",
				oProvider.Connection.ExecuteQuery("SELECT * FROM SMS_PackageAccessByUsers WHERE PackageID=\"" + oPackage.PackageID + "\" AND Access=101").Cast<ManagementObject>().First().GetPropertyValue("UserName"));

			// Changing Rights on a listed account takes effect with no Save call; listing again
			// shows Change.
			oUser.Rights = AccessAccountRights.Change;
			Assert.Equal(AccessAccountRights.Change, oPackage.AccessAccounts.Cast<SMSPackageAccessAccount>().ToList().Find(a => a.Account == "CORP\\alice").Rights);
			oPackage.AccessAccounts.Remove(oUser);
			Assert.Single(oPackage.AccessAccounts.Cast<SMSPackageAccessAccount>().ToList());

			// Guest rights were never set and read NoAccess. Setting user rights twice leaves one
			// generic entry, so the list holds the group plus that entry, two in all.
			Assert.Equal(AccessAccountRights.NoAccess, oPackage.AccessAccounts.GenericGuestsRights);
			oPackage.AccessAccounts.GenericUsersRights = AccessAccountRights.Read;
			oPackage.AccessAccounts.GenericUsersRights = AccessAccountRights.Change;
			Assert.Equal(AccessAccountRights.Change, oPackage.AccessAccounts.GenericUsersRights);
			Assert.Equal(2, oPackage.AccessAccounts.Cast<SMSPackageAccessAccount>().ToList().Count);
		}

		[Fact]
		public void AnAccessAccountNeedsADomain()
		{
			SMSPackage oPackage = Site.Connect().Packages.Create("No domain");
			// An account with no DOMAIN\ part throws IndexOutOfRangeException instead of a
			// validation error.
			Assert.Throws<IndexOutOfRangeException>(() => oPackage.AccessAccounts.Add("alice", AccessAccountTypes.User, AccessAccountRights.Read));
		}

		[Fact]
		public void PackageDistributionPointsAddListAndRemove()
		{
			SMSProvider oProvider = Site.Connect();
			SMSDistributionPoint oPoint = oProvider.GetSiteSettings().DistributionPoints.Cast<SMSDistributionPoint>().ToList()[0];
			SMSPackage oPackage = oProvider.Packages.Create("On a DP");
			oPackage.DistributionPoints.Add(oPoint);

			// The listed entry takes its site code, site name and NAL path from the site's DP and
			// links back to the SMSSERVER machine.
			SMSPackageDistributionPoint oListed = Assert.Single(oPackage.DistributionPoints.Cast<SMSPackageDistributionPoint>().ToList());
			Assert.Equal("ABC", oListed.SiteCode);
			Assert.Equal(oPoint.OwnerSite.SiteName, oListed.SiteName);
			Assert.Equal(oPoint.NALPath, oListed.ServerNalPath);
			Assert.Equal("SMSSERVER", oListed.DistributionPoint.MachineName);

			oPackage.DistributionPoints.Remove(oListed);
			// After Remove the package is on no distribution point.
			Assert.Empty(oPackage.DistributionPoints.Cast<SMSPackageDistributionPoint>().ToList());
		}
	}
}
