/*
 * Lays out one 160-by-150 thumbnail per recent file, in list order, in a scrolling flow panel.
 * Each click asks the command scheduler to open that file, and SetFiles replaces the whole set
 * each time.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RhinoSplash
{
  /// <summary>
  /// The recent files as thumbnails, built on first use (Construct). Clicking one opens that file.
  /// </summary>
  internal class ThumbnailView : UserControl
  {
    FlowLayoutPanel m_panel;

    public bool Constructed { get { return m_panel != null; } }

    public void Construct()
    {
      // Repeat calls return here, so the panel is made and added once.
      if (Constructed)
        return;
      m_panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = Color.Transparent };
      Controls.Add(m_panel);
    }

    public void SetFiles(List<string> files)
    {
      Construct();
      // Layout is suspended while the tiles are replaced, so the panel arranges them once at the
      // end.
      m_panel.SuspendLayout();
      m_panel.Controls.Clear();
      for (int i = 0; i < files.Count; i++)
      {
        var thumbnail = new Thumbnail { Index = i, Size = new Size(160, 150), Margin = new Padding(6) };
        thumbnail.SetFile(files[i]);
        // The handler reads the tile's Filename when clicked.
        thumbnail.Click += (sender, e) => SplashController.Commands.OpenFile(thumbnail.Filename);
        m_panel.Controls.Add(thumbnail);
      }
      m_panel.ResumeLayout();
    }
  }
}
