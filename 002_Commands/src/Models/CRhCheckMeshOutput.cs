using Rhino;

namespace Commands.Models
{
    /// <summary>
    /// What a mesh check looks for and what it found: each CheckFor switch turns one check on (all are
    /// on for a full check), and each Total counts the problems of that kind over all meshes checked.
    /// </summary>
    public class CRhCheckMeshOutput
    {
        /// <summary>Only the host's validity check and the object description are written.</summary>
        public bool AbbreviatedVersion { get; set; }

        /// <summary>Edges this long or shorter are extremely short.</summary>
        public double DistanceToCheck { get; set; } = RhinoMath.SqrtEpsilon;

        public bool CheckForDegenerateFaces { get; set; } = true;
        public bool CheckForDegenerateNgons { get; set; } = true;
        public bool CheckForExtremelyShortEdges { get; set; } = true;
        public bool CheckForNonManifoldEdges { get; set; } = true;
        public bool CheckForNakedEdges { get; set; } = true;
        public bool CheckForBogusNormals { get; set; } = true;
        public bool CheckForDuplicateFaces { get; set; } = true;
        public bool CheckForRandomFaceNormals { get; set; } = true;
        public bool CheckForSelfIntersection { get; set; } = true;
        public bool CheckForDisjointMeshes { get; set; } = true;
        public bool CheckForUnusedVerticies { get; set; } = true;

        public int TotalDegenerateFaceCt { get; set; }
        public int TotalInvalidNgonCt { get; set; }
        public int TotalExtremelyShortEdgesCt { get; set; }
        public int TotalNonManifoldEdgeCt { get; set; }
        public int TotalNakedEdgeCt { get; set; }
        public int TotalNotUnitVectorNormalCt { get; set; }
        public int TotalZeroLengthNormalCt { get; set; }
        public int TotalVertexFaceNormalDifferCt { get; set; }
        public int TotalDuplicateFaceCt { get; set; }
        public int TotalRandomFaceNormalCt { get; set; }
        public int TotalClashingPairsCt { get; set; }
        public int TotalDisjointMeshCt { get; set; }
        public int TotalUnusedVertexCt { get; set; }
    }
}
