using System;
using System.Management;
using System.Collections;

namespace Microsoft.SystemsManagementServer.Automation
{
  /// <summary>
  /// Security Permissions Classes
  /// </summary>
  public class SMSMeteringRulePermissions : SMSSecurityPermissions
  {
    //Called by SMSSecurityPermissions class properties to create new instance
    internal SMSMeteringRulePermissions( SMSSecurityPermissions oPerms ) : base( oPerms.m_iPermissions ) { }
    //Called by SMSSecurityPermissions class properties to create new instance
    internal SMSMeteringRulePermissions( int iPermissions ) : base( iPermissions ) { }

    public SMSMeteringRulePermissions() : base() { }
    /// <summary>
    /// Setting each property in turn also sets ManageFolders, which SMSSoftwareUpdatePermissions
    /// has no equivalent for.
    /// </summary>
    public SMSMeteringRulePermissions(bool bSetAllPermissions)
    {
      this.Administer = bSetAllPermissions;
      this.Create = bSetAllPermissions;
      this.Delegate = bSetAllPermissions;
      this.Delete = bSetAllPermissions;
      this.Modify = bSetAllPermissions;
      this.Read = bSetAllPermissions;
      this.ManageFolders = bSetAllPermissions;
    }

    public bool ManageFolders
    {
      // Bit 17 is specific to metering rules. The common permissions above it come from
      // SMSSecurityPermissions.
      get { return base.GetBit( 17 ); }
      set { base.SetBit( 17, value ); }
    }

    public override string ToString()
    {
      string sPermList = base.ToString();
      if( this.ManageFolders ) sPermList = AddPermission( sPermList, "Manage Folders" );
      return sPermList;
    }
  }

  public class SMSSoftwareUpdatePermissions : SMSSecurityPermissions
  {
    //Called by SMSSecurityPermissions class properties to create new instance
    internal SMSSoftwareUpdatePermissions( SMSSecurityPermissions oPerms ) : base( oPerms.m_iPermissions ) { }
    //Called by SMSSecurityPermissions class properties to create new instance
    internal SMSSoftwareUpdatePermissions( int iPermissions ) : base( iPermissions ) { }

    public SMSSoftwareUpdatePermissions() : base() { }
    public SMSSoftwareUpdatePermissions(bool bSetAllPermissions)
    {
        this.Administer = bSetAllPermissions;
        this.Create = bSetAllPermissions;
        this.Delegate = bSetAllPermissions;
        this.Delete = bSetAllPermissions;
        this.Modify = bSetAllPermissions;
        this.Read = bSetAllPermissions;
    }
  }

  /// <summary>
  /// Defines a schedule for SMS 2003 objects
  /// Time/Dates are in 24hour format
  /// </summary>
  public abstract class SMSScheduleToken
  {
    internal const uint MASKBITS_6 = 0x3F;
    internal const uint MASKBITS_5 = 0x1F;
    internal const uint MASKBITS_4 = 0xF;
    internal const uint MASKBITS_3 = 0x7;
    internal const uint MASKBITS_2 = 0x3;
    internal const uint MASKBITS_1 = 0x1;

    internal const uint SCHED_TOKEN_RECUR_NONE = 1;
    internal const uint SCHED_TOKEN_RECUR_INTERVAL = 2;
    internal const uint SCHED_TOKEN_RECUR_WEEKLY = 3;
    internal const uint SCHED_TOKEN_RECUR_MONTHLY_BY_WEEKDAY = 4;
    internal const uint SCHED_TOKEN_RECUR_MONTHLY_BY_DATE = 5;

    public int DayDuration = 0;
    public int HourDuration = 0;
    public int MinuteDuration = 0;
    public bool IsGMT = false;
    public DateTime StartTime;

    public abstract ManagementObject GetWMIToken( WMIConnection oConnection );

    /// <summary>
    /// Writes the durations that every WMI token type shares, as GetTokenString encodes them
    /// </summary>
    /// <returns>The same WMI token object</returns>
    internal ManagementObject SetWMIDurations( ManagementObject oMgtToken )
    {
      oMgtToken.SetPropertyValue( "DayDuration", DayDuration );
      oMgtToken.SetPropertyValue( "HourDuration", HourDuration );
      oMgtToken.SetPropertyValue( "MinuteDuration", MinuteDuration );
      return oMgtToken;
    }
    
    /// <summary>
    /// Encodes the second dword in the token string (all types share the first dword)
    /// </summary>
    /// <returns>The encoded second dword from the string</returns>
    internal abstract uint EncodeSecondDWORD();

    internal SMSScheduleToken( DateTime dStartTime, bool bIsGMT )
    {
      this.DayDuration = 0;
      this.HourDuration = 0;
      this.MinuteDuration = 0;
      this.IsGMT = bIsGMT;
      this.StartTime = dStartTime;
    }
    internal SMSScheduleToken( DateTime dStartTime ) : this( dStartTime, false ) { }
    internal SMSScheduleToken() : this ( new DateTime( 1990, 1, 1, 0, 0, 0, 0 ), false ) { }

    /// <summary>
    /// Encodes the schedule into a SMS schedule token string
    /// </summary>
    /// <returns>The token string</returns>
    public string GetTokenString()
    {
      //Bit 7-12 specify StartMinute
      uint uiMin = (uint) this.StartTime.Minute; 

      //Bit 13-17 specify StartHour
      uint uiHour  = (uint) this.StartTime.Hour;

      //Bit 18-22 specify the day in the month when the assigned schedule starts to take effect.
      uint uiDay   = (uint) this.StartTime.Day;

      //Bit 23-26 specify the month when the assigned schedule starts to take effect.
      uint uiMonth = (uint) this.StartTime.Month;

      //Bit 27-32 specify the minute duration
      uint uiMinDuration = (uint) this.MinuteDuration;

      //Bit 33-38 specify the year when the assigned schedule starts to take effect.
      //A valid value for this part of the token is: 0 - 2033
      uint uiYear;
      // Years are clamped rather than rejected: 1969 encodes as 0 and decodes as 1970, and 2040
      // encodes as 63 and decodes as 2033, so out-of-range start years do not round-trip.
      if ( this.StartTime.Year < 1970 ) uiYear = 0;
      else if ( this.StartTime.Year > 2033 ) uiYear = MASKBITS_6;
      else uiYear = (uint) ( this.StartTime.Year - 1970 );

      uint uiFirstDword = 0;
      // First dword layout from the high bit down: minute (6 bits) at 26, hour (5) at 21, day (5)
      // at 16, month (4) at 12, year offset (6) at 6, minute duration (6) at 0. For 2005-03-15
      // 10:30 with no duration: 30<<26 | 10<<21 | 15<<16 | 3<<12 | 35<<6 = 0x794F38C0.
      uiFirstDword |= ( uiMin & MASKBITS_6 ) << 26;
      uiFirstDword |= ( uiHour & MASKBITS_5 ) << 21;
      uiFirstDword |= ( uiDay & MASKBITS_5 ) << 16;
      uiFirstDword |= ( uiMonth & MASKBITS_4 ) << 12;
      uiFirstDword |= ( uiYear & MASKBITS_6 ) << 6;
      // Durations are masked, not validated: a MinuteDuration of 70 is stored as 70 & 0x3F = 6.
      uiFirstDword |= ( uiMinDuration & MASKBITS_6 );

      //Bit 39-43 specify hour Duration
      uint uiHourDuration = (uint)HourDuration;

      //Bit 44-48 specify Day Duration
      uint uiDayDuration = (uint)DayDuration;

      //Bit 49 Specifies whether this is a UTC time
      uint uiIsUTC = (uint)(IsGMT ? 1 : 0);

      //Get the second dword that is implementation dependent
      uint uiSecondDword = EncodeSecondDWORD();
      // The subclass bits are ORed in first. Hour duration (bits 27-31), day duration (bits 22-26)
      // and the UTC flag (bit 0) are shared by every type, so a subclass must leave those bits
      // zero. The recurrence type sits at bit 19, and ReadFromTokenString dispatches on it.
      uiSecondDword |= ( uiHourDuration & MASKBITS_5 ) << 27;
      uiSecondDword |= ( uiDayDuration & MASKBITS_5 ) << 22;
      uiSecondDword |= uiIsUTC & MASKBITS_1;

      //Encode both dwords into their representitive hex string
      string sToken = uiFirstDword.ToString( "X8" ) + uiSecondDword.ToString( "X8" );
      return sToken;
    }

    /// <summary>
    /// Decodes a schedule token string and returns an equivelant schedule object
    /// </summary>
    /// <param name="sScheduleTokenString">Schedule token string to decode</param>
    /// <returns>Schedule token object</returns>
    public static SMSScheduleToken ReadFromTokenString( string sScheduleTokenString )
    {
      // Only the length is checked, so a 16-character string with non-hex characters fails later
      // inside Convert.ToUInt32 with a FormatException rather than an ArgumentException. A null
      // string throws NullReferenceException here.
      if ( !( sScheduleTokenString.Length == 16 ) ) throw new ArgumentException( "Cannot specify a blank schedule token string" );

      string sFirstDword = sScheduleTokenString.Substring( 0, 8 );
      string sSecondDword = sScheduleTokenString.Substring( 8, 8 );

      uint uiFirstDword = Convert.ToUInt32( sFirstDword, 16 );
      uint uiSecondDword = Convert.ToUInt32( sSecondDword, 16 );

      uint uiStartMinutes = ( ( uiFirstDword >> 26 ) & MASKBITS_6 );
      uint uiStartHour = ( ( uiFirstDword >> 21 ) & MASKBITS_5 );
      uint uiStartDay = ( ( uiFirstDword >> 16 ) & MASKBITS_5 );
      uint uiStartMonth = ( ( uiFirstDword >> 12 ) & MASKBITS_4 );
      uint uiStartYear = ( ( uiFirstDword >> 6 ) & MASKBITS_6 );
      uint uiMinuteDuration = ( ( uiFirstDword ) & MASKBITS_6 );

      uint uiHourDuration = ( ( uiSecondDword >> 27 ) & MASKBITS_5 );
      uint uiDayDuration = ( ( uiSecondDword >> 22 ) & MASKBITS_5 );
      // A 3-bit type can hold 0..7, but only 1..5 are mapped. Anything else reaches the default
      // case and throws.
      uint uiRecurType = ( ( uiSecondDword >> 19 ) & MASKBITS_3 );
      uint uiIsUTC = ( ( uiSecondDword ) & MASKBITS_1 );
      
      // The year field is an offset from 1970, so a 6-bit value of 0..63 yields 1970..2033. A
      // month or day field of 0 (for example an all-zero first dword) makes this DateTime
      // constructor throw ArgumentOutOfRangeException.
      DateTime dtStartTime = new DateTime( (int)uiStartYear + 1970, (int)uiStartMonth, (int)uiStartDay, (int)uiStartHour, (int)uiStartMinutes, 0 );
      bool bIsUTC = ( uiIsUTC == MASKBITS_1 ? true : false );

      SMSScheduleToken oToken = null;

      switch( uiRecurType )
      {
        case SCHED_TOKEN_RECUR_NONE:
          oToken = new SMSScheduleToken_NonRecurring( dtStartTime, bIsUTC );
          break;
        case SCHED_TOKEN_RECUR_INTERVAL:

          uint uiMinuteSpan = ( ( uiSecondDword >> 13 ) & MASKBITS_6 );
          uint uiHourSpan = ( ( uiSecondDword >> 8 ) & MASKBITS_5 );
          uint uiDaySpan = ( ( uiSecondDword >> 3 ) & MASKBITS_5 );

          //Default to days
          IntervalTypes eIntervalType = IntervalTypes.Days;
          uint uiInterval = uiDaySpan;

          //Spans are mutually exclusive
          if ( uiMinuteSpan != 0 ) { eIntervalType = IntervalTypes.Minutes; uiInterval = uiMinuteSpan; }
          else if ( uiHourSpan != 0 ) { eIntervalType = IntervalTypes.Hours; uiInterval = uiHourSpan; }
          
          oToken = new SMSScheduleToken_RecurInterval( eIntervalType, (int)uiInterval, dtStartTime, bIsUTC );
          break;
        case SCHED_TOKEN_RECUR_WEEKLY:
          uint uiWeekDayWeekly = ( ( uiSecondDword >> 16 ) & MASKBITS_3 );
          uint uiNumberOfWeeksWeekly = ( ( uiSecondDword >> 13 ) & MASKBITS_3 );
          WeekDays eWeekDayWeekly = GetWeekDayFromID( uiWeekDayWeekly );
          
          oToken = new SMSScheduleToken_RecurWeekly( eWeekDayWeekly, (int)uiNumberOfWeeksWeekly, dtStartTime, bIsUTC );
          break;
        case SCHED_TOKEN_RECUR_MONTHLY_BY_WEEKDAY:
          uint uiWeekDayMonthlyWeekday = ( ( uiSecondDword >> 16 ) & MASKBITS_3 );
          uint uiNumberOfMonthsMonthlyWeekday = ( ( uiSecondDword >> 12 ) & MASKBITS_4 );
          uint uiWeekOrderMonthlyWeekday = ( ( uiSecondDword >> 9 ) & MASKBITS_3 );
          WeekDays eWeekDayMonthlyWeekday = GetWeekDayFromID( uiWeekDayMonthlyWeekday );
          WeekOrders eWeekOrderMonthlyWeekday = GetWeekOrderFromID( uiWeekOrderMonthlyWeekday );

          oToken = new SMSScheduleToken_RecurMonthlyByWeekday( eWeekDayMonthlyWeekday, eWeekOrderMonthlyWeekday, (int)uiNumberOfMonthsMonthlyWeekday, dtStartTime, bIsUTC );
          break;
        case SCHED_TOKEN_RECUR_MONTHLY_BY_DATE:
          uint uiMonthDayMonthlyDate = ( ( uiSecondDword >> 14 ) & MASKBITS_5 );
          uint uiNumberOfMonthsMonthlyDate = ( ( uiSecondDword >> 10 ) & MASKBITS_4 );

          oToken = new SMSScheduleToken_RecurMonthlyByDate( (int)uiMonthDayMonthlyDate, (int)uiNumberOfMonthsMonthlyDate, dtStartTime, bIsUTC );
          break;
        default:
          throw new ArgumentException( "Invalid Schedule Token" );
      }

      // The durations are decoded from the shared bits and applied after construction, because the
      // subclass constructors reset them to 0 through the base constructor.
      oToken.DayDuration = (int)uiDayDuration;
      oToken.HourDuration = (int)uiHourDuration;
      oToken.MinuteDuration = (int)uiMinuteDuration;

      return oToken;
    }

    /// <summary>
    /// Decodes a WMI schedule object and returns an equivelant schedule object
    /// </summary>
    /// <param name="oWMISchedToken">WMI SMS_ST_* token object</param>
    /// <returns>Schedule token object</returns>
    public static SMSScheduleToken ReadFromWMIToken( ManagementBaseObject oWMISchedToken )
    {
      // Each cast unboxes directly, so a property that is null or of another CIM type throws
      // InvalidCastException or NullReferenceException.
      DateTime dtStartTime = SDKHelper.ConvertSMSTimeToDateTime( (string) oWMISchedToken.GetPropertyValue( "StartTime" ) );
      bool bIsGMT = ( bool ) oWMISchedToken.GetPropertyValue( "IsGMT" );
      uint uiDayDuration = ( uint ) oWMISchedToken.GetPropertyValue( "DayDuration" );
      uint uiHourDuration = ( uint ) oWMISchedToken.GetPropertyValue( "HourDuration" );
      uint uiMinuteDuration = ( uint ) oWMISchedToken.GetPropertyValue( "MinuteDuration" );

      SMSScheduleToken oToken = null;

      switch ( oWMISchedToken.ClassPath.ClassName )
      {

        case "SMS_ST_NonRecurring":
          oToken = new SMSScheduleToken_NonRecurring( dtStartTime, bIsGMT );
          break;

        case "SMS_ST_RecurInterval":
          uint uiDaySpan = ( uint ) oWMISchedToken.GetPropertyValue( "DaySpan" );
          uint uiHourSpan = ( uint ) oWMISchedToken.GetPropertyValue( "HourSpan" );
          uint uiMinuteSpan = ( uint ) oWMISchedToken.GetPropertyValue( "MinuteSpan" );

          // The span precedence here is days, then hours, then minutes. This is the reverse of
          // ReadFromTokenString, so if several spans are set, the two decoders disagree.
          if ( uiDaySpan != 0 ) oToken = new SMSScheduleToken_RecurInterval( IntervalTypes.Days, (int)uiDaySpan, dtStartTime, bIsGMT );
          else if ( uiHourSpan != 0 ) oToken = new SMSScheduleToken_RecurInterval( IntervalTypes.Hours, (int)uiHourSpan, dtStartTime, bIsGMT );
          else oToken = new SMSScheduleToken_RecurInterval( IntervalTypes.Minutes, (int)uiMinuteSpan, dtStartTime, bIsGMT );
          break;

        case "SMS_ST_RecurMonthlyByDate":

          uint uiMonthDay = ( uint ) oWMISchedToken.GetPropertyValue( "MonthDay" );
          uint uiForNumberOfMonthsDate = ( uint ) oWMISchedToken.GetPropertyValue( "ForNumberOfMonths" );

          oToken = new SMSScheduleToken_RecurMonthlyByDate( (int)uiMonthDay, (int)uiForNumberOfMonthsDate, dtStartTime, bIsGMT );
          break;

        case "SMS_ST_RecurMonthlyByWeekday":

          uint uiDayWeekday = ( uint ) oWMISchedToken.GetPropertyValue( "Day" );
          uint uiForNumberOfMonthsWeekday = ( uint ) oWMISchedToken.GetPropertyValue( "ForNumberOfMonths" );
          uint uiWeekOrder = ( uint ) oWMISchedToken.GetPropertyValue( "WeekOrder" );

          WeekDays eWeekdayMonthly = GetWeekDayFromID( uiDayWeekday );
          WeekOrders eWeekOrderMonthly = GetWeekOrderFromID( uiWeekOrder );

          oToken = new SMSScheduleToken_RecurMonthlyByWeekday( eWeekdayMonthly, eWeekOrderMonthly, (int)uiForNumberOfMonthsWeekday, dtStartTime, bIsGMT );
          break;

        case "SMS_ST_RecurWeekly":
          uint uiDayWeekly = ( uint ) oWMISchedToken.GetPropertyValue( "Day" );
          uint uiNumberOfWeeks = ( uint ) oWMISchedToken.GetPropertyValue( "ForNumberOfWeeks" );
          WeekDays eWeekDayWeekly = GetWeekDayFromID( uiDayWeekly );

          oToken = new SMSScheduleToken_RecurWeekly( eWeekDayWeekly, (int)uiNumberOfWeeks, dtStartTime, bIsGMT );
          break;

      }
      //Unrecognized token type
      if ( oToken == null ) return null;

      // As in ReadFromTokenString, the durations are applied after construction.
      oToken.DayDuration = (int)uiDayDuration;
      oToken.HourDuration = (int)uiHourDuration;
      oToken.MinuteDuration = (int)uiMinuteDuration;

      return oToken;
    }

    /// <summary>
    /// Converts a WeekDays enum into a SMS day id
    /// </summary>
    /// <param name="eWeekDay">WeekDay</param>
    /// <returns>SMS ID</returns>
    internal uint GetIDForWeekDay( WeekDays eWeekDay )
    {
      switch ( eWeekDay )
      {
        case WeekDays.Sunday: return 1;
        case WeekDays.Monday: return 2;
        case WeekDays.Tuesday: return 3;
        case WeekDays.Wednesday: return 4;
        case WeekDays.Thursday: return 5;
        case WeekDays.Friday: return 6;
        case WeekDays.Saturday: return 7;
        // IDs run 1 (Sunday) to 7 (Saturday), so they fit the 3-bit day fields. Unknown enum
        // values fall back to Sunday.
        default: return 1;
      }
    }

    /// <summary>
    /// Converts a SMS day ID into WeekDays enum
    /// </summary>
    /// <param name="uiWeekDay">ID Returned from SMS</param>
    /// <returns>WeekDays enum</returns>
    private static WeekDays GetWeekDayFromID( uint uiWeekDay )
    {
      switch ( uiWeekDay )
      {
        case 1: return WeekDays.Sunday;
        case 2: return WeekDays.Monday;
        case 3: return WeekDays.Tuesday;
        case 4: return WeekDays.Wednesday;
        case 5: return WeekDays.Thursday;
        case 6: return WeekDays.Friday;
        case 7: return WeekDays.Saturday;
        // IDs 0 and anything outside 1..7 decode as Sunday, so a zero or garbage field never
        // throws.
        default: return WeekDays.Sunday;
      }
    }

    /// <summary>
    /// Converts a WeekOrders enum into its SMS ID
    /// </summary>
    /// <param name="eWeekOrder">The WeekOrder</param>
    /// <returns>The SMS ID of the parameter</returns>
    internal uint GetIDForWeekOrder( WeekOrders eWeekOrder )
    {
      switch ( eWeekOrder )
      {
        case WeekOrders.First: return 1;
        case WeekOrders.Second: return 2;
        case WeekOrders.Third: return 3;
        case WeekOrders.Fourth: return 4;
        // Last is encoded as 0, not 5, which keeps it inside the 3-bit week-order field.
        case WeekOrders.Last: return 0;
        default: return 1;
      }
    }

    /// <summary>
    /// Converts a SMS week order into its WeekOrders enum
    /// </summary>
    /// <param name="uiWeekOrder">The reported ID from the schedule token</param>
    /// <returns>WeekOrders enum</returns>
    private static WeekOrders GetWeekOrderFromID( uint uiWeekOrder )
    {
      switch ( uiWeekOrder )
      {
        case 1: return WeekOrders.First;
        case 2: return WeekOrders.Second;
        case 3: return WeekOrders.Third;
        case 4: return WeekOrders.Fourth;
        case 0: return WeekOrders.Last;
        // Values 5..7 from the 3-bit field have no mapping and decode as First.
        default: return WeekOrders.First;
      }
    }
  }

  /// <summary>
  /// Collection for storing instances of schedule token objects.
  /// </summary>
  public sealed class SMSScheduleTokenCollection : IEnumerable
  {
    private ArrayList m_alTokens = new ArrayList();

    internal SMSScheduleTokenCollection() { }

    //Constructor for parsing the "string" version of the tokens
    internal SMSScheduleTokenCollection( string sScheduleTokens )
    {
      // The input must be a whole multiple of 16 characters. A trailing fragment makes Substring
      // throw ArgumentOutOfRangeException, and an empty string yields an empty collection. A null
      // string throws NullReferenceException.
      while ( sScheduleTokens.Length > 0 )
      {
        string sToken = sScheduleTokens.Substring( 0, 16 );
        sScheduleTokens = sScheduleTokens.Substring( 16 );
        SMSScheduleToken oParsedToken = SMSScheduleToken.ReadFromTokenString( sToken );
        m_alTokens.Add( oParsedToken );
      }
    }

    /// <summary>
    /// Returns a hex string containing the encoded schedule
    /// </summary>
    /// <returns>Token string</returns>
    public string GetTokenString()
    {
      string sTokenString = "";
      // Tokens are concatenated in list order with no separator, which matches the 16-character
      // chunking in the string constructor.
      foreach ( SMSScheduleToken oToken in m_alTokens ) sTokenString += oToken.GetTokenString();
      return sTokenString;
    }

    public int Count { get { return m_alTokens.Count; } }
    public void Clear() { m_alTokens.Clear(); }
    public void Add( SMSScheduleToken oToken ) { m_alTokens.Add( oToken ); }
    public void Insert( SMSScheduleToken oToken, int iIndex ) { m_alTokens.Insert( iIndex, oToken ); }
    public void Remove( SMSScheduleToken oToken ) { m_alTokens.Remove( oToken ); }
    public void RemoveAt( int iIndex ) { m_alTokens.RemoveAt( iIndex ); }
    /// <summary>
    /// The cast assumes only tokens were added. Add and Insert accept only SMSScheduleToken, so the
    /// cast always holds.
    /// </summary>
    public SMSScheduleToken this[ int iIndex ] { get { return (SMSScheduleToken) m_alTokens[ iIndex ]; } }

    /// <summary>
    /// Enumerates the items in the tokens collection
    /// </summary>
    /// <returns>IEnumerator</returns>
    public IEnumerator GetEnumerator() { return m_alTokens.GetEnumerator(); }
  }

  /// <summary>
  /// Schedule representing a single event
  /// </summary>
  public sealed class SMSScheduleToken_NonRecurring : SMSScheduleToken
  {
    public SMSScheduleToken_NonRecurring( DateTime dStartTime, bool bIsGMT ) : base( dStartTime, bIsGMT ) { }
    public SMSScheduleToken_NonRecurring( DateTime dStartTime ) : base( dStartTime ) { }
    public SMSScheduleToken_NonRecurring() : base() { }

    /// <summary>
    /// Generate an equivelant WMI Schedule token object
    /// </summary>
    /// <param name="oConnection">A valid WMIConnection</param>
    /// <returns>WMI schedule token object</returns>
    public override ManagementObject GetWMIToken( WMIConnection oConnection )
    {
      ManagementObject oMgtToken = oConnection.CreateInstance( "SMS_ST_NonRecurring" );

      oMgtToken.SetPropertyValue( "StartTime", SDKHelper.ConvertDateTimeToSMSTime( StartTime ) );
      oMgtToken.SetPropertyValue( "IsGMT", IsGMT );

      return SetWMIDurations( oMgtToken );
    }

    /// <summary>
    /// Encodes the second dword in the token string (all types share the first dword)
    /// </summary>
    /// <returns>The encoded second dword from the string</returns>
    internal override uint EncodeSecondDWORD()
    {
      uint uiSchedType = SCHED_TOKEN_RECUR_NONE << 19;
      return uiSchedType;
    }

    public override string ToString()
    {
      return "Occurs on " + this.StartTime;
    }
  }

  /// <summary>
  /// Schedule representing a recurring event based on a set interval
  /// </summary>
  public sealed class SMSScheduleToken_RecurInterval : SMSScheduleToken
  {
    public IntervalTypes IntervalType;
    public int Interval;

    /// <summary>
    /// Constructor sets basic schedule information
    /// </summary>
    /// <param name="eIntervalType">Interval measurement type</param>
    /// <param name="iInterval">Number of IntervalTypes for this schedule</param>
    public SMSScheduleToken_RecurInterval( IntervalTypes eIntervalType, int iInterval, DateTime dStartTime, bool bIsGMT ) : base( dStartTime, bIsGMT )
    {
      this.IntervalType = eIntervalType;
      this.Interval = iInterval;
    }
    public SMSScheduleToken_RecurInterval( IntervalTypes eIntervalType, int iInterval, DateTime dStartTime ) : base( dStartTime ) 
    {
      this.IntervalType = eIntervalType;
      this.Interval = iInterval;
    }
    public SMSScheduleToken_RecurInterval( IntervalTypes eIntervalType, int iInterval ) : base ()
    {
      this.IntervalType = eIntervalType;
      this.Interval = iInterval;
    }

    /// <summary>
    /// Generate an equivelant WMI Schedule token object
    /// </summary>
    /// <param name="oConnection">A valid WMIConnection</param>
    /// <returns>WMI schedule token object</returns>
    public override ManagementObject GetWMIToken( WMIConnection oConnection )
    {
      ManagementObject oMgtToken = oConnection.CreateInstance( "SMS_ST_RecurInterval" );

      oMgtToken.SetPropertyValue( "StartTime", SDKHelper.ConvertDateTimeToSMSTime( StartTime ) );
      oMgtToken.SetPropertyValue( "IsGMT", IsGMT );

      //Set all the spans to 0 and then adjust the one that we were told too
      oMgtToken.SetPropertyValue( "DaySpan", 0 );
      oMgtToken.SetPropertyValue( "HourSpan", 0 );
      oMgtToken.SetPropertyValue( "MinuteSpan", 0 );

      switch ( this.IntervalType )
      {
        case IntervalTypes.Days: oMgtToken.SetPropertyValue( "DaySpan", this.Interval ); break;
        case IntervalTypes.Hours: oMgtToken.SetPropertyValue( "HourSpan", this.Interval ); break;
        case IntervalTypes.Minutes: oMgtToken.SetPropertyValue( "MinuteSpan", this.Interval ); break;
      }

      return SetWMIDurations( oMgtToken );
    }

    internal override uint EncodeSecondDWORD()
    {
      uint uiSchedType = SCHED_TOKEN_RECUR_INTERVAL << 19;

      switch ( this.IntervalType )
      {
        // The minute span is 6 bits (0..63), while the hour and day spans are 5 bits (0..31).
        // Larger intervals wrap silently: 40 hours are stored as 40 & 0x1F = 8.
        case IntervalTypes.Minutes: uiSchedType = uiSchedType | (uint)((this.Interval & MASKBITS_6) << 13); break;
        case IntervalTypes.Hours: uiSchedType = uiSchedType | (uint)((this.Interval & MASKBITS_5) << 8); break;
        case IntervalTypes.Days: uiSchedType = uiSchedType | (uint)((this.Interval & MASKBITS_5) << 3); break;
      }
      return uiSchedType;
    }

    public override string ToString()
    {
      switch ( this.IntervalType )
      {
        case IntervalTypes.Days: return "Occurs every " + this.Interval + " day(s) effective " + this.StartTime;
        case IntervalTypes.Hours: return "Occurs every " + this.Interval + " hour(s) effective " + this.StartTime;
        case IntervalTypes.Minutes: return "Occurs every " + this.Interval + " minute(s) effective " + this.StartTime;
        default: return "Invalid Schedule Token";
      }
    }
  }

  /// <summary>
  /// Schedule representing a recurring event in a weekly timeframe
  /// </summary>
  public sealed class SMSScheduleToken_RecurWeekly : SMSScheduleToken
  {
    public WeekDays WeekDay;
    public int NumberOfWeeks;
    
    /// <summary>
    /// Constructs a schedule with the day of the week and number of weeks to occur in
    /// </summary>
    /// <param name="eWeekDay">WeekDay to occur on</param>
    /// <param name="iNumberOfWeeks">Number of Weeks to recurr</param>
    public SMSScheduleToken_RecurWeekly( WeekDays eWeekDay, int iNumberOfWeeks, DateTime dStartTime, bool bIsGMT ) : base( dStartTime, bIsGMT ) 
    {
      this.WeekDay = eWeekDay;
      this.NumberOfWeeks = iNumberOfWeeks;
    }
    public SMSScheduleToken_RecurWeekly( WeekDays eWeekDay, int iNumberOfWeeks, DateTime dStartTime ) : base( dStartTime )
    {
      this.WeekDay = eWeekDay;
      this.NumberOfWeeks = iNumberOfWeeks;
    }
    public SMSScheduleToken_RecurWeekly( WeekDays eWeekDay, int iNumberOfWeeks ) : base ()
    {
      this.WeekDay = eWeekDay;
      this.NumberOfWeeks = iNumberOfWeeks;
    }

    /// <summary>
    /// Generate an equivelant WMI Schedule token object
    /// </summary>
    /// <param name="oConnection">A valid WMIConnection</param>
    /// <returns>WMI schedule token object</returns>
    public override ManagementObject GetWMIToken( WMIConnection oConnection )
    {
      ManagementObject oMgtToken = oConnection.CreateInstance( "SMS_ST_RecurWeekly" );

      oMgtToken.SetPropertyValue( "StartTime", SDKHelper.ConvertDateTimeToSMSTime( StartTime ) );
      oMgtToken.SetPropertyValue( "IsGMT", IsGMT );
      oMgtToken.SetPropertyValue( "Day", GetIDForWeekDay( this.WeekDay ) );
      oMgtToken.SetPropertyValue( "ForNumberOfWeeks", this.NumberOfWeeks );

      return SetWMIDurations( oMgtToken );
    }

    internal override uint EncodeSecondDWORD()
    {
      uint uiSchedType = SCHED_TOKEN_RECUR_WEEKLY << 19;
      uiSchedType = uiSchedType | ( ( GetIDForWeekDay( this.WeekDay ) & MASKBITS_3 ) << 16 );
      // NumberOfWeeks has 3 bits, so only 0..7 survive. For example, 9 weeks encodes as 1.
      uiSchedType = uiSchedType | ( (uint)( ( this.NumberOfWeeks & MASKBITS_3 ) << 13 ) );

      return uiSchedType;
    }

    public override string ToString()
    {
      return "Occurs every " + this.NumberOfWeeks + " week(s) on " + System.Enum.GetName( typeof( WeekDays ), this.WeekDay ) + " effective " + this.StartTime;
    }
  }

  /// <summary>
  /// Schedule representing a recurring event in a monthly timeframe
  /// </summary>
  public sealed class SMSScheduleToken_RecurMonthlyByWeekday : SMSScheduleToken
  {
    public WeekDays WeekDay;
    public WeekOrders WeekOrder;
    public int NumberOfMonths;

    /// <summary>
    /// Constructs a schedule that occurs on the ith nth day of the month for n months
    /// </summary>
    /// <param name="eWeekDay">The day of the week to occur</param>
    /// <param name="eWeekOrder">The order to occur in</param>
    /// <param name="iNumberOfMonths">How often to repeat</param>
    public SMSScheduleToken_RecurMonthlyByWeekday( WeekDays eWeekDay, WeekOrders eWeekOrder, int iNumberOfMonths, DateTime dStartTime, bool bIsGMT ) : base( dStartTime, bIsGMT ) 
    {
      this.WeekDay = eWeekDay;
      this.WeekOrder = eWeekOrder;
      this.NumberOfMonths = iNumberOfMonths;
    }
    public SMSScheduleToken_RecurMonthlyByWeekday( WeekDays eWeekDay, WeekOrders eWeekOrder, int iNumberOfMonths, DateTime dStartTime ) : base( dStartTime )
    {
      this.WeekDay = eWeekDay;
      this.WeekOrder = eWeekOrder;
      this.NumberOfMonths = iNumberOfMonths;
    }
    public SMSScheduleToken_RecurMonthlyByWeekday( WeekDays eWeekDay, WeekOrders eWeekOrder, int iNumberOfMonths ) : base()
    {
      this.WeekDay = eWeekDay;
      this.WeekOrder = eWeekOrder;
      this.NumberOfMonths = iNumberOfMonths;
    }

    /// <summary>
    /// Generate an equivelant WMI Schedule token object
    /// </summary>
    /// <param name="oConnection">A valid WMIConnection</param>
    /// <returns>WMI schedule token object</returns>
    public override ManagementObject GetWMIToken( WMIConnection oConnection )
    {
      ManagementObject oMgtToken = oConnection.CreateInstance( "SMS_ST_RecurMonthlyByWeekday" );

      oMgtToken.SetPropertyValue( "StartTime", SDKHelper.ConvertDateTimeToSMSTime( StartTime ) );
      oMgtToken.SetPropertyValue( "IsGMT", IsGMT );
      oMgtToken.SetPropertyValue( "Day", GetIDForWeekDay( this.WeekDay ) );
      oMgtToken.SetPropertyValue( "WeekOrder", GetIDForWeekOrder( this.WeekOrder ) );
      oMgtToken.SetPropertyValue( "ForNumberOfMonths", this.NumberOfMonths );

      return SetWMIDurations( oMgtToken );
    }

    internal override uint EncodeSecondDWORD()
    {
      uint uiSchedType = SCHED_TOKEN_RECUR_MONTHLY_BY_WEEKDAY << 19;
      uiSchedType = uiSchedType | ( ( GetIDForWeekDay( this.WeekDay ) & MASKBITS_3 ) << 16 );
      // NumberOfMonths is 4 bits (0..15). The week order, at bit 9, is 3 bits and holds 0 for
      // Last.
      uiSchedType = uiSchedType | ( (uint)( ( this.NumberOfMonths & MASKBITS_4 ) << 12 ) );
      uiSchedType = uiSchedType | ( ( GetIDForWeekOrder( this.WeekOrder ) & MASKBITS_3 ) << 9 );
      
      return uiSchedType;
    }

    public override string ToString()
    {
      return "Occurs the " + System.Enum.GetName( typeof( WeekOrders ), this.WeekOrder ) + " " + System.Enum.GetName( typeof( WeekDays ), this.WeekDay ) + " of every " + this.NumberOfMonths + " month(s) effective " + this.StartTime;
    }
  }

  /// <summary>
  /// Schedule representing a recurring event that occurs monthly based on
  /// a set day.
  /// </summary>
  public sealed class SMSScheduleToken_RecurMonthlyByDate : SMSScheduleToken
  {
    public int MonthDay;
    public int NumberOfMonths;

    /// <summary>
    /// Construct a schedule that occurs monthly based on an ith date
    /// </summary>
    /// <param name="iMonthDay">Day of the month to recur on. Specify 0 for the last day of the month</param>
    /// <param name="iNumberOfMonths">How often to repeat</param>
    public SMSScheduleToken_RecurMonthlyByDate( int iMonthDay, int iNumberOfMonths, DateTime dStartTime, bool bIsGMT ) : base( dStartTime, bIsGMT ) 
    {
      this.MonthDay = iMonthDay;
      this.NumberOfMonths = iNumberOfMonths;
    }
    public SMSScheduleToken_RecurMonthlyByDate( int iMonthDay, int iNumberOfMonths, DateTime dStartTime ) : base( dStartTime ) 
    {
      this.MonthDay = iMonthDay;
      this.NumberOfMonths = iNumberOfMonths;
    }
    public SMSScheduleToken_RecurMonthlyByDate( int iMonthDay, int iNumberOfMonths ) : base()
    {
      this.MonthDay = iMonthDay;
      this.NumberOfMonths = iNumberOfMonths;
    }

    /// <summary>
    /// Generate an equivelant WMI Schedule token object
    /// </summary>
    /// <param name="oConnection">A valid WMIConnection</param>
    /// <returns>WMI schedule token object</returns>
    public override ManagementObject GetWMIToken( WMIConnection oConnection )
    {
      ManagementObject oMgtToken = oConnection.CreateInstance( "SMS_ST_RecurMonthlyByDate" );

      oMgtToken.SetPropertyValue( "StartTime", SDKHelper.ConvertDateTimeToSMSTime( StartTime ) );
      oMgtToken.SetPropertyValue( "IsGMT", IsGMT );
      oMgtToken.SetPropertyValue( "MonthDay", this.MonthDay );
      oMgtToken.SetPropertyValue( "ForNumberOfMonths", this.NumberOfMonths );

      return SetWMIDurations( oMgtToken );
    }

    internal override uint EncodeSecondDWORD()
    {
      uint uiSchedType = SCHED_TOKEN_RECUR_MONTHLY_BY_DATE << 19;

      // MonthDay is 5 bits (0..31), and 0 means the last day of the month, as ToString shows.
      uiSchedType = uiSchedType | (uint)( ( this.MonthDay & MASKBITS_5 ) << 14 );
      uiSchedType = uiSchedType | (uint)( ( this.NumberOfMonths & MASKBITS_4 ) << 10 );

      return uiSchedType;
    }

    public override string ToString()
    {
      if ( this.MonthDay == 0 ) return "Occurs the last day of every " + this.NumberOfMonths + " month(s) effective " + this.StartTime;
      return "Occurs day " + this.MonthDay + " of every " + this.NumberOfMonths + " month(s) effective " + this.StartTime;
    }
  }
}
