// Stand-in for the Eto Mac handler bases (Eto.Mac.Forms.MacBase, MacView, MacPanel, MacWindow): they answer every
// Eto handler member by keeping the value set; nothing is drawn or laid out.
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Eto.Drawing;
using Eto.Forms;

namespace Eto.Mac.Forms
{
  public interface IMacControl
  {
    WeakReference WeakHandler { get; set; }
  }

  public abstract class MacBase<TControl, TWidget, TCallback> : WidgetHandler<TControl, TWidget, TCallback>
    where TWidget : Widget
  {
  }

  public abstract class MacView<TControl, TWidget, TCallback> : MacBase<TControl, TWidget, TCallback>, Control.IHandler
    where TControl : NSView
    where TWidget : Control
    where TCallback : Control.ICallback
  {
    public virtual NSView ContainerControl => Control;
    protected virtual SizeF GetNaturalSize(SizeF availableSize) => Control.FittingSize.ToEto();

    public Color BackgroundColor { get; set; }
    public Size Size { get; set; } = new Size(-1, -1);
    public int Width { get => Size.Width; set => Size = new Size(value, Size.Height); }
    public int Height { get => Size.Height; set => Size = new Size(Size.Width, value); }
    public bool Enabled { get; set; } = true;
    public bool HasFocus { get; private set; }
    public bool Visible { get; set; } = true;
    public IEnumerable<string> SupportedPlatformCommands => Enumerable.Empty<string>();
    /// <summary>
    /// Always the origin here, whereas Eto reports the control's position within its parent.
    /// </summary>
    public Point Location => Point.Empty;
    public string ToolTip { get; set; }
    public Cursor Cursor { get; set; }
    public int TabIndex { get; set; }
    public bool TabStop { get; set; } = true;
    public IEnumerable<Control> VisualControls => Enumerable.Empty<Control>();
    public bool AllowDrop { get; set; }
    public bool IsMouseCaptured { get; private set; }
    public void Invalidate(bool invalidateChildren) { }
    public void Invalidate(Rectangle rect, bool invalidateChildren) { }
    public void SuspendLayout() { }
    public void ResumeLayout() { }
    public void Focus() => HasFocus = true;
    public void OnPreLoad(EventArgs e) { }
    public void OnLoad(EventArgs e) { }
    public void OnLoadComplete(EventArgs e) { }
    public void OnUnLoad(EventArgs e) { }
    public void SetParent(Container oldParent, Container newParent) { }
    public void MapPlatformCommand(string systemCommand, Command command) { }
    /// <summary>
    /// Returns the point unchanged here in both directions, whereas Eto converts between screen and
    /// control coordinates.
    /// </summary>
    public PointF PointFromScreen(PointF point) => point;
    public PointF PointToScreen(PointF point) => point;
    public void DoDragDrop(DataObject data, DragEffects allowedEffects, Image image, PointF cursorOffset) { }
    public Window GetNativeParentWindow() => null;
    public SizeF GetPreferredSize(SizeF availableSize) => GetNaturalSize(availableSize);
    public void UpdateLayout() { }
    public bool CaptureMouse() => IsMouseCaptured = true;
    public void ReleaseMouseCapture() => IsMouseCaptured = false;
    public void AddGesture(Gesture gesture) { }
    public void ClearGestures() { }
    public void RemoveGesture(Gesture gesture) { }
    public ContextMenu ContextMenu { get; set; }
  }

  public abstract class MacPanel<TControl, TWidget, TCallback> : MacView<TControl, TWidget, TCallback>, Panel.IHandler
    where TControl : NSView
    where TWidget : Panel
    where TCallback : Panel.ICallback
  {
    public Size ClientSize { get => Size; set => Size = value; }
    public bool RecurseToChildren => true;
    public Control Content { get; set; }
    public Padding Padding { get; set; }
    public Size MinimumSize { get; set; }
  }

  public class EtoWindow : NSWindow
  {
    public NSWindow OwnerWindow { get; set; }
  }

  public abstract class MacWindow<TControl, TWidget, TCallback> : MacPanel<NSView, TWidget, TCallback>, Window.IHandler
    where TControl : EtoWindow, new()
    where TWidget : Window
    where TCallback : Window.ICallback
  {
    public new TControl Control { get; set; } = new TControl();
    public override NSView ContainerControl => Control.ContentView;

    public ToolBar ToolBar { get; set; }
    Point Window.IHandler.Location { get; set; }
    public Rectangle Bounds { get; set; }
    public double Opacity { get; set; } = 1;
    public string Title { get; set; }
    /// <summary>
    /// Always null here, whereas Eto gives the screen the window is on.
    /// </summary>
    public Screen Screen => null;
    public MenuBar Menu { get; set; }
    public Icon Icon { get; set; }
    public bool Resizable { get; set; } = true;
    public bool Maximizable { get; set; } = true;
    public bool Minimizable { get; set; } = true;
    public bool Closeable { get; set; } = true;
    public bool ShowInTaskbar { get; set; } = true;
    public bool Topmost { get; set; }
    public WindowState WindowState { get; set; }
    public Rectangle RestoreBounds => Bounds;
    public WindowStyle WindowStyle { get; set; }
    /// <summary>
    /// Fixed at 1 here, whereas on a Retina display Eto reports the window's backing scale factor,
    /// such as 2.
    /// </summary>
    public float LogicalPixelSize => 1;
    public bool MovableByWindowBackground { get => Control.MovableByWindowBackground; set => Control.MovableByWindowBackground = value; }
    public bool AutoSize { get; set; }
    public void BringToFront() => Control.MakeKeyAndOrderFront(null);
    public void SendToBack() { }
    public void SetOwner(Window owner) { }

    public virtual void Close()
    {
      Control.Close();
      Callback.OnClosed(Widget, EventArgs.Empty);
    }
  }
}
