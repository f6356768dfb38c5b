// Stand-in for the command dialog's remembered place (Rhino.UI.Forms.CommandDialog.SavePosition): kept; the stand-in
// host shows no windows, so there is no place to remember.
namespace Rhino.UI.Forms
{
  public partial class CommandDialog
  {
    public bool SavePosition { get; set; }
  }
}
