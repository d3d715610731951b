/*
 * Describes a platform as four strings: maximum version, minimum version, OS family name and
 * processor architecture. The class also offers named presets and a list type for such
 * descriptions. Every preset property builds a new instance on each read, so two reads of the same
 * preset are different objects with equal fields. The collection wraps an ArrayList. Its Contains
 * compares field values ignoring case, while Remove matches instances by reference.
 */
using System;
using System.Collections;
using System.Management;

namespace Microsoft.SystemsManagementServer.Automation
{
	/// <summary>
	/// Fields are set only in the constructor and exposed through get-only properties, so an
	/// instance never changes after it is built.
	/// </summary>
	public class SMSSupportedPlatform
	{
		private String m_sMaxVersion;
		public String MaxVersion
		{
			get { return m_sMaxVersion; }
		}

		private String m_sMinVersion;
		public String MinVersion
		{
			get { return m_sMinVersion; }
		}

		private String m_sName;
		public String Name
		{
			get { return m_sName; }
		}

		private String m_sPlatform;
		public String Platform
		{
			get { return m_sPlatform; }
		}

		/// <summary>
		/// Stores the arguments unchecked. A null is kept as is, and Contains in the collection
		/// will throw on it.
		/// </summary>
		public SMSSupportedPlatform(String sMaxVersion, String sMinVersion, String sName, String sPlatform)
		{
			m_sMaxVersion = sMaxVersion;
			m_sMinVersion = sMinVersion;
			m_sName = sName;
			m_sPlatform = sPlatform;
		}

		/// <summary>
		/// The broad presets span a range, with a minimum full of zeros and a maximum full of
		/// nines. For example, this one covers 0.00.0000.0 to 99.99.9999.9999 for Win 16 on I386.
		/// </summary>
		public static SMSSupportedPlatform AllWin16
		{
			get
			{
				return new SMSSupportedPlatform("99.99.9999.9999", "0.00.0000.0", "Win 16", "I386");
			}
		}

		public static SMSSupportedPlatform x86WinNT
		{
			get
			{
				return new SMSSupportedPlatform("99.99.9999.9999", "0.00.0000.0", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AlphaWinNT
		{
			get
			{
				return new SMSSupportedPlatform("99.99.9999.9999", "0.00.0000.0", "Win NT", "Alpha");
			}
		}

		public static SMSSupportedPlatform AllWin9x
		{
			get
			{
				return new SMSSupportedPlatform("99.99.9999.9999", "0.00.0000.0", "Win 9x", "I386");
			}
		}

		/// <summary>
		/// Shares name, architecture and minimum with AllWin9x but caps the maximum at
		/// 4.00.9999.9999.
		/// </summary>
		public static SMSSupportedPlatform AllWin95
		{
			get
			{
				return new SMSSupportedPlatform("4.00.9999.9999", "0.00.0000.0", "Win 9x", "I386");
			}
		}

		public static SMSSupportedPlatform AllWin95Vanilla
		{
			get
			{
				// The Vanilla and SP presets set minimum and maximum to the same string, so each
				// names one exact version instead of a range.
				return new SMSSupportedPlatform("4.00.0950.0", "4.00.0950.0", "Win 9x", "I386");
			}
		}

		public static SMSSupportedPlatform AllWin95OSR2
		{
			get
			{
				return new SMSSupportedPlatform("4.00.1111.2", "4.00.1111.2", "Win 9x", "I386");
			}
		}

		public static SMSSupportedPlatform AllWin98
		{
			get
			{
				return new SMSSupportedPlatform("4.10.9999.9999", "4.10.1998.0", "Win 9x", "I386");
			}
		}

		public static SMSSupportedPlatform AllWinME
		{
			get
			{
				return new SMSSupportedPlatform("4.90.9999.9999", "4.90.3000.0", "Win 9x", "I386");
			}
		}

		/// <summary>
		/// The 3.51 and 4.00 Win NT presets come in I386 and Alpha pairs that differ only in the
		/// Platform string.
		/// </summary>
		public static SMSSupportedPlatform x86WinNT351
		{
			get
			{
				return new SMSSupportedPlatform("3.51.9999.9999", "3.51.0000.0", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AlphaWinNT351
		{
			get
			{
				return new SMSSupportedPlatform("3.51.9999.9999", "3.51.0000.0", "Win NT", "Alpha");
			}
		}

		public static SMSSupportedPlatform x86WinNT351Vanilla
		{
			get
			{
				return new SMSSupportedPlatform("3.51.1057.0", "3.51.1057.0", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AlphaWinNT351Vanilla
		{
			get
			{
				return new SMSSupportedPlatform("3.51.1057.0", "3.51.1057.0", "Win NT", "Alpha");
			}
		}

		public static SMSSupportedPlatform x86WinNT351SP1
		{
			get
			{
				return new SMSSupportedPlatform("3.51.1057.1", "3.51.1057.1", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AlphaWinNT351SP1
		{
			get
			{
				return new SMSSupportedPlatform("3.51.1057.1", "3.51.1057.1", "Win NT", "Alpha");
			}
		}

		public static SMSSupportedPlatform x86WinNT351SP2
		{
			get
			{
				return new SMSSupportedPlatform("3.51.1057.2", "3.51.1057.2", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AlphaWinNT351SP2
		{
			get
			{
				return new SMSSupportedPlatform("3.51.1057.2", "3.51.1057.2", "Win NT", "Alpha");
			}
		}

		public static SMSSupportedPlatform x86WinNT351SP3
		{
			get
			{
				return new SMSSupportedPlatform("3.51.1057.3", "3.51.1057.3", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AlphaWinNT351SP3
		{
			get
			{
				return new SMSSupportedPlatform("3.51.1057.3", "3.51.1057.3", "Win NT", "Alpha");
			}
		}

		public static SMSSupportedPlatform x86WinNT351SP4
		{
			get
			{
				return new SMSSupportedPlatform("3.51.1057.4", "3.51.1057.4", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AlphaWinNT351SP4
		{
			get
			{
				return new SMSSupportedPlatform("3.51.1057.4", "3.51.1057.4", "Win NT", "Alpha");
			}
		}

		public static SMSSupportedPlatform x86WinNT351SP5
		{
			get
			{
				return new SMSSupportedPlatform("3.51.1057.5", "3.51.1057.5", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AlphaWinNT351SP5
		{
			get
			{
				return new SMSSupportedPlatform("3.51.1057.5", "3.51.1057.5", "Win NT", "Alpha");
			}
		}

		/// <summary>
		/// Same range shape as the 3.51 preset: 4.00.0000.0 up to 4.00.9999.9999.
		/// </summary>
		public static SMSSupportedPlatform x86WinNT4
		{
			get
			{
				return new SMSSupportedPlatform("4.00.9999.9999", "4.00.0000.0", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AlphaWinNT4
		{
			get
			{
				return new SMSSupportedPlatform("4.00.9999.9999", "4.00.0000.0", "Win NT", "Alpha");
			}
		}

		public static SMSSupportedPlatform x86WinNT4Vanilla
		{
			get
			{
				return new SMSSupportedPlatform("4.00.1381.0", "4.00.1381.0", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AlphaWinNT4Vanilla
		{
			get
			{
				return new SMSSupportedPlatform("4.00.1381.0", "4.00.1381.0", "Win NT", "Alpha");
			}
		}

		public static SMSSupportedPlatform x86WinNT4SP1
		{
			get
			{
				return new SMSSupportedPlatform("4.00.1381.1", "4.00.1381.1", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AlphaWinNT4SP1
		{
			get
			{
				return new SMSSupportedPlatform("4.00.1381.1", "4.00.1381.1", "Win NT", "Alpha");
			}
		}

		public static SMSSupportedPlatform x86WinNT4SP2
		{
			get
			{
				return new SMSSupportedPlatform("4.00.1381.2", "4.00.1381.2", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AlphaWinNT4SP2
		{
			get
			{
				return new SMSSupportedPlatform("4.00.1381.2", "4.00.1381.2", "Win NT", "Alpha");
			}
		}

		public static SMSSupportedPlatform x86WinNT4SP3
		{
			get
			{
				return new SMSSupportedPlatform("4.00.1381.3", "4.00.1381.3", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AlphaWinNT4SP3
		{
			get
			{
				return new SMSSupportedPlatform("4.00.1381.3", "4.00.1381.3", "Win NT", "Alpha");
			}
		}

		public static SMSSupportedPlatform x86WinNT4SP4
		{
			get
			{
				return new SMSSupportedPlatform("4.00.1381.4", "4.00.1381.4", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AlphaWinNT4SP4
		{
			get
			{
				return new SMSSupportedPlatform("4.00.1381.4", "4.00.1381.4", "Win NT", "Alpha");
			}
		}

		public static SMSSupportedPlatform x86WinNT4SP5
		{
			get
			{
				return new SMSSupportedPlatform("4.00.1381.5", "4.00.1381.5", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AlphaWinNT4SP5
		{
			get
			{
				return new SMSSupportedPlatform("4.00.1381.5", "4.00.1381.5", "Win NT", "Alpha");
			}
		}

		public static SMSSupportedPlatform x86WinNT4SP6
		{
			get
			{
				return new SMSSupportedPlatform("4.00.1381.6", "4.00.1381.6", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AlphaWinNT4SP6
		{
			get
			{
				return new SMSSupportedPlatform("4.00.1381.6", "4.00.1381.6", "Win NT", "Alpha");
			}
		}

		/// <summary>
		/// From the 5.00 presets on only I386 forms exist, apart from the 6.00 range, which also
		/// has an x64 form.
		/// </summary>
		public static SMSSupportedPlatform AllWin2000
		{
			get
			{
				return new SMSSupportedPlatform("5.00.9999.9999", "5.00.0000.0", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AllWin2000Vanilla
		{
			get
			{
				return new SMSSupportedPlatform("5.00.2195.0", "5.00.2195.0", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AllWin2000SP1
		{
			get
			{
				return new SMSSupportedPlatform("5.00.2195.1", "5.00.2195.1", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AllWin2000SP2
		{
			get
			{
				return new SMSSupportedPlatform("5.00.2195.2", "5.00.2195.2", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AllWin2000SP3
		{
			get
			{
				return new SMSSupportedPlatform("5.00.2195.3", "5.00.2195.3", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AllWin2000SP4
		{
			get
			{
				return new SMSSupportedPlatform("5.00.2195.4", "5.00.2195.4", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AllWinXP
		{
			get
			{
				return new SMSSupportedPlatform("5.10.9999.9999", "5.10.0000.0", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AllWinXPVanilla
		{
			get
			{
				return new SMSSupportedPlatform("5.10.2600.0", "5.10.2600.0", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AllWinXPSP1
		{
			get
			{
				return new SMSSupportedPlatform("5.10.2600.1", "5.10.2600.1", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AllWinXPSP2
		{
			get
			{
				return new SMSSupportedPlatform("5.10.2600.2", "5.10.2600.2", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform AllWin2003
		{
			get
			{
				return new SMSSupportedPlatform("5.20.9999.9999", "5.20.0000.0", "Win NT", "I386");
			}
		}

		public static SMSSupportedPlatform Allx86Vista
		{
			get
			{
				return new SMSSupportedPlatform("6.00.9999.9999", "6.00.0000.0", "Win NT", "I386");
			}
		}

		/// <summary>
		/// Identical to Allx86Vista except for the Platform string x64.
		/// </summary>
		public static SMSSupportedPlatform Allx64Vista
		{
			get
			{
				return new SMSSupportedPlatform("6.00.9999.9999", "6.00.0000.0", "Win NT", "x64");
			}
		}
	}

	/// <summary>
	/// The constructor is internal, so code outside the assembly cannot create one. Add makes no
	/// duplicate check, so the same platform can be stored twice.
	/// </summary>
	public class SMSSupportedPlatformCollection : IEnumerable
	{
		private ArrayList m_alPlatforms = new ArrayList();

		internal SMSSupportedPlatformCollection()
		{
		}

		public int Count
		{
			get { return m_alPlatforms.Count; }
		}

		/// <summary>
		/// Scans linearly and returns at the first entry whose four fields match after ToLower, so
		/// x64 matches X64. A null field on either side throws NullReferenceException.
		/// </summary>
		public bool Contains(SMSSupportedPlatform oPlatform)
		{
			foreach (SMSSupportedPlatform sPlatform in m_alPlatforms)
				if (oPlatform.MaxVersion.ToLower() == sPlatform.MaxVersion.ToLower() &&
					oPlatform.MinVersion.ToLower() == sPlatform.MinVersion.ToLower() &&
					oPlatform.Name.ToLower() == sPlatform.Name.ToLower() &&
					oPlatform.Platform.ToLower() == sPlatform.Platform.ToLower())
					return true;

			return false;
		}

		public void Clear()
		{
			m_alPlatforms.Clear();
		}

		public void Add(SMSSupportedPlatform oPlatform)
		{
			m_alPlatforms.Add(oPlatform);
		}

		/// <summary>
		/// Takes the platform first and the index second, the reverse of ArrayList.Insert. iIndex
		/// must be from 0 to Count, or ArgumentOutOfRangeException is thrown.
		/// </summary>
		public void Insert(SMSSupportedPlatform oPlatform, int iIndex)
		{
			m_alPlatforms.Insert(iIndex, oPlatform);
		}

		/// <summary>
		/// SMSSupportedPlatform does not override Equals, so matching is by reference. A fresh
		/// preset such as x86WinNT removes nothing even if an equal one is stored. No match means
		/// no change and no exception.
		/// </summary>
		public void Remove(SMSSupportedPlatform oPlatform)
		{
			m_alPlatforms.Remove(oPlatform);
		}

		/// <summary>
		/// Valid indexes are 0 to Count-1; anything else throws ArgumentOutOfRangeException.
		/// </summary>
		public void RemoveAt(int iIndex)
		{
			m_alPlatforms.RemoveAt(iIndex);
		}

		/// <summary>
		/// Get-only. To replace an entry, use RemoveAt and then Insert at the same index.
		/// </summary>
		public SMSSupportedPlatform this[int iIndex]
		{
			get { return (SMSSupportedPlatform)m_alPlatforms[iIndex]; }
		}

		/// <summary>
		/// Enumerates the live list, so adding or removing items during a foreach throws
		/// InvalidOperationException.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return m_alPlatforms.GetEnumerator();
		}
	}
}
