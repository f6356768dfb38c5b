/*
 * Five internal answers, and an unset value means Yes, not Cancel.
 */
namespace Commands.UI.AnnotationStyles
{
  enum YesNoResult
  {
    Yes,
    YesToAll,
    No,
    NoToAll,
    Cancel
  }
}
