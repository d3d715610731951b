/*
 * Declares the named integer values the automation classes use for SMS settings, so callers choose
 * a name instead of a raw number. Every value is given explicitly, and many start at 1, skip
 * numbers or are out of order. Do not renumber them: SMSAdvertisement casts some straight to
 * provider integers, and SMSQuery translates others by name in matching switch statements.
 */
namespace Microsoft.SystemsManagementServer.Automation
{
	public enum AccessAccountRights
	{
		NoAccess = 0,
		Read = 101,
		Change = 383,
		FullControl = 511
	}

	public enum AccessAccountTypes
	{
		User = 0,
		Group = 1
	}

	public enum AddressTypes
	{
		Standard = 0,
		AsynchronousRAS = 1,
		ISDNRAS = 2,
		X25RAS = 3,
		SNARAS = 4,
		Courier = 5
	}

	/// <summary>
	/// SMSAdvertisement.Save writes Priority as its integer value, and Load maps the literals 1, 2
	/// and 3 back to these members, so these numbers must stay as they are; any other stored value
	/// leaves Priority unchanged on load.
	/// </summary>
	public enum AdvertisementPriorities
	{
		High = 1,
		Normal = 2,
		Low = 3
	}

	public enum ClientTypes
	{
		Legacy = 0,
		Advanced = 1,
		Device = 2
	}

	/// <summary>
	/// SMSQuery stores Prompt as the literal "&lt;Prompt&gt;" in LimitToCollectionID, NoLimit as an
	/// empty string and LimitToCollection as the collection ID itself; a null or empty stored value
	/// loads as NoLimit.
	/// </summary>
	public enum CollectionLimitingTypes
	{
		NoLimit = 0,
		LimitToCollection = 1,
		Prompt = 2
	}

	public enum CollectionRefreshTypes
	{
		Manual = 1,
		Periodic = 2
	}

	public enum CompressionLevels
	{
		Low = 0,
		High = 1,
		Automatic = 2
	}

	public enum ConversionRuleTypes
	{
		Manufacturer = 0,
		Product = 1
	}

	public enum CountdownSoundSettings
	{
		DontPlayCountdownSounds = 0,
		OnlyPlayWhenCountdownBeginsAndEnds = 1,
		PlayRepeatedlyDuringCountdown = 2
	}

	public enum DefaultMPTypes
	{
		None = 0,
		MPServer = 1,
		NLB = 2
	}

	public enum DriveModes
	{
		UNC = 0,
		MappedDrive = 1
	}

	public enum IntervalTypes
	{
		Minutes = 0,
		Hours = 1,
		Days = 2
	}

	/// <summary>
	/// SMSAdvertisement never stores these numbers; it maps each member to its own bit in
	/// RemoteClientFlags.
	/// </summary>
	public enum LocalDPOptions
	{
		RunFromDistributionPoint = 0,
		DownloadFromDistributionPoint = 1
	}

	public enum NetworkDiscoveryTypes
	{
		Topology = 0,
		TopologyAndClient = 1,
		TopologyClientAndClientOS = 2
	}

	public enum PackagePriorityLevels
	{
		High = 1,
		Medium = 2,
		Low = 3
	}

	public enum PackageShareTypes
	{
		CommonShare = 1,
		CustomShare = 2
	}

	public enum PlaySoundOptions
	{
		Off = 0,
		RepeatedlyDuringSession = 1,
		WhenSessionBeginsAndEnds = 2
	}

	public enum ProgramAfterRunningFlags
	{
		NoAction = 0,
		SMSReboots = 1,
		ProgramReboots = 2,
		SMSLogsOff = 3
	}

	public enum ProgramRunAssignments
	{
		RunOnce = 0,
		RunForEveryUser = 1
	}

	public enum ProgramRunModes
	{
		Normal = 0,
		Minimized = 1,
		Maximized = 2,
		Hidden = 3
	}

	public enum PushInstallationClientTypes
	{
		LegacyClient = 0,
		AdvancedClient = 1,
		PlatformDependent = 2
	}

	/// <summary>
	/// SMSQuery.Load gives Unspecified for any target class name it does not map, and Save then
	/// writes that original class name back unchanged.
	/// </summary>
	public enum QueryObjectTypes
	{
		Unspecified = 0,
		Advertisement = 1,
		Package = 2,
		Program = 3,
		Site = 4,
		SoftwareMeteringRule = 5,
		SoftwareProductCompliance = 6,
		SystemResource = 7,
		UserGroupResource = 8,
		UserResource = 9
	}

	public enum RemoteAssistanceAccessLevels
	{
		None = 0,
		RemoteViewing = 1,
		FullControl = 2
	}

	public enum RemoteControlAccessLevels
	{
		None = 0,
		Limited = 1,
		Full = 2
	}

	/// <summary>
	/// When read back from RemoteClientFlags, the run bit wins over the download bit, and a value
	/// with neither bit set reads as DoNotRun.
	/// </summary>
	public enum RemoteDPOptions
	{
		RunFromDistributionPoint = 0,
		DownloadFromDistributionPoint = 1,
		DoNotRun = 2
	}

	/// <summary>
	/// The values are neither ascending nor contiguous (Area 29 is declared before Pie 18), so code
	/// must not rely on declaration order or on range checks.
	/// </summary>
	public enum ReportChartTypes
	{
		Column = 0,
		Bar = 3,
		Line = 6,
		Area = 29,
		Pie = 18,
		ExplodedPie = 19,
		Doughnut = 32,
		ExplodedDoughnut = 33,
		ScatterXY = 25
	}

	public enum ReportLinkTypes
	{
		NoLink = 0,
		LinkToReport = 1,
		LinkToComputerDetails = 2,
		LinkToStatusMessageDetails = 3,
		LinkToURL = 4
	}

	public enum ResourceTypes
	{
		UserGroup = 3,
		User = 4,
		System = 5
	}

	public enum SecondarySiteInstallModes
	{
		CopyFromParent = 0,
		InstallFromCD = 1
	}

	public enum SecurityModes
	{
		Standard = 0,
		Advanced = 1
	}

	/// <summary>
	/// Value 5 is skipped, so casting 5 to this type gives an undefined member.
	/// </summary>
	internal enum SecurityObjectKeys
	{
		Collections = 1,
		Packages = 2,
		Advertisements = 3,
		StatusMessages = 4,
		Sites = 6,
		Queries = 7,
		Reports = 8,
		MeteringRules = 9,
		SoftwareUpdates = 10
	}

	public enum SiteStatusValues
	{
		Active = 1,
		Pending = 2,
		Failed = 3,
		Deleted = 4,
		Upgrade = 5
	}

	public enum SiteSystemTypes
	{
		WindowsNTServer = 0,
		WindowsNTShare = 1
	}

	public enum SiteTypes
	{
		PrimarySite = 0,
		SecondarySite = 1
	}

	public enum StatusReportingLevels
	{
		None = 0,
		ErrorMilestones = 1,
		ErrorAndWarningMilestones = 2,
		AllMilestones = 3,
		AllMilestonesAndAllDetails = 4
	}

	public enum TransferProtocols
	{
		HTTP = 0,
		HTTPS = 1
	}

	public enum UserRequirementsFlags
	{
		RunWhetherLoggedOnOrOff = 0,
		OnlyRunWhenUserLoggedOn = 1,
		OnlyRunWhenUserLoggedOff = 2
	}

	public enum VisualIndicatorTypes
	{
		None = 0,
		IconOnTaskbar = 1,
		Desktop = 2
	}

	/// <summary>
	/// Sunday is 0 through Saturday 6, the same numbering as System.DayOfWeek, so a cast between
	/// the two keeps the day.
	/// </summary>
	public enum WeekDays
	{
		Sunday = 0,
		Monday = 1,
		Tuesday = 2,
		Wednesday = 3,
		Thursday = 4,
		Friday = 5,
		Saturday = 6
	}

	public enum WeekOrders
	{
		First = 0,
		Second = 1,
		Third = 2,
		Fourth = 3,
		Last = 4
	}
}
