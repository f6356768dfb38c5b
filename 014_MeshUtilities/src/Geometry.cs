/*
 * Wraps Rhino objects in the IGeometry abstraction and supplies the component-type filters that
 * the selection code uses to recognise mesh edges and vertices. Only mesh geometry is wrapped.
 * FromObject yields null for anything else, and the edge-ring and loop getters treat a null result
 * as a rejected candidate.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace MeshUtilities
{
  internal class Geometry
  {
    /// <summary>
    /// Each filter property builds a new array on every access, so callers cannot alter a shared
    /// list.
    /// </summary>
    public static IEnumerable<ComponentIndexType> EdgeComponentIndexTypeFilters
    {
      get { return new ComponentIndexType[] { ComponentIndexType.MeshTopologyEdge }; }
    }

    public static IEnumerable<ComponentIndexType> VertexComponentIndexTypeFilters
    {
      get { return new ComponentIndexType[] { ComponentIndexType.MeshTopologyVertex }; }
    }

    public static IEnumerable<ComponentIndexType> EdgeAndVertexComponentIndexTypeFilters
    {
      get { return new ComponentIndexType[] { ComponentIndexType.MeshTopologyVertex, ComponentIndexType.MeshTopologyEdge }; }
    }

    public static IGeometry FromObject(RhinoObject rhinoObject)
    {
      if (null == rhinoObject) { return null; }
      Mesh mesh = rhinoObject.Geometry as Mesh;
      if ( null != mesh) { return new MeshGeometry(mesh); }
      return null;
    }

    public static bool IsMesh(IGeometry geometry)
    {
      if ( geometry is MeshGeometry) { return true; }
      return false;
    }

    public static Mesh GetMesh(IGeometry geometry)
    {
      MeshGeometry meshGeom = geometry as MeshGeometry;
      if( null != meshGeom ) { return meshGeom.Mesh; }
      return null;
    }
  }
}
