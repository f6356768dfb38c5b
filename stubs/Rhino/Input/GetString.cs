// Stand-in for the host's string getter (Rhino.Input.Custom.GetString): any typed word that is no option is the string
// (Get is in GetBaseClass.Commands002.cs, with the default string).
namespace Rhino.Input.Custom
{
  public partial class GetString : GetBaseClass
  {
  }
}
