using System;
using System.Collections.Generic;
using System.Globalization;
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
  /// <summary>
  /// How a quad is found to be out of plane; the values are the order of the dialog's radio buttons.
  /// </summary>
  public enum SelectionCriteria
  {
    Distance,
    Angle,
    Both
  }

  /// <summary>
  /// A quad is out of plane by the distance between its two diagonals and by the angle between the
  /// normals of the triangles ABC and ACD. The quads past the criterion (past both values for Both) are
  /// split in two along the diagonal the split method picks: the shorter or longer one, the one giving
  /// the smaller or larger total triangle area, or the smaller or larger angle between the triangles.
  /// Every property change recomputes the quads and the preview.
  /// </summary>
  class TriangulateNonPlanarQuadsViewModel : ViewModel
  {
    readonly RhinoDoc m_doc;
    readonly ObjRef m_objref;
    readonly Mesh m_mesh;
    readonly TriangulateNonPlanarQuadsDlg m_dlg;
    readonly HilightMesh m_hilights = new HilightMesh();
    readonly List<int> m_quads = new List<int>();
    double m_angle_in_degrees;
    double m_distance;
    int m_selection_method;
    int m_split_method;

    public double AngleInDegrees
    {
      get { return m_angle_in_degrees; }
      set { SetProperty(value, ref m_angle_in_degrees); }
    }

    public double Distance
    {
      get { return m_distance; }
      set { SetProperty(value, ref m_distance); }
    }

    public int SelectionMethod
    {
      get { return m_selection_method; }
      set { SetProperty(value, ref m_selection_method); }
    }

    public int SplitMethod
    {
      get { return m_split_method; }
      set { SetProperty(value, ref m_split_method); }
    }

    public TriangulateNonPlanarQuadsViewModel(RhinoDoc doc, ObjRef objref, double angleInDegrees, double distance, int selectionMethod, int splitMethod)
    {
      m_doc = doc;
      m_objref = objref;
      m_mesh = objref.Mesh();
      m_angle_in_degrees = angleInDegrees;
      m_distance = distance;
      m_selection_method = selectionMethod;
      m_split_method = splitMethod;
      m_dlg = new TriangulateNonPlanarQuadsDlg(ExtractMeshFacesByEdgeLengthViewModel.GetIncrement(distance), selectionMethod) { DataContext = this };
      // The radio checked in the dialog's constructor enables its steppers only now that there is a
      // data context.
      m_dlg.SelectionCriteriaChanged();
      PropertyChanged += (sender, e) => UpdateView();
    }

    static double DiagonalDistance(Point3d a, Point3d b, Point3d c, Point3d d)
    {
      var n = Vector3d.CrossProduct(c - a, d - b);
      // Parallel diagonals only occur in a degenerate quad, which has no out-of-plane distance.
      if (!n.Unitize())
        return 0;
      return Math.Abs(n * (b - a));
    }

    static double FoldAngle(Point3d a, Point3d b, Point3d c, Point3d d)
    {
      return Vector3d.VectorAngle(Vector3d.CrossProduct(b - a, c - a), Vector3d.CrossProduct(c - a, d - a));
    }

    static double Area(Point3d a, Point3d b, Point3d c)
    {
      return Vector3d.CrossProduct(b - a, c - a).Length / 2;
    }

    void Corners(int faceIndex, out Point3d a, out Point3d b, out Point3d c, out Point3d d)
    {
      Corners(m_mesh, faceIndex, out a, out b, out c, out d);
    }

    static void Corners(Mesh mesh, int faceIndex, out Point3d a, out Point3d b, out Point3d c, out Point3d d)
    {
      var face = mesh.Faces[faceIndex];
      a = mesh.Vertices.Point3dAt(face.A);
      b = mesh.Vertices.Point3dAt(face.B);
      c = mesh.Vertices.Point3dAt(face.C);
      d = mesh.Vertices.Point3dAt(face.D);
    }

    bool IsOutOfPlane(int faceIndex)
    {
      if (!m_mesh.Faces[faceIndex].IsQuad)
        return false;
      Corners(faceIndex, out var a, out var b, out var c, out var d);
      var by_distance = DiagonalDistance(a, b, c, d) > Math.Max(Distance, RhinoMath.ZeroTolerance);
      var by_angle = RhinoMath.ToDegrees(FoldAngle(a, b, c, d)) > Math.Max(AngleInDegrees, RhinoMath.ZeroTolerance);
      switch ((SelectionCriteria)SelectionMethod)
      {
        case SelectionCriteria.Distance:
          return by_distance;
        case SelectionCriteria.Angle:
          return by_angle;
        default:
          return by_distance && by_angle;
      }
    }

    /// <summary>Whether the split method picks the diagonal from A to C rather than from B to D.</summary>
    bool SplitAlongAC(int faceIndex)
    {
      Corners(faceIndex, out var a, out var b, out var c, out var d);
      double ac, bd;
      switch (SplitMethod)
      {
        case 0:
        case 1:
          ac = a.DistanceTo(c);
          bd = b.DistanceTo(d);
          break;
        case 2:
        case 3:
          ac = Area(a, b, c) + Area(a, c, d);
          bd = Area(a, b, d) + Area(b, c, d);
          break;
        default:
          ac = FoldAngle(a, b, c, d);
          bd = FoldAngle(b, c, d, a);
          break;
      }
      // Even methods take the smaller measure, odd ones the larger.
      return SplitMethod % 2 == 0 ? ac <= bd : ac >= bd;
    }

    void MakeQuadList()
    {
      m_quads.Clear();
      if (m_mesh == null)
        return;
      for (var i = 0; i < m_mesh.Faces.Count; i++)
        if (IsOutOfPlane(i))
          m_quads.Add(i);
    }

    public void UpdateView()
    {
      m_hilights.Enabled = false;
      MakeQuadList();
      var preview = new Mesh();
      if (m_mesh != null)
      {
        foreach (var v in m_mesh.Vertices)
          preview.Vertices.Add(v);
        foreach (var i in m_quads)
          preview.Faces.AddFace(m_mesh.Faces[i]);
      }
      m_hilights.SetHiLightMeshes(new List<Mesh> { preview }, true);
      m_hilights.Enabled = true;
      RhinoApp.SetCommandPrompt(string.Format(Localization.LocalizeString("{0} quads to triangulate", 2010), m_quads.Count));
      m_doc.Views.Redraw();
    }

    /// <summary>
    /// Picks a mesh face and takes its out-of-plane distance (measure 0) or angle (measure 1) as the
    /// criterion's value; a triangle or a cancelled pick changes nothing.
    /// </summary>
    public Result SetValueByFace(int measure)
    {
      var go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select a quad", 2011));
      go.GeometryFilter = ObjectType.MeshFace;
      go.SubObjectSelect = true;
      if (go.Get() != GetResult.Object)
        return go.CommandResult();
      var mesh = go.Object(0).Mesh();
      var index = go.Object(0).GeometryComponentIndex.Index;
      m_doc.Objects.UnselectAll();
      if (mesh == null || index < 0 || !mesh.Faces[index].IsQuad)
        return Result.Nothing;
      Corners(mesh, index, out var a, out var b, out var c, out var d);
      if (measure == 0)
        Distance = DiagonalDistance(a, b, c, d);
      else
        AngleInDegrees = RhinoMath.ToDegrees(FoldAngle(a, b, c, d));
      return Result.Success;
    }

    public Result Dialog()
    {
      var dlg = new CommandDialog
      {
        Title = Localization.LocalizeString("Triangulate Non-Planar Quads", 2012),
        Content = m_dlg
      };
      var rc = dlg.ShowSemiModal(m_doc, RhinoEtoApp.MainWindow);
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();
      return rc;
    }

    /// <summary>Loops until Enter accepts (Success) or the prompt is cancelled.</summary>
    public Result CommandLine()
    {
      var split_methods = new[] { "ShortestDiagonal", "LongestDiagonal", "MinimumArea", "MaximumArea", "MinimumAngle", "MaximumAngle" };
      var go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Triangulate quads out of plane, press Enter when done", 2013));
      go.AcceptNothing(true);
      var result = Result.Success;
      while (result == Result.Success)
      {
        go.ClearCommandOptions();
        var distance = new OptionDouble(Distance, true, 0);
        var angle = new OptionDouble(AngleInDegrees, 0, 180);
        var criteria_index = go.AddOptionEnumList(Localization.LocalizeCommandOptionName("SelectBy", 2014), (SelectionCriteria)SelectionMethod);
        var distance_index = go.AddOptionDouble(Localization.LocalizeCommandOptionName("Distance", 2015), ref distance);
        var angle_index = go.AddOptionDouble(Localization.LocalizeCommandOptionName("Angle", 2016), ref angle);
        var split_index = go.AddOptionList(Localization.LocalizeCommandOptionName("SplitMethod", 2017), split_methods, SplitMethod);
        var quad_index = go.AddOption(Localization.LocalizeCommandOptionName("SelectQuad", 2018));

        var rc = go.Get();
        if (rc == GetResult.Nothing)
          break;
        if (rc != GetResult.Option)
        {
          result = Result.Cancel;
          break;
        }

        var index = go.Option().Index;
        if (index == criteria_index)
          SelectionMethod = (int)go.GetSelectedEnumValue<SelectionCriteria>();
        else if (index == distance_index)
          Distance = distance.CurrentValue;
        else if (index == angle_index)
          AngleInDegrees = angle.CurrentValue;
        else if (index == split_index)
          SplitMethod = go.Option().CurrentListOptionIndex;
        else if (index == quad_index && SetValueByFace(SelectionMethod == (int)SelectionCriteria.Angle ? 1 : 0) == Result.Cancel)
          result = Result.Cancel;
      }
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();
      return result;
    }

    /// <summary>Splits the listed quads in the document's mesh; each quad becomes two triangles.</summary>
    public bool UpdateDoc()
    {
      MakeQuadList();
      if (m_mesh == null || m_quads.Count == 0)
        return false;
      var mesh = m_mesh.DuplicateMesh();
      foreach (var i in m_quads)
      {
        var f = mesh.Faces[i];
        if (SplitAlongAC(i))
        {
          mesh.Faces.SetFace(i, f.A, f.B, f.C);
          mesh.Faces.AddFace(f.A, f.C, f.D);
        }
        else
        {
          mesh.Faces.SetFace(i, f.A, f.B, f.D);
          mesh.Faces.AddFace(f.B, f.C, f.D);
        }
      }
      mesh.FaceNormals.ComputeFaceNormals();
      mesh.Normals.ComputeNormals();
      var rc = m_doc.Objects.Replace(m_objref.ObjectId, mesh);
      RhinoApp.WriteLine(Localization.LocalizeString("Triangulated {0} quads.", 2019), m_quads.Count);
      m_doc.Views.Redraw();
      return rc;
    }
  }
}
