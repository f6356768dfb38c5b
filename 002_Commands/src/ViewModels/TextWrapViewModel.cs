/*
 * View model holding one text value; it raises a property-changed notification only when an
 * ordinal comparison shows the value actually changed.
 */
namespace Commands.ViewModels
{
  public class TextWrapViewModel : Rhino.UI.ViewModel
  {
    private string m_textstring = string.Empty;
    public string TextString
    {
      get { return m_textstring; }
      set
      {
        if (!string.Equals(value, m_textstring, System.StringComparison.Ordinal))
        {
          m_textstring = value;
          RaisePropertyChanged(()=>TextString);
        }
      }
    }
  }
}
