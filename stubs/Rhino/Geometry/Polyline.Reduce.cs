// Stand-in for the host's polyline reduction and polyline curves (Rhino.Geometry.Polyline.ReduceSegments,
// Curve.TryGetPolyline, ObjectTable.Replace with a polyline): points within the tolerance of the chord of their
// neighbours are dropped (Douglas-Peucker); a curve is a polyline when it is one, or a line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class Polyline
  {
    /// <summary>Removes the points the tolerance allows; returns how many segments went.</summary>
    public int ReduceSegments(double tolerance)
    {
      if (Count < 3) return 0;
      var keep = new bool[Count];
      keep[0] = keep[Count - 1] = true;
      void Mark(int a, int b)
      {
        if (b <= a + 1) return;
        var chord = new Line(this[a], this[b]);
        int worst = -1;
        double max = -1;
        for (var i = a + 1; i < b; i++)
        {
          var d = this[i].DistanceTo(chord.ClosestPoint(this[i], true));
          if (d > max) { max = d; worst = i; }
        }
        if (max <= tolerance) return;
        keep[worst] = true;
        Mark(a, worst);
        Mark(worst, b);
      }
      Mark(0, Count - 1);
      var kept = this.Where((p, i) => keep[i]).ToList();
      var removed = Count - kept.Count;
      Clear();
      AddRange(kept);
      return removed;
    }
  }

  public abstract partial class Curve
  {
    public bool TryGetPolyline(out Polyline polyline)
    {
      switch (this)
      {
        case PolylineCurve p: polyline = new Polyline(Enumerable.Range(0, p.PointCount).Select(p.Point)); return true;
        case LineCurve l: polyline = new Polyline(new[] { l.Line.From, l.Line.To }); return true;
      }
      polyline = null;
      return false;
    }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public bool Replace(Guid objectId, Geometry.Polyline polyline) => Replace(objectId, new Geometry.PolylineCurve(polyline));
    public bool Replace(Guid objectId, Geometry.Curve curve) => Replace(objectId, (Geometry.GeometryBase)curve);
  }
}

namespace Rhino.UI
{
  public static partial class LOC
  {
    public static string CON(string english) => english;
    public static string COV(string english) => english;
  }
}
