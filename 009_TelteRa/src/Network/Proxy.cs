/*
 * Lets HTTP requests and WebSocket connections pass through a proxy that demands authentication,
 * asking the user for credentials when the proxy answers 407. AuthenticatedProxyHttpClientHandler
 * and AuthenticatedProxyWebSocket both resolve the system default proxy and honour the bypass file
 * read by _ShouldBypassProxy. They then call _TryGetProxyCredentialsAsync, which checks an
 * in-memory cache under _credentialsLock, then an encrypted file on disk, and finally, only when
 * asked, a ProxyDialog shown on the UI thread. Credentials the user chooses to remember are
 * encrypted per user with ProtectedData and stored as JSON. The static cache is shared by every
 * handler and socket, so credentials found once are reused for the same proxy URI.
 */
using TelteRa.Network;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WebSocketSharp;

namespace TelteRa.Network
{
  internal class RhinoMainWindowHelper
  {
    /// <summary>
    /// Returns the host's main Eto window, which becomes the owner of the modal proxy dialog when
    /// running inside the host.
    /// </summary>
    public Eto.Forms.Window GetMainWindow()
    {
      return Rhino.UI.RhinoEtoApp.MainWindow;
    }
  }
}

namespace TelteRa.Network
{
  public static class Proxy
  {
    /// <summary>
    /// Guards _cachedCredentials and _cachedCredentialsProxyUri, which are always read and written
    /// together so a credential is never paired with the wrong proxy.
    /// </summary>
    private static object _credentialsLock = new object();
    private static NetworkCredential _cachedCredentials = null;
    private static Uri _cachedCredentialsProxyUri = null;
    /// <summary>
    /// Null means not checked yet; the first successful _ShouldBypassProxy call fills it and
    /// nothing resets it, so creating or deleting the bypass file only takes effect in a new
    /// process.
    /// </summary>
    private static bool? _cachedBypassProxy = null;

    /// <summary>
    /// Non-null while a dialog is open; a second credential request arriving meanwhile waits on
    /// this dialog instead of opening another one.
    /// </summary>
    private static ProxyDialog _proxyDialog = null;

    private static string _settingStorageFile
    {
      get
      {
        // Prefers the host's data folder; if that lookup throws, falls back to a folder under the
        // user's application data, creating it so a later write can succeed.
        try
        {
          return Path.Combine(Rhino.ApplicationSettings.FileSettings.GetDataFolder(true), "proxy.txt");
        }
        catch
        {
          string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelteRa");
          Directory.CreateDirectory(folderPath);
          return Path.Combine(folderPath, "proxy.txt");
        }
      }
    }

    private static string _bypassProxyStorageFile
    {
      get
      {
        try
        {
          return Path.Combine(Rhino.ApplicationSettings.FileSettings.GetDataFolder(true), "bypass_proxy.txt");
        }
        catch
        {
          // Only the file's existence is checked, so this fallback does not create the folder; a
          // missing folder simply reads as "do not bypass".
          return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelteRa", "bypass_proxy.txt");
        }
      }
    }

    /// <summary>
    /// Passed as the optional entropy to every Protect and Unprotect call; data protected with one
    /// value cannot be unprotected with another, so changing it makes stored credentials unreadable
    /// and they are treated as absent.
    /// </summary>
    static readonly byte[] _salt = System.Text.Encoding.UTF8.GetBytes("ENTROPY-PLACEHOLDER");

    /// <summary>
    /// Asks for credentials using ProxyDialog
    /// </summary>
    /// <param name="cancelToken">Cancellation token to cancel.</param>
    /// <returns>Asynchronous task.</returns>
    static Task<Tuple<NetworkCredential, bool>> _AskForCredentialsAsync(CancellationToken cancelToken, Uri proxiUri)
    {
      Trace.WriteLine("Begin _AskForCredentials");

      // The TaskCompletionSource bridges the dialog on the UI thread to the awaiting caller;
      // AsyncInvoke only queues the work, so this method returns before the dialog appears.
      var tcs = new TaskCompletionSource<Tuple<NetworkCredential, bool>>();
      Eto.Forms.Application.Instance.AsyncInvoke(() =>
      {
        try
        {
          NetworkCredential credentials = null;
          bool saveCredentials = false;

          if (_proxyDialog == null)
          {
            _proxyDialog = new ProxyDialog(proxiUri);
            _proxyDialog.Topmost = true;

            // On cancellation the dialog is closed with a false result, so ShowModal returns false
            // and the task completes with null credentials rather than as cancelled.
            cancelToken.Register(() =>
            {
              Eto.Forms.Application.Instance.AsyncInvoke(() =>
              {
                _proxyDialog?.Close(false);
              });
            });

            Trace.WriteLine("Before ShowModal");

            bool result = false;

            if (Rhino.Runtime.HostUtils.RunningInRhino)
            {
              var mainWindowHelper = new RhinoMainWindowHelper();
              Eto.Forms.Window parent = mainWindowHelper.GetMainWindow();
              result = _proxyDialog.ShowModal(parent);
            }
            else
              result = _proxyDialog.ShowModal();

            Trace.WriteLine("After ShowModal");

            // A dismissed dialog leaves credentials null and saveCredentials false, which callers
            // treat as "no credentials".
            if (result)
            {
              credentials = new NetworkCredential(_proxyDialog.Username.Text, _proxyDialog.Password.Text);
              saveCredentials = _proxyDialog.RememberCredentials.Checked.Value;
            }
            // Cleared before completing the task so the next request after this one opens a fresh
            // dialog.
            _proxyDialog = null;
            tcs.SetResult(Tuple.Create(credentials, saveCredentials));
          }
          else
          {
            // A concurrent request shares the answer the user gives in the dialog that is already
            // open, completing its own task when that dialog closes.
            _proxyDialog.Closed += (object sender, EventArgs e) =>
            {
              if (_proxyDialog.Result)
              {
                credentials = new NetworkCredential(_proxyDialog.Username.Text, _proxyDialog.Password.Text);
                saveCredentials = _proxyDialog.RememberCredentials.Checked.Value;
              }
              tcs.SetResult(Tuple.Create(credentials, saveCredentials));
            };
          }
        }
        catch (Exception e)
        {
          tcs.SetException(e);
        }
      }
      );

      Trace.WriteLine("End _AskCredentials");

      return tcs.Task;
    }

    /// <summary>
    /// Bypass is signalled only by the file existing; its contents are never read. On an
    /// IOException it returns false without caching, so the next call checks again.
    /// </summary>
    static bool _ShouldBypassProxy()
    {
      try
      {
        if (!_cachedBypassProxy.HasValue)
        {
          _cachedBypassProxy = File.Exists(_bypassProxyStorageFile);

        }

        return _cachedBypassProxy.Value;
      }
      catch (Exception e) when (e is IOException || e is JsonException)
      {
        return false;
      }
    }

    /// <summary>
    /// JSON shape of the stored credentials. Each property holds ProtectedData output for the UTF-8
    /// bytes of the proxy URI, user name and password; Json.NET writes byte arrays as base64
    /// strings.
    /// </summary>
    class ProxyFile
    {
      [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "<Pending>")]
      public byte[] Proxy { get; set; }
      [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "<Pending>")]
      public byte[] Username { get; set; }
      [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "<Pending>")]
      public byte[] Password { get; set; }
    }

    /// <summary>
    /// Returns a pair of nulls when the path is null, the file is missing or malformed, or
    /// decryption fails. If the credentials decrypt but the URI does not, the credentials come back
    /// with a null URI, which never matches a proxy URI in the caller.
    /// </summary>
    static Tuple<NetworkCredential, Uri> _ReadCredentialsFromDisk(string storagePath)
    {
      Trace.WriteLine("Begin _ReadCredentialsFromDisk");

      NetworkCredential cachedCredentials = null;
      Uri cachedCredentialsProxyUri = null;

      if (storagePath == null)
        return Tuple.Create(cachedCredentials, cachedCredentialsProxyUri);

      try
      {
        Trace.WriteLine("Before ReadAllText");
        var fileContents = File.ReadAllText(storagePath);
        Trace.WriteLine("After ReadAllText");

        var proxyFile = JsonConvert.DeserializeObject<ProxyFile>(fileContents);

        var proxyBytes = proxyFile.Proxy;
        var usernameBytes = proxyFile.Username;
        var passwordBytes = proxyFile.Password;

        Trace.WriteLine("Before Unprotect");
        cachedCredentials = new NetworkCredential(
        UTF8Encoding.UTF8.GetString(ProtectedData.Unprotect(usernameBytes, _salt, DataProtectionScope.CurrentUser)),
        UTF8Encoding.UTF8.GetString(ProtectedData.Unprotect(passwordBytes, _salt, DataProtectionScope.CurrentUser)));

        //Since domain is always empty, I will forego keeping it.

        Trace.WriteLine("After Unprotect");
        // Stored URI is compared by value with the requested proxy URI in
        // _TryGetProxyCredentialsAsync, so credentials saved for one proxy are not offered to
        // another.
        cachedCredentialsProxyUri = new Uri(UTF8Encoding.UTF8.GetString(ProtectedData.Unprotect(proxyBytes, _salt, DataProtectionScope.CurrentUser)));
      }
      catch (Exception e) when (e is IOException || e is JsonException || e is CryptographicException || e is ArgumentNullException)
      {
        //Ignore known exception
      }

      Trace.WriteLine("End _ReadCredentialsFromDisk");

      return Tuple.Create(cachedCredentials, cachedCredentialsProxyUri);
    }

    /// <summary>
    /// Write out credentials to disk. Later obtainable by _ReadCredentialsFromDisk.
    /// </summary>
    /// <param name="credentials">Credentials.</param>
    static void _WriteCredentialsToDisk(string storagePath, NetworkCredential credentials, Uri proxyUri)
    {
      Trace.WriteLine("Begin _WriteCredentialsToDisk sotragePath: " + storagePath);

      // With no path nothing is written; the caller still caches the credentials in memory, so
      // they last only for this process.
      if (storagePath == null)
        return;

      try
      {
        Trace.WriteLine("Before Protect");

        var proxyFile = new ProxyFile();

        // One file holds a single proxy's credentials, so saving for a new proxy overwrites those
        // saved for the previous one.
        proxyFile.Proxy = ProtectedData.Protect(UTF8Encoding.UTF8.GetBytes(proxyUri.ToString()), _salt, DataProtectionScope.CurrentUser);
        proxyFile.Username = ProtectedData.Protect(UTF8Encoding.UTF8.GetBytes(credentials.UserName), _salt, DataProtectionScope.CurrentUser);
        proxyFile.Password = ProtectedData.Protect(UTF8Encoding.UTF8.GetBytes(credentials.Password), _salt, DataProtectionScope.CurrentUser);

        Trace.WriteLine("After Protect");

        var dataToWrite = JsonConvert.SerializeObject(proxyFile);

        Trace.WriteLine("Before WriteAllText");
        File.WriteAllText(storagePath, dataToWrite);
        Trace.WriteLine("After WriteAllText");
      }
      catch (Exception e) when (e is IOException || e is CryptographicException)
      {
        //Likely meaning settings file location is incorrect or process doesn't have permission, regardless we just ignore.
      }

      Trace.WriteLine("End _WriteCredentialsToDisk");
    }

    /// <summary>
    /// Null on either side counts as unequal. For example, on the first lookup previouslyUsed is
    /// null, so a cached credential is returned; after a 407 with credentials X, previouslyUsed is
    /// X and a cached X is skipped so the user is asked again.
    /// </summary>
    static bool _CredentialsEqual(NetworkCredential a, NetworkCredential b)
    {
      if (a == null || b == null)
        return false;

      return a.UserName == b.UserName && a.Password == b.Password;
      //Don't compare b.Domain;
    }

    /// <summary>
    /// Tries to get proxy credentials. 
    /// </summary>
    /// <param name="cancelToken">Cancelation token.</param>
    /// <param name="askUser">If true and there are no credentials cached or able to be read from disk, a credentials dialog will be presented.</param>
    /// <returns>The proxy credentials.</returns>
    static async Task<NetworkCredential> _TryGetProxyCredentialsAsync(CancellationToken cancelToken,
      Uri proxyUri,
      bool askUser,
      NetworkCredential previouslyUsedCredentialsForProxy)
    {
      Trace.WriteLine("Begin _TryGetProxyCredentials");

      // Cancellation returns null, which callers treat as "no credentials" rather than as an
      // error.
      if (cancelToken.IsCancellationRequested)
      {
        Trace.WriteLine("Returning in line 180");
        return null;
      }

      lock (_credentialsLock)
      {
        Trace.WriteLine("After _credentialsLock");

        // Uri equality here compares values, not references. The previously used credentials are
        // excluded so a credential the proxy just rejected is not handed back.
        if (_cachedCredentials != null && _cachedCredentialsProxyUri == proxyUri && !_CredentialsEqual(_cachedCredentials, previouslyUsedCredentialsForProxy))
        {
          //Already cached credentials, hopefully something works.
          Trace.WriteLine("Returning in line 187");
          return _cachedCredentials;
        }

        // The disk read happens inside the lock, so concurrent callers wait for one another's file
        // access and see a consistent cache.
        var cache = _ReadCredentialsFromDisk(_settingStorageFile);
        if (cache.Item1 != null && cache.Item2 == proxyUri && !_CredentialsEqual(cache.Item1, previouslyUsedCredentialsForProxy))
        {
          //Read from cache and for this proxy.
          _cachedCredentials = cache.Item1;
          _cachedCredentialsProxyUri = proxyUri;
          Trace.WriteLine("Returning in line 199");
          return _cachedCredentials;
        }
      }

      // The dialog is awaited outside the lock because C# does not allow await inside a lock
      // block; the cache is updated under a second lock afterwards.
      if (askUser)
      {
        var result = await _AskForCredentialsAsync(cancelToken, proxyUri);

        if (result.Item1 != null)
        {
          // Written to disk only when the user ticked the remember option; either way the
          // credentials become the in-memory cache for this proxy.
          if (result.Item2)
            _WriteCredentialsToDisk(_settingStorageFile, result.Item1, proxyUri);

          lock (_credentialsLock)
          {
            _cachedCredentials = result.Item1;
            _cachedCredentialsProxyUri = proxyUri;
            Trace.WriteLine("Returning in line 199");
            return _cachedCredentials;
          }
        }
      }

      Trace.WriteLine("End _TryGetProxyCredentials");

      // Reached when nothing suitable is cached or stored and either askUser is false or the user
      // dismissed the dialog.
      return null;
    }

    /// <summary>
    /// GetProxy returns the request URI itself when the request goes direct. For example, a
    /// bypassed host yields the same URI, so this returns false.
    /// </summary>
    public static bool RequestIsProxied(string Uri)
    {
      var proxy = WebRequest.DefaultWebProxy;

      if (proxy == null)
      {
        return false;
      }

      var requestUri = new Uri(Uri);

      if (proxy.GetProxy(requestUri) == requestUri)
      {
        return false;
      }

      return true;

    }

    /// <summary>
    /// Wraps a fresh HttpClientHandler configured for one proxy; a new instance is built whenever
    /// credentials change because a handler's settings cannot be altered after it has sent a
    /// request.
    /// </summary>
    class ProxyDelegatingHandler : DelegatingHandler
    {
      HttpClientHandler _httpClientHandler;

      public ProxyDelegatingHandler(IWebProxy proxy)
        : base(new HttpClientHandler())
      {
        _httpClientHandler = (HttpClientHandler)InnerHandler;
        _httpClientHandler.Proxy = proxy;
        _httpClientHandler.PreAuthenticate = true;
        _httpClientHandler.UseDefaultCredentials = false;
        // With no proxy, UseProxy is false so requests go direct instead of falling back to the
        // system default proxy.
        _httpClientHandler.UseProxy = proxy != null;
      }

      /// <summary>
      /// Exposes the protected base SendAsync so the outer handler can drive this inner pipeline.
      /// </summary>
      public Task<HttpResponseMessage> SendHttpRequestAsync(HttpRequestMessage request, CancellationToken cancellationToken)
      {
        Trace.WriteLine("Begin SendHttpRequestAsync");
        return base.SendAsync(request, cancellationToken);
      }
    }

    /// <summary>
    /// Provides a HTTPClientHandler that will allow to get through authenticated proxies, while prompting
    /// the user for credentials if needed.
    /// </summary>
    public class AuthenticatedProxyHttpClientHandler : HttpMessageHandler
    {
      public uint ProxyAuthorizationRetryCount
      {
        get;
        private set;
      }

      /// <summary>
      /// Each 407 can trigger at most this many credential prompts. With the default of 2, a
      /// request is sent at most three times before the last 407 response is returned.
      /// </summary>
      public AuthenticatedProxyHttpClientHandler(uint proxyAuthorizationRetryCount = 2)
      {
        ProxyAuthorizationRetryCount = proxyAuthorizationRetryCount;
      }

      protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
      {
        Trace.WriteLine("Begin SendAsync");

        // Honours the host's internet-access policy before any proxy lookup or network use.
        if (!Rhino.RhinoApp.IsInternetAccessAllowed)
          throw new HttpRequestException("Internet Access Blocked by System Administrator. See HKEY_LOCAL_MACHINE\\Software\\TelteRa\\DisableInternetAccess");

        uint retryCount = this.ProxyAuthorizationRetryCount;
        Uri proxyUri = null;

        NetworkCredential credentials = null;

        IWebProxy proxy = WebRequest.DefaultWebProxy;

        // When the proxy applies, the default proxy is replaced by an explicit WebProxy at the
        // resolved URI so credentials can be attached. This first lookup never prompts, using only
        // the cache or the disk.
        if (_ShouldBypassProxy())
          proxy = null;
        else if (proxy != null && proxy.IsBypassed(request.RequestUri) == false)
        {
          proxyUri = proxy.GetProxy(request.RequestUri);
          proxy = new WebProxy(proxyUri);
          credentials = await _TryGetProxyCredentialsAsync(cancellationToken, proxyUri, false, null);
          proxy.Credentials = credentials;
        }

        var proxyDelegatingHandler = new ProxyDelegatingHandler(proxy);

        // Assigned null first so the lambda can refer to itself when retrying.
        Func<Task<HttpResponseMessage>> retryLoop = null;

        Trace.WriteLine("Before RetryLoop");
        retryLoop =
              async () =>
              {
                try
                {
                  // This sets a process-wide ServicePointManager value on every attempt, so it
                  // affects all connections in the process, not just this request.
                  ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                  Trace.WriteLine("Before SendHttpRequestAsync");
                  HttpResponseMessage result = await proxyDelegatingHandler.SendHttpRequestAsync(request, cancellationToken);
                  // A 407 prompts again only while retries are left, and only when a proxy is in use.
                  if ((result.StatusCode == HttpStatusCode.ProxyAuthenticationRequired) && proxy != null && retryCount > 0)
                  {
                    Trace.WriteLine("Before trying to get credentials (A)");
                    credentials = await _TryGetProxyCredentialsAsync(cancellationToken, proxyUri, true, credentials);
                    proxy.Credentials = credentials;
                    Trace.WriteLine("After trying to get credentials (A)");

                    // Null means the user dismissed the dialog or the token was cancelled; the
                    // original 407 response is then returned to the caller.
                    if (proxy.Credentials != null)
                    {
                      proxyDelegatingHandler = new ProxyDelegatingHandler(proxy);
                      retryCount--;
                      return await retryLoop();
                    }
                  }
                  return result;
                }
                catch (HttpRequestException hre)
                {
                  Trace.WriteLine(String.Format("In catch hre: {0}", hre));

                  // Some handlers report a 407 as an exception wrapping a WebException instead of
                  // as a response; this branch applies the same prompt-and-retry rule, and
                  // anything else is rethrown unchanged.
                  if (hre.InnerException is WebException webException)
                  {
                    if (webException.Response is HttpWebResponse httpWebResponse)
                    {
                      if (httpWebResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)//407
                      {
                        if (proxy != null && retryCount > 0)
                        {
                          Trace.WriteLine("Before trying to get credentials (B)");
                          credentials = await _TryGetProxyCredentialsAsync(cancellationToken, proxyUri, true, credentials);
                          proxy.Credentials = credentials;
                          Trace.WriteLine("After trying to get credentials (B)");

                          if (proxy.Credentials != null)
                          {
                            proxyDelegatingHandler = new ProxyDelegatingHandler(proxy);
                            retryCount--;
                            return await retryLoop();
                          }
                        }
                      }
                    }
                  }

                  throw;
                }
              };

        return await retryLoop();
      }
    }

    /// <summary>
    /// Wraps WebSocketSharp in a way that it will work through an authenticated proxy.
    /// </summary>
    public class AuthenticatedProxyWebSocket
    {
      /// <summary>
      /// Subscribers are attached to each underlying socket when it is created in Connect, so
      /// handlers must be added before Connect is called.
      /// </summary>
      public event EventHandler<CloseEventArgs> OnClose;
      public event EventHandler<WebSocketSharp.ErrorEventArgs> OnError;
      public event EventHandler<MessageEventArgs> OnMessage;
      public event EventHandler OnOpen;

      private WebSocketSharp.WebSocket _websocket;
      /// <summary>
      /// Set by Close so a deliberate close is not mistaken for a proxy failure and retried.
      /// </summary>
      private bool _manuallyClosed = false;

      /// <summary>
      /// Forwards to the socket created in Connect, so Connect must run before this or the send,
      /// ping and close members are used.
      /// </summary>
      public WebSocketState ReadyState
      {
        get
        {
          return _websocket.ReadyState;
        }
      }

      /// <summary>
      /// Runs synchronously: the credential lookup is blocked on with GetResult, and a retry
      /// happens inside the close handler of the failed socket.
      /// </summary>
      public void Connect(CancellationToken cancelToken, string url, uint proxyAuthorizationRetryCount = 2, params string[] protocols)
      {
        var uri = new Uri(url);
        _websocket = new WebSocketSharp.WebSocket(url, protocols);

        // Enabling TLS 1.2
        _websocket.SslConfiguration.EnabledSslProtocols = _websocket.SslConfiguration.EnabledSslProtocols | SslProtocols.Tls12;

        uint retryCount = proxyAuthorizationRetryCount;
        Uri proxyUri = null;

        NetworkCredential credentials = null;

        IWebProxy proxy = WebRequest.DefaultWebProxy;

        if (_ShouldBypassProxy())
          proxy = null;
        else if (proxy != null && proxy.IsBypassed(uri) == false)
        {
          proxyUri = proxy.GetProxy(uri);

          //Obtain credentials, currently unable to renew at this stage.
          credentials = _TryGetProxyCredentialsAsync(cancelToken, proxyUri, false, null).GetAwaiter().GetResult();

          // Without stored credentials, null user name and password are passed, so the socket
          // first tries the proxy unauthenticated.
          _websocket.SetProxy(proxyUri.ToString(), credentials?.UserName, credentials?.Password);
        }

        Action retryLoop = null;
        retryLoop =
          () =>
          {
            // Adds the current subscribers of each event to the new socket; subscriptions made
            // after this point do not reach the socket.
            _websocket.OnOpen += OnOpen;
            _websocket.OnMessage += OnMessage;
            _websocket.OnError += OnError;
            _websocket.OnClose +=
              (object sender, CloseEventArgs e) =>
              {
                // Status code descriptions
                // https://tools.ietf.org/html/rfc6455#section-7.1.5
                // Received close code 1006 and connection was unexpectedly closed
                //https://datatracker.ietf.org/doc/html/rfc6455#section-7.4.1
                if (_manuallyClosed == false && e.Code == (ushort)CloseStatusCode.Abnormal && proxy != null &&
                  retryCount > 0)
                {
                  using (var httpClient = new HttpClient())
                  {
                    // Maps wss to https and anything else to http, keeping host, port and path, so
                    // the probe goes through the same proxy route as the socket.
                    var uriBuilder = new UriBuilder(uri);
                    if (uri.Scheme == "wss")
                    {
                      uriBuilder.Scheme = "https";
                    }
                    else
                    {
                      uriBuilder.Scheme = "http";
                    }

                    //Testing if 407
                    try
                    {
                      // Blocking on Result wraps failures in AggregateException, which is why the
                      // catch below unwraps the inner HttpRequestException.
                      var response = httpClient.GetAsync(uriBuilder.Uri, cancelToken).Result;
                      if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                      {
                        credentials = _TryGetProxyCredentialsAsync(cancelToken, proxyUri,
                          true, credentials).GetAwaiter().GetResult();
                        if (credentials != null)
                        {
                          // A new socket is built with the new credentials and runs through
                          // retryLoop again; the return skips forwarding this close to OnClose
                          // subscribers.
                          _websocket = new WebSocketSharp.WebSocket(url, protocols);
                          _websocket.SslConfiguration.EnabledSslProtocols = _websocket.SslConfiguration.EnabledSslProtocols | SslProtocols.Tls12;
                          _websocket.SetProxy(proxyUri.ToString(), credentials.UserName, credentials.Password);
                          retryCount--;
                          retryLoop();
                          return;
                        }
                      }
                    }
                    catch (AggregateException aggregateException)
                    {
                      if (aggregateException.InnerException is HttpRequestException hre)
                      {
                        if (hre.InnerException is WebException webException)
                        {
                          if (webException.Response is HttpWebResponse httpWebResponse)
                          {
                            if (httpWebResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)//407
                            {
                              if (proxy != null && retryCount > 0)
                              {
                                credentials = _TryGetProxyCredentialsAsync(cancelToken, proxyUri, true, credentials).GetAwaiter().GetResult();
                                if (credentials != null)
                                {
                                  _websocket = new WebSocketSharp.WebSocket(url, protocols);
                                  _websocket.SslConfiguration.EnabledSslProtocols = _websocket.SslConfiguration.EnabledSslProtocols | SslProtocols.Tls12;
                                  _websocket.SetProxy(proxyUri.ToString(), credentials.UserName, credentials.Password);
                                  retryCount--;
                                  retryLoop();
                                  return;
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }

                // Forwarded only when no retry took place, so subscribers see one close for a
                // connection that finally failed or was closed on purpose.
                if (OnClose != null)
                  OnClose(sender, e);
              };

            _websocket.Connect();
          };

        retryLoop();
      }

      public void Close()
      {
        // Flag is set before closing so the close handler sees it when the close event fires.
        _manuallyClosed = true;
        _websocket.Close();
      }

      public void Send(string data)
      {
        _websocket.Send(data);
      }

      public void Send(byte[] data)
      {
        _websocket.Send(data);
      }

      public bool Ping()
      {
        return _websocket.Ping();
      }
    }

    public static HttpClient CreateHttpClient()
    {
      // Clients created here prompt for proxy credentials at most twice per request.
      return new HttpClient(new AuthenticatedProxyHttpClientHandler(2));
    }


    public static AuthenticatedProxyWebSocket CreateWebSocket()
    {
      return new AuthenticatedProxyWebSocket();
    }
  }
}
