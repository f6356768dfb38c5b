/*
 * Groups the selected mesh edges into n-gon edge loops, built lazily on the first read of
 * EdgeLoops and cached until UnProcess clears them. Each selected edge either joins the loop whose
 * EdgeIndices already contain it or seeds a new NgonEdgeLoop. A parallel remainder list records
 * which selected edges fell into each loop. When the selection is not a full formation, any loop
 * for which Complete accepts its remainder is replaced by SubLoop of that remainder.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;

namespace MeshUtilities
{
  internal class MeshNgonEdgeLoopSelection : MeshEdgeFormationSelection
  {
    #region Members
    List<NgonEdgeLoop> _edgeLoops;
    bool _processed;
    bool _nakedOnly;
    double _cornerAngleTolDeg;
    #endregion
    #region Constructor
    public MeshNgonEdgeLoopSelection(IGeometry geometry, bool fullLoop, bool nakedOnly, double cornerAngleTolDeg) :
      base(geometry, fullLoop)
    {
      _nakedOnly = nakedOnly;
      _cornerAngleTolDeg = cornerAngleTolDeg;
      // Starts unprocessed, so the first read of EdgeLoops, EdgeFormations or Lines runs Process.
      UnProcess();
    }
    #endregion
    #region Properties
    public List<NgonEdgeLoop> EdgeLoops
    {
      get { Process(); return _edgeLoops; }
    }
    public override IEnumerable<IEdgeFormation> EdgeFormations
    {
      get { return EdgeLoops as IEnumerable<IEdgeFormation>; }
    }
    public override IEnumerable<Line> Lines
    {
      get
      {
        var lines = new List<Line>();

        // Flattens the lines of every item of every loop, in loop order and then item order.
        foreach (var edgeLoop in EdgeLoops)
        {
          foreach (var item in edgeLoop.Items)
          {
            lines.AddRange(item.Lines);
          }
        }
        return lines;
      }
    }
    #endregion
    protected override void Process()
    {
      // Do nothing if already processed
      if (_processed)
        return;
      // Create Half Edge loops from edges
      _edgeLoops = new List<NgonEdgeLoop>();
      // remainders[i] holds the selected edges that belong to _edgeLoops[i]; both lists grow
      // together, so the same index pairs them.
      List<List<int>> remainders = new List<List<int>>();

      foreach (int ei in SelectedEdges)
      {
        // Check if finding an edge loop
        bool bFound = false;
        for (int i = 0; i < _edgeLoops.Count; i++)
        {
          NgonEdgeLoop edgeLoop = _edgeLoops[i];
          List<int> rem = remainders[i];
          if (edgeLoop.EdgeIndices.Contains(ei))
          {
            bFound = true;
            // A selected edge that appears twice is recorded in the remainder only once.
            if (rem.Contains(ei))
              break; // Already stored
            rem.Add(ei);
            break;
          }
        }
        // If not found an edge loop for the edge, create new
        if (!bFound)
        {
          _edgeLoops.Add(new NgonEdgeLoop(Mesh, ei, null, _nakedOnly, _cornerAngleTolDeg));
          remainders.Add(new List<int>() { ei });
        }
      }
      // For partial edge loops, for each slice that linearly connects 2 ends, return connected parts
      if (!FullFormation)
      {
        for (int i = 0; i < _edgeLoops.Count; i++)
        {
          NgonEdgeLoop edgeLoop = _edgeLoops[i];
          List<int> rem = remainders[i];
          if (edgeLoop.Complete(rem))
          {
            _edgeLoops[i] = edgeLoop.SubLoop(rem);
          }
        }
      }
      _processed = true;
    }
    protected override void UnProcess()
    {
      _processed = false;
      _edgeLoops = null;
    }
  }
}
