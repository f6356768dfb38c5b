/*
 * Adapts a Rhino Mesh to the IGeometry interface that the tools here work through; for example,
 * the face orienting code reads faces, topology edges, face normals and vertex normals through it.
 * Topology edges, faces, topology vertices and ngons get wrappers that are created on first use
 * and then reused. Face normals, vertex normals and vertices get a new wrapper on each read. Every
 * wrapper forwards to the same Mesh object, so a change made through one is visible through the
 * others.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino;

namespace MeshUtilities
{
    internal class MeshGeometry:IGeometry
    {
        public Mesh Mesh { get; set; }

        /// <summary>
        /// The cached wrappers start as null and are built lazily by their properties; if Mesh is
        /// replaced later, any wrapper already built still points at the earlier mesh.
        /// </summary>
        public MeshGeometry(Mesh mesh)
        {
            this.Mesh = mesh;
            this._meshTopologyEdges = null;
            this._meshTopologyVertexList = null;
            this._meshFaceList = null;
            this._meshNgonList = null;
        }

        MeshTopologyEdges _meshTopologyEdges;
        public ITopologyEdges TopologyEdges
        {
            get
            {
                if( _meshTopologyEdges == null)
                {
                    _meshTopologyEdges = new MeshTopologyEdges(Mesh);
                }
                return _meshTopologyEdges;
            }
        }

        MeshFaceList _meshFaceList;
        public IFaceList Faces
        {
            get
            {
                if( _meshFaceList == null)
                {
                    _meshFaceList = new MeshFaceList(Mesh);
                }
                return _meshFaceList;
             }
        }
        MeshTopologyVertexList _meshTopologyVertexList;
        public ITopologyVertices TopologyVertices
        {
            get
            {
                if( _meshTopologyVertexList == null)
                {
                    _meshTopologyVertexList = new MeshTopologyVertexList(Mesh);
                }
                return _meshTopologyVertexList;
            }
        }

        MeshNgonList _meshNgonList;
        public INgonList Ngons
        {
            get
            {
                if( _meshNgonList == null)
                {
                    _meshNgonList = new MeshNgonList(Mesh);
                }
                return _meshNgonList;
            }
        }
        public IFaceNormalList FaceNormals
        {
            get
            {
                return new MeshFaceNormalList(Mesh);
            }
        }
        public Point3d VertexPoint(int vertexIndex)
        {
            return Utilities.VertexPoint(Mesh, vertexIndex);
        }
        
        /// <summary>
        /// Only builds the index value; edgeId is not checked against the mesh's topology edges.
        /// </summary>
        public ComponentIndex EdgeComponentIndex(int edgeId)
        {
            return new ComponentIndex(ComponentIndexType.MeshTopologyEdge, edgeId);
        }
        public IGeometry Duplicate()
        {
            // Wraps a copy of the mesh, so edits made through the result leave this geometry
            // unchanged.
            return new MeshGeometry(Mesh.DuplicateMesh());
        }

        public bool IsValidWithLog(out string log)
        {
            return Mesh.IsValidWithLog(out log);
        }

        public bool ReplaceObject(RhinoDoc doc, System.Guid objectId)
        {
            return doc.Objects.Replace(objectId, Mesh);
        }
        
        public Guid AddObject(RhinoDoc doc)
        {
            return doc.Objects.Add(Mesh);
        }

        public void SetAsDisplayOverride(RhinoDoc doc, Guid objectId)
        {
        }

        public void ClearDisplayOverride(RhinoDoc doc, Guid objectId)
        {
        }
        
        public IGeometry NewEmpty()
        {
            return new MeshGeometry(new Mesh());
        }
        
        public void Append(IGeometry geometry)
        {
            // Only another MeshGeometry can be appended. Because the variable's static type is
            // MeshGeometry, the call below resolves to the internal overload rather than calling
            // this method again.
            MeshGeometry meshGeometry = geometry as MeshGeometry;
            if (meshGeometry != null)
            {
                Append(meshGeometry);
            }
            else
            {
                throw new ArgumentException("Invalid geometry type passed to MeshGeometry::Append");
            }
        }

        internal void Append(MeshGeometry meshGeometry)
        {
            this.Mesh.Append(meshGeometry.Mesh);
        }

        public void RebuildNormals()
        {
            Mesh.RebuildNormals();
        }

        /// <summary>
        /// Adds one quad per grid cell, giving (uSize - 1) * (vSize - 1) faces, and reports in
        /// addedVertexIds the vertices placed on interior u columns.
        /// </summary>
        public void AddQuadGrid(Point3d[,] pts, out HashSet<int> addedVertexIds)
        {
            int uSize = pts.GetLength(0);
            int vSize = pts.GetLength(1);
            if (uSize < 2 || vSize < 2)
            {
                throw new System.ArgumentException("AddQuadGrid: At least 2 points needed in each direction");
            }

            int faceWidth = uSize - 1;
            int faceHeight = vSize - 1;

            addedVertexIds = new HashSet<int>();

            for (int v = 0; v < faceHeight; v++)
            {
                for (int u = 0; u < faceWidth; u++)
                {
                    // Every cell adds four new vertices, so neighbouring quads share no vertex
                    // indices; the corners are ordered (u,v), (u,v+1), (u+1,v+1), (u+1,v).
                    int vi0 = Vertices.Add(pts[u, v]);
                    int vi1 = Vertices.Add(pts[u, v + 1]);
                    int vi2 = Vertices.Add(pts[u + 1, v + 1]);
                    int vi3 = Vertices.Add(pts[u + 1, v]);

                    Faces.AddFace(vi0, vi1, vi2, vi3);

                    // With uSize = 3 (faceWidth 2), cell u = 0 records vi2 and vi3 because column
                    // 1 < 2, and cell u = 1 records vi0 and vi1 on column 1 but not its column 2
                    // corners, so only vertices on column 1 end up in the set.
                    if (u > 0 && u < faceWidth)
                    {
                        addedVertexIds.Add(vi0);
                        addedVertexIds.Add(vi1);
                    }
                    if (u + 1 > 0 && u + 1 < faceWidth)
                    {
                        addedVertexIds.Add(vi2);
                        addedVertexIds.Add(vi3);
                    }
                }
            }
        }

        public ComponentIndexType EdgeComponentIndexType
        {
            get
            {
                return ComponentIndexType.MeshTopologyEdge;
            }
        }

        public ComponentIndexType FaceComponentIndexType
        {
            get
            {
                return ComponentIndexType.MeshFace;
            }
        }
        public ComponentIndexType TopologyVertexComponentIndexType {
            get
            {
                return ComponentIndexType.MeshTopologyVertex;
            }
        }

        public ComponentIndexType NgonComponentIndexType
        {
            get
            {
                return ComponentIndexType.MeshNgon;
            }
        }

        public INormals Normals
        {
            get
            {
                return new MeshNormals(Mesh);
            }
        }

        /// <summary>
        /// Vertex normals count as present only when there is exactly one per vertex, so a mesh
        /// with no normals or a partial list reports false.
        /// </summary>
        public bool HasNormals
        {
            get
            {
                return Mesh.Normals.Count == Mesh.Vertices.Count;
            }
        }

        public IVertices Vertices
        {
            get
            {
                return new MeshVertexList(Mesh);
            }
        }
    }
}
