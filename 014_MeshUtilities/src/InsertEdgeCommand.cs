/*
 * Rhino command that inserts new mesh edges parallel to a chosen edge loop or edge ring.
 * SelectLoopOrRing first tries to reuse edges already selected on one mesh object, using the
 * Complete extension to check that they form a whole loop or ring. Otherwise it asks the user to
 * pick a formation, with options for ring or loop and for full or range. RunCommand highlights the
 * formation and runs an InsertEdgeGetMeshEdgePoint, which previews the new edge lines while the
 * user picks a point or types an offset. From that input it derives the offset and the sides,
 * inserts the edges, optionally pulls them onto the objects listed in RetopoSettings, and replaces
 * the document object with the new mesh. InsertEdgeCommandSettings holds the last option values in
 * a static singleton so later runs start from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Commands;
using Rhino;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.DocObjects;

namespace MeshUtilities
{
  static class EdgeFormationExtensions
  {
    /// <summary>
    /// Complete partial edge formation. For example if given selection is only three edges of face like (x = selected edge, o = edge to be selected by the algorithm)
    ///           v0  o   v1
    ///            +--x--+
    ///            |     |
    ///           o|     |o
    ///            +-----+
    ///          v3  o   v2
    /// 
    /// Then the selection is completed to include the full face 
    /// by adding edges with indices to the List given as parameter
    /// </summary>
    /// <returns>True if succeeded</returns>
    internal static bool Complete(this IEdgeFormation edgeFormation, List<int> eis)
    {
      // An empty or null selection fails, and a single edge is already complete, so it is returned
      // unchanged.
      if (eis == null || eis.Count == 0)
        return false;
      if (eis.Count == 1)
        return true;
      var ringEdgeIndices = edgeFormation.EdgeIndices;
      // Any selected id that is not part of this formation makes completion fail, and eis is left
      // untouched.
      foreach (var ei in eis)
      {
        if (!ringEdgeIndices.Contains(ei))
          return false;
      }
      // On a closed ring the unselected edges form gaps between selected ones, and one gap may
      // wrap around from the end of the list to its start. The selection is completed by removing
      // the longest gap and keeping every other ring edge.
      if (edgeFormation.Closed)
      {
        // Despite its name, this range collects the unselected positions before the first selected
        // edge.
        Range beginSelectedRange = new Range();  // keeps track of continuous selected edge range in the beginning of the ring
        for (int i = 0; i < ringEdgeIndices.Count; i++)
        {
          var edgeIndex = ringEdgeIndices[i];
          if (eis.Contains(edgeIndex))
            break;
          beginSelectedRange.Extend(i);
        }

        // Collects the unselected positions after the last selected edge, scanning backwards;
        // together with the leading run it forms the wrap-around gap.
        Range endSelectedRange = new Range();
        for (int i = ringEdgeIndices.Count - 1; i >= 0; i--)
        {
          var edgeIndex = ringEdgeIndices[i];
          if (eis.Contains(edgeIndex))
            break;
          endSelectedRange.Extend(i);
        }

        // Find the longest run of unselected edges between selected ones, apart from the runs at the beginning and end
        Range maxSelectedRange = new Range();  // the longest unselected run in the middle
        Range currentSelectedRange = new Range();
        // Scans only the positions between the leading and trailing unselected runs. Each selected
        // edge closes the current gap and compares its length with the longest gap so far.
        for (int i = beginSelectedRange.Length; i < ringEdgeIndices.Count - endSelectedRange.Length; i++)
        {
          var edgeIndex = ringEdgeIndices[i];
          if (eis.Contains(edgeIndex))
          {
            if (currentSelectedRange.Length > maxSelectedRange.Length)
            {
              maxSelectedRange = currentSelectedRange;
            }
            currentSelectedRange = new Range();
          }
          else
          {
            currentSelectedRange.Extend(i);
          }
        }
        // Closes a gap that is still open when the scan ends.
        if (currentSelectedRange.Length > maxSelectedRange.Length)
        {
          maxSelectedRange = currentSelectedRange;
          currentSelectedRange = new Range();
        }

        // Worked example: a ring of 8 edges with positions 2 and 5 selected has a leading gap of 2
        // (0-1), a trailing gap of 2 (6-7) and a middle gap of 2 (3-4). Because 2 + 2 > 2, the
        // wrap-around gap is dropped and eis becomes 8 - 4 = 4 edges. When the two sides are
        // equal, the else branch runs instead.
        if (beginSelectedRange.Length + endSelectedRange.Length > maxSelectedRange.Length)
        {
          // The begin and end ranges are longer than the range in the middle
          // Complete the selection so that it begins from the end of the range in the middle and completes to the beginning of the range in the middle
          int selectedLength = beginSelectedRange.Length + endSelectedRange.Length;
          int startIndex = endSelectedRange.Empty ? 0 : endSelectedRange.Start;  // ?: is there is no end range, start where the selection existed
          eis.Clear();
          for (int i = 0; i < ringEdgeIndices.Count - selectedLength; i++)
          {
            // The modulo lets the kept run wrap past the end of the ring list back to position 0.
            eis.Add(ringEdgeIndices[(startIndex + selectedLength + i) % ringEdgeIndices.Count]);
          }
        }
        else
        {
          // The range in the middle is longer than begin and end ranges added together
          // Complete the selection so that it begins from the end of the ranges in the beginning and ends what would be the beginning of thew middle range
          int selectedLength = maxSelectedRange.Length;
          int startIndex = maxSelectedRange.Empty ? 0 : maxSelectedRange.Start;  // ?: is there is no end range, start where the selection existed
          eis.Clear();
          // The completed selection always has ring count minus gap length edges, so a caller can
          // compare counts to tell whether completion added anything.
          for (int i = 0; i < ringEdgeIndices.Count - selectedLength; i++)
          {
            eis.Add(ringEdgeIndices[(startIndex + selectedLength + i) % ringEdgeIndices.Count]);
          }
        }
      }
      else
      {
        // with open loops we just find the minimum and maximum index of selected edges and select all that are within that range
        int indexStart = -1;
        int indexEnd = -1;
        for (int i = 0; i < ringEdgeIndices.Count; i++)
        {
          var edgeIndex = ringEdgeIndices[i];
          if (eis.Contains(edgeIndex))
          {
            if (indexStart == -1)
              indexStart = i;
            indexEnd = i;
          }
        }
        eis.Clear();
        // Every id in eis was checked to be a ring edge and there are at least two, so indexStart
        // is set and the copied range holds every position from the first selected edge to the
        // last.
        for (int i=indexStart; i<=indexEnd; i++)
        {
          eis.Add(ringEdgeIndices[i]);
        }
      }
      return true;
    }
  }

  /// <summary>
  /// Point picker for the insert-edge command: on top of the closest-edge search, it draws the
  /// chain lines the new edges would follow.
  /// </summary>
  class InsertEdgeGetMeshEdgePoint : GetMeshEdgePoint
  {
    private IEdgeFormation _edgeFormation;

    public InsertEdgeGetMeshEdgePoint(IEdgeFormation edgeFormation, bool bothSides, bool proportionalOffset)
      : base()
    {
      _edgeFormation = edgeFormation;
    }


    /// <summary>
    /// Draws nothing until a closest point exists. The closest edge is matched to one of the
    /// formation's edge rings, and that ring's top vertex gives the distance used as the preview
    /// offset.
    /// </summary>
    protected override void OnDynamicDraw(GetPointDrawEventArgs e)
    {
      if (ClosestPoint.IsValid)
      {
        int topVertexIndex = -1;
        int edgeRingIndex = -1;
        // Find out which edge of ring is the closest to cursor
        for (int i = 0; i < _edgeFormation.EdgeRingCount; i++)
        {
          if (_edgeFormation.IsEdgeRingEdgeIndex(i, ClosestEdgeIndex, ref topVertexIndex))
          {
            edgeRingIndex = i;
            break;
          }
        }

        // If no ring contains the closest edge, topVertexIndex stays -1 when it is passed to
        // TopVertexPoint.
        double offset = ClosestPoint.DistanceTo(Utilities.TopVertexPoint(_edgeFormation.Mesh, topVertexIndex));
        // In proportional mode the distance becomes a fraction of the edge length. For example,
        // 2.5 along an edge of length 10 gives 0.25.
        if (ProportionalOffset)
        {
          var edgeLen = _edgeFormation.Mesh.TopologyEdges.EdgeLine(ClosestEdgeIndex).Length;
          offset /= edgeLen;
        }

        for (int i = 0; i < _edgeFormation.EdgeRingCount; i++)
        {
          // With BothSides, every ring gets a preview chain at the same offset; otherwise only the
          // ring under the cursor does.
          if (BothSides || i == edgeRingIndex)
          {
            foreach (var l in _edgeFormation.EdgeRingChainLines(i, ProportionalOffset, offset, topVertexIndex))
            {
              e.Display.DrawLine(l, Rhino.ApplicationSettings.AppearanceSettings.DefaultObjectColor);
            }
          }
        }

        e.Display.DrawPoint(ClosestPoint, Rhino.ApplicationSettings.AppearanceSettings.DefaultObjectColor);
      }
    }

    public bool BothSides { get; internal set; }
    public bool ProportionalOffset { get; internal set; }
  }


  /// <summary>
  /// Static singleton holding the BothSides, Proportional and FormationType choices between command
  /// runs. It is created lazily on first access and is not synchronised.
  /// </summary>
  class InsertEdgeCommandSettings
  {
    static InsertEdgeCommandSettings _instance;
    bool _bothSides;
    bool _proportional;
    EEdgeFormationType _formationType;

    private InsertEdgeCommandSettings()
    {
    }

    public static InsertEdgeCommandSettings Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new InsertEdgeCommandSettings();
        }
        return _instance;
      }
    }

    public bool BothSides
    {
      get { return _bothSides; }
      set { _bothSides = value; }
    }

    public bool Proportional
    {
      get { return _proportional; }
      set { _proportional = value; }
    }

    public EEdgeFormationType FormationType
    {
      get { return _formationType; }
      set { _formationType = value; }
    }
  }

  /// <summary>
  /// Add an edge or edges to selected mesh. First, select edge loop close to another edge or a corner.
  /// An edge or edges are added by indicating a point close to an edge or vertex in the loop, after
  /// which an edge is added parallel to it at that location
  /// </summary>
  public class InsertEdgeCommand : Command
  {
    static InsertEdgeCommand _instance;

    public InsertEdgeCommand()
    {
      _instance = this;
    }

    ///<summary>The only instance of the InsertEdge command.</summary>
    public static InsertEdgeCommand Instance
    {
      get { return _instance; }
    }

    /// <summary>The command name as it appears on the Rhino command line.</summary>
    public override string EnglishName
    {
      get { return MeshUtilitiesPlugIn.CommandNamePrefix + "InsertEdge"; }
    }

    /// <summary>
    /// Returns Success only when exactly one of edgeLoop or edgeRing has been set, together with
    /// the mesh object that owns it. Cancel, Failure or Nothing mean no usable formation was found.
    /// </summary>
    private Result SelectLoopOrRing(RhinoDoc doc, out RhinoObject rhinoObject, out NgonEdgeLoop edgeLoop, out EdgeRing edgeRing)
    {
      edgeLoop = null;
      edgeRing = null;
      rhinoObject = null;

      // First check if there is already edges selected
      var objrefsList = new List<ObjRef>();
      // Collects the mesh topology edges that are already selected, across every mesh object in
      // the document.
      foreach (var meshObj in doc.Objects.GetObjectsByType<MeshObject>())
      {
        if (meshObj == null || meshObj.MeshGeometry == null)
          continue;
        var selComponents = meshObj.GetSelectedSubObjects();
        if (selComponents != null)
        {
          foreach (var comp in selComponents)
          {
            if (comp.ComponentIndexType == ComponentIndexType.MeshTopologyEdge)
            {
              var objref = new ObjRef(meshObj);
              objref.SetSelectionComponent(comp);
              objrefsList.Add(objref);
            }
          }
        }
      }

      var subObjectSel = new MeshSubObjectSelection(objrefsList, ComponentIndexType.MeshTopologyEdge);
      // Reuses the preselection only when it lies on exactly one object.
      if ( subObjectSel.ObjectComponenIndices.Count == 1 )
      {
        foreach (var keyValue in subObjectSel.ObjectComponenIndices)
        {
          var meshObj = doc.Objects.Find(keyValue.Key) as MeshObject;
          if (meshObj == null || meshObj.MeshGeometry == null)
            continue;
          var geom = Geometry.FromObject(meshObj);
          var edgeIndices = new List<int>();
          // Each preselected edge is fed into both a loop finder and a ring finder, so the same
          // edges can be tried as either kind of formation.
          var ngonLoopSel = new MeshNgonEdgeLoopSelection(geom, false, false, 25.0);
          var ringSel = new MeshEdgeRingSelection(geom, false);
          foreach(var comp in keyValue.Value)
          {
            ngonLoopSel.AddEdge(comp.Index);
            ringSel.AddEdge(comp.Index);
            edgeIndices.Add(comp.Index);
          }
          // The loop is tried first. It is accepted only if Complete added no edges, meaning the
          // preselected edges already form a contiguous part of one loop, and the sub-loop is then
          // built from exactly those edges.
          if ( ngonLoopSel.EdgeLoops.Count == 1 )
          {
            var completedIndices = new List<int>(edgeIndices);
            if (ngonLoopSel.EdgeLoops[0].Complete(completedIndices))
            {
              if (completedIndices.Count == edgeIndices.Count)
              {
                edgeLoop = ngonLoopSel.EdgeLoops[0].SubLoop(completedIndices);
                rhinoObject = meshObj;
                return Result.Success;
              }
            }
          }
          if (ringSel.EdgeRings.Count == 1)
          {
            var completedIndices = new List<int>(edgeIndices);
            if (ringSel.EdgeRings[0].Complete(completedIndices))
            {
              if (completedIndices.Count == edgeIndices.Count)
              {
                edgeRing = ringSel.EdgeRings[0].SubRing(completedIndices);
                rhinoObject = meshObj;
                return Result.Success;
              }
            }
          }
        }
      }

      // Interactive fallback. It starts from the formation type remembered in the settings
      // singleton.
      var formationType = InsertEdgeCommandSettings.Instance.FormationType;
      using (var getEdgeFormation = new GetEdgeFormation(doc, ""))
      {
        getEdgeFormation.EnablePreSelect(false, true);
        getEdgeFormation.DeselectAllBeforePostSelect = true;
        getEdgeFormation.EnableUnselectObjectsOnExit(false);

        // The two toggles split the four formation types into two choices: loop or ring, and full
        // or range.
        OptionToggle ringLoopToggle = new OptionToggle(formationType == EEdgeFormationType.LoopFull || formationType == EEdgeFormationType.LoopRange, "Ring", "Loop");
        getEdgeFormation.AddOptionToggle("Type", ref ringLoopToggle);
        OptionToggle fullRangeToggle = new OptionToggle(formationType == EEdgeFormationType.LoopFull || formationType == EEdgeFormationType.RingFull, "Range", "Full");
        getEdgeFormation.AddOptionToggle("Mode", ref fullRangeToggle);

        while (true)
        {
          getEdgeFormation.Type = formationType;
          doc.Views.Redraw();
          if (formationType == EEdgeFormationType.LoopFull)
            getEdgeFormation.SetCommandPrompt("Select edge from loop");
          else if (formationType == EEdgeFormationType.LoopRange)
            getEdgeFormation.SetCommandPrompt("Select edges from both ends in loop range");
          else if (formationType == EEdgeFormationType.RingFull)
            getEdgeFormation.SetCommandPrompt("Select edge from ring");
          else if (formationType == EEdgeFormationType.RingRange)
            getEdgeFormation.SetCommandPrompt("Select edges from both ends in ring range");
          else
            return Result.Failure;

          // Minimum 1 and maximum 0, so the user may pick one or more edges with no upper limit.
          var result = getEdgeFormation.GetMultiple(1, 0);
          
          // After the first prompt, pre-selection and clearing on re-entry are turned off, so that
          // picking an option and looping again keeps the edges already picked.
          getEdgeFormation.EnablePreSelect(false, true);
          getEdgeFormation.EnableClearObjectsOnEntry(false);
          getEdgeFormation.DeselectAllBeforePostSelect = false;
          if (result == GetResult.Object)
            break;
          
          // An option change rebuilds the formation type from both toggles, stores it in the
          // settings, and prompts again.
          if (result == GetResult.Option)
          {
            if (ringLoopToggle.CurrentValue)
              formationType = (fullRangeToggle.CurrentValue ? EEdgeFormationType.LoopFull : EEdgeFormationType.LoopRange);
            else
              formationType = (fullRangeToggle.CurrentValue ? EEdgeFormationType.RingFull : EEdgeFormationType.RingRange);
            InsertEdgeCommandSettings.Instance.FormationType = formationType;
            continue;
          }

          return Result.Cancel;  // for some reason the command was cancelled
        }

        // Returns the first loop or ring found on an object that still exists. Any further
        // formations are ignored.
        if (getEdgeFormation.Selections != null)
        {
          foreach (var keyValue in getEdgeFormation.Selections)
          {
            foreach (var ef in keyValue.Value.EdgeFormations)
            {
              rhinoObject = doc.Objects.Find(keyValue.Key);
              if (rhinoObject != null)
              {
                if (ef is NgonEdgeLoop)
                {
                  edgeLoop = ef as NgonEdgeLoop;
                  return Result.Success;
                }
                if (ef is EdgeRing)
                {
                  edgeRing = ef as EdgeRing;
                  return Result.Success;
                }
              }
            }

          }
        }
      }

      return Result.Nothing;
    }

    /// <summary>
    /// If the license check fails, the command cancels before anything else runs.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (!ELBETOLicenseCheck.CheckLicense())
        return Result.Cancel;

      var result = SelectLoopOrRing(doc, out RhinoObject rhinoObject, out NgonEdgeLoop edgeLoop, out EdgeRing edgeRing);
      if (result != Result.Success)
        return result;

      IEdgeFormation edgeFormation = null;
      if (edgeLoop != null)
        edgeFormation = edgeLoop;
      else if (edgeRing != null)
        edgeFormation = edgeRing;

      // Clears the whole selection, then selects only the formation's edges so the user can see
      // which edges will be offset.
      doc.Objects.UnselectAll();
      if ( edgeFormation != null )
      {
        foreach( int selectedEdgeIndex in edgeFormation.EdgeIndices)
        {
          rhinoObject.SelectSubObject(new ComponentIndex(ComponentIndexType.MeshTopologyEdge, selectedEdgeIndex), true, true);
        }
      }
      rhinoObject.Document.Views.Redraw();

      // double.MaxValue marks that no number was typed, which tells the two offset paths apart
      // later.
      double offset = double.MaxValue;
      var getClosestPoint = Point3d.Unset;
      int edgeIndex = -1;
      var bothSidesToggle = new OptionToggle(InsertEdgeCommandSettings.Instance.BothSides, "No", "Yes");
      var proportionalToggle = new OptionToggle(InsertEdgeCommandSettings.Instance.Proportional, "Absolute", "Proportional");
      var retopoSnapToggle = new OptionToggle(RetopoSettings.Instance.RetopoSnapEnabled, "Off", "On");
      var retopoSnapOffset = new OptionDouble(RetopoSettings.Instance.RetopoOffset);
      using (var getMeshEdgePoint = new InsertEdgeGetMeshEdgePoint(edgeFormation, bothSidesToggle.CurrentValue, proportionalToggle.CurrentValue))
      {
        getMeshEdgePoint.SetCommandPrompt("Edge positioning. Select point or give amount");
        // Limits the closest-edge search to the formation's ring edges and, for a mesh, constrains
        // picking onto that mesh.
        getMeshEdgePoint.EdgeIndices = edgeFormation.RingEdgeIndices;
        if ( Geometry.IsMesh(edgeFormation.Mesh) )
        {
          var mesh = Geometry.GetMesh(edgeFormation.Mesh);
          getMeshEdgePoint.Mesh = mesh;
          getMeshEdgePoint.Constrain(mesh, false);
        }
        // Lets the user type an offset instead of picking a point.
        getMeshEdgePoint.AcceptNumber(true, true);
        int autoPullIndex = -1;
        int autoPullOffsetIndex = -1;
        int autoPullObjectsIndex = -1;
        int bothSidesIndex = -1;
        int proportionalIndex = -1;
        GetResult res = GetResult.Option;
        // The options are rebuilt on every pass, because the AutoPull sub-options appear only
        // while AutoPull is on. Their indices are reset so that a stale index cannot match a later
        // option.
        while (res == GetResult.Option)
        {
          autoPullIndex = -1;
          autoPullOffsetIndex = -1;
          autoPullObjectsIndex = -1;
          getMeshEdgePoint.ClearCommandOptions();

          bothSidesIndex = -1;
          // BothSides is offered only when the formation has more than one edge ring.
          if (edgeFormation.EdgeRingCount > 1)
            bothSidesIndex = getMeshEdgePoint.AddOptionToggle("BothSides", ref bothSidesToggle);

          proportionalIndex = getMeshEdgePoint.AddOptionToggle("OffsetMode", ref proportionalToggle);

          autoPullIndex = getMeshEdgePoint.AddOptionToggle("AutoPull", ref retopoSnapToggle);

          if(retopoSnapToggle.CurrentValue)
          {
            autoPullOffsetIndex = getMeshEdgePoint.AddOptionDouble("AutoPullOffset", ref retopoSnapOffset);

            autoPullObjectsIndex = getMeshEdgePoint.AddOption("AutoPullObjects");
          }

          // The toggles are copied into the picker before each Get so the preview follows the
          // current options.
          getMeshEdgePoint.BothSides = bothSidesToggle.CurrentValue;
          getMeshEdgePoint.ProportionalOffset = proportionalToggle.CurrentValue;
          res = getMeshEdgePoint.Get();
          // Each option change is written back to its settings singleton immediately, so it
          // persists even if the command is later cancelled.
          if (res == GetResult.Option && autoPullIndex == getMeshEdgePoint.Option().Index)
          {
            RetopoSettings.Instance.RetopoSnapEnabled = retopoSnapToggle.CurrentValue;
          }
          else if (res == GetResult.Option && autoPullOffsetIndex == getMeshEdgePoint.Option().Index)
          {
            RetopoSettings.Instance.RetopoOffset = retopoSnapOffset.CurrentValue;
          }
          else if (res == GetResult.Option && autoPullObjectsIndex == getMeshEdgePoint.Option().Index)
          {
            RetopoSettings.SelectRetopoObjects(doc, mode, false, true);
          }
          else if (res == GetResult.Option && bothSidesIndex == getMeshEdgePoint.Option().Index)
          {
            InsertEdgeCommandSettings.Instance.BothSides = bothSidesToggle.CurrentValue;
          }
          else if (res == GetResult.Option && proportionalIndex == getMeshEdgePoint.Option().Index)
          {
            InsertEdgeCommandSettings.Instance.Proportional = proportionalToggle.CurrentValue;
          }
        }
        // Recomputes the closest point from the final picked point instead of reading the picker's
        // mouse-move fields.
        if (res == GetResult.Point)
        {
          getClosestPoint = getMeshEdgePoint.CalculateClosestPoint(getMeshEdgePoint.Point(), ref edgeIndex);
          RetopoSettings.Instance.RetopoSnapEnabled = retopoSnapToggle.CurrentValue;
        }
        else if (res == GetResult.Cancel)
          return Result.Cancel;
        else if (res == GetResult.Number)
        {
          offset = getMeshEdgePoint.Number();
          RetopoSettings.Instance.RetopoSnapEnabled = retopoSnapToggle.CurrentValue;
        }
        else
          return Result.Failure;
      }

      bool top = false;
      bool bottom = false;
      double absoluteOffset = 0.0;
      
      // A typed offset of zero would insert nothing, so the command cancels.
      if (offset == 0.0)
        return Result.Cancel;

      // Typed offset: the sign selects the side.
      if ( offset != double.MaxValue )
      {
        // key-in a offset value (positive or negative)
        if (edgeFormation.EdgeRingCount == 1)
        {
          top = true;
          bottom = true;
        }
        else if (edgeFormation.EdgeRingCount == 2)
        {
          // With two rings that both have edges, a positive value inserts on the top ring and a
          // negative one on the bottom. For example, -0.3 gives bottom, with absoluteOffset 0.3.
          // If only one ring has edges, that side is used whatever the sign.
          if (edgeFormation.EdgeRingEdgeCounts[0] > 0 && edgeFormation.EdgeRingEdgeCounts[1] > 0)
          {
            top = (offset > 0.0);
            bottom = (offset < 0.0);
          }
          else if (edgeFormation.EdgeRingEdgeCounts[0] > 0)
            top = true;
          else
            bottom = true;
        }
        else
        {
          // More than two edge rings is not handled and throws.
          throw new NotImplementedException("Edge ring count " + edgeFormation.EdgeRingCount + " not implemented.");
        }
        absoluteOffset = Math.Abs(offset);
      }
      else
      {
        // Using the closes edge line to give position. If not proportional give absolute offset.
        if (edgeIndex == -1 || getClosestPoint == Point3d.Unset)
        {
          RhinoApp.WriteLine("Error: invalid result from edge positioning");
          return Result.Failure;
        }
        
        // Picked point: the side is the ring that contains the closest edge, checking ring 0
        // first.
        int topVertexIndex = -1;
        top = edgeFormation.IsEdgeRingEdgeIndex(0, edgeIndex, ref topVertexIndex);
        bottom = !top && edgeFormation.IsEdgeRingEdgeIndex(1, edgeIndex, ref topVertexIndex);

        // The offset is the distance from that ring's top vertex to the picked point. In
        // proportional mode it is divided by the edge length, like the preview.
        double absAbsoluteOffset = getClosestPoint.DistanceTo(Utilities.TopVertexPoint(edgeFormation.Mesh, topVertexIndex));

        var edgeLine = edgeFormation.Mesh.TopologyEdges.EdgeLine(edgeIndex);
        var edgeLen = edgeLine.Length;
        absoluteOffset = proportionalToggle.CurrentValue ? absAbsoluteOffset / edgeLen : absAbsoluteOffset;
      }
      
      // Reached when the picked edge belongs to neither ring.
      if ( !top && !bottom )
      {
        RhinoApp.WriteLine("Error: problem measuring distance along closest edge");
        return Result.Failure;
      }
      
      // This compares references: edgeFormation was assigned from edgeLoop or edgeRing above,
      // which decides the insertion overload.
      if( edgeFormation == edgeLoop )
      {
        // For loops, BothSides overrides the side found from the input.
        if (bothSidesToggle.CurrentValue)
        {
          top = true;
          bottom = true;
        }
        Mesh newMesh;
        HashSet<int> newEdgeIndices;
        if (!Utilities.InsertEdges(edgeLoop, top, bottom, absoluteOffset, proportionalToggle.CurrentValue, out newMesh, out newEdgeIndices))
        {
          RhinoApp.WriteLine("Error: InsertEdges failed");
          return Result.Failure;
        }

        // Auto pull moves the newly created edges, identified by newEdgeIndices, toward the
        // remembered retopo objects. Ids that no longer resolve, or objects without geometry, are
        // skipped.
        if (RetopoSettings.Instance.RetopoSnapEnabled)
        {
          var geometryList = new List<GeometryBase>();
          foreach (var id in RetopoSettings.Instance.RetopoObjectIds)
          {
            var rhinoObj = doc.Objects.FindId(id);
            if (rhinoObj != null)
            {
              var geom = rhinoObj.Geometry;
              if (geom != null)
              {
                geometryList.Add(geom);
              }
            }
          }
          double autoSnapOffset = RetopoSettings.Instance.RetopoOffset;
          string error;
          if (!Utilities.RetopoSnap(newMesh, newEdgeIndices, geometryList, autoSnapOffset, out error))
          {
            RhinoApp.WriteLine("Auto pull failed: {0}", error);
            return Result.Failure;
          }
        }

        string invalidMessage;
        // The mesh is validated before replacement, so the document object is not overwritten with
        // an invalid mesh.
        if (!newMesh.IsValidWithLog(out invalidMessage))
        {
          RhinoApp.WriteLine("InsertEdges created invalid mesh: {0}", invalidMessage);
          return Result.Failure;
        }

        if (!doc.Objects.Replace(rhinoObject.Id, newMesh))
        {
          RhinoApp.WriteLine("Error: doc.Objects.Replace failed");
          return Result.Failure;
        }
      }
      else if ( edgeFormation == edgeRing )
      {
        Mesh newMesh;
        HashSet<int> newEdgeIndices;
        // The ring overload takes no side flags, so BothSides and the computed top and bottom do
        // not affect ring insertion.
        if (!Utilities.InsertEdges(edgeRing, absoluteOffset, proportionalToggle.CurrentValue, out newMesh, out newEdgeIndices))
        {
          RhinoApp.WriteLine("Error: InsertEdges failed");
          return Result.Failure;
        }

        if (RetopoSettings.Instance.RetopoSnapEnabled)
        {
          var geometryList = new List<GeometryBase>();
          foreach (var id in RetopoSettings.Instance.RetopoObjectIds)
          {
            var rhinoObj = doc.Objects.FindId(id);
            if (rhinoObj != null)
            {
              var geom = rhinoObj.Geometry;
              if (geom != null)
              {
                geometryList.Add(geom);
              }
            }
          }
            double autoSnapOffset = RetopoSettings.Instance.RetopoOffset;
            string error;
            if (!Utilities.RetopoSnap(newMesh, newEdgeIndices, geometryList, autoSnapOffset, out error))
            {
              RhinoApp.WriteLine("Auto pull failed: {0}", error);
              return Result.Failure;
            }
          
        }

        string invalidMessage;
        if (!newMesh.IsValidWithLog(out invalidMessage))
        {
          RhinoApp.WriteLine("InsertEdges created invalid mesh: {0}", invalidMessage);
          return Result.Failure;
        }

        if (!doc.Objects.Replace(rhinoObject.Id, newMesh))
        {
          RhinoApp.WriteLine("Error: doc.Objects.Replace failed");
          return Result.Failure;
        }
      }
      else
      {
        RhinoApp.WriteLine("Error: Unknown edge formation");
        return Result.Failure;
      }

      return Result.Success;
    }
  }
}
