/*
 * Runs the scripted Silhouette command on a box mesh and on a block instance of that mesh moved 20
 * along x, then on a two-face roof with internal edges on. Each returned object's geometry is read
 * as a curve.
 */
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using static CommandsTests;

public class SilhouetteTests
{
  [Fact]
  public void SilhouettesOfAMeshAndABlockInstanceSeenFromTopAreAddedSelected()
  {
    var mesh = (Mesh)Run("_-MeshBox XFaces=1 YFaces=1 ZFaces=1 0,0,0 10,10,0 5").Single().Geometry;
    // Appending the current definition count keeps the name apart from definitions already in the
    // document.
    var block = Doc.InstanceDefinitions.Add("SilhouetteBlock" + Doc.InstanceDefinitions.Count, "", Point3d.Origin, new GeometryBase[] { mesh }, new[] { new ObjectAttributes() });
    var instance = Doc.Objects.AddInstanceObject(block, Transform.Translation(20, 0, 0), null);
    Doc.Objects.UnselectAll();
    var curves = Run($"_-Silhouette InternalEdges=No {Doc.Objects.Last(o => o is MeshObject).Id} {instance} Enter").Select(o => (Curve)o.Geometry).ToList();
    // The top view sees each box's top square: four edges at the top, around the block's copy as well.
    Assert.Equal(8, curves.Count);
    Assert.All(curves, c => Assert.Equal(5, c.PointAtStart.Z));
    // The instance sits 20 along x while the mesh spans 0 to 10, so exactly the copy's four edges
    // have both ends at x of 20 or more.
    Assert.Equal(4, curves.Count(c => c.PointAtStart.X >= 20 && c.PointAtEnd.X >= 20));
    // In RhinoCommon, 2 from IsSelected means the whole object is persistently selected.
    Assert.All(Doc.Objects.Where(o => curves.Contains(o.Geometry)), o => Assert.Equal(2, o.IsSelected(false)));
    // Eight edges of length 10 total 80, which divided by 10 is compared to 8 at six decimals.
    Assert.Equal(8, curves.Sum(c => c.GetLength()) / 10, 6);
    // A roof of two faces: its ridge is an internal crease.
    var roof = new Mesh();
    roof.Vertices.Add(0, 0, 0); roof.Vertices.Add(10, 0, 0); roof.Vertices.Add(10, 5, 3);
    roof.Vertices.Add(0, 5, 3); roof.Vertices.Add(0, 10, 0); roof.Vertices.Add(10, 10, 0);
    roof.Faces.AddFace(0, 1, 2, 3); roof.Faces.AddFace(3, 2, 5, 4);
    var edges = Run($"_-Silhouette InternalEdges=Yes {Doc.Objects.AddMesh(roof)} Enter").Select(o => (Curve)o.Geometry).ToList();
    // The two quads share one edge: six boundary edges plus that shared ridge make seven.
    Assert.Equal(7, edges.Count);
    // Only the ridge, from vertex 3 to vertex 2, has both ends at height 3.
    Assert.Single(edges, c => c.PointAtStart.Z == 3 && c.PointAtEnd.Z == 3);
  }
}
