// Stand-in for the editor component's dialog hook (QWhale.Editor.Dialogs): the find/replace dialog an owner gives the
// editor, which the editor shows for DisplaySearchDialog and DisplayReplaceDialog.
namespace QWhale.Editor.Dialogs
{
  public interface ISearchDialog
  {
    void Execute(SyntaxEdit editor, bool replace);
  }
}
