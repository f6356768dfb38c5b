/*
 * Posts JSON requests to a Zoo server over HTTP. Create must run first: it builds the base address
 * and an HttpClient with a ten-second timeout. Each public operation packs its arguments into a
 * JObject and goes through Call, which posts to the base address plus the operation name and
 * returns the parsed answer. Unreachable servers, non-success statuses and malformed answers all
 * leave Call as ClientChannelException. After Dispose, calls throw until Create runs again.
 */
using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZooCommon;

namespace ZooClient
{
  /// <summary>A Zoo server could not be reached, or it refused the request; the message says which.</summary>
  class ClientChannelException : Exception
  {
    /// <summary>
    /// innerException is optional because refusals reported by the server carry no underlying
    /// exception.
    /// </summary>
    public ClientChannelException(string message, Exception innerException = null) : base(message, innerException) { }
  }

  /// <summary>
  /// The client side of a Zoo server (the network licence server on the local network): each call posts the request
  /// as JSON to http://host:port/zoo/operation and reads the answer; a refusal comes back as ClientChannelException.
  /// </summary>
  class ClientChannel : IDisposable
  {
    HttpClient m_client;
    string m_address;

    public void Create(string hostName)
    {
      m_address = string.Format("http://{0}:{1}/zoo/", hostName, ZooClientSettings.ChannelPort());
      m_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
    }

    /// <summary>
    /// A missing "message" field in the answer yields null.
    /// </summary>
    public string Echo(string message) => (string)Call("echo", new JObject { ["message"] = message })["message"];

    public ZooLicense LoanOutLicense(ZooLicenseUser user, Guid productId, int buildType, string productTitle) =>
      Call("loanout", new JObject { ["user"] = JObject.FromObject(user), ["productId"] = productId, ["buildType"] = buildType, ["productTitle"] = productTitle }).ToObject<ZooLicense>();

    /// <summary>
    /// The answer is discarded; only the exception on failure matters.
    /// </summary>
    public void LoanInLicense(ZooLicenseUser user, ZooLicenseHeader header) =>
      Call("loanin", new JObject { ["user"] = JObject.FromObject(user), ["header"] = JObject.FromObject(header) });

    public ZooLicenseStatus CheckOutLicense(ZooLicenseUser user, ZooLicenseHeader header) =>
      Call("checkout", new JObject { ["user"] = JObject.FromObject(user), ["header"] = JObject.FromObject(header) }).ToObject<ZooLicenseStatus>();

    public ZooLicenseStatus CheckInLicense(ZooLicenseUser user, ZooLicenseHeader header) =>
      Call("checkin", new JObject { ["user"] = JObject.FromObject(user), ["header"] = JObject.FromObject(header) }).ToObject<ZooLicenseStatus>();

    public bool IsCheckOutEnabled(ZooLicenseUser user) => (bool)Call("checkoutenabled", new JObject { ["user"] = JObject.FromObject(user) })["enabled"];

    public void UpdateLicense(ZooLicenseUser user, ZooLicenseHeader header) =>
      Call("update", new JObject { ["user"] = JObject.FromObject(user), ["header"] = JObject.FromObject(header) });

    JObject Call(string operation, JObject request)
    {
      if (m_client == null)
        throw new ClientChannelException("The Zoo server channel was not created.");
      try
      {
        // .Result blocks the caller, and a timeout or connection failure surfaces as
        // AggregateException.
        var response = m_client.PostAsync(m_address + operation, new StringContent(request.ToString(), Encoding.UTF8, "application/json")).Result;
        var text = response.Content.ReadAsStringAsync().Result;
        // An empty body becomes an empty object so that a failing status still produces a message
        // instead of a parse error.
        var answer = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
        if (!response.IsSuccessStatusCode)
          throw new ClientChannelException((string)answer["message"] ?? string.Format("The Zoo server refused the request ({0}).", (int)response.StatusCode));
        return answer;
      }
      catch (AggregateException e)
      {
        // Only the first inner exception is kept; it is the one from the HTTP call.
        throw new ClientChannelException(string.Format("Unable to reach the Zoo server at {0}.", m_address), e.InnerException);
      }
      catch (JsonException e)
      {
        // Raised when the body is not valid JSON.
        throw new ClientChannelException("The Zoo server's answer cannot be read.", e);
      }
    }

    public void Dispose()
    {
      // Setting the field to null makes any later Call report that the channel was not created.
      m_client?.Dispose();
      m_client = null;
    }
  }
}
