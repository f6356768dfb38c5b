/*
 * Holds the tokens of a Rhino Accounts login. OpenIDConnectToken decodes the payload segment of
 * the raw id_token into a claim dictionary, overlays any user-info entries and derives its
 * read-only properties from the merged claims. Only RawToken and UserInfo are serialized, and the
 * JsonConstructor rebuilds everything else from them. OAuth2Token keeps the raw token, an absolute
 * UTC expiry and the space-separated scope, and two tokens are equal when their raw tokens are
 * equal. CacheEntry ties both tokens to a client id and to the full name of the owning assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino.Runtime.RhinoAccounts;

namespace TelteRa.RhinoAccounts
{
  /// <summary>
  /// An OpenID Connect id_token: the claims of the token's payload, with the user-info claims (when given) taking
  /// their place.
  /// </summary>
  public class OpenIDConnectToken : IOpenIDConnectToken
  {
    /// <summary>
    /// Parameter names match the serialized property names, which lets Json.NET rebuild the object
    /// through this constructor.
    /// </summary>
    [JsonConstructor]
    public OpenIDConnectToken(string rawToken, IDictionary<object, object> userInfo)
    {
      RawToken = rawToken;
      UserInfo = userInfo;
      var claims = new Dictionary<string, object>();
      // A null token is treated as empty; with fewer than two segments, no claims come from the
      // token.
      var parts = (rawToken ?? "").Split('.');
      if (parts.Length > 1)
      {
        // Turns base64url into standard base64 before padding.
        var payload = parts[1].Replace('-', '+').Replace('_', '/');
        // Pads to a multiple of four; for example, length 22 gives (4 - 2) % 4 = 2 '=' characters,
        // and length 24 gives none.
        payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
        foreach (var p in JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload))).Properties())
          claims[p.Name] = p.Value;
      }
      // User-info entries are written after the payload claims, so they win on equal keys.
      if (userInfo != null)
        foreach (var entry in userInfo)
          claims[entry.Key.ToString()] = entry.Value;

      Sub = Claim(claims, "sub");
      Name = Claim(claims, "name");
      Picture = Claim(claims, "picture");
      AtHash = Claim(claims, "at_hash");
      // The email claim may be a single string or an array; for example, ["a@x", "b@x"] yields two
      // entries, and a missing claim yields an empty list.
      var emails = claims.TryGetValue("email", out var email) ? JToken.FromObject(email) : null;
      Emails = emails == null ? new List<string>() : emails.Type == JTokenType.Array ? emails.Values<string>().ToList() : new List<string> { emails.ToString() };
      // Stays null when the claim is missing or is not true/false. A JSON boolean arrives as
      // "True", which bool.TryParse accepts.
      if (bool.TryParse(Claim(claims, "email_verified"), out var verified))
        EmailVerified = verified;
      // Read as Unix seconds; for example, 86400 gives one day after the epoch, in UTC.
      if (long.TryParse(Claim(claims, "updated_at"), out var updated))
        UpdatedAt = DateTimeOffset.FromUnixTimeSeconds(updated).UtcDateTime;
      AllGroups = new Dictionary<string, RhinoAccountsGroup>();
      // Only object children are read. A later group with the same id replaces an earlier one.
      if (claims.TryGetValue("groups", out var groups))
        foreach (var g in JToken.FromObject(groups).Children<JObject>())
        {
          var group = new RhinoAccountsGroup((string)g["id"], (string)g["name"]);
          AllGroups[group.Id] = group;
        }
    }

    /// <summary>
    /// A JValue is unwrapped so that string claims come back without JSON quotes; objects and
    /// arrays come back as JSON text; a null value gives null.
    /// </summary>
    static string Claim(Dictionary<string, object> claims, string name) =>
      claims.TryGetValue(name, out var value) && value != null ? (value is JValue v ? v.Value?.ToString() : value.ToString()) : null;

    public string RawToken { get; }
    public IDictionary<object, object> UserInfo { get; }
    /// <summary>
    /// The JsonIgnore properties are recomputed from RawToken and UserInfo on deserialization, so
    /// they are never stored.
    /// </summary>
    [JsonIgnore] public string Sub { get; }
    [JsonIgnore] public string Name { get; }
    [JsonIgnore] public List<string> Emails { get; }
    [JsonIgnore] public bool? EmailVerified { get; }
    [JsonIgnore] public DateTime? UpdatedAt { get; }
    [JsonIgnore] public string Picture { get; }
    [JsonIgnore] public string AtHash { get; }
    [JsonIgnore] public Dictionary<string, RhinoAccountsGroup> AllGroups { get; }
  }

  /// <summary>An OAuth2 access token with its scope and the time it runs out.</summary>
  public class OAuth2Token : IOAuth2Token
  {
    /// <summary>
    /// The relative lifetime becomes an absolute UTC time at construction; for example, 3600 means
    /// one hour after this call.
    /// </summary>
    public OAuth2Token(string rawToken, int expiresIn, string scope)
      : this(rawToken, DateTime.UtcNow.AddSeconds(expiresIn), scope) { }

    [JsonConstructor]
    OAuth2Token(string rawToken, DateTime expiresAt, string scopeText)
    {
      RawToken = rawToken;
      ExpiresAt = expiresAt;
      // A null scope becomes empty so that Scope can always split it.
      ScopeText = scopeText ?? "";
    }

    public string RawToken { get; }
    public DateTime ExpiresAt { get; }
    public string ScopeText { get; }
    /// <summary>
    /// Builds a new set on each access; repeated spaces produce no empty entries.
    /// </summary>
    [JsonIgnore] public HashSet<string> Scope => new HashSet<string>(ScopeText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));

    /// <summary>
    /// Only the raw token is compared, so copies with different expiry or scope still count as
    /// equal.
    /// </summary>
    public override bool Equals(object obj) => obj is OAuth2Token other && other.RawToken == RawToken;
    public override int GetHashCode() => RawToken?.GetHashCode() ?? 0;
  }

  public class RhinoAccountsGroup
  {
    public RhinoAccountsGroup(string id, string name) { Id = id; Name = name; }
    public string Id { get; }
    public string Name { get; }
  }

  /// <summary>One cached login: the tokens one plug-in assembly got for one OAuth client.</summary>
  public class CacheEntry
  {
    public string ClientId { get; set; }
    public OpenIDConnectToken OpenIDConnectToken { get; set; }
    public OAuth2Token OAuth2Token { get; set; }
    public string AssemblyName { get; set; }

    /// <summary>
    /// Stores the full display name, which GetAssembly compares against exactly.
    /// </summary>
    public void SetAssembly(Assembly assembly) { AssemblyName = assembly.FullName; }
    /// <summary>
    /// Searches only assemblies already loaded into the current domain and returns null when none
    /// has the stored name.
    /// </summary>
    public Assembly GetAssembly() => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == AssemblyName);
  }
}
