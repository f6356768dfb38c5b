/*
 * Backs a quad-remeshing panel in Rhino: it tracks the document's selected objects and keeps the
 * remesh options in a QuadRemeshSettings instance that most property setters write through to.
 * With Preview on, option setters call PreviewClick, which snapshots the options, clears the
 * display conduits and remeshes each selected object into one conduit per object. ApplyButtonClick
 * remeshes again inside one undo record, reusing a conduit's mesh while the snapshot still matches
 * the options, and adds meshes or SubDs to the document. Options persist through
 * PersistentSettings: they load when that property is assigned and save after an apply or a reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Rhino;
using QuadRemesh.EngineClasses;
using Rhino.Commands;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.PlugIns;
using System.Globalization;

namespace QuadRemesh.UI
{
    public class QuadRemesherViewModel : ViewModel
    {
        #region Variables

        /// <summary>
        /// Identifies the target document by runtime serial number rather than by reference; the
        /// Document property resolves it again on each use.
        /// </summary>
        private uint m_document_serial_number;
        /// <summary>
        /// Backing value for SelectedObjectCount, which drives EnablePanel and the selection text.
        /// </summary>
        int m_selected_object_count;

        /// <summary>
        /// Live options read by both remeshing paths; the option setters write into this instance,
        /// and ResetUiValuesClick replaces it.
        /// </summary>
        private QuadRemeshSettings m_remesh_settings = new QuadRemeshSettings();
        /// <summary>
        /// Chooses the remeshing path in CreateQuadMesh: true uses Mesh.QuadRemeshAsync, false uses
        /// QuadRemeshEngine. Nothing in this class assigns it after this initializer.
        /// </summary>
        private bool m_use_rhinocommon_remeshing = true;
        private int m_symmetry_selected_index;
        private Rhino.PersistentSettings m_settings;
        private bool m_detect_hard_edges;
        /// <summary>
        /// Copy of the options taken when the last preview started; IsPreviewDirty compares against
        /// it, and null counts as dirty.
        /// </summary>
        private QuadRemeshPreviewSettings m_preview_settings = null;

        /// <summary>
        /// Set while PreviewClick runs, so a nested call to it returns at once.
        /// </summary>
        private bool m_generating_preview = false;
        private bool m_convert_to_sub_d;

        /// <summary>
        /// Ids of SubDs added by MakeSubDMesh; nothing here clears the list, so it grows across
        /// applies, and ApplyButtonClick selects everything in it.
        /// </summary>
        List<Guid> m_subd_guids = new List<Guid>();
        private List<string> m_brep_face_options = new List<string>() { LOC.STR("Off"), LOC.STR("Smart"), LOC.STR("Strict") };
        private List<string> m_symmetry_axis_options = new List<string>() { LOC.STR("None"), LOC.STR("X"), LOC.STR("Y"), LOC.STR("Z") };
        private double m_weld_angle = 22.5;
        private int m_curve_interpolation_type_selected_index;
        private List<RhinoObject> m_selected_objects = new List<RhinoObject>();
        /// <summary>
        /// Sampled guide curves for the QuadRemeshEngine path, rebuilt by ConstructGuideCurves from
        /// m_nurbs_curves.
        /// </summary>
        private List<QuadRemeshCurve> m_curves = new List<QuadRemeshCurve>();
        private bool m_curve_type_controls_enabled;
        private bool m_symmetry_x;
        private bool m_symmetry_y;
        private bool m_symmetry_z;
        private bool m_enable_target_quad_count;
        private bool m_enable_target_edge_length;
        private string m_varies = LOC.STR("(varies)");
        private bool m_preview;
        private bool m_hide_doc_objects;
        private int m_target_quad_count;
        private double m_adaptive_size;
        private double m_target_edge_length = 1.0;
        private bool m_interpolate_sub_d;
        private bool m_adaptive_quad_count;
        private string m_face_count = string.Empty;
        private string m_average_edge_length = string.Empty;
        private bool m_sub_d_crease;
        /// <summary>
        /// Guide curves as NURBS. CreateQuadMesh moves and transforms these in place into the
        /// remeshing frame and then back again.
        /// </summary>
        private List<NurbsCurve> m_nurbs_curves = new List<NurbsCurve>();
        /// <summary>
        /// One preview conduit per remeshed object, matched by Id; CreateQuadMesh reuses an entry's
        /// mesh on apply when the preview is not dirty.
        /// </summary>
        private List<QuadRemeshPreviewDisplayConduit> m_display_conduits = new List<QuadRemeshPreviewDisplayConduit>();

        /// <summary>
        /// Replaced with a new source at the start of every preview and apply run, so a cancel from
        /// an earlier run does not carry over; Esc and DialogCancelled cancel whichever source is
        /// current.
        /// </summary>
        public CancellationTokenSource CancelToken = new CancellationTokenSource();


        #endregion Variables

        #region properties

        /// <summary>
        /// Changing this retargets every later Document lookup.
        /// </summary>
        public uint DocumentRuntimeSerialNumber
        {
            get => m_document_serial_number;
            set => m_document_serial_number = value;
        }

        /// <summary>
        /// Replacing this drops the current options; the property setters write to whichever
        /// instance is set here.
        /// </summary>
        public QuadRemeshSettings EngineSettings
        {
            get => m_remesh_settings;
            set => m_remesh_settings = value;
        }

        public List<string> BrepFaceOptions
        {
            get => m_brep_face_options;
            set => m_brep_face_options = value;
        }

        public List<string> SymmetryAxisOptions
        {
            get => m_symmetry_axis_options;
            set => m_symmetry_axis_options = value;
        }

        public List<Guid> SubDGuids
        {
            get => m_subd_guids;
            set => m_subd_guids = value;
        }

        /// <summary>
        /// Weld angle stored for persistence and compared in IsPreviewDirty; neither remeshing path
        /// in this class reads it.
        /// </summary>
        public double WeldAngle
        {
            get => m_weld_angle;
            set => m_weld_angle = value;
        }

        /// <summary>
        /// Item order matters: GetParameters and ConstructGuideCurves pass the selected index minus
        /// one, so "None" gives -1 and "Approximate" gives 0.
        /// </summary>
        public List<string> CurveTypeList { get; set; } = new List<string>() { LOC.STR("None"), LOC.STR("Approximate"), LOC.STR("Create Edge Ring"), LOC.STR("Create Edge Loop") };

        private List<RhinoObject> SelectedObjects
        {
            get => m_selected_objects;
            set => m_selected_objects = value;
        }

        #endregion properties

        #region Constructor

        public QuadRemesherViewModel()
        {
        }

        /// <summary>
        /// A null doc gives serial 0. The selection handlers registered here only queue an idle
        /// callback, and the first idle pass loads the current selection.
        /// </summary>
        public QuadRemesherViewModel(RhinoDoc doc)
        {
            m_document_serial_number = doc?.RuntimeSerialNumber ?? 0;

            Rhino.RhinoDoc.SelectObjects += RhinoDoc_SelectObjects;
            RhinoDoc.DeselectAllObjects += RhinoDoc_DeselectAllObjects;
            RhinoDoc.DeselectObjects += RhinoDoc_DeselectObjects;
            RhinoApp.Idle += RhinoApp_Idle;
        }

        #endregion Constructor

        #region Event Handlers

        /// <summary>
        /// Each selection change hooks RhinoApp_Idle, so the selected list is re-read once Rhino is
        /// idle rather than inside the selection event.
        /// </summary>
        private void RhinoDoc_DeselectObjects(object sender, RhinoObjectSelectionEventArgs e) => RhinoApp.Idle += RhinoApp_Idle;
        private void RhinoDoc_DeselectAllObjects(object sender, RhinoDeselectAllObjectsEventArgs e) => RhinoApp.Idle += RhinoApp_Idle;
        private void RhinoDoc_SelectObjects(object sender, RhinoObjectSelectionEventArgs e) => RhinoApp.Idle += RhinoApp_Idle;

        /// <summary>
        /// Unhooks itself after one run, so one idle pass refreshes the selection once per
        /// subscription.
        /// </summary>
        private void RhinoApp_Idle(object sender, EventArgs e)
        {
            FindSelectedObjects();
            RhinoApp.Idle -= RhinoApp_Idle;
        }

        #endregion Event Handlers

        #region Helper properties

        /// <summary>
        /// Uses the singular text only when the count is exactly 1; a count of 0 gives "0 objects
        /// selected".
        /// </summary>
        public string SelectedObjectText => 1 != SelectedObjectCount ? string.Format(Localization.LocalizeString("{0} objects selected", 869), SelectedObjectCount) : Localization.LocalizeString("1 object selected", 868);

        /// <summary>
        /// Setting the count also raises change notification for EnablePanel, which is true only
        /// above zero.
        /// </summary>
        int SelectedObjectCount
        {
            get => m_selected_object_count;
            set
            {
                SetProperty(value, ref m_selected_object_count);
                RaisePropertyChanged(SelectedObjectText);
                RaisePropertyChanged(nameof(EnablePanel));
            }
        }
 

        /// <summary>
        /// Writes through to EngineSettings and rebuilds the preview; PreviewClick returns at once
        /// unless Preview is on.
        /// </summary>
        public int TargetQuadCount
        {
            get => m_target_quad_count;
            set
            {
                SetProperty(value, ref m_target_quad_count);
                EngineSettings.TargetQuadCount = m_target_quad_count;
                PreviewClick();
            }
        }

        /// <summary>
        /// Unlike the other option setters, this one checks Preview itself before calling
        /// PreviewClick; both forms behave alike because PreviewClick also checks it.
        /// </summary>
        public double AdaptiveSize
        {
            get => m_adaptive_size;
            set
            {
                SetProperty(value, ref m_adaptive_size);
                EngineSettings.AdaptiveSize = value;
                if (Preview) { PreviewClick(); }
            }
        }

        public bool AdaptiveQuadCount
        {
            get => m_adaptive_quad_count;
            set
            {
                SetProperty(value, ref m_adaptive_quad_count);
                EngineSettings.AdaptiveQuadCount = value;
                PreviewClick();
            }
        }

        /// <summary>
        /// Lower bound that the TargetEdgeLength setter clamps to.
        /// </summary>
        public double MinEdgeLength => 0.01;
      

        /// <summary>
        /// Values below 0.01 are clamped first; for example, 0.004 is stored as 0.01 both here and
        /// in EngineSettings.
        /// </summary>
        public double TargetEdgeLength
        {
            get => m_target_edge_length;
            set
            {
                if (value < 0.01) { value = 0.01; }
                SetProperty(value, ref m_target_edge_length);
                EngineSettings.TargetEdgeLength = m_target_edge_length;
                PreviewClick();
            }
        }

        public void UseBrepSelectionChanged()
        {
            if (Preview) { PreviewClick(); }
        }

        public bool EnablePanel => SelectedObjectCount > 0;

        /// <summary>
        /// Turning the target quad count on turns edge-length mode off in EngineSettings, and off
        /// turns it on; GetParameters then derives the quad count from the surface area instead.
        /// </summary>
        public bool EnableTargetQuadCount
        {
            get => m_enable_target_quad_count;
            set
            {
                SetProperty(value, ref m_enable_target_quad_count);
                EngineSettings.UseTargetEdgeLength = !value;
                PreviewClick();
            }
        }

        /// <summary>
        /// Only stores the flag for binding and persistence; the edge-length mode in EngineSettings
        /// follows EnableTargetQuadCount instead.
        /// </summary>
        public bool EnableTargetEdgeLength
        {
            get => m_enable_target_edge_length;
            set => SetProperty(value, ref m_enable_target_edge_length);
        }

        /// <summary>
        /// True when any selected object is a Brep or an Extrusion, the types whose render meshes
        /// can come in per-face blocks.
        /// </summary>
        public bool EnableBrepFacesDropDown => SelectedObjects.Count(c => c.ObjectType == ObjectType.Brep || c.ObjectType == ObjectType.Extrusion) > 0;

        public bool SymmetryX
        {
            get => m_symmetry_x;
            set
            {
                SetProperty(value, ref m_symmetry_x);
                SetSymmetryString();
            }
        }

        public bool SymmetryY
        {
            get => m_symmetry_y;
            set
            {
                SetProperty(value, ref m_symmetry_y);
                SetSymmetryString();
            }
        }

        public bool SymmetryZ
        {
            get => m_symmetry_z;
            set
            {
                SetProperty(value, ref m_symmetry_z);
                SetSymmetryString();
            }
        }

        /// <summary>
        /// Builds the axis string in X, Y, Z order; for example, X and Z on with Y off gives "XZ",
        /// and none on gives an empty string. This overwrites any value set through
        /// SymmetrySelectedIndex.
        /// </summary>
        public void SetSymmetryString()
        {
            var symmetry = string.Empty;

            if (SymmetryX)
            {
                symmetry = "X";
            }
            if (SymmetryY)
            {
                symmetry += "Y";
            }
            if (SymmetryZ)
            {
                symmetry += "Z";
            }

            EngineSettings.SymmetryAxis = symmetry;

            PreviewClick();
        }

        /// <summary>
        /// Index 0 maps to an empty axis string; any other index takes that entry of
        /// SymmetryAxisOptions, so index 2 gives the "Y" entry. The checkbox properties write the
        /// same EngineSettings field, so the last one set wins.
        /// </summary>
        public int SymmetrySelectedIndex
        {
            get => m_symmetry_selected_index;
            set
            {
                SetProperty(value, ref m_symmetry_selected_index);
                EngineSettings.SymmetryAxis = value == 0 ? String.Empty : SymmetryAxisOptions[value];
                PreviewClick();
            }
        }

        public bool RefitMeshResult { get; set; } = false;

        /// <summary>
        /// Besides storing the flag, this rebuilds or hides the SubD previews in the existing
        /// conduits without a full remesh.
        /// </summary>
        public bool ConvertToSubD
        {
            get => m_convert_to_sub_d;
            set
            {
                SetProperty(value, ref m_convert_to_sub_d);
                UpdateSubDOption();
            }
        }

        /// <summary>
        /// The setter stores only the number; the getter adds the label, or "(varies)" instead of
        /// the number when more than one object is selected.
        /// </summary>
        public string FaceCount
        {
            get =>
                SelectedObjectCount <= 1 ?
                $"{m_facecount} {m_face_count}" :
                $"{m_facecount} {m_varies}";
            private set => SetProperty(value, ref m_face_count);
        }

        public string AverageEdgeLength
        {
            get =>
                SelectedObjectCount <= 1 ?
                $"{m_edge_length} {m_average_edge_length}" :
                $"{m_edge_length} {m_varies}";
            private set => SetProperty(value, ref m_average_edge_length);
        }

        public bool SubDCrease
        {
            get => m_sub_d_crease;
            set
            {
                SetProperty(value, ref m_sub_d_crease);
                UpdateSubDOption();
            }
        }

        /// <summary>
        /// Turning preview off clears every conduit and shows the source objects again by setting
        /// HideDocObjects to false.
        /// </summary>
        public bool Preview
        {
            get => m_preview;
            set
            {
                SetProperty(value, ref m_preview);
                if (m_preview) { PreviewClick(); }
                else
                {
                    ResetDisplayConduits(true);
                    HideDocObjects = false;
                }

                RaisePropertyChanged(nameof(FaceCount));
            }
        }

        public bool HideDocObjects
        {
            get => m_hide_doc_objects;
            set
            {
                SetProperty(value, ref m_hide_doc_objects);
                HideObjects(m_hide_doc_objects);
            }
        }

        /// <summary>
        /// Source objects are shown first, so apply never leaves them hidden from the preview.
        /// Every object added in this run falls in one undo record.
        /// </summary>
        public void ApplyButtonClick()
        {
            HideObjects(false);

            var undoRecord = Document.BeginUndoRecord("QuadRemesh");

            var outputMeshGuids = new List<Guid>();
            // Esc cancels the current CancelToken; the handler unhooks itself when it fires.
            RhinoApp.EscapeKeyPressed += RhinoApp_EscapeKeyPressed;
            CancelToken = new CancellationTokenSource();
            for (var index = 0; index < m_selected_objects.Count; index++)
            {
                var getCancel = new GetCancel();
                getCancel.SetCommandPrompt(LOC.STR($"Creating quad mesh {index + 1} of {m_selected_objects.Count} <Press ESC to cancel>"));
                // With preview false, CreateQuadMesh returns the mesh for this method to add, or
                // adds a SubD itself and returns null.
                var task = CreateQuadMesh(SelectedObjects[index], false);
                if (getCancel.Wait(task, Document) == Result.Success)
                {
                    var outputMesh = task.Result;

                    if (outputMesh != null)
                    {
                        // Computed for this object's mesh, so the report line tells of this mesh.
                        GetAverageEdgeLength(ref outputMesh);

                        RhinoApp.WriteLine(LOC.STR($"Created 1 re-meshed object - average edge length {m_average_edge_length}, {outputMesh?.Faces.Count} faces and {outputMesh?.Vertices.Count} vertices"));
                        // The new mesh takes the source object's attributes, so it keeps the
                        // source's layer and other attribute settings.
                        var attributes = m_selected_objects[index].Attributes;



                        var quadMeshGuid = Document.Objects.AddMesh(outputMesh, attributes);
                        outputMeshGuids.Add(quadMeshGuid);
                    }

                }
                    
            }

            
            // Leaves the new meshes selected; if any SubDs exist, the next block replaces that
            // selection with them.
            if (outputMeshGuids.Any())
            {
                Document?.Objects.UnselectAll();
                Document?.Views.Redraw();
                Document?.Objects.Select(outputMeshGuids);
            }

            if (SubDGuids.Any())
            {
                Document?.Objects.UnselectAll();
                Document?.Views.Redraw();

                Document?.Objects.Select(SubDGuids);


            }

            Document?.Views.Redraw();
            
            RhinoApp.CommandPrompt = String.Empty;

            // The undo record is ended only when BeginUndoRecord returned a nonzero serial.
            if (undoRecord > 0)
            {
                Document?.EndUndoRecord(undoRecord);
            }


            // Settings are saved after every apply, and the previews are cleared because the
            // results now exist as document objects.
            SaveSettings();
            ResetDisplayConduits( true);
        }

        /// <summary>
        /// Runs at most once per hook: it cancels the running remesh, drops every preview and
        /// unhooks itself.
        /// </summary>
        private void RhinoApp_EscapeKeyPressed(object sender, EventArgs e)
        {
            CancelToken.Cancel();
            ResetDisplayConduits( true);
            RhinoApp.EscapeKeyPressed -= RhinoApp_EscapeKeyPressed;
        }

        public bool CurveTypeControlsEnabled
        {
            get => m_curve_type_controls_enabled;
            set
            {
                SetProperty(value, ref m_curve_type_controls_enabled);
            }
        }

        public int CurveInterpolationTypeSelectedIndex
        {
            get => m_curve_interpolation_type_selected_index;
            set
            {
                SetProperty(value, ref m_curve_interpolation_type_selected_index);
            }
        }

        /// <summary>
        /// The user picks one or more curves (GetMultiple with a minimum of 1 and no maximum). The
        /// earlier object selection is restored before the result is checked, so a cancelled pick
        /// still leaves it as before, with the guide curve list empty and the curve controls off.
        /// </summary>
        public void GetGuideCurves()
        {
            Document?.Objects.UnselectAll();
            Document?.Views.Redraw();
            m_nurbs_curves = new List<NurbsCurve>();
            m_curves = new List<QuadRemeshCurve>();
            CurveTypeControlsEnabled = false;
            CurveInterpolationTypeSelectedIndex = 0;
            var gc = new GetObject();
            gc.EnableSelPrevious(false);
            gc.GeometryFilter = ObjectType.Curve;
            gc.SetCommandPrompt(LOC.STR("Select Guide Curves"));
            gc.GroupSelect = true;
            gc.GetMultiple(1, 0);
            Document?.Objects.Select(SelectedObjects.Select(c => c.Id).ToArray());
            Document?.Views.Redraw();
            if (gc.Result() != Rhino.Input.GetResult.Object) { return; }

            foreach (var c in gc.Objects())
            {
                // Non-curve geometry is skipped, and curves whose NURBS form is not valid are
                // dropped.
                if (c.Geometry() is Rhino.Geometry.Curve curve)
                {
                    var nurbscrv = curve.ToNurbsCurve();

                    if (nurbscrv.IsValid)
                    {
                        m_nurbs_curves.Add(nurbscrv);
                    }
                }
            }

            CurveTypeControlsEnabled = true;
            // Index 1 selects "Approximate", which GetParameters passes as guide curve influence
            // 0.
            CurveInterpolationTypeSelectedIndex = 1;
        }

        /// <summary>
        /// Moves the stored curves in place; CreateQuadMesh uses it to centre them with the mesh
        /// and then to move them back.
        /// </summary>
        private void TranslateGuideCurves(Vector3d directionVector3D)
        {
            if (m_nurbs_curves == null || m_nurbs_curves.Count == 0) { return; }

            foreach (var curve in m_nurbs_curves)
            {
                curve.Translate(directionVector3D);
            }
        }

        /// <summary>
        /// Transforms the stored curves in place; CreateQuadMesh applies the plane transform and
        /// later its inverse.
        /// </summary>
        private void TransformGuideCurves(Transform xForm)
        {
            if (m_nurbs_curves == null || m_nurbs_curves.Count == 0) { return; }

            foreach (var nurbscurve in m_nurbs_curves)
            {
                nurbscurve.Transform(xForm);
            }
        }

        /// <summary>
        /// Builds m_curves for the QuadRemeshEngine path only; with no stored curves it leaves
        /// m_curves unchanged.
        /// </summary>
        private void ConstructGuideCurves()
        {
            if (m_nurbs_curves == null || m_nurbs_curves.Count == 0) { return; }

            m_curves = new List<QuadRemeshCurve>();

            if (CurveInterpolationTypeSelectedIndex == -1) { return; }

            foreach (var nurbsCurve in m_nurbs_curves)
            {
                var curveSettings = new QuadRemeshCurve();
                var curvePoints = new List<Point3f>();

                // Takes 501 samples, passing c × 0.01 to PointAtNormalizedLength and narrowing
                // each point to single precision.
                for (var c = 0; c <= 500; c++)
                {
                    double curveParm = c * 0.01;

                    var p = nurbsCurve.PointAtNormalizedLength(curveParm);

                    curvePoints.Add(new Point3f((float)p.X, (float)p.Y, (float)p.Z));
                }

                if (curvePoints.Any())
                {
                    curveSettings.CurvePoints = curvePoints.ToArray();
                    curveSettings.CurveStrength = 1f;
                    // Index minus one, as in GetParameters: "Approximate" (1) gives 0 and "None"
                    // (0) gives -1.
                    curveSettings.CurveType = (CurveInterpolationTypeSelectedIndex - 1);
                    m_curves.Add(curveSettings);
                }
            }
        }

        /// <summary>
        /// Called when the dialog closes without applying: stops any running remesh, shows the
        /// source objects, hides the Windows progress meter and removes the previews.
        /// </summary>
        public void DialogCancelled()
        {
            CancelToken.Cancel();
            HideObjects( false);
            if (HostUtils.RunningOnWindows)
            {
                StatusBar.HideProgressMeter();
            }
            ResetDisplayConduits(true);
        }

        /// <summary>
        /// EngineSettings is replaced first, so each setter below writes into the fresh defaults;
        /// AdaptiveSize, AdaptiveQuadCount and DetectHardEdges are read back from that new
        /// instance.
        /// </summary>
        private void ResetUiValuesClick()
        {
            EngineSettings = new QuadRemeshSettings();
            TargetQuadCount = 2000;
            AdaptiveSize = EngineSettings.AdaptiveSize;
            AdaptiveQuadCount = EngineSettings.AdaptiveQuadCount;
            EnableTargetQuadCount = true;
            EnableTargetEdgeLength = false;
            FaceCount = "0";
            DetectHardEdges = EngineSettings.DetectHardEdges;
            SubDCrease = false;
            ConvertToSubD = false;
            RefitMeshResult = false;
            WeldAngle = 22.5;
            SaveSettings();
            // Clears the startup flag so the next LoadSettings reads the saved values instead of
            // resetting again.
            QuadRemeshCmd.Instance.StartUpResetValues = false;

            RaisePropertyChanged(nameof(TargetEdgeLength));
        }

        /// <summary>
        /// Remeshes one object. With preview true, the result is stored in a display conduit and
        /// null is returned. Otherwise the result is returned, or a SubD is added to the document
        /// and null is returned. Any exception is reported and returns null.
        /// </summary>
        private async Task<Mesh> CreateQuadMesh(RhinoObject ro, bool preview)
        {
            // The body has no await, so it runs to completion before the task is returned; the
            // remeshing itself is waited on through GetCancel inside.
            try
            {
                var qrPDC = new QuadRemeshPreviewDisplayConduit
                {
                    Id = ro.Id
                };

                Mesh outputMesh = null;

                if (Document == null) { return null; }

                if (m_display_conduits == null) { m_display_conduits = new List<QuadRemeshPreviewDisplayConduit>(); }

                // An existing conduit for this object with unchanged options means its mesh can be
                // reused, so no new remesh is needed.
                var isInList = m_display_conduits.Any(c => c.Id == ro.Id);
                var isDirty = IsPreviewDirty();

                if (isDirty || !isInList)
                {
                    // Changed options make every cached preview stale, so all conduits are dropped
                    // before remeshing.
                    if (isDirty) { ResetDisplayConduits(false); }

                    var mesh = CreateMeshObject(ro, out var singleFaceBlocks);
                    var initialConstructionPlane = Document.Views.ActiveView.ActiveViewport.ConstructionPlane();
                    // Maps the active construction plane onto world XY; the mesh is then centred
                    // on the origin, and the guide curves are moved with it so they stay aligned.
                    var xForm = Transform.PlaneToPlane(initialConstructionPlane, Plane.WorldXY);

                    mesh.Transform(xForm);
                    TransformGuideCurves(xForm);

                    var bbox = mesh.GetBoundingBox(true);

                    if (bbox.IsValid)
                    {
                        var centerVector3D = Point3d.Subtract(Point3d.Origin, bbox.Center);
                        mesh.Translate(centerVector3D);
                        TranslateGuideCurves(centerVector3D);
                    }

                    if (HostUtils.RunningOnWindows)
                    {
                        StatusBar.ShowProgressMeter(0, 100, "Creating Quad Mesh", true, true);
                    }

                    var progressReporter = new Progress<int>(percent =>
                    {
                        if (HostUtils.RunningOnWindows)
                        {
                            StatusBar.UpdateProgressMeter(percent, true);
                        }
                    });

                    var getCancel = new GetCancel();
                    Task<Mesh> task;

                    if (!m_use_rhinocommon_remeshing)
                    {
                        ConstructGuideCurves();
                        var quadRemeshEngine = new QuadRemeshEngine();
                        task = quadRemeshEngine.QuadRemeshMesh(mesh, singleFaceBlocks, EngineSettings, m_curves.ToArray(), progressReporter, CancelToken);
                    }
                    else
                    {
                        // GetParameters may replace the quad count with one derived from the mesh
                        // area, so it needs the mesh already built.
                        var rs = GetParameters(ref mesh);
                        task = mesh.QuadRemeshAsync(singleFaceBlocks, rs, m_nurbs_curves, progressReporter, CancelToken.Token);
                    }

                    // Blocks until the remesh finishes or Esc cancels; the guide curves and
                    // progress meter are restored below before the result is checked.
                    var waitResult = getCancel.Wait(task, Document);

                    // Guide curves go back to their own space on every path, so later runs use
                    // them in place.
                    if (bbox.IsValid)
                    {
                        TranslateGuideCurves(Point3d.Subtract(bbox.Center, Point3d.Origin));
                    }
                    if (xForm.TryGetInverse(out var curveXFormInv))
                    {
                        TransformGuideCurves(curveXFormInv);
                    }

                    if (HostUtils.RunningOnWindows)
                    {
                        StatusBar.HideProgressMeter();
                    }

                    if (waitResult != Result.Success)
                    {
                        return null;
                    }

                    outputMesh = task.Result;

                    // A cancel counts as no result even when a mesh came back.
                    if (CancelToken.IsCancellationRequested) { return null; }
                    if (outputMesh == null)
                    {
                        RhinoApp.WriteLine(LOC.STR("Quad Remesh failed to create a mesh."));
                        return null;
                    }

                    // An invalid result gets one repair pass (drop unused vertices, merge
                    // identical ones, recompute face normals) before it is rejected.
                    if (!outputMesh.IsValid)
                    {
                        outputMesh.Vertices.CullUnused();
                        outputMesh.Vertices.CombineIdentical(true, true);
                        outputMesh.FaceNormals.ComputeFaceNormals();

                        if (!outputMesh.IsValid)
                        {
                            RhinoApp.WriteLine(LOC.STR("A valid quad mesh could not be created from these settings"));
                            return null;
                        }
                    }

                    // Undo the placement in reverse order: first the centring move, then the
                    // inverse of the plane transform. The input mesh is moved too, so refitting
                    // sees it in place.
                    if (bbox.IsValid)
                    {
                        var movebackVector = Point3d.Subtract(bbox.Center, Point3d.Origin);
                        outputMesh.Translate(movebackVector);
                        mesh.Translate(movebackVector);
                        if (xForm.TryGetInverse(out var xForminv))
                        {
                            mesh.Transform(xForminv);
                            outputMesh.Transform(xForminv);
                        }
                    }

                    if (outputMesh.IsValid) { outputMesh.Normals.ComputeNormals(); }
                    // A SolidOrientation of -1 means the closed mesh faces inward, so the faces
                    // are flipped.
                    if (outputMesh.SolidOrientation() == -1) { outputMesh.Flip(true, true, true); }
                    // Runs after the move back, because refitting snaps vertices onto the input
                    // mesh in document space.
                    if (RefitMeshResult) { MeshRefitting(outputMesh, mesh); }

                    // Preview results are stored in a new conduit and null is returned; the same
                    // conduit may also carry a SubD preview built with the current crease and
                    // interpolation options.
                    if (preview)
                    {
                        FaceCount = outputMesh.Faces.Count.ToString();
                        GetAverageEdgeLength(ref outputMesh);
                        qrPDC.DisplayMesh = outputMesh;

                        if (ConvertToSubD)
                        {
                            SubDCreationOptions options = new SubDCreationOptions() { InteriorCreaseTest = SubDCrease ? SubDCreationOptions.InteriorCreaseOption.AtMeshEdge : SubDCreationOptions.InteriorCreaseOption.None };
                            options.InterpolateMeshVertices = InterpolateSubD;

                            RhinoApp.SetCommandPrompt(LOC.STR("Creating SubD preview object"));
                            var previewSubD = SubD.CreateFromMesh(outputMesh.DuplicateMesh(), options);

                            if (previewSubD.IsValid)
                            {
                                qrPDC.DrawSubD = true;
                                qrPDC.DisplaySubD = previewSubD;
                            }
                            else
                            {
                                qrPDC.DrawSubD = false;
                            }
                        }
                        else
                        {
                            qrPDC.DrawSubD = false;
                        }

                        qrPDC.Id = ro.Id;

                        qrPDC.Enabled = true;
                        m_display_conduits?.Add(qrPDC);
                        return null;
                    }
                }
                else if (m_display_conduits.Any())
                {
                    // This branch is reached only when the object already has a conduit, so First
                    // finds a match; its stored mesh becomes the result without remeshing.
                    var partialPDC = m_display_conduits.First(c => c.Id == ro.Id);

                    if (partialPDC.DisplayMesh != null)
                    {
                        outputMesh = partialPDC.DisplayMesh;
                    }
                   
                }


                // With SubD conversion on, the SubD is added to the document here and null is
                // returned; a cached SubD preview is used when one exists.
                if (ConvertToSubD)
                {
                    if (m_display_conduits.Any())
                    {
                        var partialPDC = m_display_conduits.FirstOrDefault(c => c.Id == ro.Id);

                        MakeSubDMesh(outputMesh, ro.Attributes, partialPDC?.DisplaySubD);
                    }
                    else
                    {
                        MakeSubDMesh(outputMesh, ro.Attributes, null);
                    }
                }
                else
                {
                    return outputMesh;
                }


            }
            catch (Exception ex)
            {
                if (HostUtils.RunningOnWindows)
                {
                    StatusBar.HideProgressMeter();
                }
                RhinoApp.WriteLine(ex.Message);
                return null;
            }

            return null;
        }

        /// <summary>
        /// Copies the engine options into RhinoCommon parameters; guide curve influence is the
        /// curve type index minus one.
        /// </summary>
        private QuadRemeshParameters GetParameters(ref Mesh inputMesh)
        {
            var remeshParameters = new QuadRemeshParameters
            {
                TargetQuadCount = EngineSettings.TargetQuadCount,
                AdaptiveQuadCount = EngineSettings.AdaptiveQuadCount,
                AdaptiveSize = EngineSettings.AdaptiveSize,
                DetectHardEdges = EngineSettings.DetectHardEdges,
                PreserveMeshArrayEdgesMode = EngineSettings.UseBrepFacesMode,
                GuideCurveInfluence = (CurveInterpolationTypeSelectedIndex - 1)
            };

            // Maps each of the eight checkbox combinations to the matching axis flags; all three
            // off gives None.
            if (!SymmetryX && !SymmetryY && !SymmetryZ)
            {
                remeshParameters.SymmetryAxis = QuadRemeshSymmetryAxis.None;
            }
            else if (SymmetryX && !SymmetryY && !SymmetryZ)
            {
                remeshParameters.SymmetryAxis = QuadRemeshSymmetryAxis.X;
            }
            else if (!SymmetryX && SymmetryY && !SymmetryZ)
            {
                remeshParameters.SymmetryAxis = QuadRemeshSymmetryAxis.Y;
            }
            else if (!SymmetryX && !SymmetryY && SymmetryZ)
            {
                remeshParameters.SymmetryAxis = QuadRemeshSymmetryAxis.Z;
            }
            else if (SymmetryX && SymmetryY && !SymmetryZ)
            {
                remeshParameters.SymmetryAxis = QuadRemeshSymmetryAxis.X | QuadRemeshSymmetryAxis.Y;
            }
            else if (SymmetryX && !SymmetryY && SymmetryZ)
            {
                remeshParameters.SymmetryAxis = QuadRemeshSymmetryAxis.X | QuadRemeshSymmetryAxis.Z;
            }
            else if (!SymmetryX && SymmetryY && SymmetryZ)
            {
                remeshParameters.SymmetryAxis = QuadRemeshSymmetryAxis.Y | QuadRemeshSymmetryAxis.Z;
            }
            else if (SymmetryY && SymmetryX && SymmetryZ)
            {
                remeshParameters.SymmetryAxis = QuadRemeshSymmetryAxis.X | QuadRemeshSymmetryAxis.Y | QuadRemeshSymmetryAxis.Z;
            }

            // In edge-length mode, the quad count is the area divided by the square of the target
            // length, rounded: an area of 100 with length 2 gives 25 quads. The adaptive options
            // are turned off so that count is used as is.
            if (EngineSettings.UseTargetEdgeLength)
            {

                var testBrepAmp = AreaMassProperties.Compute(inputMesh);
                var edgeLengthSquared = EngineSettings.TargetEdgeLength * EngineSettings.TargetEdgeLength;
                var requiredQuadCount = Math.Round((testBrepAmp.Area / edgeLengthSquared), 0);

                remeshParameters.TargetQuadCount = Convert.ToInt32(requiredQuadCount);
                remeshParameters.AdaptiveSize = 0.0;
                remeshParameters.AdaptiveQuadCount = false;
            }

            return remeshParameters;
        }

        /// <summary>
        /// Disabling each conduit stops it drawing before the list is cleared; a redraw is
        /// optional, so callers that redraw later can skip it.
        /// </summary>
        public void ResetDisplayConduits( bool updateViews)
        {
            if (m_display_conduits == null)
            {
                m_display_conduits = new List<QuadRemeshPreviewDisplayConduit>();
                return;
            }

            foreach (var conduit in m_display_conduits)
            {
                conduit.Enabled = false;
            }
            m_display_conduits.Clear();
            
            if (updateViews) { Document?.Views.Redraw();}

            RhinoApp.CommandPrompt = "";
        }

        /// <summary>
        /// A SubD is meshed at density 3; other objects get render meshes at render quality.
        /// singleFaceBlocks stays null when the Brep face mode is 0.
        /// </summary>
        private Mesh CreateMeshObject(RhinoObject ro, out List<int> singleFaceBlocks)
        {
            var meshToRemesh = new Mesh();
            singleFaceBlocks = null;

            Mesh[] meshes;

            if (ro.ObjectType == ObjectType.SubD)
            {
                var subD = ro.Geometry as SubD;
                
                if (subD == null) { return null; }

                var subDMesh = Mesh.CreateFromSubD(subD, 3);
                
                meshes = new[] { subDMesh };
            }
            else
            {
                ro.CreateMeshes(MeshType.Render, MeshingParameters.QualityRenderMesh, false);
                meshes = ro.GetMeshes(MeshType.Render);
            }

            
            var isClosed = false;

            if (ro.ObjectType == ObjectType.Brep)
            {
                if (ro.Geometry is Brep brep)
                {
                    isClosed = brep.IsSolid;
                }
            }

            foreach (var m in meshes)
            {
                meshToRemesh.Append(m);
                if (EngineSettings.UseBrepFacesMode == 0) { continue; }
                // Block bounds are cumulative face counts starting at 0: render meshes of 10 and 6
                // faces give [0, 10, 16].
                if (singleFaceBlocks == null) { singleFaceBlocks = new List<int>() { 0 }; }
                singleFaceBlocks?.Add(meshToRemesh.Faces.Count);
            }

            // Healing runs only when the source Brep is a solid but its combined mesh is open.
            if (!isClosed || meshToRemesh.IsClosed) { return meshToRemesh; }

            // The heal tolerance is 100 times the model tolerance; for example, 0.001 gives 0.1.
            var tol = Document.ModelAbsoluteTolerance * 100;

            meshToRemesh.HealNakedEdges( tol);

            return meshToRemesh;
        }

        /// <summary>
        /// Refits only when the two bounding box volumes differ by at most 0.1 percent; inputs of
        /// 1000 and 1000.5 differ by 0.05 percent and refit, while 1002 differs by 0.2 and does
        /// not.
        /// </summary>
        private void MeshRefitting( Mesh outputMesh, Mesh inputMesh)
        {
            if (outputMesh == null || !outputMesh.IsValid) { return; }
            if (outputMesh.Vertices.Count == 0){return;}

            var inputMeshBoundingBox = inputMesh.GetBoundingBox(true);
            var outputMeshBoundingBox = outputMesh.GetBoundingBox(true);

            var preciseBrepVol = inputMeshBoundingBox.Volume;
            var deviation = ((outputMeshBoundingBox.Volume - preciseBrepVol) / (Math.Abs(preciseBrepVol))) * 100;

            if (deviation > 0.1 || deviation < -0.1) { return; }

            // The closest-point search distance is 1 percent of the input box diagonal; a diagonal
            // of 50 gives 0.5.
            var size = inputMeshBoundingBox.Diagonal.Length * 0.01;

            for (var i = 0; i < outputMesh.Vertices.Count; i++)
            {
                var vertex = outputMesh.Vertices[i];
                inputMesh.ClosestPoint(vertex, out var cp, size);
                outputMesh.Vertices.SetVertex(i, cp);
            }
        }

        /// <summary>
        /// A valid preview SubD is added as is, without rebuilding; otherwise a new SubD is built
        /// from the mesh with the current crease and interpolation options. New ids go into
        /// SubDGuids.
        /// </summary>
        private void MakeSubDMesh(Mesh outputMesh, ObjectAttributes attributes, SubD previewSubD)
        {
            if (previewSubD != null)
            {
                if (!previewSubD.IsValid) { RhinoApp.WriteLine(LOC.STR("QuadRemesh failed to create a valid SubD.")); return; }

                var newPreSubdGuid = Document?.Objects.AddSubD(previewSubD, attributes);

                if (newPreSubdGuid.HasValue) { SubDGuids.Add(newPreSubdGuid.Value); }
                RhinoApp.WriteLine(LOC.STR($"Created 1 re-meshed SubD object with {previewSubD.Faces.Count} faces and {previewSubD?.Vertices.Count} vertices"));

                return;
            }
            
            if (! outputMesh.IsValid) { RhinoApp.WriteLine(LOC.STR("QuadRemesh failed to create a valid mesh.")); return; }

            var options = new SubDCreationOptions() { InterpolateMeshVertices = InterpolateSubD };
            if (SubDCrease) { options.InteriorCreaseTest = SubDCreationOptions.InteriorCreaseOption.AtMeshEdge; }
            else { options.InteriorCreaseTest = SubDCreationOptions.InteriorCreaseOption.None; }

            using (var subD = SubD.CreateFromMesh(outputMesh.DuplicateMesh(), options))
            {
                if (!subD.IsValid) { RhinoApp.WriteLine(LOC.STR("QuadRemesh failed to create a valid SubD.")); return; }

                var newSubdGuid = Document?.Objects.AddSubD(subD, attributes);
                RhinoApp.WriteLine(LOC.STR($"Created 1 re-meshed SubD object with {subD.Faces.Count} faces and {subD?.Vertices.Count} vertices"));

                if (newSubdGuid.HasValue) { SubDGuids.Add(newSubdGuid.Value); }
            }
        }

        public bool InterpolateSubD
        {
            get => m_interpolate_sub_d;
            set
            {
                SetProperty(value, ref m_interpolate_sub_d);
                UpdateSubDOption();
            }
        }

        /// <summary>
        /// Resets the stored text to "0" first, so a null or invalid mesh leaves "0". Otherwise it
        /// averages every topology edge length, rounds to the document's display precision in
        /// invariant format and adds the unit name: 1.23456 at precision 2 gives "1.23" and the
        /// unit name.
        /// </summary>
        private void GetAverageEdgeLength(ref Mesh mesh)
        {
            m_average_edge_length = "0";

            if (mesh == null) { return; }
            if (! mesh.IsValid){return;}
            var meshEdges = mesh.TopologyEdges;
            List<double> edgeLengths = new List<double>();

            for (var i = 0; i < meshEdges.Count; i++)
            {
                var edgeLength = meshEdges.EdgeLine(i).Length;
                edgeLengths.Add(edgeLength);
            }

            var edgeLengthStr = Math.Round(edgeLengths.Average(), Document.ModelDistanceDisplayPrecision).ToString(CultureInfo.InvariantCulture);
            m_average_edge_length = (edgeLengthStr + " " + Localization.UnitSystemName(Document.ModelUnitSystem, false, true, true));
            RaisePropertyChanged(nameof(AverageEdgeLength));
        }

        /// <summary>
        /// Reads the selected active, normal objects, lights and phantoms included; with no
        /// document it leaves the previous selection in place.
        /// </summary>
        private void FindSelectedObjects()
        {
            var settings = new ObjectEnumeratorSettings
            {
                SelectedObjectsFilter = true,
                ActiveObjects = true,
                NormalObjects = true,
                IncludeLights = true,
                IncludePhantoms = true
            };

            var doc = Document;
            if (doc == null) { return; }

            SelectedObjects = new List<RhinoObject>(doc.Objects.GetObjectList(settings));
            SelectedObjectCount = SelectedObjects.Count;

            RaisePropertyChanged(nameof(SelectedObjectCount));
            RaisePropertyChanged(nameof(SelectedObjectText));
            RaisePropertyChanged(nameof(EnableBrepFacesDropDown));
        }

        /// <summary>
        /// Takes curves picked outside GetGuideCurves; the stored curves are replaced, not added
        /// to, and non-curve objects are skipped.
        /// </summary>
        public void SetSelectedGuideCurves(List<RhinoObject> rhinoObjects)
        {
            m_nurbs_curves = new List<NurbsCurve>();

            foreach (var c in rhinoObjects)
            {
                if (c.Geometry is Rhino.Geometry.Curve curve)
                {
                    var nurbscrv = curve.ToNurbsCurve();

                    if (nurbscrv.IsValid)
                    {
                        m_nurbs_curves.Add(nurbscrv);
                    }
                }
            }

            CurveTypeControlsEnabled = true;
            CurveInterpolationTypeSelectedIndex = 1;
        }

        /// <summary>
        /// The list is stored as given, not copied.
        /// </summary>
        public void SetSelectedObjects(List<RhinoObject> rhinoObjects)
        {
            SelectedObjects = rhinoObjects;
            SelectedObjectCount = SelectedObjects.Count;

            RaisePropertyChanged( nameof(SelectedObjectCount));
            RaisePropertyChanged(nameof(SelectedObjectText));
            RaisePropertyChanged(nameof(EnableBrepFacesDropDown));
        }

        /// <summary>
        /// Looked up on each use, so any caller must allow for a null result.
        /// </summary>
        private RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(DocumentRuntimeSerialNumber);

        public bool DetectHardEdges
        {
            get => m_detect_hard_edges;
            set
            {
                SetProperty(value, ref m_detect_hard_edges);
                EngineSettings.DetectHardEdges = m_detect_hard_edges;
                PreviewClick();
            }
        }

        /// <summary>
        /// Applies SubD option changes to the existing previews without remeshing. It does nothing
        /// unless Preview is on and conduits exist.
        /// </summary>
        private void UpdateSubDOption()
        {
            var rebuildPreview = false;
            if (!Preview) { return; }
            if (m_display_conduits == null || !m_display_conduits.Any()) { return; }

            foreach (var conduit in m_display_conduits)
            {
                // Assigns DrawSubD from ConvertToSubD and goes on only when that value is true;
                // with conversion off, each conduit just stops drawing its SubD.
                if (conduit.DrawSubD = ConvertToSubD)
                {
                    if (conduit.DisplayMesh != null)
                    {
                        SubDCreationOptions subDCreationOptions = new SubDCreationOptions() { InteriorCreaseTest = SubDCrease ? SubDCreationOptions.InteriorCreaseOption.AtMeshEdge : SubDCreationOptions.InteriorCreaseOption.None };
                        subDCreationOptions.InterpolateMeshVertices = InterpolateSubD;

                        RhinoApp.SetCommandPrompt(LOC.STR("Creating SubD preview object"));
                        var subd = SubD.CreateFromMesh(conduit.DisplayMesh.DuplicateMesh(), subDCreationOptions);

                        if (subd.IsValid)
                        {
                            conduit.DisplaySubD = subd;
                        }
                        else
                        {
                            conduit.DrawSubD = false;
                        }
                    }
                    else
                    {
                        // A conduit with no mesh cannot feed a SubD, so the whole preview is
                        // rebuilt instead.
                        rebuildPreview = true;
                        break;
                    }

                    RhinoApp.CommandPrompt = m_select_remesh_options;
                }
            }

            if (rebuildPreview) { PreviewClick(); }

            Document.Views.Redraw();
        }

        /// <summary>
        /// Copies the engine options into a new QuadRemeshSettings, so later edits to
        /// EngineSettings cannot change the snapshot kept in m_preview_settings.
        /// </summary>
        private QuadRemeshPreviewSettings GetPreviewSettings()
        {
            var newPreviewSettings = new QuadRemeshPreviewSettings
            {
                CreaseSubD = SubDCrease,
                CreateSubD = ConvertToSubD,
                RefitMesh = RefitMeshResult,
                CurveInterpType = CurveInterpolationTypeSelectedIndex,
                WeldAngle = WeldAngle
            };

            var quadRemeshSettings = new QuadRemeshSettings
            {
                DetectHardEdges = EngineSettings.DetectHardEdges,
                AdaptiveQuadCount = EngineSettings.AdaptiveQuadCount,
                AdaptiveSize = EngineSettings.AdaptiveSize,
                SymmetryAxis = EngineSettings.SymmetryAxis,
                TargetQuadCount = EngineSettings.TargetQuadCount,
                UseBrepFacesMode = EngineSettings.UseBrepFacesMode,
                UseIndexedNormals = EngineSettings.UseIndexedNormals,
                TargetEdgeLength = EngineSettings.TargetEdgeLength
            };

            newPreviewSettings.RemesherSettings = quadRemeshSettings;

            return newPreviewSettings;
        }

        /// <summary>
        /// Any difference at all counts: the doubles are compared exactly, so 22.5 against
        /// 22.5000001 is dirty.
        /// </summary>
        private bool IsPreviewDirty()
        {
            if (m_preview_settings == null) { return true; }
            var newPreviewSettings = GetPreviewSettings();

            if (newPreviewSettings.CreaseSubD != m_preview_settings.CreaseSubD) { return true; }
            if (newPreviewSettings.CreateSubD != m_preview_settings.CreateSubD) { return true; }
            if (newPreviewSettings.RefitMesh != m_preview_settings.RefitMesh) { return true; }
            if (newPreviewSettings.CurveInterpType != m_preview_settings.CurveInterpType) { return true; }
            if (Math.Abs(newPreviewSettings.WeldAngle - m_preview_settings.WeldAngle) > 0) { return true; }

            var newSettings = newPreviewSettings.RemesherSettings;
            var oldSettings = m_preview_settings.RemesherSettings;

            if (Math.Abs(newSettings.TargetEdgeLength - oldSettings.TargetEdgeLength) > 0) { return true; }
            if (newSettings.DetectHardEdges != oldSettings.DetectHardEdges) { return true; }
            if (newSettings.AdaptiveQuadCount != oldSettings.AdaptiveQuadCount) { return true; }
            if (newSettings.UseIndexedNormals != oldSettings.UseIndexedNormals) { return true; }
            if (newSettings.SymmetryAxis != oldSettings.SymmetryAxis) { return true; }
            if (newSettings.AdaptiveSize != oldSettings.AdaptiveSize) { return true; }
            if (newSettings.TargetQuadCount != oldSettings.TargetQuadCount) { return true; }
            if (newSettings.UseBrepFacesMode != oldSettings.UseBrepFacesMode) { return true; }

            return false;
        }

        /// <summary>
        /// Snapshots the options before clearing the conduits, so each CreateQuadMesh call sees a
        /// clean snapshot and a missing conduit, and remeshes.
        /// </summary>
        public void PreviewClick()
        {
            if (!Preview) { return; }
            if (m_generating_preview) { return; }

            FaceCount = "0";
            AverageEdgeLength = "0";
            RaisePropertyChanged(nameof(FaceCount));
            m_generating_preview = true;

            m_preview_settings = GetPreviewSettings();

            CancelToken = new CancellationTokenSource();
            RhinoApp.EscapeKeyPressed += RhinoApp_EscapeKeyPressed;

            ResetDisplayConduits(true);

            for (var index = 0; index < SelectedObjects.Count; index++)
            {
                var getCancel = new GetCancel();
                getCancel.SetCommandPrompt(LOC.STR($"Creating quad mesh {index + 1} of {SelectedObjects.Count} <Press ESC to cancel>"));
                var task = CreateQuadMesh(SelectedObjects[index], true);
                // The loop stops at the first object whose wait does not succeed, leaving the rest
                // without a preview.
                if (getCancel.Wait(task, Document) != Result.Success) { break; }
            }

            RaisePropertyChanged(nameof(FaceCount));
            RhinoApp.CommandPrompt = m_select_remesh_options;
            // After a cancel, conduits are disabled and their Ids blanked, so apply finds no match
            // and remeshes those objects.
            if (CancelToken.IsCancellationRequested)
            {
                foreach (var conduit in m_display_conduits)
                {
                    conduit.Enabled = false;
                    conduit.Id = Guid.Empty;
                }
            }
            Document?.Views.Redraw();
            m_generating_preview = false;
        }

        /// <summary>
        /// Redrawing is switched off during the loop so the views redraw once at the end.
        /// </summary>
        public void HideObjects(bool hide)
        {
            if (Document == null) { return; }

            Document.Views.RedrawEnabled = false;

            if (hide)
            {
                foreach (var ro in SelectedObjects) { Document.Objects.Hide(ro, true); }
            }
            else
            {
                foreach (var ro in SelectedObjects) { Document.Objects.Show(ro, true); }
            }

            Document.Views.RedrawEnabled = true;
            Document.Views.Redraw();
        }

        /// <summary>
        /// Assigning the settings store loads every option from it at once, through the setters.
        /// </summary>
        public PersistentSettings PersistentSettings
        {
            get => m_settings;
            set
            {
                SetProperty(value, ref m_settings);
                LoadSettings();
            }
        }

        /// <summary>
        /// Writes under fixed QRE_ keys; LoadSettings must read the same keys.
        /// </summary>
        void SaveSettings()
        {
            var settings = PersistentSettings;

            settings.SetInteger("QRE_TargetQuadCount", EngineSettings.TargetQuadCount);
            settings.SetDouble("QRE_AdaptiveSize", EngineSettings.AdaptiveSize);
            settings.SetBool("QRE_AdaptiveQuadCount", EngineSettings.AdaptiveQuadCount);
            settings.SetBool("QRE_DetectHardEdges", DetectHardEdges);
            settings.SetBool("QRE_UseIndexedNormals", EngineSettings.UseIndexedNormals);
            settings.SetInteger("QRE_UseBrepFacesMode", EngineSettings.UseBrepFacesMode);
            settings.SetString("QRE_SymmetryAxis", EngineSettings.SymmetryAxis);
            settings.SetDouble("QRE_TargetEdgeLength", EngineSettings.TargetEdgeLength);
            settings.SetInteger("QRE_SymmetrySelectedIndex", SymmetrySelectedIndex);
            settings.SetBool("QRE_ConvertToSubd", ConvertToSubD);
            settings.SetBool("QRE_RefitMeshResult", RefitMeshResult);
            settings.SetBool("QRE_SubDCrease", SubDCrease);
            settings.SetBool("QRE_InterpolateSubD", InterpolateSubD);
            settings.SetDouble("QRE_WeldAngle", WeldAngle);
            settings.SetBool("QRE_EnableTargetQuadCount", EnableTargetQuadCount);
            settings.SetBool("QRE_EnableTargetEdgeLength", EnableTargetEdgeLength);

            settings.SetBool("QRE_X", SymmetryX);
            settings.SetBool("QRE_Y", SymmetryY);
            settings.SetBool("QRE_Z", SymmetryZ);
        }

        void LoadSettings()
        {
            // A pending startup reset applies the defaults and saves them in place of loading.
            if (QuadRemeshCmd.Instance.StartUpResetValues) { ResetUiValuesClick(); return; }

            var settings = PersistentSettings;

            // Setters run in this order, and each writes into EngineSettings; the second arguments
            // are the defaults used when a key is missing.
            TargetQuadCount = settings.GetInteger("QRE_TargetQuadCount", 2000);
            AdaptiveSize = settings.GetDouble("QRE_AdaptiveSize", 50);
            EngineSettings.AdaptiveSize = AdaptiveSize;
            AdaptiveQuadCount = settings.GetBool("QRE_AdaptiveQuadCount", true);
            EngineSettings.AdaptiveQuadCount = AdaptiveQuadCount;
            DetectHardEdges = settings.GetBool("QRE_DetectHardEdges", true);
            EngineSettings.UseIndexedNormals = settings.GetBool("QRE_UseIndexedNormals", false);
            EngineSettings.UseBrepFacesMode = settings.GetInteger("QRE_UseBrepFacesMode", 0);
            EngineSettings.SymmetryAxis = settings.GetString("QRE_SymmetryAxis", string.Empty);
            // A missing value gives 0, and the TargetEdgeLength setter then clamps it to 0.01 and
            // writes that back into EngineSettings.
            EngineSettings.TargetEdgeLength = settings.GetDouble("QRE_TargetEdgeLength", 0);
            TargetEdgeLength = EngineSettings.TargetEdgeLength;
            RaisePropertyChanged(nameof(TargetEdgeLength));
            SymmetrySelectedIndex = settings.GetInteger("QRE_SymmetrySelectedIndex", 0);
            ConvertToSubD = settings.GetBool("QRE_ConvertToSubd", false);
            RefitMeshResult = settings.GetBool("QRE_RefitMeshResult", false);
            SubDCrease = settings.GetBool("QRE_SubDCrease", false);
            InterpolateSubD = settings.GetBool("QRE_InterpolateSubD", false);
            WeldAngle = settings.GetDouble("QRE_WeldAngle", 22.5);
            EnableTargetQuadCount = settings.GetBool("QRE_EnableTargetQuadCount", true);
            EnableTargetEdgeLength = settings.GetBool("QRE_EnableTargetEdgeLength", false);
            // Makes sure at least one sizing mode is on; with both off, target quad count is
            // turned on.
            if (!EnableTargetEdgeLength &&!EnableTargetQuadCount){EnableTargetQuadCount = true;}
            // The checkboxes load last, so the axis string built from them replaces the saved
            // string and the one from SymmetrySelectedIndex.
            SymmetryY = settings.GetBool("QRE_Y", false);
            SymmetryX = settings.GetBool("QRE_X", false);
            SymmetryZ = settings.GetBool("QRE_Z", false);
        }

        #endregion Helper properties

        /// <summary>
        /// Prompt restored after previews and SubD preview updates.
        /// </summary>
        private string m_select_remesh_options = LOC.STR("Select quad mesh options");
        /// <summary>
        /// Label that the FaceCount getter puts before the count.
        /// </summary>
        private string m_facecount = LOC.STR("Face Count: ");
        private string m_edge_length = LOC.STR("Average Edge: ");
    }
}
