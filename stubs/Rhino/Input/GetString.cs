// Stand-in for the host's string getter (Rhino.Input.Custom.GetString): any typed word that is no option is the string.
namespace Rhino.Input.Custom
{
  public partial class GetString : GetBaseClass
  {
    public GetResult Get() => GetInput(word => { m_string = word; return GetResult.String; });
  }
}
