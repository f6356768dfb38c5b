/*
 * Scripts the drawing commands in their dash forms, typing every option and point, then checks the
 * curves, solids and meshes against sizes worked out by hand. PointComparer compares points within
 * 1e-6.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using static CommandsTests;

public class DrawingTests
{
  [Fact]
  public void ArcAndCircleAddExactOrDeformableCurvesAndRememberTheirSize()
  {
    // Center 1,1,0, start 4,1,0 and a 90 degree sweep: radius 3, ending counter-clockwise at
    // 1,4,0.
    var arc = ((ArcCurve)Run("_-Arc 1,1,0 4,1,0 90").Single().Geometry).Arc;
    Assert.Equal(3, arc.Radius, 9);
    Assert.Equal(Math.PI / 2, arc.AngleRadians, 9);
    Assert.True(arc.EndPoint.DistanceTo(new Point3d(1, 4, 0)) < 1e-9);

    var circle = (ArcCurve)Run("_-Circle 0,0,0 Diameter=Yes 10").Single().Geometry;
    Assert.True(circle.IsCompleteCircle);
    Assert.Equal(5, circle.Radius, 9);
    // Enter takes the size remembered from the last circle (a diameter of 10).
    Assert.Equal(5, ((ArcCurve)Run("_-Circle 0,0,0 Enter").Single().Geometry).Radius, 9);
    // Radius 2 gives a length of 4π, compared only to one decimal place for the 8-point degree-3
    // curve.
    var deformable = (NurbsCurve)Run("_-Circle Deformable=Yes PointCount=8 Degree=3 Diameter=No 0,0,0 2").Single().Geometry;
    Assert.Equal(8, deformable.Points.Count);
    Assert.Equal(3, deformable.Degree);
    Assert.Equal(4 * Math.PI, deformable.GetLength(), 1);
  }

  [Fact]
  public void ConeIsABrepAndCylinderAnExtrusionUpTheZAxis()
  {
    var brep = (Brep)Run("_-Cone 0,0,0 2 5").Single().Geometry;
    // The side and the cap.
    Assert.Equal(2, brep.FaceCount);
    var cone = brep.GetBoundingBox(true);
    Assert.Equal(new Point3d(-2, -2, 0), cone.Min, new PointComparer());
    Assert.Equal(new Point3d(2, 2, 5), cone.Max, new PointComparer());
    // BothSides=Yes runs the height of 4 both ways from the base, so the box spans Z from -4 to 4.
    var cylinder = Run("_-Cylinder BothSides=Yes 10,0,0 1 4").Single();
    Assert.Equal(ObjectType.Extrusion, cylinder.ObjectType);
    var box = cylinder.Geometry.GetBoundingBox(true);
    Assert.Equal(-4, box.Min.Z, 6);
    Assert.Equal(4, box.Max.Z, 6);
  }

  [Fact]
  public void MeshPlaneMakesAGridOfTheCounts()
  {
    // 3 by 2 faces need 4 by 3 vertices: 6 faces and 12 vertices.
    var mesh = (Mesh)Run("_-MeshPlane XFaces=3 YFaces=2 0,0,0 6,4,0").Single().Geometry;
    Assert.Equal(6, mesh.Faces.Count);
    Assert.Equal(12, mesh.Vertices.Count);
    Assert.Equal(new Point3d(6, 4, 0), new BoundingBox(mesh.Vertices.Select(v => new Point3d(v))).Max, new PointComparer());
  }

  [Fact]
  public void ReducePolylineDropsPointsWithinTheToleranceAndFailsWhenNothingGoes()
  {
    // The middle point lies 0.01 off the chord from 0,0,0 to 2,0,0, within the 0.1 tolerance, so
    // it is dropped and 3 points remain.
    var id = Doc.Objects.AddPolyline(new[] { new Point3d(0, 0, 0), new Point3d(1, 0.01, 0), new Point3d(2, 0, 0), new Point3d(2, 5, 0) });
    RhinoApp.RunScript($"_SelNone _-ReducePolyline <{id}> Enter 0.1", false);
    var reduced = (PolylineCurve)Doc.Objects.FindId(id).Geometry;
    Assert.Equal(3, reduced.PointCount);
    // The reduced polyline has no point left to drop, so this run adds no object.
    Assert.Empty(Run($"_SelNone _-ReducePolyline <{id}> Enter 0.1"));
    Assert.Single(Run($"_SelNone _-ReducePolyline Copy=Yes <{Doc.Objects.AddPolyline(new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(2, 0, 0) })}> Enter 0.1"));
  }
}

class PointComparer : System.Collections.Generic.IEqualityComparer<Point3d>
{
  /// <summary>
  /// GetHashCode is constant so points equal within tolerance always land in the same hash bucket.
  /// </summary>
  public bool Equals(Point3d a, Point3d b) => a.DistanceTo(b) < 1e-6;
  public int GetHashCode(Point3d p) => 0;
}
