/*
 * Shows a dialog listing hatch patterns, each with a check box, its name and a drawn preview, so
 * the user can pick which ones to import. The constructor wraps each pattern in a HatchImport view
 * model that starts selected and holds a reference to the grid, then binds that collection to the
 * grid. HatchCheckClass binds each check box to its row's Selected flag. When a box is toggled, it
 * copies the new state to every selected grid row, reaching them through that stored grid
 * reference. Dc_Paint draws the pattern column from the pattern's preview lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Rhino.DocObjects;
using Rhino.UI;
using Eto.Drawing;
using Eto.Forms;

namespace Commands.UI.DocumentProperties
{
  class HatchImportUi : Rhino.UI.Forms.CommandDialog
  {
    private readonly GridView m_gv;
    public ObservableCollection<HatchImport> HatchCollection;

    public HatchImportUi(IEnumerable<HatchPattern> hatches)
    {
      // Initialize data collection
      HatchCollection = new ObservableCollection<HatchImport>();
      // Multiple selection lets one check box change update several rows, and the 70-pixel row
      // height gives the pattern preview room.
      var gv = new GridView {AllowMultipleSelection = true, RowHeight = 70};
      m_gv = gv;
      var drawableDataCell = new DrawableCell();
      drawableDataCell.Paint += Dc_Paint;
      gv.Columns.Add(new GridColumn { DataCell = CustomCell.Create<HatchCheckClass>(), Width = 20, Editable = true});
      gv.Columns.Add(new GridColumn
      {
        DataCell = new TextBoxCell { Binding = Binding.Property<HatchImport, string>(r => r.HatchPattern.Name) },
        Width = 100,
        Editable = false,
        HeaderText = Localization.LocalizeString("Name", 1778)
      });
      gv.Columns.Add(new GridColumn { DataCell = drawableDataCell, Width = 100, Editable = false, HeaderText = Localization.LocalizeString("Pattern", 1779) });

      gv.Height = 400;

      foreach (HatchPattern hatchPattern in hatches)
      {
        // Every pattern starts checked, and the grid reference is what HatchCheckClass uses to
        // reach the other selected rows.
        HatchCollection.Add(new HatchImport() { HatchPattern = hatchPattern, Selected = true, Grid = gv });
      }
      gv.DataStore = HatchCollection;
      gv.Width = 450;
      gv.SizeChanged += (sender, e) =>
      {
        // Stretches the pattern column over the remaining width: at a grid width of 450, 450 - (20
        // + 100) - 10 leaves 320.
        gv.Columns.Last().Width =
          Convert.ToInt16(gv.Width - (gv.Columns[0].Width + gv.Columns[1].Width) - 10);
      };
      var descLayout = new StackLayout { Orientation = Orientation.Vertical, Spacing = 10, HorizontalContentAlignment = HorizontalAlignment.Stretch, VerticalContentAlignment = VerticalAlignment.Stretch  };
      descLayout.Items.Add(new Label {Text = Localization.LocalizeString("Select hatch patterns to import", 1812)});
      descLayout.Items.Add(new StackLayoutItem(gv, true));
      Buttons = ShowButtons.OKCancel;
      Padding = new Padding(10, 10);
      Content = descLayout;
      Title = Localization.LocalizeString("Import Hatch Pattern", 1813);
    }

    private void Dc_Paint(object sender, CellPaintEventArgs e)
    {
      var hatch = e.Item as HatchImport;
      if (hatch == null)
        return;

      var graph = e.Graphics;
      var textColor = SystemColors.ControlText;
      if (e.CellState == CellStates.Selected && m_gv.HasFocus)
        textColor = SystemColors.HighlightText;

      var wn = ParentWindow;
      float pixel_size = (wn != null) ? wn.LogicalPixelSize : 1.0f;

      var pen = new Pen(textColor, pixel_size);
      var clipBounds = graph.ClipBounds;
      // Shrinking by one logical pixel keeps the border rectangle drawn at the end inside the
      // cell.
      clipBounds.Width -= pixel_size;
      clipBounds.Height -= pixel_size;
      var previewLines = hatch.HatchPattern.CreatePreviewGeometry((int)graph.ClipBounds.Width, (int)graph.ClipBounds.Height, 0);
      if (previewLines.Any())
      {
        foreach (var line in previewLines)
        {
          // Y is negated to mirror the preview lines vertically before they are drawn.
          var from = new PointF(Convert.ToSingle(line.PointAt(0).X), Convert.ToSingle(line.PointAt(0).Y) * -1);
          var to = new PointF(Convert.ToSingle(line.PointAt(1).X), Convert.ToSingle(line.PointAt(1).Y) * -1);
          graph.DrawLine(pen, from, to);
        }
      }
      else
      {
        // pattern has no lines. Example: solid pattern
        graph.FillRectangle(textColor, clipBounds);
      }

      // draw cell border.
      graph.DrawRectangle(pen, clipBounds);
    }
  }

  class HatchCheckClass : CheckBox
  {
    public HatchCheckClass()
    {
      this.BindDataContext((CheckBox c) => c.Checked, (HatchImport m) => m.Selected, DualBindingMode.TwoWay);
      CheckedChanged += (sender, args) =>
      {
        var cb = sender as CheckBox;
        if (cb == null) return;
        var li = cb.DataContext as HatchImport;
        if (li == null) return;
        var ds = li.Grid.DataStore as ObservableCollection<HatchImport>;
        if (ds == null) return;
        // set selection properties of all checked lines
        foreach (int idx in li.Grid.SelectedRows)
        {
          // Checked is nullable for a three-state box, and a null state leaves the selected rows
          // unchanged.
          if (Checked != null)
          {
            ds[idx].Selected = (bool)Checked;
          }
        }
      };
    }
  }

  public class HatchImport : ViewModel
  {
    bool m_selected;

    public bool Selected
    {
      get { return m_selected; }
      set
      {
        // PropertyChanged is raised only when SetProperty reports that the value changed.
        if (SetProperty(value, ref m_selected))
          RaisePropertyChanged("Selected");
      }
    }

    public HatchPattern HatchPattern { get; set; }
    public GridView Grid { get; set; }
  }
}
