/*
 * Static helpers used by the site-setting classes. They convert between DateTime and the
 * fixed-width SMS time string, build the NAL path and the in-memory SMS_SCI_SysResUse role
 * instance, map the site-system type to and from its text, and escape strings placed inside
 * double-quoted WMI query literals. CreateSysResUse depends on the type mapper and the NAL path
 * builder, and it leaves the Put to its caller.
 */
using System;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	public class SDKHelper
	{
		/// <summary>
		/// Builds yyyyMMddHHmmss from the date parts, each zero-padded, and then appends a fixed
		/// suffix. For example, 2004-03-05 07:08:09 gives 20040305070809.000000+***. Kind, time
		/// zone and milliseconds are ignored.
		/// </summary>
		public static String ConvertDateTimeToSMSTime(DateTime oDate)
		{
			String sConvertedDateTime =
				Convert.ToString(oDate.Year).PadLeft(4, '0') +
				Convert.ToString(oDate.Month).PadLeft(2, '0') +
				Convert.ToString(oDate.Day).PadLeft(2, '0') +
				Convert.ToString(oDate.Hour).PadLeft(2, '0') +
				Convert.ToString(oDate.Minute).PadLeft(2, '0') +
				Convert.ToString(oDate.Second).PadLeft(2, '0') +
				".000000+***";

			return sConvertedDateTime;
		}

		/// <summary>
		/// Reads the first 14 characters by position and ignores the rest. A shorter string throws
		/// ArgumentOutOfRangeException, non-digits throw FormatException, and an invalid date such
		/// as month 13 throws in the DateTime constructor.
		/// </summary>
		public static DateTime ConvertSMSTimeToDateTime(String sDateTime)
		{
			UInt16 iYear = Convert.ToUInt16(sDateTime.Substring(0, 4));
			UInt16 iMonth = Convert.ToUInt16(sDateTime.Substring(4, 2));
			UInt16 iDay = Convert.ToUInt16(sDateTime.Substring(6, 2));
			UInt16 iHour = Convert.ToUInt16(sDateTime.Substring(8, 2));
			UInt16 iMinute = Convert.ToUInt16(sDateTime.Substring(10, 2));
			UInt16 iSecond = Convert.ToUInt16(sDateTime.Substring(12, 2));

			DateTime oDate = new DateTime(iYear, iMonth, iDay, iHour, iMinute, iSecond);
			return oDate;
		}

		internal static ManagementObject CreateSysResUse(SMSSiteSettings oSiteSettings, SiteSystemTypes eSiteSystemType, String sName, String sRoleName)
		{
			String sNetworkOSPath = sName;
			// Adds two leading backslashes when they are missing, so SRV becomes \\SRV and the NAL
			// path below always holds the UNC form.
			if (!sNetworkOSPath.StartsWith("\\\\"))
				sNetworkOSPath = "\\\\" + sNetworkOSPath;
			ManagementClass oClass = oSiteSettings.Connection.GetClass("SMS_SCI_SysResUse", oSiteSettings.Context);
			ManagementObject oSysResUse = oClass.CreateInstance();
			String sNALType = GetStringFromSiteSystemType(eSiteSystemType);
			String sNALPath = CreateNALPath(sNetworkOSPath, oSiteSettings.SiteCode);
			oSysResUse.SetPropertyValue("SiteCode", oSiteSettings.SiteCode);
			oSysResUse.SetPropertyValue("RoleName", sRoleName);
			oSysResUse.SetPropertyValue("NetworkOSPath", sNetworkOSPath);
			oSysResUse.SetPropertyValue("NALType", sNALType);
			oSysResUse.SetPropertyValue("NALPath", sNALPath);
			oSysResUse.SetPropertyValue("ItemType", "System Resource Usage");
			oSysResUse.SetPropertyValue("ItemName", sNALPath + "," + sRoleName);
			
			return oSysResUse;
		}

		/// <summary>
		/// Any other text, including null, falls back to WindowsNTServer. The reverse mapper below
		/// does the same for unknown values.
		/// </summary>
		internal static SiteSystemTypes GetSiteSystemTypeFromString(String sSiteSystemType)
		{
			if (sSiteSystemType == "Windows NT Server")
				return SiteSystemTypes.WindowsNTServer;
			else if (sSiteSystemType == "Windows NT Share")
				return SiteSystemTypes.WindowsNTShare;
			else
				return SiteSystemTypes.WindowsNTServer;
		}

		internal static String GetStringFromSiteSystemType(SiteSystemTypes eSiteSystemType)
		{
			if (eSiteSystemType == SiteSystemTypes.WindowsNTServer)
				return "Windows NT Server";
			else if (eSiteSystemType == SiteSystemTypes.WindowsNTShare)
				return "Windows NT Share";
			else
				return "Windows NT Server";
		}
		
		/// <summary>
		/// Example: \\SRV with site code ABC gives ["Display=\\SRV\"]MSWNET:["SMS_SITE=ABC"]\\SRV\
		/// and this exact string is what queries on NALPath match.
		/// </summary>
		internal static String CreateNALPath(String sNetworkOSPath, String sSiteCode)
		{
			return
				"[\"Display=" +
				sNetworkOSPath +
				"\\\"]MSWNET:[\"SMS_SITE=" +
				sSiteCode +
				"\"]" +
				sNetworkOSPath +
				"\\";
		}

		/// <summary>
		/// Backslashes are doubled before quotes are escaped, so the backslash added for a quote is
		/// not doubled again. For example, a"b\c becomes a\"b\\c.
		/// </summary>
		internal static String EscapeWMIString(String sString)
		{
			if (sString == null)
				return sString;
			sString = sString.Replace("\\", "\\\\");
			return sString.Replace("\"", "\\\"");
		}
	}
}
