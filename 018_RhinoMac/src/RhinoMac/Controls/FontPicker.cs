/*
 * Backs the Eto FontPicker with a native font picker control and tracks a null value separately in
 * isNull. Setting Value to null sets the flag and blanks the text, while a font clears the flag
 * and becomes the selected font. When ValueChanged is attached, the control's value is bound to an
 * Observable. Its setter updates isNull and raises the widget's callback each time the bound value
 * changes.
 */
using System;
using Eto.Forms;
using Eto.Drawing;
using RhinoMac.Controls;
using Rhino.UI.Controls;
using Eto;
using Eto.Mac;
using Eto.Mac.Forms;
using AppKit;
using Foundation;

namespace RhinoMac.Controls
{
  public class MacFontPicker : RhinoMacBindings.MRFontPicker, IMacControl
  {
    public WeakReference WeakHandler { get; set;}
  }
  
  class FontPickerHandler : MacView<MacFontPicker, Eto.Forms.FontPicker, Eto.Forms.FontPicker.ICallback>, Eto.Forms.FontPicker.IHandler
  {
    bool isNull;
    static Foundation.NSString s_valueKey = new Foundation.NSString("value");

    public FontPickerHandler()
    {
      Control = new MacFontPicker
      {
        WeakHandler = new WeakReference(this)
      };
      Control.Editable = false;
      // Starts with the system font at the standard system size.
      Control.SelectedFont = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
      Control.AwakeFromNib();
    }

    protected override SizeF GetNaturalSize(SizeF availableSize)
    {
      var size = Control.FittingSize.ToEto();
      // Keeps the control's fitting height but fixes the natural width at 160.
      size.Width = 160;
      return size;
    }
    
    public override void AttachEvent(string id)
    {
      switch (id)
      {
      case "FontPicker.ValueChanged":
        observable = new Observable { Handler = this };
        // Binds the control's value to Observable's exported value property, so changes arrive
        // through Observable.Value.
        Control.Bind(s_valueKey, observable, "value", null);
        break;
      default:
        base.AttachEvent(id);
        break;
      }
    }

    Observable observable;
    
    public override NSView ContainerControl { get { return Control; } }

    public Font Value
    {
      get
      {
        // Returns null while isNull is set, even though the control still holds a selected font.
        return isNull ? null : Control.SelectedFont.ToEto();
      }
      set
      {
        if (value == null)
        {
          isNull = true;
          Control.StringValue = string.Empty;
          // Only the null branch raises ValueChanged here.
          Callback.OnValueChanged(Widget, EventArgs.Empty);
        }
        else
        {
          isNull = false;
          Control.SelectedFont = value.ToNS();
        }
      }
    }
    
    class Observable : NSObject
    {
      NSObject _value;
      /// <summary>
      /// A weak reference, so the Observable does not keep the handler alive.
      /// </summary>
      WeakReference handler;
      
      public FontPickerHandler Handler
      {
        get { return handler != null ? handler.Target as FontPickerHandler : null; }
        set { handler = new WeakReference(value); }
      }
      
      /// <summary>
      /// Export exposes this property to the binding under the key "value".
      /// </summary>
      [Export("value")]
      public NSObject Value
      {
        get { return _value; }
        set
        {
          _value = value;
          var h = Handler;
          if (h != null)
          {
            // A nil bound value marks the picker as holding no font.
            h.isNull = value == null;
            h.Callback.OnValueChanged(h.Widget, EventArgs.Empty);
          }
        }
      }
    }
  }
}
