/*
 * Turns the picked edges of one mesh into edge rings and exposes them as rings, face components
 * and preview lines. The work is lazy: the constructor leaves the cache empty, and EdgeRings runs
 * Process. Process groups picked edges into rings and, when full rings are not requested, trims
 * each ring to a sub-ring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Input.Custom;
using Rhino.Input;
using Rhino.DocObjects;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino;

namespace MeshUtilities
{
  class MeshEdgeRingSelection : MeshEdgeFormationSelection
  {
    List<EdgeRing> _edgeRings;
    bool _processed;

    public MeshEdgeRingSelection( IGeometry geometry, bool fullRing )
      : base( geometry, fullRing )
    {
      UnProcess();
    }

    public List<EdgeRing> EdgeRings
    {
      get
      {
        Process();
        return _edgeRings;
      }
    }

    public override IEnumerable<IEdgeFormation> EdgeFormations
    {
      get
      {
        return EdgeRings;
      }
    }

    /// <summary>
    /// Converts every ring's face indices into mesh face components, ring by ring.
    /// </summary>
    public List<ComponentIndex> FaceComponentIndices
    {
      get
      {
        List<ComponentIndex> componentIndices = new List<ComponentIndex>();

        foreach( EdgeRing edgeRing in EdgeRings)
        {
          foreach (int index in edgeRing.FaceIndices)
          {
            componentIndices.Add(new ComponentIndex(Mesh.FaceComponentIndexType, index));
          }
        }
        return componentIndices;
      }
    }

    /// <summary>
    /// Each ring item contributes one line between its left and right vertex points.
    /// </summary>
    public override IEnumerable<Line> Lines
    {
      get 
      {
        List<Line> lines = new List<Line>();
        foreach( EdgeRing edgeRing in EdgeRings )
        {
          foreach( EdgeRing.EdgeRingItem item in edgeRing.Items )
          {
            lines.Add( new Line( item.LeftVertexPoint, item.RightVertexPoint ) );
          }
        }
        return lines;
      }
    }

    /// <summary>
    /// Each selected edge joins the first existing ring that already contains it and is recorded
    /// once in that ring's parent list; otherwise it seeds a new ring. Picking edges 3 then 9,
    /// where 9 lies in edge 3's ring, gives one ring with parents [3, 9].
    /// </summary>
    protected override void Process()
    {
      if( _processed ) { return; }

      //Process Selected Edges and make EdgeRings
      _edgeRings = new List<EdgeRing>();
      List<List<int>> selectionParents = new List<List<int>>();
      foreach (int index in SelectedEdges)
      {
        bool bConnected = false;
        for(int i = 0; i < _edgeRings.Count; i++)
        {
          EdgeRing edgeRing = _edgeRings[i];
          List<int> selectionParent = selectionParents[i];
          if (edgeRing.EdgeIndices.Contains(index))
          {
            bConnected = true;
            if (!selectionParent.Contains(index))  
            {
              selectionParent.Add(index);
            }
            break;
          }
        }
        if (!bConnected)
        {
          _edgeRings.Add(new EdgeRing( Mesh, index, null ));
          selectionParents.Add(new List<int>( new int[] { index } ));
        }
      }
      
      //get sub rings
      if (!FullFormation)
      {
        // A ring is replaced by its sub-ring only when Complete accepts the picked parents;
        // otherwise the full ring is kept.
        for (int i = 0; i < _edgeRings.Count; i++)
        {
          EdgeRing fullFormation = _edgeRings[i];
          List<int> selection = selectionParents[i];
          if (fullFormation.Complete(selection))
          {
            _edgeRings[i] = fullFormation.SubRing(selection);
          }
        }
      }

      _processed = true;
    }
    
    protected override void UnProcess()
    {
      _processed = false;
      _edgeRings = null;
    }
  }
}
