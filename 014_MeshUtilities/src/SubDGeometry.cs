/*
 * Adapts a SubD to the IGeometry interface so the editing tools can read its topology, faces and
 * ngons and write results back. Each topology, face, ngon and normal property returns a new
 * wrapper over the current SubD. Mesh builds a new limit-surface mesh on each access. Component
 * types map to SubD edge, face and vertex types, while ngons report InvalidType.
 */
using System;
using Rhino.Geometry;
using Rhino;
using Rhino.DocObjects;

namespace MeshUtilities
{
  class SubDGeometry : IGeometry
  {
    public SubD SubD { get; set; }
    public SubDGeometry(SubD subD)
    {
      SubD = subD;
    }

    public ITopologyEdges TopologyEdges
    {
      get { return new SubDTopologyEdges(SubD); }
    }
    public ITopologyVertices TopologyVertices
    {
      get { return new SubDTopologyVertexList(SubD); }
    }
    public IFaceList Faces
    {
      // The face list receives this adapter rather than the SubD, unlike the other wrappers.
      get { return new SubDFaceList(this); }
    }
    public INgonList Ngons
    {
      get { return new SubDNgonList(SubD); }
    }

    public IFaceNormalList FaceNormals
    {
      get { return new SubDFaceNormalList(SubD); }
    }

    public Point3d VertexPoint(int vertexId)
    {
      return VertexById(vertexId).Location;
    }

    public ComponentIndex EdgeComponentIndex(int edgeId)
    {
      return new ComponentIndex(ComponentIndexType.SubdEdge, edgeId);
    }
    public ComponentIndexType EdgeComponentIndexType
    {
      get { return ComponentIndexType.SubdEdge; }
    }
    public ComponentIndexType FaceComponentIndexType
    {
      get { return ComponentIndexType.SubdFace; }
    }
    public ComponentIndexType TopologyVertexComponentIndexType
    {
      get { return ComponentIndexType.SubdVertex; }
    }
    public ComponentIndexType NgonComponentIndexType
    {
      get { return ComponentIndexType.InvalidType; }
    }

    public Mesh Mesh
    {
      // The density 1 limit mesh is rebuilt on every access, so each read repeats the work.
      get { return SubD.ToLimitSurfaceMesh(1); }
    }

    internal SubDFacePtr FaceById(int faceId)
    {
      // The lookup is accepted only when its Id matches the request; any other id throws
      // ArgumentException.
      SubDFacePtr face = SubDFacePtr.FromSubDAndId(SubD, faceId);
      if (face.Id == faceId)
        return face;
      throw new ArgumentException("Invalid face id");
    }
    internal SubDVertexPtr VertexById(int vertexId)
    {
      SubDVertexPtr vertex = SubD.Vertices.Find(vertexId);
      // As with faces, a lookup whose Id differs from the request throws.
      if (vertex.Id == vertexId)
        return vertex;
      throw new ArgumentException("Invalid vertex id");
    }
    public IGeometry Duplicate()
    {
      // The SubD is duplicated, so changes to the copy leave this adapter's SubD as it is.
      return new SubDGeometry(SubD.Duplicate() as SubD);
    }
    public bool IsValidWithLog(out string log)
    {
      return SubD.IsValidWithLog(out log);
    }
    public bool ReplaceObject(RhinoDoc doc, Guid objectId)
    {
      // Replaces the document object's geometry with this SubD.
      return doc.Objects.Replace(new ObjRef(objectId), SubD);
    }
    public void SetAsDisplayOverride(RhinoDoc doc, Guid objectId)
    {
      var rhinoObject = doc.Objects.FindId(objectId);
      if (rhinoObject != null)
      {
        // Only SubD objects get the override; a redraw follows so it shows at once, while
        // ClearDisplayOverride does not redraw.
        var subDObject = rhinoObject as SubDObject;
        if (subDObject != null)
        {
          subDObject.SetSubDDisplayOverride(SubD);
          doc.Views.Redraw();
        }
      }
    }
    public void ClearDisplayOverride(RhinoDoc doc, Guid objectId)
    {
      var rhinoObject = doc.Objects.FindId(objectId);
      if (rhinoObject != null)
      {
        var subDObject = rhinoObject as SubDObject;
        if (subDObject != null)
        {
          subDObject.ClearSubDDisplayOverride();
        }
      }
    }
  }
}
