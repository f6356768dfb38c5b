/*
 * Holds the slide request for one mesh: the selected edge indices plus amount, proportional mode
 * and smoothness, and caches the slid copy. BuildElements runs once, when first needed, grouping
 * the selected edges into chains and building one SlideEdgeChain per chain. Changing any parameter
 * to a new value drops the cached result and resets Status to NotProcessed. Process then
 * duplicates the source mesh and applies every chain to that copy when the amount is acceptable.
 * The result accessors require a successful Process, while PickEdgeIndices, PositiveSlideEdgeLines
 * and IsPositiveSlideEdge build the chains on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;

namespace MeshUtilities
{
  class Slider
  {
    double _amount;
    bool _amountIsProportional;
    double _smoothness;
    IGeometry _resultMesh;
    List<Line> _positiveSlideEdgeLines;
    Dictionary<int, SlideVertex> _slideVertices;
    List<SlideEdgeChain> _slideEdgeChains;
    bool _elementsBuilt;

    /// <summary>
    /// Defaults to sliding half of each slide edge in proportional mode, with no smoothing.
    /// </summary>
    public Slider(IGeometry mesh, IEnumerable<int> edgeIndices)
    {
      Mesh = mesh;
      EdgeIndices = new List<int>(edgeIndices);
      UnProcess();
      _slideVertices = null;
      _slideEdgeChains = null;
      _positiveSlideEdgeLines = null;
      _elementsBuilt = false;

      Amount = 0.5;
      Proportional = true;
      Smoothness = 0;
    }

    public IGeometry Mesh { get; private set; }

    public List<int> EdgeIndices { get; private set; }

    /// <summary>
    /// Setting an equal value keeps the cached result, while a new value forces the next Process to
    /// rebuild it; Proportional and Smoothness behave the same way.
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
          _amount = value;
          UnProcess();
        }
      }
    }

    public bool Proportional
    {
      get
      {
        return _amountIsProportional;
      }
      set
      {
        if (_amountIsProportional != value)
        {
          _amountIsProportional = value;
          UnProcess();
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
          _smoothness = value;
          UnProcess();
        }
      }
    }

    /// <summary>
    /// Every index in EdgeIndices must be one of Mesh.TopologyEdges.EdgeIds, or the dictionary
    /// lookup throws KeyNotFoundException.
    /// </summary>
    private void BuildElements()
    {
      if (_elementsBuilt)
        return;

      // Find the distinct SlideVertices from the edges and store in hash
      _slideVertices = new Dictionary<int, SlideVertex>();
      _slideEdgeChains = new List<SlideEdgeChain>();
      EdgeChainCollection edgeChains = new EdgeChainCollection(Mesh);

      Dictionary<int, int> edgeChained = new Dictionary<int, int>();  // Keys are edge indices, value of zero for unchained, 1 for chained
      foreach (int ei in Mesh.TopologyEdges.EdgeIds)
      {
        edgeChained.Add(ei, 0);
      }

      foreach (int ei in EdgeIndices)
      {
        // The chained marker means a duplicate in EdgeIndices is added to the chain collection
        // only once.
        if (edgeChained[ei] == 0) // only start a chain assuming only one chain can be built from an edge
        {
          IndexPair ips = Mesh.TopologyEdges.GetTopologyVertices(ei);
          // Each endpoint of a selected edge becomes a slide vertex once, even when several
          // selected edges share it.
          foreach (int tvi in ips)
          {
            SlideVertex slideVertex;
            if (!_slideVertices.TryGetValue(tvi, out slideVertex))
            {
              _slideVertices[tvi] = new SlideVertex(tvi);
            }
          }
          edgeChains.AddEdge(ei, ips.I, ips.J);
          edgeChained[ei] = 1;  // Mark edge as being in a chain now
        }
      }

      // Build all of the edgeChains that are due to the various edges being built upon
      _positiveSlideEdgeLines = new List<Line>();
      // Builds one SlideEdgeChain per chain formed by the collection, and gathers their positive
      // slide edge lines into one list for drawing.
      for (int i = 0; i < edgeChains.Count; i++)
      {
        EdgeChain edgeChain = edgeChains[i];
        SlideEdgeChain slideEdgeChain = new SlideEdgeChain(Mesh, edgeChain);
        slideEdgeChain.Build();
        slideEdgeChain.AddPositiveSlideEdgeLines(_positiveSlideEdgeLines);
        _slideEdgeChains.Add(slideEdgeChain);
      }

      _elementsBuilt = true;
    }

    void UnProcess()
    {
      _resultMesh = null;
      Status = EStatus.NotProcessed;
    }

    /// <summary>
    /// Runs a linear search across the positive slide edges of all chains.
    /// </summary>
    internal bool IsPositiveSlideEdge(int edgeIndex)
    {
      BuildElements();
      foreach (SlideEdgeChain slideECA in _slideEdgeChains)
      {
        foreach (int i in slideECA.PositiveSlideEdges)
        {
          if (i == edgeIndex)
            return true;
        }
      }
      return false;
    }
    
    /// <summary>
    /// Zero never moves anything and is rejected. In proportional mode the amount must lie strictly
    /// between -1 and 1, so 1.0 (a full edge length) is rejected, while any nonzero absolute
    /// distance is accepted.
    /// </summary>
    bool AmountAcceptable
    {
      get
      {
        if (Amount == 0.0)
          return false;
        if (Proportional)
        {
          if (Amount <= -1.0 || Amount >= 1.0)
            return false;
        }
        return true;
      }
    }

    /// <summary>
    /// Does work only from NotProcessed, so a succeeded result is reused until a parameter changes.
    /// The copy is made before the amount check, so with an unacceptable amount _resultMesh holds
    /// an unslid duplicate, Status stays NotProcessed and false is returned.
    /// </summary>
    public bool Process()
    {
      if (Status == EStatus.NotProcessed)
      {
        _resultMesh = Mesh.Duplicate();
        BuildElements();
        if (AmountAcceptable)
        {
          foreach (SlideEdgeChain slideECA in _slideEdgeChains)
          {
            slideECA.ApplySlide(_resultMesh, Amount, Proportional, Smoothness);
          }
          Status = EStatus.Succeeded;
        }
      }
      return Succeeded;
    }

    /// <summary>
    /// Returns the copy even when processing did not succeed.
    /// </summary>
    public IGeometry TargetMesh
    {
      get
      {
        if (_resultMesh == null)
          throw new InvalidOperationException("Process must be called before TargetMesh");
        return _resultMesh;
      }
    }

    /// <summary>
    /// Recomputed from the chains on every access rather than cached.
    /// </summary>
    public List<Line> PreviewLines
    {
      get
      {
        if (_resultMesh == null)
          throw new InvalidOperationException("Process must be called before PreviewLines");
        if (!Succeeded)
          throw new InvalidOperationException("PreviewLines can't be called if processing failed");
        List<Line> rc = new List<Line>();
        if (AmountAcceptable)
        {
          foreach (SlideEdgeChain slideECA in _slideEdgeChains)
          {
            List<Line> lines;
            slideECA.PreviewLines(Amount, Proportional, Smoothness, out lines);
            rc.AddRange(lines);
          }
          Status = EStatus.Succeeded;
        }
        return rc;
      }
    }

    public IGeometry ResultMesh
    {
      get
      {
        if (_resultMesh == null)
          throw new InvalidOperationException("Process must be called before ResultMesh");
        if (!Succeeded)
          throw new InvalidOperationException("ResultMesh can't be called if processing failed");
        return _resultMesh;
      }
    }

    /// <summary>
    /// Returns the endpoints of the selected edges, taken from the slide vertices, whether or not
    /// each one actually moved.
    /// </summary>
    public HashSet<int> SlidedTopVertices
    {
      get
      {
        if (_resultMesh == null)
          throw new InvalidOperationException("Process must be called before SlidedTopVertices");
        if (!Succeeded)
          throw new InvalidOperationException("SlidedTopVertices can't be called if processing failed");
        HashSet<int> rc = new HashSet<int>();
        foreach (var kv in _slideVertices)
        {
          rc.Add(kv.Value.TopVertexIndex);
        }
        return rc;
      }
    }

    public bool Succeeded
    {
      get { return Status == EStatus.Succeeded; }
    }

    public enum EStatus
    {
      NotProcessed = 0,
      Succeeded = 1, 
      Failed = 2
    }

    public EStatus Status { get; private set; }

    /// <summary>
    /// Returns a new list on each access, with each chain's positive edges followed by its negative
    /// edges.
    /// </summary>
    public IEnumerable<int> PickEdgeIndices
    {
      get
      {
        List<int> rc = new List<int>();
        BuildElements();
        foreach (SlideEdgeChain slideECA in _slideEdgeChains)
        {
          rc.AddRange(slideECA.PositiveSlideEdges);
          rc.AddRange(slideECA.NegativeSlideEdges);
        }
        return rc;
      }
    }

    public List<Line> PositiveSlideEdgeLines
    {
      get
      {
        BuildElements();
        return _positiveSlideEdgeLines;
      }
    }

    /// <summary>
    /// Returns the distance from point to the nearer endpoint of the edge that is a slide vertex,
    /// or Double.MaxValue if neither endpoint is. _slideVertices must already be built, which is
    /// the case once PickEdgeIndices or IsPositiveSlideEdge has been used.
    /// </summary>
    internal double DistanceToSlideEdge(int edgeIndex, Point3d point)
    {
      double distance = Double.MaxValue;
      IndexPair ips = Mesh.TopologyEdges.GetTopologyVertices(edgeIndex);
      foreach (int tvi in ips)
      {
        SlideVertex sv;
        if (_slideVertices.TryGetValue(tvi, out sv))
        {
          double d = point.DistanceTo(Utilities.TopVertexPoint(Mesh, sv.TopVertexIndex));
          if (d < distance)
            distance = d;
        }
      }
      return distance;
    }

    internal class SlideVertex
    {
      public SlideVertex(int tvi)
      {
        TopVertexIndex = tvi;
      }

      public int TopVertexIndex { get; private set; }
    }
  }
}
