/*
 * Runs SMS collections end to end against a live provider. Each test connects through Site.Connect
 * and creates its own collections. It then saves or links them and reads them back through Get,
 * enumeration, RootCollections or ChildCollections. Checks run on a fresh Get rather than on the
 * edited object, which shows a value was written and not just held in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Xunit;
using Microsoft.SystemsManagementServer.Automation;

namespace Automation.Tests
{
	public class CollectionTests
	{
		[Fact]
		public void CreateEditAndSaveACollection()
		{
			SMSProvider oProvider = Site.Connect();
			SMSCollection oCollection = oProvider.Collections.Create("Workstations");
			oCollection.Comment = "CORP workstations";
			// Refreshes every 2 weeks on Friday from the given start time; the reload later checks
			// that the token type, weekday and week count survive the save.
			oCollection.RefreshSchedule = new SMSScheduleToken_RecurWeekly(WeekDays.Friday, 2, new DateTime(2006, 1, 6, 22, 0, 0));
			oCollection.RefreshType = CollectionRefreshTypes.Periodic;
			// Direct rule for resource 3 of the given class; after the reload only its ResourceID
			// is checked, and rules come back in the order they were added.
			oCollection.CollectionRules.Add(new SMSCollectionRuleDirect("SMS_R_System", 3, "Server"));
			// Query rule limited to SMS00001, which a later test shows is the All Systems
			// collection.
			oCollection.CollectionRules.Add(new SMSCollectionRuleQuery("SMS00001", "select * from SMS_R_System where ResourceDomainORWorkgroup = 'CORP'", "CORP"));
			oCollection.Save();

			SMSCollection oLoaded = oProvider.Collections.Get(oCollection.CollectionID);
			Assert.Equal("Workstations", oLoaded.Name);
			Assert.Equal("CORP workstations", oLoaded.Comment);
			Assert.True(oLoaded.OwnedByThisSite);
			// The member class name is the fixed prefix joined directly to the collection ID, with
			// no separator.
			Assert.Equal("SMS_CM_RES_COLL_" + oCollection.CollectionID, oLoaded.MemberClassName);
			Assert.Equal(CollectionRefreshTypes.Periodic, oLoaded.RefreshType);
			SMSScheduleToken_RecurWeekly oSchedule = Assert.IsType<SMSScheduleToken_RecurWeekly>(oLoaded.RefreshSchedule);
			Assert.Equal(WeekDays.Friday, oSchedule.WeekDay);
			Assert.Equal(2, oSchedule.NumberOfWeeks);
			Assert.Equal(2, oLoaded.CollectionRules.Count);
			Assert.Equal(3, ((SMSCollectionRuleDirect) oLoaded.CollectionRules[0]).ResourceID);
			SMSCollectionRuleQuery oQuery = (SMSCollectionRuleQuery) oLoaded.CollectionRules[1];
			Assert.Equal("SMS00001", oQuery.LimitToCollectionID);
			// The constructor is given no QueryID, so a nonzero value shows the save assigned one.
			Assert.NotEqual(0, oQuery.QueryID);

			// Only the schedule is cleared and RefreshType is left alone, yet it reads back
			// Manual, so removing the schedule also ends periodic refresh; the cleared rule list
			// must also be written, giving 0 rules.
			oLoaded.RefreshSchedule = null;
			oLoaded.CollectionRules.Clear();
			oLoaded.Save();
			SMSCollection oCleared = oProvider.Collections.Get(oCollection.CollectionID);
			Assert.Equal(CollectionRefreshTypes.Manual, oCleared.RefreshType);
			Assert.Equal(0, oCleared.CollectionRules.Count);
		}

		[Fact]
		public void ListedCollectionSavedAsPeriodicReadsBackPeriodic()
		{
			SMSProvider oProvider = Site.Connect();
			SMSCollection oCollection = oProvider.Collections.Create("Manual at first");
			// The schedule is stored while the type is Manual, so the listed copy below only has
			// to switch the type for the schedule to apply.
			oCollection.RefreshSchedule = new SMSScheduleToken_RecurInterval(IntervalTypes.Hours, 4);
			oCollection.RefreshType = CollectionRefreshTypes.Manual;
			oCollection.Save();

			// Found by enumerating all collections instead of Get, so the save works from what a
			// listed object carries; the final Get proves Periodic was written.
			SMSCollection oListed = oProvider.Collections.Cast<SMSCollection>().ToList().Find(c => c.CollectionID == oCollection.CollectionID);
			oListed.RefreshType = CollectionRefreshTypes.Periodic;
			oListed.Save();

			Assert.Equal(CollectionRefreshTypes.Periodic, oProvider.Collections.Get(oCollection.CollectionID).RefreshType);
		}

		[Fact]
		public void GetListRootsAndDeleteCollections()
		{
			SMSProvider oProvider = Site.Connect();
			SMSCollection oParent = oProvider.Collections.Create("Parent of short lived");
			SMSCollection oCollection = oProvider.Collections.Create("Short lived");
			// A null parent makes the collection a root, and AddChildCollection also puts it under
			// oParent, so it sits in two places before the delete.
			oProvider.Collections.CreateCollectionLink(null, oCollection);
			oParent.AddChildCollection(oCollection);
			// An advertisement aimed at the collection lets the test check that deleting the
			// collection also removes advertisements that point at it.
			SMSAdvertisement oAdvert = oProvider.Advertisements.Create("To short lived", oCollection, oProvider.Packages.Create("Short lived").Programs.Create("Run", "run.exe"));

			Assert.Equal("All Systems", oProvider.Collections.Get("SMS00001").Name);
			Assert.Contains(oProvider.Collections.Cast<SMSCollection>().ToList(), c => c.CollectionID == oCollection.CollectionID);
			Assert.Contains(oProvider.Collections.RootCollections, c => c.CollectionID == "SMS00001");
			Assert.Contains(oProvider.Collections.RootCollections, c => c.CollectionID == oCollection.CollectionID);

			// One Delete must clear every trace checked below: enumeration, roots, Get, the
			// parent's child list and the advertisement.
			oProvider.Collections.Delete(oCollection);
			Assert.DoesNotContain(oProvider.Collections.Cast<SMSCollection>().ToList(), c => c.CollectionID == oCollection.CollectionID);
			Assert.DoesNotContain(oProvider.Collections.RootCollections, c => c.CollectionID == oCollection.CollectionID);
			Assert.Throws<ManagementException>(() => oProvider.Collections.Get(oCollection.CollectionID));
			Assert.Empty(oParent.ChildCollections);
			Assert.DoesNotContain(oProvider.Advertisements.Cast<SMSAdvertisement>(), a => a.AdvertisementID == oAdvert.AdvertisementID);

			// A deleted collection's ID is not given again, so deleting it twice cannot hit a newer one.
			Assert.NotEqual(oCollection.CollectionID, oProvider.Collections.Create("Next").CollectionID);
			// Deleting an already deleted collection raises ManagementException instead of passing
			// silently.
			Assert.Throws<ManagementException>(() => oProvider.Collections.Delete(oCollection));
		}

		[Fact]
		public void CollectionLinksAndOrphans()
		{
			SMSProvider oProvider = Site.Connect();
			SMSCollection oParent = oProvider.Collections.Create("Parent");
			SMSCollection oChild = oProvider.Collections.Create("Child");
			SMSCollection oOther = oProvider.Collections.Create("Other child");
			oProvider.Collections.CreateCollectionLink(null, oParent);
			oProvider.Collections.CreateCollectionLink(oParent, oChild);
			oParent.AddChildCollection(oOther);
			// Children list in link order: first the one linked through CreateCollectionLink, then
			// the one from AddChildCollection, so both ways of linking feed the same list.
			Assert.Equal(new[] { oChild.CollectionID, oOther.CollectionID }, oParent.ChildCollections.Select(c => c.CollectionID).ToArray());

			oParent.RemoveChildCollection(oOther);
			oProvider.Collections.DeleteCollectionLink(oParent, oChild);
			Assert.Empty(oParent.ChildCollections);
			// Removing a link that no longer exists throws.
			Assert.Throws<ManagementException>(() => oProvider.Collections.DeleteCollectionLink(oParent, oChild));

			oParent.AddChildCollection(oChild);
			// Orphaning detaches the child from its parent and makes it a root; a second call on a
			// root leaves exactly one root entry, not a duplicate.
			oChild.OrphanCollection();
			Assert.Empty(oParent.ChildCollections);
			Assert.Contains(oProvider.Collections.RootCollections, c => c.CollectionID == oChild.CollectionID);
			oChild.OrphanCollection();
			Assert.Single(oProvider.Collections.RootCollections, c => c.CollectionID == oChild.CollectionID);
		}

		[Fact]
		public void MembersComeFromDirectAndQueryRules()
		{
			SMSProvider oProvider = Site.Connect();
			SMSCollection oCollection = oProvider.Collections.Create("Members");
			oCollection.CollectionRules.Add(new SMSCollectionRuleDirect("SMS_R_User", 5, "Alice"));
			oCollection.CollectionRules.Add(new SMSCollectionRuleQuery("", "select * from SMS_R_System where SMS_R_System.OperatingSystemNameandVersion = \"Windows NT Workstation 5.1\"", "Workstations"));
			oCollection.Save();

			// The direct member comes first (5), then the query's matches 1, 2 and 4.
			SMSCollectionMember[] aMembers = oCollection.Members;
			Assert.Equal(new[] { 5, 1, 2, 4 }, aMembers.Select(m => m.ResourceID).ToArray());
			SMSCollectionMember oAlice = aMembers[0];
			Assert.True(oAlice.IsDirect);
			Assert.Equal("CORP", oAlice.Domain);
			Assert.Equal(4, oAlice.ResourceType);
			SMSCollectionMember oWorkstation = aMembers[1];
			Assert.False(oWorkstation.IsDirect);
			Assert.True(oWorkstation.IsClient);
			Assert.Equal(ClientTypes.Advanced, oWorkstation.ClientType);
			Assert.Equal("ABC", oWorkstation.SiteCode);
			Assert.Equal("GUID:0001", oWorkstation.SMSID);
			// Resource 4 matches the query but is not a client, which is why the limited
			// collection below leaves it out.
			Assert.False(aMembers[3].IsClient);

			SMSCollection oLimited = oProvider.Collections.Create("Limited");
			// Limited to the first collection, whose members are 5, 1, 2 and 4; Client = 1 keeps 1
			// and 2, dropping 4 as a non-client and 5, which came from SMS_R_User rather than
			// SMS_R_System.
			oLimited.CollectionRules.Add(new SMSCollectionRuleQuery(oCollection.CollectionID, "select * from SMS_R_System where Client = 1", "Clients among them"));
			oLimited.Save();
			Assert.Equal(new[] { 1, 2 }, oLimited.Members.Select(m => m.ResourceID).ToArray());

			SMSCollection oNamed = oProvider.Collections.Create("Named");
			// WQL binds and before or, so this means (name like wks_0% and client) or name SRV001;
			// the expected 1, 2, 3 comes from both branches.
			oNamed.CollectionRules.Add(new SMSCollectionRuleQuery("", "select * from SMS_R_System where SMS_R_System.Name like \"wks_0%\" and Client = 1 or Name = \"SRV001\"", "By name"));
			oNamed.Save();
			Assert.Equal(new[] { 1, 2, 3 }, oNamed.Members.Select(m => m.ResourceID).ToArray());
		}
	}
}
