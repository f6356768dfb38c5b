/*
 * Toggles an on-screen widget sprite that highlights the section under the cursor. The command
 * keeps one ScreenWidgetDisplay across runs, creating it and a sample box on first use and
 * flipping its enabled state on each run. Enabling loads an embedded map image whose red channel
 * codes each section and pre-builds one recolored bitmap per section. A mouse callback records the
 * cursor point and viewport and asks for a redraw. The foreground handler then hit-tests that
 * point against the map and draws the matching bitmap.
 */
using System;
using System.Drawing;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.Display;
using Rhino.Geometry;
using Command = Rhino.Commands.Command;
using Point = System.Drawing.Point;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestScreenWidgets : Command
  {
    public override string EnglishName => "TestScreenWidgets";

    ScreenWidgetDisplay _widgetDisplay;
    
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (_widgetDisplay == null)
      {
        _widgetDisplay = new ScreenWidgetDisplay();
        var bbox = new BoundingBox(0, 0, 0, 10, 10, 10);
        var box = new Box(bbox);
        doc.Objects.AddBox(box);
        doc.Views.Redraw();
      }
      _widgetDisplay.Enable(!_widgetDisplay.IsEnabled);
      doc.Views.Redraw();
      return Result.Success;
    }
  }

  class ScreenWidgetDisplay
  {
    bool _enabled;
    MouseHandler _mouse;
    Bitmap _mapBitmap;
    Point _mousePoint;
    Guid _viewportId;
    Point3d _location = new Point3d(10, 10, 0);
    float _size = 200;
    DisplayBitmap[] _displayBitmaps = new DisplayBitmap[10];

    /// <summary>
    /// Values 1 to 9 match the red-channel codes in the map image. None is used when the cursor is
    /// off the widget or over an uncoded pixel.
    /// </summary>
    enum HitSection
    {
      None = 0,
      PlusLeft,
      PlusUp,
      PlusRight,
      PlusDown,
      InfinityLeft,
      InfinityUp,
      InfinityRight,
      InfiniteDown,
      Center
    }

    public ScreenWidgetDisplay()
    {
      _mouse = new MouseHandler(OnMouseMove);
    }

    public bool IsEnabled => _enabled;

    public void Enable(bool on)
    {
      if (on == _enabled)
        return;

      if( on && _mapBitmap == null)
      {
        RhinoApp.WriteLine("Creating Images...");
        var asm = GetType().Assembly;
        var resourceNames = asm.GetManifestResourceNames();
        foreach(var name in resourceNames )
        {
          if(name.Contains("selprop.png"))
          {
            var stream = asm.GetManifestResourceStream(name);
            _mapBitmap = Image.FromStream(stream) as Bitmap;
            stream.Close();
            break;
          }
        }
        // Without the map resource the method returns before subscribing, so the display stays
        // disabled.
        if (_mapBitmap == null)
          return;

        var values = Enum.GetValues(typeof(HitSection));
        foreach (var v in values)
          GetDisplayBitmap((HitSection)v);
      }
      // The handler is attached or detached according to the old state. The early return above
      // guarantees that the state actually changes.
      if (_enabled)
        DisplayPipeline.DrawForeground -= DisplayPipeline_DrawForeground;
      else
        DisplayPipeline.DrawForeground += DisplayPipeline_DrawForeground;

      _enabled = on;
      _mouse.Enabled = _enabled;
    }

    void OnMouseMove(object sender, MouseCallbackEventArgs e)
    {
      _mousePoint = e.ViewportPoint;
      var id = e.View.ActiveViewportID;
      e.View.Document.Views.Redraw();
      _viewportId = id;
    }

    DisplayBitmap GetDisplayBitmap(HitSection section)
    {
      // Each section bitmap is built once and cached by its enum value. Pixels whose red equals
      // the section turn yellow if fully opaque and black otherwise. All other pixels become gray
      // from their green channel and keep their alpha, so None yields an all-gray image.
      if(_displayBitmaps[(int)section] == null && _mapBitmap!=null)
      {
        using (var bmp = new Bitmap(_mapBitmap.Width, _mapBitmap.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
        {
          for(int xi=0; xi<_mapBitmap.Width; xi++)
          {
            for(int yi=0; yi<_mapBitmap.Height; yi++)
            {
              var color = _mapBitmap.GetPixel(xi, yi);
              var r = color.R;
              if(r>0 && r==(int)section)
              {
                if (color.A == 255)
                  color = Color.Yellow;
                else
                  color = Color.Black;
              }
              else
              {
                color = Color.FromArgb(color.A, color.G, color.G, color.G);
              }
              bmp.SetPixel(xi, yi, color);
            }
          }
          _displayBitmaps[(int)section] = new DisplayBitmap(bmp);
        }
      }
      return _displayBitmaps[(int)section];
    }

    void DisplayPipeline_DrawForeground(object sender, DrawEventArgs e)
    {
      // Draws only in the viewport recorded by the last mouse move.
      if (_viewportId != e.Viewport.Id)
        return;

      HitSection section = HitSection.None;
      var screenPoint = e.Display.Viewport.WorldToClient(_location);
      if (Math.Abs(screenPoint.X - _mousePoint.X) < _size * 0.5 && Math.Abs(screenPoint.Y - _mousePoint.Y) < _size*0.5)
      {
        // Maps the cursor's offset from the widget's screen center into map pixels. With _size 200
        // and a 100-pixel-wide map, a cursor 50 pixels right of center gives (50 + 100) * 100 /
        // 200 = 75.
        var xi = (_mousePoint.X - screenPoint.X + _size * 0.5) * _mapBitmap.Width / _size;
        var yi = (_mousePoint.Y - screenPoint.Y + _size * 0.5) * _mapBitmap.Height / _size;
        var color = _mapBitmap.GetPixel((int)xi, (int)yi);
        var r = color.R;
        if (r > 0 && r <= 9)
          section = (HitSection)r;
      }
      var tintColor = Color.FromArgb(200, Color.White);
      var displayBitmap = GetDisplayBitmap(section);
      if(displayBitmap!=null)
        e.Display.DrawSprite(displayBitmap, _location, _size, tintColor, false);
    }

    private class MouseHandler : MouseCallback
    {
      EventHandler<MouseCallbackEventArgs> _handler;
      public MouseHandler(EventHandler<MouseCallbackEventArgs> handler)
      {
        _handler = handler;
      }

      protected override void OnMouseMove(MouseCallbackEventArgs e)
      {
        _handler(null, e);
        base.OnMouseMove(e);
      }
    }
  }
}
