/*
 * Checks schedule tokens both offline and through a saved collection. The first two tests build
 * tokens and pass them through GetTokenString and SMSScheduleToken.ReadFromTokenString, covering
 * each token kind, ToString text, out-of-range values and rejected strings. The last two use the
 * connected site: they join tokens in a schedule collection, then save a collection's
 * RefreshSchedule and read it back by CollectionID.
 */
using System;
using Xunit;
using Microsoft.SystemsManagementServer.Automation;

namespace Automation.Tests
{
	public class ScheduleTests
	{
		/// <summary>
		/// One fixed start time is shared by every token, so the expected token strings and
		/// ToString text stay the same from run to run.
		/// </summary>
		private static readonly DateTime s_dtStart = new DateTime(2005, 3, 15, 10, 30, 0);

		[Fact]
		public void EveryKindRoundTripsThroughTokenStrings()
		{
			SMSScheduleToken_RecurInterval oInterval = new SMSScheduleToken_RecurInterval(IntervalTypes.Days, 7, s_dtStart);
			// Each token string here is 16 hexadecimal characters; this exact value reappears as
			// the first half of the joined string in the collection test.
			Assert.Equal("794F38C000100038", oInterval.GetTokenString());

			SMSScheduleToken[] aTokens =
			{
				new SMSScheduleToken_NonRecurring(s_dtStart, true),
				new SMSScheduleToken_RecurInterval(IntervalTypes.Minutes, 45, s_dtStart),
				new SMSScheduleToken_RecurWeekly(WeekDays.Saturday, 3, s_dtStart),
				new SMSScheduleToken_RecurMonthlyByWeekday(WeekDays.Tuesday, WeekOrders.Last, 2, s_dtStart),
				new SMSScheduleToken_RecurMonthlyByDate(0, 6, s_dtStart)
			};
			// Durations are set only on the first token, so the loop checks both set and default
			// durations.
			aTokens[0].DayDuration = 3;
			aTokens[0].HourDuration = 12;
			aTokens[0].MinuteDuration = 30;
			foreach (SMSScheduleToken oToken in aTokens)
			{
				// The token read back must be of the same subclass and keep its ToString text, GMT
				// flag and all three durations.
				SMSScheduleToken oRead = SMSScheduleToken.ReadFromTokenString(oToken.GetTokenString());
				Assert.Equal(oToken.GetType(), oRead.GetType());
				Assert.Equal(oToken.ToString(), oRead.ToString());
				Assert.Equal(oToken.IsGMT, oRead.IsGMT);
				Assert.Equal(new[] { oToken.DayDuration, oToken.HourDuration, oToken.MinuteDuration }, new[] { oRead.DayDuration, oRead.HourDuration, oRead.MinuteDuration });
			}
			Assert.Equal("Occurs the Last Tuesday of every 2 month(s) effective " + s_dtStart, aTokens[3].ToString());
		}

		[Fact]
		public void TokenStringsOutOfRangeOrMalformed()
		{
			// A start year beyond what the token string keeps does not throw; it reads back as the
			// earlier year asserted here.
			Assert.Equal(new DateTime(2033, 3, 15, 10, 30, 0), SMSScheduleToken.ReadFromTokenString(new SMSScheduleToken_NonRecurring(new DateTime(2040, 3, 15, 10, 30, 0)).GetTokenString()).StartTime);
			// An hour interval of 40 reads back as 8.
			Assert.Equal(8, ((SMSScheduleToken_RecurInterval) SMSScheduleToken.ReadFromTokenString(new SMSScheduleToken_RecurInterval(IntervalTypes.Hours, 40).GetTokenString())).Interval);
			// Eight characters, half a token string, are rejected with ArgumentException.
			Assert.Throws<ArgumentException>(() => SMSScheduleToken.ReadFromTokenString("794F38C0"));
			// A full-length string can still be rejected because of its content.
			Assert.Throws<ArgumentException>(() => SMSScheduleToken.ReadFromTokenString("794F38C000300000"));
		}

		[Fact]
		public void TokenCollectionsJoinAndSplitTokenStrings()
		{
			SMSScheduleTokenCollection cSchedules = Site.Connect().GetSiteSettings().DiscoveryMethods.NetworkDiscovery.Schedules;
			// Clearing first makes the result independent of the schedules the site already holds
			// or an earlier test left.
			cSchedules.Clear();
			cSchedules.Add(new SMSScheduleToken_NonRecurring(s_dtStart));
			cSchedules.Insert(new SMSScheduleToken_RecurInterval(IntervalTypes.Days, 7, s_dtStart), 0);
			// The joined string is the two token strings back to back, with the token inserted at
			// index 0 first.
			Assert.Equal("794F38C000100038794F38C000080000", cSchedules.GetTokenString());
			cSchedules.RemoveAt(0);
			// Removing index 0 shifts the non-recurring token to the front.
			Assert.IsType<SMSScheduleToken_NonRecurring>(cSchedules[0]);
		}

		[Fact]
		public void DurationsAndKindsSurviveTheWMIPath()
		{
			SMSProvider oProvider = Site.Connect();
			SMSCollection oCollection = oProvider.Collections.Create("Refreshed for two hours");
			SMSScheduleToken_RecurMonthlyByDate oSchedule = new SMSScheduleToken_RecurMonthlyByDate(15, 2, s_dtStart, true);
			oSchedule.HourDuration = 2;
			oSchedule.MinuteDuration = 30;
			oCollection.RefreshSchedule = oSchedule;
			oCollection.Save();

			// The cast throws if the kind of token is not kept through Save and Get.
			SMSScheduleToken_RecurMonthlyByDate oRead = (SMSScheduleToken_RecurMonthlyByDate) oProvider.Collections.Get(oCollection.CollectionID).RefreshSchedule;
			Assert.Equal(2, oRead.HourDuration);
			Assert.Equal(30, oRead.MinuteDuration);
			Assert.Equal(15, oRead.MonthDay);
			Assert.Equal(2, oRead.NumberOfMonths);
			Assert.True(oRead.IsGMT);
			Assert.Equal(s_dtStart, oRead.StartTime);

			oCollection.RefreshSchedule = new SMSScheduleToken_RecurInterval(IntervalTypes.Minutes, 30, s_dtStart);
			oCollection.Save();
			SMSScheduleToken_RecurInterval oInterval = (SMSScheduleToken_RecurInterval) oProvider.Collections.Get(oCollection.CollectionID).RefreshSchedule;
			Assert.Equal(IntervalTypes.Minutes, oInterval.IntervalType);
			// Replacing the schedule with one that has no durations must not carry over the two
			// hours set before.
			Assert.Equal(0, oInterval.HourDuration);
		}
	}
}
