/*
 * Keeps this computer's cloud licence state: the account's OpenID Connect and OAuth2 tokens plus
 * one lease per product ID. The constructor loads it from the state file, and it is written back
 * whole after each change. Login, logout and the user-info refresh go through the host's accounts
 * manager inside its protected-code callback. Lease requests and returns are JSON POSTs through
 * PostAsync, which adds the OAuth2 token as a bearer header when one is held. Logout gives back
 * every lease before dropping the tokens, and OnLeaseChanged or OnLeaseVoided fire only after the
 * file has been saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino.Runtime;
using Rhino.Runtime.RhinoAccounts;
using TelteRa.Network;
using TelteRa.RhinoAccounts;

namespace TelteRa.CloudZoo
{
  /// <summary>
  /// The licence client's side of the cloud licence service: the online-account login (through the host's accounts
  /// manager), and the leases this computer holds, kept in a state file (protected for the user unless asked not to).
  /// </summary>
  public class CloudZooManager
  {
    const string ClientId = "cloud_zoo";
    const string ClientSecret = "";
    static readonly string[] Scope = { "openid", "email", "profile", "groups" };
    /// <summary>
    /// Both Load and Save use this entropy with ProtectedData, so they must match. Otherwise
    /// Unprotect throws a CryptographicException, Load swallows it, and the manager starts with no
    /// login and no leases.
    /// </summary>
    static readonly byte[] Entropy = Encoding.UTF8.GetBytes("cloudzoo");

    readonly string m_path;
    readonly bool m_encrypt;
    readonly string m_server;
    /// <summary>
    /// Sent as the bearer header by PostAsync and revoked on logout; a null here or in
    /// OpenIDConnectToken counts as not logged in.
    /// </summary>
    OAuth2Token m_oauth2_token;

    public event EventHandler<OnLeaseChangedArgs> OnLeaseChanged;
    public event EventHandler<OnLeaseUpdateFailedArgs> OnLeaseUpdateFailed;
    public event EventHandler<OnLeaseRemotelyVoidedArgs> OnLeaseRemotelyVoided;
    public event EventHandler<OnLeaseVoidedArgs> OnLeaseVoided;

    public CloudZooManager(string path, CloudZooVersion version, bool localHost, bool encrypt)
    {
      m_path = path;
      m_encrypt = encrypt;
      // The version name is lowercased into the path, so V1 adds "/v1". PostAsync later appends
      // paths such as "/leases" to this.
      m_server = ServerSettings.Address(localHost ? "http://localhost" : "https://cloudzoo.example") + "/" + version.ToString().ToLowerInvariant();
      LeaseTokens = new Dictionary<Guid, LeaseToken>();
      // Loading here makes the stored tokens and leases available before the first call.
      Load();
    }

    public OpenIDConnectToken OpenIDConnectToken { get; private set; }

    public Dictionary<Guid, LeaseToken> LeaseTokens { get; }

    /// <summary>
    /// The JSON shape of the state file. Leases starts as an empty list so that a file without that
    /// entry still yields a list.
    /// </summary>
    class State
    {
      public OpenIDConnectToken OpenIDConnectToken { get; set; }
      public OAuth2Token OAuth2Token { get; set; }
      public List<LeaseToken> Leases { get; set; } = new List<LeaseToken>();
    }

    void Load()
    {
      try
      {
        // A missing file throws FileNotFoundException, an IOException, which is caught below; the
        // manager then starts logged out with no leases.
        var bytes = File.ReadAllBytes(m_path);
        if (m_encrypt)
          bytes = ProtectedData.Unprotect(bytes, Entropy, DataProtectionScope.CurrentUser);
        var state = JsonConvert.DeserializeObject<State>(Encoding.UTF8.GetString(bytes));
        OpenIDConnectToken = state?.OpenIDConnectToken;
        m_oauth2_token = state?.OAuth2Token;
        // Leases are keyed by product ID, so a later entry for the same product replaces an
        // earlier one; a file holding only null gives no state at all.
        foreach (var lease in state?.Leases ?? new List<LeaseToken>())
          LeaseTokens[lease.ProductId] = lease;
      }
      catch (Exception e) when (e is IOException || e is JsonException || e is CryptographicException || e is UnauthorizedAccessException)
      {
      }
    }

    void Save()
    {
      // Every save writes the complete state rather than only what changed.
      var state = new State { OpenIDConnectToken = OpenIDConnectToken, OAuth2Token = m_oauth2_token, Leases = LeaseTokens.Values.ToList() };
      var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(state));
      if (m_encrypt)
        bytes = ProtectedData.Protect(bytes, Entropy, DataProtectionScope.CurrentUser);
      Directory.CreateDirectory(Path.GetDirectoryName(m_path));
      File.WriteAllBytes(m_path, bytes);
    }

    /// <summary>
    /// With no accounts manager in the host, each account call fails with the same exception as a
    /// missing login.
    /// </summary>
    static IRhinoAccountsManager Accounts =>
      RhinoAccountsManager.Instance ?? throw new TelteRaCloudZooMissingAuthTokenException(new InvalidOperationException("The host has no accounts manager."));

    /// <summary>Logs in with the browser (through the host's accounts manager) and keeps the account's tokens.</summary>
    public async Task<Tuple<OAuth2Token, OpenIDConnectToken>> LoginAsync(CancellationToken cancellationToken, IProgress<ProgressInfo> progress)
    {
      var accountsProgress = new Progress<RhinoAccoountsProgressInfo>(p =>
      {
        // The browser-opening step is reported as awaiting completion, since the user finishes the
        // login there.
        var state = p.State == ProgressState.OpeningBrowser ? ProgressState.AwaitingBrowserCompletion : p.State;
        progress?.Report(new ProgressInfo(state, p.Metadata, p.Description));
      });
      Tuple<IOpenIDConnectToken, IOAuth2Token> tokens = null;
      // The tokens are fetched inside the callback that receives the secret key and are captured
      // into the local above.
      await Accounts.ExecuteProtectedCodeAsync(async secretKey =>
      {
        tokens = await Accounts.GetAuthTokensAsync(ClientId, ClientSecret, Scope, null, null, false, accountsProgress, secretKey, cancellationToken).ConfigureAwait(false);
      }).ConfigureAwait(false);
      OpenIDConnectToken = (OpenIDConnectToken)tokens.Item1;
      m_oauth2_token = (OAuth2Token)tokens.Item2;
      Save();
      return Tuple.Create(m_oauth2_token, OpenIDConnectToken);
    }

    /// <summary>Gives back every lease, revokes the account's tokens and forgets them.</summary>
    public async Task LogoutAsync(CancellationToken cancellationToken, IProgress<ProgressInfo> progress)
    {
      // Keys are copied with ToList because VoidLeaseAsync removes entries, and changing a
      // dictionary during enumeration throws. Leases are voided while the token is still set, so
      // PostAsync still sends it; a failed void throws and stops logout with the tokens kept.
      foreach (var productId in LeaseTokens.Keys.ToList())
        await VoidLeaseAsync(cancellationToken, progress, productId).ConfigureAwait(false);
      if (m_oauth2_token != null)
      {
        var token = m_oauth2_token;
        await Accounts.ExecuteProtectedCodeAsync(secretKey => Accounts.RevokeAuthTokenAsync(token, secretKey, cancellationToken)).ConfigureAwait(false);
      }
      OpenIDConnectToken = null;
      m_oauth2_token = null;
      Save();
    }

    /// <summary>Reads the account's user information again (names, groups) with its access token.</summary>
    public async Task<OpenIDConnectToken> UpdateOpenIDConnectTokenAsync(CancellationToken cancellationToken, IProgress<ProgressInfo> progress)
    {
      // The refresh needs both the ID token and the access token.
      if (OpenIDConnectToken == null || m_oauth2_token == null)
        throw new TelteRaCloudZooMissingAuthTokenException();
      IOpenIDConnectToken updated = null;
      await Accounts.ExecuteProtectedCodeAsync(async secretKey =>
      {
        updated = await Accounts.UpdateOpenIDConnectTokenAsync(OpenIDConnectToken, m_oauth2_token, secretKey, cancellationToken).ConfigureAwait(false);
      }).ConfigureAwait(false);
      OpenIDConnectToken = (OpenIDConnectToken)updated;
      Save();
      return OpenIDConnectToken;
    }

    /// <summary>
    /// Asks the cloud licence service for a lease of the product, for the account or for the group that
    /// <paramref name="selectGroupId"/> picks. Without a login, <paramref name="loginPrompt"/> is asked first (when
    /// <paramref name="skipLoginIfMissing"/> is false); a refusal comes back as TelteRaCloudZooServerException.
    /// </summary>
    public async Task<Tuple<LeaseToken, OAuth2Token, OpenIDConnectToken>> GetLeaseAsync(CancellationToken cancellationToken, IProgress<ProgressInfo> progress,
      Func<CancellationToken, Task<bool>> loginPrompt, Func<CancellationToken, Func<Task<OpenIDConnectToken>>, Task<string>> selectGroupId,
      Guid productId, bool skipLoginIfMissing)
    {
      if (OpenIDConnectToken == null || m_oauth2_token == null)
      {
        // When skipLoginIfMissing is true, the prompt is never called and the exception is thrown
        // at once.
        if (skipLoginIfMissing || !await loginPrompt(cancellationToken).ConfigureAwait(false))
          throw new TelteRaCloudZooMissingAuthTokenException();
        await LoginAsync(cancellationToken, progress).ConfigureAwait(false);
      }
      // The delegate returns the current token, which after the login above is the new one.
      var groupId = await selectGroupId(cancellationToken, () => Task.FromResult(OpenIDConnectToken)).ConfigureAwait(false);
      progress?.Report(new ProgressInfo(ProgressState.StandardProgress, null, global::Rhino.UI.Localization.LocalizeString("Getting a license from your Rhino Account...", 9)));
      var answer = await PostAsync("/leases", new JObject { ["productId"] = productId.ToString(), ["groupId"] = groupId, ["deviceId"] = HostUtils.DeviceId.ToString() }, cancellationToken).ConfigureAwait(false);
      var lease = answer.ToObject<LeaseToken>();
      // Stored under the ProductId from the server's answer, replacing any earlier lease for that
      // product.
      LeaseTokens[lease.ProductId] = lease;
      Save();
      OnLeaseChanged?.Invoke(this, new OnLeaseChangedArgs(lease, OpenIDConnectToken));
      return Tuple.Create(lease, m_oauth2_token, OpenIDConnectToken);
    }

    /// <summary>Gives the product's lease back to the service (nothing to do when there is none).</summary>
    public async Task VoidLeaseAsync(CancellationToken cancellationToken, IProgress<ProgressInfo> progress, Guid productId)
    {
      // An unknown product returns without a request, a save or an event.
      if (!LeaseTokens.TryGetValue(productId, out var lease))
        return;
      // PostAsync throws on a refusal or an unreachable server, so the lease stays stored and no
      // event is raised.
      await PostAsync("/leases/void", new JObject { ["productId"] = productId.ToString(), ["leaseId"] = lease.Id }, cancellationToken).ConfigureAwait(false);
      LeaseTokens.Remove(productId);
      Save();
      OnLeaseVoided?.Invoke(this, new OnLeaseVoidedArgs(productId, lease.ProductTitle, lease.ProductVersion));
    }

    async Task<JObject> PostAsync(string path, JObject body, CancellationToken cancellationToken)
    {
      try
      {
        using (var client = Proxy.CreateHttpClient())
        {
          var request = new HttpRequestMessage(HttpMethod.Post, m_server + path) { Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json") };
          if (m_oauth2_token != null)
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", m_oauth2_token.RawToken);
          var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
          var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
          // An empty body becomes an empty object, so a success without a body returns {}.
          var json = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
          if (response.IsSuccessStatusCode)
            return json;
          // Falls back to the HTTP status. For example, a 404 with an empty body gives the reason
          // phrase as the message and "404" as Data["Error"].
          var description = (string)json["Description"] ?? response.ReasonPhrase;
          var error = new TelteRaCloudZooServerException(description, null);
          error.Data["Error"] = (string)json["Error"] ?? ((int)response.StatusCode).ToString();
          error.Data["Description"] = description;
          // This exception matches neither catch below, so it reaches the caller unchanged.
          throw error;
        }
      }
      catch (HttpRequestException e)
      {
        // Only HttpRequestException is mapped here; cancellation exceptions pass through as they
        // are.
        throw new TelteRaCloudZooServerNotReachableException(e);
      }
      catch (JsonException e)
      {
        // A body that is not a JSON object makes JObject.Parse throw a JsonReaderException, which
        // is a JsonException, so it is reported as server not reachable.
        throw new TelteRaCloudZooServerNotReachableException(e);
      }
    }
  }
}
