/*
 * Signs a user in to an OAuth2 / OpenID Connect account service through the system browser and
 * keeps the tokens in a per-user cache file, kept apart by calling assembly and client id. Callers
 * first enter ExecuteProtectedCode or ExecuteProtectedCodeAsync, which record the delegate's
 * method and a fresh SecretKey under a lock. Every token method then passes that key back, so
 * _GetCallingAssembly can check it and find the assembly that owns the cache entries.
 * GetAuthTokensAsync runs the authorization-code flow: it listens on a localhost redirect URI,
 * opens the auth URL, checks the returned state, trades the code for tokens and rewrites the
 * cache. The cache is a JSON list of CacheEntry, encrypted with DPAPI for the current user and
 * Base64-encoded; a file that cannot be read counts as an empty list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Eto.Forms;
using TelteRa.Network;
using static TelteRa.Network.AsyncHttpServer;
using ValidationClient.UI;
using Rhino.Runtime.RhinoAccounts;
using Rhino.UI;
using Rhino.UI.Runtime;
using Application = Eto.Forms.Application;


namespace TelteRa.RhinoAccounts
{
    public static class InternalRhinoAccountsManager
    {
        /// <summary>
        /// Extra entropy for ProtectedData. Protect and Unprotect must get the same bytes, so
        /// changing them makes existing cache files unreadable, and they are then read as empty.
        /// </summary>
        static readonly byte[] _salt = Encoding.UTF8.GetBytes("ENTROPY_PLACEHOLDER");
        /// <summary>
        /// Redirect candidates, tried in this order. GetAuthTokensAsync keeps the ones the default
        /// proxy bypasses and uses the first one the listener can bind. The same URI is sent in
        /// both the authorization request and the token request.
        /// </summary>
        static readonly string[] _redirectURIs = { "http://localhost:1717/", "http://localhost:1718/", "http://localhost:1719/" };
        /// <summary>
        /// Guards _action and _secretKey together, so a reader never sees one of them updated
        /// without the other.
        /// </summary>
        static readonly object _actionLock = new object();
        /// <summary>
        /// Method of the delegate in the protected block now running; null when no block is active.
        /// Its declaring type's assembly is the owner stamped on cache entries.
        /// </summary>
        static MethodBase _action;
        /// <summary>
        /// Key handed to the running protected block; token methods must pass back a key equal to
        /// it.
        /// </summary>
        static SecretKey _secretKey;
        /// <summary>
        /// Built on every access from ServerSettings.Address with a default base, so a changed
        /// server setting takes effect on the next call.
        /// </summary>
        public static string RhinoAccountsAuthEndpoint => ServerSettings.Address("https://accounts.example") + "/oauth2/auth";
        public static string RhinoAccountsTokenEndpoint => ServerSettings.Address("https://accounts.example") + "/oauth2/token";
        public static string RhinoAccountsUserInfoEndpoint => ServerSettings.Address("https://accounts.example") + "/oauth2/userinfo";
        public static string RhinoAccountsRevokeEndpoint => ServerSettings.Address("https://accounts.example") + "/oauth2/revoke";

        /// <summary>
        /// Full path of the token cache file, recomputed on each access. It uses the data folder
        /// from the application settings; if that call throws for any reason, it falls back to a
        /// folder under the roaming AppData folder and creates that folder if needed.
        /// </summary>
        static string _StoragePath
        {
            get
            {
                try
                {
                    string folderPath = Rhino.ApplicationSettings.FileSettings.GetDataFolder(true);
                    return Path.Combine(folderPath, "ra_cache.txt");
                }
                catch
                {
                    string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    folderPath = Path.Combine(folderPath, "TelteRa");
                    Directory.CreateDirectory(folderPath);
                    return Path.Combine(folderPath, "ra_cache.txt");
                }
            }
        }

        #region Helpers

        /// <summary>
        /// Returns length cryptographically random bytes, none of them zero; a length of 0 gives an
        /// empty array.
        /// </summary>
        static byte[] _GenerateRandomBytes(ushort length)
        {
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                byte[] bytes = new byte[length];
                rng.GetNonZeroBytes(bytes);
                return bytes;
            }
        }

        /// <summary>
        /// Base64 of n bytes is about 4n/3 characters, so there are always enough left to cut to
        /// length. Example: 64 bytes give 88 characters ending in "==", which leaves 86 after
        /// trimming; + and / become - and _, and the first 64 are kept.
        /// </summary>
        static string _GenerateRandomURLSafeString(ushort length)
        {
            string base64 = Convert.ToBase64String(_GenerateRandomBytes(length));
            base64 = base64.TrimEnd('=');
            base64 = base64.Replace('+', '-');
            base64 = base64.Replace('/', '_');
            return base64.Substring(0, length);
        }

        /// <summary>
        /// Builds a language tag from the current UI culture unless a culture is given. Example:
        /// en-US gives language "en" and region "US", so "en-US"; a neutral culture such as fr
        /// gives just "fr".
        /// </summary>
        static string _GetLanguageId(CultureInfo cultureInfo = null)
        {
            if (cultureInfo == null)
                cultureInfo = Thread.CurrentThread.CurrentUICulture;

            RegionInfo regionInfo = null;

            // Neutral cultures (and the invariant culture) have no region, so only the language part
            // is sent, as "en" rather than "en-US".
            if (!cultureInfo.IsNeutralCulture && !cultureInfo.Equals(CultureInfo.InvariantCulture))
                regionInfo = new RegionInfo(cultureInfo.LCID);

            // Region is upper-cased and language lower-cased; a missing language name falls back
            // to "en", and a missing region drops the "-XX" part.
            string cultureName = regionInfo?.TwoLetterISORegionName?.ToUpper();
            string languageName = cultureInfo.TwoLetterISOLanguageName?.ToLower();

            return (languageName ?? "en") + (cultureName == null ? "" : "-" + cultureName);
        }

        /// <summary>
        /// Wraps the language tag as an Accept-Language entry with no quality value.
        /// </summary>
        static StringWithQualityHeaderValue _AcceptLanguageHeader(CultureInfo cultureInfo = null)
        {
            return new StringWithQualityHeaderValue(_GetLanguageId(cultureInfo));
        }

        /// <summary>
        /// HTTP Basic credentials: Base64 of the UTF-8 text "username:password". The token endpoint
        /// uses this to authenticate the client id and secret.
        /// </summary>
        static AuthenticationHeaderValue _BasicAuthenticationHeader(string username, string password)
        {
            return new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password)));
        }

        /// <summary>
        /// Runs on the thread pool so the caller is not held up while the browser starts;
        /// exceptions inside the task are not observed here.
        /// </summary>
        static void _OpenResourceWithSystem(string resource)
        {
            Task.Run(() => { TelteRa.Utilities.OpenResourceWithSystem(resource); });
        }

        /// <summary>
        /// Serializes the collection as key=value pairs joined by "&amp;", with keys and values
        /// percent-escaped. A key with several values gives one pair per value. Empty keys and keys
        /// without values are skipped. Example: state "a b" and scope "openid email" become
        /// "state=a%20b&amp;scope=openid%20email".
        /// </summary>
        static string _ToQueryString(NameValueCollection nvc)
        {
            var sb = new StringBuilder();

            foreach (string key in nvc.Keys)
            {
                if (string.IsNullOrEmpty(key))
                    continue;

                string[] values = nvc.GetValues(key);
                if (null == values)
                    continue;

                foreach (string value in values)
                {
                    sb.Append(sb.Length == 0 ? "" : "&");
                    sb.AppendFormat("{0}={1}",
                        Uri.EscapeDataString(key),
                        Uri.EscapeDataString(value));
                }
            }

            return sb.ToString();
        }

        #endregion

        #region JSON Reading

        /// <summary>
        /// Reverses _WriteCachedEntriesToDiskAsync: Base64-decode, DPAPI-unprotect for the current
        /// user with _salt, then deserialize the JSON list.
        /// </summary>
        static List<CacheEntry> _ProcessReadCacheEntries(string encryptedEntriesAsString)
        {
            byte[] unprotected = ProtectedData.Unprotect(Convert.FromBase64String(encryptedEntriesAsString), _salt, DataProtectionScope.CurrentUser);
            return JsonConvert.DeserializeObject<List<CacheEntry>>(Encoding.UTF8.GetString(unprotected));
        }

        /// <summary>
        /// A missing file (an IOException), bad Base64, failed decryption or bad JSON all give an
        /// empty list, so a damaged cache acts like no cache. Exceptions of other types propagate.
        /// </summary>
        static List<CacheEntry> _ReadCachedEntriesFromDisk(string storagePath)
        {
            try
            {
                return _ProcessReadCacheEntries(File.ReadAllText(storagePath, Encoding.UTF8));
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is CryptographicException || e is ArgumentNullException || e is FormatException)
            {
                return new List<CacheEntry>();
            }
        }

        /// <summary>
        /// Async counterpart of _ReadCachedEntriesFromDisk, with the same exception handling.
        /// </summary>
        static async Task<List<CacheEntry>> _ReadCachedEntriesFromDiskAsync(string storagePath)
        {
            try
            {
                using (StreamReader sr = new StreamReader(storagePath, Encoding.UTF8))
                {
                    string readString = await sr.ReadToEndAsync().ConfigureAwait(false);

                    return _ProcessReadCacheEntries(readString);
                }
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is CryptographicException || e is ArgumentNullException || e is FormatException)
            {
                return new List<CacheEntry>();
            }
        }

        #endregion

        #region JSON Writing

        /// <summary>
        /// Overwrites the whole file, since append is false, with Base64 of the DPAPI-encrypted
        /// JSON. Callers read the full list, change it and write it all back.
        /// </summary>
        static async Task _WriteCachedEntriesToDiskAsync(string storagePath, List<CacheEntry> cachedEntries)
        {
            string jsonSerializedEntries = JsonConvert.SerializeObject(cachedEntries);
            string encryptedString = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(jsonSerializedEntries), _salt, DataProtectionScope.CurrentUser));

            using (StreamWriter sw = new StreamWriter(storagePath, false, Encoding.UTF8))
            {
                await sw.WriteAsync(encryptedString).ConfigureAwait(false);
            }
        }

        #endregion

        /// <summary>
        /// Finds the assembly of the protected block now running. Both fields are copied under the
        /// lock and then checked outside it. It throws if no block is active or if the key is not
        /// equal to the current block's key.
        /// </summary>
        static Assembly _GetCallingAssembly(SecretKey secretKey)
        {
            MethodBase action;
            SecretKey currentKey;

            lock (_actionLock)
            {
                action = _action;
                currentKey = _secretKey;
            }

            if (action == null)
            {
                throw new InvalidOperationException("The method you are trying to call in " + nameof(InternalRhinoAccountsManager) + " must be called within the protected code passed to " + nameof(InternalRhinoAccountsManager) + "." + nameof(InternalRhinoAccountsManager.ExecuteProtectedCodeAsync));
            }

            if (!currentKey.Equals(secretKey))
            {
                throw new InvalidOperationException("The secret key passed is incorrect. You must pass the secret key passed to your protected code in " + nameof(InternalRhinoAccountsManager) + "." + nameof(InternalRhinoAccountsManager.ExecuteProtectedCodeAsync));
            }

            // Cache entries are grouped by this assembly, so each caller only reads or replaces
            // its own entries.
            return action.DeclaringType.Assembly;
        }

        /// <summary>
        /// Turns an error body from the server into an exception. error_description becomes the
        /// message when present. Every JSON field is copied into Data: values of serializable types
        /// are kept as they are, and other values are stored as strings. Example:
        /// {"error":"invalid_grant","error_description":"Code expired"} gives message "Code
        /// expired" and Data["error"] = "invalid_grant". A body that is not JSON gives a bare
        /// exception with no data.
        /// </summary>
        public static RhinoAccountsServerException CreateRhinoAccountsServerException(string rawResponse)
        {
            RhinoAccountsServerException rhinoAccountsException;

            try
            {
                Dictionary<string, object> response = JsonConvert.DeserializeObject<Dictionary<string, object>>(rawResponse);

                // A body of literal JSON null deserializes to null and is handled the same way as
                // invalid JSON.
                if (response == null)
                    throw new JsonException("Response is null");

                if (response.ContainsKey("error_description"))
                    rhinoAccountsException = new RhinoAccountsServerException(response["error_description"]?.ToString());
                else
                    rhinoAccountsException = new RhinoAccountsServerException();

                foreach (KeyValuePair<string, object> entry in response)
                {
                    if (entry.Value != null)
                        rhinoAccountsException.Data[entry.Key] = entry.Value.GetType().IsSerializable ? entry.Value : entry.Value.ToString();
                    else
                        rhinoAccountsException.Data[entry.Key] = null;
                }
            }
            catch (JsonException)
            {
                rhinoAccountsException = new RhinoAccountsServerException();
            }

            return rhinoAccountsException;
        }
        /// <summary>
        /// Runs protectedCode as the only active block in the process. Under the lock it registers
        /// the delegate's method and a new key; if another block is already running, it throws
        /// RhinoAccountsOperationInProgressException naming that block's assembly. The finally step
        /// clears both fields even when the code throws, so the key only works while protectedCode
        /// is being awaited.
        /// </summary>
        public static async Task ExecuteProtectedCodeAsync(Func<SecretKey, Task> protectedCode)
        {
            var secretKey = new SecretKey();

            lock (_actionLock)
            {
                if (_action != null)
                {
                    throw new RhinoAccountsOperationInProgressException(_action.DeclaringType.Assembly);
                }

                _action = protectedCode.Method;
                _secretKey = secretKey;
            }

            try
            {
                await protectedCode(secretKey);
            }
            finally
            {
                lock (_actionLock)
                {
                    _action = null;
                    _secretKey = null;
                }
            }
        }
        /// <summary>
        /// Synchronous form of ExecuteProtectedCodeAsync, with the same single-block rule and the
        /// same cleanup.
        /// </summary>
        public static void ExecuteProtectedCode(Action<SecretKey> protectedCode)
        {
            var secretKey = new SecretKey();

            lock (_actionLock)
            {
                if (_action != null)
                {
                    throw new RhinoAccountsOperationInProgressException(_action.DeclaringType.Assembly);
                }

                _action = protectedCode.Method;
                _secretKey = secretKey;
            }

            try
            {
                protectedCode(secretKey);
            }
            finally
            {
                lock (_actionLock)
                {
                    _action = null;
                    _secretKey = null;
                }
            }
        }

        /// <summary>
        /// Cache lookup that does not filter by scope.
        /// </summary>
        public static Tuple<OpenIDConnectToken, OAuth2Token> TryGetAuthTokens(string clientId, SecretKey secretKey)
        {
            return TryGetAuthTokens(clientId, null, secretKey);
        }

        /// <summary>
        /// Looks only at the cache; it makes no network call. It returns the tokens of the first
        /// entry that matches the calling assembly and the client id and, when a scope is given,
        /// has exactly the same scope set (order and duplicates do not matter). Example: scope
        /// ["email","openid"] matches a token scoped "openid email". It returns null when no entry
        /// matches.
        /// </summary>
        public static Tuple<OpenIDConnectToken, OAuth2Token> TryGetAuthTokens(string clientId, IEnumerable<string> scope, SecretKey secretKey)
        {
            if (clientId == null)
                throw new ArgumentNullException(nameof(clientId));

            if (secretKey == null)
                throw new ArgumentNullException(nameof(secretKey));

            // Throws unless called inside a protected block with that block's key.
            var callingAssembly = _GetCallingAssembly(secretKey);

            List<CacheEntry> cachedEntries = _ReadCachedEntriesFromDisk(_StoragePath);

            HashSet<string> scopeSet = (scope == null) ? null : new HashSet<string>(scope);

            foreach (var entry in cachedEntries)
            {
                if (callingAssembly.Equals(entry.GetAssembly()) && clientId == entry.ClientId)
                {
                    if (scopeSet == null || scopeSet.SetEquals(entry.OAuth2Token.Scope))
                        return Tuple.Create(entry.OpenIDConnectToken, entry.OAuth2Token);
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the default scopes openid, email, profile and groups, with no prompt or max_age,
        /// the progress dialog shown, and no progress reporter.
        /// </summary>
        public static Task<Tuple<OpenIDConnectToken, OAuth2Token>> GetAuthTokensAsync(string clientId, string clientSecret, SecretKey secretKey, CancellationToken cancellationToken)
        {
            return GetAuthTokensAsync(clientId, clientSecret, new string[] { "openid", "email", "profile", "groups" }, null, null, true, null, secretKey, cancellationToken);
        }

        /// <summary>
        /// Full browser sign-in. It listens on a localhost redirect URI, opens the authorization
        /// URL, waits for the redirect, checks state and error, posts the code to the token
        /// endpoint, then replaces this assembly's and client's cache entry with the new tokens.
        /// The wait is limited to ten minutes, and the caller's token or the dialog's Cancel button
        /// can end it earlier.
        /// </summary>
        public static async Task<Tuple<OpenIDConnectToken, OAuth2Token>> GetAuthTokensAsync(string clientId, string clientSecret, IEnumerable<string> scope, string prompt, int? maxAge, bool showUI, IProgress<RhinoAccoountsProgressInfo> progress, SecretKey secretKey, CancellationToken cancellationToken)
        {
            if (scope == null)
                throw new ArgumentNullException(nameof(scope));

            // "openid" is always requested, and a set removes duplicates. Example:
            // ["email","email"] becomes {"email","openid"}.
            var nscope = new HashSet<string>(scope);
            nscope.Add("openid");
            scope = nscope;

            if (clientId == null)
                throw new ArgumentNullException(nameof(clientId));

            if (clientSecret == null)
                throw new ArgumentNullException(nameof(clientSecret));

            if (secretKey == null)
                throw new ArgumentNullException(nameof(secretKey));

            var callingAssembly = _GetCallingAssembly(secretKey);


            ProgressModal progressModal = null;
            // cts is cancelled by the caller's token or by timedCts. timedCts fires after ten
            // minutes or when Cancel is pressed, so either one stops the listener and the token
            // request.
            CancellationTokenSource timedCts = new CancellationTokenSource(TimeSpan.FromMinutes(10));
            CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timedCts.Token);

            if (showUI)
            {
                // Invoke builds the dialog synchronously on the UI thread, so progressModal is set
                // before any later use. ShowModal is queued with AsyncInvoke because it blocks
                // until the dialog closes.
                Application.Instance.Invoke(() =>
                {
                    progressModal = new ProgressModal(LOC.STR("Please Wait..."), true);
                    // Fallback for when no browser appears: it hides the button and shows the URL
                    // with a copy button.
                    progressModal.BrowserDidntOpenButton.Click += delegate
                    {
                        progressModal.BrowserDidntOpenButton.Visible = false;
                        progressModal.URLLabel.Visible = true;
                        progressModal.URLLabel.SelectAll();
                        progressModal.CopyButton.Visible = true;
                        progressModal.MessageLabel.Text = LOC.STR("Copy and paste the URL below into your browser:");
                    };
                    progressModal.CancelButton.Click += delegate { timedCts.Cancel(); };
                });

                Application.Instance.AsyncInvoke(() => { progressModal.ShowModal(RhinoEtoApp.MainWindow); });
            }

            try
            {
                var server = new AsyncHttpServer();

                string redirectUri = null;
                Task<AsyncHttpServerContext> listenTask = null;
                // Random 64-character state value. The redirect must return the same value, or the
                // sign-in fails.
                string state = _GenerateRandomURLSafeString(64);

                IWebProxy proxy = WebRequest.DefaultWebProxy;

                // Keeps only the redirect URIs the default proxy bypasses, or all of them when
                // there is no proxy. If none are left, RhinoAccountsProxyException is thrown.
                var prefixes = _redirectURIs.Where(x => proxy == null || proxy.IsBypassed(new Uri(x)));

                if (prefixes.FirstOrDefault() == null)
                    throw new RhinoAccountsProxyException();

                // Binds the first prefix that is free, and that prefix becomes redirect_uri.
                // Listening starts before the browser opens, so the redirect cannot arrive before
                // anything is listening.
                foreach (var prefix in prefixes)
                {
                    if (server.CanBindToPrefix(prefix))
                    {
                        listenTask = server.ListenAsync(new string[] { prefix }, cts.Token);
                        redirectUri = prefix;
                        break;
                    }
                }

                if (listenTask == null)
                    throw new RhinoAccountsCannotListenException();

                // Read here only to supply login_hint, taken from the first cached entry whatever
                // its assembly.
                var cachedEntries = await _ReadCachedEntriesFromDiskAsync(_StoragePath).ConfigureAwait(false);

                var query = HttpUtility.ParseQueryString(String.Empty);
                query.Add("state", state);
                query.Add("response_type", "code");
                query.Add("client_id", clientId);
                query.Add("scope", string.Join(" ", scope));
                query.Add("redirect_uri", redirectUri);
                // login_hint is the subject of the first cached ID token. prompt and max_age are
                // added only when given.
                if (cachedEntries.Count > 0 && cachedEntries.First().OpenIDConnectToken != null)
                    query.Add("login_hint", cachedEntries.First().OpenIDConnectToken.Sub);
                if (prompt != null)
                    query.Add("prompt", prompt);
                if (maxAge != null)
                    query.Add("max_age", maxAge.ToString());

                // Example result: the auth endpoint followed by
                // "?state=...&response_type=code&client_id=...&scope=openid%20email&redirect_uri=http%3A%2F%2Flocalhost%3A1717%2F".
                string authURL = RhinoAccountsAuthEndpoint + "?" + _ToQueryString(query);

                // The auth URL is reported under "auth_url", so a caller without the dialog can
                // still show it.
                var progressInfo = new RhinoAccoountsProgressInfo(ProgressState.OpeningBrowser, new Dictionary<object, object> { { "auth_url", authURL } });
                progress?.Report(progressInfo);

                if (showUI)
                {
                    Application.Instance.Invoke(() =>
                    {
                        progressModal.URLLabel.Text = authURL;
                        progressModal.BrowserDidntOpenButton.Visible = true;
                        progressModal.URLLabel.Visible = false;
                        progressModal.CopyButton.Visible = false;
                        progressModal.MessageLabel.Text = progressInfo.Description;
                    });
                }

                _OpenResourceWithSystem(authURL);

                // Waits for the first request on the redirect URI, or for cancellation. The
                // context is disposed once it has been handled.
                using (AsyncHttpServerContext serverContext = await listenTask.ConfigureAwait(false))
                {
                    // The success page is written before the query is checked, so the browser tab
                    // shows it even if the state or error checks below throw.
                    byte[] connectedTabContent = System.Text.Encoding.UTF8.GetBytes($@"
            <!doctype html>
            <html>
            <head>
              <meta charset=""utf-8"">
              <title>Rhinoceros</title>
              <style>
  	            @keyframes fadeIn {{
                    0% {{opacity: 0.1;}}
                    100% {{opacity: 1;}}
	              }}
	
	              .fadeIn {{
                      animation-duration: 5s;
		                  animation-name: fadeIn;
	              }}
              </style>
            </head>
            <body style=""text-align: center; font-family: Lato, 'Helvetica Neue', Helvetica, Arial, sans-serif;"">
	            <div><img src=""https://media.example/media/2"" alt=""Rhinoceros"" style=""width: 256px; height: 256px;"" class=""fadeIn""></div>
	            <p>{Localization.LocalizeString("Login completed. Please go back to Rhino.", 1)}</p>
            </body>
            </html>
          ");

                    serverContext.Context.Response.Headers.Add("Content-Type", "text/html");
                    serverContext.Context.Response.ContentLength64 = connectedTabContent.Length;
                    serverContext.Context.Response.OutputStream.Write(connectedTabContent, 0, connectedTabContent.Length);

                    NameValueCollection queryCollection = HttpUtility.ParseQueryString(serverContext.Context.Request.Url.Query);

                    // A state different from the one sent means the redirect does not belong to
                    // this request; both values go into Data.
                    if (queryCollection.Get("state") != state)
                    {
                        throw new RhinoAccountsInvalidStateException() { Data = { { "Request State", queryCollection.Get("state") }, { "Inner State", state } } };
                    }

                    // The server reports a refused or failed authorization through the error
                    // parameter.
                    if (queryCollection.Get("error") != null)
                    {
                        throw new RhinoAccountsException() { Data = { { "Error in Query String", queryCollection.Get("error") } } };
                    }

                    var progressInfo1 = new RhinoAccoountsProgressInfo(ProgressState.Authenticating);
                    progress?.Report(progressInfo1);

                    if (showUI)
                    {
                        Application.Instance.Invoke(() =>
                        {
                            progressModal.URLLabel.Text = "";
                            progressModal.BrowserDidntOpenButton.Visible = false;
                            progressModal.URLLabel.Visible = false;
                            progressModal.CopyButton.Visible = false;
                            progressModal.MessageLabel.Text = progressInfo1.Description;
                        });
                    }

                    // Only transport failures are wrapped here as
                    // RhinoAccountsServerNotReachableException; server error replies are thrown as
                    // RhinoAccountsServerException.
                    try
                    {
                        using (HttpClient httpClient = TelteRa.Network.Proxy.CreateHttpClient())
                        {
                            // Trades the one-time code for tokens. redirect_uri must be the same
                            // URI used in the authorization request.
                            HttpContent urlContent = new FormUrlEncodedContent(new[]
                            {
                                new KeyValuePair<string, string>("code", queryCollection.Get("code")),
                                new KeyValuePair<string, string>("redirect_uri", redirectUri),
                                new KeyValuePair<string, string>("grant_type", "authorization_code")
                            });

                            HttpRequestMessage post = new HttpRequestMessage(HttpMethod.Post, RhinoAccountsTokenEndpoint);
                            post.Headers.Authorization = _BasicAuthenticationHeader(clientId, clientSecret);
                            post.Headers.AcceptLanguage.Add(_AcceptLanguageHeader());
                            post.Content = urlContent;

                            // Uses the linked cts, so the timeout and the Cancel button also stop
                            // this request.
                            HttpResponseMessage response = await httpClient.SendAsync(post, cts.Token).ConfigureAwait(false);

                            // A non-success status throws an exception built from the error body
                            // by CreateRhinoAccountsServerException.
                            if (!response.IsSuccessStatusCode)
                                throw CreateRhinoAccountsServerException(await response.Content.ReadAsStringAsync().ConfigureAwait(false));

                            var responseData = JsonConvert.DeserializeObject<Dictionary<string, object>>(
                                await response.Content.ReadAsStringAsync().ConfigureAwait(false));

                            OpenIDConnectToken token = null;
                            OAuth2Token oauth2Token = null;

                            // Both tokens are optional. When access_token is present, expires_in
                            // and scope must also be present; expires_in is parsed as an integer,
                            // for example "3600" becomes 3600.
                            if (responseData.ContainsKey("id_token"))
                                token = new OpenIDConnectToken(responseData["id_token"].ToString(), null);

                            if (responseData.ContainsKey("access_token"))
                                oauth2Token = new OAuth2Token(responseData["access_token"].ToString(), int.Parse(responseData["expires_in"].ToString()), responseData["scope"].ToString());

                            // The cache is read again because it may have changed during the wait
                            // in the browser.
                            var entries = await _ReadCachedEntriesFromDiskAsync(_StoragePath).ConfigureAwait(false);
                            var sub = entries.FirstOrDefault()?.OpenIDConnectToken?.Sub;
                            var name = entries.FirstOrDefault()?.OpenIDConnectToken?.Name;
                            var email = entries.FirstOrDefault()?.OpenIDConnectToken?.Emails?.FirstOrDefault();

                            // If the cache already holds a signed-in subject and the new ID token
                            // belongs to another subject, this throws with both users' names and
                            // emails and writes nothing. An empty cache or a missing ID token
                            // skips the check.
                            if (sub != null && token != null && sub != token.Sub)
                            {
                                throw new RhinoAccountsAuthTokenMismatchException(name + " - " + email, token?.Name + " - " + token?.Emails?.FirstOrDefault());
                            }

                            // Iterates over a copy so entries can be removed during the loop.
                            // Every entry for this assembly and client id is removed, so the new
                            // entry replaces them.
                            foreach (var entry in new List<CacheEntry>(entries))
                            {
                                if (callingAssembly.Equals(entry.GetAssembly()) && clientId == entry.ClientId)
                                {
                                    entries.Remove(entry);
                                }
                            }

                            var newEntry = new CacheEntry() { ClientId = clientId, OAuth2Token = oauth2Token, OpenIDConnectToken = token };

                            newEntry.SetAssembly(callingAssembly);

                            entries.Add(newEntry);

                            await _WriteCachedEntriesToDiskAsync(_StoragePath, entries).ConfigureAwait(false);

                            // Brings the application back to the front, since the user finished
                            // signing in in the browser.
                            Rhino.UI.Runtime.PlatformServiceProvider.Service.BringCurrentProcessToForeground();
                            return Tuple.Create(token, oauth2Token);
                        }
                    }
                    catch (HttpRequestException e)
                    {
                        throw new RhinoAccountsServerNotReachableException(e);
                    }
                }
            }
            catch (HttpListenerException e)
            {
                throw new RhinoAccountsCannotListenException(e);
            }
            finally
            {
                cts.Dispose();
                timedCts.Dispose();

                if (showUI)
                {
                    Application.Instance.Invoke(() =>
                    {
                        progressModal.Close();
                    });
                }
            }
        }

        /// <summary>
        /// Refreshes an ID token's user claims. It first checks that the access token belongs to
        /// the ID token through at_hash. It then calls userinfo with the access token as a bearer
        /// token and builds a new ID token from the same raw token plus the returned claims. If
        /// this assembly's cache holds that raw ID token, the entry is updated and written back.
        /// The new token is returned either way.
        /// </summary>
        public static async Task<OpenIDConnectToken> UpdateOpenIDConnectTokenAsync(OpenIDConnectToken currentToken, OAuth2Token oauth2Token, SecretKey secretKey, CancellationToken cancellationToken)
        {
            if (currentToken == null) throw new ArgumentNullException(nameof(currentToken));
            if (oauth2Token == null) throw new ArgumentNullException(nameof(oauth2Token));
            if (secretKey == null) throw new ArgumentNullException(nameof(secretKey));

            var callingAssembly = _GetCallingAssembly(secretKey);

            using (SHA256 mySHA256 = new SHA256CryptoServiceProvider())
            {
                // at_hash is the left half of the SHA-256 of the access token, base64url-encoded
                // without padding. 32 hash bytes become 16, which encode to 24 characters ending
                // in "=="; after trimming, 22 remain. The stored value is trimmed too, so padded
                // and unpadded forms compare equal.
                string calculatedHash = Convert.ToBase64String(mySHA256.ComputeHash(Encoding.UTF8.GetBytes(oauth2Token.RawToken)).Take(16).ToArray()).Replace('+', '-').Replace('/', '_').TrimEnd('=');
                string atHash = currentToken.AtHash?.TrimEnd('=');
                if (calculatedHash != atHash)
                {
                    throw new RhinoAccountsAuthTokenMismatchException(LOC.STR("The OAuth2 token passed cannoot be used to update the OpenID Connect token passed; the at_hash property does not match."));
                }
            }

            try
            {
                using (HttpClient httpClient = TelteRa.Network.Proxy.CreateHttpClient())
                {
                    HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, RhinoAccountsUserInfoEndpoint);
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", oauth2Token.RawToken);
                    request.Headers.AcceptLanguage.Add(_AcceptLanguageHeader());

                    HttpResponseMessage response = await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);

                    // A non-success status throws an exception built from the error body.
                    if (!response.IsSuccessStatusCode)
                        throw CreateRhinoAccountsServerException(await response.Content.ReadAsStringAsync().ConfigureAwait(false));

                    IDictionary<object, object> userInfo = JsonConvert.DeserializeObject<IDictionary<object, object>>(
                        await response.Content.ReadAsStringAsync().ConfigureAwait(false));

                    OpenIDConnectToken newToken = new OpenIDConnectToken(currentToken.RawToken, userInfo);

                    var cachedEntries = await _ReadCachedEntriesFromDiskAsync(_StoragePath).ConfigureAwait(false);
                    // Matches by raw ID token and owning assembly; only the first match is
                    // updated.
                    var selectedEntry = cachedEntries.FirstOrDefault(x => x.OpenIDConnectToken?.RawToken == currentToken.RawToken && callingAssembly.Equals(x.GetAssembly()));

                    if (selectedEntry != null)
                    {
                        selectedEntry.OpenIDConnectToken = newToken;
                        await _WriteCachedEntriesToDiskAsync(_StoragePath, cachedEntries).ConfigureAwait(false);
                    }

                    return newToken;
                }
            }
            catch (HttpRequestException e)
            {
                throw new RhinoAccountsServerNotReachableException(e);
            }
            catch (JsonException e)
            {
                throw new RhinoAccountsInvalidResponseException(e);
            }
        }

        /// <summary>
        /// Removes this assembly's cache entries whose OAuth2 token equals the one given, then
        /// posts it to the revoke endpoint. Transport failures are swallowed, so the removal is
        /// still written. If the request is cancelled, the exception escapes and the write is
        /// skipped.
        /// </summary>
        public static async Task RevokeAuthTokenAsync(OAuth2Token oauth2Token, SecretKey secretKey, CancellationToken cancellationToken)
        {
            if (oauth2Token == null)
                throw new ArgumentNullException(nameof(oauth2Token));

            if (secretKey == null)
                throw new ArgumentNullException(nameof(secretKey));

            var callingAssembly = _GetCallingAssembly(secretKey);

            var entries = await _ReadCachedEntriesFromDiskAsync(_StoragePath).ConfigureAwait(false);

            // Iterates over a copy so entries can be removed from the list during the loop.
            foreach (var entry in new List<CacheEntry>(entries))
            {
                if (callingAssembly.Equals(entry.GetAssembly()) && oauth2Token.Equals(entry.OAuth2Token))
                {
                    entries.Remove(entry);
                }
            }

            try
            {
                using (HttpClient httpClient = TelteRa.Network.Proxy.CreateHttpClient())
                {
                    HttpContent urlContent = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("token", oauth2Token.RawToken)
                        });

                    HttpRequestMessage post = new HttpRequestMessage(HttpMethod.Post, RhinoAccountsRevokeEndpoint);
                    post.Headers.AcceptLanguage.Add(_AcceptLanguageHeader());
                    post.Content = urlContent;

                    // The response is not inspected; the local removal below goes ahead whatever
                    // the server answers.
                    await httpClient.SendAsync(post, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (HttpRequestException)
            {
            }

            // Written after the revoke attempt, so the cache only changes once that attempt has
            // finished.
            await _WriteCachedEntriesToDiskAsync(_StoragePath, entries).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends one revoke request for every cached entry, whatever its assembly or client id,
        /// ignoring transport failures, and then writes an empty list. It still has to be called
        /// inside a protected block with that block's key.
        /// </summary>
        public static async Task RevokeAllAuthTokensAsync(SecretKey secretKey, CancellationToken cancellationToken)
        {
            var callingAssembly = _GetCallingAssembly(secretKey);

            var entries = await _ReadCachedEntriesFromDiskAsync(_StoragePath).ConfigureAwait(false);

            foreach (var entry in entries)
            {
                try
                {
                    using (HttpClient httpClient = TelteRa.Network.Proxy.CreateHttpClient())
                    {
                        HttpContent urlContent = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("token", entry.OAuth2Token.RawToken)
                        });

                        HttpRequestMessage post = new HttpRequestMessage(HttpMethod.Post, RhinoAccountsRevokeEndpoint);
                        post.Headers.AcceptLanguage.Add(_AcceptLanguageHeader());
                        post.Content = urlContent;

                        await httpClient.SendAsync(post, cancellationToken).ConfigureAwait(false);
                    }
                }
                catch (HttpRequestException)
                {
                }
            }

            // Replaces the whole cache with an empty list, whatever the revoke requests returned.
            await _WriteCachedEntriesToDiskAsync(_StoragePath, new List<CacheEntry>()).ConfigureAwait(false);
        }
    }
}
