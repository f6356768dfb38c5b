// Stand-in for the host's native Mac font picker binding (RhinoMacBindings.MRFontPicker): a control that keeps the
// selected font and, once bound, writes a changed font to the bound object's value.
using AppKit;
using Foundation;

namespace RhinoMacBindings
{
  public class MRFontPicker : NSControl
  {
    NSFont m_font;
    NSObject m_observable;
    NSString m_key;

    public bool Editable { get; set; }

    public NSFont SelectedFont
    {
      get { return m_font; }
      set
      {
        m_font = value;
        StringValue = value == null ? string.Empty : value.FamilyName + " " + value.PointSize;
        m_observable?.SetValueForKey(value, m_key);
      }
    }

    public void Bind(NSString binding, NSObject observable, string keyPath, NSDictionary options)
    {
      m_observable = observable;
      m_key = new NSString(keyPath);
    }

    public void AwakeFromNib() { }
  }
}
