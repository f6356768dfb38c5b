using System;
using AppKit;
using Foundation;
using Rhino;
using Rhino.PlugIns;
using RhinoWindows.ViewModels;

namespace RhinoMac
{
  /// <summary>
  /// A window for a nib, attached to its view model: the view model decides whether it may close and hears that it
  /// closes. ShowModal runs the application's events until the window closes.
  /// </summary>
  [CLSCompliant(false)]
  public class Window
  {
    readonly NSWindow m_window = new NSWindow();
    readonly ViewModelBase m_view_model;

    Window(string nib, Guid plugInId, ViewModelBase viewModel)
    {
      Nib = nib;
      PlugInId = plugInId;
      m_view_model = viewModel;
      viewModel.Window = this;
      m_window.WillClose += (sender, e) => m_view_model.WindowWillClose();
    }

    public string Nib { get; }
    public Guid PlugInId { get; }
    public bool? DialogResult { get; set; }
    public bool IsVisible => m_window.IsVisible;

    public static Window FromNib(string nib, ViewModelBase viewModel)
    {
      return FromNibHelper(true, nib, viewModel);
    }

    public static Window FromApplicationNib(string nib, ViewModelBase viewModel)
    {
      return FromNibHelper(false, nib, viewModel);
    }

    /// <summary>
    /// plugInNib chooses the owner of the nib: the plug-in of the view model's assembly, or the application.
    /// </summary>
    static Window FromNibHelper(bool plugInNib, string nib, ViewModelBase viewModel)
    {
      if (string.IsNullOrWhiteSpace(nib))
        throw new ArgumentNullException("nib");
      if (viewModel == null)
        throw new ArgumentNullException("viewModel");

      var plugInId = RhinoApp.Rhino5Id;
      if (plugInNib)
      {
        var plugin = PlugIn.Find(viewModel.GetType().Assembly);
        if (plugin == null)
          throw new Exception("Unable to determine plug-in using viewModel assembly");
        plugInId = plugin.Id;
      }
      return new Window(nib, plugInId, viewModel);
    }

    public void ShowModal()
    {
      m_window.MakeKeyAndOrderFront(null);
      var app = NSApplication.SharedApplication;
      while (m_window.IsVisible)
      {
        var nsevent = app.NextEvent(NSEventMask.AnyEvent, NSDate.DistantFuture, NSRunLoopMode.ModalPanel, true);
        if (nsevent.Window != null)
          nsevent.Window.SendEvent(nsevent);
        else
          app.SendEvent(nsevent);
      }
    }

    public bool? ShowDialog()
    {
      ShowModal();
      return DialogResult;
    }

    /// <summary>
    /// Closes unless the view model refuses.
    /// </summary>
    public void Close()
    {
      if (m_view_model.WindowShouldClose())
        m_window.Close();
    }
  }
}
