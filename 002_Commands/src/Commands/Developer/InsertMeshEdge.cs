/*
 * Splits a selected quad mesh face into two triangles along its A–C diagonal and writes the
 * changed mesh back to the document object. Triangle faces are refused.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class InsertMeshEdge : Command
  {
    public override string EnglishName => "TestInsertMeshEdge";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var go = new GetObject();
      go.SetCommandPrompt("Select a mesh face");
      // Sub-object selection with a mesh-face filter makes the picked component index a face index
      // rather than an object-level pick.
      go.SubObjectSelect = true;
      go.GeometryFilter = ObjectType.MeshFace;
      go.Get();
      if (go.CommandResult() != Result.Success)
        return go.CommandResult();

      var obj = go.Object(0);
      var meshFaceIndex = obj.GeometryComponentIndex.Index;
      var meshId = obj.ObjectId;
      var mesh = obj.Mesh();
      var verts = mesh.Vertices;
      var face = mesh.Faces[meshFaceIndex];
      if (face.IsTriangle)
      {
        RhinoApp.WriteLine("Got a tri face");
        return Result.Failure;
      }
      // it's a quad face

      RhinoApp.WriteLine("Got a quad face");
      // Quad A,B,C,D becomes triangles A,B,C and A,C,D. The new faces are added at the end of the
      // face list, so meshFaceIndex still names the quad when it is deleted below.
      mesh.Faces.AddFace(face.A, face.B, face.C);
      mesh.Faces.AddFace(face.A, face.C, face.D);

      List<int> deleteFaces = new List<int> { meshFaceIndex };
      Line ac = new Line(verts[0], verts[2]);
      Line bd = new Line(verts[1], verts[3]);

      mesh.Faces.DeleteFaces(deleteFaces);

      // The normals are recomputed for the new triangles, and Compact tidies the mesh before it
      // replaces the object's geometry by id.
      mesh.Normals.ComputeNormals(); // finally recompute the normals. such a pain we have to do this.
      mesh.Compact();

      doc.Objects.Replace(meshId, mesh);
      doc.Views.Redraw();
      RhinoApp.WriteLine("Oh, Hello Rhino");
      return Result.Success;
    }
  }
}
