/*
 * Leader command. GetNC collects the leader points and plane. A Leader is created with empty text
 * and filled in through a dialog, or through a text prompt when scripted. Long text is wrapped
 * unless it holds a %<…>% field. When the first point was snapped to an object, a history record
 * lets ReplayHistory move the leader's plane origin as that object changes. The record stores the
 * point, an object pointer and a detail-view id, and version 2 is the only version replay accepts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.UI.ViewModels;

namespace Commands.Commands
{
    public class TestRLeaderCommand : Command
    {
        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("Leader"); }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Select Leader Points

            // Get {
            List<Point3d> pts = new List<Point3d>();
            // Only a fallback; GetNC replaces it when the pick succeeds with a set plane.
            Plane plane = new Plane(Plane.WorldXY);

            GetNC gnc = new GetNC();
            ObjRef first_ref = null;
            Result rc = gnc.GetCurve(ref plane, ref pts, ref first_ref, doc, mode);
            // }

            if (rc == Result.Success && pts.Count > 1)
            {
                // Create Leader
                DimensionStyle ds = doc.DimStyles.Current;
                // The text is filled in later through the view model.
                Leader leader = Leader.Create("", plane, ds, pts.ToArray());

                var model = new RLeaderViewModel(doc, leader, ds);

                ViewportType vptype = gnc.ViewportType;
                // A leader drawn in a page's main viewport is previewed in page space; any other
                // viewport uses model space.
                ActiveSpace space = (ViewportType.PageViewMainViewport == vptype) ? ActiveSpace.PageSpace : ActiveSpace.ModelSpace;

                // Scripted runs prompt for text on the command line; other runs open the dialog
                // with a live preview.
                rc = (mode == RunMode.Scripted) ? RunScript(model, doc) : RunInteractive(model, doc, leader, space);

                if (rc != Result.Success)
                    return rc;

                // Wrap Annotation
                int inda = leader.RichText.IndexOf("%<");
                int indb = leader.RichText.IndexOf(">%");
                // Wrapping is skipped when the text holds a %<…>% field: an opening marker that
                // comes before a closing one.
                if (inda < 0 || inda > indb)
                {
                    // Text is wrapped only when its model width exceeds the wrap width from the
                    // view model.
                    double w = leader.TextModelWidth;
                    if (model.WrapWidth < w)
                    {
                        leader.TextIsWrapped = true;
                        leader.FormatWidth = model.WrapWidth;
                        leader.WrapText();
                    }
                }

                // Recording is switched on for the AddLeader call so the history record is kept.
                // The old setting is restored afterwards.
                var hr_setting = Rhino.ApplicationSettings.HistorySettings.RecordingEnabled;
                if (!hr_setting)
                    Rhino.ApplicationSettings.HistorySettings.RecordingEnabled = true;

                HistoryRecord history = null;
                // History is only possible when the first point was snapped to an object.
                if( first_ref != null ) 
                {
                  // Points on block definition geometry get no history record.
                  RhinoObject parent = first_ref.InstanceDefinitionPart();
                  bool is_definition_part = false;
                  if( parent != null )
                  {
                    RhinoObject o = first_ref.Object();
                    is_definition_part = o.IsInstanceDefinitionGeometry;
                  }
                  if( !is_definition_part )
                  {
                    // Version 2 must match the check in ReplayHistory.
                    history = new HistoryRecord(this, 2);
                    Guid layoutGuid = Guid.Empty;
                    ObjRef pointerRef = null;

                    Point3d pt = Point3d.Origin;
                    double curve_param = 0.0;
                    // A curve reference yields the exact snapped point. Otherwise pt stays at the
                    // origin.
                    Curve crv = first_ref.CurveParameter(out curve_param);
                    if (crv != null)
                      pt = crv.PointAt(curve_param);

                    // A nonzero serial number means the pick was made through a detail view. The
                    // detail's id becomes the layout guid stored under key 201.
                    uint viewId = first_ref.SelectionViewDetailSerialNumber();
                    if (viewId > 0)
                    {
                      RhinoObject viewObject = doc.Objects.Find(viewId);
                      layoutGuid = (null == viewObject) ? Guid.Empty : viewObject.Id;
                    }
                    // always add a pointer, empty unless the point is on a detail view
                    pointerRef = new ObjRef(layoutGuid);
                    // Keys 100, 200 and 201 are read back by ReplayHistory. Each set runs only if
                    // the one before it succeeded.
                    bool rc2 = history.SetPoint3dOnObject(100, first_ref, pt);
                    if (rc2)
                      rc2 = history.SetObjRef(200, pointerRef);
                    if (rc2)
                      rc2 = history.SetGuid(201, layoutGuid);
                  }
                }

                // A null history is allowed, for a leader with no recorded parent.
                doc.Objects.AddLeader(leader, null, history, false);

                if (!hr_setting)
                    Rhino.ApplicationSettings.HistorySettings.RecordingEnabled = hr_setting;

            }

            doc.Views.Redraw();
            return rc;
        }

        /// <summary>
        /// Runs when the object snapped for the first point changes. The leader's plane origin
        /// moves to the new snapped point, and the existing leader is updated in place.
        /// </summary>
        protected override bool ReplayHistory(ReplayHistoryData replay)
        {
            // Records of any other version are ignored.
            if (2 != replay.HistoryVersion)
                return false;

            Point3d pt = new Point3d();
            Guid id = Guid.Empty;
            bool rc = replay.TryGetPoint3dOnObject(100, out pt);
            if (!rc)
                return false;

            // An Unset point means the parent no longer gives a usable location.
            if (Point3d.Unset == pt)
                return false;

            // no guid pointer get out of dodge
            rc = replay.TryGetGuid(201, out id);
            // Key 201 must be present even when it holds an empty guid.
            if (!rc)
                return false;

            // get detail oobject
            if (Guid.Empty != id)
            {
                DetailViewObject detObject = replay.Document.Objects.Find(id) as DetailViewObject;
                if (null != detObject)
                {
                    // A point picked through a detail view is taken into page coordinates with the
                    // detail's world-to-page transform.
                    Transform xform = detObject.WorldToPageTransform;
                    // The point was on an object shown in the detail view,
                    // so move it along with the detail view
                    pt.Transform(xform);
                }
            }

            //  clone the oiginal leader annotation
            ReplayHistoryResult historyResult = replay.Results[0];
            // The first replay result must still be a leader object, or the replay fails.
            var leaderObj = historyResult.ExistingObject as LeaderObject;
            if (leaderObj == null)
                return false;
            Leader annotation = leaderObj.Geometry as Rhino.Geometry.Leader;
            // Only the origin changes; the plane's orientation and the leader's text are kept.
            Plane origPlane = annotation.Plane;
            origPlane.Origin = pt;
            annotation.Plane = origPlane;

            // Modify the existing annotation object
            replay.Results[0].UpdateToLeader(annotation, null);
            return true;
        }

        /// <summary>
        /// Shows the leader dialog semi-modally while a conduit draws the leader. The conduit is
        /// switched off whatever the dialog returns.
        /// </summary>
        Result RunInteractive(RLeaderViewModel model, RhinoDoc doc, Rhino.Geometry.Leader leader, ActiveSpace activespace)
        {
            CommandDialog dlg = new CommandDialog
            {
                Title = Localization.LocalizeString("Leader", 539),
                MinimumSize = (Rhino.Runtime.HostUtils.RunningOnOSX) ? new Eto.Drawing.Size(327, 570) : new Eto.Drawing.Size(327, 540),
                DataContext = model,
                Content = new RLeaderPanel(true, false) { DataContext = model },
                UpdateSourceOnApply = true
            };

            // Redraws once the dialog is shown so the conduit's preview appears.
            dlg.Shown += (Object sender, EventArgs e) => { doc.Views.Redraw(); return; };

            // The conduit draws the same Leader instance the caller later wraps and adds, in the
            // space chosen from the pick viewport.
            RLeaderConduit conduit = new RLeaderConduit
            {
                Enabled = true,
                LeaderGeom = leader,
                SpaceFilter = activespace,
                doc = doc
            };

            Result rc = dlg.ShowSemiModal(doc, RhinoEtoApp.MainWindow);

            conduit.Enabled = false;
            return rc;
        }

        /// <summary>
        /// Prompts once for the leader text. Enter or a string sets PlainText and TextString and
        /// returns Success, and cancel returns Cancel.
        /// </summary>
        Result RunScript(RLeaderViewModel model, RhinoDoc doc)
        {

            Result rc = Result.Nothing;

            GetResult get_rc = GetResult.NoResult;
            int entered_ds_index = doc.DimStyles.CurrentIndex;

            // Any other get result repeats the prompt; setting get_rc to Cancel below only exits
            // the loop.
            while (get_rc != GetResult.Cancel && get_rc != GetResult.Nothing)
            {
                GetString gs = new GetString();

                gs.SetCommandPrompt(Localization.LocalizeString("Text string", 435));
                gs.AcceptUndo(false);
                gs.AcceptNothing(true);
                get_rc = gs.Get();

                if (GetResult.Cancel == get_rc) { rc = Result.Cancel; get_rc = GetResult.Cancel; }
                else if (GetResult.Nothing == get_rc || GetResult.String == get_rc)
                {
                    string input_string = gs.StringResult();
                    RhinoApp.WriteLine(Localization.LocalizeString("Text string: {0}", 96), input_string);
                    model.PlainText = input_string;
                    model.TextString = input_string;
                    get_rc = GetResult.Cancel;
                    rc = Result.Success;
                }
            }

            return rc;
        }

        class RLeaderConduit : DisplayConduit
        {
            public Rhino.Geometry.Leader LeaderGeom { get; set; }
            public RhinoDoc doc { get; set; }

            protected override void PostDrawObjects(DrawEventArgs e)
            {
                if (LeaderGeom != null)
                {
                    // Draws in the current layer's color, or black when no document is set.
                    var curve_color = (doc == null) ? Color.Black : doc.Layers.CurrentLayer.Color;
                    e.Display.DrawAnnotation(LeaderGeom, curve_color);
                }
            }
        }
    }
}
