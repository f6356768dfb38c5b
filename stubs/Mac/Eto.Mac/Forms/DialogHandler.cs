// Stand-in for the Eto Mac dialog, colour dialog, application and modal-session handlers (Eto.Mac.Forms.*): a dialog
// shown is told Shown, then its modal session runs the session body until it says to stop; the colour dialog is the
// shared colour panel.
using System;
using System.Threading.Tasks;
using AppKit;
using Eto.Drawing;
using Eto.Forms;
using Foundation;
using ObjCRuntime;

namespace Eto.Mac.Forms
{
  public class ModalEventArgs : EventArgs
  {
    bool m_stopped;

    public ModalEventArgs(Window window, NSWindow nativeWindow, bool isModal = false, bool isSheet = false)
    {
      EtoWindow = window;
      NativeWindow = nativeWindow;
      IsModal = isModal;
      IsSheet = isSheet;
    }

    public Window EtoWindow { get; }
    public NSWindow NativeWindow { get; }
    public bool IsModal { get; }
    public bool IsSheet { get; }
    public bool CanRestart { get; set; }

    /// <summary>Runs the session body until it returns false or the session is stopped.</summary>
    public void RunModal()
    {
      m_stopped = false;
      while (!m_stopped && RunSessionInternal()) { }
    }

    public void RunSheet(NSWindow parent) => RunModal();
    public void Stop() => m_stopped = true;

    public void Restart(Action action, bool raiseEvent = true)
    {
      if (!CanRestart) throw new InvalidOperationException("The session cannot restart.");
      action?.Invoke();
    }

    /// <summary>One pass of the session; the stand-in has no native window to wait on, so one pass ends it.</summary>
    protected virtual bool RunSessionInternal() => false;
  }

  public class DialogHandler : MacWindow<EtoWindow, Dialog, Dialog.ICallback>, Dialog.IHandler
  {
    public bool SetAsChildWindow { get; set; }
    public DialogDisplayMode DisplayMode { get; set; }
    public Button DefaultButton { get; set; }
    public Button AbortButton { get; set; }

    public virtual void ShowModal()
    {
      Control.MakeKeyAndOrderFront(null);
      Callback.OnShown(Widget, EventArgs.Empty);
      new ModalEventArgs(Widget, Control, isModal: true).RunModal();
    }

    public Task ShowModalAsync()
    {
      ShowModal();
      return Task.CompletedTask;
    }

    public virtual bool RestartModal(Action action) => false;
    public void InsertDialogButton(bool positive, int index, Button item) { }
    public void RemoveDialogButton(bool positive, int index, Button item) { }
  }

  public class FormHandler : MacWindow<EtoWindow, Form, Form.ICallback>
  {
  }

  public class ColorDialogHandler : MacBase<NSColorPanel, ColorDialog, ColorDialog.ICallback>, ColorDialog.IHandler
  {
    public ColorDialogHandler()
    {
      Control = NSColorPanel.SharedColorPanel;
    }

    public Color Color { get => Control.Color.ToEto(); set => Control.Color = value.ToNSUI(); }
    public bool AllowAlpha { get => Control.ShowsAlpha; set => Control.ShowsAlpha = value; }
    public bool SupportsAllowAlpha => true;

    /// <summary>Shows the shared panel and returns at once: the panel is not modal.</summary>
    public virtual DialogResult ShowDialog(Window parent)
    {
      Control.SetTarget(new ColorHandler { Handler = this });
      Control.SetAction(new Selector("changeColor:"));
      Control.WillClose += HandleWillClose;
      Control.DidResignKey += HandleDidResignKey;
      Control.MakeKeyAndOrderFront(null);
      return DialogResult.None;
    }

    void HandleWillClose(object sender, EventArgs e)
    {
      Control.WillClose -= HandleWillClose;
      Control.DidResignKey -= HandleDidResignKey;
      OnWillClose(new NSNotification("NSWindowWillCloseNotification", Control));
    }

    void HandleDidResignKey(object sender, EventArgs e) => OnDidResignKey(new NSNotification("NSWindowDidResignKeyNotification", Control));

    protected virtual void OnWillClose(NSNotification notification) { }
    protected virtual void OnDidResignKey(NSNotification notification) { }

    class ColorHandler : NSObject
    {
      public ColorDialogHandler Handler;

      [Export("changeColor:")]
      public void ChangeColor(NSColorPanel panel) => Handler.Callback.OnColorChanged(Handler.Widget, EventArgs.Empty);
    }
  }

  public class ApplicationHandler : WidgetHandler<NSApplication, Application, Application.ICallback>, Application.IHandler
  {
    public ApplicationHandler()
    {
      Control = NSApplication.SharedApplication;
    }

    public void Attach(object context) { }
    public void Run() { }
    public void Quit() { }
    public bool QuitIsSupported => true;
    public Keys CommonModifier => Keys.Application;
    public Keys AlternateModifier => Keys.Alt;
    public void Open(string url) { }
    public void Invoke(Action action) => action();

    /// <summary>Queues the action as an event, run when the application next takes its events.</summary>
    public void AsyncInvoke(Action action) => Control.PostEvent(new NSEvent(null, action), false);

    public string BadgeLabel { get; set; }
    public void OnMainFormChanged() { }
    public void Restart() { }
    public void RunIteration() => Control.SendEvent(Control.NextEvent(NSEventMask.AnyEvent, NSDate.DistantFuture, NSRunLoopMode.Default, true));
    public bool IsActive => Control.IsActive;
    public Theme Theme { get; set; }
  }
}
