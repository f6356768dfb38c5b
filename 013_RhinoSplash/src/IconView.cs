using System;
using System.Drawing;
using System.Windows.Forms;

namespace RhinoSplash
{
  /// <summary>What a link of an IconView was clicked or pointed at for: the file or address it stands for.</summary>
  internal class LinkClickedEventArgs : EventArgs
  {
    public LinkClickedEventArgs(string url) { Url = url; }
    public string Url { get; }
  }

  /// <summary>
  /// A list of links, each with the icon of the file it stands for. The events are raised with the link as sender.
  /// </summary>
  internal class IconView : Panel
  {
    public event EventHandler<LinkClickedEventArgs> LinkClicked;
    public event EventHandler<LinkClickedEventArgs> LinkMouseEnter;
    public event EventHandler<LinkClickedEventArgs> LinkMouseLeave;

    public IconView()
    {
      AutoScroll = true;
    }

    /// <summary>Adds a link below the others; the link's data is the path, and a bold link marks the selected one.</summary>
    public LinkLabel AddLink(string text, string path, bool bold)
    {
      var row = new Panel { Dock = DockStyle.Top, Height = 22 };
      var icon = new PictureBox { Dock = DockStyle.Left, Width = 22, SizeMode = PictureBoxSizeMode.CenterImage, Image = SplashController.Data.GetFileIcon(path) };
      var link = new LinkLabel
      {
        Text = text,
        Dock = DockStyle.Fill,
        TextAlign = ContentAlignment.MiddleLeft,
        AutoEllipsis = true,
        LinkBehavior = LinkBehavior.HoverUnderline
      };
      link.Links[0].LinkData = path;
      if (bold)
        link.Font = new Font(Font, FontStyle.Bold);
      link.LinkClicked += (sender, e) => LinkClicked?.Invoke(link, new LinkClickedEventArgs(path));
      link.MouseEnter += (sender, e) => LinkMouseEnter?.Invoke(link, new LinkClickedEventArgs(path));
      link.MouseLeave += (sender, e) => LinkMouseLeave?.Invoke(link, new LinkClickedEventArgs(path));
      row.Controls.Add(link);
      row.Controls.Add(icon);
      Controls.Add(row);
      // Top-docked controls stack in reverse order of the collection, so the new row goes to its front.
      Controls.SetChildIndex(row, 0);
      return link;
    }
  }
}
