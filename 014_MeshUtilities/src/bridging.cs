/*
 * Builds a quad-grid mesh that bridges two selected mesh edge chains with equal edge counts.
 * ValidateSelection must succeed first: it groups the selected edge components per object, orders
 * them without junctions, requires exactly two chains with matching edge counts and records the
 * chain ends as four control points. Process then aligns the chains, applies any end flips toggled
 * by OnClick, and fills a (Segments + 1) by (edges + 1) grid blended between a straight line and a
 * cubic curve. Changing Segments, Smoothness or a flip calls UnProcess, which discards the cached
 * bridge so the next Process rebuilds it.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;
using Rhino.Collections;

namespace MeshUtilities
{
  internal class ExtendedEdgeChainCollection : EdgeChainCollection
  {
    /// <summary>
    /// Id of the document object whose edges this collection holds; ValidateSelection sets it after
    /// construction and passes it on to each ExtendedEdgeChain.
    /// </summary>
    internal Guid _objectId;
    public ExtendedEdgeChainCollection(IGeometry mesh) :
      base(mesh)
    { }
  }
  internal class EdgeBridger
  {
    #region Private members
    // Document in which this bridger was created
    RhinoDoc _doc;
    // MeshSubObjectSelection basically contains chains. Each chain sequence of edges is remapped to be an ExtendedEdgeChain
    MeshSubObjectSelection _meshSubObjectSelection;
    Dictionary<Guid, ExtendedEdgeChainCollection> _edgeChainCollections;
    ExtendedEdgeChain[] _edgeChains;
    List<Point3d> _controlPoints;

    bool _processed;
    /// <summary>
    /// One flag per chain, toggled by OnClick. When a flag is set, Process reverses that chain's
    /// polyline and tangents after orientation matching.
    /// </summary>
    bool[] _endFlip;
    #endregion
    #region Public methods
    public EdgeBridger(RhinoDoc doc, MeshSubObjectSelection meshSubObjectSelection)
    {
      if (doc == null)
        throw new ArgumentNullException("Null document passed to EdgeBridger");
      if (meshSubObjectSelection == null)
        throw new ArgumentNullException("Null mesh sub object selection passed to EdgeBridger");
      _doc = doc;
      _meshSubObjectSelection = meshSubObjectSelection;

      Segments = 1;
      Smoothness = 0.0;

      _edgeChainCollections = null;
      _edgeChains = null;
      _controlPoints = null;

      _endFlip = new bool[2];

      UnProcess();
    }
    public void UnProcess()
    {
      _bridgeMesh = null;
      _bridgeTopVis = null;

      _orientedEndPolylines = null;
      _orientedEndTangents = null;

      _processed = false;
    }
    public void OnClick(Point3d clickPoint)
    {
      // Distance from the click to the nearer end of chain 0; dist10 does the same for chain 1
      // using control points 2 and 3. A chain is flipped only if the click lies within 0.1 of one
      // of its ends and that chain is strictly closer, so ties or misses flip nothing.
      var dist00 = Math.Min(_controlPoints[0].DistanceTo(clickPoint), _controlPoints[1].DistanceTo(clickPoint));
      var dist10 = Math.Min(_controlPoints[2].DistanceTo(clickPoint), _controlPoints[3].DistanceTo(clickPoint));
      var toler = 0.1;
      if (dist00 < toler && dist00 < dist10)
        FlipEndDirection(0);
      else if (dist10 < toler && dist10 < dist00)
        FlipEndDirection(1);
      // Runs even when nothing was flipped; in that case the bridger is still processed and
      // Process returns at once.
      Process();
    }
    private void FlipEndDirection(int i)
    {
      _endFlip[i] = !_endFlip[i];
      UnProcess();
    }
    #endregion
    #region Public properties
    public int Segments
    {
      get { return _segments; }
      set
      {
        // Only a real change discards the cached bridge, so assigning the same value keeps it.
        if (_segments != value)
        {
          _segments = value;
          UnProcess();
        }
      }
    }
    public double Smoothness
    {
      get { return _smoothness; }
      set
      {
        if (_smoothness != value)
        {
          _smoothness = value;
          UnProcess();
        }
      }
    }
    // Bridge mesh construct. Don't make these modifiable
    public IGeometry BridgeMesh
    {
      get { return _bridgeMesh; }
    }
    public HashSet<int> BridgeTopVertices
    {
      get { return _bridgeTopVis; }
    }
    public List<Point3d> ControlPoints
    {
      get { return _controlPoints == null ? new List<Point3d>() : _controlPoints; }
    }
    public List<Polyline> OrientedEndPolylines
    {
      get { return _orientedEndPolylines == null ? new List<Polyline>() : _orientedEndPolylines; }
    }
    public List<Guid> ObjectIds
    {
      get
      {
        List<Guid> outIds = new List<Guid>();
        // Stays empty until Process has succeeded. Each distinct object id appears once, so two
        // chains on one object give a single id.
        if (_processed)
        {
          foreach (var chain in _edgeChains)
          {
            if (!outIds.Contains(chain.Id))
              outIds.Add(chain.Id);
          }
        }
        return outIds;
      }
    }
    #endregion
    #region Internal methods
    internal void Process()
    {
      // This check comes before the _processed test, so calling Process before a successful
      // ValidateSelection always throws.
      if (_edgeChainCollections == null || _edgeChains == null || _controlPoints == null)
        throw new InvalidOperationException("Edge bridger has no valid selection");
      if (_processed)
        return;
      if (_edgeChains.Length != 2)
        throw new InvalidOperationException("There should be 2 chains at this time");

      // Get points and normals from two chains to operate on
      List<Point3d>[] inPoints = new List<Point3d>[2]; // End 1, End2
      List<Vector3d>[] inNormals = new List<Vector3d>[2]; // End 1, End2
      for (int chaini = 0; chaini < 2; chaini++)
      {
        inPoints[chaini] = _edgeChains[chaini].Points;
        inNormals[chaini] = _edgeChains[chaini].Normals;
      }
      // If chains are not same orientation, flip points and normals
      if (!_edgeChains[0].SameOrientations(_edgeChains[1]))
      {
        inPoints[1].Reverse();
        inNormals[1].Reverse();
      }

      _orientedEndPolylines = new List<Polyline>();
      _orientedEndPolylines.Add(new Polyline(inPoints[0]));
      _orientedEndPolylines.Add(new Polyline(inPoints[1]));
      _orientedEndTangents = new List<List<Vector3d>>();
      _orientedEndTangents.Add(inNormals[0]);
      _orientedEndTangents.Add(inNormals[1]);

      // User flips are applied on top of the automatic orientation match and reverse one end's
      // point order relative to the other.
      if (_endFlip[0])
      {
        _orientedEndPolylines[0].Reverse();
        _orientedEndTangents[0].Reverse();
      }
      if (_endFlip[1])
      {
        _orientedEndPolylines[1].Reverse();
        _orientedEndTangents[1].Reverse();
      }

      if (_edgeChains[0].EdgeCount == _edgeChains[1].EdgeCount)
      {
        _bridgeMesh = _edgeChains[0].Mesh.NewEmpty();
        _bridgeTopVis = new HashSet<int>();

        int cols = _edgeChains[0].EdgeCount;
        // + 1 for segments inbetween. Vertices = Segments + 1
        Point3d[,] vertices = new Point3d[Segments + 1, cols + 1];
        for (int j = 0; j < cols + 1; j++) // Loop over ends
        {
          Point3d end0Point = _orientedEndPolylines[0][j];
          Point3d end1Point = _orientedEndPolylines[1][j];
          Vector3d end0Tangent = _orientedEndTangents[0][j];
          Vector3d end1Tangent = _orientedEndTangents[1][j];

          // Construct bridging lines
          var lineA = new Line(end0Point, end1Point);
          // The inner control points sit one third of the gap away from each end, along that end's
          // vector from the chain normals. This gives a four-point curve that leaves each end in
          // that direction.
          var dd = end0Point.DistanceTo(end1Point) / 3.0;
          var bridgeCurve = Curve.CreateControlPointCurve(
              new Point3d[] { 
          end0Point, 
          end0Point + dd * end0Tangent, 
          end1Point + dd * end1Tangent, 
          end1Point}
              );

          // Loop over segments in-between
          for (int i = 0; i < Segments + 1; i++) 
          {
            Point3d ploa = new Point3d(), plob = new Point3d();
            if (i == 0) // Same as end0 point
            {
              // The end rows take the chain points exactly, so the bridge shares positions with
              // both chains.
              vertices[i, j] = plob = ploa = end0Point;
            }
            else if (i == Segments) // Same as end1 point
            {
              vertices[i, j] = plob = ploa = end1Point;
            }
            else
            {
              // Ends tangents interpolated with flat line
              double t = (double)(i) / (double)Segments;
              ploa = lineA.PointAt(t);
              plob = bridgeCurve.PointAtNormalizedLength(t);
              vertices[i, j] = (1.0 - Smoothness) * ploa + Smoothness * plob;
            }
          }
        }
        HashSet<int> bridgeVis;
        _bridgeMesh.AddQuadGrid(vertices, out bridgeVis);
        foreach (var vi in bridgeVis)
        {
          // The vertex indices reported by AddQuadGrid are stored as topology vertex indices of
          // the bridge mesh.
          var tvi = _bridgeMesh.TopologyVertices.TopologyVertexIndex(vi);
          _bridgeTopVis.Add(tvi);
        }
        _bridgeMesh.RebuildNormals();
      }
      else
        throw new NotImplementedException("Bridge requires same number of edges on both sides");

      _processed = true;
    }
    public bool ValidateSelection(out string sError)
    {
      // Construct ExtendedEdgeChains and validate
      Dictionary<Guid, ExtendedEdgeChainCollection> edgeChains = new Dictionary<Guid, ExtendedEdgeChainCollection>();
      // In selection, expecting only edges
      foreach (var kv in _meshSubObjectSelection.ObjectComponenIndices)
      {
        Guid id = kv.Key;
        // Each selected object becomes one collection. If the object cannot be turned into
        // geometry the result is null and an exception is thrown.
        IGeometry mesh = Geometry.FromObject(_doc.Objects.FindId(id));
        if (mesh == null)
          throw new Exception("Invalid geometry");
        var currEdgeChain = new ExtendedEdgeChainCollection(mesh);
        currEdgeChain._objectId = id; // Id
        // Components that are not edges, invalid edge ids and empty selections throw, while
        // ordering and counting problems below return false with a message.
        foreach (var ci in kv.Value)
        {
          // Assume edges
          if (!Geometry.EdgeComponentIndexTypeFilters.Contains(ci.ComponentIndexType))
            throw new Exception("Component in selection not a mesh edge");
          if (!mesh.TopologyEdges.IsValidEdgeId(ci.Index))
            throw new Exception("Comonent index in selection not valid");
          IndexPair vis = mesh.TopologyEdges.GetTopologyVertices(ci.Index);
          currEdgeChain.AddEdge(ci.Index, vis.I, vis.J);
        }
        if (currEdgeChain.Count == 0)
          throw new Exception("Empty selection found");
        edgeChains[id] = currEdgeChain;
      }
      // For each mesh obj, order all, allowing no junctions
      foreach (var kv in edgeChains)
      {
        if (!kv.Value.OrderAll(false))
        {
          sError = "2 disjoint edge chains without branches need to be selected";
          return false;
        }
      }

      // At this point ordering succeeded, find 2 chains
      List<ExtendedEdgeChain> chains = new List<ExtendedEdgeChain>();
      // Every ordered chain of every object is counted, so the two chains may both come from one
      // object or one from each of two objects.
      foreach (var kv in edgeChains)
      {
        for (int i = 0; i < kv.Value.Count; i++)
        {
          ExtendedEdgeChain orderedChain = new ExtendedEdgeChain(kv.Value[i], kv.Value.Mesh, kv.Value._objectId);
          chains.Add(orderedChain);
        }
      }
      if (chains.Count != 2)
      {
        sError = "2 edge chains need to be selected";
        return false;
      }

      // Validate chains
      if (chains[0].EdgeCount != chains[1].EdgeCount)
      {
        sError = "2 edge chains with matching number of edges need to be selected";
        return false;
      }
      // Expects only 2 geometries
      _edgeChainCollections = edgeChains;
      _edgeChains = new ExtendedEdgeChain[2] { chains[0], chains[1] };
      // Control points 0 and 1 are the start and end of chain 0, and 2 and 3 those of chain 1;
      // OnClick depends on this order.
      _controlPoints = new List<Point3d> {
        _edgeChains.First().StartPoint,
        _edgeChains.First().EndPoint,
        _edgeChains.Last().StartPoint,
        _edgeChains.Last().EndPoint
      };

      sError = "";
      return true;
    }
    #endregion
    #region Private members
    // Bridge mesh construct
    IGeometry _bridgeMesh;
    HashSet<int> _bridgeTopVis;
    /// Oriented ends. maintained aligned and correct tangent around bridge
    List<Polyline> _orientedEndPolylines;
    List<List<Vector3d>> _orientedEndTangents;

    /// Tweakable parameters
    int _segments;
    double _smoothness;
    #endregion
  }
}
