/*
 * HTTP helpers for the Zoo client. ReturnValidation uses the others: it builds a proxy-aware
 * client with a 10-second timeout, form-encodes the license key and validation code, and posts
 * them to the invalidate endpoint at the configured server address. It blocks until the post
 * completes. GetOptions, separately, turns argument strings into a dictionary with lowercase keys.
 */
namespace ZooCommon
{
    static class Http
    {
        /// <summary>
        /// "/Server=Host" becomes key "server" with value "Host", and a later key=value entry
        /// overwrites an earlier one. An argument without '=' maps to itself in lowercase, keeps
        /// any slash, and is added with Add, so a repeated flag throws.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> GetOptions(System.Collections.Generic.List<string> args)
        {
            System.Collections.Generic.Dictionary<string, string> options = new System.Collections.Generic.Dictionary<string, string>();
            for (var i = 0; i < args.Count; i++)
            {
                if (args[i].IndexOf("=", System.StringComparison.Ordinal) > -1)
                {
                    var split = args[i].Split(new []{'='}, 2);
                    if (split.Length == 2)
                    {
                        options[split[0].ToLowerInvariant().Trim(new[] {'/'})] = split[1];
                    }
                }
                else
                {
                    options.Add(args[i].ToLowerInvariant(), args[i].ToLowerInvariant());
                }
            }

            return options;
        }

        /// <summary>
        /// Gets an HttpClient, which is set up for use with an internet proxy device if one is set up as the default on the computer.
        /// </summary>
        /// <param name="timeoutSeconds">The timeout in seconds before the web client kills the session.</param>
        /// <returns>An HttpClient.</returns>
        internal static System.Net.Http.HttpClient GetProxyAwareHttpClient(int timeoutSeconds)
        {
            System.Net.Http.HttpClient retval = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler()
            {
                Proxy = System.Net.WebRequest.GetSystemWebProxy()
            });
            // Zero or a negative number keeps HttpClient's default timeout.
            if (timeoutSeconds > 0)
            {
                retval.Timeout = new System.TimeSpan(0, 0, timeoutSeconds);
            }
            return retval;
        }

        internal static string DictionaryToHttpPost(System.Collections.Generic.Dictionary<string, string> data)
        {
            var buffer = new System.Text.StringBuilder();
            foreach (var key in data.Keys)
            {
                var value = data[key];
                // Null or empty values are left out, and only values are escaped: {"a":"x
                // y","b":""} gives "a=x%20y".
                if (!string.IsNullOrEmpty(value))
                {
                    if (buffer.Length > 0)
                    {
                        buffer.Append("&");
                    }
                    buffer.Append(key).Append("=").Append(System.Uri.EscapeDataString(value));
                }
            }
            return buffer.ToString();
        }

        internal static void ReturnValidation(string licenseKey, string validationCode)
        {
            // A blank key or code returns at once and sends nothing.
            if (string.IsNullOrWhiteSpace(licenseKey))
                return;
            if (string.IsNullOrWhiteSpace(validationCode))
                return;
            
            var client = Http.GetProxyAwareHttpClient(10);
            string url = TelteRa.Network.ServerSettings.Address("https://api.vendor.example") + "/license/invalidate";
            var content = new System.Net.Http.StringContent(DictionaryToHttpPost(new System.Collections.Generic.Dictionary<string, string> {{"CDKey", licenseKey}, {"ValidationCode", validationCode}}), System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
            client.DefaultRequestHeaders.Add("x-response-format", "application/json");
            // .Result blocks the caller until the post completes; the response is not read
            // afterwards.
            var response = client.PostAsync(url, content).Result;
        }
    }
}
