/*
 * Interactively bevels selected manifold mesh edges in Rhino. BevelCommand.RunCommand gets the
 * edges, then runs BevelGetMeshEdgePoint, which builds one Beveller per selected mesh object. On
 * each mouse move it turns the cursor's distance along the nearest selected edge into a bevel
 * amount, reprocesses every Beveller and draws the resulting wires as a preview. Options changed
 * at the prompt are copied into the point getter before each Get and stored in the
 * BevelCommandSettings singleton, so they carry over to later runs. After a picked point or typed
 * number, each bevelled mesh is validated, optionally pulled onto the AutoPull objects, and
 * replaces the original object; when FullVersion is false, fixed parameters are applied without a
 * prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace MeshUtilities
{
    /// <summary>
    /// Point getter that snaps to the selected edges and keeps every Beveller, keyed by document
    /// object id, in step with its parameter properties, so all objects share one amount and one
    /// set of options.
    /// </summary>
    class BevelGetMeshEdgePoint : GetPoint
    {
        /// <summary>
        /// Throws ArgumentException as soon as any selected id does not resolve to a MeshObject.
        /// The property assignments below run before _bevellers exists, so they only store values,
        /// which is why each Beveller is then given the same values directly.
        /// </summary>
        public BevelGetMeshEdgePoint(RhinoDoc document, MeshSubObjectSelection meshSubObjectSelection, int segments, bool proportionalOffset, double smoothness, double amount, double weldAngleDeg, bool retainShape)
        {
            _meshSubObjectSelection = meshSubObjectSelection;
            Segments = segments;
            ProportionalOffset = proportionalOffset;
            Smoothness = smoothness;
            Amount = amount;
            WeldAngleDeg = weldAngleDeg;
            RetainShape = retainShape;
            Document = document;

            _combinedMesh = new Mesh();
            _bevellers = new Dictionary<Guid, Beveller>();
            foreach (var keyValuePair in _meshSubObjectSelection.ObjectComponenIndices)
            {
                var objectId = keyValuePair.Key;
                var componentIndices = keyValuePair.Value;
                // The selection is keyed by object id, so the geometry is looked up in the
                // document again here.
                var meshObject = document.Objects.FindId(objectId) as MeshObject;
                if (meshObject == null)
                    throw new ArgumentException("Invalid objects passed to BevelGetMeshEdgePoint");
                var mesh = meshObject.MeshGeometry;
                // Beveller receives only the raw component indices; the component types are
                // dropped at this point.
                var beveller = new Beveller(mesh, componentIndices.ConvertAll(ci=>ci.Index));
                beveller.Segments = Segments;
                beveller.Amount = Amount;
                beveller.Proportional = ProportionalOffset;
                beveller.Smoothness = Smoothness;
                beveller.WeldAngleDeg = WeldAngleDeg;
                beveller.RetainShape = RetainShape;
                _bevellers[objectId] = beveller;
                // All selected meshes are appended into one mesh so that a single Constrain call
                // can cover every object.
                _combinedMesh.Append(mesh);
            }
            // Passing false keeps the picked point on the combined mesh rather than letting it
            // leave the objects.
            Constrain(_combinedMesh, false);
        }
        /// <summary>
        /// Each parameter setter forwards a changed value to every Beveller but does not reprocess
        /// them; the preview changes on the next mouse move. Assigning an equal value does nothing.
        /// </summary>
        public int Segments
        {
            get { return _segments; }
            set
            {
                if (_segments != value)
                {
                    // Null only while the constructor is still assigning properties, before the
                    // dictionary is created.
                    if (_bevellers != null)
                    {
                        foreach (var keyValuePair in _bevellers)
                            keyValuePair.Value.Segments = value;
                    }
                    _segments = value;
                }
            }
        }
        public double Amount
        {
            get { return _amount; }
            set
            {
                if (_amount != value)
                {
                    if (_bevellers != null)
                    {
                        foreach (var keyValuePair in _bevellers)
                            keyValuePair.Value.Amount = value;
                    }
                    _amount = value;
                }
            }
        }

        /// <summary>
        /// True makes Amount a fraction of the picked edge's length instead of a distance; see
        /// OnMouseMove.
        /// </summary>
        public bool ProportionalOffset
        {
            get { return _proportionalOffset; }
            set
            {
                if (_proportionalOffset != value)
                {
                    if (_bevellers != null)
                    {
                        foreach (var keyValuePair in _bevellers)
                            keyValuePair.Value.Proportional = value;
                    }
                    _proportionalOffset = value;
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
                    if (_bevellers != null)
                    {
                        foreach (var keyValuePair in _bevellers)
                            keyValuePair.Value.Smoothness = value;
                    }
                    _smoothness = value;
                }
            }
        }
        public double WeldAngleDeg
        {
            get { return _weldAngleDeg; }
            set
            {
                if (_weldAngleDeg != value)
                {
                    if (_bevellers != null)
                    {
                        foreach (var keyValuePair in _bevellers)
                            keyValuePair.Value.WeldAngleDeg = value;
                    }
                    _weldAngleDeg = value;
                }
            }
        }
        public bool RetainShape
        {
            get {return _retainShape;}
            set
            {
                if (_retainShape != value)
                {
                    if (_bevellers != null)
                    {
                        foreach (var keyValuePair in _bevellers)
                            keyValuePair.Value.RetainShape = value;
                    }
                    _retainShape = value;
                }
            }
        }

        public RhinoDoc Document { get; private set; }
        /// <summary>
        /// Set by CalculateClosestPoint; -1, Guid.Empty and an unset ClosestPoint together mean no
        /// selected edge was found.
        /// </summary>
        public int ClosestEdgeIndex { get; private set; }
        public Point3d ClosestPoint { get; private set; }
        public Guid ClosestObjectId { get; private set; }

        /// <summary>
        /// Scans every pick edge of every Beveller and keeps the nearest point. The true argument
        /// limits the search to the finite edge segment, so a cursor beyond an edge's end snaps to
        /// that endpoint. Indices outside the mesh's topology edge range are skipped, and on a tie
        /// the first edge found is kept because only a strictly smaller distance replaces the best
        /// one.
        /// </summary>
        public Point3d CalculateClosestPoint(Point3d point)
        {
            ClosestPoint = Point3d.Unset;
            var minDistance = double.MaxValue;
            ClosestEdgeIndex = -1;
            ClosestObjectId = Guid.Empty;
            foreach (var keyValuePair in _bevellers)
            {
                var objectId = keyValuePair.Key;
                var mesh = keyValuePair.Value.Mesh;
                foreach(var edgeIndex in keyValuePair.Value.PickEdgeIndices)
                {
                    if (edgeIndex < 0 || mesh.TopologyEdges.Count <= edgeIndex)
                        continue;
                    var edgeLine = mesh.TopologyEdges.EdgeLine(edgeIndex);
                    var pointOnEdge = edgeLine.ClosestPoint(point, true);
                    var distance = pointOnEdge.DistanceTo(point);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        ClosestPoint = pointOnEdge;
                        ClosestEdgeIndex = edgeIndex;
                        ClosestObjectId = objectId;
                    }
                }
            }
            return ClosestPoint;
        }

        /// <summary>
        /// Each move recomputes the bevel: Beveller.DistanceToBevelVertex for the snapped point
        /// becomes the amount, divided by the edge length in proportional mode; for example, a
        /// width of 2 on an 8-unit edge gives 0.25. When no edge is found, the previous results
        /// stay as they were.
        /// </summary>
        protected override void OnMouseMove(GetPointMouseEventArgs e)
        {
            CalculateClosestPoint(e.Point);
            if (ClosestPoint.IsValid)
            {
                var bevelWidth = _bevellers[ClosestObjectId].DistanceToBevelVertex(ClosestEdgeIndex, ClosestPoint);
                var edgeLength = _bevellers[ClosestObjectId].Mesh.TopologyEdges.EdgeLine(ClosestEdgeIndex).Length;
                if (ProportionalOffset)
                    Amount = bevelWidth / edgeLength;
                else
                    Amount = bevelWidth;

                // The same amount goes to every object and all Bevellers are processed, so the
                // preview and a later point pick both use this amount.
                foreach( var beveller in _bevellers.Values)
                {
                    beveller.Amount = Amount;
                    beveller.Process();
                }
            }
            // The base call keeps the normal GetPoint handling after the bevel has been updated.
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Draws nothing until an edge has been snapped; Bevellers whose last processing did not
        /// succeed are left out of the preview.
        /// </summary>
        protected override void OnDynamicDraw(GetPointDrawEventArgs e)
        {
            if (ClosestPoint.IsValid)
            {
                e.Display.DrawPoint(ClosestPoint, Rhino.ApplicationSettings.AppearanceSettings.DefaultObjectColor);
                if(_bevellers!=null)
                {
                    foreach(var beveller in _bevellers.Values)
                    {
                        if(beveller.Status == Beveller.EStatus.Succeeded)
                        {
                            e.Display.DrawMeshWires(beveller.BevelledMesh, System.Drawing.Color.Black);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a typed number, that number replaces the mouse-derived amount and every Beveller is
        /// processed again; for a picked point, the results from the last mouse move are used as
        /// they are. Only objects whose bevelling succeeded are returned, so the dictionary can be
        /// smaller than the selection.
        /// </summary>
        public Dictionary<Guid, Mesh> BevelledMeshes()
        {
            if(Result() == GetResult.Number)
            {
                Amount = Number();
                foreach (var keyValuePair in _bevellers)
                    keyValuePair.Value.Process();
            }
            var rc = new Dictionary<Guid, Mesh>();
            foreach ( var keyValuePair in _bevellers)
            {
                if(keyValuePair.Value.BevellingSucceeded)
                {
                    rc.Add(keyValuePair.Key, keyValuePair.Value.BevelledMesh);
                }
            }
            return rc;
        }

        /// <summary>
        /// Follows the same rule as BevelledMeshes and returns each successful Beveller's
        /// BevelTopVertices by object id; calling both after a typed number processes every
        /// Beveller twice with the same amount.
        /// </summary>
        public Dictionary<Guid, HashSet<int>> BevelTopVertices()
        {
            if(Result() == GetResult.Number)
            {
                Amount = Number();
                foreach (var keyValuePair in _bevellers)
                    keyValuePair.Value.Process();
            }
            var rc = new Dictionary<Guid, HashSet<int>>();
            foreach (var keyValuePair in _bevellers)
            {
                if (keyValuePair.Value.BevellingSucceeded)
                {
                    rc.Add(keyValuePair.Key, keyValuePair.Value.BevelTopVertices);
                }
            }
            return rc;
        }

        MeshSubObjectSelection _meshSubObjectSelection;
        /// <summary>
        /// Keyed by document object id; the same ids are used later to replace the objects.
        /// </summary>
        Dictionary<Guid, Beveller> _bevellers;
        int _segments;
        double _amount;
        bool _proportionalOffset;
        double _smoothness;
        double _weldAngleDeg;
        bool _retainShape;
        /// <summary>
        /// Used only as the Constrain target.
        /// </summary>
        Mesh _combinedMesh;
    }

    /// <summary>
    /// Holds the last used bevel options in a static, lazily created instance, so they last between
    /// runs of the command within the same session.
    /// </summary>
    class BevelCommandSettings
    {
        static BevelCommandSettings _instance;
        private BevelCommandSettings() { }
        public static BevelCommandSettings Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new BevelCommandSettings();
                return _instance;
            }
        }

        /// <summary>
        /// Plain stored values with no range checks of their own; the limits are applied by the
        /// command-line options that write them.
        /// </summary>
        public int Segments
        {
            get { return _segments; }
            set { _segments = value; }
        }
        public bool Proportional
        {
            get { return _proportional; }
            set { _proportional = value; }
        }
        public double Smoothness
        {
            get { return _smoothness; }
            set { _smoothness = value; }
        }
        public double WeldAngleDeg
        {
            get { return _weldAngleDeg; }
            set { _weldAngleDeg = value; }
        }
        public bool RetainShape
        {
            get { return _retainShape; }
            set { _retainShape = value; }
        }

        public Utilities.GetMeshEdgesSettings GetMeshEdgesSettings
        {
            get { return _getMeshEdgesSettings; }
            set { _getMeshEdgesSettings = value; }
        }

        int _segments = 1;
        bool _proportional;
        double _smoothness = 0;
        double _weldAngleDeg = 30.0;
        bool _retainShape = false;

        /// <summary>
        /// Edge selection starts outside loop mode; this object is handed to GetMeshEdges on every
        /// run.
        /// </summary>
        Utilities.GetMeshEdgesSettings _getMeshEdgesSettings = new Utilities.GetMeshEdgesSettings { EdgeLoopMode = false };
    }

    /// <summary>
    /// FullVersion selects between the interactive bevel and a single pass with fixed parameters.
    /// </summary>
    public class BevelCommand : Command
    {
        static BevelCommand _instance;
        public static bool FullVersion = true;
        public BevelCommand()
        {
            // Instance returns the most recently constructed command object.
            _instance = this;
        }
        public static BevelCommand Instance
        {
            get { return _instance; }
        }

        public override string EnglishName { get { return MeshUtilitiesPlugIn.CommandNamePrefix + "Bevel"; } }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Stops with Cancel when ELBETOLicenseCheck.CheckLicense returns false.
            if (!ELBETOLicenseCheck.CheckLicense()){return Result.Cancel;}

            MeshSubObjectSelection meshSubObjectSelection = null;
            var parameters = new Utilities.GetMeshEdgesParameters();
            parameters.Prompt = "Select edges to bevel";
            // Only manifold edges may be picked, naked or not, and existing selections are
            // accepted.
            parameters.OnlyManifold = true;
            parameters.OnlyNaked = false;
            parameters.AllowPreSelection = true;
            parameters.GetMeshEdgesSettings = BevelCommandSettings.Instance.GetMeshEdgesSettings;
            // Any result other than Object, such as Escape, cancels before any geometry is
            // touched.
            var rc = Utilities.GetMeshEdges(doc, mode, ref meshSubObjectSelection, parameters);
            if (rc != Rhino.Input.GetResult.Object)
                return Rhino.Commands.Result.Cancel;

            if (FullVersion) // Full version
            {
                var bevelledMeshes = new Dictionary<Guid, Mesh>();
                var topVertices = new Dictionary<Guid, HashSet<int>>();
                // Segments has a lower limit of 1, smoothness is limited to 0..1 and the weld
                // angle to 0..180 degrees; each option starts from the stored settings.
                var segments = new OptionInteger(BevelCommandSettings.Instance.Segments, true, 1);
                var offsetMode = new OptionToggle(BevelCommandSettings.Instance.Proportional, "Absolute", "Proportional");
                var smoothness = new OptionDouble(BevelCommandSettings.Instance.Smoothness, 0, 1);
                var weldAngle = new OptionDouble(BevelCommandSettings.Instance.WeldAngleDeg, 0, 180);
                var retainShape = new OptionToggle(BevelCommandSettings.Instance.RetainShape, "No", "Yes");
                // AutoPull state and offset are read from RetopoSettings rather than
                // BevelCommandSettings.
                var retopoMode = new OptionToggle(RetopoSettings.Instance.RetopoSnapEnabled, "Off", "On");
                var retopoOffsetOption = new OptionDouble(RetopoSettings.Instance.RetopoOffset);

                // 0.5 is only the starting amount; the first mouse move over a selected edge, or a
                // typed number, replaces it. Leaving the using block disposes gp on every return
                // path.
                using (var gp = new BevelGetMeshEdgePoint(doc, meshSubObjectSelection, segments.CurrentValue, offsetMode.CurrentValue, smoothness.CurrentValue, 0.5, weldAngle.CurrentValue, retainShape.CurrentValue))
                {
                    // Typed numbers are accepted as the bevel amount, but zero is rejected.
                    gp.AcceptNumber(true, false);
                    var result = GetResult.Option;
                    // Choosing an option returns Option and loops back; a point, number, cancel or
                    // any other result ends the loop.
                    while (result == GetResult.Option)
                    {
                        // Reset to -1 on each pass so that, with AutoPull off, these indices can
                        // never match a chosen option.
                        var autoPullOptionIndex = -1;
                        var autoPullOffsetIndex = -1;
                        var autoPullObjectIndex = -1;

                        // Set up command prompt
                        gp.ClearCommandOptions();
                        // Options are rebuilt on every pass because the AutoPull sub-options exist
                        // only while AutoPull is on, which changes the option list.
                        gp.SetCommandPrompt("Bevel amount. Select point");
                        var segmentsOptionIndex = gp.AddOptionInteger("Segments", ref segments);
                        var offsetModeOptionIndex = gp.AddOptionToggle("OffsetMode", ref offsetMode);
                        var smoothnessOptionIndex = gp.AddOptionDouble("Smoothness", ref smoothness);
                        var weldAngleOptionIndex = gp.AddOptionDouble("WeldAngle", ref weldAngle, "Weld angle in degrees");
                        var retainShapeOptionIndex = gp.AddOptionToggle("RetainShape", ref retainShape);
                        autoPullOptionIndex = gp.AddOptionToggle("AutoPull", ref retopoMode);
                        if (retopoMode.CurrentValue)
                        {
                            autoPullOffsetIndex = gp.AddOptionDouble("AutoPullOffset", ref retopoOffsetOption);
                            autoPullObjectIndex = gp.AddOption("AutoPullObjects");
                        }
                        // Copies the option values into gp before each Get, so a change made on
                        // the previous pass reaches every Beveller before the next preview.
                        gp.Segments = segments.CurrentValue;
                        gp.ProportionalOffset = offsetMode.CurrentValue;
                        gp.Smoothness = smoothness.CurrentValue;
                        gp.WeldAngleDeg = weldAngle.CurrentValue;
                        gp.RetainShape = retainShape.CurrentValue;
                        result = gp.Get();
                        // Each chosen option is written back to its settings store so the next run
                        // starts from it; AutoPullObjects instead runs
                        // RetopoSettings.SelectRetopoObjects to choose the pull targets.
                        if (result == GetResult.Option && autoPullOptionIndex == gp.Option().Index)
                        {
                            RetopoSettings.Instance.RetopoSnapEnabled = retopoMode.CurrentValue;
                        }
                        else if (result == GetResult.Option && autoPullOffsetIndex == gp.Option().Index)
                        {
                            RetopoSettings.Instance.RetopoOffset = retopoOffsetOption.CurrentValue;
                        }
                        else if (result == GetResult.Option && autoPullObjectIndex == gp.Option().Index)
                        {
                            RetopoSettings.SelectRetopoObjects(doc, mode, false, true);
                        }
                        else if (result == GetResult.Option && segmentsOptionIndex == gp.Option().Index)
                        {
                            BevelCommandSettings.Instance.Segments = segments.CurrentValue;
                        }
                        else if (result == GetResult.Option && offsetModeOptionIndex == gp.Option().Index)
                        {
                            BevelCommandSettings.Instance.Proportional = offsetMode.CurrentValue;
                        }
                        else if (result == GetResult.Option && smoothnessOptionIndex == gp.Option().Index)
                        {
                            BevelCommandSettings.Instance.Smoothness = smoothness.CurrentValue;
                        }
                        else if (result == GetResult.Option && weldAngleOptionIndex == gp.Option().Index)
                        {
                            BevelCommandSettings.Instance.WeldAngleDeg = weldAngle.CurrentValue;
                        }
                        else if (result == GetResult.Option && retainShapeOptionIndex == gp.Option().Index)
                        {
                            BevelCommandSettings.Instance.RetainShape = retainShape.CurrentValue;
                        }
                    }
                    // Points and numbers are collected the same way, because BevelledMeshes and
                    // BevelTopVertices check gp's result themselves.
                    if (result == GetResult.Point)
                    {
                        bevelledMeshes = gp.BevelledMeshes();
                        topVertices = gp.BevelTopVertices();
                    }
                    else if (result == GetResult.Number)
                    {
                        bevelledMeshes = gp.BevelledMeshes();
                        topVertices = gp.BevelTopVertices();
                    }
                    else if (result == GetResult.Cancel)
                    {
                        // Nothing in the document has been changed yet at this point.
                        return Result.Cancel;
                    }
                    else
                    {
                        return Result.Failure;
                    }
                }

                // Starts from the number of selected objects whose bevel did not succeed; for
                // example, 3 selected and 2 returned gives 1.
                var failures = meshSubObjectSelection.ObjectComponenIndices.Count - bevelledMeshes.Count;
                foreach (var keyValuePair in bevelledMeshes)
                {
                    string log;
                    // An invalid bevelled mesh is counted as a failure and the object is left
                    // unchanged.
                    if (!keyValuePair.Value.IsValidWithLog(out log))
                    {
                        failures++;
                        continue;
                    }
                    HashSet<int> vids;
                    // Pulling runs only when AutoPull is on and the object has top vertices; the
                    // pull targets are read from RetopoSettings each time.
                    if(RetopoSettings.Instance.RetopoSnapEnabled && topVertices.TryGetValue(keyValuePair.Key, out vids))
                    {
                        List<GeometryBase> snapObjects = new List<GeometryBase>();
                        foreach(var id in RetopoSettings.Instance.RetopoObjectIds)
                        {
                            // Target ids that no longer resolve to an object or geometry are
                            // skipped.
                            var rh_obj = doc.Objects.FindId(id);
                            if (rh_obj == null) continue;
                            var geom = rh_obj.Geometry;
                            if (geom == null) continue;
                            snapObjects.Add(geom);
                        }
                        var offset = RetopoSettings.Instance.RetopoOffset;
                        string message;
                        // A failed pull returns Failure at once; objects already replaced earlier
                        // in this loop stay replaced, and the remaining ones are not processed.
                        if (!Utilities.RetopoSnap(keyValuePair.Value, vids, snapObjects, offset, out message))
                        {
                            RhinoApp.WriteLine("Auto pull failed: {0}", message);
                            return Result.Failure;
                        }
                    }
                    // Replace keeps the object id and swaps in the new mesh; a refused replacement
                    // counts as a failure.
                    if (!doc.Objects.Replace(keyValuePair.Key, keyValuePair.Value))
                        failures++;
                }
                // Failures are only reported; the command still returns Success.
                if (0 < failures)
                    RhinoApp.WriteLine("Failed bevel on {0} object(s)", failures);
            }
            else // Free version
            {
                // Uses fixed parameters with no prompt. Ids that are not mesh objects are skipped
                // without being counted as failures.
                var failures = 0;
                foreach (var keyValuePair in meshSubObjectSelection.ObjectComponenIndices)
                {
                    var objectId = keyValuePair.Key;
                    var componentIndices = keyValuePair.Value;
                    var meshObject = doc.Objects.FindId(objectId) as MeshObject;
                    if (meshObject == null)
                        continue;
                    var beveller = new Beveller(meshObject.MeshGeometry, componentIndices.ConvertAll(ci => ci.Index));
                    beveller.Amount = 2.546;
                    beveller.Proportional = false;
                    beveller.Segments = 1;
                    beveller.Smoothness = 0.0;
                    beveller.WeldAngleDeg = 30.0;
                    beveller.RetainShape = false;
                    // A failed Process, an invalid result or a refused Replace each count as one
                    // failure and leave the object unchanged.
                    bool succeeded = beveller.Process();

                    if (succeeded)
                    {
                        string log;
                        if (!beveller.BevelledMesh.IsValidWithLog(out log))
                            failures++;
                        else if (!doc.Objects.Replace(objectId, beveller.BevelledMesh))
                            failures++;
                    }
                    else
                    {
                        failures++;
                    }
                }

                if (0 < failures)
                    RhinoApp.WriteLine("Failed bevel on {0} object(s)", failures);
            }

            // Success is returned whenever a selection was made, even if every object failed.
            return Result.Success;
        }
    }
}
