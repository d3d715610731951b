/*
 * Drives report, dashboard and metering-rule objects through a provider from Site.Connect, all
 * against the one connected site. Each test creates an object with its collection's Create,
 * changes properties and calls Save. It then reads the object again by ID with Get, so the
 * assertions check what was stored rather than the local instance. Listing goes through Cast so
 * LINQ can search the collection by ID, and after Delete a Get by the same ID is expected to throw
 * ManagementException.
 */
using System;
using System.Linq;
using System.Management;
using Xunit;
using Microsoft.SystemsManagementServer.Automation;

namespace Automation.Tests
{
	public class ReportTests
	{
		[Fact]
		public void ReportsCreateEditGetListAndDelete()
		{
			SMSProvider oProvider = Site.Connect();
			// This report is created only so the second one has a real ReportID to link to.
			SMSReport oTarget = oProvider.Reports.Create("Computer details", "Hardware", "select * from v_R_System");
			SMSReport oReport = oProvider.Reports.Create("Computers", "Hardware", "select Name0 from v_R_System");
			oReport.Comment = "Every computer";
			oReport.RefreshReportAutomatically = true;
			oReport.RefreshInterval = 30;
			oReport.ProvideChartForReport = true;
			oReport.ChartType = ReportChartTypes.Pie;
			oReport.XAxisColumn = 2;
			oReport.LinkType = ReportLinkTypes.LinkToReport;
			oReport.LinkedReportID = oTarget.ReportID;
			// Columns go in as 1 then 3 and must come back in that order, as the array comparison
			// in the readback checks.
			oReport.LinkedReportColumns = new int[] { 1, 3 };
			oReport.Save();

			SMSReport oLoaded = oProvider.Reports.Get(oReport.ReportID);
			Assert.Equal("Computers", oLoaded.Name);
			Assert.Equal("Every computer", oLoaded.Comment);
			Assert.Equal("select Name0 from v_R_System", oLoaded.SQLQuery);
			Assert.True(oLoaded.RefreshReportAutomatically);
			Assert.Equal(30, oLoaded.RefreshInterval);
			Assert.True(oLoaded.ProvideChartForReport);
			Assert.Equal(ReportChartTypes.Pie, oLoaded.ChartType);
			Assert.Equal(2, oLoaded.XAxisColumn);
			Assert.Equal(ReportLinkTypes.LinkToReport, oLoaded.LinkType);
			Assert.Equal(oTarget.ReportID, oLoaded.LinkedReportID);
			Assert.Equal(new[] { 1, 3 }, oLoaded.LinkedReportColumns);

			// Changing the link type on the loaded copy checks that an object returned by Get can
			// itself be saved, and that switching off the chart is stored as false.
			oLoaded.LinkType = ReportLinkTypes.LinkToComputerDetails;
			oLoaded.ComputerNameColumn = 4;
			oLoaded.ProvideChartForReport = false;
			oLoaded.Save();
			SMSReport oDetails = oProvider.Reports.Get(oReport.ReportID);
			Assert.Equal(ReportLinkTypes.LinkToComputerDetails, oDetails.LinkType);
			Assert.Equal(4, oDetails.ComputerNameColumn);
			Assert.False(oDetails.ProvideChartForReport);

			// The report must be found by enumeration before Delete and must be gone after it.
			Assert.Contains(oProvider.Reports.Cast<SMSReport>(), r => r.ReportID == oReport.ReportID);
			oProvider.Reports.Delete(oDetails);
			Assert.DoesNotContain(oProvider.Reports.Cast<SMSReport>(), r => r.ReportID == oReport.ReportID);
			// A deleted report is not returned as null; the lookup throws.
			Assert.Throws<ManagementException>(() => oProvider.Reports.Get(oReport.ReportID));
		}

		[Fact]
		public void ListedReportKeepsANewSQLQuery()
		{
			SMSProvider oProvider = Site.Connect();
			SMSReport oReport = oProvider.Reports.Create("Old query", "Software", "select 1");

			// Single fails the test unless exactly one listed report has the new ID; the change is
			// then made on that listed object instead of the one Create returned.
			SMSReport oListed = oProvider.Reports.Cast<SMSReport>().Single(r => r.ReportID == oReport.ReportID);
			oListed.SQLQuery = "select 2";
			oListed.Save();

			Assert.Equal("select 2", oProvider.Reports.Get(oReport.ReportID).SQLQuery);
		}

		[Fact]
		public void DashboardsCreateEditGetListAndDelete()
		{
			SMSProvider oProvider = Site.Connect();
			SMSReport oReport = oProvider.Reports.Create("For the dashboard", "Status", "select 1");
			SMSDashboard oDashboard = oProvider.Dashboards.Create("Overview");
			// A new dashboard starts with ReportIDs holding a single zero and a CellHeight of 250.
			Assert.Equal(new[] { 0 }, oDashboard.ReportIDs);
			Assert.Equal(250, oDashboard.CellHeight);

			oDashboard.Comment = "Daily";
			oDashboard.DashboardColumns = 2;
			oDashboard.LimitCellHeight = false;
			// The same report ID given twice checks that duplicates are kept, in order, as the
			// readback asserts.
			oDashboard.ReportIDs = new int[] { oReport.ReportID, oReport.ReportID };
			oDashboard.Save();

			SMSDashboard oLoaded = oProvider.Dashboards.Get(oDashboard.DashboardID);
			Assert.Equal("Overview", oLoaded.Name);
			Assert.Equal("Daily", oLoaded.Comment);
			Assert.Equal(2, oLoaded.DashboardColumns);
			Assert.False(oLoaded.LimitCellHeight);
			Assert.Equal(new[] { oReport.ReportID, oReport.ReportID }, oLoaded.ReportIDs);

			Assert.Contains(oProvider.Dashboards.Cast<SMSDashboard>(), d => d.DashboardID == oDashboard.DashboardID);
			oProvider.Dashboards.Delete(oLoaded);
			Assert.Throws<ManagementException>(() => oProvider.Dashboards.Get(oDashboard.DashboardID));
		}

		[Fact]
		public void MeteringRulesCreateEditGetListAndDelete()
		{
			SMSProvider oProvider = Site.Connect();
			SMSMeteringRule oRule = oProvider.MeteringRules.Create("Editor", false);
			// A new rule takes the connected site's code for both SiteCode and SourceSite, and
			// starts enabled.
			Assert.Equal("ABC", oRule.SiteCode);
			Assert.Equal("ABC", oRule.SourceSite);
			Assert.False(oRule.ApplyToChildSites);
			Assert.True(oRule.Enabled);

			oRule.FileName = "editor.exe";
			oRule.FileVersion = "2.*";
			oRule.LanguageID = 1033;
			oRule.Enabled = false;
			// A full date and time down to seconds is saved so the readback checks that the
			// timestamp survives unchanged.
			oRule.LastUpdateTime = new DateTime(2006, 2, 3, 4, 5, 6);
			oRule.Save();

			SMSMeteringRule oLoaded = oProvider.MeteringRules.Get(oRule.RuleID);
			Assert.Equal("Editor", oLoaded.ProductName);
			Assert.Equal("editor.exe", oLoaded.FileName);
			Assert.Equal("2.*", oLoaded.FileVersion);
			Assert.Equal(1033, oLoaded.LanguageID);
			Assert.False(oLoaded.Enabled);
			Assert.Equal(new DateTime(2006, 2, 3, 4, 5, 6), oLoaded.LastUpdateTime);

			Assert.Contains(oProvider.MeteringRules.Cast<SMSMeteringRule>(), r => r.RuleID == oRule.RuleID);
			oProvider.MeteringRules.Delete(oLoaded);
			Assert.Throws<ManagementException>(() => oProvider.MeteringRules.Get(oRule.RuleID));
		}
	}
}
