using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RhinoSplash
{
  /// <summary>
  /// A list of feed links, filled when the feed has been read; clicking one opens it. A feed that could not be read
  /// leaves the list empty.
  /// </summary>
  internal class RssView : UserControl
  {
    readonly ToolTip m_tooltip = new ToolTip();

    public RssView()
    {
      AutoScroll = true;
    }

    public async void SetRssData(Task<List<LinkData>> data)
    {
      List<LinkData> links = null;
      try
      {
        links = await data;
      }
      catch (Exception ex)
      {
        Program.DebugTrace("RssView.SetRssData() feed failed: " + ex.Message);
      }
      if (IsDisposed || links == null)
        return;

      SuspendLayout();
      Controls.Clear();
      // Docked to the top in reverse, so the feed's first item comes first.
      for (int i = links.Count - 1; i >= 0; i--)
      {
        var item = links[i];
        var link = new LinkLabel
        {
          Text = item.Label,
          Dock = DockStyle.Top,
          Height = 20,
          AutoEllipsis = true,
          LinkBehavior = LinkBehavior.HoverUnderline
        };
        link.LinkClicked += (sender, e) => SplashController.Data.OpenLink(item.Url);
        m_tooltip.SetToolTip(link, item.ToolTip);
        Controls.Add(link);
      }
      ResumeLayout();
    }
  }
}
