/*
 * Finds a mesh's topology edges by one of two tests, highlights them, and then either selects them
 * on the picked object or adds the highlight lines to the document. ExtractBy 0 keeps edges that
 * have at most one face, or whose two faces use different mesh vertices at an end. ExtractBy 1
 * keeps edges whose first two face normals meet at an angle between the two bounds. The
 * constructor builds the dialog with this object as its DataContext and hooks PropertyChanged to
 * UpdateView. A change made through the public properties rebuilds the edge list and the
 * highlight. Dialog and CommandLine are alternative front ends, and both turn the highlight off
 * when they return.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Forms;

namespace Commands.Commands
{
  internal class ExtractMeshEdgesViewModel : ViewModel
  {
    /// <summary>
    /// Preview lines for the edges in m_index_array, rebuilt by UpdateView and passed to
    /// AddDisplayLinesToDoc.
    /// </summary>
    readonly HilightMesh m_hilights = new HilightMesh();
    readonly ExtractMeshEdgesDlg m_dlg;
    readonly RhinoDoc m_doc;
    readonly Mesh m_mesh;
    readonly ObjRef m_objref;
    /// <summary>
    /// Upper bound of the inclusive angle range; with GreaterThan 10 and LessThan 90, a 45° edge is
    /// kept and a 5° edge is not.
    /// </summary>
    double m_less_than_angle_degrees;
    double m_greater_than_angle_degrees;
    /// <summary>
    /// 0 selects the unwelded test and 1 the break-angle test; any other value leaves the previous
    /// edge list in place.
    /// </summary>
    int m_extract_by;
    bool m_b_join_results;
    readonly bool m_b_select_only;
    /// <summary>
    /// Topology edge indices of the current result, shared by the two list builders, UpdateView and
    /// SelectEdgesInModel.
    /// </summary>
    readonly List<int> m_index_array;

    public double LessThanAngleDegrees
    {
      get { return m_less_than_angle_degrees; }
      // SetProperty raises PropertyChanged, and the handler added in the constructor turns that
      // into a full UpdateView.
      set { SetProperty(value, ref m_less_than_angle_degrees); }
    }

    public double GreaterThanAngleDegrees
    {
      get { return m_greater_than_angle_degrees; }
      set { SetProperty(value, ref m_greater_than_angle_degrees); }
    }

    public int ExtractBy
    {
      get { return m_extract_by; }
      set { SetProperty(value, ref m_extract_by); }
    }

    public bool JoinResults
    {
      get { return m_b_join_results; }
      set { SetProperty(value, ref m_b_join_results); }
    }

    public HilightMesh GetHilights
    {
      get { return m_hilights; }
    }

    public ExtractMeshEdgesViewModel(RhinoDoc doc, ObjRef objref, Mesh mesh, double lessThanAngleDegrees, double greaterThanAngleDegrees, int extractBy, bool joinResults, bool bSelectOnly)
    {
      m_less_than_angle_degrees = lessThanAngleDegrees;
      m_greater_than_angle_degrees = greaterThanAngleDegrees;
      m_extract_by = extractBy;
      m_b_join_results = joinResults;
      m_doc = doc;
      m_mesh = mesh;
      m_objref = objref;
      m_b_select_only = bSelectOnly;

      m_index_array = new List<int>();

      m_dlg = new ExtractMeshEdgesDlg(ExtractMeshFacesByEdgeLengthViewModel.GetIncrement(m_less_than_angle_degrees), bSelectOnly)
      {
        DataContext = this
      };
      m_dlg.ExtractByChanged();

      // Added after the fields are written directly, so no update runs during construction; the
      // caller must call UpdateView to show the first result.
      PropertyChanged += (sender, e) => UpdateView();
    }

    private void MakeBreakAngleEdgeList()
    {
      m_index_array.Clear();

      if (m_mesh == null)
        return;

      // Face normals are computed on demand; if the counts still differ, the list stays empty
      // rather than indexing past the normals.
      if (m_mesh.Faces.Count != m_mesh.FaceNormals.Count)
        if (!m_mesh.FaceNormals.ComputeFaceNormals() || m_mesh.Faces.Count != m_mesh.FaceNormals.Count)
          return;

      int edge_count = m_mesh.TopologyEdges.Count;
      for (int i = 0; i < edge_count; i++)
      {
        int[] faces = m_mesh.TopologyEdges.GetConnectedFaces(i);
        // Naked edges cannot form an angle and are skipped; on edges with more than two faces,
        // only the first two are compared.
        if (2 > faces.Length)
          continue;

        Vector3f va = m_mesh.FaceNormals[faces[0]];
        Vector3f vb = m_mesh.FaceNormals[faces[1]];
        // Degenerate faces give zero-length normals, whose angle is undefined and would divide by
        // zero in NormalAngle.
        if (Math.Abs(va.Length) < RhinoMath.ZeroTolerance || Math.Abs(vb.Length) < RhinoMath.ZeroTolerance)
          continue;

        double degrees = RhinoMath.ToDegrees(NormalAngle(va, vb));
        if (GreaterThanAngleDegrees <= degrees && degrees <= LessThanAngleDegrees)
          m_index_array.Add(i);
      }
    }

    // Angle in radians between two face normals. Rounding can push the normalized dot product
    // slightly beyond ±1, and Acos would then return NaN. For example, 1.0000001 is clamped to 1,
    // giving 0°.
    private static double NormalAngle(Vector3f va, Vector3f vb)
    {
      double dDot = va * vb / (va.Length * vb.Length);
      if (dDot > 1.0)
        dDot = 1.0;
      else if (dDot < -1.0)
        dDot = -1.0;
      return Math.Acos(dDot);
    }

    private void MakeUnweldedEdgeList()
    {
      m_index_array.Clear();

      if (m_mesh == null)
        return;

      int edge_count = m_mesh.TopologyEdges.Count;
      int vertex_1a_top_index = -1, vertex_1b_top_index = -1, vertex_2a_top_index = -1, vertex_2b_top_index = -1;
      for (int i = 0; i < edge_count; i++)
      {
        int[] faces = m_mesh.TopologyEdges.GetConnectedFaces(i);

        // Edges with zero or one face are always kept, so naked boundaries count as unwelded.
        if (1 >= faces.Length)
        {
          m_index_array.Add(i);
          continue;
        }

        IndexPair end_points = m_mesh.TopologyEdges.GetTopologyVertices(i);
        int[] vertices1 = m_mesh.TopologyVertices.MeshVertexIndices(end_points.I);
        int[] vertices2 = m_mesh.TopologyVertices.MeshVertexIndices(end_points.J);

        // If neither end's topology vertex maps to more than one mesh vertex, the two faces must
        // share the same vertices, so the edge is welded.
        if (2 > vertices1.Length && 2 > vertices2.Length)
          continue;

        MeshFace mesh_face1 = m_mesh.Faces[faces[0]];
        MeshFace mesh_face2 = m_mesh.Faces[faces[1]];

        // All four corner slots are checked because a triangle stores its third vertex again in
        // the fourth slot.
        for (int j = 0; 4 > j; j++)
        {
          if (end_points.I == m_mesh.TopologyVertices.TopologyVertexIndex(mesh_face1[j]))
            vertex_1a_top_index = mesh_face1[j];
          else if (end_points.J == m_mesh.TopologyVertices.TopologyVertexIndex(mesh_face1[j]))
            vertex_1b_top_index = mesh_face1[j];
        }

        for (int j = 0; j < 4; j++)
        {
          if (end_points.I == m_mesh.TopologyVertices.TopologyVertexIndex(mesh_face2[j]))
            vertex_2a_top_index = mesh_face2[j];
          else if (end_points.J == m_mesh.TopologyVertices.TopologyVertexIndex(mesh_face2[j]))
            vertex_2b_top_index = mesh_face2[j];
        }

        // Are both ends welded?
        if (vertex_1a_top_index == vertex_2a_top_index && vertex_1b_top_index == vertex_2b_top_index)
          continue;

        // Reached when the faces use a different mesh vertex at either end, for example vertex 7
        // in one face and 12 in the other at end I.
        m_index_array.Add(i);
      }
    }

    public void UpdateView()
    {
      // The highlight is disabled while the list and lines are rebuilt, then re-enabled once
      // MakeEdgeLines has finished.
      m_doc.Objects.UnselectAll();
      m_hilights.Enabled = false;
      switch (m_extract_by)
      {
        case 0:
          MakeUnweldedEdgeList();
          break;
        case 1:
          MakeBreakAngleEdgeList();
          break;
      }

      RhinoApp.SetCommandPrompt(string.Format(Localization.LocalizeString("Selected {0} edges", 475), m_index_array.Count));
      m_hilights.MakeEdgeLines(m_mesh, m_index_array, true);
      m_hilights.Enabled = true;
      m_doc.Views.Redraw();
    }

    public Result SelectEdgesInModel()
    {
      RhinoObject rhino_obj = m_objref?.Object();

      if (rhino_obj == null)
        return Result.Failure;

      int i;
      int edge_count = m_index_array.Count;
      if (edge_count == 0)
        return Result.Failure;

      // The starting value of 2 lets the loop begin. The loop stops at the first SelectSubObject
      // call that does not return 2, and that value makes the method fail.
      int r = 2;
      for (i = 0; edge_count > i && 2 == r; i++)
      {
        ComponentIndex ci = new ComponentIndex(ComponentIndexType.MeshTopologyEdge, m_index_array[i]);
        r = rhino_obj.SelectSubObject(ci, true, true, true);
      }
      // The view is redrawn even when selection stops partway, so any edges already selected are
      // shown.
      m_doc.Views.Redraw();

      if (2 != r)
        return Result.Failure;

      return Result.Success;
    }

    public Result AddDisplayLinesToDoc()
    {
      if (m_objref?.Object() == null || m_objref.Object().Attributes == null)
        return Result.Failure;

      // Delegates to a shared helper in another view model, passing the picked object's attributes
      // and the current highlight lines.
      return ExtractMeshFacesByDraftAngleViewModel.AddDisplayLinesToDoc(m_objref.Object().Attributes, m_doc, GetHilights, JoinResults);
    }

    public Result Dialog()
    {
      var command_dialog = new CommandDialog
      {
        Title = m_b_select_only ? Localization.LocalizeString("Select Edges", 310) : Localization.LocalizeString("Extract edges", 413),
        Content = m_dlg,
        DefaultButton = { Text = !m_b_select_only ? Localization.LocalizeString("Extract", 434) : Localization.LocalizeString("Select", 337) }
      };

      Result rc = command_dialog.ShowSemiModal(m_doc, RhinoEtoApp.MainWindow);
      // The highlight is turned off whatever the dialog returns, so no preview is left on screen.
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();
      return rc;
    }

    public Result GetAngleBetweenFaceNormalsForEdge(bool bGreaterThan)
    {
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();

      var go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select mesh edge", 415));
      go.GeometryFilter = ObjectType.MeshEdge;
      // Lets the user type an angle instead of picking an edge, and Enter accept the default.
      go.AcceptNumber(true, true);
      go.AcceptNothing(true);

      if (bGreaterThan)
      {
        go.SetCommandPromptDefault(string.Format(Localization.LocalizeString("GreaterThanAngleDegrees: {0}", 476), GreaterThanAngleDegrees));
        go.SetDefaultNumber(GreaterThanAngleDegrees);
      }
      else
      {
        go.SetCommandPromptDefault(string.Format(Localization.LocalizeString("LessThanAngleDegrees: {0}", 477), LessThanAngleDegrees));
        go.SetDefaultNumber(LessThanAngleDegrees);
      }

      GetResult rc = GetResult.Object;
      Result result = Result.Cancel;
      // The prompt repeats after a pick that yields no measurement: a non-edge component, a null
      // mesh, or an edge with fewer than two faces.
      while (GetResult.Object == rc)
      {
        m_doc.Objects.UnselectAll();
        m_doc.Views.Redraw();
        rc = go.Get();
        result = go.CommandResult();
        if (GetResult.Number == rc)
        {
          double number = go.Number();
          // Typed angles are clamped to 0–180, so 200 becomes 180 and -5 becomes 0.
          if (0.0 > number)
            number = 0.0;
          else if (180 < number)
            number = 180;

          if (bGreaterThan)
            GreaterThanAngleDegrees = number;
          else
            LessThanAngleDegrees = number;
          break;
        }
        if (GetResult.Object == rc)
        {
          Mesh mesh = go.Object(0).Mesh();
          if (mesh != null)
          {
            if (mesh.Faces.Count != mesh.FaceNormals.Count)
              if (!mesh.FaceNormals.ComputeFaceNormals() || mesh.Faces.Count != mesh.FaceNormals.Count)
                return Result.Failure;

            ComponentIndex ci = go.Object(0).GeometryComponentIndex;
            if (ComponentIndexType.MeshTopologyEdge == ci.ComponentIndexType)
            {
              int[] faces = mesh.TopologyEdges.GetConnectedFaces(ci.Index);
              if (2 > faces.Length)
              {
                RhinoApp.WriteLine(Localization.LocalizeString("Edge must have at least 2 faces assoociated with it.", 416));
              }
              else
              {
                Vector3f va = mesh.FaceNormals[faces[0]];
                Vector3f vb = mesh.FaceNormals[faces[1]];
                // If either normal is unset, the bound keeps its value, but the loop still ends.
                if (Vector3f.Unset != va && Vector3f.Unset != vb)
                {
                  double radians = NormalAngle(va, vb);
                  if (bGreaterThan)
                    GreaterThanAngleDegrees = RhinoMath.ToDegrees(radians);
                  else
                    LessThanAngleDegrees = RhinoMath.ToDegrees(radians);
                }
                break;
              }
            }
          }
        }
      }

      // Every exit that reaches this point clears the prompt and rebuilds the list with whatever
      // bound was set.
      RhinoApp.SetCommandPrompt("");
      UpdateView();
      return result;
    }

    public Result CommandLine()
    {
      var rc = Result.Success;

      var go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Change option or press Enter to accept", 417));
      go.AcceptNothing(true);
      for (; Result.Success == rc;)
      {
        // The option indices are reset on each pass, so a value of -1 never matches an option that
        // was not added.
        int less_than_angle_index = -1, greater_than_angle_index = -1, join_index = -1;

        // The toggle reads on (Unwelded) when ExtractBy is 0 and off (BreakAngle) otherwise.
        var unwelded = new OptionToggle(ExtractBy == 0, Localization.LocalizeCommandOptionValue("BreakAngle", 390), Localization.LocalizeCommandOptionValue("Unwelded", 391));
        var join_results = new OptionToggle(JoinResults, Localization.LocalizeCommandOptionValue("No", 392), Localization.LocalizeCommandOptionValue("Yes", 404));

        go.ClearCommandOptions();

        int unwelded_index = !m_b_select_only
          ? go.AddOptionToggle(Localization.LocalizeCommandOptionName("ExtractBy", 231), ref unwelded)
          : go.AddOptionToggle(Localization.LocalizeCommandOptionName("SelectBy", 232), ref unwelded);

        // Angle options are offered only in break-angle mode, because the unwelded test ignores
        // them.
        if (ExtractBy != 0)
        {
          greater_than_angle_index = go.AddOption(Localization.LocalizeCommandOptionName("GreaterThanAngle", 233), GreaterThanAngleDegrees.ToString(CultureInfo.InvariantCulture));
          less_than_angle_index = go.AddOption(Localization.LocalizeCommandOptionName("LessThanAngle", 234), LessThanAngleDegrees.ToString(CultureInfo.InvariantCulture));
        }
        if (!m_b_select_only)
          join_index = go.AddOptionToggle(Localization.LocalizeCommandOptionName("JoinResults", 235), ref join_results);

        GetResult rc2 = go.Get();

        // A non-success command result, such as from Escape, ends the loop and is returned to the
        // caller.
        rc = go.CommandResult();
        if (Result.Success != rc)
          break;

        if (GetResult.Option == rc2 && null != go.Option())
        {
          if (greater_than_angle_index == go.Option().Index)
            GetAngleBetweenFaceNormalsForEdge(true);
          else if (less_than_angle_index == go.Option().Index)
            GetAngleBetweenFaceNormalsForEdge(false);
          else if (unwelded_index == go.Option().Index)
            ExtractBy = unwelded.CurrentValue ? 0 : 1;
          else if (join_index == go.Option().Index)
            JoinResults = join_results.CurrentValue;
          // The options are rebuilt on the next pass so that they show the updated values.
          continue;
        }
        // Enter or cancel accepts the current settings.
        if (GetResult.Nothing == rc2 || GetResult.Cancel == rc2)
          break;
      }

      m_hilights.Enabled = false;
      m_doc.Views.Redraw();
      return rc;
    }
  }
}
