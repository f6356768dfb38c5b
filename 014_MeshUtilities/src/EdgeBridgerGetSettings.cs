/*
 * A point getter that previews an EdgeBridger as the cursor moves: each dynamic draw reruns the
 * bridger and draws its mesh wires, control points and end polylines with arrowheads. Segments and
 * Smoothness forward changed values to the bridger, while JoinOutput and WeldAngleDeg are only
 * stored for the caller.
 */
using System;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;

namespace MeshUtilities
{
  class EdgeBridgerGetSettings : GetPoint
  {
    EdgeBridger _edgeBridger;
    int _segments;
    double _smoothness;

    public EdgeBridgerGetSettings(EdgeBridger edgeBridger, bool joinOuput, double weldAngleDeg)
    {
      // The bridger must be assigned before Segments and Smoothness are set below, because their
      // setters forward only when it is non-null.
      _edgeBridger = edgeBridger ??
        // shouldn't happen. Have this here to prevent nullity warnings
        throw new ArgumentNullException("Null EdgeBridger passed in");
      Segments = edgeBridger.Segments;
      Smoothness = edgeBridger.Smoothness;
      JoinOutput = joinOuput;
      WeldAngleDeg = weldAngleDeg;
      // Control points become snap points, which the command's point osnap lets the cursor land
      // on.
      AddSnapPoints(edgeBridger.ControlPoints.ToArray());
    }

    protected override void OnMouseMove(GetPointMouseEventArgs e)
    {
      base.OnMouseMove(e);
    }

    protected override void OnDynamicDraw(GetPointDrawEventArgs e)
    {
      // Process runs on every redraw so the preview follows the latest Segments and Smoothness.
      _edgeBridger.Process();
      Mesh mesh = Geometry.GetMesh(_edgeBridger.BridgeMesh);
      if (mesh != null)
        e.Display.DrawMeshWires(mesh, Rhino.ApplicationSettings.AppearanceSettings.DefaultObjectColor);
      foreach (Point3d p in _edgeBridger.ControlPoints)
        e.Display.DrawPoint(p, System.Drawing.Color.AliceBlue);
      foreach (var pl in _edgeBridger.OrientedEndPolylines)
      {
        e.Display.DrawPolyline(pl, System.Drawing.Color.AliceBlue);
        // The arrowhead sits at the polyline's end, pointing along its tangent at parameter 1.0,
        // to show each end's direction.
        e.Display.DrawArrowHead(pl.Last, pl.TangentAt(1.0), System.Drawing.Color.AliceBlue, 18, 0.0);
      }
    }

    public int Segments { get { return _segments; }
      // The value is forwarded only when it changes, so reassigning the same value on every prompt
      // leaves the bridger untouched.
      set { if( _segments != value)
        {
          if (_edgeBridger != null)
            _edgeBridger.Segments = value;
          _segments = value;
        } } }

    public double Smoothness
    {
      get { return _smoothness; }
      set { if (_smoothness != value)
        {
          if(_edgeBridger != null)
            _edgeBridger.Smoothness = value;
          _smoothness = value;
        } } }

    public bool JoinOutput { get; set; }
    public double WeldAngleDeg { get; set; }
  }
}
