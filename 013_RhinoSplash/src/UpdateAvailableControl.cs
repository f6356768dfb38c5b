/*
 * A hidden notice with a label over an install link that slides into view. SlideIn takes the
 * control's current Left as its resting place, moves the control just past the parent's right
 * edge, shows it and starts a 15 ms timer. Each tick moves it 20 pixels left until it rests there.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RhinoWindows.Forms;

namespace RhinoSplash
{
  /// <summary>
  /// The notice that an update is ready, hidden until SlideIn moves it in from the right edge of its parent. Its
  /// link raises UpdateAvailable.
  /// </summary>
  internal class UpdateAvailableControl : UserControl
  {
    readonly Timer m_slide_timer = new Timer { Interval = 15 };
    int m_final_left;

    public event Action UpdateAvailable;

    public UpdateAvailableControl()
    {
      Visible = false;
      var label = new Label
      {
        Text = "A new version is ready to install.",
        Dock = DockStyle.Fill,
        TextAlign = ContentAlignment.MiddleLeft,
        BackColor = UiColors.UpdatesAvailableBackground
      };
      var link = new LinkLabel
      {
        Text = "Install and restart",
        Dock = DockStyle.Bottom,
        Height = 22,
        TextAlign = ContentAlignment.MiddleLeft,
        BackColor = UiColors.UpdatesAvailableBackground
      };
      link.LinkClicked += (sender, e) => UpdateAvailable?.Invoke();
      Controls.Add(label);
      Controls.Add(link);
      m_slide_timer.Tick += SlideTimerTick;
    }

    public void SlideIn()
    {
      // A second call while shown is ignored, so the resting place is never taken from a half-slid
      // position.
      if (Visible)
        return;
      m_final_left = Left;
      if (Parent != null)
        Left = Parent.ClientSize.Width;
      Visible = true;
      BringToFront();
      m_slide_timer.Start();
    }

    void SlideTimerTick(object sender, EventArgs e)
    {
      // Math.Max stops the last step at the resting place. From 400 to a resting place of 130,
      // ticks give 380, 360 … 140, then 130 instead of 120, and the equality test stops the timer.
      Left = Math.Max(m_final_left, Left - 20);
      if (Left == m_final_left)
        m_slide_timer.Stop();
    }

    protected override void Dispose(bool disposing)
    {
      // The timer is disposed with the control, so no tick runs after it.
      if (disposing)
        m_slide_timer.Dispose();
      base.Dispose(disposing);
    }
  }
}
