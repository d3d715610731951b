using System;
using System.Management;
using System.Collections;

namespace Microsoft.SystemsManagementServer.Automation
{

  public class SMSPackages : IEnumerable
  {
    private SMSProvider m_oProvider = null;
    internal SMSPackages( SMSProvider oProvider )
    {
      m_oProvider = oProvider;
    }

    /// <summary>
    /// Creates a new package, but does not commit it to the site.
    /// </summary>
    /// <param name="sPackageName">The name of the package</param>
    /// <returns>SMSPackage object</returns>
    public SMSPackage Create( string sPackageName ) { return new SMSPackage( m_oProvider, sPackageName ); }

    /// <summary>
    /// Get a SMSPackage object by its ID
    /// </summary>
    /// <param name="sPackageID">Package ID in the DB</param>
    /// <returns>SMSPackage info</returns>
    public SMSPackage Get( string sPackageID )
    {
      // Backslashes are escaped before quotes. Reversing the order would double the backslash that
      // quote escaping adds, for example turning a quote into three backslashes followed by a
      // quote.
      string sEscapedID = ( sPackageID ?? "" ).Replace( "\\", "\\\\" ).Replace( "\"", "\\\"" );
      string sPackagePath = "SMS_Package.PackageID=\"" + sEscapedID + "\"";
      ManagementObject oPackage = m_oProvider.Connection.GetObject( sPackagePath, m_oProvider.Context );
      // The lookup is performed eagerly. A package that does not exist surfaces as the exception
      // thrown by GetObject, not as a null return.
      return new SMSPackage( m_oProvider, oPackage, true );
    }

    /// <summary>
    /// Deletes a package from the SMS Database
    /// </summary>
    /// <param name="oPackage">SMSPackage object to delete</param>
    public void Delete( SMSPackage oPackage ) { oPackage.Delete(); }

    public IEnumerator GetEnumerator()
    {
      ArrayList alPkgs = new ArrayList();

      // Every enumeration re-runs the query and buffers all packages into a list, so each foreach
      // reflects current site contents and returns a snapshot of them.
      ManagementObjectCollection oPackages = m_oProvider.Connection.ExecuteQuery( "SELECT * FROM SMS_Package" );
      foreach ( ManagementObject oPackage in oPackages )
      {
        alPkgs.Add( new SMSPackage( m_oProvider, oPackage ) );
      }

      return alPkgs.GetEnumerator();
    }
  }
}
