/*
 * JSON record holding username, password and proxy as byte arrays under lowercase keys.
 */
using Newtonsoft.Json;

namespace TelteRa.Network
{
public class ProxyFile
{
  [JsonProperty("username")]
  public byte[] Username { get; set; }
  [JsonProperty("password")]
  public byte[] Password { get; set; }
  [JsonProperty("proxy")]
  public byte[] Proxy { get; set; }
}



}
