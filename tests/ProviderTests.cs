/*
 * Checks the provider connection and the helpers beneath the object model. It covers what a new
 * SMSProvider reports about its site and raw WMI create, query and delete through WMIConnection.
 * It also covers SMS time string conversion and the error type for a missing object.
 */
using System;
using System.Management;
using Xunit;
using Microsoft.SystemsManagementServer.Automation;

namespace Automation.Tests
{
	public class ProviderTests
	{
		[Fact]
		public void ConnectFindsTheSiteOfTheProvider()
		{
			// Connects to "." with empty credentials; the last argument becomes the context's
			// ApplicationName.
			SMSProvider oProvider = new SMSProvider(".", "", "", "Tests");

			Assert.Equal("SMSSERVER", oProvider.ProviderMachine);
			Assert.Equal("ABC", oProvider.SiteCode);
			// SiteServer reports the local machine name in upper case, while the site settings
			// report SMSSERVER.
			Assert.Equal(Environment.MachineName.ToUpper(), oProvider.SiteServer);
			Assert.Equal("Tests", oProvider.Context["ApplicationName"]);
			Assert.Equal("SMSSERVER", oProvider.GetSiteSettings().SiteServer);
		}

		[Fact]
		public void RawWMIThroughTheConnection()
		{
			WMIConnection oConnection = Site.Connect().Connection;
			Assert.Equal("SMSSERVER", oConnection.GetObject("SMS_Site.SiteCode=\"ABC\"").GetPropertyValue("ServerName"));

			ManagementObject oQuery = oConnection.GetClass("SMS_Query").CreateInstance();
			oQuery.SetPropertyValue("Name", "raw query");
			// Put returns the new instance's path, and RelativePath is the key used to fetch and
			// then delete it.
			string sPath = oQuery.Put(new PutOptions(null)).RelativePath;
			Assert.Equal("raw query", oConnection.GetObject(sPath).GetPropertyValue("Name"));
			oConnection.DeleteObject(sPath);
			Assert.Throws<ManagementException>(() => oConnection.GetObject(sPath));

			for (int i = 0; i < 2; i++)
			{
				ManagementObject oRule = oConnection.CreateInstance("SMS_SoftwareConversionRules");
				oRule.SetPropertyValue("ConvertType", "Product");
				oRule.SetPropertyValue("NewName", "raw \"rule\"");
				oRule.SetPropertyValue("OriginalName", "raw" + i);
				oRule.Put(new PutOptions(null));
			}
			// The quotes inside NewName are backslash-escaped in the WQL string literal;
			// DeleteQueryResults removes every matching row, so the count goes from 2 to 0.
			string sRules = "SELECT * FROM SMS_SoftwareConversionRules WHERE NewName=\"raw \\\"rule\\\"\"";
			Assert.Equal(2, oConnection.ExecuteQuery(sRules).Count);
			oConnection.DeleteQueryResults(sRules);
			Assert.Equal(0, oConnection.ExecuteQuery(sRules).Count);
		}

		[Fact]
		public void DatesConvertToAndFromSMSTime()
		{
			// The 750 milliseconds are dropped and the microsecond field is zeros, with the offset
			// written as +***; parsing ignores the +060 offset and returns the same clock time.
			Assert.Equal("20040307090502.000000+***", SDKHelper.ConvertDateTimeToSMSTime(new DateTime(2004, 3, 7, 9, 5, 2, 750)));
			Assert.Equal(new DateTime(2004, 3, 7, 9, 5, 2), SDKHelper.ConvertSMSTimeToDateTime("20040307090502.000000+060"));
			Assert.ThrowsAny<ArgumentException>(() => SDKHelper.ConvertSMSTimeToDateTime("2004"));
		}

		[Fact]
		public void AMissingObjectIsAManagementError()
		{
			SMSProvider oProvider = Site.Connect();
			// A missing ID raises ManagementException for both packages and collections.
			Assert.Throws<ManagementException>(() => oProvider.Packages.Get("ABCFFFFF"));
			Assert.Throws<ManagementException>(() => oProvider.Collections.Get("ABCFFFFF"));
		}
	}
}
