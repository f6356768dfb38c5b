/*
 * Evaluates points on a path along two mesh edges that share a vertex. The constructor finds the
 * shared vertex and the two outer vertices once. Evaluate blends a polyline through them with a
 * Bezier curve built from them.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Geometry.Collections;

namespace MeshUtilities
{
  class TwoEdgeCurve
  {
    IGeometry _mesh;
    int _ei0;
    int _ei1;

    int _tvi0;
    int _tviM;
    int _tvi1;

    Point3d _pt0;
    Point3d _ptM;
    Point3d _pt1;

    bool _proportional;

    public TwoEdgeCurve(IGeometry mesh, int ei0, int ei1, bool proportional)
    {
      _mesh = mesh;
      _ei0 = ei0;
      _ei1 = ei1;
      _proportional = proportional;

      _tviM = Utilities.CommonTopVertexIndex(_mesh, _ei0, _ei1);
      _tvi0 = Utilities.OtherTopVertexIndex(_mesh, _ei0, _tviM);
      _tvi1 = Utilities.OtherTopVertexIndex(_mesh, _ei1, _tviM);

      _pt0 = Utilities.TopVertexPoint(_mesh, _tvi0);
      _ptM = Utilities.TopVertexPoint(_mesh, _tviM);
      _pt1 = Utilities.TopVertexPoint(_mesh, _tvi1);
    }

    public Point3d Evaluate(double parameter, double smoothness)
    {
      double t = 0.5;

      if ( _proportional)
      {
        // Here the parameter runs from -1 to 1: -1 gives the first outer vertex, 0 the shared one,
        // 1 the second.
        t = 0.5 * (1.0 + parameter);
      }
      else
      {
        // Here the parameter is a signed distance from the shared vertex; with that side 4 long,
        // -2 gives t = 0.25.
        double distToRef = _ptM.DistanceTo(parameter <= 0 ? _pt0 : _pt1);
        if (distToRef > 0)
          t = 0.5 * (1.0 + parameter / distToRef);
      }

      if (t > 1)
        t = 1;
      if (t < 0)
        t = 0;

      // The two-segment polyline has domain 0 to 2, hence t*2.
      Point3d pl = (new PolylineCurve(new Point3d[] { _pt0, _ptM, _pt1 })).PointAt( (t*2));
      
      NurbsCurve cv = BezierCurve.CreateLoftedBezier(new List<Point3d>() { _pt0, _ptM, _pt1 }).ToNurbsCurve();
      double cpar;
      if(!cv.ClosestPoint(pl, out cpar) )
        throw new InvalidOperationException("Something wrong with the smooth 2 edge curve");
      Point3d pc = cv.PointAt(cpar);
      // Smoothness 0 returns the polyline point, and 1 returns the closest point on the Bezier.
      return smoothness * pc + (1.0 - smoothness) * pl;
    }
  }
}
