using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace RhinoSplash
{
  /// <summary>
  /// The window calls the splash makes, answered through WinForms for the windows of this process: a handle WinForms
  /// does not know is neither visible nor enabled. The order of the top-level windows belongs to the window manager:
  /// no window is known to be above another (GetWindow gives none) and only the always-on-top state is changed.
  /// </summary>
  internal static class UnsafeNativeMethods
  {
    const int HWND_TOPMOST = -1;
    const int HWND_NOTOPMOST = -2;
    const int WM_NCLBUTTONDOWN = 0xA1;
    const int HT_CAPTION = 0x2;

    public static bool IsWindowVisible(IntPtr hWnd)
    {
      var control = Control.FromHandle(hWnd);
      return control != null && control.Visible;
    }

    public static bool IsWindowEnabled(IntPtr hWnd)
    {
      var control = Control.FromHandle(hWnd);
      return control != null && control.Enabled;
    }

    /// <summary>Returns true when the window was disabled before.</summary>
    public static bool EnableWindow(IntPtr hWnd, bool enable)
    {
      var control = Control.FromHandle(hWnd);
      if (control == null)
        return false;
      var was_disabled = !control.Enabled;
      OnItsThread(control, () => control.Enabled = enable);
      return was_disabled;
    }

    public static IntPtr GetWindow(IntPtr hWnd, uint uCmd)
    {
      return IntPtr.Zero;
    }

    public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags)
    {
      var form = Control.FromHandle(hWnd) as Form;
      if (form == null)
        return false;
      var after = hWndInsertAfter.ToInt64();
      if (after == HWND_TOPMOST || after == HWND_NOTOPMOST)
        OnItsThread(form, () => form.TopMost = after == HWND_TOPMOST);
      return true;
    }

    /// <summary>Ends the mouse capture of the controls on this thread's open forms.</summary>
    public static bool ReleaseCapture()
    {
      foreach (Form form in Application.OpenForms)
      {
        if (!form.InvokeRequired)
          ReleaseCapture(form);
      }
      return true;
    }

    static void ReleaseCapture(Control control)
    {
      control.Capture = false;
      foreach (Control child in control.Controls)
        ReleaseCapture(child);
    }

    /// <summary>
    /// A left press on the caption of a form of this process (WM_NCLBUTTONDOWN, HTCAPTION) moves the form with the
    /// pointer until the button is released. Other messages are not handled.
    /// </summary>
    public static IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
    {
      var form = Control.FromHandle(hWnd) as Form;
      if (form == null || msg != WM_NCLBUTTONDOWN || wParam != HT_CAPTION)
        return IntPtr.Zero;
      var start = Cursor.Position;
      var origin = form.Location;
      while ((Control.MouseButtons & MouseButtons.Left) != 0 && !form.IsDisposed)
      {
        var now = Cursor.Position;
        form.Location = new Point(origin.X + now.X - start.X, origin.Y + now.Y - start.Y);
        Application.DoEvents();
        Thread.Sleep(10);
      }
      return IntPtr.Zero;
    }

    /// <summary>Runs the change on the window's own thread: at once when called there, else queued to it.</summary>
    static void OnItsThread(Control control, Action action)
    {
      if (control.InvokeRequired)
        control.BeginInvoke(action);
      else
        action();
    }
  }

  [StructLayout(LayoutKind.Sequential)]
  internal struct WINDOWPOS
  {
    public IntPtr hwnd;
    public IntPtr hwndInsertAfter;
    public int x;
    public int y;
    public int cx;
    public int cy;
    public uint flags;
  }
}
