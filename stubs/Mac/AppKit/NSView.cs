// Stand-in for the AppKit views and controls (AppKit.NSView, NSControl, NSButton, NSPopUpButton, NSText…): they keep
// their properties and children; nothing is drawn. A view's fitting size follows its width constraints.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
  [Flags]
  public enum NSViewResizingMask
  {
    NotSizable = 0,
    WidthSizable = 2,
    HeightSizable = 16
  }

  public enum NSControlSize
  {
    Regular,
    Small,
    Mini
  }

  public enum NSBezelStyle
  {
    Rounded = 1,
    RoundRect = 12,
    HelpButton = 9
  }

  public enum NSLayoutAttribute
  {
    Width = 7,
    Height = 8
  }

  public enum NSLayoutRelation
  {
    LessThanOrEqual = -1,
    Equal = 0,
    GreaterThanOrEqual = 1
  }

  public class NSLayoutConstraint : NSObject
  {
    public NSObject FirstItem { get; private set; }
    public NSLayoutAttribute FirstAttribute { get; private set; }
    public NSLayoutRelation Relation { get; private set; }
    public double Multiplier { get; private set; }
    public double Constant { get; private set; }

    public static NSLayoutConstraint Create(NSObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, double multiplier, double constant) =>
      new NSLayoutConstraint { FirstItem = view1, FirstAttribute = attribute1, Relation = relation, Multiplier = multiplier, Constant = constant };
  }

  public class NSView : NSObject
  {
    readonly List<NSView> m_subviews = new List<NSView>();
    readonly List<NSLayoutConstraint> m_constraints = new List<NSLayoutConstraint>();

    public NSView() { }
    public NSView(IntPtr handle) : base(handle) { }

    public NSViewResizingMask AutoresizingMask { get; set; }
    public string Identifier { get; set; }
    public NSView[] Subviews => m_subviews.ToArray();
    public NSLayoutConstraint[] Constraints => m_constraints.ToArray();

    public void AddSubview(NSView view) => m_subviews.Add(view);
    public void AddConstraint(NSLayoutConstraint constraint) => m_constraints.Add(constraint);
    /// <summary>
    /// Does nothing here, whereas AppKit updates the constraints of this view and its subviews.
    /// </summary>
    public void UpdateConstraintsForSubtreeIfNeeded() { }

    /// <summary>The smallest size the width and height constraints allow.</summary>
    public virtual CGSize FittingSize => new CGSize(Least(NSLayoutAttribute.Width), Least(NSLayoutAttribute.Height));

    /// <summary>
    /// Only this view's own width and height constraints count, and only their constants:
    /// multipliers, subviews and content are ignored, and a view with none fits at zero. AppKit
    /// instead solves the whole layout.
    /// </summary>
    double Least(NSLayoutAttribute attribute) => m_constraints
      .Where(c => c.FirstAttribute == attribute && c.Relation != NSLayoutRelation.LessThanOrEqual)
      .Select(c => c.Constant).DefaultIfEmpty(0).Max();
  }

  public class NSControl : NSView
  {
    public NSControlSize ControlSize { get; set; }
    public virtual string StringValue { get; set; } = string.Empty;
  }

  public class NSButton : NSControl
  {
    public NSImage Image { get; set; }
    public NSBezelStyle BezelStyle { get; set; }
    public bool Hidden { get; set; }
    /// <summary>
    /// Leaves the button's size unchanged here, whereas AppKit resizes the button to fit its title
    /// and image.
    /// </summary>
    public void SizeToFit() { }
  }

  public class NSMenuItem : NSObject
  {
    public NSMenuItem(string title) { Title = title; }
    public string Title { get; }
  }

  public class NSPopUpButton : NSButton
  {
    readonly List<NSMenuItem> m_items = new List<NSMenuItem>();

    public Selector Action { get; set; }
    public NSObject Target { get; set; }
    public NSMenuItem SelectedItem { get; private set; }

    public void AddItem(string title) => m_items.Add(new NSMenuItem(title));
    public void RemoveItem(string title) => m_items.RemoveAll(i => i.Title == title);
    public NSMenuItem ItemWithTitle(string title) => m_items.FirstOrDefault(i => i.Title == title);
    public void SelectItem(string title) => SelectedItem = ItemWithTitle(title);

    public bool SendAction(Selector action, NSObject target)
    {
      target.PerformSelector(action, this);
      return true;
    }
  }

  public class NSText : NSView
  {
    public string Value { get; set; } = string.Empty;
  }

  public class NSTextView : NSText
  {
    public void InsertText(NSObject text) => Value += text.ToString();
  }

  public class NSTextField : NSControl
  {
    /// <summary>The field editor while the field is being edited, else null.</summary>
    public NSText CurrentEditor { get; set; }
  }

  public class NSStepper : NSControl
  {
    public bool Autorepeat { get; set; } = true;
  }

  public class NSOutlineView : NSControl
  {
    public bool AllowsEmptySelection { get; set; } = true;
  }
}
