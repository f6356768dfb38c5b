// Stand-in for the host's document render settings (Rhino.Render.RenderSettings, RhinoDoc.RenderSettings): kept with
// the document; only the transparent background is held.
namespace Rhino.Render
{
  public class RenderSettings
  {
    public bool TransparentBackground { get; set; }
  }
}

namespace Rhino
{
  public partial class RhinoDoc
  {
    Render.RenderSettings m_render_settings;
    public Render.RenderSettings RenderSettings => m_render_settings ?? (m_render_settings = new Render.RenderSettings());
  }
}
