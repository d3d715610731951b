/*
 * Walks the automation library through one run against the local provider, given "." and two empty
 * strings. It creates and saves a package, adds an install program to it, creates a collection
 * with one direct rule for resource 1 of SMS_R_System, saves it, and advertises the program to
 * that collection, printing the IDs each step returns. It then lists every package and the
 * collection's members, and prints the site settings inside a using block so they are disposed.
 */
using System;
using Microsoft.SystemsManagementServer.Automation;

namespace Example
{
	/// <summary>
	/// Connects to the site and runs a few jobs, printing what the library returns.
	/// </summary>
	public class Program
	{
		public static void Main()
		{
			SMSProvider oProvider = new SMSProvider(".", "", "");
			Console.WriteLine("Provider machine: " + oProvider.ProviderMachine + ", site code: " + oProvider.SiteCode);

			SMSPackage oPackage = oProvider.Packages.Create("Example package");
			oPackage.Manufacturer = "Example";
			oPackage.Save();
			SMSProgram oProgram = oPackage.Programs.Create("Install", "setup.exe /q");
			Console.WriteLine("Created package " + oPackage.PackageID + " with program " + oProgram.ProgramName);

			SMSCollection oCollection = oProvider.Collections.Create("Example collection");
			oCollection.CollectionRules.Add(new SMSCollectionRuleDirect("SMS_R_System", 1, "First system"));
			oCollection.Save();
			SMSAdvertisement oAdvertisement = oProvider.Advertisements.Create("Example advertisement", oCollection, oProgram);
			Console.WriteLine("Advertised " + oAdvertisement.Program.ProgramName + " to " + oAdvertisement.Collection.Name + " as " + oAdvertisement.AdvertisementID);

			foreach (SMSPackage oListed in oProvider.Packages)
				Console.WriteLine("Package " + oListed.PackageID + ": " + oListed.Name);
			foreach (SMSCollectionMember oMember in oCollection.Members)
				Console.WriteLine("Member of " + oCollection.CollectionID + ": " + oMember.Name + " (" + oMember.ResourceID + ")");

			using (SMSSiteSettings oSiteSettings = oProvider.GetSiteSettings())
				Console.WriteLine("Site type: " + oSiteSettings.SiteType + ", SQL server: " + oSiteSettings.SQLServer + ", database: " + oSiteSettings.SQLDatabase);
		}
	}
}
