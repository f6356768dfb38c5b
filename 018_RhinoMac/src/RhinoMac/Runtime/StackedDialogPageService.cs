/*
 * Turns Eto controls, images and icons into native AppKit handles for pages shown in stacked
 * dialogs and panels, and reports control minimum sizes. Each constructed instance replaces the
 * static one, so Service returns the most recently created instance, or null before any exists.
 * ServiceLocator creates a new instance on every request.
 */
using AppKit;
using CoreGraphics;
using Eto.Forms;
using Rhino.UI;
using System;
using System.Drawing;

namespace RhinoMac.Runtime
{
  internal class StackedDialogPageService : IStackedDialogPageService
  {
    static StackedDialogPageService g_service;
    public StackedDialogPageService()
    {
      g_service = this;
    }

    public static StackedDialogPageService Service
    {
      get { return g_service; }
    }

    public IntPtr GetImageHandle(Image image, bool canBeNull)
    {
      // When there is no image and null is not allowed, the embedded plug-in icon is used instead.
      if (image == null && !canBeNull)
      {
        image = DrawingUtilities.ImageFromResource("RhinoMac.Resources.plug-in@16.png", null);
      }

      NSImage nsImage = image == null ? null : MacPlatformService.ToNSImage(image);

      // Returns IntPtr.Zero when there is no image or the conversion gives null.
      if (nsImage == null)
        return IntPtr.Zero;
      return nsImage.Handle;
    }

    public IntPtr GetImageHandle(Icon icon, bool canBeNull)
    {
      // A missing icon falls back to the image overload with the plug-in resource; a non-null icon
      // returns its own handle.
      if (icon == null && !canBeNull)
      {
        return GetImageHandle(DrawingUtilities.ImageFromResource("RhinoMac.Resources.plug-in@16.png", null), canBeNull);
      }

      var iconHandle = icon != null ? icon.Handle : IntPtr.Zero;
      return iconHandle;
    }

    public IntPtr GetNativePageWindow(object pageObject, bool isRhinoPanel, out object host)
    {
      // An NSView is used as is, and an Eto Control is styled as a panel and converted. Any other
      // object yields a null host and IntPtr.Zero.
      NSView view = pageObject as NSView;
      if (view == null)
      {
        Control ctrl = pageObject as Control;
        if (ctrl != null)
        {
          ctrl.Style = Rhino.UI.Panels.EtoPanelStyleName;
          view = ctrl.ToNative(true);
          if (view != null)
          {
            view.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            if (isRhinoPanel)
            {
              // Rhino panels get a width of at least 265 points (multiplier 1, constant 265).
              NSLayoutConstraint constraint =
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Width, NSLayoutRelation.GreaterThanOrEqual, 1, 265);
              view.AddConstraint(constraint);
            }
            view.UpdateConstraintsForSubtreeIfNeeded();
          }
        }
      }
      // The view is handed back as host so the caller can hold a reference to it.
      host = view;
      if (view == null)
        return IntPtr.Zero;
      return view.Handle;
    }

    public IntPtr GetNativePageWindow(object pageObject, bool isRhinoPanel, out object nativeWindowObject, out object host)
    {
      ObjectPropertiesPage objectPage = pageObject as ObjectPropertiesPage;
      OptionsDialogPage dialogPage = pageObject as OptionsDialogPage;

      // The control of an object properties page is preferred, then the control of an options
      // page. If neither applies, the result is a null host and IntPtr.Zero.
      object ctrl = objectPage != null ? objectPage.PageControl : null;
      if (ctrl == null)
        ctrl = dialogPage != null ? dialogPage.PageControl : null;

      GetNativePageWindow(ctrl, isRhinoPanel, out host);

      nativeWindowObject = host;
      NSView view = host as NSView;
      if (view == null)
        return IntPtr.Zero;

      return view.Handle;
    }

    public void RedrawPageControl(object pageControl)
    {
      var ctrl = pageControl as Control;
      if (ctrl != null)
        ctrl.Invalidate();
    }

    public bool TryGetControlMinimumSize(object controlObject, out SizeF size)
    {
      // Eto panels report their MinimumSize and native views their FittingSize. Anything else
      // gives an empty size and false.
      Eto.Forms.Panel panel = controlObject as Panel;
      if (panel != null)
      {
        size = new SizeF(panel.MinimumSize.Width, panel.MinimumSize.Height);
        return true;
      }

      NSView nsview = controlObject as NSView;
      if (nsview != null)
      {
        CGSize fittingsize = nsview.FittingSize;
        size = new SizeF((float)fittingsize.Width, (float)fittingsize.Height);
        return true;
      }

      size = SizeF.Empty;
      return false;
    }
  }
}
