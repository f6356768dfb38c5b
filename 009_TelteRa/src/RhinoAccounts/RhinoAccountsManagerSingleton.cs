using TelteRa.RhinoAccounts;
using Rhino.Runtime.RhinoAccounts;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelteRa.RhinoAccounts
{
  /// <summary>
  /// Thin adapter over InternalRhinoAccountsManager; every member forwards its arguments unchanged
  /// and adds no state of its own.
  /// </summary>
  public class RhinoAccountsManagerSingleton : IRhinoAccountsManager
  {
    /// <summary>
    /// Executed synchronously protected code
    /// </summary>
    /// <param name="protectedCode">Code that needs secret key to function</param>
    public void ExecuteProtectedCode(Action<SecretKey> protectedCode)
    {
      // Runs on the calling thread; the action receives the secret key only for the duration of
      // this call.
      InternalRhinoAccountsManager.ExecuteProtectedCode(protectedCode);
    }

    /// <summary>
    /// Executed asynchronously protected code
    /// </summary>
    /// <param name="protectedCode">Task to be executed that needs the secret key to function.</param>
    /// <returns>Task that accepts the secret key and returns 'code execution' task</returns>
    public Task ExecuteProtectedCodeAsync(Func<SecretKey, Task> protectedCode)
    {
      // The returned task is the one produced by the internal manager, so faults and cancellation
      // surface unchanged to the caller.
      return InternalRhinoAccountsManager.ExecuteProtectedCodeAsync(protectedCode);
    }

    /// <summary>
    /// Asynchronously returns authentication tokens. Opens the browser if needed, and completely destroys the callback handler
    /// </summary>
    /// <param name="clientId">OAuth's client_id</param>
    /// <param name="clientSecret">OAuth's client_secret</param>
    /// <param name="secretKey">Embedded secret key. Use ExecuteProtectedCode or ExecuteProtectedCodeAsync to obtain one.</param>
    /// <param name="cancellationToken">Token to signal the process should abort.</param>
    /// <returns>Tuple where first item is OpenID id_token, and the second one is OAuth access and refresh tokens or null if we couldn't obtain one</returns>
    /// <remarks>
    /// Throws generic exceptions if we couldn't obtain the id_token, but can return null access and refresh tokens
    /// </remarks>
    public async Task<Tuple<IOpenIDConnectToken, IOAuth2Token>> GetAuthTokensAsync(string clientId, string clientSecret, SecretKey secretKey, CancellationToken cancellationToken)
    {
      // ConfigureAwait(false) lets the continuation run off the caller's context, so the tuple is
      // built on a thread-pool thread.
      var resultingTuple = await InternalRhinoAccountsManager.GetAuthTokensAsync(clientId,
        clientSecret,
        secretKey,
        cancellationToken)
        .ConfigureAwait(false);

      // The internal result is repackaged with interface element types; Item2 can still be null
      // when no OAuth tokens were obtained.
      return Tuple.Create<IOpenIDConnectToken, IOAuth2Token>(resultingTuple.Item1, resultingTuple.Item2);
    }

    /// <summary>
    /// Asynchronously returns authentication tokens. Opens the browser if needed, but keeps instance of callback handler alive for future calls.
    /// </summary>
    /// <param name="clientId">OAuth's client_id</param>
    /// <param name="clientSecret">OAuth's client_secret</param>
    /// <param name="scope">The api scopes that RhinoAccountsManager should access</param>
    /// <param name="prompt">
    /// login – caller is making a request with an existing logged-in subject, and valid persistent SSO session at OP. OP MUST re-authenticate the user.<br />
    /// none – OP MUST NOT display any user interface pages.If the request could not complete without displaying a user interface page, the Authorization Server MUST return an error.
    /// </param>
    /// <param name="maxAge">Time elapsed in seconds. The OP MUST authenticate the End-User if the current Active Session logged in time exceeds this age.</param>
    /// <param name="showUI">Should UI be displayed to the user. Continue flow process is allowed even if this is true, when we can avoid entering user's information again, ask for extra scopes, etc.</param>
    /// <param name="progress">Must be Progress<RhinoAccoountsProgressInfo> type. Gives updates as to what is the process of the connection attempt.</param>
    /// <param name="secretKey">Embedded secret key. Use ExecuteProtectedCode or ExecuteProtectedCodeAsync to obtain one.</param>
    /// <param name="cancellationToken">Token to signal the process should abort.</param>
    /// <returns>Tuple where first item is OpenID id_token, and the second one is OAuth access and refresh tokens or null if we couldn't obtain one</returns>
    /// <remarks>
    /// Throws generic exceptions if we couldn't obtain the id_token, but can return null access and refresh tokens
    /// </remarks>
    public async Task<Tuple<IOpenIDConnectToken, IOAuth2Token>> GetAuthTokensAsync(string clientId,
      string clientSecret,
      IEnumerable<string> scope,
      string prompt,
      int? maxAge,
      bool showUI,
      IProgress<RhinoAccoountsProgressInfo> progress,
      SecretKey secretKey,
      CancellationToken cancellationToken)
    {
      // ConfigureAwait(false) avoids resuming on the UI context, so a caller blocking on this task
      // from that context does not wait on itself.
      var resultingTuple = await InternalRhinoAccountsManager.GetAuthTokensAsync(
        clientId,
        clientSecret,
        scope,
        prompt,
        maxAge,
        showUI,
        progress,
        secretKey,
        cancellationToken)
        .ConfigureAwait(false);

      // Rebuilt with the interface types the contract exposes; a null Item2 is passed through as
      // is.
      return Tuple.Create<IOpenIDConnectToken, IOAuth2Token>(resultingTuple.Item1, resultingTuple.Item2);
    }

    /// <summary>
    /// Revoke tokens
    /// </summary>
    /// <param name="oauth2Token">OAuth token to revoke</param>
    /// <param name="secretKey">Embedded secret key. Use ExecuteProtectedCode or ExecuteProtectedCodeAsync to obtain one.</param>
    /// <param name="cancellationToken">Token to signal the process should abort.</param>
    /// <returns>Task object.</returns>
    public Task RevokeAuthTokenAsync(IOAuth2Token oauth2Token, SecretKey secretKey, CancellationToken cancellationToken)
    {
      // The interface is cast to the concrete OAuth2Token, so any other IOAuth2Token
      // implementation throws InvalidCastException here.
      return InternalRhinoAccountsManager.RevokeAuthTokenAsync((OAuth2Token)oauth2Token, secretKey, cancellationToken);
    }

    /// <summary>
    /// Get's tokens from disk without updating or revoking them.
    /// </summary>
    /// <param name="clientId">OAuth's client_id</param>
    /// <param name="secretKey">Embedded secret key. Use ExecuteProtectedCode or ExecuteProtectedCodeAsync to obtain one.</param>
    /// <returns>
    /// Tuple where first element is id_token (OpenID entity) and second one is OAuth tokens or null
    /// </returns>
    public Tuple<IOpenIDConnectToken, IOAuth2Token> TryGetAuthTokens(string clientId, SecretKey secretKey)
    {
      // Reads stored tokens only; nothing is refreshed or revoked, and either item may be null.
      var resultingTuple = InternalRhinoAccountsManager.TryGetAuthTokens(clientId, secretKey);

      return Tuple.Create<IOpenIDConnectToken, IOAuth2Token>(resultingTuple.Item1, resultingTuple.Item2);
    }

    /// <summary>
    /// Get's tokens from disk without updating or revoking them.
    /// </summary>
    /// <param name="clientId">OAuth's client_id</param>
    /// <param name="scope">OAuth's needed scope</param>
    /// <param name="secretKey">Embedded secret key. Use ExecuteProtectedCode or ExecuteProtectedCodeAsync to obtain one.</param>
    /// <returns>
    /// Tuple where first element is id_token (OpenID entity) and second one is OAuth tokens or null
    /// </returns>
    public Tuple<IOpenIDConnectToken, IOAuth2Token> TryGetAuthTokens(string clientId, IEnumerable<string> scope, SecretKey secretKey)
    {
      // Same as the overload without scope, but asks the internal manager for tokens matching the
      // given scopes.
      var resultingTuple = InternalRhinoAccountsManager.TryGetAuthTokens(clientId,
        scope,
        secretKey);

      return Tuple.Create<IOpenIDConnectToken, IOAuth2Token>(resultingTuple.Item1, resultingTuple.Item2);
    }

    /// <summary>
    /// Update an OpenID Connect token with a OAuth2 token's information, if applicable
    /// </summary>
    /// <param name="currentToken">OpenID Connect token</param>
    /// <param name="oauth2Token">OAuth2 token</param>
    /// <param name="secretKey">Embedded secret key. Use ExecuteProtectedCode or ExecuteProtectedCodeAsync to obtain one.</param>
    /// <param name="cancellationToken">Token to signal the process should abort.</param>
    /// <returns>A taks to asynchronously update and return a new instance of OpenIDConnectToken updated with OAuth information</returns>
    public async Task<IOpenIDConnectToken> UpdateOpenIDConnectTokenAsync(IOpenIDConnectToken currentToken,
      IOAuth2Token oauth2Token,
      SecretKey secretKey,
      CancellationToken cancellationToken)
    {
      // Both casts require the concrete OpenIDConnectToken and OAuth2Token types and throw
      // InvalidCastException for other implementations.
      return await InternalRhinoAccountsManager.UpdateOpenIDConnectTokenAsync((OpenIDConnectToken)currentToken,
        (OAuth2Token)oauth2Token,
        secretKey,
        cancellationToken)
        .ConfigureAwait(false);
    }
  }
}
