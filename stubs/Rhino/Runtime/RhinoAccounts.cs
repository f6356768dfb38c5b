// Stand-in for the host's accounts sign-in API (Rhino.Runtime.RhinoAccounts): the manager contract, its tokens, progress
// and errors, and the host's hand-out of the accounts manager (the implementer found in TelteRa.dll beside the host).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Rhino.Runtime.RhinoAccounts
{
  /// <summary>Handed to protected code; only the key of the running protected call is accepted.</summary>
  public sealed class SecretKey { }

  public interface IOpenIDConnectToken { }

  public interface IOAuth2Token { }

  public enum ProgressState
  {
    StandardProgress,
    OpeningBrowser,
    AwaitingBrowserCompletion,
    Authenticating
  }

  public class RhinoAccoountsProgressInfo
  {
    public RhinoAccoountsProgressInfo(ProgressState state, Dictionary<object, object> metadata = null, string description = null)
    {
      State = state;
      Metadata = metadata ?? new Dictionary<object, object>();
      Description = description ?? Describe(state);
    }

    public ProgressState State { get; }
    public Dictionary<object, object> Metadata { get; }
    public string Description { get; }

    static string Describe(ProgressState state)
    {
      switch (state)
      {
        case ProgressState.OpeningBrowser: return "Opening your browser to log in...";
        case ProgressState.AwaitingBrowserCompletion: return "Waiting for you to log in with your browser...";
        case ProgressState.Authenticating: return "Logging in...";
        default: return "Please wait...";
      }
    }
  }

  public interface IRhinoAccountsManager
  {
    void ExecuteProtectedCode(Action<SecretKey> protectedCode);
    Task ExecuteProtectedCodeAsync(Func<SecretKey, Task> protectedCode);
    Task<Tuple<IOpenIDConnectToken, IOAuth2Token>> GetAuthTokensAsync(string clientId, string clientSecret, SecretKey secretKey, CancellationToken cancellationToken);
    Task<Tuple<IOpenIDConnectToken, IOAuth2Token>> GetAuthTokensAsync(string clientId, string clientSecret, IEnumerable<string> scope, string prompt, int? maxAge, bool showUI, IProgress<RhinoAccoountsProgressInfo> progress, SecretKey secretKey, CancellationToken cancellationToken);
    Task RevokeAuthTokenAsync(IOAuth2Token oauth2Token, SecretKey secretKey, CancellationToken cancellationToken);
    Tuple<IOpenIDConnectToken, IOAuth2Token> TryGetAuthTokens(string clientId, SecretKey secretKey);
    Tuple<IOpenIDConnectToken, IOAuth2Token> TryGetAuthTokens(string clientId, IEnumerable<string> scope, SecretKey secretKey);
    Task<IOpenIDConnectToken> UpdateOpenIDConnectTokenAsync(IOpenIDConnectToken currentToken, IOAuth2Token oauth2Token, SecretKey secretKey, CancellationToken cancellationToken);
  }

  /// <summary>The host's accounts manager: the first exported implementer in TelteRa.dll beside the host, made once.</summary>
  public static class RhinoAccountsManager
  {
    static IRhinoAccountsManager g_manager;

    public static IRhinoAccountsManager Instance => g_manager ?? (g_manager = StandInHost.CreateFromAssemblyBeside<IRhinoAccountsManager>("TelteRa.dll"));
  }

  [Serializable]
  public class RhinoAccountsException : Exception
  {
    public RhinoAccountsException() : base("The accounts operation failed.") { }
    public RhinoAccountsException(string message, Exception innerException = null) : base(message, innerException) { }
    public RhinoAccountsException(Exception innerException) : base(innerException?.Message, innerException) { }
  }

  [Serializable]
  public class RhinoAccountsServerException : RhinoAccountsException
  {
    public RhinoAccountsServerException() : base("The accounts server refused the request.") { }
    public RhinoAccountsServerException(string message) : base(message ?? "The accounts server refused the request.") { }
  }

  [Serializable]
  public class RhinoAccountsInvalidStateException : RhinoAccountsException
  {
    public RhinoAccountsInvalidStateException() : base("The login answer does not belong to this login.") { }
  }

  [Serializable]
  public class RhinoAccountsAuthTokenMismatchException : RhinoAccountsException
  {
    public RhinoAccountsAuthTokenMismatchException(string message) : base(message) { }
    public RhinoAccountsAuthTokenMismatchException(string currentUser, string newUser)
      : base(string.Format("The account you logged in as ({0}) is different from the one you are currently using ({1}).", newUser, currentUser)) { }
  }

  [Serializable]
  public class RhinoAccountsServerNotReachableException : RhinoAccountsException
  {
    public RhinoAccountsServerNotReachableException(Exception innerException) : base("The accounts server could not be reached.", innerException) { }
  }

  [Serializable]
  public class RhinoAccountsCannotListenException : RhinoAccountsException
  {
    public RhinoAccountsCannotListenException() : base("No local port is free for the login answer.") { }
    public RhinoAccountsCannotListenException(Exception innerException) : base("No local port is free for the login answer.", innerException) { }
  }

  [Serializable]
  public class RhinoAccountsProxyException : RhinoAccountsException
  {
    public RhinoAccountsProxyException() : base("The proxy does not let the login answer reach this computer.") { }
  }

  [Serializable]
  public class RhinoAccountsOperationInProgressException : RhinoAccountsException
  {
    public RhinoAccountsOperationInProgressException(Assembly assembly) : base("An accounts operation started by " + assembly?.GetName().Name + " is still running.") { }
  }

  [Serializable]
  public class RhinoAccountsInvalidResponseException : RhinoAccountsException
  {
    public RhinoAccountsInvalidResponseException(Exception innerException) : base("The accounts server gave an answer that cannot be read.", innerException) { }
  }
}
