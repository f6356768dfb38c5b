/*
 * Defines an Eto panel for choosing when a mesh quad counts as out of plane (by distance, angle or
 * both), the step size of those values and the way the quad is split. It also defines the command
 * that asks for a mesh and runs a TriangulateNonPlanarQuadsViewModel. The panel's steppers and
 * drop-down are bound to that view model through the DataContext, and radio changes write
 * SelectionMethod to it. The command passes saved settings to the view model, runs the command
 * line when scripted and the dialog otherwise, and saves the values only on success before calling
 * UpdateDoc.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;

namespace Commands.Commands
{
  class TriangulateNonPlanarQuadsDlg : Panel
  {
    readonly RadioButton m_distance_radio;
    readonly NumericStepper m_distance_edit;
    readonly RadioButton m_angle_radio;
    readonly NumericStepper m_angle_edit;
    readonly RadioButton m_both_radio;

    public TriangulateNonPlanarQuadsDlg(double startingIncrement, int startingSelectionMethod)
    {
      m_distance_radio = new RadioButton {Text = Localization.LocalizeString("Distance", 460)};
      m_distance_radio.CheckedChanged += (sender, e) => SelectionCriteriaChanged();

      // One increment control sets the step size of both steppers, now and whenever it changes.
      var increment_edit = new NumericUpDownByOrderOfMagnitude();
      increment_edit.SetBaseValue(startingIncrement);

      m_distance_edit = new NumericStepper();
      // Two-way binding to the view model's Distance, effective once the panel's DataContext is
      // set.
      m_distance_edit.ValueBinding.BindDataContext<TriangulateNonPlanarQuadsViewModel>(m => m.Distance);
      m_distance_edit.MaximumDecimalPlaces = 10;
      m_distance_edit.MinValue = 0;
      m_distance_edit.Increment = increment_edit.Value;
      increment_edit.ValueChanged += (sender, args) => m_distance_edit.Increment = increment_edit.Value;

      // Passing the previous button puts the radios in one group, so only one of the three can be
      // checked.
      m_angle_radio = new RadioButton(m_distance_radio) { Text = Localization.LocalizeString("Angle", 461) };
      m_angle_radio.CheckedChanged += (sender, e) => SelectionCriteriaChanged();

      m_angle_edit = new NumericStepper();
      m_angle_edit.ValueBinding.BindDataContext<TriangulateNonPlanarQuadsViewModel>(m => m.AngleInDegrees);
      m_angle_edit.MaximumDecimalPlaces = 10;
      m_angle_edit.MinValue = 0;
      m_angle_edit.Increment = increment_edit.Value;
      increment_edit.ValueChanged += (sender, args) => m_angle_edit.Increment = increment_edit.Value;

      m_both_radio = new RadioButton(m_angle_radio) { Text = Localization.LocalizeString("Both", 462) };
      m_both_radio.CheckedChanged += (sender, e) => SelectionCriteriaChanged();

      // SelectionCriteriaChanged does nothing until a DataContext of the view model type is set;
      // an unknown starting value leaves all three radios unchecked.
      switch (startingSelectionMethod)
      {
        case (int)SelectionCriteria.Distance:
          m_distance_radio.Checked = true;
          break;
        case (int)SelectionCriteria.Angle:
          m_angle_radio.Checked = true;
          break;
        case (int)SelectionCriteria.Both:
          m_both_radio.Checked = true;
          break;
      }

      var left_column = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_distance_radio, m_distance_edit),
          new TableRow(m_angle_radio, m_angle_edit),
          new TableRow(m_both_radio, null),
          new TableRow(
            new Label { Text = Localization.LocalizeString("Increment:", 463) },
            increment_edit
            )
        }
      };

      var select_quad_button = new Button { Text = Localization.LocalizeString("Select Quad", 464) };
                select_quad_button.Click += (sender, e) => SelectQuad();

      var right_column = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(null, select_quad_button)
        }
      };

      var label = new Label
      {
        Text = Localization.LocalizeString("Triangulate quad if out of plane by:", 465),
        TextAlignment = TextAlignment.Right,
        VerticalAlignment = VerticalAlignment.Top
      };

      var menu_column = new TableLayout
      {
        Padding = new Padding(0, 5, 0, 0),
        Rows = { new TableRow { Cells = { label } } }
      };

      var menu_options_column = new TableLayout
      {
        Spacing = new Size(5, 10),
        Rows =
        {
          new TableRow(left_column),
          new TableRow(right_column)
        }
      };

      // The item order sets SplitMethod: 0 is Shortest diagonal and 5 is Maximum angle.
      var split_methods = new DropDown();
      split_methods.Items.Add(Localization.LocalizeString("Shortest diagonal", 466));
      split_methods.Items.Add(Localization.LocalizeString("Longest diagonal", 467));
      split_methods.Items.Add(Localization.LocalizeString("Minimum area", 468));
      split_methods.Items.Add(Localization.LocalizeString("Maximum area", 469));
      split_methods.Items.Add(Localization.LocalizeString("Minimum angle", 470));
      split_methods.Items.Add(Localization.LocalizeString("Maximum angle", 471));
      split_methods.SelectedIndexBinding.BindDataContext<TriangulateNonPlanarQuadsViewModel>(m => m.SplitMethod);

      Label split_label = new Label
      {
        Text = Localization.LocalizeString("Split method:", 472),
        TextAlignment = TextAlignment.Right,
        VerticalAlignment = VerticalAlignment.Center
      };

      TableLayout split_layout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows = { new TableRow {Cells = {split_methods}}}
      };

      Content = new TableLayout
      {
        Padding = new Padding(7),
        Spacing = new Size(5, 15),
        Rows =
        {
          new TableRow(menu_column, menu_options_column),
          new TableRow(split_label, split_layout)
        }
      };
    }

    private void SelectQuad()
    {
      // Passes 0 when the distance editor is enabled (the Distance or Both choice) and 1 when only
      // the angle editor is enabled.
      if (DataContext is TriangulateNonPlanarQuadsViewModel vm)
        vm.SetValueByFace(m_distance_edit.Enabled ? 0 : 1);
    }

    /// <summary>
    /// Enables the editor or editors that fit the checked radio and records the choice in the view
    /// model.
    /// </summary>
    public void SelectionCriteriaChanged()
    {
      if (DataContext is TriangulateNonPlanarQuadsViewModel vm)
      {
        if (m_distance_radio.Checked)
        {
          m_angle_edit.Enabled = false;
          m_distance_edit.Enabled = true;
          vm.SelectionMethod = (int) SelectionCriteria.Distance;
        }
        else if (m_angle_radio.Checked)
        {
          m_angle_edit.Enabled = true;
          m_distance_edit.Enabled = false;
          vm.SelectionMethod = (int) SelectionCriteria.Angle;
        }
        else if (m_both_radio.Checked)
        {
          m_angle_edit.Enabled = true;
          m_distance_edit.Enabled = true;
          vm.SelectionMethod = (int) SelectionCriteria.Both;
        }
      }
    }

    
  }

  public class TriangulateNonPlanarQuadsCommand : Rhino.Commands.Command
  {
    #region boiler code

    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("TriangulateNonPlanarQuads"); }
    }

    #endregion

    /// <summary>
    /// Stored in the command's persistent settings, with 0 as the default before the first
    /// successful run.
    /// </summary>
    public double AngleInDegrees
    {
      get { return Settings.GetDouble("AngleInDegrees", 0); }
      set { Settings.SetDouble("AngleInDegrees", value); }
    }

    public double Distance
    {
      get { return Settings.GetDouble("Distance", 0); }
      set { Settings.SetDouble("Distance", value); }
    }

    public int SelectionMethod
    {
      get { return Settings.GetInteger("SelectionMethod", 0); }
      set { Settings.SetInteger("SelectionMethod", value); }
    }

    public int SplitMethod
    {
      get { return Settings.GetInteger("SplitMethod", 0); }
      set { Settings.SetInteger("SplitMethod", value); }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Select mesh objects here and pick the mesh face in the dialog box.

      var go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select mesh", 244));
      go.GeometryFilter = ObjectType.Mesh;
      // The mesh is picked here; the face used to set a value is picked later from the dialog.
      GetResult rc = go.Get();

      Mesh mesh;
      if (rc == GetResult.Object && go.Objects().Length > 0)
      {
        if (go.Object(0) == null)
          return Result.Failure;
        mesh = go.Object(0).Mesh();
        if (mesh == null)
          return Result.Failure;

        // Clears the selection so the picked mesh is not shown as selected while the preview is
        // displayed.
        doc.Objects.UnselectAll();
        doc.Views.Redraw();
      }
      else // nothing selected
        return Result.Cancel;

      var viewmodel = new TriangulateNonPlanarQuadsViewModel(doc, go.Object(0), AngleInDegrees, Distance, SelectionMethod, SplitMethod);
      viewmodel.UpdateView();
      // Scripted runs use the command line, so no dialog is shown.
      Result rc2 = mode == RunMode.Scripted ? viewmodel.CommandLine() : viewmodel.Dialog();
      // Settings are saved only on success, so a cancelled run keeps the previous values.
      if (rc2 != Result.Success)
        return rc2;
      AngleInDegrees = viewmodel.AngleInDegrees;
      Distance = viewmodel.Distance;
      SelectionMethod = viewmodel.SelectionMethod;
      SplitMethod = viewmodel.SplitMethod;
      // Runs after the settings are saved; its result does not change the returned value.
      viewmodel.UpdateDoc();

      return rc2;
    }

        
  }
}
