/*
 * Builds the Hatch page of the document properties dialog: a grid listing each hatch pattern by
 * name with a painted preview, a checkbox and stepper for hatch scaling, and Delete, Import and
 * Rename buttons. All state lives in a HatchViewModel held as the DataContext, and bindings route
 * grid rows, selection and control values to and from it. The page lifecycle calls (activate,
 * apply, cancel) are forwarded to that view model, and the pattern column is drawn cell by cell in
 * Dc_Paint.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.UI.Controls;
using System.Linq;
using Rhino.UI;
using Eto.Drawing;
using System.Text.RegularExpressions;

namespace Commands.UI.DocumentProperties
{
    class HatchPanel : Panel, IDocumentPropertiesPage
    {
      readonly RhinoDoc m_doc;
      GridView m_gv;
      public static DocumentPropertiesHost NewHost(RhinoDoc doc)
      {
        // The host receives a factory rather than a panel, so it builds the panel itself from its
        // own Document and passes itself in.
        return new DocumentPropertiesHost(doc, "Hatch", Rhino.UI.Localization.LocalizeString("Hatch", 1770), "doc_props_hatches.png", "documentproperties/hatch.htm",
          host => new HatchPanel(host.Document, host));
      }

      private HatchPanel(RhinoDoc doc, DocumentPropertiesHost host)
      {
        // DataContext must be set before InitializeContent, which reads ViewModel.DeleteCommand
        // and the other commands directly; reversing the order would leave ViewModel null there.
        DataContext = new HatchViewModel(doc, host);
        m_doc = doc;
        InitializeContent();
      }

      /// <summary>
      /// Null whenever DataContext is not a HatchViewModel; OnActivate and OnApply guard against
      /// that, while OnCancel does not.
      /// </summary>
      public HatchViewModel ViewModel => DataContext as HatchViewModel;

      public bool OnActivate(bool active)
      {
        if (active)
          ViewModel?.OnActivate();
        return true;
      }

      public bool OnApply()
      {
        // With no view model, apply reports success.
        return ViewModel?.OnApply() ?? true;
      }

      public void OnCancel()
      {
        ViewModel.OnCancel();
      }

      public Rhino.Commands.Result RunScript(RhinoDoc doc, Rhino.Commands.RunMode mode)
      {
        // Does no work and always reports Success.
        return Rhino.Commands.Result.Success;
      }

      private void InitializeContent()
      {
        Padding = new Padding(4, 0);

        
          m_gv = new GridView
          {
            ShowHeader = true,
            Border = BorderType.Line,
            GridLines = GridLines.Both,
            RowHeight = 70
          };
          // Rows come from HatchCollection, so each row item is a HatchItem, which the name
          // binding and Dc_Paint rely on.
          m_gv.BindDataContext(c => c.DataStore,
            (HatchViewModel m) => m.HatchCollection);
        // The pattern column takes the width left over after the name column and a 20-pixel
        // margin, e.g. a 500-wide grid with a 100-wide name column gives 380.
        m_gv.SizeChanged += (sender, e) =>
            m_gv.Columns.Last().Width = Convert.ToInt16(m_gv.Width - m_gv.Columns[0].Width - 20);
        
        // Two-way selection binding: the SelectedRowsChanged subscription pushes user selections
        // to SelectedRow, and view-model changes set the grid's SelectedRow.
        m_gv.BindDataContext(
            Binding.Delegate((GridView c) => c.SelectedRow,
              (c, i) => c.SelectedRow = i,
              (c, eh) => c.SelectedRowsChanged += eh,
              (c, eh) => c.SelectedRowsChanged -= eh),
            Binding.Property((HatchViewModel m) => m.SelectedRow));

          // A single drawable cell serves the pattern column; nothing is bound to it, and each
          // cell is drawn from its row item in Dc_Paint.
          var dc = new DrawableCell();
          dc.Paint += Dc_Paint;

          //Name
          m_gv.Columns.Add(new GridColumn
          {
            DataCell = new TextBoxCell
            { 
              Binding = Binding.Property((HatchItem item) => item.Name)
            },
            Width=100,
            Editable = false,
            HeaderText = Rhino.UI.Localization.LocalizeString("Name", 1771)
          });
          //Pattern
          m_gv.Columns.Add(new GridColumn
          {
            DataCell = dc,
            Width = 300,
            Editable = false,
            HeaderText = Rhino.UI.Localization.LocalizeString("Pattern", 1772)
          });

        //Enable Hatch Scaling
        var enableHatchScaling = new CheckBox
        {
          Text = Rhino.UI.Localization.LocalizeString("Enable hatch scaling", 1773)
        };
        enableHatchScaling.BindDataContext(c => c.Checked,
            (HatchViewModel m) => m.EnableHatchScaling);

        //Model space hatch scale

        var modelSpaceHatchScaleText = new Label { Text = Rhino.UI.Localization.LocalizeString("Model space hatch scale:", 1774) };
        // Range 0 to 100 in steps of 0.1 with three decimals; the starting value of 1 is replaced
        // once the binding below reads ModelSpaceHatchScale.
        var modelSpaceHatchScale = new NumericStepper
        {
          MinValue = 0,
          MaxValue = 100,
          Increment = .1,
          DecimalPlaces = 3,
          Value = 1
        };
        modelSpaceHatchScale.BindDataContext(c => c.Value,
            (HatchViewModel m) => m.ModelSpaceHatchScale);
        // Enabled follows the same property as the checkbox, so the stepper greys out when scaling
        // is turned off.
        modelSpaceHatchScale.BindDataContext(c => c.Enabled,
            (HatchViewModel m) => m.EnableHatchScaling);

        var hatchScaleLayout = new TableLayout
        {
          Spacing = new Size(4, 4), // space between each cell
          Rows =
          {
            // rows
            new TableRow(
              // columns
              new TableCell(modelSpaceHatchScaleText, false),
              new TableCell(modelSpaceHatchScale, false),
              new TableCell()
            )
          }
        };

        //Delete remove
        var delete = new Button {Text = Rhino.UI.Localization.LocalizeString("Delete", 1775)};
        delete.Command = ViewModel.DeleteCommand;
        delete.BindDataContext(c => c.Enabled, (HatchViewModel m) => m.CanDelete);

        //Import Hatch
        var import = new Button {Text = Rhino.UI.Localization.LocalizeString("Import...", 1776)};
        import.Command = ViewModel.ImportCommand;
        import.Click += (object sender, EventArgs args) =>
        {
          // After import, selects the last row of the collection and scrolls to whichever row the
          // view model then reports as selected.
          if (!(DataContext is HatchViewModel m)) return;
          m_gv.SelectRow(m.HatchCollection.Count - 1);
          m_gv.ScrollToRow(m.SelectedRow);
        };

        //Rename
        var rename = new Button{Text = Rhino.UI.Localization.LocalizeString("Rename...", 1777)};
        rename.Command = ViewModel.RenameCommand;
        rename.BindDataContext(c => c.Enabled, (HatchViewModel m) => m.CanRename);
        rename.Click += (object sender, EventArgs args) =>
        {
           // Forces a redraw so the grid shows the new name.
           m_gv.Invalidate();
        };

        var horizontalTableLayout = new TableLayout
        {
          Spacing = new Size(4, 4), // space between each cell
          Rows =
          {
            // rows
            new TableRow(
              // columns
              new TableCell(delete, false),
              new TableCell(import, false),
              new TableCell(rename, false),
              new TableCell(null, true)
            )
          }
        };

        var layout = new StackLayout
        {
          Spacing = 15,
          Padding = new Padding(0, 11, 0, 10),
          HorizontalContentAlignment = HorizontalAlignment.Stretch,
          VerticalContentAlignment = VerticalAlignment.Stretch,
          Orientation = Orientation.Vertical
        };
        layout.Items.Add(new StackLayoutItem(m_gv, false) {Expand = true, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch});
        layout.Items.Add(new StackLayoutItem(enableHatchScaling, false) {Expand = false, HorizontalAlignment = HorizontalAlignment.Stretch,VerticalAlignment = VerticalAlignment.Top});
        layout.Items.Add(new StackLayoutItem(hatchScaleLayout, false){Expand = false, VerticalAlignment = VerticalAlignment.Top});
        layout.Items.Add(new StackLayoutItem(horizontalTableLayout, false));
        if (Rhino.Runtime.HostUtils.RunningOnOSX) 	// Mitigates odd behavior where the items disappear,
          layout.Height = 600;          //       but moving the dialog increases the size of the items.
        Content = layout;
      }

      /// <summary>
      /// Draws a hatch pattern preview into one grid cell, using the cell's clip bounds as the
      /// drawing area.
      /// </summary>
      private void Dc_Paint(object sender, CellPaintEventArgs e)
      {
        if (!(e.Item is HatchItem hatchitem))
          return;

        var graphics = e.Graphics;
        
        //Draw last column info
        Color color = SystemColors.ControlText;
        // Selected text colour is used only when the row is selected and the grid has focus;
        // otherwise the normal control text colour is kept.
        if (e.CellState == CellStates.Selected)
        {
          if (m_gv.HasFocus)
            color = SystemColors.HighlightText;
        }

        // The pen is one logical pixel wide, falling back to 1 when no main window is available.
        float logicalPixelSize = RhinoEtoApp.MainWindow?.LogicalPixelSize ?? 1.0f;
        Pen pen = new Pen(color, logicalPixelSize);

        Eto.Drawing.RectangleF bounds = graphics.ClipBounds;
        // Shrinking by one keeps the right and bottom edges of the outline inside the clip area.
        bounds.Width = bounds.Width - 1;
        bounds.Height = bounds.Height - 1;

        //Get the math from the library
        Rhino.Geometry.Line[] lines = hatchitem.HatchPattern.CreatePreviewGeometry((int)graphics.ClipBounds.Width, (int)graphics.ClipBounds.Height, 0.0);

        if (lines.Any())
        {
          foreach (Rhino.Geometry.Line li in lines)
          {
            // Y is negated to flip the geometry's upward Y axis into the cell's downward one.
            Eto.Drawing.PointF start = new Eto.Drawing.PointF(Convert.ToSingle(li.PointAt(0).X), Convert.ToSingle(li.PointAt(0).Y) * -1);
            Eto.Drawing.PointF end = new Eto.Drawing.PointF(Convert.ToSingle(li.PointAt(1).X), Convert.ToSingle(li.PointAt(1).Y) * -1);
            graphics.DrawLine(pen, start, end);
          }
        }
        else
        {
          // When the pattern yields no lines, the whole cell is filled in the pen colour instead.
          graphics.FillRectangle(color, bounds);
        }
        // The outline is drawn in both cases.
        graphics.DrawRectangle(pen, bounds);        
      }
    }
}
