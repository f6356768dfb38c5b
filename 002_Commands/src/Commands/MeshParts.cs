/*
 * Defines Rhino commands for extracting or selecting mesh parts and for offsetting meshes. The two
 * mesh part commands reuse an inherited connected-face command, setting a flag and a mode before
 * passing control to the base run. OffsetMesh asks for meshes and builds a view model that holds
 * the offset settings. It then shows either a semi-modal Eto dialog or a command-line option loop,
 * and every property change recomputes and highlights preview meshes. On success the command saves
 * the settings, adds the meshes from the last preview rebuild using each source object's
 * attributes, and can delete the inputs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;

namespace Commands.Commands
{
    #region class ExtractMeshPartCommand
    /// <summary>
    /// Adds no geometry logic of its own; it only turns on the inherited ExtractMeshPart flag
    /// before running the connected-face base command.
    /// </summary>
    public class ExtractMeshPartCommand : ExtractConnectedMeshFacesCommand
    {
        public override string EnglishName => LOC.COMMANDNAME("ExtractMeshPart");

        /// <summary>
        /// Stored as an integer under the "Mode" key of this command's persistent settings; a
        /// missing key gives 0, which is cast to CommandMode.
        /// </summary>
        protected override CommandMode Mode
        {
            get { return (CommandMode)Settings.GetInteger("Mode", 0); }
            set { Settings.SetInteger("Mode", (int)value); }
        }

        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Set on every run because the base RunCommand reads it once it starts.
            ExtractMeshPart = true;
            var rc = base.RunCommand(doc, mode);
            return rc;
        }
    };
    #endregion

    #region class SelectMeshPartCommand
    /// <summary>
    /// Runs the same extraction as ExtractMeshPart but always in face-selection mode.
    /// </summary>
    public class SelectMeshPartCommand : ExtractMeshPartCommand
    {
        public override string EnglishName => LOC.COMMANDNAME("SelMeshPart");

        protected override CommandMode Mode
        {
            get { return (CommandMode)Settings.GetInteger("Mode", 0); }
            set { Settings.SetInteger("Mode", (int)value); }
        }

        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            ExtractMeshPart = true;
            // Goes through the setter, so SelectFaces is written to this command's settings on
            // every run before the base command reads Mode.
            Mode = CommandMode.SelectFaces;
            return base.RunCommand(doc, mode);
        }
    };
    #endregion

    #region class OffsetMeshViewModel
    /// <summary>
    /// Holds the offset parameters for both the dialog and the command line, and keeps the preview
    /// meshes that the command later adds to the document.
    /// </summary>
    class OffsetMeshViewModel : ViewModel
    {
        readonly OffsetMeshDlg m_dlg;
        readonly RhinoDoc m_doc;
        /// <summary>
        /// Holds the meshes the command selected; they are read here and never changed.
        /// </summary>
        readonly List<Mesh> m_input_meshes;
        /// <summary>
        /// Cleared and refilled in place by MakeOffsetMeshList. GetPositiveMeshes and
        /// GetNegativeMeshes return these same list objects, so the caller sees the result of the
        /// last rebuild.
        /// </summary>
        readonly List<Mesh> m_positive_offset_meshes;
        readonly List<Mesh> m_negative_offset_meshes;

        #region parameters
        double m_offset_distance;
        bool m_b_both_sides;
        bool m_b_solid;
        bool m_b_delete_input;
        /// <summary>
        /// Has no constructor parameter and is not persisted, so it starts false each time the
        /// command runs.
        /// </summary>
        bool m_b_flip_output;

        public double OffsetDistance
        {
            get { return m_offset_distance; }
            // Each setter goes through SetProperty. The constructor wires the PropertyChanged
            // event to UpdateView, so any edit from the dialog or the command line rebuilds the
            // preview.
            set { SetProperty(value, ref m_offset_distance); }
        }

        public bool BothSides
        {
            get { return m_b_both_sides; }
            set { SetProperty(value, ref m_b_both_sides); }
        }

        public bool Solid
        {
            get { return m_b_solid; }
            set { SetProperty(value, ref m_b_solid); }
        }

        public bool DeleteInput
        {
            get { return m_b_delete_input; }
            set { SetProperty(value, ref m_b_delete_input); }
        }

        public bool Flip
        {
            get { return m_b_flip_output; }
            set { SetProperty(value, ref m_b_flip_output); }
        }
        #endregion parameters

        public List<Mesh> GetPositiveMeshes()
        {
            return m_positive_offset_meshes;
        }

        public List<Mesh> GetNegativeMeshes()
        {
            return m_negative_offset_meshes;
        }

        /// <summary>
        /// Draws the preview meshes while the dialog or the option loop is active.
        /// </summary>
        readonly HilightMesh m_hilights = new HilightMesh();

        public OffsetMeshViewModel(RhinoDoc doc, List<Mesh> inputMeshes,
          double offsetDistance, bool bBothSides, bool bSolid, bool bDeleteInput)
        {
            m_offset_distance = offsetDistance;
            m_b_both_sides = bBothSides;
            m_b_solid = bSolid;
            m_b_delete_input = bDeleteInput;
            m_doc = doc;
            m_input_meshes = inputMeshes;
            m_positive_offset_meshes = new List<Mesh>(m_input_meshes.Count);
            m_negative_offset_meshes = new List<Mesh>(m_input_meshes.Count);
            // Built once with this view model as DataContext so the dialog's bindings resolve to
            // these properties. Its starting increment is derived from the starting distance.
            m_dlg = new OffsetMeshDlg(ExtractMeshFacesByEdgeLengthViewModel.GetIncrement(offsetDistance)) { DataContext = this };
            // Computes nothing yet; the command must call UpdateView once for the first preview.
            PropertyChanged += (sender, e) =>
            {
                UpdateView();
            };
        }

        /// <summary>
        /// Rebuilds both output lists from the inputs. The positive list gets one mesh per input
        /// whose offset succeeds. The negative list is filled only for non-solid two-sided offsets.
        /// </summary>
        void MakeOffsetMeshList()
        {
            m_positive_offset_meshes.Clear();
            m_negative_offset_meshes.Clear();

            double distance = OffsetDistance;

            // A near-zero distance leaves both lists empty. The command then returns Failure
            // because the positive count no longer matches the input count.
            if (Math.Abs(distance) < Rhino.RhinoMath.ZeroTolerance)
                return;

            int count = m_input_meshes.Count;
            bool bBothSides = BothSides;
            bool bFlip = Flip;

            // Without Flip the sign is reversed. With Flip the original sign is used and the
            // results are flipped back below.
            if (!bFlip)
                distance = -OffsetDistance;

            bool bSolid = Solid;

            for (int i = 0; i < count; ++i)
            {
                Mesh mesh;

                if (bSolid) // "Solid" option
                {
                    if (!bBothSides) // No "Both sides": offset and treat as solid
                        mesh = m_input_meshes[i].Offset(distance, true);
                    else // Else offset in one direction, then make a solid towards the other
                    {
                        // Example: OffsetDistance 2 with Flip off gives distance -2. The first
                        // offset moves to -2, and the solid offset of +4 from there spans across
                        // the input to the other side.
                        mesh = m_input_meshes[i].Offset(distance);
                        mesh = mesh?.Offset(-2 * distance, true);
                    }
                }
                else // Not solid option
                {
                    if (!bBothSides)
                        mesh = m_input_meshes[i].Offset(distance);
                    else // Else create 2 thin shells, one towards + and another one towards -
                    {
                        // With the same numbers, the first shell lies at -2. The second is offset
                        // +4 from that shell, which puts it 2 units on the other side of the
                        // input.
                        mesh = m_input_meshes[i].Offset(distance);
                        var neg_mesh = mesh?.Offset(-2 * distance);

                        // A failed second offset is skipped, so the negative count falls short and
                        // the command fails.
                        if (neg_mesh != null)
                        {
                            if (bFlip) // Rhino reverses these normals anyway, so we have to flip it back
                                neg_mesh.Flip(true, true, true);

                            m_negative_offset_meshes.Add(neg_mesh);
                        }
                    }
                }

                // A failed offset adds nothing here, which the command's count check turns into
                // Failure.
                if (mesh != null)
                {
                    if (bFlip) // Rhino reverses these normals anyway, so we have to flip it back
                        mesh.Flip(true, true, true);

                    m_positive_offset_meshes.Add(mesh);
                }
            }
        }



        /// <summary>
        /// Called on every property change and once by the command before any UI is shown.
        /// </summary>
        public void UpdateView()
        {
            m_doc.Objects.UnselectAll();

            // Switched off while the lists are cleared and refilled, then switched back on with
            // the new meshes.
            m_hilights.Enabled = false;

            MakeOffsetMeshList();

            // The positive and negative lists are passed with different flags so the highlighter
            // can tell them apart.
            m_hilights.SetHiLightMeshes(m_positive_offset_meshes, true);
            m_hilights.SetHiLightMeshes(m_negative_offset_meshes, false);

            m_hilights.Enabled = true;

            m_doc.Views.Redraw();
        }

        /// <summary>
        /// Shows the semi-modal dialog with this view model's panel; edits made there update the
        /// preview live through the bindings.
        /// </summary>
        public Result Dialog()
        {
            var dlg = new CommandDialog
            {
                Title = Localization.LocalizeString("Offset Mesh", 362),
                Content = m_dlg,
                DefaultButton = { Text = Localization.LocalizeString("Offset", 383)}
            };

            var result = dlg.ShowSemiModal(m_doc, RhinoEtoApp.MainWindow);

            // The preview is hidden after the dialog closes, whatever the result.
            m_hilights.Enabled = false;
            m_doc.Views.Redraw();

            return result;
        }

        /// <summary>
        /// Lets the user type a distance or pick two points. It calls Get at most twice, and the
        /// first prompt asks for the base point.
        /// </summary>
        Rhino.Commands.Result GetOffsetDistance(out double distance)
        {
            distance = OffsetDistance;

            var go = new GetPoint();
            go.SetDefaultNumber(OffsetDistance);
            go.AcceptNumber(true, true);
            go.AcceptNothing(true);

            Point3d point_start = Point3d.Unset;
            Point3d point_end = Point3d.Unset;

            for (int i = 0; 2 > i; ++i)
            {
                if (Point3d.Unset == point_start)
                    go.SetCommandPrompt(Localization.LocalizeString("Base point for distance", 363));
                else
                {
                    go.SetCommandPrompt(Localization.LocalizeString("Second distance point", 364));
                    go.DrawLineFromPoint(point_start, true);
                }
                
                var rc = go.Get();

                // A typed number ends the pick at once, even after a base point was chosen.
                if (GetResult.Number == rc)
                {
                    distance = go.Number();
                    return Rhino.Commands.Result.Success;
                }
                else if (GetResult.Point != rc)
                    break;

                if (Point3d.Unset == point_start)
                    point_start = go.Point();
                else
                    point_end = go.Point();
            }

            // Needs both points. If Enter, cancel or any other input stopped the loop early, the
            // result is Cancel and distance keeps the current OffsetDistance.
            if (Point3d.Unset != point_start && Point3d.Unset != point_end)
            {
                distance = point_start.DistanceTo(point_end);
                return Rhino.Commands.Result.Success;
            }
                
            return Rhino.Commands.Result.Cancel;
        }

        /// <summary>
        /// Scripted counterpart of Dialog. It loops until Enter, cancel or a non-success result,
        /// and returns that result.
        /// </summary>
        public Result CommandLine()
        {
            var rc = Rhino.Commands.Result.Success;

            var go = new GetOption();

            go.SetCommandPrompt(Localization.LocalizeString("Offset distance", 365));
            go.AcceptNothing(true);
            go.AcceptNumber(true, true);

            while (Result.Success == rc)
            {
                // Options are rebuilt on each pass so the toggles start from the current property
                // values, including changes made earlier in the loop.
                go.ClearCommandOptions();

                go.SetCommandPromptDefault(OffsetDistance.ToString(CultureInfo.InvariantCulture));

                int dist_index = go.AddOption(Localization.LocalizeCommandOptionName("PickOffsetDistance", 246));

                int flip_all_index = go.AddOption(Localization.LocalizeCommandOptionName("FlipAll", 247));

                var delete_input_toggle = new OptionToggle(DeleteInput, Localization.LocalizeCommandOptionValue("No", 424), Localization.LocalizeCommandOptionName("Yes", 294));
                int delete_input_index = go.AddOptionToggle(Localization.LocalizeCommandOptionName("DeleteInput", 298), ref delete_input_toggle);

                var solid_toggle = new OptionToggle(Solid, Localization.LocalizeCommandOptionValue("No", 425), Localization.LocalizeCommandOptionValue("Yes", 441));
                int solid_index = go.AddOptionToggle(Localization.LocalizeCommandOptionName("Solid", 299), ref solid_toggle);

                var both_sides_toggle = new OptionToggle(BothSides, Localization.LocalizeCommandOptionValue("No", 442), Localization.LocalizeCommandOptionValue("Yes", 443));
                int both_sides_index = go.AddOptionToggle(Localization.LocalizeCommandOptionName("BothSides", 300), ref both_sides_toggle);

                var get_rc = go.Get();

                rc = go.CommandResult();

                if (Result.Success != rc)
                    break;

                if (GetResult.Option == get_rc)
                {
                    if (go.Option() == null)
                        continue;

                    int index = go.Option().Index;

                    if (dist_index == index)
                    {
                        double dist;
                        // A canceled distance pick sets rc to Cancel, which ends the loop and
                        // makes the whole command return Cancel.
                        rc = GetOffsetDistance(out dist);

                        if (rc == Rhino.Commands.Result.Success)
                            OffsetDistance = dist;
                    }
                    else if (flip_all_index == index)
                    {
                        // FlipAll has no toggle state of its own; each choice inverts Flip and so
                        // triggers a preview rebuild.
                        Flip = !Flip;
                    }
                    else if (delete_input_index == index)
                    {
                        DeleteInput = delete_input_toggle.CurrentValue;
                    }
                    else if (solid_index == index)
                    {
                        Solid = solid_toggle.CurrentValue;
                    }
                    else if (both_sides_index == index)
                    {
                        BothSides = both_sides_toggle.CurrentValue;
                    }
                }
                else if (GetResult.Number == get_rc)
                {
                    // Assigned through the setter, so typing a number rebuilds the preview just as
                    // the dialog does.
                    OffsetDistance = go.Number();
                }
                else if (GetResult.Nothing == get_rc || GetResult.Cancel == get_rc)
                    break;
            }

            // The preview is hidden once the loop ends, whatever the result.
            m_hilights.Enabled = false;
            m_doc.Views.Redraw();

            return rc;
        }
    };
    #endregion class OffsetMeshViewModel

    #region class OffsetMeshDlg
    /// <summary>
    /// Eto panel for the offset settings. Its bindings target OffsetMeshViewModel through the
    /// DataContext that the view model sets.
    /// </summary>
    class OffsetMeshDlg : Panel
    {
        public OffsetMeshDlg(double startingIncrement)
        {
            // Base distance input
            var increment_edit = new NumericUpDownByOrderOfMagnitude();
            // Starts the increment control at the value the view model derived from the starting
            // distance.
            increment_edit.SetBaseValue(startingIncrement);

            var dist_label = new Label { Text = Localization.LocalizeString("Offset distance:", 377), TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            var offset_edit = new NumericStepper();
            offset_edit.ValueBinding.BindDataContext((OffsetMeshViewModel m) => m.OffsetDistance);
            offset_edit.Increment = increment_edit.Value; // setting increment after binding so that the offset value does not get clipped to decimal increment
            offset_edit.DecimalPlaces = 2;
            offset_edit.MaximumDecimalPlaces = 10;

            // Keeps the stepper's step size in line with whatever increment the user picks.
            increment_edit.ValueChanged += (sender, args) =>
                {
                    offset_edit.Increment = increment_edit.Value;
                };

            var increment_label = new Label { Text = Localization.LocalizeString("Increment:", 378), TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };

            var dist_layout = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(7,5),
                Padding = new Eto.Drawing.Padding(0, 0, 0, 7),
                Rows =
                {
                    new TableRow(new TableCell(dist_label), new TableCell(offset_edit)),
                    new TableRow(new TableCell(increment_label), increment_edit),
                }
            };

            // Checkboxes
            var solid_checkbox = new CheckBox { Text = Localization.LocalizeString("Solid", 379) };
            solid_checkbox.CheckedBinding.BindDataContext((OffsetMeshViewModel m) => m.Solid);

            var both_sides_checkbox = new CheckBox { Text = Localization.LocalizeString("Both sides", 380) };
            both_sides_checkbox.CheckedBinding.BindDataContext((OffsetMeshViewModel m) => m.BothSides);

            var delete_input_checkbox = new CheckBox { Text = Localization.LocalizeString("Delete input meshes", 381) };
            delete_input_checkbox.CheckedBinding.BindDataContext((OffsetMeshViewModel m) => m.DeleteInput);

            var checkbox_layout = new TableLayout
            {
                Padding = new Eto.Drawing.Padding(0, 0, 0, 7),
                Rows =
                {
                    new TableRow(solid_checkbox),
                    new TableRow(both_sides_checkbox),
                    new TableRow(delete_input_checkbox)
                }
            };

            var flip_all_button = new Button { Text = Localization.LocalizeString("Flip all", 382) };
            // The button toggles Flip through the DataContext because Flip has no checkbox to bind
            // to.
            flip_all_button.Click += (sender, e) => Flip();

            var flip_all_layout = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(-1, 7),
                Rows =
                {
                    new TableRow(null, new TableCell(flip_all_button))
                }
            };

            var layout = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(7, 5),
                Padding = new Eto.Drawing.Padding(10),
                Rows =
                {
                    dist_layout,
                    checkbox_layout,
                    flip_all_layout
                }
            };

            Content = layout;
        }

        void Flip()
        {
            // Does nothing if the DataContext is not an OffsetMeshViewModel.
            if(DataContext is OffsetMeshViewModel dc)
            {
                dc.Flip = !dc.Flip;
            }
        }
    }
    #endregion OffsetMeshDlg

    #region class OffsetMeshCommand
    /// <summary>
    /// Selects meshes, collects offset settings and adds the offset meshes to the document.
    /// </summary>
    public class OffsetMeshCommand : Rhino.Commands.Command
    {
        public override string EnglishName => LOC.COMMANDNAME("OffsetMesh");

        /// <summary>
        /// Persisted command settings: offset defaults to 1.0 and each flag defaults to false. Flip
        /// is not among them.
        /// </summary>
        double Offset
        {
            get { return Settings.GetDouble("Offset", 1.0); }
            set { Settings.SetDouble("Offset", value); }
        }

        bool Solid
        {
            get { return Settings.GetBool("Solid", false); }
            set { Settings.SetBool("Solid", value); }
        }

        bool BothSides
        {
            get { return Settings.GetBool("BothSides", false); }
            set { Settings.SetBool("BothSides", value); }
        }

        bool DeleteInput
        {
            get { return Settings.GetBool("DeleteInput", false); }
            set { Settings.SetBool("DeleteInput", value); }
        }

        /// <summary>
        /// Outputs are added only if the settings step returns Success and every input produced a
        /// positive mesh.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // First select mesh objects
            var go = new GetObject();
            go.SetCommandPrompt(Localization.LocalizeString("Select meshes", 386));
            go.GeometryFilter = ObjectType.Mesh;
            // Requires at least one mesh and sets no upper limit.
            var select_rc = go.GetMultiple(1, 0);
            List<Mesh> input_meshes = new List<Mesh>();
            ObjRef[] input_meshes_objref;
            int iCount;

            if (select_rc == GetResult.Object)
            {
                input_meshes_objref = go.Objects();

                // Any missing reference or non-mesh object returns Failure before the document is
                // changed.
                if (input_meshes_objref == null)
                    return Result.Failure;

                iCount = input_meshes_objref.Length;

                for (int i = 0; i < iCount; ++i)
                {
                    if (input_meshes_objref[i] == null)
                        return Result.Failure;

                    var mesh = input_meshes_objref[i].Mesh();

                    if (mesh == null)
                        return Result.Failure;

                    input_meshes.Add(mesh);
                }

                // Clears the selection left by the pick and redraws before the preview appears.
                doc.Objects.UnselectAll();
                doc.Views.Redraw();
            }
            else
                return Result.Nothing;



            RhinoApp.SetCommandPrompt("");

            //# Gather input

            var vm = new OffsetMeshViewModel(doc, input_meshes, Offset, BothSides, Solid, DeleteInput);
            // Computes the first preview; without this call the lists would stay empty until a
            // property changed.
            vm.UpdateView();

            // Scripted runs use the option loop; interactive runs use the dialog.
            var re = (mode == RunMode.Scripted ? vm.CommandLine() : vm.Dialog());

            if (re != Result.Success)
                return re;
            
            //# Merge results

            // Persist settings
            Offset = vm.OffsetDistance;
            // Settings are saved only after the settings step succeeds, so a canceled run keeps
            // the earlier values.
            BothSides = vm.BothSides;
            Solid = vm.Solid;
            DeleteInput = vm.DeleteInput;

            //# Add mesh objects

            List<Mesh> positive_meshes = vm.GetPositiveMeshes();

            // Lists are filled in input order and failures are skipped, so equal counts let index
            // j pair each output with its source.
            if (input_meshes_objref.Length != positive_meshes.Count)
                return Result.Failure;

            List<Mesh> negative_meshes = vm.GetNegativeMeshes();

            // Negative meshes exist only for non-solid two-sided offsets; when present, their
            // count must also match.
            if (negative_meshes.Count != 0 && input_meshes_objref.Length != negative_meshes.Count)
                return Result.Failure;


            // Each output is added with its source object's attributes, and all positive meshes
            // are added before any negative one.
            for (int j = 0; j < iCount; ++j)
                doc.Objects.Add(positive_meshes[j], input_meshes_objref[j].Object().Attributes);

            if (negative_meshes.Count != 0)
                for (int j = 0; j < iCount; ++j)
                    doc.Objects.Add(negative_meshes[j], input_meshes_objref[j].Object().Attributes);


            // Reads the setting that was just written from the view model.
            if (DeleteInput)
                for (int j = 0; j < iCount; ++j)
                    doc.Objects.Delete(input_meshes_objref[j].ObjectId, true);

            doc.Views.Redraw();

            // Returns re, which is Success by this point.
            return re;
        }
    }
    #endregion class OffsetMeshCommand
}
