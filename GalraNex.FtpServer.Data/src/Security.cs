using System;
using System.Security.Cryptography;
using System.Text;

namespace GalraNex.FTP
{
  /// <summary>
  /// Password hashing and the licence's expiry date.
  /// </summary>
  public static class Security
  {
    /// <summary>
    /// One-way hash of a password: SHA-256 of its UTF-8 bytes, as lower-case hex.
    /// </summary>
    public static string HashPassword( string password )
    {
      using( SHA256 sha = SHA256.Create() ) {
        byte[] hash = sha.ComputeHash( Encoding.UTF8.GetBytes( password ) );
        StringBuilder sb = new StringBuilder();
        foreach( byte b in hash ) sb.Append( b.ToString( "x2" ) );
        return sb.ToString();
      }
    }

    /// <summary>
    /// This code holds no licence format, so no licence is decoded: every licence expires at
    /// DateTime.MinValue, as none does.
    /// </summary>
    public static DateTime GetExpires( string license )
    {
      return DateTime.MinValue;
    }
  }
}
