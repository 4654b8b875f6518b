/*
 * Declares the set of FTP server options a settings source must expose: listening port, command
 * logging and password hiding, timeout, a low-to-high port range with router and home addresses,
 * greeting, buffer size, TLS version switches and certificate details, plus three string-parameter
 * methods for loading or updating them.
 */
namespace GalraNex.FtpServer.Data
{
  public interface IServerOptions
  {
    int SystemType { get; set; }
    int Port { get; set; }
    bool LogFtpCommands { get; set; }
    bool LogToScreen { get; set; }
    bool HidePasswords { get; set; }
    int FtpTimeout { get; set; }
    bool UsePortRanges { get; set; }
    int LowPort { get; set; }
    int HighPort { get; set; }
    string RouterAddress { get; set; }
    string IpHome { get; set; }
    string Greeting { get; set; }
    int BufSize { get; set; }
    bool AllowTls { get; set; }
    bool UseTls10 { get; set; }
    bool UseTls11 { get; set; }
    bool UseTls12 { get; set; }
    string CertFileName { get; set; }
    string CertFilePassword { get; set; }
    string CertSerialNumber { get; set; }

    void TryLoad(string parameter);
    void Load(string parameter);
    void Update(string parameter);
  }
}
