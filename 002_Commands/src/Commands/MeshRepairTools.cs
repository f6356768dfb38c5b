/*
 * Checks the meshes behind a set of object references for geometric and topological problems and
 * writes a readable report for each into a TextLog. The main routine walks every reference, skips
 * missing objects and non-meshes, and unless the abbreviated mode is set runs whichever checks the
 * CRhCheckMeshOutput flags enable, sorting each finding into complaints, critiques or general
 * information. Per-category totals are added into the same output object, so calling it on several
 * meshes or several times accumulates counts. Three private helpers count unusual vertex normals,
 * faces whose normal opposes their vertex normals, and unused vertices; a wrapper runs the check
 * with a default output object and returns only the totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.FileIO;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;
using Rhino.Runtime;
using Rhino.UI;
using Commands.Models;

namespace Commands.Commands
{
    /// <summary>
    /// Provides methods to validate whether a <see cref="Rhino.Geometry.Mesh"/> is usable or problematic.
    /// </summary>
    public static class MeshRepairTools
    {
        /// <summary>
        /// Scans a collection of content to determine whether it is <see cref="Rhino.Geometry.Mesh"/> objects and whether they are good, bad or ugly.
        /// </summary>
        public static bool RhCheckMesh(ObjRef[] rhinoObjectRefs, out TextLog textLog, ref CRhCheckMeshOutput output)
        {
            // Any exception from geometry access or the RhinoCommon calls below is caught at the
            // end, which reports it and returns false with an empty log, so callers cannot tell a
            // crash from a clean result by the return value alone.
            try
            {
                // The log is created before the loop so every mesh's report lands in one shared
                // log; an IndentSize of 2 applies to any indented output written into it.
                textLog = new TextLog {IndentSize = 2};
                // rc becomes true only when some mesh raises a complaint or fails Rhino's own
                // validity check; once set it is never cleared, so one bad mesh among many makes
                // the whole call return true.
                bool rc = false;

                // loop through the objects submitted
                foreach (ObjRef thisRef in rhinoObjectRefs)
                {
                    // make sure the object exists
                    if (null == thisRef?.Object())
                        continue;

                    // A non-mesh geometry makes the cast yield null, so that object gets a
                    // one-line note and is skipped entirely, with no validity report or
                    // description.
                    Mesh mesh = thisRef.Object()?.Geometry as Mesh;
                    if (null == mesh)
                    {
                        // Each user-facing message goes through Localization.LocalizeString with
                        // its own numeric id; keep the id paired with its text when editing either
                        // one.
                        textLog.Print(Localization.LocalizeString("Object is not a mesh.", 711));
                        continue;
                    }

                    // Filled by IsValidWithLog after the full check, and printed for every mesh,
                    // including in abbreviated mode.
                    string meshValidityOutput;
                    // In abbreviated mode the whole block of custom checks is skipped and only
                    // Rhino's validity text and the object description are written for this mesh.
                    if (!output.AbbreviatedVersion)
                    {
                        // complaints decides whether the mesh is reported as bad and makes the
                        // method return true; critiques only adds an advisory section and does not
                        // affect the return value.
                        bool complaints = false;
                        bool critiques = false;
                        // Three text buffers collect the findings by severity and are printed in
                        // order after all checks finish: complaints, then critiques, then general
                        // information.
                        string meshComplaints = string.Empty;
                        string meshCritiques = string.Empty;
                        string meshNiceties = string.Empty;
                        // These edge counters are filled by the single topology-edge loop further
                        // down and read afterwards by several checks, so that loop must run before
                        // any of the reports that use them.
                        int nonManifoldEdgeCt = 0;
                        int nakedEdgeCt = 0;
                        int extremelyShortEdgeCt = 0;
                        int edge;
                        // Topology edges merge coincident vertices, so an edge shared by two faces
                        // is counted once even if each face uses its own copy of the vertex.
                        int edgeCt = mesh.TopologyEdges.Count;
                        string messageFragment;

                        // Each enabled check follows the same pattern: count problems, add the
                        // count to the matching total in output, pick a singular or plural
                        // message, and otherwise append a no-problem note.
                        if (output.CheckForDegenerateFaces)
                        {
                            // We're checking for degenerate faces. They're faces that have two
                            // vertex indices that point to the same 3d point. The don't really
                            // make sense as faces.
                            int[] zeroAreaFaceIndices;
                            int[] verticalAreaFaceIndices;
                            // Both out arrays are filled by RhinoCommon; the code does not care
                            // which kind a face falls into, only how many there are.
                            mesh.Faces.GetZeroAreaFaces(out zeroAreaFaceIndices, out verticalAreaFaceIndices);
                            // A face listed in both arrays would be counted twice here, since the
                            // two lengths are simply added.
                            int degenerateFaceCt = zeroAreaFaceIndices.Length;
                            degenerateFaceCt += verticalAreaFaceIndices.Length;
                            // Zero degenerate faces leads to the no-problem note instead; no total
                            // is touched in that case.
                            if (0 < degenerateFaceCt)
                            {
                                // Added, not assigned, so the total keeps growing across every
                                // mesh in the array and across repeated calls that reuse the same
                                // output object.
                                output.TotalDegenerateFaceCt += degenerateFaceCt;
                                complaints = true;
                                // Counts 1 through 9 each have their own localized sentence, and
                                // larger counts use the formatted default; for example 12
                                // degenerate faces gives the sentence with {0} replaced by 12.
                                switch (degenerateFaceCt)
                                {
                                    case 1:
                                        messageFragment = Localization.LocalizeString("  Mesh has 1 degenerate face.\n", 712);
                                        break;
                                    case 2:
                                        messageFragment = Localization.LocalizeString("  Mesh has 2 degenerate faces.\n", 713);
                                        break;
                                    case 3:
                                        messageFragment = Localization.LocalizeString("  Mesh has 3 degenerate faces.\n", 714);
                                        break;
                                    case 4:
                                        messageFragment = Localization.LocalizeString("  Mesh has 4 degenerate faces.\n", 715);
                                        break;
                                    case 5:
                                        messageFragment = Localization.LocalizeString("  Mesh has 5 degenerate faces.\n", 716);
                                        break;
                                    case 6:
                                        messageFragment = Localization.LocalizeString("  Mesh has 6 degenerate faces.\n", 717);
                                        break;
                                    case 7:
                                        messageFragment = Localization.LocalizeString("  Mesh has 7 degenerate faces.\n", 718);
                                        break;
                                    case 8:
                                        messageFragment = Localization.LocalizeString("  Mesh has 8 degenerate faces.\n", 719);
                                        break;
                                    case 9:
                                        messageFragment = Localization.LocalizeString("  Mesh has 9 degenerate faces.\n", 720);
                                        break;
                                    default:
                                        messageFragment = string.Format(Localization.LocalizeString("  Mesh has {0} degenerate faces.\n", 721), degenerateFaceCt);
                                        break;
                                }
                                // Each fragment already ends in a newline, so appended fragments
                                // print as separate lines.
                                meshComplaints += messageFragment;
                            }
                            else
                            {
                                // This is the first text written into meshNiceties, so plain
                                // assignment here gives the same result as appending to the empty
                                // string.
                                meshNiceties = Localization.LocalizeString("  Mesh does not have any degenerate faces.\n", 722);
                            }
                        }

                        // Ngons are checked one index at a time with the mesh's ngon list
                        // validator, and any text that validator writes goes into the same shared
                        // log, ahead of this mesh's summary headings.
                        if (output.CheckForDegenerateNgons)
                        {
                            // We're checking for degenerate ngons, which can occur if ngon isn't valid.
                            int meshNgonCount = mesh.Ngons.Count;
                            // ngonCount counts only non-null entries, so it can be lower than the
                            // list count; it decides whether the ngon note says there are no
                            // degenerate ngons or no ngons at all.
                            int ngonCount = 0;
                            int zeroAreaNgonCount = 0;
                            Rhino.Geometry.Collections.MeshNgonList ngons = mesh.Ngons;
                            for (int i = 0; i < meshNgonCount; i++)
                            {
                                // Null entries are skipped without counting as either valid or
                                // degenerate.
                                MeshNgon ngon = mesh.Ngons[i];
                                if (ngon != null)
                                {
                                    ngonCount++;
                                    // An IsValid result of 0 is treated as a degenerate ngon; any
                                    // other return value counts as acceptable.
                                    if (0 == ngons.IsValid(i, textLog))
                                        zeroAreaNgonCount++;
                                }
                            }

                            // Three outcomes: some degenerate ngons is a complaint, only valid
                            // ngons gives one note, and no usable ngons gives another.
                            if (zeroAreaNgonCount > 0)
                            {
                                output.TotalInvalidNgonCt += zeroAreaNgonCount;
                                complaints = true;
                                switch (zeroAreaNgonCount)
                                {
                                    case 1:
                                        messageFragment = Localization.LocalizeString("  Mesh has 1 degenerate ngon.\n", 728);
                                        break;
                                    case 2:
                                        messageFragment = Localization.LocalizeString(" Mesh has 2 degenerate ngons.\n", 729);
                                        break;
                                    case 3:
                                        messageFragment = Localization.LocalizeString("  Mesh has 3 degenerate ngons.\n", 730);
                                        break;
                                    case 4:
                                        messageFragment = Localization.LocalizeString("  Mesh has 4 degenerate ngons.\n", 731);
                                        break;
                                    case 5:
                                        messageFragment = Localization.LocalizeString("  Mesh has 5 degenerate ngons.\n", 732);
                                        break;
                                    case 6:
                                        messageFragment = Localization.LocalizeString("  Mesh has 6 degenerate ngons.\n", 736);
                                        break;
                                    case 7:
                                        messageFragment = Localization.LocalizeString("  Mesh has 7 degenerate ngons.\n", 737);
                                        break;
                                    case 8:
                                        messageFragment = Localization.LocalizeString("  Mesh has 8 degenerate ngons.\n", 738);
                                        break;
                                    case 9:
                                        messageFragment = Localization.LocalizeString("  Mesh has 9 degenerate ngons.\n", 739);
                                        break;
                                    default:
                                        messageFragment = string.Format(Localization.LocalizeString("  Mesh has {0} degenerate ngons.\n", 740), zeroAreaNgonCount);
                                        break;
                                }
                                meshComplaints += messageFragment;
                            }
                            else if (ngonCount > 0)
                            {
                                // Reached only when every non-null ngon passed the validity test.
                                meshNiceties += Localization.LocalizeString("  Mesh does not have any degenerate ngons.\n", 741);
                            }
                            else
                            {
                                // Reached when the mesh has no ngons, or only null entries in its
                                // ngon list.
                                meshNiceties += Localization.LocalizeString("  Mesh does not have any ngons.\n", 742);
                            }
                        }

                        // One pass over all topology edges feeds three counters at once; which
                        // counters move depends on the flags, so the later reports read values
                        // that are zero when their flags were off.
                        for (edge = 0; edge < edgeCt; edge++)
                        {
                            // loop through the edges
                            IndexPair vertexPair = mesh.TopologyEdges.GetTopologyVertices(edge);
                            // The number of faces attached to an edge classifies it: one face
                            // makes it naked, two is the usual interior case, and more than two
                            // makes it non-manifold.
                            int[] connectedFaceIndices = mesh.TopologyEdges.GetConnectedFaces(edge);
                            // Naked edges are counted whenever naked edges or duplicate faces are
                            // being checked, and the naked-edge report later uses the same pair of
                            // flags.
                            if (output.CheckForNakedEdges || output.CheckForDuplicateFaces)
                            {
                                // we're paying attention to naked edges or faces that look near as makes no matter to being non manifold
                                if (1 == connectedFaceIndices.Length)
                                {
                                    // this edge is connected to only one face. It's a naked edge.
                                    nakedEdgeCt++;
                                }
                            }
                            // Edge length is the straight-line distance between the edge's two
                            // topology vertices.
                            if (output.CheckForExtremelyShortEdges)
                            {
                                // we're paying attention to extremely short edges
                                double edgeLength = mesh.TopologyVertices[vertexPair.I].DistanceTo(mesh.TopologyVertices[vertexPair.J]);
                                // The comparison is inclusive, so an edge exactly DistanceToCheck
                                // long counts as short; with DistanceToCheck at 0 only zero-length
                                // edges count, and a negative value counts none.
                                if (output.DistanceToCheck >= edgeLength)
                                {
                                    // this edge is shorter than we've decided we want to see
                                    extremelyShortEdgeCt++;
                                }
                            }
                            // The non-manifold count is also gathered when the random-normal check
                            // is on, because that check later decides whether to run based on this
                            // count.
                            if (output.CheckForNonManifoldEdges || output.CheckForDuplicateFaces || output.CheckForRandomFaceNormals)
                            {
                                // we're paying attention to non manifold edges or faces who'd look more impressive with nice normals
                                if (2 < connectedFaceIndices.Length)
                                {
                                    // this edge is connected to more than two faces. It's a non manifold edge.
                                    nonManifoldEdgeCt++;
                                }
                            }
                        }

                        // Short edges are reported only when that flag is on, even though the
                        // count above is also only gathered then.
                        if (output.CheckForExtremelyShortEdges)
                        {
                            if (0 < extremelyShortEdgeCt)
                            {
                                complaints = true;
                                // For example, 3 edges at or below DistanceToCheck add 3 to the
                                // running total and select the three-edge sentence.
                                output.TotalExtremelyShortEdgesCt += extremelyShortEdgeCt;
                                switch (extremelyShortEdgeCt)
                                {
                                    case 1:
                                        messageFragment = Localization.LocalizeString("  Mesh has 1 extremely short edge.\n", 743);
                                        break;
                                    case 2:
                                        messageFragment = Localization.LocalizeString("  Mesh has 2 extremely short edges.\n", 744);
                                        break;
                                    case 3:
                                        messageFragment = Localization.LocalizeString("  Mesh has 3 extremely short edges.\n", 745);
                                        break;
                                    case 4:
                                        messageFragment = Localization.LocalizeString("  Mesh has 4 extremely short edges.\n", 746);
                                        break;
                                    case 5:
                                        messageFragment = Localization.LocalizeString("  Mesh has 5 extremely short edges.\n", 747);
                                        break;
                                    case 6:
                                        messageFragment = Localization.LocalizeString("  Mesh has 6 extremely short edges.\n", 748);
                                        break;
                                    case 7:
                                        messageFragment = Localization.LocalizeString("  Mesh has 7 extremely short edges.\n", 749);
                                        break;
                                    case 8:
                                        messageFragment = Localization.LocalizeString("  Mesh has 8 extremely short edges.\n", 750);
                                        break;
                                    case 9:
                                        messageFragment = Localization.LocalizeString("  Mesh has 9 extremely short edges.\n", 752);
                                        break;
                                    default:
                                        messageFragment = string.Format(Localization.LocalizeString("  Mesh has {0} extremely short edges.\n", 754), extremelyShortEdgeCt);
                                        break;
                                }
                                meshComplaints += messageFragment;
                            }
                            else
                            {
                                meshNiceties += Localization.LocalizeString("  Mesh does not have any extremely short edges.\n", 755);
                            }
                        }

                        // The non-manifold report appears only under its own flag, even when the
                        // count was gathered for the duplicate-face or random-normal checks.
                        if (output.CheckForNonManifoldEdges)
                        {
                            if (0 < nonManifoldEdgeCt)
                            {
                                complaints = true;
                                // Any edge with three or more faces adds one here, however many
                                // faces it carries.
                                output.TotalNonManifoldEdgeCt += nonManifoldEdgeCt;
                                switch (nonManifoldEdgeCt)
                                {
                                    case 1:
                                        messageFragment = Localization.LocalizeString("  Mesh has 1 non manifold edge.\n", 756);
                                        break;
                                    case 2:
                                        messageFragment = Localization.LocalizeString("  Mesh has 2 non manifold edges.\n", 757);
                                        break;
                                    case 3:
                                        messageFragment = Localization.LocalizeString("  Mesh has 3 non manifold edges.\n", 759);
                                        break;
                                    case 4:
                                        messageFragment = Localization.LocalizeString("  Mesh has 4 non manifold edges.\n", 792);
                                        break;
                                    case 5:
                                        messageFragment = Localization.LocalizeString("  Mesh has 5 non manifold edges.\n", 802);
                                        break;
                                    case 6:
                                        messageFragment = Localization.LocalizeString("  Mesh has 6 non manifold edges.\n", 806);
                                        break;
                                    case 7:
                                        messageFragment = Localization.LocalizeString("  Mesh has 7 non manifold edges.\n", 811);
                                        break;
                                    case 8:
                                        messageFragment = Localization.LocalizeString("  Mesh has 8 non manifold edges.\n", 812);
                                        break;
                                    case 9:
                                        messageFragment = Localization.LocalizeString("  Mesh has 9 non manifold edges.\n", 904);
                                        break;
                                    default:
                                        messageFragment = string.Format(Localization.LocalizeString("  Mesh has {0} non manifold edges.\n", 905), nonManifoldEdgeCt);
                                        break;
                                }
                                meshComplaints += messageFragment;
                            }
                            else
                            {
                                meshNiceties += Localization.LocalizeString("  Mesh does not have any non manifold edges.\n", 906);
                            }
                        }

                        // Naked edges are a critique, not a complaint: they add an advisory
                        // paragraph but do not make the mesh bad or set rc.
                        if (output.CheckForNakedEdges || output.CheckForDuplicateFaces)
                        {
                            if (nakedEdgeCt > 0)
                            {
                                // Setting critiques causes the advisory heading and buffer to be
                                // printed after the complaints section.
                                critiques = true;
                                output.TotalNakedEdgeCt += nakedEdgeCt;
                                string naked;
                                switch (nakedEdgeCt)
                                {
                                    case 1:
                                        naked = Localization.LocalizeString("  Mesh has 1 naked edge.", 907);
                                        break;
                                    case 2:
                                        naked = Localization.LocalizeString("  Mesh has 2 naked edges.", 908);
                                        break;
                                    case 3:
                                        naked = Localization.LocalizeString("  Mesh has 3 naked edges.", 909);
                                        break;
                                    case 4:
                                        naked = Localization.LocalizeString("  Mesh has 4 naked edges.", 910);
                                        break;
                                    case 5:
                                        naked = Localization.LocalizeString("  Mesh has 5 naked edges.", 911);
                                        break;
                                    case 6:
                                        naked = Localization.LocalizeString("  Mesh has 6 naked edges.", 912);
                                        break;
                                    case 7:
                                        naked = Localization.LocalizeString("  Mesh has 7 naked edges.", 913);
                                        break;
                                    case 8:
                                        naked = Localization.LocalizeString("  Mesh has 8 naked edges.", 914);
                                        break;
                                    case 9:
                                        naked = Localization.LocalizeString("  Mesh has 9 naked edges.", 937);
                                        break;
                                    default:
                                        naked = string.Format(Localization.LocalizeString("  Mesh has {0} naked edges.", 944), nakedEdgeCt);
                                        break;
                                }
                                // The count sentence is wrapped in a second localized template
                                // that adds the explanation, so both ids are needed for one
                                // message.
                                messageFragment = string.Format(Localization.LocalizeString("{0} Although this does not necessarily mean that the mesh is bad,\n    naked edges can cause problems if the ultimate goal is STL output.\n", 957), naked);
                                meshCritiques += messageFragment;
                            }
                            else
                            {
                                meshNiceties += Localization.LocalizeString("  Mesh does not have any naked edges.\n", 961);
                            }
                        }

                        // This flag controls three separate tests: vertex normals that are not
                        // unit length, computing face normals when they are missing, and faces
                        // whose normal disagrees with their vertex normals.
                        if (output.CheckForBogusNormals)
                        {
                            int bogusVertexNormalCount = 0;
                            int zeroLengthVertexNormalCount = 0;

                            // count the number of normals that aren't unit vectors
                            bogusVertexNormalCount = CountBogusVertexNormals(mesh, ref zeroLengthVertexNormalCount);

                            // A zero-length normal always also fails the unit-length test, so in
                            // practice this is true exactly when the bogus count is positive.
                            if ((0 < bogusVertexNormalCount) || (0 < zeroLengthVertexNormalCount))
                            {

                                critiques = true;
                                // Both totals are updated together; the zero-length total is a
                                // subset of the non-unit total, as the helper counts a zero vector
                                // in both.
                                output.TotalNotUnitVectorNormalCt += bogusVertexNormalCount;
                                output.TotalZeroLengthNormalCt += zeroLengthVertexNormalCount;
                                string notUnitVector;
                                // The first sentence gives the non-unit count, and the following
                                // switch appends the zero-length part to it.
                                switch (bogusVertexNormalCount)
                                {
                                    case 1:
                                        notUnitVector = Localization.LocalizeString("  Mesh has 1 normal that is not a unit vector", 962);
                                        break;
                                    case 2:
                                        notUnitVector = Localization.LocalizeString("  Mesh has 2 normals that are not unit vectors", 963);
                                        break;
                                    case 3:
                                        notUnitVector = Localization.LocalizeString("  Mesh has 3 normals that are not unit vectors", 964);
                                        break;
                                    case 4:
                                        notUnitVector = Localization.LocalizeString("  Mesh has 4 normals that are not unit vectors", 965);
                                        break;
                                    case 5:
                                        notUnitVector = Localization.LocalizeString("  Mesh has 5 normals that are not unit vectors", 966);
                                        break;
                                    case 6:
                                        notUnitVector = Localization.LocalizeString("  Mesh has 6 normals that are not unit vectors", 972);
                                        break;
                                    case 7:
                                        notUnitVector = Localization.LocalizeString("  Mesh has 7 normals that are not unit vectors", 973);
                                        break;
                                    case 8:
                                        notUnitVector = Localization.LocalizeString("  Mesh has 8 normals that are not unit vectors", 974);
                                        break;
                                    case 9:
                                        notUnitVector = Localization.LocalizeString("  Mesh has 9 normals that are not unit vectors", 975);
                                        break;
                                    default:
                                        notUnitVector = string.Format(Localization.LocalizeString("  Mesh has {0} normals that are not unit vectors", 976), bogusVertexNormalCount);
                                        break;
                                }

                                // With no zero-length normals the default branch is taken and the
                                // zero count is inserted through the formatted template.
                                switch (zeroLengthVertexNormalCount)
                                {
                                    case 1:
                                        notUnitVector = string.Format(Localization.LocalizeString("{0}, 1 of which has zero length.", 978), notUnitVector);
                                        break;
                                    case 2:
                                        notUnitVector = string.Format(Localization.LocalizeString("{0}, 2 of which have zero length.", 982), notUnitVector);
                                        break;
                                    case 3:
                                        notUnitVector = string.Format(Localization.LocalizeString("{0}, 3 of which have zero length.", 998), notUnitVector);
                                        break;
                                    case 4:
                                        notUnitVector = string.Format(Localization.LocalizeString("{0}, 4 of which have zero length.", 999), notUnitVector);
                                        break;
                                    case 5:
                                        notUnitVector = string.Format(Localization.LocalizeString("{0}, 5 of which have zero length.", 1000), notUnitVector);
                                        break;
                                    case 6:
                                        notUnitVector = string.Format(Localization.LocalizeString("{0}, 6 of which have zero length.", 1001), notUnitVector);
                                        break;
                                    case 7:
                                        notUnitVector = string.Format(Localization.LocalizeString("{0}, 7 of which have zero length.", 1009), notUnitVector);
                                        break;
                                    case 8:
                                        notUnitVector = string.Format(Localization.LocalizeString("{0}, 8 of which have zero length.", 1010), notUnitVector);
                                        break;
                                    case 9:
                                        notUnitVector = string.Format(Localization.LocalizeString("{0}, 9 of which have zero length.", 1013), notUnitVector);
                                        break;
                                    default:
                                        notUnitVector = string.Format(Localization.LocalizeString("{0}, {1} of which have zero length.", 1014), notUnitVector, zeroLengthVertexNormalCount);
                                        break;
                                }
                                // The combined sentence is placed into a template that adds the
                                // rendering advice, then appended to the critiques.
                                messageFragment = string.Format(Localization.LocalizeString("{0}\n    Although this does not necessarily mean that the mesh is bad,\n    these normals can cause problems if the ultimate goal is for rendering purposes.\n", 1054), notUnitVector);
                                meshCritiques += messageFragment;
                            }

                            // Face normals are computed only when their count does not match the
                            // face count, so the opposing-normal check below has one normal per
                            // face; this call writes normals onto the mesh instance obtained from
                            // the object.
                            if (mesh.Faces.Count != mesh.FaceNormals.Count)
                            {
                                // calculate the face normals
                                bool rcTemp = mesh.FaceNormals.ComputeFaceNormals();
                                // Failing to compute face normals is treated as a complaint, which
                                // makes the mesh bad and the method return true.
                                if (!rcTemp)
                                {
                                    complaints = true;
                                    messageFragment = Localization.LocalizeString("  Unable to create face normals on mesh.\n    This will cause problems if the ultimate goal is boolean operations.\n", 1057);
                                    meshComplaints += messageFragment;
                                }
                            }

                            // This must run after the face-normal computation above; with no face
                            // normals the helper returns 0 and reports nothing.
                            int weirdFace_VertexNormalCount = CountWeirdFace_VertexNormals(mesh);
                            // Opposing normals are a critique only, so they do not by themselves
                            // mark the mesh as bad.
                            if (0 < weirdFace_VertexNormalCount)
                            {
                                critiques = true;
                                output.TotalVertexFaceNormalDifferCt += weirdFace_VertexNormalCount;
                                string weirdNormal;
                                switch (weirdFace_VertexNormalCount)
                                {
                                    case 1:
                                        weirdNormal = Localization.LocalizeString("  Mesh has 1 face where the face normal differs substantially from the vertex normals.", 1059);
                                        break;
                                    case 2:
                                        weirdNormal = Localization.LocalizeString("  Mesh has 2 faces where the face normal differs substantially from the vertex normals.", 1072);
                                        break;
                                    case 3:
                                        weirdNormal = Localization.LocalizeString("  Mesh has 3 faces where the face normal differs substantially from the vertex normals.", 1073);
                                        break;
                                    case 4:
                                        weirdNormal = Localization.LocalizeString("  Mesh has 4 faces where the face normal differs substantially from the vertex normals.", 1130);
                                        break;
                                    case 5:
                                        weirdNormal = Localization.LocalizeString("  Mesh has 5 faces where the face normal differs substantially from the vertex normals.", 1131);
                                        break;
                                    case 6:
                                        weirdNormal = Localization.LocalizeString("  Mesh has 6 faces where the face normal differs substantially from the vertex normals.", 1141);
                                        break;
                                    case 7:
                                        weirdNormal = Localization.LocalizeString("  Mesh has 7 faces where the face normal differs substantially from the vertex normals.", 1142);
                                        break;
                                    case 8:
                                        weirdNormal = Localization.LocalizeString("  Mesh has 8 faces where the face normal differs substantially from the vertex normals.", 1145);
                                        break;
                                    case 9:
                                        weirdNormal = Localization.LocalizeString("  Mesh has 9 faces where the face normal differs substantially from the vertex normals.", 1146);
                                        break;
                                    default:
                                        weirdNormal = string.Format(Localization.LocalizeString("  Mesh has {0} faces where the face normal differs substantially from the vertex normals.", 1147), weirdFace_VertexNormalCount);
                                        break;
                                }
                                messageFragment = string.Format(Localization.LocalizeString("{0}\n    Although this does not necessarily mean that the mesh is bad,\n    these normals can cause problems if the ultimate goal is for rendering or boolean purposes.\n", 1148), weirdNormal);
                                meshCritiques += messageFragment;
                            }
                        }

                        // Duplicate faces are found directly by RhinoCommon; only the number of
                        // indices returned matters here.
                        if (output.CheckForDuplicateFaces)
                        {
                            // Counted as a complaint, unlike naked edges, so any duplicate face
                            // marks the mesh as bad.
                            int duplicateFaceCt = mesh.Faces.GetDuplicateFaces().Length;
                            if (duplicateFaceCt > 0)
                            {
                                complaints = true;
                                output.TotalDuplicateFaceCt += duplicateFaceCt;
                                switch (duplicateFaceCt)
                                {
                                    case 1:
                                        messageFragment = Localization.LocalizeString("  Mesh has 1 duplicate face.\n", 1149);
                                        break;
                                    case 2:
                                        messageFragment = Localization.LocalizeString("  Mesh has 2 duplicate faces.\n", 1150);
                                        break;
                                    case 3:
                                        messageFragment = Localization.LocalizeString("  Mesh has 3 duplicate faces.\n", 1151);
                                        break;
                                    case 4:
                                        messageFragment = Localization.LocalizeString("  Mesh has 4 duplicate faces.\n", 1152);
                                        break;
                                    case 5:
                                        messageFragment = Localization.LocalizeString("  Mesh has 5 duplicate faces.\n", 1153);
                                        break;
                                    case 6:
                                        messageFragment = Localization.LocalizeString("  Mesh has 6 duplicate faces.\n", 1154);
                                        break;
                                    case 7:
                                        messageFragment = Localization.LocalizeString("  Mesh has 7 duplicate faces.\n", 1155);
                                        break;
                                    case 8:
                                        messageFragment = Localization.LocalizeString("  Mesh has 8 duplicate faces.\n", 1156);
                                        break;
                                    case 9:
                                        messageFragment = Localization.LocalizeString("  Mesh has 9 duplicate faces.\n", 1157);
                                        break;
                                    default:
                                        messageFragment = string.Format(Localization.LocalizeString("  Mesh has {0} duplicate faces.\n", 1158), duplicateFaceCt);
                                        break;
                                }
                                meshComplaints += messageFragment;
                            }

                            // Written as a separate test rather than an else; it runs exactly when
                            // the branch above did not.
                            if (duplicateFaceCt == 0)
                                meshNiceties += Localization.LocalizeString("  Mesh does not have any duplicate faces.\n", 1159);
                        }

                        // check for faces with random normals
                        if (output.CheckForRandomFaceNormals)
                        {
                            // The face-direction check runs only when the edge loop found no
                            // non-manifold edges; that count is gathered whenever this flag is
                            // set, so it reflects the current mesh.
                            if (nonManifoldEdgeCt == 0)
                            {
                                // mesh appears to be manifold. Now see if any faces have normals
                                //   that differ from majority.
                                int randomNormalFaceCt = mesh.UnifyNormals(true);
                                // A positive count sets both flags: the mesh is reported as bad,
                                // and the explanation is printed in the critiques section, not
                                // among the complaints.
                                if (randomNormalFaceCt > 0)
                                {
                                    critiques = true;
                                    complaints = true;
                                    output.TotalRandomFaceNormalCt += randomNormalFaceCt;
                                    string random;
                                    switch (randomNormalFaceCt)
                                    {
                                        case 1:
                                            random = Localization.LocalizeString(" Mesh has 1 face with a direction different from the mesh as a whole.", 1160);
                                            break;
                                        case 2:
                                            random = Localization.LocalizeString("  Mesh has 2 faces with directions different from the mesh as a whole.", 1161);
                                            break;
                                        case 3:
                                            random = Localization.LocalizeString("  Mesh has 3 faces with directions different from the mesh as a whole.", 1162);
                                            break;
                                        case 4:
                                            random = Localization.LocalizeString("  Mesh has 4 faces with directions different from the mesh as a whole.", 1163);
                                            break;
                                        case 5:
                                            random = Localization.LocalizeString("  Mesh has 5 faces with directions different from the mesh as a whole.", 1164);
                                            break;
                                        case 6:
                                            random = Localization.LocalizeString("  Mesh has 6 faces with directions different from the mesh as a whole.", 1165);
                                            break;
                                        case 7:
                                            random = Localization.LocalizeString("  Mesh has 7 faces with directions different from the mesh as a whole.", 1166);
                                            break;
                                        case 8:
                                            random = Localization.LocalizeString("  Mesh has 8 faces with directions different from the mesh as a whole.", 1167);
                                            break;
                                        case 9:
                                            random = Localization.LocalizeString("  Mesh has 9 faces with directions different from the mesh as a whole.", 1168);
                                            break;
                                        default:
                                            random = string.Format(Localization.LocalizeString("  Mesh has {0} faces with directions different from the mesh as a whole.", 1169), randomNormalFaceCt);
                                            break;
                                    }
                                    messageFragment = string.Format(Localization.LocalizeString("{0} Although this does not\n    necessarily mean that the mesh is bad, it can cause problems if you're doing mesh boolean operations with it.\n", 1170), random);
                                    meshCritiques += messageFragment;
                                }
                                else
                                {
                                    meshNiceties += Localization.LocalizeString("  Mesh does not have any faces with directions different from the mesh as a whole.\n", 1171);
                                }
                            }
                            else
                            {
                                // Skipping check because of non manifold edge count
                                complaints = true;
                                // With non-manifold edges present, the skipped check itself is
                                // recorded as a complaint, so such a mesh is reported as bad even
                                // if the non-manifold flag was off.
                                messageFragment = Localization.LocalizeString("  Skipping face direction check because of positive non manifold edge count.\n", 1172);
                                meshComplaints += messageFragment;
                            }
                        }

                        // Self intersection is counted as pairs of faces, so two faces crossing
                        // each other count once.
                        if (output.CheckForSelfIntersection)
                        {
                            // Now see if the mesh intersects itself.
                            int selfCt = mesh.Faces.GetClashingFacePairs(0).Length;
                            // Any clashing pair is a complaint, making the mesh bad and the method
                            // return true.
                            if (0 < selfCt)
                            {
                                output.TotalClashingPairsCt += selfCt;
                                complaints = true;
                                string selfintersect;
                                switch (selfCt)
                                {
                                    case 1:
                                        selfintersect = Localization.LocalizeString("  Mesh has 1 pair of face that intersect each other.", 1173);
                                        break;
                                    case 2:
                                        selfintersect = Localization.LocalizeString("  Mesh has 2 pairs of faces that intersect each other.", 1174);
                                        break;
                                    case 3:
                                        selfintersect = Localization.LocalizeString("  Mesh has 3 pairs of faces that intersect each other.", 1175);
                                        break;
                                    case 4:
                                        selfintersect = Localization.LocalizeString("  Mesh has 4 pairs of faces that intersect each other.", 1176);
                                        break;
                                    case 5:
                                        selfintersect = Localization.LocalizeString("  Mesh has 5 pairs of faces that intersect each other.", 1177);
                                        break;
                                    case 6:
                                        selfintersect = Localization.LocalizeString("  Mesh has 6 pairs of faces that intersect each other.", 1178);
                                        break;
                                    case 7:
                                        selfintersect = Localization.LocalizeString("  Mesh has 7 pairs of faces that intersect each other.", 1179);
                                        break;
                                    case 8:
                                        selfintersect = Localization.LocalizeString("  Mesh has 8 pairs of faces that intersect each other.", 1180);
                                        break;
                                    case 9:
                                        selfintersect = Localization.LocalizeString("  Mesh has 9 pairs of faces that intersect each other.", 1181);
                                        break;
                                    default:
                                        selfintersect = string.Format(Localization.LocalizeString("  Mesh has {0} pairs of faces that intersect each other.", 1182), selfCt);
                                        break;
                                }
                                messageFragment = string.Format(Localization.LocalizeString("{0} Intersecting faces can cause problems if you're doing mesh boolean operations with them.\n", 1857), selfintersect);
                                meshComplaints += messageFragment;
                            }
                            else
                            {
                                meshNiceties += Localization.LocalizeString("  Mesh does not have any self intersecting faces.\n", 1184);
                            }
                        }

                        // Check for disjoint meshes
                        if (output.CheckForDisjointMeshes)
                        {
                            // A connected mesh has one piece, so only counts above one are
                            // reported as disjoint.
                            int disjointMeshCt = mesh.DisjointMeshCount;
                            // Because of the greater-than-one test, the single-piece sentence
                            // below is never selected, and one-piece meshes get the
                            // no-disjoint-pieces note.
                            if (disjointMeshCt > 1)
                            {
                                // The total grows by the full piece count, so a mesh in 3 pieces
                                // adds 3, not 2.
                                output.TotalDisjointMeshCt += disjointMeshCt;
                                switch (disjointMeshCt)
                                {
                                    case 1:
                                        messageFragment = Localization.LocalizeString("  Mesh has 1 disjoint piece.\n", 1185);
                                        break;
                                    case 2:
                                        messageFragment = Localization.LocalizeString("  Mesh has 2 disjoint pieces.\n", 1186);
                                        break;
                                    case 3:
                                        messageFragment = Localization.LocalizeString("  Mesh has 3 disjoint pieces.\n", 1187);
                                        break;
                                    case 4:
                                        messageFragment = Localization.LocalizeString("  Mesh has 4 disjoint pieces.\n", 1188);
                                        break;
                                    case 5:
                                        messageFragment = Localization.LocalizeString("  Mesh has 5 disjoint pieces.\n", 1189);
                                        break;
                                    case 6:
                                        messageFragment = Localization.LocalizeString("  Mesh has 6 disjoint pieces.\n", 1190);
                                        break;
                                    case 7:
                                        messageFragment = Localization.LocalizeString("  Mesh has 7 disjoint pieces.\n", 1191);
                                        break;
                                    case 8:
                                        messageFragment = Localization.LocalizeString("  Mesh has 8 disjoint pieces.\n", 1192);
                                        break;
                                    case 9:
                                        messageFragment = Localization.LocalizeString("  Mesh has 9 disjoint pieces.\n", 1193);
                                        break;
                                    default:
                                        messageFragment = string.Format(Localization.LocalizeString("  Mesh has {0} disjoint pieces.\n", 1194), disjointMeshCt);
                                        break;
                                }
                                // Disjoint pieces go into the general information section and set
                                // neither complaints nor critiques, so they do not affect whether
                                // the mesh is called good or bad.
                                meshNiceties += messageFragment;
                            }
                            else
                            {
                                meshNiceties += Localization.LocalizeString("  Mesh does not have any disjoint pieces.\n", 1195);
                            }
                        }

                        // Check for unused vertices
                        if (output.CheckForUnusedVerticies)
                        {
                            // The helper returns 0 for a mesh that fails Rhino's validity test, so
                            // such a mesh shows the no-unused-vertices note here.
                            int unusedVerticesCt = CountUnusedVertices(mesh);
                            if (0 < unusedVerticesCt)
                            {
                                output.TotalUnusedVertexCt += unusedVerticesCt;
                                switch (unusedVerticesCt)
                                {
                                    case 1:
                                        messageFragment = Localization.LocalizeString("  Mesh has 1 unused vertex.\n", 1196);
                                        break;
                                    case 2:
                                        messageFragment = Localization.LocalizeString("  Mesh has 2 unused vertices.\n", 1197);
                                        break;
                                    case 3:
                                        messageFragment = Localization.LocalizeString("  Mesh has 3 unused vertices.\n", 1198);
                                        break;
                                    case 4:
                                        messageFragment = Localization.LocalizeString(" Mesh has 4 unused vertices.\n", 1199);
                                        break;
                                    case 5:
                                        messageFragment = Localization.LocalizeString("  Mesh has 5 unused vertices.\n", 1200);
                                        break;
                                    case 6:
                                        messageFragment = Localization.LocalizeString("  Mesh has 6 unused vertices.\n", 1201);
                                        break;
                                    case 7:
                                        messageFragment = Localization.LocalizeString("  Mesh has 7 unused vertices.\n", 1202);
                                        break;
                                    case 8:
                                        messageFragment = Localization.LocalizeString("  Mesh has 8 unused vertices.\n", 1203);
                                        break;
                                    case 9:
                                        messageFragment = Localization.LocalizeString("  Mesh has 9 unused vertices.\n", 1204);
                                        break;
                                    default:
                                        messageFragment = string.Format(Localization.LocalizeString("  Mesh has {0} unused vertices.\n", 1205), unusedVerticesCt);
                                        break;
                                }
                                // Unused vertices are reported as general information only and
                                // never make the mesh bad.
                                meshNiceties += messageFragment;
                            }
                            else
                            {
                                meshNiceties += Localization.LocalizeString("  Mesh does not have any unused vertices.\n", 1206);
                            }
                        }

                        // gather information and send back to script if requested
                        if (complaints)
                        {
                            // The verdict is written before the details; these headings and the
                            // buffers go into the shared log in the same order for every mesh.
                            textLog.Print(Localization.LocalizeString("This is a bad mesh.\n\n", 1207));
                            textLog.Print(Localization.LocalizeString("Here is what is wrong with this mesh:\n", 1208));
                            textLog.Print(meshComplaints);
                            textLog.Print("\n");
                            // Only complaints set rc from the full check; critiques and general
                            // notes never change the return value.
                            rc = true;
                        }
                        else
                        {
                            textLog.Print(Localization.LocalizeString("This is a good mesh.\n\n", 1209));
                        }

                        // The critiques section is omitted entirely when no advisory check fired.
                        if (critiques)
                        {
                            textLog.Print(Localization.LocalizeString("Important things to consider with this mesh:\n", 1210));
                            textLog.Print(meshCritiques);
                            textLog.Print("\n");
                        }

                        // General information is always printed, even when the buffer is empty
                        // because no check that writes to it was enabled.
                        textLog.Print(Localization.LocalizeString("General information about this mesh:\n", 1211));
                        textLog.Print(meshNiceties);

                    } // end of full check

                    // now add Rhino's check in here for good measure
                    if (!mesh.IsValidWithLog(out meshValidityOutput))
                    {
                        // Rhino's own validity test can mark the mesh bad even when every custom
                        // check passed or was skipped.
                        rc = true;
                    }
                    // The validity text is written in both full and abbreviated modes, directly
                    // after the summary sections.
                    textLog.Print(meshValidityOutput);
                    textLog.Print("\n");

                    {
                        // Lets s also add the object's description to the output;
                        thisRef.Object().Description(textLog);
                        // Two newlines after the description separate this object's report from
                        // the next one in the shared log.
                        textLog.Print("\n");
                        textLog.Print("\n");
                    }

                } // end of loop through objects

                // True means at least one mesh had complaints or failed validity; false means none
                // did, the array was empty, or nothing in it was a mesh.
                return rc;
            }
            catch (Exception e)
            {
                // The exception is passed to Rhino's reporting utilities rather than rethrown, so
                // callers only see a false return.
                HostUtils.DebugString("Exception caught during RunCommand");
                HostUtils.ExceptionReport(e);
                // The out parameter has to be assigned on this path too, so any partial report
                // built before the exception is replaced by an empty log.
                textLog = new TextLog();
                return false;
            }
        }

        /// <summary>
        /// Counts the number of faces whose face normal points away from their vertex normals
        /// </summary>
        static int CountWeirdFace_VertexNormals(Mesh pMesh)
        {
            if ((pMesh.FaceNormals.Count == 0) || (pMesh.Normals.Count == 0))
                return 0;

            double minimumDotProduct = 1.5;
            // Counts faces whose averaged vertex normal points into the opposite half-space from
            // the face normal.
            int complaintCt = 0;

            // compute dot product of face normal and vertex normals
            int faceCt = pMesh.Faces.Count;
            for (int f = 0; f < faceCt; f++)
            {
                MeshFace face = pMesh.Faces[f];
                // The face normal is copied into a double-precision vector so it can be normalized
                // and dotted below.
                Vector3d faceNormal = new Vector3d(pMesh.FaceNormals[f]);
                // Quads contribute four vertex normals and triangles three, so a triangle's
                // repeated fourth index is not added twice.
                int vertexCt = (face.IsQuad) ? 4 : 3;

                // Summing the vertex normals and then unitizing gives their average direction,
                // with longer normals weighted more.
                Vector3d vertexNormalSum = Vector3d.Zero;
                for (int v = 0; v < vertexCt; v++)
                {
                    vertexNormalSum += new Vector3d(pMesh.Normals[face[v]]);
                }
                // If the vertex normals cancel out, the sum is zero and cannot be unitized; the
                // dot product is then zero and the face is not counted.
                vertexNormalSum.Unitize();
                faceNormal.Unitize();

                // For unit vectors the dot product is the cosine of the angle between them:
                // positive below 90 degrees, negative above.
                double dotProduct = Vector3d.Multiply(faceNormal, vertexNormalSum);
                if (minimumDotProduct > dotProduct)
                    minimumDotProduct = dotProduct;
                // Only a strictly negative dot product counts; for example a face normal (0,0,1)
                // against three vertex normals (0,0,-1) sums to (0,0,-3), unitizes to (0,0,-1),
                // and gives -1, so the face is counted.
                if (0.0 > dotProduct)
                    complaintCt++;
            }
            // The result is a face count, not a vertex count, whatever the number of vertices that
            // disagree.
            return complaintCt;
        }

        /// <summary>
        /// Function to count the number of unused vertices
        /// </summary>
        /// <param name="pMesh">
        /// input mesh
        /// </param>
        static int CountUnusedVertices(Mesh pMesh)
        {
            // Counts mesh vertices that no valid face refers to, by marking each referenced vertex
            // in a per-vertex array.
            int i = 0, faceindex = 0;   // Loop counters and indexes
            int faceCount = pMesh.Faces.Count;   // Number of faces in the mesh
            int vertexCount = pMesh.Vertices.Count;   // Number of vertices in the mesh
            int unusedVerts = 0;        // Unused vertex counter

            // An invalid mesh is not examined at all and reports zero unused vertices.
            if (!pMesh.IsValid)
                return 0;

            // Create a list to hold counters for each vertex
            List<int> vertexCounters = Enumerable.Repeat(0, vertexCount).ToList();

            // Loop over faces to mark each vertex that is used
            for (faceindex = 0; faceindex < faceCount; faceindex++)
            {
                // Verify this is a valid face
                if (pMesh.Faces[faceindex].IsValid() == true)
                {
                    // Mark the counters for each of the four indices
                    MeshFace face = pMesh.Faces[faceindex];
                    // Indices are written without range checks, which relies on the mesh having
                    // passed the validity test above; for a triangle RhinoCommon repeats the third
                    // index in the fourth slot, so the fourth write marks the same vertex again.
                    vertexCounters[face[0]] = 1;
                    vertexCounters[face[1]] = 1;
                    vertexCounters[face[2]] = 1;
                    vertexCounters[face[3]] = 1;
                }
            }

            // Run over the counters and count how many are zero
            unusedVerts = 0;
            // For example, a mesh with 5 vertices and one triangle using 0, 1 and 2 leaves
            // counters [1,1,1,0,0], so 2 vertices are unused.
            for (i = 0; i < vertexCount; i++)
            {
                // A counter stays 0 only if no valid face referenced that vertex; faces that
                // failed their own validity test mark nothing.
                if (vertexCounters[i] == 0)
                    unusedVerts++;
            }

            // Return the number of unused vertices
            return unusedVerts;
        }

        /// <summary>
        /// Counts the number of bogus vertex normals. Helps to count the number of zero vertex normals as well.
        /// </summary>
        static int CountBogusVertexNormals(Mesh pMesh, ref int ZeroCt)
        {
            // if there aren't any normals, return
            if (!pMesh.Normals.Any())
                return 0;

            // Counts vertex normals whose squared length lies outside a small band around 1, and
            // separately counts normals that are exactly zero.
            int vertexCt = pMesh.Normals.Count;
            int badNormalCt = 0;
            // The zero count is reset here, so whatever the caller passed in is overwritten when
            // normals exist; with no normals the early return leaves it untouched.
            ZeroCt = 0;
            for (int i = 0; i < vertexCt; i++)
            {
                // Working with the squared length avoids a square root; the band [0.985, 1.015] on
                // the square corresponds to a length of roughly 0.992 to 1.007.
                float sumsq = (pMesh.Normals[i].X * pMesh.Normals[i].X
                            + pMesh.Normals[i].Y * pMesh.Normals[i].Y
                            + pMesh.Normals[i].Z * pMesh.Normals[i].Z);
                // For example a normal (0.99,0,0) has squared length 0.9801, below 0.985, so it is
                // counted as bogus.
                if ((0.985 > sumsq) || (1.015 < sumsq))
                    badNormalCt++;
                // An exact zero vector also fails the band test above, so every zero normal is
                // counted in both totals.
                if (0.0f == sumsq)
                    ZeroCt++;
            }

            // The return value includes the zero-length normals; the ref parameter carries that
            // subset separately.
            return badNormalCt;
        }

        /// <summary>
        /// Runs the full check over the given references using a freshly constructed
        /// CRhCheckMeshOutput and returns it with its accumulated totals; the text report is
        /// discarded.
        /// </summary>
        public static CRhCheckMeshOutput CheckStoredMesh(ObjRef[] objRefs, string logHeader)
        {
            TextLog textLog;
            // Whatever flag values a new CRhCheckMeshOutput carries decide which checks run,
            // because none are set here.
            var parameters = new CRhCheckMeshOutput();
            // The boolean result and the log are ignored, so a caller learns only the per-category
            // totals.
            RhCheckMesh(objRefs, out textLog, ref parameters);
            // Because the output object is new on each call, these totals cover only this call's
            // objects.
            return parameters;
        }
    }
}
