/*
 * Exercises permission handling at two levels: class-wide rights per object type through the
 * SMSSecurityManager from Site.Connect, and rights on one object through that object's Security
 * property. Each permission class built with true holds every right of its type, and its ToString
 * joins the set rights with commas or prints (No Permissions) when none is set. Round trips go
 * SetUserPermissions, GetUserPermissions, GetAllUsers or GetAllPermissions, then
 * DeleteUserPermissions. Reading a user's rights after deletion returns an empty set, while
 * deleting again throws ManagementException.
 */
using System;
using System.Collections;
using System.Linq;
using System.Management;
using Xunit;
using Microsoft.SystemsManagementServer.Automation;

namespace Automation.Tests
{
	public class SecurityTests
	{
		[Fact]
		public void RightsOnEveryObjectType()
		{
			SMSSecurityManager oSecurity = Site.Connect().Security;
			// Each grant uses a different user name, so no check below can pass by reading another
			// type's entry.
			oSecurity.Packages.SetUserPermissions("CORP\\pkgadmin", new SMSPackagePermissions(true));
			oSecurity.Collections.SetUserPermissions("CORP\\colladmin", new SMSCollectionPermissions(true));
			oSecurity.Advertisements.SetUserPermissions("CORP\\advadmin", new SMSAdvertisementPermissions(true));
			oSecurity.Sites.SetUserPermissions("CORP\\siteadmin", new SMSSitePermissions(true));
			oSecurity.Queries.SetUserPermissions("CORP\\queryadmin", new SMSQueryPermissions(true));
			oSecurity.StatusMessages.SetUserPermissions("CORP\\statusadmin", new SMSStatusMessagePermissions(true));
			oSecurity.Reports.SetUserPermissions("CORP\\reportadmin", new SMSReportPermissions(true));
			oSecurity.MeteringRules.SetUserPermissions("CORP\\meteradmin", new SMSMeteringRulePermissions(true));
			oSecurity.SoftwareUpdates.SetUserPermissions("CORP\\updateadmin", new SMSSoftwareUpdatePermissions(true));

			// Each readback checks one right from the full grant made for that type above.
			Assert.True(oSecurity.Packages.GetUserPermissions("CORP\\pkgadmin").Distribute);
			Assert.True(oSecurity.Collections.GetUserPermissions("CORP\\colladmin").RemoteControl);
			Assert.True(oSecurity.Advertisements.GetUserPermissions("CORP\\advadmin").ManageFolders);
			Assert.True(oSecurity.Sites.GetUserPermissions("CORP\\siteadmin").ManageSQLCommands);
			Assert.True(oSecurity.Queries.GetUserPermissions("CORP\\queryadmin").ManageFolders);
			Assert.True(oSecurity.StatusMessages.GetUserPermissions("CORP\\statusadmin").Delegate);
			Assert.True(oSecurity.Reports.GetUserPermissions("CORP\\reportadmin").ManageFolders);
			Assert.True(oSecurity.MeteringRules.GetUserPermissions("CORP\\meteradmin").ManageFolders);
			Assert.True(oSecurity.SoftwareUpdates.GetUserPermissions("CORP\\updateadmin").Administer);

			// Exact array equality means the package class rights must hold this one user and no
			// other.
			Assert.Equal(new[] { "CORP\\pkgadmin" }, oSecurity.Packages.GetAllUsers().Cast<string>().ToArray());
			// The table is keyed by user name; each value prints its rights in the order asserted
			// here.
			Hashtable oAll = oSecurity.Reports.GetAllPermissions();
			Assert.Equal("Read, Modify, Delete, Administer, Create, Delegate, Manage Folders", oAll["CORP\\reportadmin"].ToString());
			// Software updates must have exactly one user with class rights, the one granted
			// above.
			Assert.Single(oSecurity.SoftwareUpdates.GetAllPermissions().Keys.Cast<string>());

			oSecurity.Packages.DeleteUserPermissions("CORP\\pkgadmin");
			Assert.Empty(oSecurity.Packages.GetAllUsers());
			// Reading rights for a user who has none does not throw; it returns an empty set.
			Assert.Equal("(No Permissions)", oSecurity.Packages.GetUserPermissions("CORP\\pkgadmin").ToString());
			// Deleting rights that no longer exist throws instead of doing nothing.
			Assert.Throws<ManagementException>(() => oSecurity.Packages.DeleteUserPermissions("CORP\\pkgadmin"));
		}

		[Fact]
		public void ClassRightsOfAUserNameWithQuotesAndBackslashes()
		{
			SMSSecurityManager oSecurity = Site.Connect().Security;
			SMSStatusMessagePermissions oPermissions = new SMSStatusMessagePermissions(true);
			// Clearing Read from a full set leaves the other five rights, which is what the string
			// after the round trip lists.
			oPermissions.Read = false;
			// The C# literal gives a name with one backslash and two double quotes, which must be
			// stored, listed and deleted under exactly that text.
			oSecurity.StatusMessages.SetUserPermissions("CORP\\\"quoted\" user", oPermissions);
			Assert.Equal("Modify, Delete, Administer, Create, Delegate", oSecurity.StatusMessages.GetUserPermissions("CORP\\\"quoted\" user").ToString());
			Assert.Contains("CORP\\\"quoted\" user", oSecurity.StatusMessages.GetAllUsers().Cast<string>());
			oSecurity.StatusMessages.DeleteUserPermissions("CORP\\\"quoted\" user");
			Assert.DoesNotContain("CORP\\\"quoted\" user", oSecurity.StatusMessages.GetAllUsers().Cast<string>());
		}

		[Fact]
		public void RightsOnSingleObjects()
		{
			SMSProvider oProvider = Site.Connect();
			SMSPackage oPackage = oProvider.Packages.Create("Secured");
			SMSCollection oCollection = oProvider.Collections.Create("Secured");
			// The advertisement needs both the collection and a program created on the package.
			SMSAdvertisement oAdvert = oProvider.Advertisements.Create("Secured", oCollection, oPackage.Programs.Create("Run", "run.exe"));
			SMSQuery oQuery = oProvider.Queries.Create("Secured");
			SMSReport oReport = oProvider.Reports.Create("Secured", "Security", "select 1");
			SMSMeteringRule oRule = oProvider.MeteringRules.Create("Secured");
			// The site settings stand for the single site object whose rights are set below.
			SMSSiteSettings oSite = oProvider.GetSiteSettings();

			oPackage.Security.SetUserPermissions("CORP\\bob", new SMSPackagePermissions(true));
			oCollection.Security.SetUserPermissions("CORP\\bob", new SMSCollectionPermissions(true));
			oAdvert.Security.SetUserPermissions("CORP\\bob", new SMSAdvertisementPermissions(true));
			oQuery.Security.SetUserPermissions("CORP\\bob", new SMSQueryPermissions(true));
			oReport.Security.SetUserPermissions("CORP\\bob", new SMSReportPermissions(true));
			oRule.Security.SetUserPermissions("CORP\\bob", new SMSMeteringRulePermissions(true));
			oSite.Security.SetUserPermissions("CORP\\bob", new SMSSitePermissions(true));

			// Create is a right on the object type only, so it is dropped on a single object.
			SMSPackagePermissions oPackageRights = oProvider.Packages.Get(oPackage.PackageID).Security.GetUserPermissions("CORP\\bob");
			Assert.True(oPackageRights.Distribute && oPackageRights.ManageFolders && oPackageRights.Administer);
			Assert.False(oPackageRights.Create);
			// Each check reads through a fresh Get rather than through the instance the rights
			// were set on.
			Assert.True(oProvider.Collections.Get(oCollection.CollectionID).Security.GetUserPermissions("CORP\\bob").ReadResources);
			Assert.True(oProvider.Advertisements.Get(oAdvert.AdvertisementID).Security.GetUserPermissions("CORP\\bob").Delete);
			Assert.True(oProvider.Queries.Get(oQuery.QueryID).Security.GetUserPermissions("CORP\\bob").ManageFolders);
			Assert.True(oProvider.Reports.Get(oReport.ReportID).Security.GetUserPermissions("CORP\\bob").Modify);
			Assert.True(oProvider.MeteringRules.Get(oRule.RuleID).Security.GetUserPermissions("CORP\\bob").Read);
			Assert.True(oProvider.GetSiteSettings().Security.GetUserPermissions("CORP\\bob").Meter);

			Assert.Equal(new[] { "CORP\\bob" }, oPackage.Security.GetAllUsers().Cast<string>().ToArray());
			// A package created afterwards has no users, so rights on one package do not spread to
			// others.
			Assert.Empty(oProvider.Packages.Create("Other").Security.GetAllUsers());
			oPackage.Security.DeleteUserPermissions("CORP\\bob");
			Assert.Empty(oPackage.Security.GetAllUsers());
			Assert.Equal("(No Permissions)", oPackage.Security.GetUserPermissions("CORP\\bob").ToString());
		}

		[Fact]
		public void PermissionFlagSetsBuildReadAndPrint()
		{
			// The default constructor starts with no rights set.
			SMSCollectionPermissions oCollection = new SMSCollectionPermissions();
			oCollection.Read = true;
			oCollection.Advertise = true;
			oCollection.ReadResources = true;
			Assert.Equal("Read, Advertise, Read Resources", oCollection.ToString());
			// Clearing one right leaves the others in place, as the next two checks show.
			oCollection.Read = false;
			Assert.True(oCollection.Advertise);
			Assert.False(oCollection.Read);

			SMSCollectionPermissions oFiles = new SMSCollectionPermissions();
			oFiles.ViewCollectedFiles = true;
			// A set holding only the file-viewing right is stored and read back without any other
			// right switched on.
			Site.Connect().Security.Collections.SetUserPermissions("CORP\\filereader", oFiles);
			SMSCollectionPermissions oFilesRead = Site.Connect().Security.Collections.GetUserPermissions("CORP\\filereader");
			Assert.False(oFilesRead.DeleteResources);
			Assert.Equal("View Collected Files", oFilesRead.ToString());

			SMSPackagePermissions oPackage = new SMSPackagePermissions(true);
			Assert.Equal("Read, Modify, Delete, Administer, Create, Delegate, Distribute, Manage Folders", oPackage.ToString());
			// A site set built with false prints (No Permissions).
			Assert.Equal("(No Permissions)", new SMSSitePermissions(false).ToString());
			// The full software-update set prints just these six rights.
			Assert.Equal("Read, Modify, Delete, Administer, Create, Delegate", new SMSSoftwareUpdatePermissions(true).ToString());
		}
	}
}
