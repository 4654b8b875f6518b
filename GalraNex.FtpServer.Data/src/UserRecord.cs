namespace GalraNex.FtpServer.Data
{
  /// <summary>
  /// One user account. An edited record whose Password is "" keeps the stored password.
  /// </summary>
  public class UserRecord
  {
    public int RecNo { get; set; } = -1;
    public string UserName { get; set; } = "";
    public string Password { get; set; } = "";
    public string HomeDirectory { get; set; } = "";
    /// <summary>
    /// In MB; 0 means unlimited.
    /// </summary>
    public int Quota { get; set; } = 0;
    public bool Disabled { get; set; } = false;
    public string GroupName { get; set; } = "";
    public bool CanRead { get; set; } = true;
    public bool CanWrite { get; set; } = false;
    public bool CanList { get; set; } = true;
    public bool CanDelete { get; set; } = false;
    public bool CanSiteDos { get; set; } = false;
    public bool CanSiteZip { get; set; } = false;
    public bool CanSiteCopy { get; set; } = false;
  }
}
