/*
 * Command that, for each mesh object with a sub-object selection, gathers the topology vertices
 * touched by the selected vertices, edges and faces, pulls them onto the stored retopo target
 * objects at the stored offset with Utilities.RetopoSnap, and puts the modified copy into the
 * document. Targets come only from RetopoSettings.Instance.RetopoObjectIds, so an empty id list
 * gives no targets, unlike RetopoAccess.RetopoObjects.
 */
namespace MeshUtilities
{
  using System.Collections.Generic;
  using Rhino;
  using Rhino.Commands;
  using Rhino.DocObjects;
  using Rhino.Geometry;

  public class RetopoUpdateCommand : Rhino.Commands.Command
  {
      // you must never create an instance of this class
      public RetopoUpdateCommand()
      {
        // Stores the constructed command so Instance returns it.
        _instance = this;
      }

      // the single instance of this command
      private static RetopoUpdateCommand _instance;
      public static RetopoUpdateCommand Instance
      {
          get { return _instance; }
      }

      ///<summary>The command name as it appears on the Rhino command line.</summary>
      public override string EnglishName
      {
        get { return MeshUtilitiesPlugIn.CommandNamePrefix + "AutoPullUpdate"; }
      }

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        // A failed license check ends the command before any mesh is touched.
        if (!ELBETOLicenseCheck.CheckLicense())
          return Result.Cancel;

        // loop through the mesh objects in the document
        foreach (MeshObject mo in doc.Objects.GetObjectsByType<MeshObject>())
        {
          if (mo == null)
            continue;
          Mesh mesh = mo.MeshGeometry;
          if (mesh == null)
            continue;
          // Meshes without a sub-object selection are skipped.
          ComponentIndex[] subObjsIndexes = mo.GetSelectedSubObjects();
          if (subObjsIndexes == null)
            continue;

          // duplicate the mesh for processing
          Mesh newMesh = mesh.DuplicateMesh();
          // generate list of pulled vertices
          List<int> pulledVertices = new List<int>();
          foreach (ComponentIndex subObjsIndex in subObjsIndexes)
          {
            // pulledVertices holds topology vertex indices, so each branch below converts its
            // component into that index space.
            if (subObjsIndex.ComponentIndexType == ComponentIndexType.MeshTopologyVertex) // valid; take as is
            {
              Utilities.AddIfNotIncluded(pulledVertices, subObjsIndex.Index);
            }
            else if (subObjsIndex.ComponentIndexType == ComponentIndexType.MeshVertex)
            {
              // A mesh vertex maps to its topology vertex, so mesh vertices sharing one topology
              // vertex give the same index.
              int topologyVertexIndex = mesh.TopologyVertices.TopologyVertexIndex(subObjsIndex.Index);
              Utilities.AddIfNotIncluded(pulledVertices, topologyVertexIndex);
            }
            else if (subObjsIndex.ComponentIndexType == ComponentIndexType.MeshTopologyEdge)
            {
              // An edge contributes both of its end topology vertices.
              IndexPair vertexIndexPair = mesh.TopologyEdges.GetTopologyVertices(subObjsIndex.Index);
              Utilities.AddIfNotIncluded(pulledVertices, vertexIndexPair[0]);
              Utilities.AddIfNotIncluded(pulledVertices, vertexIndexPair[1]);
            }
            else if (subObjsIndex.ComponentIndexType == ComponentIndexType.MeshFace)
            {
              int[] topologicalVertices = mesh.Faces.GetTopologicalVertices(subObjsIndex.Index);
              foreach (int topologicalVertex in topologicalVertices)
                Utilities.AddIfNotIncluded(pulledVertices, topologicalVertex);
            }
            else
            {
              // Any other component type throws, which ends the command; meshes handled earlier in
              // the loop have already been replaced.
              throw new System.NotImplementedException(this.EnglishName + ": unsupported sub-object type");
            }
          }

          // note: RetopoSnapEnabled is deliberately not checked here as the user might still want to update after manually disabling snapping

          // generate list of geometry to target
          List<GeometryBase> targetGeometry = new List<GeometryBase>();
          // Rebuilt for each mesh object; ids whose object is gone or has no geometry are skipped.
          foreach (System.Guid targetId in RetopoSettings.Instance.RetopoObjectIds)
          {
            RhinoObject targetRhinoObject = doc.Objects.FindId(targetId);
            if (targetRhinoObject != null)
            {
              GeometryBase targetGeom = targetRhinoObject.Geometry;
              if (targetGeom != null)
              {
                targetGeometry.Add(targetGeom);
              }
            }
          }

          double offset = RetopoSettings.Instance.RetopoOffset;

          string error;
          Utilities.RetopoSnap(newMesh, pulledVertices, targetGeometry, offset, out error);
          // The processed copy replaces the object's geometry under the same id.
          doc.Objects.Replace(mo.Id, newMesh);
        }

        // One redraw after all meshes are processed.
        doc.Views.Redraw();

        return Result.Success;
      }
   }
}
