using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Eto.Forms;
using StandIn.Servers;
using TelteRa.Network;
using Xunit;

namespace ZooClient.Tests
{
  /// <summary>Web requests through a proxy that asks for a user name and password (407): asked with the proxy dialog.</summary>
  [Collection("Licensing")]
  public class ProxyTests
  {
    /// <summary>
    /// The count is added before the password is chosen, so the first prompt passes 1; with n =&gt;
    /// "wrong" + n the prompts type "wrong1", then "wrong2".
    /// </summary>
    static string GetThroughProxy(ProxyServer proxy, Func<int, string> password, List<int> prompts)
    {
      var saved = WebRequest.DefaultWebProxy;
      WebRequest.DefaultWebProxy = new WebProxy(proxy.Address);
      try
      {
        using (Ui.Driving(w =>
        {
          prompts.Add(prompts.Count + 1);
          Ui.Type((Control)w.GetType().GetProperty("Username").GetValue(w), "proxy-user");
          Ui.Type((Control)w.GetType().GetProperty("Password").GetValue(w), password(prompts.Count));
          ((CheckBox)w.GetType().GetProperty("RememberCredentials").GetValue(w)).Checked = false;
          ((Button)w.GetType().GetProperty("OkButton").GetValue(w)).PerformClick();
        }))
        using (var client = Proxy.CreateHttpClient())
        {
          // Blocks on .Result while the dialog handler answers each prompt.
          var response = client.GetAsync("http://licensing.test/ping").Result;
          return (int)response.StatusCode + " " + response.Content.ReadAsStringAsync().Result;
        }
      }
      finally
      {
        // The default proxy is restored in finally so that later tests do not go through this
        // proxy.
        WebRequest.DefaultWebProxy = saved;
      }
    }

    [Fact]
    public void CredentialsFromTheProxyDialogGetThrough()
    {
      using (var proxy = new ProxyServer("proxy-user", "secret"))
      {
        var prompts = new List<int>();
        Assert.Equal("200 through the proxy", GetThroughProxy(proxy, n => "secret", prompts));
        Assert.Single(prompts);
        // The proxy's last answer must be 200, the request that carried the right credentials.
        Assert.Equal("200", proxy.Answers.Last());
      }
    }

    [Fact]
    public void WrongCredentialsAreAskedForTwiceThenTheRefusalStands()
    {
      using (var proxy = new ProxyServer("proxy-user", "secret"))
      {
        var prompts = new List<int>();
        Assert.Equal("407 proxy authentication required", GetThroughProxy(proxy, n => "wrong" + n, prompts));
        // Exactly two prompts: the two wrong passwords.
        Assert.Equal(2, prompts.Count);
      }
    }
  }
}
