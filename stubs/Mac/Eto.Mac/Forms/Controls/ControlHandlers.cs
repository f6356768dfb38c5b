// Stand-in for the Eto Mac control handlers that styles are written against (Eto.Mac.Forms.Controls.*,
// Eto.Mac.Forms.Menu.ButtonMenuItemHandler, Eto.Mac.Drawing.IconHandler): each keeps its native control and the
// properties the styles set.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using AppKit;
using Foundation;
using Eto.Drawing;
using Eto.Forms;

namespace Eto.Mac.Forms.Controls
{
  public class TreeGridViewHandler : MacBase<NSOutlineView, TreeGridView, TreeGridView.ICallback>
  {
    public class EtoOutlineView : NSOutlineView
    {
    }

    public TreeGridViewHandler() { Control = new EtoOutlineView(); }
  }

  public class EtoNumericStepperView : NSView
  {
    public NSTextField TextField { get; } = new NSTextField();
  }

  public class NumericStepperHandler : MacBase<EtoNumericStepperView, NumericStepper, NumericStepper.ICallback>
  {
    public NumericStepperHandler() { Control = new EtoNumericStepperView(); }
    public CultureInfo CultureInfo { get; set; } = CultureInfo.CurrentCulture;
    public int MaximumDecimalPlaces { get; set; }
  }

  public class LabelHandler : MacBase<NSTextField, Label, Label.ICallback>
  {
    public LabelHandler() { Control = new NSTextField(); }
    public VerticalAlignment VerticalAlignment { get; set; }
    public TextAlignment TextAlignment { get; set; }
    public Font Font { get; set; }
  }

  public class ButtonHandler : MacBase<NSButton, Button, Button.ICallback>
  {
    public ButtonHandler() { Control = new NSButton(); }
    public NSBezelStyle BezelStyle { get => Control.BezelStyle; set => Control.BezelStyle = value; }
    public Size MinimumSize { get; set; }
    public string Text { get => Control.StringValue; set => Control.StringValue = value ?? string.Empty; }
    public Image Image { get; set; }
    public ButtonImagePosition ImagePosition { get; set; }
    public Font Font { get; set; }
  }

  public class CheckBoxHandler : MacBase<NSButton, CheckBox, CheckBox.ICallback>
  {
    public CheckBoxHandler() { Control = new NSButton(); }
    public Font Font { get; set; }
  }

  public class RadioButtonHandler : MacBase<NSButton, RadioButton, RadioButton.ICallback>
  {
    public RadioButtonHandler() { Control = new NSButton(); }
    public Font Font { get; set; }
  }

  public class DropDownHandler : MacBase<NSPopUpButton, DropDown, DropDown.ICallback>
  {
    public DropDownHandler() { Control = new NSPopUpButton(); }
    public Font Font { get; set; }
  }

  public class TextBoxHandler : MacBase<NSTextField, TextBox, TextBox.ICallback>
  {
    public TextBoxHandler() { Control = new NSTextField(); }
    public Font Font { get; set; }
  }

  public class ButtonSegmentedItemHandler : MacBase<NSObject, ButtonSegmentedItem, ButtonSegmentedItem.ICallback>
  {
    public string Text { get; set; }
    public Image Image { get; set; }
  }
}

namespace Eto.Mac.Forms.Menu
{
  public class ButtonMenuItemHandler : MacBase<NSMenuItem, ButtonMenuItem, ButtonMenuItem.ICallback>
  {
    public bool ShowImage { get; set; }
  }
}

namespace Eto.Mac.Drawing
{
  public class IconHandler : WidgetHandler<NSImage, Icon>, Icon.IHandler
  {
    readonly List<IconFrame> m_frames = new List<IconFrame>();

    public IconHandler() { }
    public IconHandler(NSImage image) { Control = image; }

    public IEnumerable<IconFrame> Frames => m_frames;
    /// <summary>
    /// Always empty here, whereas Eto's Mac handler reports the size of the icon it holds.
    /// </summary>
    public Size Size => Size.Empty;
    public void Create(Stream stream) => Control = NSImage.FromStream(stream);
    public void Create(string fileName) { using (var s = File.OpenRead(fileName)) Create(s); }
    /// <summary>
    /// Only keeps the frames here, so Control stays null, whereas Eto's Mac handler builds the
    /// native image from them.
    /// </summary>
    public void Create(IEnumerable<IconFrame> frames) => m_frames.AddRange(frames);
  }
}
