/*
 * A clickable tile showing a file's cached preview over its name without extension. SetFile fills
 * both parts at once.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace RhinoSplash
{
  /// <summary>
  /// One file as its preview image above its name. Clicking the preview or the name clicks the thumbnail.
  /// </summary>
  internal class Thumbnail : UserControl
  {
    readonly PictureBox m_picture;
    readonly Label m_label;

    public Thumbnail()
    {
      m_picture = new PictureBox
      {
        Dock = DockStyle.Fill,
        SizeMode = PictureBoxSizeMode.Zoom,
        BorderStyle = BorderStyle.FixedSingle,
        BackColor = Color.WhiteSmoke
      };
      m_label = new Label { Dock = DockStyle.Bottom, Height = 20, TextAlign = ContentAlignment.MiddleCenter, AutoEllipsis = true };
      // The child controls receive the clicks, so each forwards its click to the tile's own Click
      // handlers.
      m_picture.Click += (sender, e) => OnClick(e);
      m_label.Click += (sender, e) => OnClick(e);
      Cursor = Cursors.Hand;
      Controls.Add(m_picture);
      // The label is added after the fill-docked picture, so its bottom dock takes a 20-pixel
      // strip first and the picture fills what remains.
      Controls.Add(m_label);
    }

    public string Filename { get; set; }
    /// <summary>
    /// ThumbnailView sets this to the file's position in its list.
    /// </summary>
    public int Index { get; set; }

    public void SetFile(string filename)
    {
      Filename = filename;
      m_label.Text = Path.GetFileNameWithoutExtension(filename);
      m_picture.Image = ThumbnailCache.Instance.GetThumbnail(filename);
    }
  }
}
