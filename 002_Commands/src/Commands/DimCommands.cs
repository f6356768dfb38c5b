/*
 * Three annotation commands. RLeaderEdit lets the user pick one leader and edits it in a modal
 * dialog bound to a view model. DimCurveLength and DimArea share one flow: pick an object, then
 * build a text field formula naming its id, plus the sub-object component if one was picked. They
 * then either place a leader through points collected by GetNC or place a text entity at a picked
 * point. When GetNC reports an object under the leader, a history record stores the first point on
 * it, and ReplayHistory later moves the leader's plane origin to that point.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.ViewModels;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.Runtime;
using Eto.Drawing;

namespace Commands.Commands
{
  public class RLeaderEditCommand : Command
  {
    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("RLeaderEdit"); }
    }

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      var go = new LeaderGetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Leader to edit", 168));
      go.GeometryFilter = ObjectType.Annotation;
      var res = go.Get();
      // Only Cancel and Object are handled; any other get result falls through to Failure at the
      // end of the method.
      switch (res)
      {
        case Rhino.Input.GetResult.Cancel:
          return Rhino.Commands.Result.Cancel;
        case Rhino.Input.GetResult.Object:
          var objref = go.Object(0);
          if (objref == null)
            return Rhino.Commands.Result.Failure;

          var rhobj = objref.Object();
          if (rhobj == null)
            return Rhino.Commands.Result.Failure;

          // The annotation filter also admits other annotation types, so anything that is not a
          // LeaderObject, or a leader with no geometry, ends the command as Failure.
          var leader = (rhobj as LeaderObject);
          if (leader == null)
            return Rhino.Commands.Result.Failure;

          var geo = leader.LeaderGeometry;
          if (geo == null)
            return Rhino.Commands.Result.Failure;

          var objectarray = new[] { leader };

          // The view model takes an array, but here it always holds exactly one leader.
          var vm = new RLeaderViewModel(doc, objectarray, Cep.Text);

          var panel = new RLeaderPanel(true, false);
          panel.SetDataContext(vm);

          // On macOS the minimum height is 570 instead of 540; the width is 327 on both.
          var dlg = new CommandDialog
          {
            Title = Localization.LocalizeString("Edit Leader", 169),
            MinimumSize = Rhino.Runtime.HostUtils.RunningOnOSX ? new Size(327, 570) : new Size(327, 540),
            Content = panel
          };
          dlg.AbortButton.Text = Localization.LocalizeString("Close", 82);
          dlg.HelpButtonClick += (sender, args) =>
          {
            RhinoHelp.Show("commands/leader.htm");
          };
          // Pending text is committed whenever the dialog closes, however it was closed, so edits
          // reach the leader before the views are redrawn.
          dlg.Closed += (sender, args) =>
          {
            vm.CommitTextString();
          };

          // The dialog's own result becomes the command result.
          var rc = dlg.ShowModal(RhinoEtoApp.MainWindow);
          doc.Views.Redraw();

          return rc;
      }

      return Rhino.Commands.Result.Failure;
    }
  }

  public class DimCurveLengthCommand : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("DimCurveLength");

    /// <summary>
    /// The loop only repeats after the Type option is toggled; every other outcome breaks out after
    /// one pass.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var rc = Result.Nothing;
      // Leader placement is the default; the toggle's true value is Leader and its false value is
      // Text.
      var leader = true;
      while (true)
      {
        // The getter is rebuilt on each pass so the toggle starts from the current value of
        // leader.
        var go = new GetObject();
        go.SetCommandPrompt(Localization.LocalizeString("Select curve", 104));
        var option_leader = new OptionToggle(leader, Localization.LocalizeString("Text", 609), Localization.LocalizeString("Leader", 610));
        var idxOption = go.AddOptionToggle(Localization.LocalizeString("Type", 1558), ref option_leader);
        go.GeometryFilter = ObjectType.Curve;
        go.DisablePreSelect();
        var gr = go.Get();
        if (gr == GetResult.Option)
        {
          if (idxOption == go.Option().Index)
            leader = option_leader.CurrentValue;
          continue;
        }
        if (gr == GetResult.Object)
        {
          var objref = go.Object(0);
          if (null != objref)
          {
            // Stays empty if the reference has no object id, so the annotation is then placed with
            // no text.
            var textHeader = "";
            var id = objref.ObjectId;
            if (id != System.Guid.Empty)
            {
              // For a whole curve this gives %<CurveLength("id")>%; when a sub-object was picked,
              // the id is followed by the component type as an integer and the index, as
              // "id:type,index".
              textHeader = "%<CurveLength(\"" + id + "\")>%";
              if (!objref.GeometryComponentIndex.IsUnset)
              {
                textHeader = $"%<CurveLength(\"{id}:{(int)objref.GeometryComponentIndex.ComponentIndexType},{objref.GeometryComponentIndex.Index}\")>%";
              }
            }

            // A copy of world XY; GetNC may replace it through its ref parameter, while the text
            // branch only changes its origin.
            var plane = new Plane(Plane.WorldXY);
            var dimstyle = doc.DimStyles.Current;
            if (leader)
            {
              var ptList = new List<Point3d>();
              var gNcAnno = new GetNC();
              ObjRef parent_ref = null;
              // GetNC fills the point list and may return, in parent_ref, the object that the
              // first point sits on.
              rc = gNcAnno.GetCurve(ref plane, ref ptList, ref parent_ref, doc, mode);
              // At least two points are needed; otherwise nothing is added and rc keeps GetNC's
              // own result.
              if (rc == Result.Success && ptList.Count > 1)
              {
                var leader_geo = Leader.Create(textHeader, plane, dimstyle, ptList.ToArray());
                //use history to let apply text dot field formulas if an object is picked
                var bEnableHistory = Rhino.ApplicationSettings.HistorySettings.RecordingEnabled;
                // Recording is forced on so the history record is kept, then set back to the saved
                // value once the leader is added.
                if (!bEnableHistory)
                {
                  Rhino.ApplicationSettings.HistorySettings.RecordingEnabled = true;
                }

                HistoryRecord history = null;
                if (parent_ref != null)
                {
                  // History version 1 and key 100 must match what ReplayHistory reads back.
                  history = new HistoryRecord(this, 1);
                  if( !history.SetPoint3dOnObject(100, parent_ref, ptList[0]) )
                  {
                    // If the point cannot be tied to the object, the leader is still added, only
                    // without history.
                    history = null;
                  }
                }

                const bool quiet = false;
                doc.Objects.AddLeader(leader_geo, null, history, quiet);
                Rhino.ApplicationSettings.HistorySettings.RecordingEnabled = bEnableHistory;
                rc = Result.Success;
              }
            }
            else
            {
              // The text is created on world XY and moved to the picked point later; its plane
              // keeps the world XY axes.
              var txtEnt = TextEntity.Create(textHeader, Plane.WorldXY, dimstyle, false, 0.0, 0.0);
              using (var gp = new GetPoint())
              {
                gp.SetCommandPrompt(Localization.LocalizeString("Text position", 977));
                gp.Get();
                // A cancel or failure at the point prompt is returned as is, and no text is added.
                rc = gp.CommandResult();
                if (rc == Result.Success)
                {
                  plane.Origin = gp.Point();
                  txtEnt.Plane = plane;
                  doc.Objects.AddText(txtEnt);
                }
              }
            }
          }
        }
        else
        {
          // Any result other than an option or an object, such as a cancel, returns the getter's
          // command result.
          rc = go.CommandResult();
        }
        break;
      }
      doc.Views.Redraw();
      return rc;
    }

    /// <summary>
    /// Reads the stored point back from the updated parent object and moves the leader's plane
    /// origin to it. Returns false for a history version other than 1, for a missing or unset
    /// point, and when the existing result is not a leader object.
    /// </summary>
    protected override bool ReplayHistory(Rhino.DocObjects.ReplayHistoryData replay)
    {
      if (1 != replay.HistoryVersion)
        return false;

      //Get previous 3d point values
      var ptBalloonOrigin = new Point3d();
      if ( !replay.TryGetPoint3dOnObject(100, out ptBalloonOrigin) )
        return false;
      if (Point3d.Unset == ptBalloonOrigin)
        return false;

      //Verify results
      var r = replay.Results[0];
      if (!(r.ExistingObject is LeaderObject balloon_obj))
        return false;

      var balloon = balloon_obj.Geometry as Leader;
      var plane = balloon.Plane;
      plane.Origin = ptBalloonOrigin;
      balloon.Plane = plane;
      // The existing leader is replaced by the geometry with the moved plane.
      replay.Results[0].UpdateToLeader(balloon, null);
      return true;
    }
  }

  public class DimAreaCommand : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("DimArea");

    /// <summary>
    /// Same flow as DimCurveLength, but it uses an Area field, accepts more object types and
    /// prompts again when the picked reference has no id.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var rc = Result.Nothing;
      var leader = true;
      while (true)
      {
        using (var go = new GetObject())
        {
          go.SetCommandPrompt(Localization.LocalizeString("Select closed curve, hatch, surface, polysurface, or mesh", 105));
          var option_leader = new OptionToggle(leader, Localization.LocalizeString("Text", 613), Localization.LocalizeString("Leader", 614));
          var idxOption = go.AddOptionToggle(Localization.LocalizeString("Type", 1559), ref option_leader);
          go.GeometryFilter = ObjectType.Curve | ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh | ObjectType.Hatch;
          // Curves must be closed; surfaces, polysurfaces, meshes and hatches are admitted by the
          // type filter.
          go.GeometryAttributeFilter = GeometryAttributeFilter.ClosedCurve;

          var gr = go.Get();
          if (gr == GetResult.Option)
          {
            if (idxOption == go.Option().Index)
              leader = option_leader.CurrentValue;
            continue;
          }
          if (gr==GetResult.Object)
          {
            using (var objref = go.Object(0))
            {
              if (null != objref)
              {
                var id = objref.ObjectId;
                // An object without an id cannot be named in the formula, so the selection is
                // cleared and the prompt repeats.
                if (id== System.Guid.Empty)
                {
                  doc.Objects.UnselectAll();
                  doc.Views.Redraw();
                  continue;
                }

                var cmpIndex = objref.GeometryComponentIndex;
                // For example, %<Area("id")>% for a whole object, or %<Area("id:type,index")>%
                // when a sub-object such as a face was picked.
                var textHeader = $"%<Area(\"{id}\")>%";
                if (!cmpIndex.IsUnset)
                {
                  textHeader = $"%<Area(\"{id}:{(int)cmpIndex.ComponentIndexType},{cmpIndex.Index}\")>%";
                }

                var plane = new Plane(Plane.WorldXY);
                var dimstyle = doc.DimStyles.Current;
                if( leader )
                {
                  var ptList = new List<Point3d>();
                  var gNcAnno = new GetNC();
                  ObjRef parent_ref = null;
                  // As in DimCurveLength, a result of fewer than two points adds nothing and
                  // leaves rc as GetNC returned it.
                  rc = gNcAnno.GetCurve(ref plane, ref ptList, ref parent_ref, doc, mode);
                  if(rc==Result.Success && ptList.Count>1)
                  {
                    var leader_geo = Leader.Create(textHeader, plane, dimstyle, ptList.ToArray());
                    //use history to let apply text dot field formulas if an object is picked
                    var bEnableHistory = Rhino.ApplicationSettings.HistorySettings.RecordingEnabled;
                    // Recording is turned on only for the add, and the user's setting is restored
                    // right after it.
                    if( !bEnableHistory )
                    {
                      Rhino.ApplicationSettings.HistorySettings.RecordingEnabled = true;
                    }

                    HistoryRecord history = null;
                    if (parent_ref != null)
                    {
                      history = new HistoryRecord(this, 1);
                      if( !history.SetPoint3dOnObject(100, parent_ref, ptList[0]) )
                      {
                        history = null;
                      }
                    }

                    const bool quiet = false;
                    doc.Objects.AddLeader(leader_geo, null, history, quiet);
                    Rhino.ApplicationSettings.HistorySettings.RecordingEnabled = bEnableHistory;
                    rc = Result.Success;
                  }
                }
                else
                {
                  var txtEnt = TextEntity.Create(textHeader, Plane.WorldXY, dimstyle, false, 0.0, 0.0);
                  using (var gp = new GetPoint())
                  {
                    gp.SetCommandPrompt(Localization.LocalizeString("Text position", 1118));
                    gp.Get();
                    rc = gp.CommandResult();
                    if( rc == Result.Success )
                    {
                      plane.Origin = gp.Point();
                      txtEnt.Plane = plane;
                      doc.Objects.AddText(txtEnt);
                    }
                  }
                }
              }
            }
          }
          else
          {
            rc = go.CommandResult();
          }
          break;
        }
      }
      doc.Views.Redraw();
      return rc;
    }

    /// <summary>
    /// Same as DimCurveLength.ReplayHistory; version 1 and key 100 must stay in step with
    /// RunCommand above.
    /// </summary>
    protected override bool ReplayHistory(Rhino.DocObjects.ReplayHistoryData replay)
    {
      if( 1 != replay.HistoryVersion )
        return false;

      //Get previous 3d point values
      var ptBalloonOrigin = new Point3d();
      if( !replay.TryGetPoint3dOnObject(100, out ptBalloonOrigin) )
        return false;
      if( Point3d.Unset == ptBalloonOrigin )
        return false;

      //Verify results
      var r = replay.Results[0];
      if( !(r.ExistingObject is LeaderObject balloon_obj) )
        return false;

      var balloon = balloon_obj.Geometry as Leader;
      var plane = balloon.Plane;
      plane.Origin = ptBalloonOrigin;
      balloon.Plane = plane;
      replay.Results[0].UpdateToLeader(balloon, null);
      return true;
    }
  }
}
