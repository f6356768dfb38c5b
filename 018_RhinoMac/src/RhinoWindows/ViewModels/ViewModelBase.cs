/*
 * Base for view models that drive a modal RhinoMac.Window: it loads a window from a nib with
 * itself attached, shows it, and turns the window's DialogResult into a command Result. OK, Cancel
 * and the window's close request all go through OkToClose, which subclasses override to veto
 * closing. A DialogResult of true maps to Success, any other value to Cancel, and no window to
 * Failure.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using System;

namespace RhinoWindows.ViewModels
{
  public abstract class ViewModelBase : NotificationObject
  {
    protected ViewModelBase()
    {
    }

    public virtual bool OkToClose(object parent)
    {
      return true;
    }

    [CLSCompliant(false)] 
    public RhinoMac.Window Window { get; set; }

    public virtual bool WindowShouldClose()
    {
      // Closing without OK (a false or null result) is always allowed. Only an OK close can be
      // vetoed, and a veto resets DialogResult to null.
      if (Window != null && Window.DialogResult != true)
        return true;
      if (OkToClose(null))
        return true;
      if (Window != null)
        Window.DialogResult = null;
      return false;
    }

    public virtual void WindowWillClose()
    {
    }

    [CLSCompliant(false)]
    public RhinoMac.Window CreateWindowAndAttach(string windowNibName)
    {
      RhinoMac.Window aWin = RhinoMac.Window.FromNib(windowNibName, this);
      aWin.ShowModal();
      return aWin;
    }

    [CLSCompliant(false)]
    public RhinoMac.Window CreateApplicationWindowAndAttach(string windowNibName)
    {
      RhinoMac.Window aWin = RhinoMac.Window.FromApplicationNib(windowNibName, this);
      aWin.ShowModal();
      return aWin;
    }

    public Rhino.Commands.Result ShowDialog(string windowClassName)
    {
      Window = RhinoMac.Window.FromNib(windowClassName, this);
      Window.ShowDialog();
      Result rc = CommandResult;
      return rc;
    }

    public virtual void OkButtonClicked()
    {
      if (Window == null)
        return;
      // DialogResult is reset first so that a vetoed close leaves no leftover true result.
      Window.DialogResult = null;
      if (OkToClose(Window))  // does caller want us to close
      {
        if (Window.IsVisible) // feature window may close itself on ok
        {
          Window.DialogResult = true;
          Window.Close();
        }
      }
    }

    public virtual void CancelButtonClicked()
    {
      if (Window == null)
        return;
      // Close runs in finally, so the window still shuts if setting DialogResult throws.
      try
      {
        Window.DialogResult = false;
      }
      catch 
      {
      }
      finally
      {
        Window.Close();
      }
    }

    public virtual void HelpButtonClicked()
    {
    }

    public  bool InDesignMode => false;

    public Result CommandResult
    {
      get
      {
        if (Window == null)
          return Result.Failure;
        return (Window.DialogResult != null && Window.DialogResult == true) 
          ? Result.Success 
          : Result.Cancel;
      }
    }
  }
}
