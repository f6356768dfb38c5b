/*
 * Shows a dialog listing linetypes, each with a check box, its name and a drawn dash preview, so
 * the user can choose which ones to import. The constructor publishes its grid in the static
 * CommandsPlugIn.LtGrid before adding columns, and its Closing handler clears it.
 * LinetypeCheckClass reads that static to hook grid events and reach the data store, so its cells
 * depend on the dialog being open. Checking a box spreads the new state to all selected rows, but
 * only after a click in the first column. Dc_Paint walks the linetype's segments to draw the
 * preview.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Rhino.DocObjects;
using Rhino.UI;
using Eto.Drawing;
using Eto.Forms;


namespace Commands.UI.DocumentProperties
{
  class LineTypeImportUi : Rhino.UI.Forms.CommandDialog
  {
    private readonly GridView m_gv;
    public ObservableCollection<LinetypeImport> LineTypeCollection;

    public LineTypeImportUi(IEnumerable<Linetype> linetypes)
    {
      // Remove the grid upon closing
      Closing += (sender, args) =>
      {
        CommandsPlugIn.LtGrid = null;
      };

      // Initialize data collection
      LineTypeCollection = new ObservableCollection<LinetypeImport>();
      var gv = new GridView { AllowMultipleSelection = true };
      m_gv = gv;
      var drawableDataCell = new DrawableCell();
      drawableDataCell.Paint += Dc_Paint;
      CommandsPlugIn.LtGrid = m_gv;
      gv.Columns.Add(new GridColumn { DataCell = CustomCell.Create<LinetypeCheckClass>(), Width = 20, Editable = true });
      gv.Columns.Add(new GridColumn
      {
        DataCell = new TextBoxCell { Binding = Binding.Property<LinetypeImport, string>(r => r.Linetype.Name) },
        Width = 200,
        Editable = false,
        HeaderText = Localization.LocalizeString("Name", 1778)
      });
      gv.Columns.Add(new GridColumn { DataCell = drawableDataCell, Width = 200, Editable = false, HeaderText = Localization.LocalizeString("Pattern", 1779) });

      gv.Height = 400;

      foreach (Linetype linetype in linetypes)
      {
        // Every linetype starts checked.
        LineTypeCollection.Add(new LinetypeImport() { Linetype = linetype, Selected = true });
      }
      gv.DataStore = LineTypeCollection;

      var descLayout = new StackLayout { Orientation = Orientation.Vertical, Spacing = 10, HorizontalContentAlignment = HorizontalAlignment.Stretch, VerticalContentAlignment = VerticalAlignment.Stretch };
      descLayout.Items.Add(new Label {Text = Localization.LocalizeString("Select linetypes to import", 1780)});
      descLayout.Items.Add(new StackLayoutItem(gv, true));

      Buttons = ShowButtons.OKCancel;
      Padding = new Padding(10, 10);
      Content = descLayout;
      Title = Localization.LocalizeString("Import Linetypes", 1781);
    }

    private void Dc_Paint(object sender, CellPaintEventArgs e)
    {
      var ltPrev = e.Item as LinetypeImport;
      if (ltPrev == null)
        return;

      var textColor = SystemColors.ControlText;
      if (e.CellState == CellStates.Selected && m_gv.HasFocus)
        textColor = SystemColors.HighlightText;

      var graph = e.Graphics;  // Graphics
      var clipBounds = graph.ClipBounds; // The rectangle for the cell to be drawn in

      var wn = ParentWindow;
      float pixel_size = (wn != null) ? wn.LogicalPixelSize : 1.0f;
      
      // Some (GUI) control variables
      int borderWidth = Convert.ToInt16(4 * pixel_size);
      // Six pixels per point for each unit of segment length: with a PixelsPerPoint of 1, a
      // segment of length 2 spans 12 pixels.
      double pixelsPerUnit = 6 * graph.PixelsPerPoint;
      // Drawing stops a border width short of the cell's right edge; with pixel_size 2 the border
      // is 8 pixels.
      int endAt = Convert.ToInt16(clipBounds.X + clipBounds.Width - borderWidth);
      int minSegmentWidth = Convert.ToInt16(1 * pixel_size);
      var pattern = ltPrev.Linetype;
      int yPos = (int)(clipBounds.Y + clipBounds.Height / 2);

      // Create list of segments with space included
      int count = pattern.SegmentCount;
      var dashes = new List<double>();

      for (int i = 0; i < count; i++)
      {
        double length; bool isDash;
        // Only lengths are kept, and the loop below treats even indices as dashes and odd indices
        // as gaps.
        pattern.GetSegment(i, out length, out isDash);
        dashes.Add(length);
      }

      var dashesCount = dashes.Count;

      // Caps the number of passes through the segment list, so the loop ends even when segments
      // advance very little.
      var maxSteps = 250; // Max amount of pattern (including space) to draw in the cell
      int tnStep = Convert.ToInt16(clipBounds.X + borderWidth);

      // An index of -1 is drawn as a plain continuous line across the cell.
      if (pattern.Index == -1)
      {
        graph.DrawLine(new Pen(textColor, (int)pixel_size), new PointF(tnStep, yPos), new PointF(endAt, yPos));
        return;
      }

      // Loop till canvas is filled up
      for (int st = 0; st < maxSteps && tnStep < endAt; st++)
      {
        for (int i = 0; tnStep < endAt && i < dashesCount; i++) // Drawing function
        {
          if (tnStep >= endAt) break;
          double step1 = pixelsPerUnit * dashes[i];
          if (dashes[i] == 0) // If distance is 0 it means continue drawing
            step1 = 1;

          // Widths below minSegmentWidth are padded: with pixel_size 1, a length of 0.1 gives 0.6,
          // which truncates to 0 and is then raised to 1.
          int stepW = (int)step1;
          if ((int)step1 < minSegmentWidth)
            stepW = stepW + minSegmentWidth;

          if (stepW >= endAt)
            stepW = endAt;

          if (i % 2 == 0)
          {
            graph.DrawLine(new Pen(textColor, (int)pixel_size), new PointF(tnStep, yPos), new PointF(tnStep + stepW, yPos));
          }

          tnStep += stepW;
        }
      }
    }
  }

  class LinetypeCheckClass : CheckBox
  {
    bool JustClicked { get; set; }
    public LinetypeCheckClass()
    {
      this.BindDataContext((CheckBox c) => c.Checked, (LinetypeImport m) => m.Selected, DualBindingMode.TwoWay);

      DataContextChanged += (sender, args) =>
      {
        // A new data context means the cell now shows another row, so a pending click no longer
        // applies.
        JustClicked = false;
      };
      CommandsPlugIn.LtGrid.MouseWheel += (sender, args) =>
      {
        // Scrolling also clears the flag, so a pending click is not applied after the rows move.
        JustClicked = false;
      };
      CheckedChanged += (sender, args) =>
      {
        // Binding updates also fire CheckedChanged, and the flag limits spreading to changes that
        // follow a click in the check box column.
        if (!JustClicked) return;
        if (CommandsPlugIn.LtGrid == null) return;
        var ds = CommandsPlugIn.LtGrid.DataStore as ObservableCollection<LinetypeImport>;
        if (ds == null) return;
        // set selection properties of all checked lines
        foreach (int idx in CommandsPlugIn.LtGrid.SelectedRows)
        {
          if (Checked != null)
          {
            ds[idx].Selected = (bool)Checked;
          }
        }
        JustClicked = false;
      };
      CommandsPlugIn.LtGrid.CellClick += (sender, args) =>
      {
        // Each cell adds its own handler on the shared grid, and any click in column 0 arms the
        // flag.
        if (args.Column == 0) JustClicked = true;
      };
    }
  }

  public class LinetypeImport : ViewModel
  {
    bool m_selected;

    public bool Selected
    {
      get { return m_selected; }
      set
      {
        // PropertyChanged is raised only when SetProperty reports a change.
        if (SetProperty(value, ref m_selected))
          RaisePropertyChanged("Selected");
      }
    }

    public Linetype Linetype { get; set; }
  }
}
