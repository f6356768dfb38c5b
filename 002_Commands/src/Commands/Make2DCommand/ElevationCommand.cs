/*
 * Draws a 2D elevation of the selected objects as seen from a direction the user picks. After the
 * objects are selected, the command asks for a viewing origin, a point the view looks toward and
 * an optional up point. From these it builds the elevation plane. Clipping planes tied to the
 * selection viewport are collected before the options are edited, in a modal dialog or at the
 * command line. The hidden-line work then runs through Make2DHelper on a plan view built from that
 * plane and the objects' rough bounding box. The edited options are written back to Settings only
 * when that computation succeeds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.UI.Forms;
using Rhino.Display;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI.Controls;
using Localization = Rhino.UI.Localization;

namespace Commands.Commands.Make2DCommand
{
    [CommandStyle(Style.Hidden)]
    public class ElevationCommand : Command
    {
        /// <summary>
        /// Every LocalizeString call in this class passes this assembly together with a numeric id
        /// to look up the translated text.
        /// </summary>
        private static readonly Assembly g_assembly = typeof(ElevationCommand).Assembly;
        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("Elevation"); }
        }

        /// <summary>
        /// The steps run in order: select objects, pick origin, direction and up points, gather
        /// options, compute, then draw. Any prompt that does not return Success ends the command
        /// with that prompt's result.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Select objects to convert
            var go = new GetObject();
            go.SetCommandPrompt(Localization.LocalizeString("Select objects to draw elevation for", g_assembly, 98));
            // The filter also admits annotations, block instances and text dots, which the helper
            // counts separately from ordinary geometry.
            go.GeometryFilter = ObjectType.Point | ObjectType.PointSet | ObjectType.Curve | ObjectType.Surface | ObjectType.PolysrfFilter | ObjectType.Mesh | ObjectType.Annotation | ObjectType.InstanceReference | ObjectType.TextDot;
            go.GroupSelect = true;
            // A minimum of 1 and a maximum of 0 means at least one object must be picked, with no
            // upper limit.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();
            var objrefs = go.Objects();

            // Get needed info for HLR
            var view = go.View();
            if (view == null)
                return Rhino.Commands.Result.Failure;
            var vp_info = new ViewportInfo(view.ActiveViewport);
            // Hidden and locked clipping planes are included so that a plane that still clips this
            // viewport is not missed because it cannot be selected.
            var settings = new ObjectEnumeratorSettings { ActiveObjects = true, HiddenObjects = true, LockedObjects = true };
            var clipping_planes = doc.Objects.GetObjectsByType<ClippingPlaneObject>(settings).ToArray();
            var relevant_clipping_planes = new List<ClippingPlaneObject>();
            foreach(ClippingPlaneObject cpo in clipping_planes)
            {
                // A clipping plane lists the ids of the viewports it clips, and only those
                // containing this viewport's id are kept.
                if(cpo.ClippingPlaneGeometry.ViewportIds().Contains(vp_info.Id))
                    relevant_clipping_planes.Add(cpo); // only keep clipping planes that are tied to this viewport
            }

            // Get the projection's plane
            var get_viewing_origin = new GetPoint();
            get_viewing_origin.SetCommandPrompt(Localization.LocalizeString("Get viewing origin", g_assembly, 774));
            get_viewing_origin.Get();
            if (get_viewing_origin.CommandResult() != Result.Success)
                return get_viewing_origin.CommandResult();
            var origin = get_viewing_origin.Point();

            var gd = new GetDirection();
            gd.SetCommandPrompt(Localization.LocalizeString("Get viewing direction point", g_assembly, 775));
            gd.SetBasePoint(origin, true);
            gd.DrawArrowFromPoint(origin, Point3d.Unset, false);
            Point3d pz;
            // The pick is repeated until the point is valid and farther from the origin than the
            // model tolerance. With a tolerance of 0.001, a click 0.0005 away prompts again
            // instead of producing a zero-length viewing direction.
            do
            {
                gd.Get();
                if (gd.CommandResult() != Result.Success)
                    return gd.CommandResult();
                pz = gd.Point();
            } while (!pz.IsValid || pz.DistanceTo(origin) < doc.ModelAbsoluteTolerance);

            view = go.View();
            if (view == null)
                return Rhino.Commands.Result.Failure;
            // zdir is the unit viewing direction, and plane_a is the plane through the origin
            // perpendicular to it.
            var zdir = pz - origin;
            zdir.Unitize();
            var plane_a = new Plane(origin, zdir);
            var pu = Point3d.Unset;
            var gu = new GetDirection();
            gu.SetCommandPrompt(Localization.LocalizeString("Get viewing direction point", g_assembly, 775));
            gu.SetBasePoint(origin, true);
            gu.DrawArrowFromPoint(origin, pz, false);
            gu.SetCommandPrompt(Localization.LocalizeString("Get up direction point. Press Enter to set normal to active CPlane", g_assembly, 776));
            // Constraining the up pick to plane_a keeps a picked up direction perpendicular to the
            // viewing direction.
            gu.Constrain(plane_a, true);
            gu.AcceptNothing(true);
            do
            {
                gu.Get();
                if (gu.CommandResult() != Result.Success)
                    return gu.CommandResult();
                // Pressing Enter takes the up direction from the active CPlane normal, as a point
                // 2 units along it. If that normal is parallel to zdir, the cross product below is
                // zero and the command fails.
                if (gu.Result() == GetResult.Nothing)
                    pu = origin + 2 * view.ActiveViewport.ConstructionPlane().Normal;
                else if (gu.Result() == GetResult.Point)
                    pu = gu.Point();
            } while (!pu.IsValid || pu.DistanceTo(origin) < doc.ModelAbsoluteTolerance);
            var ydir = pu - origin;
            ydir.Unitize();

            // The x axis is zdir × ydir. For example, looking along (0,1,0) with up (0,0,1) gives
            // x = (1·1−0·0, 0·0−0·1, 0·0−1·0) = (1,0,0).
            var xdir = Vector3d.CrossProduct(zdir, ydir);
            // A zero vector here means the up direction was parallel to the viewing direction.
            if(!xdir.IsValid || xdir.IsZero)
                return Result.Failure;
            xdir.Unitize();

            var elev_plane = new Plane(origin, xdir, ydir);
            if(!elev_plane.IsValid)
                return Result.Failure;

            var activeView = doc.Views.ActiveView;
            if(activeView?.ActiveViewport == null)
                return Result.Failure ;
            // The list holds only views that have an active viewport, with the active view placed
            // first and the others in the order GetViewList returns them.
            var view_list = new List<RhinoView>();
            foreach(var open_view in doc.Views.GetViewList(true, true))
            {
                if(open_view.ActiveViewport != null)
                {
                    if(open_view.Equals(activeView))
                        view_list.Insert(0, open_view);
                    else
                        view_list.Add(open_view);
                }
            }

            // The options start from the saved command settings, and the layout style is forced to
            // CPlane for elevations.
            var model = Make2DProperties.FromSettings(Settings, view_list.ToArray());
            model.LayoutStyle = LayoutStyle.CPlane;
            // The helper is built from the selected objects before the options are shown, because
            // the dot and annotation counts come from it.
            var helper = new Make2DHelper(doc, objrefs, null, model, null, true);
            var is_clipping_planes = relevant_clipping_planes.Count > 0;
            var is_dot = helper.DotObjectsCount() > 0;
            var is_annotation = helper.AnnotationObjectsCount() > 0;
            // A scripted run edits the options at the command line, while an interactive run shows
            // the modal dialog. Both edit the same model object.
            var rc2 = mode == RunMode.Scripted ?
                RunScript(ref model) :
                RunInteractive(ref model, is_clipping_planes, is_dot, is_annotation);
            if (rc2 != Result.Success)
                return rc2;
            // The edited options must reach the helper before the clipping planes are added and
            // the computation runs.
            helper.UpdateProperties(model, true, null);
            // The clipping planes tied to the viewport are handed to the helper only when the
            // model's CreateClippingPlaneIntersections flag is off.
            if (!model.CreateClippingPlaneIntersections)
                helper.AddActiveClippingPlanes(relevant_clipping_planes.ToArray());

            var sw = Stopwatch.StartNew();

            // The plan view comes from the elevation plane together with the combined bounding box
            // of the selected objects.
            var bbox = RoughBoundingBox(objrefs);
            var vp = Make2DHelper.GetPlanView(elev_plane, bbox);
            // When ComputeHld returns false, nothing is drawn, the settings are not saved, the
            // selection stays, and the command reports Cancel.
            var rc_bool = helper.ComputeHld(vp, Localization.LocalizeString("Elevation... ", g_assembly, 777));
            if(rc_bool)
                helper.Draw2D(new Point2d(0,0), Plane.WorldXY, JustificationStyle.LeftJustified, 1, false);

            if(!rc_bool)
                return Result.Cancel;

            // Options are saved only after a successful computation, so a cancelled run leaves the
            // stored settings unchanged.
            model.SaveToSettings(Settings);
            foreach (var objref in objrefs)
            {
                if(objref != null)
                    objref.Object().Select(false);
            }
            doc.Views.Redraw();

            sw.Stop();
            // Milliseconds are divided by 1000 and shown with two decimals, so 2350 ms prints as
            // 2.35.
            RhinoApp.WriteLine(String.Format(Localization.LocalizeString("Time spent was {0:0.00} seconds", g_assembly, 778), sw.Elapsed.TotalMilliseconds/1000.0));

            return Result.Success;
        }
        /// <summary>
        /// The model is set as the DataContext, so the panel's bindings write the user's changes
        /// directly into the same object the caller holds. The method returns whatever ShowModal
        /// returns, which starts out as Nothing.
        /// </summary>
        private static Result RunInteractive(ref Make2DProperties model, bool isClippingPlanes, bool isDot, bool isAnnotation)
        {
            var dialog = new CommandDialog
            {
                Title = Localization.LocalizeString("Elevation Options", g_assembly, 779),
                Resizable = true,
                DataContext = model,
                Content = new ElevationPanel(isClippingPlanes),
                ClientSize = new Eto.Drawing.Size(300, 320),
                MinimumSize = new Eto.Drawing.Size(300, 300),
                Result = Result.Nothing,
                ShowHelpButton = true
            };

            dialog.HelpButtonClick += WinOnHelpButtonClick;

            return dialog.ShowModal(RhinoEtoApp.MainWindow);
        }
        private static void WinOnHelpButtonClick(object sender, EventArgs eventArgs)
        {
            RhinoHelp.Show("commands/make2d.htm");
        }
 /// <summary>
 /// Each pass rebuilds the options from the current model values, so every toggle shows the latest
 /// state. The loop ends when Get reports cancel or nothing, or when the command result stops being
 /// Success. The last command result is returned.
 /// </summary>
 private static Result RunScript(ref Make2DProperties model)
 {
   Result rc = Rhino.Commands.Result.Success;
   GetOption go = new GetOption();
   go.SetCommandPrompt(Localization.LocalizeString("Change option or press Enter to accept", g_assembly, 773));
   go.AcceptNothing(true);
   while (rc == Rhino.Commands.Result.Success)
   {
     // AddOption appends to the option list, so the list is cleared first to avoid duplicate
     // options on each pass.
     go.ClearCommandOptions();
     var tanEdges = new OptionToggle(model.ShowTangents, Localization.LocalizeCommandOptionValue("No", 795), Localization.LocalizeCommandOptionValue("Yes", 796));
     int tanEdgesIndex = go.AddOptionToggle(Localization.LocalizeCommandOptionName("ShowTangents", 783), ref tanEdges);

     var hides = new OptionToggle(model.CreateHidden, Localization.LocalizeCommandOptionValue("No", 797), Localization.LocalizeCommandOptionValue("Yes", 798));
     int hidesIndex = go.AddOptionToggle(Localization.LocalizeCommandOptionName("CreateHiddenLines", 784), ref hides);

     var silhouettes = new OptionToggle(model.CreateSceneSilhouette, Localization.LocalizeCommandOptionValue("No", 828), Localization.LocalizeCommandOptionValue("Yes", 829));
     int silIndex = go.AddOptionToggle(Localization.LocalizeCommandOptionName("CreateSceneSilhouette", 825), ref silhouettes);

     // The toggle labelled IgnoreClippingPlanes reads and writes the model's
     // CreateClippingPlaneIntersections property.
     var useClippingPlanes = new OptionToggle(model.CreateClippingPlaneIntersections, Localization.LocalizeCommandOptionValue("No", 830), Localization.LocalizeCommandOptionValue("Yes", 831));
     int ignoreClippingPlanesIndex = go.AddOptionToggle(Localization.LocalizeCommandOptionName("IgnoreClippingPlanes", 793), ref useClippingPlanes);

     int layerIndex = go.AddOption(Localization.LocalizeCommandOptionName("LayerName", 827), model.LayerName);

     GetResult res = go.Get();
     rc = go.CommandResult();
     if (rc == Rhino.Commands.Result.Success)
     {
       // The chosen option is matched against the indexes returned when the options were added in
       // this pass.
       if (GetResult.Option == res && go.Option() != null)
       {
         if (tanEdgesIndex == go.Option().Index)
           model.ShowTangents = tanEdges.CurrentValue;
         else if (hidesIndex == go.Option().Index)
           model.CreateHidden = hides.CurrentValue;
         else if (silIndex == go.Option().Index)
           model.CreateSceneSilhouette = silhouettes.CurrentValue;
         else if (ignoreClippingPlanesIndex == go.Option().Index)
           model.CreateClippingPlaneIntersections = useClippingPlanes.CurrentValue;
         else if (layerIndex == go.Option().Index)
         {
           // GetLayerName returns null when the string prompt fails, and the whitespace check then
           // leaves the existing layer name in place.
           var name = GetLayerName(Localization.LocalizeString("Layer", g_assembly, 824), model.LayerName);
           if (!string.IsNullOrWhiteSpace(name))
             model.LayerName = name;
         }
       }
       else if (GetResult.Cancel == res || GetResult.Nothing == res)
         break;
     }
   };
   return rc;
 }
        /// <summary>
        /// Prompts until a usable layer name is entered. Pressing Enter returns oldName, and any
        /// other non-success result returns null. A blank or invalid name shows a message in the
        /// prompt and asks again, and the accepted name is trimmed.
        /// </summary>
        private static string GetLayerName(string prompt, string oldName)
        {
            string str;

            while (true)
            {
                // The string is reset to the old name on each pass so the prompt offers it as the
                // default.
                str = oldName;
                var rc = RhinoGet.GetString(prompt, true, ref str);

                if (rc == Result.Nothing)
                    return oldName;

                if (rc != Result.Success)
                    return null;

                str = str.Trim();

                if (string.IsNullOrWhiteSpace(str))
                {
                    RhinoApp.SetCommandPrompt(Localization.LocalizeString("Layer name cannot be blank.", g_assembly, 781));
                    continue;
                }

                if (Layer.IsValidName(str))
                    break;

                RhinoApp.SetCommandPrompt(Localization.LocalizeString("Layer name is invalid", g_assembly, 782));
            }

            return str;
        }
        /// <summary>
        /// Combines the bounding boxes of all objects, skipping any without geometry. Passing false
        /// asks for a fast box that may be larger than the exact one. An empty array returns
        /// BoundingBox.Empty.
        /// </summary>
        public static BoundingBox RoughBoundingBox(ObjRef[] objrefs)
        {
            var bbox = BoundingBox.Empty;
            foreach (var objref in objrefs)
            {
                var geom = objref.Geometry();
                if (geom != null)
                    bbox.Union(geom.GetBoundingBox(false));
            }
            return bbox;
        }
        /// <summary>
        /// Returns the active viewport when it uses a perspective projection. Otherwise it returns
        /// the first perspective viewport found among the document's views, or null if there is
        /// none.
        /// </summary>
        public static RhinoViewport GetPerspectiveViewport(RhinoDoc doc, RhinoView activeView)
        {
            if (activeView?.ActiveViewport != null && activeView.ActiveViewport.IsPerspectiveProjection)
                return activeView.ActiveViewport;
            RhinoViewport rc = null;
            foreach (var view in doc.Views)
            {
                if (view.ActiveViewport.IsPerspectiveProjection)
                {
                    rc = view.ActiveViewport;
                    break;
                }
            }
            return rc;
        }
    }
}
