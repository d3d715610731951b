/*
 * Tests queries and advertisements through the automation library on a site opened with
 * Site.Connect. Each full test creates an object, saves it, reads it back by ID and through
 * enumeration of its collection, edits and saves again, then deletes it and expects Get to throw
 * ManagementException. The last test only sets properties in memory, with no save, to check how
 * the flag setters combine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Xunit;
using Microsoft.SystemsManagementServer.Automation;

namespace Automation.Tests
{
	public class AdvertisementTests
	{
		[Fact]
		public void QueriesCreateEditGetListAndDelete()
		{
			SMSProvider oProvider = Site.Connect();
			SMSQuery oQuery = oProvider.Queries.Create("Servers");
			oQuery.Comment = "All servers";
			oQuery.SQLExpression = "select * from SMS_R_System where OperatingSystemNameandVersion = 'Windows NT Server 5.2'";
			oQuery.ObjectType = QueryObjectTypes.SystemResource;
			oQuery.CollectionLimit = CollectionLimitingTypes.LimitToCollection;
			oQuery.LimitToCollectionID = "SMS00001";
			oQuery.Save();

			SMSQuery oLoaded = oProvider.Queries.Get(oQuery.QueryID);
			Assert.Equal("Servers", oLoaded.Name);
			Assert.Equal("All servers", oLoaded.Comment);
			Assert.Equal(oQuery.SQLExpression, oLoaded.SQLExpression);
			Assert.Equal(QueryObjectTypes.SystemResource, oLoaded.ObjectType);
			Assert.Equal(CollectionLimitingTypes.LimitToCollection, oLoaded.CollectionLimit);
			Assert.Equal("SMS00001", oLoaded.LimitToCollectionID);

			oLoaded.ObjectType = QueryObjectTypes.Unspecified;
			oLoaded.CollectionLimit = CollectionLimitingTypes.Prompt;
			oLoaded.Save();
			// Read through enumeration rather than Get, so listing must give the same saved
			// values. With CollectionLimit set to Prompt, the test expects LimitToCollectionID to
			// come back as an empty string, not the earlier SMS00001.
			SMSQuery oPrompting = oProvider.Queries.Cast<SMSQuery>().Single(q => q.QueryID == oQuery.QueryID);
			Assert.Equal(CollectionLimitingTypes.Prompt, oPrompting.CollectionLimit);
			Assert.Equal("", oPrompting.LimitToCollectionID);
			Assert.Equal(QueryObjectTypes.Unspecified, oPrompting.ObjectType);

			// A target class that no ObjectType names is written back as it stands.
			string sPath = "SMS_Query.QueryID=\"" + oQuery.QueryID + "\"";
			// Edits the stored instance directly through the connection, going round the library's
			// ObjectType setter. It then loads and saves through the library to check that Save
			// leaves the raw value alone.
			ManagementObject oStored = oProvider.Connection.GetObject(sPath);
			oStored.SetPropertyValue("TargetClassName", "SMS_R_Device");
			oStored.Put(new PutOptions(oProvider.Context));
			oProvider.Queries.Get(oQuery.QueryID).Save();
			Assert.Equal("SMS_R_Device", oProvider.Connection.GetObject(sPath).GetPropertyValue("TargetClassName"));

			// Deletes the object taken from the listing. Afterwards the query is gone from
			// enumeration, and Get throws rather than returning null.
			oProvider.Queries.Delete(oPrompting);
			Assert.DoesNotContain(oProvider.Queries.Cast<SMSQuery>(), q => q.QueryID == oQuery.QueryID);
			Assert.Throws<ManagementException>(() => oProvider.Queries.Get(oQuery.QueryID));
		}

		[Fact]
		public void AdvertiseAProgramToACollection()
		{
			SMSProvider oProvider = Site.Connect();
			SMSProgram oProgram = oProvider.Packages.Create("Advertised").Programs.Create("Install", "install.exe");
			SMSCollection oCollection = oProvider.Collections.Get("SMS00001");
			SMSAdvertisement oAdvert = oProvider.Advertisements.Create("Install everywhere", oCollection, oProgram);
			// Checked right after Create and before any Save, so these are the values a new
			// advertisement starts with.
			Assert.Equal(RemoteDPOptions.DoNotRun, oAdvert.WhenRemoteDPAvailable);
			Assert.Equal(LocalDPOptions.RunFromDistributionPoint, oAdvert.WhenLocalDPAvailable);

			oAdvert.Comment = "Mandatory";
			oAdvert.PresentTime = new DateTime(2006, 5, 1, 8, 0, 0);
			oAdvert.ExpirationTime = new DateTime(2006, 6, 1, 8, 0, 0);
			oAdvert.ExpirationTimeEnabled = true;
			oAdvert.Priority = AdvertisementPriorities.High;
			oAdvert.RunASAP = true;
			oAdvert.AllowUsersToRunIndependent = false;
			oAdvert.WhenLocalDPAvailable = LocalDPOptions.DownloadFromDistributionPoint;
			oAdvert.WhenRemoteDPAvailable = RemoteDPOptions.DownloadFromDistributionPoint;
			oAdvert.AssignedScheduleEnabled = true;
			// Two schedules of different kinds are added. The read-back checks the count and that
			// the second keeps its type, week order and day, so both order and token kind must
			// survive a save.
			oAdvert.AssignedSchedules.Add(new SMSScheduleToken_NonRecurring(new DateTime(2006, 5, 2, 20, 0, 0)));
			oAdvert.AssignedSchedules.Add(new SMSScheduleToken_RecurMonthlyByWeekday(WeekDays.Monday, WeekOrders.Last, 1, new DateTime(2006, 5, 1, 20, 0, 0)));
			oAdvert.Save();

			SMSAdvertisement oLoaded = oProvider.Advertisements.Get(oAdvert.AdvertisementID);
			Assert.Equal("Install everywhere", oLoaded.AdvertisementName);
			Assert.Equal("Install", oLoaded.Program.ProgramName);
			Assert.Equal("SMS00001", oLoaded.Collection.CollectionID);
			Assert.Equal("Mandatory", oLoaded.Comment);
			Assert.Equal(new DateTime(2006, 6, 1, 8, 0, 0), oLoaded.ExpirationTime);
			Assert.True(oLoaded.ExpirationTimeEnabled);
			Assert.Equal(AdvertisementPriorities.High, oLoaded.Priority);
			Assert.True(oLoaded.RunASAP);
			Assert.False(oLoaded.AllowUsersToRunIndependent);
			Assert.Equal(LocalDPOptions.DownloadFromDistributionPoint, oLoaded.WhenLocalDPAvailable);
			Assert.Equal(RemoteDPOptions.DownloadFromDistributionPoint, oLoaded.WhenRemoteDPAvailable);
			Assert.Equal(2, oLoaded.AssignedSchedules.Count);
			SMSScheduleToken_RecurMonthlyByWeekday oMonthly = Assert.IsType<SMSScheduleToken_RecurMonthlyByWeekday>(oLoaded.AssignedSchedules[1]);
			Assert.Equal(WeekOrders.Last, oMonthly.WeekOrder);
			Assert.Equal(WeekDays.Monday, oMonthly.WeekDay);

			// Edited through the enumerated copy. The test checks that disabling and clearing the
			// schedules is stored as an empty list and does not leave the earlier tokens.
			SMSAdvertisement oListed = oProvider.Advertisements.Cast<SMSAdvertisement>().Single(a => a.AdvertisementID == oAdvert.AdvertisementID);
			oListed.AssignedScheduleEnabled = false;
			oListed.AssignedSchedules.Clear();
			oListed.Save();
			SMSAdvertisement oCleared = oProvider.Advertisements.Get(oAdvert.AdvertisementID);
			Assert.False(oCleared.AssignedScheduleEnabled);
			Assert.Equal(0, oCleared.AssignedSchedules.Count);

			oProvider.Advertisements.Delete(oCleared);
			Assert.Throws<ManagementException>(() => oProvider.Advertisements.Get(oAdvert.AdvertisementID));
		}

		[Fact]
		public void AdvertisementFlagsKeepEachOther()
		{
			SMSProvider oProvider = Site.Connect();
			SMSProgram oProgram = oProvider.Packages.Create("Flagged").Programs.Create("Run", "run.exe");
			SMSAdvertisement oAdvert = oProvider.Advertisements.Create("Flags", oProvider.Collections.Get("SMS00001"), oProgram);
			// Starts from zero, so the expected value is exactly the bits these three setters
			// leave. Three calls give only two bits, which the test uses to check that the later
			// remote option replaces the earlier one instead of adding to it.
			oAdvert.RemoteClientFlags = 0;
			oAdvert.WhenRemoteDPAvailable = RemoteDPOptions.RunFromDistributionPoint;
			oAdvert.WhenRemoteDPAvailable = RemoteDPOptions.DoNotRun;
			oAdvert.WhenLocalDPAvailable = LocalDPOptions.RunFromDistributionPoint;
			Assert.Equal(32 | 8, oAdvert.RemoteClientFlags);

			oAdvert.MandatoryOverSlowLinks = true;
			oAdvert.RunOnUserLogoff = true;
			oAdvert.MandatoryOverSlowLinks = false;
			// Clearing the slow-link flag must leave the logoff flag set.
			// AllowUsersToRunIndependent must still read true, so each setter changes only its own
			// bit.
			Assert.Equal(1024, oAdvert.AdvertFlags);
			Assert.True(oAdvert.AllowUsersToRunIndependent);
		}
	}
}
