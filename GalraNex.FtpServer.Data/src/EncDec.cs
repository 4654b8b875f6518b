/*
 * Turns a string into Base64 text by XORing each ASCII byte with the key byte at the same
 * position; Decrypt XORs the decoded bytes with the same key. Both stop at the shorter of the
 * input and the key, so characters beyond the key's length are dropped.
 */
using System;
using System.Text;

namespace GalraNex.FtpServer.Data
{
  internal class EncDec
  {
    private const string key = "REPLACE_WITH_ENCRYPTION_KEY";

    public static string Decrypt(string s)
    {
      byte[] encData = Convert.FromBase64String(s);
      byte[] keyData = Encoding.ASCII.GetBytes(key);
      int len = encData.Length;
      if (keyData.Length < len) len = keyData.Length;

      string res = "";
      for (int i = 0; i < len; i++) res += ((char)(encData[i] ^ keyData[i])).ToString();
      return res;
    }

    public static string Encrypt(string s)
    {
      byte[] srcData = Encoding.ASCII.GetBytes(s);
      byte[] keyData = Encoding.ASCII.GetBytes(key);
      int len = srcData.Length;
      if (keyData.Length < len) len = keyData.Length;

      string res = "";
      for (int i = 0; i < len; i++) res += ((char)(srcData[i] ^ keyData[i])).ToString();
      return Convert.ToBase64String(Encoding.ASCII.GetBytes(res));
    }
  }
}
