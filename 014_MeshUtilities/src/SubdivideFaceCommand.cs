/*
 * Implements a command that subdivides picked mesh faces in place. The picks are narrowed to plain
 * faces for each object, and each object's mesh is subdivided through Utilities.SubdivideFaces and
 * checked for validity. It may also be snapped onto the objects listed in RetopoSettings. Only
 * after all of this are the results swapped into the document and the faces made from the picks
 * selected again. An object that fails at any stage is left unchanged and counted toward one
 * message at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace MeshUtilities
{
  public class SubdivideFaceCommand : Rhino.Commands.Command
  {
    /// <summary>
    /// The static Instance refers to the most recently constructed command object.
    /// </summary>
    public SubdivideFaceCommand()
    {
      _instance = this;
    }

    ///<summary>The only instance of the SubdivideFaceCommand command.</summary>
    public static SubdivideFaceCommand Instance
    {
      get { return _instance; }
    }


    public override string EnglishName
    {
      get { return MeshUtilitiesPlugIn.CommandNamePrefix + "SubdivideFace"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (!ELBETOLicenseCheck.CheckLicense())
      {
        return Result.Cancel;
      }

      MeshSubObjectSelection selection = null;
      // Anything other than a finished object pick, such as cancelling, ends the command with no
      // changes.
      if (GetResult.Object != Utilities.GetMeshFaces(doc, mode, "Select mesh faces to subdivide", ref selection, true, true))
      {
        return Result.Cancel;
      }

      var retopoComponentIndices = new Dictionary<Guid, List<int>>();
      foreach (var ki in selection.ObjectComponenIndices)
      {
        var id = ki.Key;
        if (Guid.Empty != id)
        {
          var mo = doc.Objects.FindId(id) as MeshObject;
          if (null != mo)
          {
            var mesh = mo.MeshGeometry;
            if (null != mesh)
            {
              foreach (var ci in ki.Value)
              {
                // Only face picks with an in-range index that belong to no ngon are kept, so picks
                // of faces inside an ngon are ignored.
                if (ci.ComponentIndexType == ComponentIndexType.MeshFace &&
                    0 <= ci.Index && ci.Index < mesh.Faces.Count &&
                    -1 == mesh.Ngons.NgonIndexFromFaceIndex(ci.Index))
                {
                  List<int> indices;
                  if (!retopoComponentIndices.TryGetValue(id, out indices))
                  {
                    indices = new List<int>();
                    retopoComponentIndices[id] = indices;
                  }
                  indices.Add(ci.Index);
                }
              }
            }
          }
        }
      }

      int failureCount = 0;
      var retopoMeshes = new Dictionary<Guid, Mesh>();
      var retopoNewFaceSelection = new Dictionary<Guid, List<int>>();
      foreach (var ki in retopoComponentIndices)
      {
        var indices = ki.Value;
        if (null != indices && 0 < indices.Count)
        {
          var mo = doc.Objects.FindId(ki.Key) as MeshObject;
          if (null != mo)
          {
            Mesh mesh;
            Dictionary<int, List<int>> outboundFaceMap;
            HashSet<int> newVertices;

            // On success, outboundFaceMap gives, for each input face, the output faces made from
            // it, and newVertices lists the vertices that were added.
            if (!Utilities.SubdivideFaces(mo.MeshGeometry, out mesh, indices, out outboundFaceMap, out newVertices))
            {
              ++failureCount;
            }
            else
            {
              var newFaceSelection = new List<int>();
              // The new selection is built from the faces produced for the picked faces only.
              foreach (var fi in indices)
              {
                List<int> outboundFaces;
                if (outboundFaceMap.TryGetValue(fi, out outboundFaces))
                {
                  newFaceSelection.AddRange(outboundFaces);
                }
              }

              string log;
              // An invalid result is counted as a failure and is never written back to the
              // document.
              if (!mesh.IsValidWithLog(out log))
              {
                ++failureCount;
              }
              else
              {
                if (RetopoSettings.Instance.RetopoSnapEnabled)
                {
                  List<GeometryBase> retopoGeometry = new List<GeometryBase>();
                  foreach (Guid retopoId in RetopoSettings.Instance.RetopoObjectIds)
                  {
                    var rhinoObject = doc.Objects.FindId(retopoId);
                    if (null != rhinoObject)
                    {
                      var geom = rhinoObject.Geometry;
                      if(null != geom)
                      {
                        retopoGeometry.Add(geom);
                      }
                    }
                  }

                  // Snapping works on topology vertices, so each new mesh vertex is converted to
                  // its topology vertex. The HashSet merges mesh vertices that share one topology
                  // vertex.
                  var topologyVertices = new HashSet<int>();
                  foreach (int vi in newVertices)
                  {
                    topologyVertices.Add(mesh.TopologyVertices.TopologyVertexIndex(vi));
                  }

                  var offset = RetopoSettings.Instance.RetopoOffset;
                  string error;
                  if (!Utilities.RetopoSnap(mesh, topologyVertices, retopoGeometry, offset, out error))
                  {
                    RhinoApp.WriteLine("Auto pull failed: {0}", error);
                    ++failureCount;
                    // The continue skips storing this mesh, so a failed snap leaves the original
                    // object in place.
                    continue;
                  }
                }
                retopoMeshes[ki.Key] = mesh;
                retopoNewFaceSelection[ki.Key] = newFaceSelection;
              }
            }
          }
        }
      }

      // The document is changed only here, after every object has been processed.
      foreach (var ki in retopoMeshes)
      {
        if (doc.Objects.Replace(ki.Key, ki.Value))
        {
          MeshObject mo = doc.Objects.FindId(ki.Key) as MeshObject;
          if (null != mo)
          {
            foreach (var fi in retopoNewFaceSelection[ki.Key])
            {
              // The replaced object is looked up again by id, and each face made from a pick is
              // selected on it.
              mo.SelectSubObject(new ComponentIndex(ComponentIndexType.MeshFace, fi), true, true, true);
            }
          }
        }
        else
        {
          ++failureCount;
        }
      }

      if (0 < failureCount)
      {
        RhinoApp.WriteLine("Failed {0} object(s)", failureCount);
      }
      doc.Views.Redraw();
      // Success is returned even when some objects failed; those failures are only reported in the
      // message above.
      return Result.Success;
    }

    #region member variables
    private static SubdivideFaceCommand _instance;
    #endregion
  }
}
