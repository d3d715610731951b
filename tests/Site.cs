using Xunit;
using Microsoft.SystemsManagementServer.Automation;

// The stand-in's repository is one per process, so tests that change the site run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Automation.Tests
{
	/// <summary>
	/// Connects as a caller does, to the site the stand-in's seed holds (site ABC on SMSSERVER).
	/// </summary>
	internal static class Site
	{
		public static SMSProvider Connect()
		{
			return new SMSProvider(".", "", "");
		}
	}
}
