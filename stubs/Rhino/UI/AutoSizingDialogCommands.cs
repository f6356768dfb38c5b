// Stand-in for the host's auto-sizing dialog base (Rhino.UI.AutoSizingDialogCommands<T>): an Eto dialog; the stand-in
// host draws nothing, so there is no size to follow.
namespace Rhino.UI
{
  public class AutoSizingDialogCommands<T> : Eto.Forms.Dialog<T>
  {
  }
}
