/*
 * Stitches two mesh vertices, or two edge chains with the same edge count, by moving each paired
 * topology vertex onto its partner or onto their midpoint. GetSelection collects the two sets,
 * either from sub-objects already selected or from prompts. RunCommand turns the sets into two
 * equally long lists of paired topology vertex indices and builds a joined mesh with index maps
 * for each source. StitchGetPoint then lets the user choose the target side or the midpoint. The
 * moves are keyed by joined-mesh indices and applied with Utilities.MoveTopVertices, after which
 * the joined mesh replaces one object and the other is deleted. StitchCommandSettings keeps one
 * edge-picking settings object in a static field, so changed options carry over between runs.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.UI;

// ReSharper disable once CheckNamespace
namespace MeshUtilities
{

  #region helper classes
  /// <summary>
  /// Point getter over two parallel lists of points, side 0 and side 1, where entry i of each list
  /// forms a pair. It draws every pair and its midpoint and marks the chosen target in blue.
  /// ActiveSide selects entry 0 or 1 of the colour array; entry 2 belongs to the midpoint and is
  /// used when Average is set.
  /// </summary>
  class StitchGetPoint : GetPoint
  {
    bool _average;
    public bool Average { get { return _average; } set { _average = value; } }
    int _activeSide;
    public int ActiveSide { get { return _activeSide; } set { _activeSide = value; } }

    /// <summary>
    /// Drawing, snapping and picking all do nothing unless both lists have the same count.
    /// </summary>
    List<Point3d>[] _points = { new List<Point3d>(), new List<Point3d>() };

    public StitchGetPoint()
    {
      // Pressing Enter without a point is accepted, and RunCommand then keeps the preset Average
      // and ActiveSide.
      AcceptNothing(true);
      SetCommandPrompt("Select stitch position");
    }

    protected override void OnDynamicDraw(GetPointDrawEventArgs e)
    {
      if (_points[0].Count == _points[1].Count)
      {
        // Colour slots are side 0, side 1 and midpoint; only the slot of the current target turns
        // blue.
        Color[] colors = { Color.AliceBlue, Color.AliceBlue, Color.AliceBlue };
        if (Average)
          colors[2] = Color.Blue;
        else
          colors[_activeSide] = Color.Blue;
        for (int i = 0; i < _points[0].Count; i++)
        {
          e.Display.DrawPoint(_points[0][i], PointStyle.RoundSimple, 2, colors[0]);
          e.Display.DrawPoint(_points[1][i], PointStyle.RoundSimple, 2, colors[1]);
          e.Display.DrawPoint((_points[0][i] + _points[1][i]) / 2.0, PointStyle.RoundSimple, 2, colors[2]);
        }
      }
      base.OnDynamicDraw(e);
    }

    /// <summary>
    /// Replaces list `index` with the positions of the given topology vertices, keeping their
    /// order, so the caller must pass both lists in matching pair order. An index other than 0 or 1
    /// is ignored.
    /// </summary>
    public void SetPoints(int index, Mesh mesh, List<int> tvis)
    {
      if (index >= 0 && index < _points.Length)
      {
        _points[index].Clear();
        foreach (int tvi in tvis)
        {
          _points[index].Add(Utilities.TopVertexPoint(mesh, tvi));
        }
      }
    }

    /// <summary>
    /// Registers every side point and midpoint as a construction point so object snaps can land on
    /// them; call it after both SetPoints calls.
    /// </summary>
    public void PrepareConstructionPoints()
    {
      ClearConstructionPoints();
      if (_points[0].Count == _points[1].Count)
      {
        for (int i = 0; i < _points[0].Count; i++)
        {
          AddConstructionPoint(_points[0][i]);
          AddConstructionPoint(_points[1][i]);
          AddConstructionPoint((_points[0][i] + _points[1][i]) / 2.0);
        }
      }
    }

    /// <summary>
    /// Picks the nearest candidate among all side 0, side 1 and midpoint positions. The strict
    /// less-than keeps the earlier candidate on ties. Example: side 0 at (0,0,0), side 1 at
    /// (2,0,0), pick at (1.1,0,0) gives distances 1.1, 0.9 and 0.1, so the midpoint wins and
    /// Average becomes true.
    /// </summary>
    public void SetByPoint(Point3d point)
    {
      if (_points[0].Count == _points[1].Count)
      {
        int bestSide = -1;
        double bestDistance = double.MaxValue;
        for (int i = 0; i < _points[0].Count; i++)
        {
          double dist = point.DistanceTo(_points[0][i]);
          if (dist < bestDistance)
          {
            bestDistance = dist;
            bestSide = 0;
          }
          dist = point.DistanceTo(_points[1][i]);
          if (dist < bestDistance)
          {
            bestDistance = dist;
            bestSide = 1;
          }
          dist = point.DistanceTo((_points[0][i] + _points[1][i]) / 2.0);
          if (dist < bestDistance)
          {
            bestDistance = dist;
            bestSide = 2;
          }
        }
        if (bestSide == 2)
        {
          Average = true;
        }
        else
        {
          Average = false;
          ActiveSide = bestSide;
        }
      }
    }

  }

  /// <summary>
  /// Holds the edge-picking settings passed to both GetMeshEdges calls, created on first access and
  /// kept in a static field so they persist for the process lifetime.
  /// </summary>
  class StitchCommandSettings
  {
    static StitchCommandSettings _instance;

    Utilities.GetMeshEdgesSettings _getMeshEdgesSettings = new Utilities.GetMeshEdgesSettings { EdgeLoopMode = false };
    private StitchCommandSettings()
    {

    }

    public static StitchCommandSettings Instance
    {
      get { return _instance ?? (_instance = new StitchCommandSettings()); }
    }

    public Utilities.GetMeshEdgesSettings GetMeshEdgesSettings { get { return _getMeshEdgesSettings; } set { _getMeshEdgesSettings = value; } }

  }

  #endregion

  [System.Runtime.InteropServices.Guid("7098c2ca-d01d-4983-8fdb-f935062d3ba9")]
  // ReSharper disable once UnusedMember.Global
  public class StitchCommand : Command
  {
    /// <summary>
    /// Stores the instance for the static Instance property.
    /// </summary>
    public StitchCommand()
    {
      _instance = this;
    }

    public override string EnglishName
    {
      get { return MeshUtilitiesPlugIn.CommandNamePrefix + "Stitch"; }
    }

    /// <summary>
    /// Accepts exactly one or two items of one kind: verified edge chains or topology vertices,
    /// never a mix. One item prompts for its counterpart and sets average to false; two items set
    /// it to true. Existing sub-object selection is checked first; only when none exists is the
    /// user prompted, and the same rules apply. Any other outcome returns Nothing with both sets
    /// null.
    /// </summary>
    private Result GetSelection(RhinoDoc doc, RunMode mode, out MeshSubObjectSelection firstSet, out MeshSubObjectSelection secondSet, out bool average)
    {
      Utilities.MeshSubObjRefExpert selExpert = new Utilities.MeshSubObjRefExpert();
      // 1. convert selection to expert
      foreach (MeshObject meshObj in doc.Objects.GetObjectsByType<MeshObject>())
      {
        if (meshObj == null) continue;
        Mesh mesh = meshObj.MeshGeometry;
        if (mesh == null) continue;
        ComponentIndex[] cis = meshObj.GetSelectedSubObjects();
        if (cis == null) continue;
        selExpert.Add(meshObj, cis, mesh);
      }
      // Duplicates are removed before counting, so one component selected twice still counts as
      // one.
      selExpert.SortAndRemoveDuplicates();
      // 2. Test selection
      if (selExpert.Verts.Count == 0 && selExpert.Edges.Count > 0)
      {
        List<EdgeChain> edgeChains;
        List<Guid> objIds;
        bool verifyResult;
        new MeshSubObjectSelection(selExpert.Edges, ComponentIndexType.MeshTopologyEdge).ToSortedEdgeChains(doc, out edgeChains, out objIds, out verifyResult);
        // More than two chains, or a chain set that fails verification, falls through to the
        // Nothing result.
        if (verifyResult && edgeChains.Count > 0 && edgeChains.Count <= 2)
        {
          // init
          edgeChains[0].ToMeshSubObjectSelection(objIds[0], out firstSet);
          if (edgeChains.Count == 1)
          {
            // With average false and the default ActiveSide of 1, the first set moves onto the
            // second.
            average = false;
            return GetEdgeChain(doc, mode, "Select second edge chain", firstSet, out secondSet);
          }
          else
          {
            average = true;
            edgeChains[1].ToMeshSubObjectSelection(objIds[1], out secondSet);
            return Result.Success;
          }
        }
      }
      else if (selExpert.Verts.Count > 0 && selExpert.Edges.Count == 0)
      {
        if (selExpert.Verts.Count == 1)
        {
          average = false;
          firstSet = new MeshSubObjectSelection(selExpert.Verts, ComponentIndexType.MeshTopologyVertex);
          return GetVertex(doc, "Select second vertex", firstSet, out secondSet);
        }
        else if (selExpert.Verts.Count == 2)
        {
          average = true;
          firstSet = new MeshSubObjectSelection(new ObjRef[] { selExpert.Verts[0] }, ComponentIndexType.MeshTopologyVertex);
          secondSet = new MeshSubObjectSelection(new ObjRef[] { selExpert.Verts[1] }, ComponentIndexType.MeshTopologyVertex);
          return Result.Success;
        }
      }
      else if (selExpert.Verts.Count == 0 && selExpert.Edges.Count == 0)
      {
        MeshSubObjectSelection advSel = null;
        var gmep = new Utilities.GetMeshEdgesParameters
        {
          Prompt = "Select vertices or edge chains to stitch together",
          OnlyManifold = false,
          OnlyNaked = false,
          AllowPreSelection = true,
          GetMeshEdgesSettings = StitchCommandSettings.Instance.GetMeshEdgesSettings,
          AcceptVertices = true
        };
        if (Utilities.GetMeshEdges(doc, mode, ref advSel, gmep) != GetResult.Object)
        {
          average = false;
          firstSet = secondSet = null;
          return Result.Cancel;
        }
        // The prompted selection is split into vertices and edges again so that the same count
        // rules can be applied.
        Utilities.MeshSubObjRefExpert advSelExpert = new Utilities.MeshSubObjRefExpert(advSel.ObjRefList(), true);
        if (advSelExpert.Verts.Count == 0 && advSelExpert.Edges.Count > 0)
        {
          advSel = new MeshSubObjectSelection(advSelExpert.Edges, ComponentIndexType.MeshTopologyEdge);
          List<EdgeChain> edgeChains;
          List<Guid> objIds;
          bool verifyResult;
          advSel.ToSortedEdgeChains(doc, out edgeChains, out objIds, out verifyResult);
          if (verifyResult && edgeChains.Count > 0 && edgeChains.Count <= 2)
          {
            // init
            edgeChains[0].ToMeshSubObjectSelection(objIds[0], out firstSet);
            if (edgeChains.Count == 1)
            {
              average = false;
              return GetEdgeChain(doc, mode, "Select second edge chain", firstSet, out secondSet);
            }
            else
            {
              average = true;
              edgeChains[1].ToMeshSubObjectSelection(objIds[1], out secondSet);
              return Result.Success;
            }
          }
        }
        else if (advSelExpert.Verts.Count > 0 && advSelExpert.Edges.Count == 0)
        {
          if (advSelExpert.Verts.Count == 1)
          {
            average = false;
            firstSet = new MeshSubObjectSelection(advSelExpert.Verts, ComponentIndexType.MeshTopologyVertex);
            return GetVertex(doc, "Select second vertex", firstSet, out secondSet);
          }
          else if (advSelExpert.Verts.Count == 2)
          {
            average = true;
            firstSet = new MeshSubObjectSelection(new ObjRef[] { advSelExpert.Verts[0] }, ComponentIndexType.MeshTopologyVertex);
            secondSet = new MeshSubObjectSelection(new ObjRef[] { advSelExpert.Verts[1] }, ComponentIndexType.MeshTopologyVertex);
            return Result.Success;
          }
        }
      }
      // failed
      average = false;
      firstSet = secondSet = null;
      return Result.Nothing;
    }

    /// <summary>
    /// Prompts for one vertex with preselection off. A topology vertex is used directly. A mesh
    /// vertex is converted through TopologyVertexIndex into a new ObjRef carrying the topology
    /// component. Anything else returns Failure.
    /// </summary>
    private Result GetVertex(RhinoDoc doc, string prompt, MeshSubObjectSelection alreadySelected, out MeshSubObjectSelection newSelection)
    {
      using (GetObject go = new GetObject())
      {
        go.SetCommandPrompt(prompt);
        go.SubObjectSelect = true;
        go.GeometryFilter = ObjectType.MeshVertex;
        go.EnablePreSelect(false, true);
        if (go.Get() == GetResult.Object)
        {
          ObjRef objRef = go.Object(0);
          if (objRef.GeometryComponentIndex.ComponentIndexType == ComponentIndexType.MeshTopologyVertex)
          {
            newSelection = new MeshSubObjectSelection(new ObjRef[] { objRef }, ComponentIndexType.MeshTopologyVertex);
            return Result.Success;
          }
          else if (objRef.GeometryComponentIndex.ComponentIndexType == ComponentIndexType.MeshVertex)
          {
            MeshObject meshObj = objRef.Object() as MeshObject;
            if (meshObj != null)
            {
              Mesh mesh = meshObj.Geometry as Mesh;
              if (mesh != null)
              {
                int tvi = mesh.TopologyVertices.TopologyVertexIndex(objRef.GeometryComponentIndex.Index);
                ObjRef newObjRef = new ObjRef(objRef.ObjectId);
                newObjRef.SetSelectionComponent(new ComponentIndex(ComponentIndexType.MeshTopologyVertex, tvi));
                newSelection = new MeshSubObjectSelection(new ObjRef[] { newObjRef }, ComponentIndexType.MeshTopologyVertex);
                return Result.Success;
              }
            }
          }
        }
      }
      newSelection = null;
      return Result.Failure;
    }

    /// <summary>
    /// Repeats until the user picks one verified chain on one object whose edge count equals the
    /// first set's sub-object count, or cancels. Example: a first chain of 4 edges requires a
    /// second chain of exactly 4 edges. Each rejected pick prints a message, redraws and prompts
    /// again.
    /// </summary>
    private Result GetEdgeChain(RhinoDoc doc, RunMode mode, string prompt, MeshSubObjectSelection alreadySelected, out MeshSubObjectSelection newSelection)
    {
      int subObjectCount = alreadySelected.SubObjectCount;
      while (true)
      {
        // A fresh empty selection on each pass keeps a rejected pick from carrying over into the
        // next try.
        newSelection = new MeshSubObjectSelection(new ObjRef[] { }, ComponentIndexType.MeshTopologyEdge);
        Utilities.GetMeshEdgesParameters gmep = new Utilities.GetMeshEdgesParameters
        {
          Prompt = prompt,
          OnlyManifold = true,
          OnlyNaked = false,
          AllowPreSelection = false,
          GetMeshEdgesSettings = StitchCommandSettings.Instance.GetMeshEdgesSettings
        };
        if (Utilities.GetMeshEdges(doc, mode, ref newSelection, gmep) != GetResult.Object)
          return Result.Cancel;
        // test selection
        List<EdgeChain> edgeChains;
        List<Guid> objIds;
        bool verifyResult;
        newSelection.ToSortedEdgeChains(doc, out edgeChains, out objIds, out verifyResult);
        if (edgeChains.Count == 1 && objIds.Count == 1 && verifyResult && edgeChains[0].EdgeCount == subObjectCount)
          return Result.Success;
        RhinoApp.WriteLine("Selection needs to be a single edge chain of {0} edges.", subObjectCount);
        doc.Views.Redraw();
      }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Cancels before any selection when ELBETOLicenseCheck.CheckLicense returns false.
      if (!ELBETOLicenseCheck.CheckLicense())
        return Result.Cancel;

      // 1. Get selection
      MeshSubObjectSelection firstSet, secondSet;
      bool average;
      Result result = GetSelection(doc, mode, out firstSet, out secondSet, out average);
      if (result != Result.Success)
        return result;

      Guid firstObjId;
      ComponentIndexType firstType;
      List<int> firstIndices;
      // ToIndexList yields the owning object id, the component type and the indices; failure
      // aborts by throwing.
      if (!firstSet.ToIndexList(out firstObjId, out firstType, out firstIndices))
      {
        throw new Exception("Invalid 1. selection");
      }

      Guid secondObjId;
      ComponentIndexType secondType;
      List<int> secondIndices;
      if (!secondSet.ToIndexList(out secondObjId, out secondType, out secondIndices))
      {
        throw new Exception("Invalid 2. selection");
      }

      if (firstType != secondType)
        throw new Exception("Selection type mismatch");

      // Both sets must be non-empty and of equal size; for vertices, each set holds one index.
      if (firstIndices.Count == 0 || firstIndices.Count != secondIndices.Count)
        throw new Exception("Empty selection");

      // 2. Make duplicates of the meshes and join them together (Get in on with append)
      MeshObject objMesh1 = doc.Objects.Find(firstObjId) as MeshObject;
      if (objMesh1 != null)
      {
        Mesh mesh1 = objMesh1.MeshGeometry;
        if (mesh1 != null)
        {
          MeshObject objMesh2 = doc.Objects.Find(secondObjId) as MeshObject;
          if (objMesh2 != null)
          {
            Mesh mesh2 = objMesh2.MeshGeometry;
            if (mesh2 != null)
            {
              Mesh joinedMesh = null;
              Utilities.MeshComponentMap map1 = null;
              Utilities.MeshComponentMap map2 = null;
              // For a single object, the joined mesh is a copy and one map serves both sides.
              // Otherwise mesh2 is appended to a copy of mesh1, and map1 and map2 translate each
              // source's topology vertex indices into the joined mesh.
              if (firstObjId == secondObjId)
              {
                joinedMesh = mesh1.DuplicateMesh();
                map1 = new Utilities.MeshComponentMap(mesh1);
                map1.RemapEdgesAndTopVertices(mesh1, joinedMesh);
                map2 = map1;
              }
              else
              {
                joinedMesh = mesh1.DuplicateMesh();
                Utilities.AppendMesh(ref joinedMesh, mesh2, out map1, out map2);
              }

              // 3. fix selection stuff to top vertices and construct new pairing list
              List<int> topStuff1 = new List<int>();
              List<int> topStuff2 = new List<int>();
              if (firstType == ComponentIndexType.MeshTopologyVertex)
              {
                // For vertices only the first index is paired.
                topStuff1.Add(firstIndices[0]);
                topStuff2.Add(secondIndices[0]);
              }
              else if (firstType == ComponentIndexType.MeshTopologyEdge)
              {
                List<EdgeChain> edgeChains;
                List<Guid> objIds;
                bool verifyResult;
                firstSet.ToSortedEdgeChains(doc, out edgeChains, out objIds, out verifyResult);
                if (edgeChains.Count != 1 || objIds.Count != 1 || !verifyResult)
                  throw new Exception("Invalid first chain selection");
                // Chains are built on the source meshes, so their topology vertex indices stay in
                // source numbering until they are translated through the maps.
                ExtendedEdgeChain eec1 = new ExtendedEdgeChain(edgeChains[0], new MeshGeometry(mesh1), firstObjId);

                secondSet.ToSortedEdgeChains(doc, out edgeChains, out objIds, out verifyResult);
                if (edgeChains.Count != 1 || objIds.Count != 1 || !verifyResult)
                  throw new Exception("Invalid second chain selection");
                ExtendedEdgeChain eec2 = new ExtendedEdgeChain(edgeChains[0], new MeshGeometry(mesh2), secondObjId);

                if (eec1.EdgeCount != eec2.EdgeCount)
                  throw new Exception("Incompatible chain selections");

                // Roll maybe
                bool sameOrientations = true;
                // A closed chain is flipped and rolled to align with the other chain, so the
                // pairing stays index to index. For two open chains, the second is read backwards
                // when orientations differ. Example: 3 edges give 4 vertices, so i=0 pairs with 3
                // and i=1 with 2.
                if (eec1.IsClosed)
                  eec1.FlipNRollToBestMatch(eec2);
                else if (eec2.IsClosed)
                  eec2.FlipNRollToBestMatch(eec1);
                else
                  sameOrientations = eec1.SameOrientations(eec2);
                for (int i = 0; i < eec1.VertexCount; i++)
                {
                  int tvi1;
                  eec1.TopVertex(i, out tvi1);
                  int tvi2;
                  eec2.TopVertex(sameOrientations ? i : eec2.VertexCount - 1 - i, out tvi2);
                  topStuff1.Add(tvi1);
                  topStuff2.Add(tvi2);
                }

              }
              else throw new Exception("Invalid selection type");

              // 4. Getpoint to select location
              bool swappedSelection = false;
              // The default target is side 1. Enter keeps the defaults, a point picks the nearest
              // candidate, and the Average option forces the midpoint. Any other result cancels
              // the command.
              using (StitchGetPoint gp = new StitchGetPoint())
              {
                gp.SetPoints(0, mesh1, topStuff1);
                gp.SetPoints(1, mesh2, topStuff2);
                gp.Average = average;
                gp.ActiveSide = 1;
                gp.PrepareConstructionPoints(); // make construction points accessible for snap points
                int idxAverageOpt = gp.AddOption("Average");
                GetResult getPointResult = gp.Get();
                if (getPointResult != GetResult.Nothing)
                {
                  if (getPointResult == GetResult.Point)
                  {
                    gp.SetByPoint(gp.Point());
                  }
                  else if (getPointResult == GetResult.Option && gp.OptionIndex() == idxAverageOpt)
                  {
                    gp.Average = true;
                  }
                  else
                  {
                    return Result.Cancel;
                  }
                }
                average = gp.Average;
                // Choosing side 0 as the target triggers the swap below, so afterwards the second
                // slot always holds the target.
                if (!average && gp.ActiveSide == 0)
                  swappedSelection = true;
              }


              // 5. Swap meshes, maybe.
              if (swappedSelection)
              {
                // Meshes, index lists, maps and ids are swapped together, so each stays matched
                // with its own side.
                Mesh swap = mesh1;
                mesh1 = mesh2;
                mesh2 = swap;
                List<int> swapTopStuff = topStuff1;
                topStuff1 = topStuff2;
                topStuff2 = swapTopStuff;
                Utilities.MeshComponentMap swapMap = map1;
                map1 = map2;
                map2 = swapMap;
                Guid swapObjId = firstObjId;
                firstObjId = secondObjId;
                secondObjId = swapObjId;
              }

              // 6, Accumulate moves
              Dictionary<int, Point3d> moves = new Dictionary<int, Point3d>();
              for (int i = 0; i < topStuff1.Count; i++)
              {
                int tvi1 = topStuff1[i];
                int tvi2 = topStuff2[i];
                Point3d p1 = Utilities.TopVertexPoint(mesh1, tvi1);
                Point3d p2 = Utilities.TopVertexPoint(mesh2, tvi2);
                Point3d pm;
                if (average)
                  pm = 0.5 * (p1 + p2);
                else
                  pm = p2;
                // set in both lists
                int tidx = map1.TopVertexMap[tvi1];
                int tjdx = map2.TopVertexMap[tvi2];
                if (tidx != -1 && !moves.ContainsKey(tidx))
                  moves.Add(tidx, pm);
                if (tjdx != -1 && !moves.ContainsKey(tjdx))
                  moves.Add(tjdx, pm);
              }

              // 7. Do moves on joined mesh
              double smooththreshold = 45;
              bool reduce = true;
              // 45 degrees converts to about 0.785 radians.
              double smooththresholdrad = System.Math.PI / 180.0 * smooththreshold;
              if (!Utilities.MoveTopVertices(joinedMesh, moves, reduce, smooththresholdrad))
                return Result.Failure;

              // 8, Replace and delete objects
              if (!doc.Objects.Replace(firstObjId, joinedMesh))
                return Result.Failure;
              if (firstObjId != secondObjId)
              {
                // The other source is deleted only when it is a separate object, because its
                // geometry now lives in the joined mesh.
                if (!doc.Objects.Delete(secondObjId, true))
                  return Result.Failure;
              }

              doc.Views.Redraw();
              return Result.Success;
            }
          }
        }
      }
      // Reached when either object or its mesh geometry cannot be found.
      throw new Exception("Invalid selection objects");
    }

    /// <summary>
    /// Set by the constructor; null until the command has been constructed.
    /// </summary>
    private static StitchCommand _instance;
    // ReSharper disable once UnusedMember.Global
    public static StitchCommand Instance
    {
      get { return _instance; }
    }
  }
}
