using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace DorriMex
{
  static class Globals
  {
    /// <summary>
    /// Hex digest of the UTF-8 bytes: MD5 gives 32 chars, the SHA256 fallback 64, so callers must
    /// not assume a fixed length.
    /// </summary>
    public static string Hash(string input)
    {
      byte[] hash = null;
      try
      {
        // On non FIPS compliant computers we will end up here
        hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input));
      }
      catch (System.Reflection.TargetInvocationException)
      {
        // On FIPS compliant computers this will be executed
        hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(input));
      }
      StringBuilder sb = new StringBuilder();
      for (int x = 0; x < hash.Length; ++x)
      {
        sb.Append(hash[x].ToString("x2"));
      }
      return sb.ToString();
    }

    /// <summary>
    /// Always the BITS engine; callers get it through the interface only.
    /// </summary>
    public static IDownloadManager DownloadManager
    {
      get
      {
        return BitsDownloadManager.Instance;
      }
    }
  }
}
