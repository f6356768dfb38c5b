/*
 * Registers the macOS-specific Eto handlers and named styles used across the app. Apply maps
 * several Eto handler interfaces to custom handler factories. It then registers callbacks on
 * Eto.Style, keyed by handler or widget type and a style name, which Eto runs on controls carrying
 * that style; a null name applies the callback to every control of that type. Most callbacks reach
 * through the handler to the native AppKit object to set bezels, control sizes, images or window
 * chrome. A property grid cell type lets System.Drawing.Color properties be edited as Eto colors,
 * converting through non-public methods found by reflection when they exist.
 */
using AppKit;
using Eto.CodeEditor;
using Eto.Drawing;
using Eto.Forms;
using Eto.Forms.ThemedControls;
using Eto.Mac;
using Eto.Mac.Drawing;
using Eto.Mac.Forms;
using Eto.Mac.Forms.Controls;
using Eto.Mac.Forms.Menu;
using Foundation;
using RhinoMac.Controls;
using Rhino.Runtime;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace RhinoMac.Runtime
{
  static class EtoStyles
  {
    /// <summary>
    /// Registers handler factories on the given platform, then adds global style callbacks that are
    /// not tied to any platform instance.
    /// </summary>
    public static void Apply(Eto.Platform platform)
    {
      platform.Add<Dialog.IHandler>(() => new RhinoDialogHandler());

      platform.Add<EtoCollapsibleSectionHolder.SectionContainer.IHandler>(() => new CollapsibleSectionContainerHandler());

      platform.Add<Expander.IHandler>(() => new EtoExpanderHandler());

      platform.Add<FontPicker.IHandler>(() => new FontPickerHandler());
      
      platform.Add< ColorListDialog.IHandler>(() => new ColorListDialogHandler());
      platform.Add<ModalColorDialog.IHandler>(() => new ModalColorDialogHandler());

      platform.Add<CodeEditor.IHandler>(()=>new CodeEditorHandler());

      //Style grid view to not get empty row selections
      Eto.Style.Add<TreeGridViewHandler>("mac-tree-no-empty-selection", h =>
      {
        // The cast assumes the outline view subclass Eto creates for tree grids; any other native
        // control would throw here.
        var outlineView = (TreeGridViewHandler.EtoOutlineView)h.Control;
        outlineView.AllowsEmptySelection = false;
      });

      // We have a custom NumericStepper in our build, and need to set up some stylings for it
      Eto.Style.Add<NumericStepperHandler>(null, SetNumericStepperStyle);

      // For some reason this isn't being reapplied in a MenuItem for our context menus
      Eto.Style.Add<ButtonMenuItemHandler>(null, SetButtonMenuItemStyle);

      Eto.Style.Add<LabelHandler>(null, SetLabelStyle);

      Eto.Style.Add<ButtonHandler>("mac-help", SetHelpButtonStyle);

      Eto.Style.Add<ButtonHandler>("mac-popup-gear", SetPopUpGearStyle);

      Eto.Style.Add<ButtonHandler>("mac-image-add", h => SetButtonIcon(h, NSImageName.AddTemplate));

      Eto.Style.Add<ButtonHandler>("mac-image-remove", h => SetButtonIcon(h, NSImageName.RemoveTemplate));

      Eto.Style.Add<Control>("mac-small", c => SetControlSize(c.ControlObject as NSControl, NSControlSize.Small));

      Eto.Style.Add<Control>("mac-mini", c => SetControlSize(c.ControlObject as NSControl, NSControlSize.Mini));

      Eto.Style.Add<ButtonSegmentedItemHandler>("mac-image-add", h => SetSegmentIcon(h, NSImageName.AddTemplate));

      Eto.Style.Add<ButtonSegmentedItemHandler>("mac-image-remove", h => SetSegmentIcon(h, NSImageName.RemoveTemplate));

      Eto.Style.Add<FormHandler>("mac-popup-form", SetPopUpFormStyle);

      Eto.Style.Add<ButtonHandler>("mac-round-corner", SetRoundCornerButtonStyle);

      Eto.Style.Add<DialogHandler>("mac-set-child", h => h.SetAsChildWindow = true);

      Eto.Style.Add<DialogHandler>("mac-no-shadow", h => h.Control.HasShadow = false);

      Eto.Style.Add<ThemedPropertyGrid>(null, SetPropertyGridStyle);

      Eto.Style.Add<DialogHandler>("mac-dialog-movable", h => h.MovableByWindowBackground = true);

      // Styles added to panel.Styles are scoped to controls inside panels carrying the properties
      // panel style, shrinking buttons, checkboxes, radio buttons, dropdowns, text boxes and
      // labels to the small size and font.
      Eto.Style.Add<Panel>(Rhino.UI.Panels.EtoPanelStyleName, panel =>
      {
        panel.Styles.Add<ButtonHandler>(null, c =>
        {
          SetPropertiesPanelNSButtonProps(c.Control);
          c.Font = PanelStyleFont;
        });
        panel.Styles.Add<CheckBoxHandler>(null, c =>
        {
          SetPropertiesPanelNSButtonProps(c.Control);
          c.Font = PanelStyleFont;
        });
        panel.Styles.Add<RadioButtonHandler>(null, c =>
        {
          SetPropertiesPanelNSButtonProps(c.Control);
          c.Font = PanelStyleFont;
        });
        panel.Styles.Add<DropDownHandler>(null, c =>
        {
          SetPropertiesPanelNSButtonProps(c.Control);
          c.Font = PanelStyleFont;
        });
        panel.Styles.Add<TextBoxHandler>(null, c =>
        {
          c.Control.ControlSize = PanelStyleControlSize;
          c.Font = PanelStyleFont;
        });
        panel.Styles.Add<LabelHandler>(null, c =>
        {
          // Reuses the global label alignment rule before overriding the font.
          SetLabelStyle(c);
          c.Font = PanelStyleFont;
        });
      });

      Eto.Style.Add<ThemedTextStepperHandler>("mac-autorepeat-disable", h => StepperSetAutoRepeat(h, false));

      Eto.Style.Add<ThemedTextStepperHandler>("mac-autorepeat-enable", h => StepperSetAutoRepeat(h, true));
    }

    /// <summary>
    /// GetMethod returns null if no such non-public method exists, and both converters then fall
    /// back to plain ARGB.
    /// </summary>
    private static MethodInfo s_ColorFromNative = typeof(System.Drawing.Color).
      GetMethod("FromNative", BindingFlags.Static | BindingFlags.NonPublic);
    private static MethodInfo s_ColorToNSColor = typeof(System.Drawing.Color).
      GetMethod("ToNSColor", BindingFlags.Instance | BindingFlags.NonPublic);

    private static void StepperSetAutoRepeat(ThemedTextStepperHandler handler, bool enabled)
    {
      if (handler.Stepper.ControlObject is NSStepper nsStepper)
        nsStepper.Autorepeat = enabled;
    }

    private static void SetPropertyGridStyle(ThemedPropertyGrid propertyGrid)
    {
      // The binding hands the color editor an Eto color and writes the edited value back as a
      // System.Drawing.Color.
      var bindingPropertyCell = propertyGrid.CreateCellValueBinding<System.Drawing.Color>()
        .Convert(ToEto, ToSD);
      propertyGrid.PropertyCellTypes.Add(new SystemDrawingColorPropertyCellType { ItemBinding = bindingPropertyCell });
    }

    private static System.Drawing.Color ToSD(Eto.Drawing.Color arg)
    {
      if (s_ColorFromNative != null)
      {
        // Only colors backed by an NSColor go through the reflective path; others keep just their
        // ARGB value.
        if (arg.ControlObject is NSColor nsColor)
        {
          return (System.Drawing.Color)s_ColorFromNative.Invoke(null, new object[] { nsColor });
        }
      }
      // can't convert, i'll just convert to ARGB
      return System.Drawing.Color.FromArgb(arg.ToArgb());
    }

    private static Eto.Drawing.Color ToEto(System.Drawing.Color arg)
    {
      if (s_ColorToNSColor != null)
      {
        var converted = s_ColorToNSColor.Invoke(arg, null);
        // Wraps the native color and also stores components scaled to 0–1, e.g. R=128 becomes
        // about 0.502 and A=255 becomes 1.0.
        return new Color(converted, arg.R / 255.0f, arg.G / 255.0f, arg.B / 255.0f, arg.A / 255.0f);
      }
      // can't convert, i'll just convert from ARGB
      return Eto.Drawing.Color.FromArgb(arg.ToArgb());
    }

    private class SystemDrawingColorPropertyCellType : PropertyCellTypeColor
    {
      public override string Identifier => "SystemDrawingColorPropertyCellType";

      public override bool CanDisplay(object itemType)
      {
        // Matches only the exact System.Drawing.Color type, so the custom cell is picked only for
        // properties of that type.
        return object.Equals(itemType, typeof(System.Drawing.Color));
      }
    }

    /// <summary>
    /// Shared by every properties panel style so all panel controls use the same size.
    /// </summary>
    private static NSControlSize PanelStyleControlSize => NSControlSize.Small;

    private static Eto.Drawing.Font PanelStyleFont => Rhino.Resources.EtoFonts.SmallFont;

    private static void SetPropertiesPanelNSButtonProps(NSButton nsButton)
    {
      nsButton.ControlSize = PanelStyleControlSize;
    }

    private static void SetControlSize(NSControl control, NSControlSize controlSize)
    {
      control.ControlSize = controlSize;
    }

    private static void SetSegmentIcon(ButtonSegmentedItemHandler h, NSImageName imageName)
    {
      // Clears the text so only the system template image shows.
      h.Text = null;
      h.Image = new Eto.Drawing.Icon(new IconHandler(NSImage.ImageNamed(imageName)));
    }

    private static void SetButtonIcon(ButtonHandler h, NSImageName imageName)
    {
      h.Text = null;
      // Clearing the minimum size lets the button shrink to the icon instead of a text-button
      // width.
      h.MinimumSize = Eto.Drawing.Size.Empty;
      h.Image = new Eto.Drawing.Icon(new IconHandler(NSImage.ImageNamed(imageName)));
    }

    private static void SetLabelStyle(LabelHandler handler)
    {
      // StaticAlignedLabel instances keep their own alignment.
      if (handler?.Widget is StaticAlignedLabel)
        return;

      handler.VerticalAlignment = VerticalAlignment.Center;
      // Any alignment other than Center becomes Right, e.g. a Left label is right-aligned next to
      // its field while a centered one stays centered.
      if (handler.TextAlignment != TextAlignment.Center)
        handler.TextAlignment = TextAlignment.Right;
    }

    private static void SetNumericStepperStyle(NumericStepperHandler handler)
    {
      // With the invariant culture the decimal separator is always a period, whatever the system
      // locale.
      handler.CultureInfo = CultureInfo.InvariantCulture;
      handler.Widget.KeyDown += (sender, e) =>
      {
        // The keypad decimal key inserts that separator directly, but only when decimals are
        // allowed and a field editor is active; otherwise the key goes through normal handling.
        if (e.KeyData == Keys.Decimal && handler.MaximumDecimalPlaces > 0)
        {
          var fieldEditor = handler.Control.TextField.CurrentEditor as NSTextView;
          if (fieldEditor != null)
          {
            fieldEditor.InsertText(new NSString(handler.CultureInfo.NumberFormat.NumberDecimalSeparator));
            e.Handled = true;
          }
        }
      };
    }

    private static void SetButtonMenuItemStyle(ButtonMenuItemHandler widget)
    {
      // Forces menu item images to show on every button menu item.
      widget.ShowImage = true;
    }

    private static void SetHelpButtonStyle(ButtonHandler widget)
    {
      // The help bezel draws its own question mark, so any text is removed.
      widget.BezelStyle = NSBezelStyle.HelpButton;
      widget.MinimumSize = Eto.Drawing.Size.Empty;
      widget.Text = string.Empty;
    }

    private static void SetPopUpGearStyle(ButtonHandler widget)
    {
      widget.BezelStyle = NSBezelStyle.RoundRect;
      widget.MinimumSize = Size.Empty;
      // the button sometimes strangely loads up with the text even if the image is applied
      // we clear this again just to be sure
      widget.Text = string.Empty;

      try
      {
        // The icon is disposed after conversion; the NSImage is marked as a template so AppKit
        // tints it for the current appearance.
        using (var icon = Icon.FromResource($"RhinoMac.Resources.gearpulldownsmall.png", typeof(Initialization).Assembly))
        {
          var img = icon.ToNS();
          img.Template = true;
          // Overlay positions the image over the bezel instead of beside any text.
          widget.ImagePosition = ButtonImagePosition.Overlay;
          widget.Control.Image = img;
          widget.Control.SizeToFit();
        }
      }
      catch (Exception e)
      {
        // Failures are reported rather than thrown, so a missing resource leaves a plain button
        // instead of breaking control creation.
        HostUtils.ExceptionReport(e);
      }
    }

    private static void SetPopUpFormStyle(FormHandler widget)
    {
      var control = widget.Control;
      control.IsOpaque = false;
      // The mask is titled yet borderless in look: content extends under a transparent, hidden
      // title bar and the window drags by its background.
      control.StyleMask = NSWindowStyle.Titled | NSWindowStyle.Resizable | NSWindowStyle.FullSizeContentView;
      control.MovableByWindowBackground = true;
      control.TitlebarAppearsTransparent = true;
      control.TitleVisibility = NSWindowTitleVisibility.Hidden;
      control.ShowsToolbarButton = false;
      // Each standard button is hidden separately; StandardWindowButton can return null for a
      // button the mask does not include.
      var hidden = control.StandardWindowButton(NSWindowButton.FullScreenButton);
      if (hidden != null)
        hidden.Hidden = true;
      hidden = control.StandardWindowButton(NSWindowButton.MiniaturizeButton);
      if (hidden != null)
        hidden.Hidden = true;
      hidden = control.StandardWindowButton(NSWindowButton.CloseButton);
      if (hidden != null)
        hidden.Hidden = true;
      hidden = control.StandardWindowButton(NSWindowButton.ZoomButton);
      if (hidden != null)
        hidden.Hidden = true;
    }

    /// <summary>
    /// Same bezel and sizing as the gear style but without an image.
    /// </summary>
    private static void SetRoundCornerButtonStyle(ButtonHandler widget)
    {
      widget.BezelStyle = NSBezelStyle.RoundRect;
      widget.MinimumSize = Size.Empty;
      // the button sometimes strangely loads up with the text even if the image is applied
      // we clear this again just to be sure
      widget.Text = string.Empty;
    }
  }
}
