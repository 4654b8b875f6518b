using System;
using Microsoft.Win32;

namespace GalraNex.FtpServer.Data
{
  /// <summary>
  /// The settings that an older version kept in the registry, read so that
  /// XmlServerSettings.ImportRegistrySettings can move them to Settings.xml.
  /// </summary>
  public class RegistryServerSettings
  {
    private const string keyName = "Software\\GalraNex\\FtpServer.Net";

    public string ConnectionString { get; } = "";
    public string ProgramPath { get; } = "";
    public string License { get; } = "";
    public string SqlInstance { get; } = "";
    /// <summary>
    /// MaxValue when the registry holds no start date.
    /// </summary>
    public DateTime Started { get; } = DateTime.MaxValue;
    public bool SqLite { get; } = false;

    public static bool DataExists()
    {
      using( RegistryKey key = Registry.LocalMachine.OpenSubKey( keyName, false ) ) {
        // A key that exists but holds no values counts as no data.
        return key != null && key.ValueCount > 0;
      }
    }

    public RegistryServerSettings()
    {
      using( RegistryKey key = Registry.LocalMachine.OpenSubKey( keyName, false ) ) {
        // A missing key leaves every property at its initializer.
        if( key == null ) return;
        ConnectionString = Convert.ToString( key.GetValue( "ConnectionString", "" ) );
        ProgramPath = Convert.ToString( key.GetValue( "ProgramPath", "" ) );
        License = Convert.ToString( key.GetValue( "License", "" ) );
        SqlInstance = Convert.ToString( key.GetValue( "SqlInstance", "" ) );
        string started = Convert.ToString( key.GetValue( "Started", "" ) );
        if( started != "" )
          Started = Convert.ToDateTime( started, new System.Globalization.CultureInfo( "en-US" ) );
        SqLite = Convert.ToBoolean( key.GetValue( "SqLite", false ) );
      }
    }

    public void Wipe()
    {
      // false: no exception when the key is already gone.
      Registry.LocalMachine.DeleteSubKeyTree( keyName, false );
    }
  }
}
