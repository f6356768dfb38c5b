/*
 * Builds a record of who is calling: a per-user Guid kept in the current user's registry key, an
 * optional email read from the same key, the login name and a domain-qualified machine name.
 * ForCurrentUser is the only path that fills these from the environment; a plain constructor
 * leaves every property at its default. HashKey and Clone work from the four public properties, so
 * both must be updated together with any new property.
 */
using System;
using System.Text;
using Microsoft.Win32;

namespace SolbeLor
{
  // If you add properties that aren't strings or int-based, be sure
  // to update the HashKey to get the hash value to match.
  [Serializable]
  public class CallerId : System.ICloneable
  {
    public static CallerId ForCurrentUser()
    {
      var rc = new CallerId();
      rc.Initialize();
      return rc;
    }

    private void Initialize()
    {
      // CreateSubKey opens the key or creates it. If it yields null, every property keeps its
      // default, so UserId stays Guid.Empty and the names stay null.
      var RK_mcn = Registry.CurrentUser.CreateSubKey("Software\\TelteRa\\");
      if (RK_mcn == null)
        return;

      // Needed to loosely track usage in a privacy safe manner.
      var id = RK_mcn.GetValue("uid") as string;
      Guid guid;
      // A missing, blank or malformed "uid" leaves UserId at Guid.Empty, which the next check
      // treats as "no id yet".
      if ((!string.IsNullOrWhiteSpace(id)) && Guid.TryParse(id, out guid))
      {
        UserId = guid;
      }
      if (UserId == Guid.Empty)
      {
        // The new id is written back, so later calls for the same user read and reuse it instead
        // of minting another.
        UserId = Guid.NewGuid();
        RK_mcn.SetValue("uid", this.UserId.ToString());
      }

      var email = RK_mcn.GetValue("email") as string;
      this.UserEmail = email;

      this.UserName = System.Environment.UserName;

      // Translate any empty domains / local machines into names.
      var domainName = System.Environment.UserDomainName;
      if (!string.IsNullOrWhiteSpace(domainName))
      {
        // For example, domain "CORP" and machine "PC1" give "CORP\PC1".
        this.ComputerName = domainName + "\\" + System.Environment.MachineName;
      }
      else
      {
        this.ComputerName = System.Environment.MachineName;
      }
    }

    public Guid UserId { get; set; }
    public string UserEmail { get; set; }
    public string UserName { get; set; }
    public string ComputerName { get; set; }

    /// <summary>
    /// Null strings append nothing, so a null and an empty email give the same key. Lowercasing
    /// makes names that differ only in case hash alike.
    /// </summary>
    public string HashKey
    {
      get
      {
        var sb = new System.Text.StringBuilder();
        sb.Append(UserId.ToString()).Append(UserEmail).Append(UserName).Append(ComputerName);
        return sb.ToString().ToLowerInvariant();
      }
    }

    public object Clone()
    {
      var rc = new CallerId
      {
        ComputerName = this.ComputerName,
        UserId = this.UserId,
        UserEmail = this.UserEmail,
        UserName = this.UserName,
      };
      return rc;
    }

    /// <summary>
    /// Only UserId and a non-empty UserEmail are shown, and the text keeps its trailing ", ".
    /// </summary>
    public override string ToString()
    {
      var sb = new StringBuilder();
      sb.Append("UserID: ").Append(UserId).Append(", ");
      if (!String.IsNullOrEmpty(UserEmail))
        sb.Append("UserEmail: ").Append(UserEmail).Append(", ");
      return sb.ToString();
    }
  }
}
