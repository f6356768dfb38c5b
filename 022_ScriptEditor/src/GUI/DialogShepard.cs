/*
 * Keeps a set of dialogs owned by one base window, shows and hides them together with it, and
 * places each one at a remembered offset from the base. AddSheep hooks a dialog's move and dispose
 * events, restores its saved offset, clamps it onto a screen and shows it. Moving a dialog records
 * its new offset. Removing it, through SlaughterSheep or through its disposal, saves that offset
 * under its title in the plug-in settings before the dialog is closed. Dialogs are matched by the
 * title they had when they were added.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ScriptEditor;
using Utility = ScriptEditor.Utility;

namespace GUI
{
  internal class DialogShepard
  {
    #region members

    private readonly List<FlockForm> m_Flock = new List<FlockForm>();

    // this is like the base form for all other windows
    private readonly Form m_BaseWindow;

    // just a silly workaround to prevent updating the position continuously
    private bool m_PreventSheepUpdate;

    #endregion

    #region constructor

    public DialogShepard(Form nBase)
    {
      m_BaseWindow = nBase;
      // The handler copies every later show or hide of the base onto the added dialogs.
      m_BaseWindow.VisibleChanged += BaseWindowVisibleChanged;
    }

    #endregion

    #region public methods

    public void ShowShepard()
    {
      if (m_BaseWindow == null) { return; }

      // With this setting on, the base is shown owned by the Rhino main window. In either case a
      // base that is already visible is not shown again, and the main form is selected last.
      if (Utility.PersistentSettings.LinkToRhinoMainWnd)
      {
        if (!m_BaseWindow.Visible)
        {
          m_BaseWindow.Show(RhinoWindows.RhinoWinApp.MainWindow);
        }
      }
      else
      {
        if (!m_BaseWindow.Visible)
        {
          m_BaseWindow.Show();
        }
      }
      EditScriptPlugIn.ThePlugIn.MainForm.Select();
    }

    /// <summary>
    /// Hide entire Shepard tree
    /// </summary>
    public void HideShepard()
    {
      if (m_BaseWindow == null) { return; }
      // Focus goes back to the main window before the hide; hiding the base then hides its dialogs
      // through BaseWindowVisibleChanged.
      Rhino.RhinoApp.SetFocusToMainWindow();
      m_BaseWindow.Hide();
    }

    private void BaseWindowVisibleChanged(object sender, EventArgs e)
    {
      if (m_Flock.Count == 0) { return; }
      if (m_BaseWindow.Visible)
      {
        // suddenly we are visible, so we must show all our sheep again
        foreach (FlockForm ff in m_Flock)
        {
          ff.Dialog.Visible = true;
        }
      }
      else
      {
        // oops, our base window is not visible, so hide all its sheep
        foreach (FlockForm ff in m_Flock)
        {
          ff.Dialog.Visible = false;
        }
      }
    }

    /// <summary>
    /// Amount of shepard dialogs in the server
    /// </summary>
    public int FlockSize
    {
      get { return m_Flock.Count; }
    }

    public bool IsSheep(String iTitle)
    {
      foreach (FlockForm ff in m_Flock)
      {
        if (ff.CachedTitle == iTitle)
        {
          return true;
        }
      }
      return false;
    }

    public bool SlaughterSheep(String iTitle)
    {
      try
      {
        // The first dialog with a matching cached title is saved, closed and removed. Returning
        // right after Remove keeps the loop from stepping over the changed list, and any exception
        // yields false.
        foreach (FlockForm ff in m_Flock)
        {
          if (ff.CachedTitle == iTitle)
          {
            ff.RememberPosition();
            ff.Slaughter();
            return m_Flock.Remove(ff);
          }
        }
        return false;
      }
      catch (Exception)
      {
        return false;
      }
    }

    public void AddSheep(Form nDialog)
    {
      nDialog.LocationChanged += m_Sheep_LocationChanged;
      nDialog.Disposed += m_Sheep_Disposed;

      // The offset starts at (0, 0), and RecoverPosition keeps that value when nothing was saved
      // for this title.
      FlockForm sh = new FlockForm(nDialog, new Point(0, 0));

      // Ownership is set before UpdatePosition, which returns early when there is no owner. The
      // dialog joins the flock before Show, so moves after that update its offset.
      m_BaseWindow.AddOwnedForm(nDialog);
      nDialog.Owner = m_BaseWindow;
      sh.RecoverPosition();
      sh.UpdatePosition();
      m_Flock.Add(sh);
      nDialog.Show(m_BaseWindow);
    }
    
    #endregion

    #region helper methods

    public static Screen FindMatchingScreen(Point iLocation)
    {
      Screen[] screens = Screen.AllScreens;
      if (screens.Length == 1) { return screens[0]; }
      foreach (Screen screen in screens)
      {
        if (screen.Bounds.Contains(iLocation))
        {
          return screen;
        }
      }
      // oops, no screen found... just use default
      return screens[0];
    }

    public static Screen FindMatchingScreen(Rectangle iRectangle)
    {
      Screen[] screens = Screen.AllScreens;
      if (screens.Length == 1) { return screens[0]; }

      // check for most overlapping glimpse
      foreach (Screen screen in screens)
      {
        // The first screen that holds at least half the rectangle's area wins; a 100×100 window
        // with a 60×100 part on a screen gives 0.6 and picks that screen.
        if (OverlapFactor(iRectangle, screen.Bounds) >= 0.5)
        {
          return screen;
        }
      }

      // oops, no screen found... just use default
      return screens[0];
    }

    private static double OverlapFactor(Rectangle iRectangle, Rectangle iClip)
    {
      Rectangle intersection = iRectangle;
      intersection.Intersect(iClip);
      long area1 = (long)iRectangle.Width * iRectangle.Height;
      long area2 = (long)intersection.Width * intersection.Height;
      // An empty rectangle or no intersection gives 0 instead of dividing by zero.
      if (area1 * area2 == 0) { return 0; }
      return (double)area2 / area1;
    }

    #endregion

    private void m_Sheep_LocationChanged(object sender, EventArgs e)
    {
      if (m_PreventSheepUpdate) { return; }
      foreach (FlockForm ff in m_Flock)
      {
        if (ff.Dialog == sender)
        {
          // The offset is the dialog's position relative to the base's top-left corner.
          ff.Offset = new Point(ff.Dialog.Left - m_BaseWindow.Left,
            ff.Dialog.Top - m_BaseWindow.Top);
          return;
        }
      }
    }

    private void m_Sheep_Disposed(object sender, EventArgs e)
    {
      foreach (FlockForm ff in m_Flock)
      {
        if (ff.Dialog == sender)
        {
          ff.RememberPosition();
          // SlaughterSheep saves the offset again, closes the form and drops the entry.
          SlaughterSheep(ff.CachedTitle);
          return;
        }
      }
    }

    #region sheep class

    private class FlockForm
    {
      #region members

      private Form m_Form;

      private Point m_Offset;

      private readonly string m_Title;

      #endregion

      #region construct

      public FlockForm(Form nForm, Point nOffset)
      {
        m_Form = nForm;
        Offset = nOffset;
        m_Title = nForm.Text;
      }

      #endregion

      #region public methods

      private bool IsValidDialog()
      {
        return ((m_Form != null) && !m_Form.IsDisposed);
      }

      public Form Dialog
      {
        get { return m_Form; }
      }

      public Point Offset
      {
        private get { return m_Offset; }
        set { m_Offset = value; }
      }

      public String CachedTitle
      {
        get { return m_Title; }
      }

      public void Slaughter()
      {
        try
        {
          // Each step is wrapped separately, so a failed owner removal still lets the form be
          // hidden, closed and disposed; the reference is cleared either way.
          m_Form.Owner.RemoveOwnedForm(m_Form);
        }
        catch (Exception) { /* irrelevant if this fails */ }
        try
        {
          m_Form.Hide();
          m_Form.Close();
          m_Form.Dispose();
        }
        catch (Exception) { /* irrelevant if this fails */ }
        m_Form = null;
      }

      public void UpdatePosition()
      {
        if (!IsValidDialog() || (m_Form.Owner == null)) { return; }

        Point basePoint = m_Form.Owner.Location;
        Point target = new Point(basePoint.X + Offset.X, basePoint.Y + Offset.Y);

        // X and Y must be within screen boundaries
        Screen screen = FindMatchingScreen(new Rectangle(target,
          new Size(m_Form.Width, m_Form.Height)));
        // The lower bounds are applied first and the upper bounds last, so a form larger than its
        // screen ends up aligned to the right or bottom edge. On a 1920-wide screen, a 400-wide
        // form with target X 1700 moves to 1520.
        target.X = Math.Max(target.X, screen.Bounds.X);
        target.Y = Math.Max(target.Y, screen.Bounds.Y);
        target.X = Math.Min(target.X, screen.Bounds.Right - m_Form.Width);
        target.Y = Math.Min(target.Y, screen.Bounds.Bottom - m_Form.Height);
        m_Form.Location = target;
      }

      public void RememberPosition()
      {
        // The key is "Sheep_loc_" plus the cached title, so dialogs that share a title share one
        // saved offset.
        EditScriptPlugIn.ThePlugIn.Settings.SetPoint(String.Format(
          "Sheep_loc_{0}", m_Title), Offset);
      }

      public void RecoverPosition()
      {
        if (!IsValidDialog()) { return; }
        // The current offset is the fallback for a title with nothing saved.
        m_Offset = EditScriptPlugIn.ThePlugIn.Settings.GetPoint(String.Format(
          "Sheep_loc_{0}", m_Title), m_Offset);
      }

      #endregion
    }

    #endregion
  }
}
