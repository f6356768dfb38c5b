/*
 * Wraps a native view created from a nib and connects it to a view model. FromNib and
 * FromApplicationNib validate their arguments, choose the plug-in id, convert the image, and ask
 * native code for a view controller. If no controller is created they return null. The controller
 * and the new View are registered, and the view is assigned to the view model's View property when
 * the model has one. Every PropertyChanged on the view model is passed with its property name to
 * the controller.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using AppKit;
using Foundation;
using RhinoMac;
using Rhino;
using Rhino.PlugIns;
using Rhino.UI;
using Rhino.Runtime;
using Eto.Forms;

namespace RhinoMac
{
  [CLSCompliant(false)]
  public  class View : NSView
  {
    IntPtr m_controller_pointer = IntPtr.Zero;
    public IntPtr ViewControllerPointer => m_controller_pointer;

    public System.ComponentModel.INotifyPropertyChanged ViewModel { get; private set; }

    /// <summary>
    /// base(pWindow) wraps the existing native view handle that RUI_GetView returned.
    /// </summary>
    private View(System.ComponentModel.INotifyPropertyChanged viewmodel, IntPtr pController, IntPtr pWindow)
      : base(pWindow)
    {
      m_controller_pointer = pController;
      ViewModel = viewmodel;
      ViewModel.PropertyChanged += HandlePropertyChanged;

      // The property must be named View and have type View. A view model without it just does not
      // receive the view.
      PropertyInfo viewProp = ViewModel.GetType().GetProperty("View", typeof(View));
      if (null != viewProp)
        viewProp.SetValue(ViewModel, this, null);
    }

    private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Changes are forwarded only while a controller pointer exists.
      if (ViewControllerPointer != IntPtr.Zero)
        UnsafeNativeMethods.RUI_ValueChanged(ViewControllerPointer, e.PropertyName);
    }

    public static View FromNib(string nib, INotifyPropertyChanged viewModel, string title, string identifier, System.Drawing.Image image, Eto.Forms.Panel window)
    {
      return FromNibHelper(true, nib, viewModel, title, identifier, image, window);
    }

    public static View FromApplicationNib(string nib, INotifyPropertyChanged viewModel, string title, string identifier, System.Drawing.Image image, Eto.Forms.Panel window)
    {
      return FromNibHelper(false, nib, viewModel, title, identifier, image, window);
    }

    private static View FromNibHelper(bool plugInNib, string nib, INotifyPropertyChanged viewModel, string title, string identifier, System.Drawing.Image image, Eto.Forms.Panel window)
    {
      // Empty or whitespace strings also throw ArgumentNullException.
      if (string.IsNullOrWhiteSpace(nib))
        throw new ArgumentNullException("nib");
      if (viewModel == null)
        throw new ArgumentNullException("viewModel");
      if (string.IsNullOrWhiteSpace(title))
        throw new ArgumentNullException("title");
      if (string.IsNullOrWhiteSpace(identifier))
        throw new ArgumentNullException("identifier");
      if (image == null)
        throw new ArgumentNullException("image");

      // With no panel, or a control object that is not an NSView, a zero handle is passed to
      // native code.
      NSView panelview = window?.ControlObject as NSView;
      var nativeWindowHandle = panelview == null ? IntPtr.Zero : panelview.Handle;

      // Application nibs use Rhino's own id. Plug-in nibs use the id of the plug-in that owns the
      // view model's assembly, and throw if no such plug-in is found.
      var plugInId = RhinoApp.Rhino5Id;
      if (plugInNib)
      {
        var plugin = PlugIn.Find(viewModel.GetType().Assembly);
        if (plugin == null)
          throw new System.Exception("Unable to determine plug-in using viewModel assembly");
        plugInId = plugin.Id;
      }

      //Convert the System.Drawing.Image to an NSImage
      var nsImage = ToNSImage(image);

      var pController = UnsafeNativeMethods.RUI_CreateView(nib, plugInId, title, identifier, nsImage.Handle, nativeWindowHandle);
      if (pController == IntPtr.Zero)
        return null;

      // The view model is registered with the controller before the view is wrapped and
      // registered.
      Interop.RegisterRhinoWindowController(pController, viewModel);

      var pView = UnsafeNativeMethods.RUI_GetView(pController);
      var view = new View(viewModel, pController, pView);
      Interop.RegisterRhinoViewController(pController, view);
      return view;
    }

    public static NSImage ToNSImage(System.Drawing.Image image)
    {
      if (image == null) throw new ArgumentNullException("image");

      // Goes through a temporary file: the image is saved there, read back into memory, and the
      // file is deleted before the bytes are decoded as an NSImage.
      var tempPath = Path.GetTempFileName();
      image.Save(tempPath);
      using (var ms = new MemoryStream(File.ReadAllBytes(tempPath), false))
      {
        // A failure to delete the file is reported but does not stop the conversion.
        try { File.Delete(tempPath); }
        catch (Exception ex) { HostUtils.ExceptionReport(ex); }
        ms.Seek(0, SeekOrigin.Begin);
        return NSImage.FromStream(ms);
      }
    }
  }
}
