/*
 * Checks the settings of the connected site ABC and that changes to them persist. Open makes a new
 * connection and a new SMSSiteSettings each time, so a value read through it shows what the site
 * stored, not the state of an earlier object. While auto-commit is on, some setters write at once,
 * such as the site definition properties and a site system's role flags. Boundaries, component
 * configurations and IIS ports need SaveSettings instead.
 */
using System;
using System.Linq;
using System.Management;
using Xunit;
using Microsoft.SystemsManagementServer.Automation;

namespace Automation.Tests
{
	/// <summary>
	/// Each test changes a setting, saves it and opens the settings again (a new session) to see
	/// what the site holds.
	/// </summary>
	public class SiteSettingsTests
	{
		private static SMSSiteSettings Open()
		{
			return Site.Connect().GetSiteSettings();
		}

		[Fact]
		public void OpenSiteSettings()
		{
			SMSSiteSettings oSite = Open();
			// These values describe the site the connection reaches, and the tests below depend on
			// them, such as ABC as the site code.
			Assert.Equal(SiteTypes.PrimarySite, oSite.SiteType);
			Assert.Equal("SMSSERVER", oSite.SiteServer);
			Assert.Equal("ABC", oSite.SiteCode);
			Assert.Equal("SQLBOX", oSite.SQLServer);
			Assert.Equal("SMS_ABC", oSite.SQLDatabase);
			Assert.Equal(1000, oSite.BuildNumber);
			Assert.Equal("3.0.1000.0", oSite.Version);
			Assert.Equal(SiteStatusValues.Active, oSite.Status);
			Assert.Equal("C:\\SMS", oSite.SiteInstallPath);
			// Only the prefix of the key is checked.
			Assert.StartsWith("0602", oSite.AddressPublicKey);
			// Passing a site code opens another site's settings, here the secondary site.
			Assert.Equal(SiteTypes.SecondarySite, Site.Connect().GetSiteSettings("SEC").SiteType);
		}

		[Fact]
		public void SiteDefinition()
		{
			SMSSiteSettings oSite = Open();
			Assert.Equal(SecurityModes.Standard, oSite.SecurityMode);
			// Assigning Standard throws ArgumentException even while the mode is already Standard;
			// the next line moves it to Advanced.
			Assert.Throws<ArgumentException>(() => oSite.SecurityMode = SecurityModes.Standard);
			oSite.SecurityMode = SecurityModes.Advanced;
			// A null parent code is stored as an empty string, as the readback shows.
			oSite.ParentSiteCode = null;
			oSite.Comment = "Head office";
			oSite.PublishIdentityToAD = true;
			oSite.DoNotAcceptUnsignedDataFromOldChildSites = true;
			oSite.RequireSecureKeyExchange = true;
			oSite.SignInventoryData = true;
			oSite.EncryptInventoryData = true;
			oSite.SiteName = "Head office site";

			// No save call is made: these setters write through immediately, which the new Open
			// confirms.
			SMSSiteSettings oAgain = Open();
			Assert.Equal(SecurityModes.Advanced, oAgain.SecurityMode);
			Assert.Equal("", oAgain.ParentSiteCode);
			Assert.Equal("Head office", oAgain.Comment);
			Assert.True(oAgain.PublishIdentityToAD);
			Assert.True(oAgain.DoNotAcceptUnsignedDataFromOldChildSites);
			// The unsigned-data flag is also checked in the raw embedded property, which holds
			// unsigned zero while the flag is true.
			Assert.Equal(0u, oAgain.GetEmbeddedProperty(oAgain.SMS_SCI_SiteDefinition, "Allow 2.0 child sites").GetPropertyValue("Value"));
			Assert.True(oAgain.RequireSecureKeyExchange);
			Assert.True(oAgain.SignInventoryData);
			Assert.True(oAgain.EncryptInventoryData);
			Assert.Equal("Head office site", oAgain.SiteName);
			// SecurityMode is not stored as an embedded property of the site definition, so
			// looking it up returns null.
			Assert.Null(oAgain.GetEmbeddedProperty(oAgain.SMS_SCI_SiteDefinition, "SecurityMode"));

			oAgain.ParentSiteCode = "TOP";
			Assert.Equal("TOP", Open().ParentSiteCode);
			// Setting the parent back to empty leaves the site without a parent for later tests,
			// since all tests share one site.
			oAgain.ParentSiteCode = "";
		}

		[Fact]
		public void OtherSites()
		{
			SMSSiteSettings oSite = Open();
			// Child and descending sites both list PR1 then SEC for this site.
			Assert.Equal(new[] { "PR1", "SEC" }, oSite.ChildSites.Select(s => s.SiteCode).ToArray());
			Assert.Equal(new[] { "PR1", "SEC" }, oSite.DescendingSites.Select(s => s.SiteCode).ToArray());
			// Assert.Single fails unless there is exactly one child primary site, and returns it.
			SMSSiteSettings oPrimary = Assert.Single(oSite.ChildPrimarySites);
			Assert.Equal("PR1", oPrimary.SiteCode);
			Assert.Equal("Branch primary site", oPrimary.Comment);
			Assert.Equal("PR1SQL", oPrimary.SQLServer);
			Assert.Equal("SMS_PR1", oPrimary.SQLDatabase);
			SMSSiteSettings oSecondary = Assert.Single(oSite.ChildSecondarySites);
			Assert.Equal("SECSERVER", oSecondary.SiteServer);
			// Seen from the secondary, the descending sites are ABC and PR1, without the secondary
			// itself, and it has no children of its own.
			Assert.Equal(new[] { "ABC", "PR1" }, oSecondary.DescendingSites.Select(s => s.SiteCode).ToArray());
			Assert.Empty(oSecondary.ChildSites);
			Assert.Equal("ABC", oSecondary.ParentSiteCode);
		}

		[Fact]
		public void ChangesWaitForCommitWhenAutoCommitIsOff()
		{
			SMSSiteSettings oSite = Open();
			string sComment = oSite.Comment;
			// With auto-commit off, setters change only this object until Commit.
			oSite.AutoCommitEnabled = false;
			oSite.Comment = "Not yet committed";
			Assert.Equal("Not yet committed", oSite.Comment);
			// A new Open still sees the old comment, so nothing has been written yet.
			Assert.Equal(sComment, Open().Comment);
			// Refresh throws away the uncommitted change and reloads the stored comment.
			oSite.Refresh();
			Assert.Equal(sComment, oSite.Comment);

			oSite.Comment = "Committed";
			// The second change is also held back until Commit writes it.
			Assert.Equal(sComment, Open().Comment);
			oSite.Commit();
			Assert.Equal("Committed", Open().Comment);
		}

		[Fact]
		public void SiteBoundaries()
		{
			SMSSiteBoundaries oBoundaries = Open().SiteBoundaries;
			Assert.Equal("10.1.0.0", oBoundaries.IPSubnets[0].Subnet);
			Assert.Equal("Default-First-Site-Name", oBoundaries.ADSites[0].ADSiteName);
			oBoundaries.IPSubnets.Add(new SMSSiteBoundaryIPSubnet("10.9.0.0"));
			// Adding a subnet that is already listed does not create a second entry; after saving,
			// the list holds two subnets, not three.
			oBoundaries.IPSubnets.Add(new SMSSiteBoundaryIPSubnet("10.1.0.0"));
			// Removal is by AD site name.
			oBoundaries.ADSites.Remove("Default-First-Site-Name");
			oBoundaries.SaveSettings();

			SMSSiteBoundaries oAgain = Open().SiteBoundaries;
			Assert.Equal(new[] { "10.1.0.0", "10.9.0.0" }, oAgain.IPSubnets.Cast<SMSSiteBoundaryIPSubnet>().Select(s => s.Subnet).ToArray());
			Assert.Equal(0, oAgain.ADSites.Count);
			// Clearing without saving and then calling RefreshSettings reloads the two stored
			// subnets, so unsaved changes are dropped.
			oBoundaries.IPSubnets.Clear();
			oBoundaries.RefreshSettings();
			Assert.Equal(2, oBoundaries.IPSubnets.Count);
		}

		[Fact]
		public void RoamingBoundaries()
		{
			SMSRoamingBoundaries oBoundaries = Open().RoamingBoundaries;
			Assert.True(oBoundaries.IPSubnets[0].LocalRoamingBoundary);
			Assert.Equal("10.3.0.254", oBoundaries.IPRanges[0].EndingIP);
			Assert.False(oBoundaries.IPRanges[0].LocalRoamingBoundary);
			oBoundaries.ADSites.Add(new SMSRoamingBoundaryADSite("Branch", false));
			// The last argument sets the local roaming flag, which reads back as true on the new
			// range.
			oBoundaries.IPRanges.Add(new SMSRoamingBoundaryIPRange("10.4.0.1", "10.4.0.9", true));
			oBoundaries.SaveSettings();

			SMSRoamingBoundaries oAgain = Open().RoamingBoundaries;
			Assert.Equal(1, oAgain.IPSubnets.Count);
			Assert.Equal("Branch", oAgain.ADSites[0].ADSiteName);
			Assert.False(oAgain.ADSites[0].LocalRoamingBoundary);
			// Contains matches a range by its starting and ending address.
			Assert.True(oAgain.IPRanges.Contains("10.4.0.1", "10.4.0.9"));
			// The new range sits at index 1, after the one already present.
			Assert.True(oAgain.IPRanges[1].LocalRoamingBoundary);
		}

		[Fact]
		public void SiteSystemsAndTheirRoles()
		{
			SMSSiteSettings oSite = Open();
			// Create stores the site system at once; a new Open lists it, and its display name is
			// the machine name.
			SMSSiteSystem oSystem = oSite.SiteSystems.Create(SiteSystemTypes.WindowsNTServer, "SYS1");
			Assert.Equal("SYS1", oSystem.DisplayName);
			Assert.Contains(Open().SiteSystems.Cast<SMSSiteSystem>(), s => s.MachineName == "SYS1");
			Assert.False(oSystem.IsDistributionPoint);

			// Each role flag is written when set, with no save call, as the next Open shows.
			oSystem.IsDistributionPoint = true;
			oSystem.IsManagementPoint = true;
			oSystem.IsReportingPoint = true;
			oSystem.IsServerLocatorPoint = true;
			oSystem.IsClientAccessPoint = true;
			SMSSiteSystem oListed = Open().SiteSystems.Cast<SMSSiteSystem>().Single(s => s.MachineName == "SYS1");
			Assert.True(oListed.IsDistributionPoint && oListed.IsManagementPoint && oListed.IsReportingPoint && oListed.IsServerLocatorPoint && oListed.IsClientAccessPoint);
			// The distribution point role links back to the site system it runs on.
			Assert.Equal("SYS1", oListed.DistributionPoint.SiteSystem.MachineName);

			oListed.IsManagementPoint = false;
			Assert.False(Open().SiteSystems.Cast<SMSSiteSystem>().Single(s => s.MachineName == "SYS1").IsManagementPoint);
			// Deleting the site system also removes its distribution point role.
			oSite.SiteSystems.Delete(oListed);
			SMSSiteSettings oAgain = Open();
			Assert.DoesNotContain(oAgain.SiteSystems.Cast<SMSSiteSystem>(), s => s.MachineName == "SYS1");
			Assert.DoesNotContain(oAgain.DistributionPoints.Cast<SMSDistributionPoint>(), p => p.MachineName == "SYS1");
		}

		[Fact]
		public void RolesCreateListAndDelete()
		{
			SMSSiteSettings oSite = Open();
			// For a share, the machine name is taken from the path while DisplayName keeps the
			// whole path.
			SMSDistributionPoint oPoint = oSite.DistributionPoints.Create(SiteSystemTypes.WindowsNTShare, "\\\\FILES\\dp$");
			oPoint.BITSEnabled = true;
			SMSClientAccessPoint oAccessPoint = oSite.ClientAccessPoints.Create(SiteSystemTypes.WindowsNTServer, "CAP1");
			SMSServerLocatorPoint oLocator = oSite.ServerLocatorPoints.Create("SLP1");
			// The arguments are server name, report folder, protocol and port, each checked after
			// reopening.
			SMSReportingPoint oReporting = oSite.ReportingPoints.Create("RP1", "Reports", TransferProtocols.HTTPS, 443);
			SMSManagementPoint oManagement = oSite.ManagementPoints.Create("MP1");

			SMSSiteSettings oAgain = Open();
			SMSDistributionPoint oListedPoint = oAgain.DistributionPoints.Cast<SMSDistributionPoint>().Single(p => p.MachineName == "FILES");
			Assert.Equal("\\\\FILES\\dp$", oListedPoint.DisplayName);
			Assert.Equal(SiteSystemTypes.WindowsNTShare, oListedPoint.SiteSystemType);
			Assert.True(oListedPoint.BITSEnabled);
			Assert.Contains(oAgain.ClientAccessPoints.Cast<SMSClientAccessPoint>(), p => p.MachineName == "CAP1");
			Assert.Equal("SLP1", oAgain.ServerLocatorPoints.Cast<SMSServerLocatorPoint>().Single(p => p.MachineName == "SLP1").SiteSystem.MachineName);
			SMSReportingPoint oListedReporting = oAgain.ReportingPoints.Cast<SMSReportingPoint>().Single(p => p.MachineName == "RP1");
			Assert.Equal("Reports", oListedReporting.ReportFolder);
			Assert.Equal(443, oListedReporting.Port);
			Assert.Equal(TransferProtocols.HTTPS, oListedReporting.Protocol);
			Assert.Contains(oAgain.ManagementPoints.Cast<SMSManagementPoint>(), p => p.MachineName == "MP1");

			// Deletes go through the first settings object, using the roles it created.
			oSite.DistributionPoints.Delete(oPoint);
			oSite.ClientAccessPoints.Delete(oAccessPoint);
			oSite.ServerLocatorPoints.Delete(oLocator);
			oSite.ReportingPoints.Delete(oReporting);
			oSite.ManagementPoints.Delete(oManagement);
			SMSSiteSettings oLast = Open();
			Assert.DoesNotContain(oLast.DistributionPoints.Cast<SMSDistributionPoint>(), p => p.MachineName == "FILES");
			Assert.DoesNotContain(oLast.ClientAccessPoints.Cast<SMSClientAccessPoint>(), p => p.MachineName == "CAP1");
			Assert.DoesNotContain(oLast.ServerLocatorPoints.Cast<SMSServerLocatorPoint>(), p => p.MachineName == "SLP1");
			Assert.DoesNotContain(oLast.ReportingPoints.Cast<SMSReportingPoint>(), p => p.MachineName == "RP1");
			Assert.DoesNotContain(oLast.ManagementPoints.Cast<SMSManagementPoint>(), p => p.MachineName == "MP1");
			// Deleting the management point role leaves MP1 in place as a site system.
			Assert.Contains(oLast.SiteSystems.Cast<SMSSiteSystem>(), s => s.MachineName == "MP1");
		}

		[Fact]
		public void ComponentConfigurations()
		{
			SMSComponentConfigurations oConfigurations = Open().ComponentConfigurations;
			SMSSoftwareDistributionComponentConfiguration oDistribution = oConfigurations.SoftwareDistribution;
			Assert.Equal("D:\\Packages", oDistribution.StoredPackageLocation);
			Assert.True(oDistribution.SendPackageFromNearestSite);
			Assert.Equal(10, oDistribution.CAPNumRetries);
			oDistribution.MaxConcurrentNumberOfPackages = 5;
			oDistribution.SendPackageFromNearestSite = false;
			oDistribution.CAPRetryDelay = 90;
			// Each component configuration is saved on its own with SaveSettings.
			oDistribution.SaveSettings();

			SMSStatusReportingComponentConfiguration oStatus = oConfigurations.StatusReporting;
			Assert.Equal(StatusReportingLevels.AllMilestones, oStatus.ServerReportingLevel);
			Assert.False(oStatus.ServerReportDetailsOnFailure);
			Assert.Equal(StatusReportingLevels.ErrorAndWarningMilestones, oStatus.ServerLoggingLevel);
			Assert.True(oStatus.ServerLogDetailsOnFailure);
			Assert.Equal(StatusReportingLevels.ErrorMilestones, oStatus.ClientLoggingLevel);
			oStatus.ServerReportingLevel = StatusReportingLevels.AllMilestonesAndAllDetails;
			oStatus.ClientReportingLevel = StatusReportingLevels.None;
			oStatus.SaveSettings();

			SMSDataProcessingAndStorageComponentConfiguration oData = oConfigurations.DataProcessingAndStorage;
			Assert.True(oData.CreateStatusMessageWhenFull);
			oData.PercentageFullForStatusMessage = 90;
			oData.SaveSettings();

			SMSComponentConfigurations oAgain = Open().ComponentConfigurations;
			Assert.Equal(5, oAgain.SoftwareDistribution.MaxConcurrentNumberOfPackages);
			Assert.False(oAgain.SoftwareDistribution.SendPackageFromNearestSite);
			Assert.Equal(90, oAgain.SoftwareDistribution.CAPRetryDelay);
			Assert.Equal(StatusReportingLevels.AllMilestonesAndAllDetails, oAgain.StatusReporting.ServerReportingLevel);
			// The details-on-failure flags were not set directly: after the levels change, the
			// server's flag reads back true and the client's false.
			Assert.True(oAgain.StatusReporting.ServerReportDetailsOnFailure);
			Assert.Equal(StatusReportingLevels.None, oAgain.StatusReporting.ClientReportingLevel);
			Assert.False(oAgain.StatusReporting.ClientReportDetailsOnFailure);
			Assert.Equal(90, oAgain.DataProcessingAndStorage.PercentageFullForStatusMessage);
		}

		[Fact]
		public void DefaultManagementPoint()
		{
			SMSSiteSettings oSite = Open();
			SMSManagementPointComponentConfiguration oConfiguration = oSite.ComponentConfigurations.ManagementPoint;
			Assert.Equal(DefaultMPTypes.MPServer, oConfiguration.DefaultMPType);
			Assert.Equal("SMSSERVER", oConfiguration.DefaultMPSystem.MachineName);

			// Setting only an address switches the default type to NLB and leaves the server's
			// MPDefault value at zero.
			oConfiguration.DefaultMPNLBAddress = "10.0.0.5";
			oConfiguration.SaveSettings();
			SMSSiteSettings oAgain = Open();
			Assert.Equal(DefaultMPTypes.NLB, oAgain.ComponentConfigurations.ManagementPoint.DefaultMPType);
			Assert.Equal("10.0.0.5", oAgain.ComponentConfigurations.ManagementPoint.DefaultMPNLBAddress);
			SMSManagementPoint oServer = oAgain.ManagementPoints.Cast<SMSManagementPoint>().Single(p => p.MachineName == "SMSSERVER");
			// MPDefault is read from the raw management point object, found by its WMI path.
			Assert.Equal(0u, oAgain.GetEmbeddedProperty(oAgain.Connection.GetObject(oServer.WMIRelPath), "MPDefault").GetPropertyValue("Value"));

			// Assigning a management point as the default sets its MPDefault to one and the type
			// back to MPServer.
			oConfiguration.DefaultMPSystem = oServer;
			oConfiguration.SaveSettings();
			Assert.Equal(1u, oAgain.GetEmbeddedProperty(oAgain.Connection.GetObject(oServer.WMIRelPath), "MPDefault").GetPropertyValue("Value"));
			Assert.Equal(DefaultMPTypes.MPServer, Open().ComponentConfigurations.ManagementPoint.DefaultMPType);

			// NLB with an empty address is accepted when assigned but rejected with
			// ArgumentException on SaveSettings.
			oConfiguration.DefaultMPType = DefaultMPTypes.NLB;
			oConfiguration.DefaultMPNLBAddress = "";
			Assert.Throws<ArgumentException>(() => oConfiguration.SaveSettings());
		}

		[Fact]
		public void IISPortsOfTheManagementPoint()
		{
			SMSIISPorts oPorts = Open().IISPorts;
			// Ports are listed in order with their descriptions, and the indexer looks a port up
			// by its number.
			Assert.Equal(new[] { "80", "443" }, oPorts.Cast<SMSIISPort>().Select(p => p.Description).ToArray());
			Assert.Equal(80, oPorts.PreferedPort);
			Assert.Equal("443", oPorts[443].Description);

			oPorts.Clear();
			oPorts.Add(new SMSIISPort(8080, ""));
			// The preferred port is set to one no longer in the list; after saving, it reads back
			// as 8080, the only port.
			oPorts.PreferedPort = 443;
			oPorts.SaveSettings();
			SMSIISPorts oAgain = Open().IISPorts;
			SMSIISPort oPort = Assert.Single(oAgain.Cast<SMSIISPort>());
			Assert.Equal(8080, oPort.Port);
			Assert.Equal("", oPort.Description);
			Assert.Equal(8080, oAgain.PreferedPort);

			oAgain.Add(new SMSIISPort(443, "Secure"));
			// Adding the same port again keeps only the first entry, as the descriptions after
			// save and refresh show.
			oAgain.Add(new SMSIISPort(443, "Twice"));
			oAgain.PreferedPort = 443;
			oAgain.SaveSettings();
			oAgain.RefreshSettings();
			Assert.Equal(new[] { "", "Secure" }, oAgain.Cast<SMSIISPort>().Select(p => p.Description).ToArray());
			Assert.Equal(443, oAgain.PreferedPort);
		}
	}
}
