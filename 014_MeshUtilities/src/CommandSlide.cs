/*
 * Drives an interactive edge slide: a point-picking class, constrained to the selected meshes,
 * turns the cursor position into a slide amount. It runs one Slider per selected object and shows
 * each result as a display override on that document object. The constructor builds a Slider for
 * each object ID from its selected component indices and appends every mesh into one combined
 * mesh, which serves only as the pick constraint. On each mouse move, the nearest pick edge across
 * all sliders sets the shared Amount, every slider is reprocessed, and the draw handler paints
 * slide-direction arrows and preview lines. After the pick ends, SlidedMeshes or SlidedTopVertices
 * collect the results, using an entered number as the amount if there is one, and disposing clears
 * the overrides. A settings singleton created on first access holds proportional mode, smoothness
 * and edge-picking options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Input.Custom;
using Rhino.Geometry;

namespace MeshUtilities
{
  class SlideGetMeshEdgePoint : GetPoint
  {
    /// <summary>
    /// Throws ArgumentException if any selected ID does not resolve to geometry. The three property
    /// setters run before _sliders exists, so they only store values, and each slider is configured
    /// explicitly inside the loop.
    /// </summary>
    public SlideGetMeshEdgePoint(RhinoDoc document, MeshSubObjectSelection meshSubObjectSelection, bool proportionalOffset, double amount, double smoothness)
    {
      _meshSubObjectSelection = meshSubObjectSelection;
      ProportionalOffset = proportionalOffset;
      Amount = amount;
      Smoothness = smoothness;
      Document = document;

      _combinedMesh = new Mesh();
      _sliders = new Dictionary<Guid, Slider>();
      foreach (var kv in _meshSubObjectSelection.ObjectComponenIndices)
      {
        Guid guid = kv.Key;
        List<ComponentIndex> componentIndices = kv.Value;
        IGeometry geometry = Geometry.FromObject(Document.Objects.FindId(guid));
        if (geometry == null)
        {
          throw new ArgumentException("Invalid objects passed to SlideGetMeshEdgePoint");
        }
        // Only the component index numbers are passed on, so the slider treats them as topology
        // edge indices of that object's mesh.
        Slider slider = new Slider(geometry, componentIndices.ConvertAll((ComponentIndex ci) => ci.Index));
        slider.Proportional = ProportionalOffset;
        slider.Amount = Amount;
        slider.Smoothness = smoothness;
        _sliders[guid] = slider;
        _combinedMesh.Append(geometry.Mesh);
      }
      // The combined mesh is the pick constraint, so the cursor snaps onto the surface of all
      // selected meshes at once.
      Constrain(_combinedMesh, false);
    }

    protected override void Dispose(bool disposing)
    {
      // Removes the preview overrides set during mouse moves, using the same object IDs they were
      // set with, so the document shows its own meshes again.
      if (_sliders != null)
      {
        foreach (KeyValuePair<Guid, Slider> kv in _sliders)
        {
          Guid guid = kv.Key;
          kv.Value.Mesh.ClearDisplayOverride(Document, guid);
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Scans every slider's pick edges and keeps the point on a finite edge segment nearest the
    /// input. If no valid edge exists, ClosestPoint stays Point3d.Unset and ClosestEdgeIndex stays
    /// -1. Reading PickEdgeIndices also builds each slider's chains, which DistanceToSlideEdge
    /// depends on afterwards.
    /// </summary>
    public Point3d CalculateClosestPoint(Point3d point)
    {
      ClosestPoint = Point3d.Unset;
      double distance = Double.MaxValue;
      ClosestEdgeIndex = -1;
      ClosestObjectId = Guid.Empty;
      foreach (var kv in _sliders)
      {
        Guid guid = kv.Key;
        Slider slider = kv.Value;
        IGeometry mesh = slider.Mesh;
        IEnumerable<int> pickEdgeIndices = slider.PickEdgeIndices;
        foreach (int ei in pickEdgeIndices)
        {
          if (mesh.TopologyEdges.IsValidEdgeId(ei))
          {
            // Passing true limits the result to the segment between the edge's two endpoints.
            Point3d closestPoint = mesh.TopologyEdges.EdgeLine(ei).ClosestPoint(point, true);
            double d = closestPoint.DistanceTo(point);
            if (d < distance)
            {
              distance = d;
              ClosestPoint = closestPoint;
              ClosestEdgeIndex = ei;
              ClosestObjectId = guid;
            }
          }
        }
      }
      return ClosestPoint;
    }

    protected override void OnMouseMove(GetPointMouseEventArgs e)
    {
      CalculateClosestPoint(e.Point);
      if (ClosestPoint.IsValid)
      {
        // Distance to the nearer chain vertex on the picked edge, signed positive when that edge
        // is one of the slider's positive slide edges.
        double pointDistance = _sliders[ClosestObjectId].DistanceToSlideEdge(ClosestEdgeIndex, ClosestPoint);
        double distance;
        if (_sliders[ClosestObjectId].IsPositiveSlideEdge(ClosestEdgeIndex))
          distance = pointDistance;
        else
          distance = -pointDistance;
        double edgeLength = _sliders[ClosestObjectId].Mesh.TopologyEdges.EdgeLine(ClosestEdgeIndex).Length;
        // Example: picking 1 unit from the chain vertex on a positive edge of length 4 gives 0.25
        // in proportional mode and 1.0 otherwise.
        if (ProportionalOffset)
          Amount = distance / edgeLength;
        else
          Amount = distance;

        // Every slider gets the same amount, so all selected objects slide together even though
        // only one edge was picked. A slider whose amount is rejected sets no new override, so its
        // previous one stays.
        foreach (KeyValuePair<Guid, Slider> kv in _sliders)
        {
          Slider slider = kv.Value;
          slider.Proportional = ProportionalOffset;
          slider.Amount = Amount;
          slider.Process();
          if (slider.Succeeded)
            slider.ResultMesh.SetAsDisplayOverride(Document, kv.Key);
        }
      }

      
      base.OnMouseMove(e);
    }

    /// <summary>
    /// Arrows mark each chain vertex's positive slide edge, showing which direction counts as
    /// positive. Preview lines appear only once the cursor has a closest point and that slider's
    /// processing succeeded.
    /// </summary>
    protected override void OnDynamicDraw(GetPointDrawEventArgs e)
    {
      if (_sliders != null)
      {
        foreach (Slider slider in _sliders.Values)
        {
          foreach (Line line in slider.PositiveSlideEdgeLines)
          {
            e.Display.DrawArrow(line, System.Drawing.Color.AliceBlue, 15, 0);
          }
        }
      }

      if (ClosestPoint.IsValid)
      {
        e.Display.DrawPoint(ClosestPoint, Rhino.ApplicationSettings.AppearanceSettings.DefaultObjectColor);

        if (_sliders != null)
        {
          foreach (var slider in _sliders.Values)
          {
            if (slider.Status == Slider.EStatus.Succeeded)
            {
              e.Display.DrawLines(slider.PreviewLines, System.Drawing.Color.Black);
            }
          }
        }
      }
    }

    /// <summary>
    /// The value is pushed to every slider only when it changes, and each slider then discards its
    /// cached result; ProportionalOffset and Smoothness follow the same pattern.
    /// </summary>
    public double Amount
    {
      get
      {
        return _amount;
      }
      set
      {
        if (_amount != value)
        {
          if (_sliders != null)
          {
            foreach (KeyValuePair<Guid, Slider> kv in _sliders)
            {
              kv.Value.Amount = value;
            }
          }
          _amount = value;
        }
      }
    }

    public bool ProportionalOffset
    {
      get
      {
        return _proportionalOffset;
      }
      set
      {
        if (_proportionalOffset != value)
        {
          if (_sliders != null)
          {
            foreach (KeyValuePair<Guid, Slider> kv in _sliders)
            {
              kv.Value.Proportional = value;
            }
          }
          _proportionalOffset = value;
        }
      }
    }

    public double Smoothness
    {
      get
      {
        return _smoothness;
      }
      set
      {
        if (_smoothness != value)
        {
          if (_sliders != null)
          {
            foreach (KeyValuePair<Guid, Slider> kv in _sliders)
            {
              kv.Value.Smoothness = value;
            }
          }
          _smoothness = value;
        }
      }
    }

    /// <summary>
    /// If the user entered a number instead of picking, it becomes the amount and every slider is
    /// reprocessed. Sliders whose processing did not succeed, including ones never processed, are
    /// left out of the result.
    /// </summary>
    public Dictionary<Guid, IGeometry> SlidedMeshes()
    {
      if (this.Result() == Rhino.Input.GetResult.Number)
      {
        Amount = this.Number();
        foreach (KeyValuePair<Guid, Slider> kv in _sliders)
        {
          kv.Value.Process();
        }
      }

      Dictionary<Guid, IGeometry> rc = new Dictionary<Guid, IGeometry>();
      foreach (KeyValuePair<Guid, Slider> kv in _sliders)
      {
        if (kv.Value.Succeeded)
        {
          rc.Add(kv.Key, kv.Value.ResultMesh);
        }
      }
      return rc;
    }

    /// <summary>
    /// Handles an entered number the same way as SlidedMeshes; each set holds the endpoints of that
    /// object's selected edges.
    /// </summary>
    public Dictionary<Guid, HashSet<int>> SlidedTopVertices()
    {
      if (this.Result() == Rhino.Input.GetResult.Number)
      {
        Amount = this.Number();
        foreach (KeyValuePair<Guid, Slider> kv in _sliders)
        {
          kv.Value.Process();
        }
      }

      Dictionary<Guid, HashSet<int>> rc = new Dictionary<Guid, HashSet<int>>();
      foreach (KeyValuePair<Guid, Slider> kv in _sliders)
      {
        if (kv.Value.Succeeded)
        {
          rc.Add(kv.Key, kv.Value.SlidedTopVertices);
        }
      }
      return rc;
    }

    private MeshSubObjectSelection _meshSubObjectSelection;
    private Dictionary<Guid, Slider> _sliders;
    private double _amount;
    private bool _proportionalOffset;
    private double _smoothness;
    private Mesh _combinedMesh;
    public RhinoDoc Document { get; private set; }
    /// <summary>
    /// These three hold the outcome of the most recent CalculateClosestPoint call and are read by
    /// the mouse-move and draw handlers.
    /// </summary>
    public int ClosestEdgeIndex { get; private set; }
    public Point3d ClosestPoint { get; private set; }
    public Guid ClosestObjectId { get; private set; }
  }

  /// <summary>
  /// A single shared instance, created on first access, keeps the last used options between runs;
  /// its edge-picking settings start with EdgeLoopMode off.
  /// </summary>
  class SlideCommandSettings
  {
    static SlideCommandSettings _instance;
    SlideCommandSettings()
    {
    }

    public static SlideCommandSettings Instance
    {
      get
      {
        if (_instance == null)
          _instance = new SlideCommandSettings();
        return _instance;
      }
    }

    bool _proportional;
    public bool Proportional
    {
      get { return _proportional; }
      set { _proportional = value; }
    }

    double _smoothness;
    public double Smoothness
    {
      get { return _smoothness; }
      set { _smoothness = value; }
    }

    Utilities.GetMeshEdgesSettings _getMeshEdgesSettings = new Utilities.GetMeshEdgesSettings {
      EdgeLoopMode = false
    };
    public Utilities.GetMeshEdgesSettings GetMeshEdgesSettings
    {
      get { return _getMeshEdgesSettings; }
      set { _getMeshEdgesSettings = value; }
    }
  }
}
