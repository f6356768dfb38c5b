using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.Commands
{
  /// <summary>
  /// Picks mesh faces and takes the faces connected to them: with ExtractMeshPart the whole part
  /// reached across shared edges, else only across edges whose two faces meet within the document's
  /// angle tolerance. Mode says what is done with them: extract (the faces leave their mesh and become
  /// a new one), copy (a new mesh, the source stays) or select them.
  /// </summary>
  public abstract class ExtractConnectedMeshFacesCommand : Command
  {
    protected bool ExtractMeshPart { get; set; }

    protected virtual CommandMode Mode { get; set; }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var go = new GetObject();
      go.SetCommandPrompt(Mode == CommandMode.SelectFaces
        ? Localization.LocalizeString("Select mesh faces to select their connected faces", 2001)
        : Localization.LocalizeString("Select mesh faces to extract their connected faces", 2002));
      go.GeometryFilter = ObjectType.MeshFace;
      go.SubObjectSelect = true;

      GetResult rc;
      for (; ; )
      {
        go.ClearCommandOptions();
        // Extract and copy are offered as one toggle; the select mode has no options.
        var copy = new OptionToggle(Mode == CommandMode.CopyFaces, Localization.LocalizeCommandOptionValue("No", 2003), Localization.LocalizeCommandOptionValue("Yes", 2004));
        var copy_index = Mode == CommandMode.SelectFaces ? -1 : go.AddOptionToggle(Localization.LocalizeCommandOptionName("Copy", 2005), ref copy);
        rc = go.GetMultiple(1, 0);
        if (rc != GetResult.Option)
          break;
        if (go.Option().Index == copy_index)
          Mode = copy.CurrentValue ? CommandMode.CopyFaces : CommandMode.Extract;
      }
      if (rc != GetResult.Object)
        return go.CommandResult();
      // The picked faces are let go unless they are what this run selects.
      if (Mode != CommandMode.SelectFaces)
        doc.Objects.UnselectAll();

      foreach (var picks in go.Objects().GroupBy(r => r.ObjectId))
      {
        var rh_object = picks.First().Object();
        var mesh = picks.First().Mesh();
        if (rh_object == null || mesh == null)
          return Result.Failure;

        var faces = ConnectedFaces(doc, mesh, picks.Select(r => r.GeometryComponentIndex.Index));
        switch (Mode)
        {
          case CommandMode.SelectFaces:
            rh_object.Select(false);
            foreach (var face in faces)
              rh_object.SelectSubObject(new ComponentIndex(ComponentIndexType.MeshFace, face), true, true, true);
            break;
          case CommandMode.CopyFaces:
            doc.Objects.AddMesh(mesh.DuplicateMesh().Faces.ExtractFaces(faces), rh_object.Attributes);
            break;
          case CommandMode.Extract:
            var rest = mesh.DuplicateMesh();
            doc.Objects.AddMesh(rest.Faces.ExtractFaces(faces), rh_object.Attributes);
            // When the part is the whole mesh nothing is left behind.
            if (rest.Faces.Count > 0)
              doc.Objects.Replace(rh_object.Id, rest);
            else
              doc.Objects.Delete(rh_object.Id, true);
            break;
          default:
            return Result.Nothing;
        }
      }
      doc.Views.Redraw();
      return Result.Success;
    }

    /// <summary>The faces reached from the seed faces across shared topology edges, in ascending order.</summary>
    List<int> ConnectedFaces(RhinoDoc doc, Mesh mesh, IEnumerable<int> seeds)
    {
      if (!ExtractMeshPart && mesh.FaceNormals.Count != mesh.Faces.Count)
        mesh.FaceNormals.ComputeFaceNormals();
      var reached = new HashSet<int>(seeds);
      var stack = new Stack<int>(reached);
      while (stack.Count > 0)
      {
        var face = stack.Pop();
        foreach (var edge in mesh.TopologyEdges.GetEdgesForFace(face))
          foreach (var next in mesh.TopologyEdges.GetConnectedFaces(edge))
          {
            if (reached.Contains(next))
              continue;
            if (!ExtractMeshPart && Vector3d.VectorAngle(new Vector3d(mesh.FaceNormals[face]), new Vector3d(mesh.FaceNormals[next])) > doc.ModelAngleToleranceRadians)
              continue;
            reached.Add(next);
            stack.Push(next);
          }
      }
      return reached.OrderBy(f => f).ToList();
    }
  }
}
