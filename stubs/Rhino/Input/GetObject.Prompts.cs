// Stand-in for the host's object getter prompt switches (GetObject.EnablePressEnterWhenDonePrompt, EnableSelPrevious):
// typed input has no "press Enter" hint and no previous selection to offer, so they are only kept.
namespace Rhino.Input.Custom
{
  public partial class GetObject
  {
    public bool PressEnterWhenDonePrompt { get; private set; } = true;
    public bool SelPrevious { get; private set; } = true;

    public void EnablePressEnterWhenDonePrompt(bool enable) { PressEnterWhenDonePrompt = enable; }
    public void EnableSelPrevious(bool enable) { SelPrevious = enable; }
  }
}
