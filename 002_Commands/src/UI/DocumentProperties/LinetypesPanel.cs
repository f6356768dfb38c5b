/*
 * Shows the document's linetypes in an editable grid, with controls for the selected linetype's
 * dash pattern, its units, the linetype scale, and add, copy, delete and import actions. A
 * LinetypesViewModel is set as the DataContext, and the controls bind to it. Grid events push the
 * current row into the view model, and the button handlers reload and select rows after the bound
 * commands change the collection. The pattern column is drawn by hand from each item's pattern
 * text. On macOS, renames and pattern edits go to the document at once, and the page's activate,
 * apply and cancel calls are passed to the view model.
 */
using System;
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.UI;
using Rhino.Commands;
using System.Linq;
using Rhino.Runtime;
using System.Text.RegularExpressions;
using Rhino.UI.Controls;

namespace Commands.UI.DocumentProperties
{
  class LinetypesPanel : Panel, IDocumentPropertiesPage
  {
    GridView m_gv;

    /// <summary>
    /// DataContext must be set before InitializeContent, because that method reads the commands
    /// from ViewModel and would fail on a null view model.
    /// </summary>
    private LinetypesPanel(RhinoDoc doc, DocumentPropertiesHost host)
    {
      DataContext = new LinetypesViewModel(doc, host);
      Document = doc;
      InitializeContent();
    }

    public LinetypesViewModel ViewModel
    {
      get { return DataContext as LinetypesViewModel; }
    }

    RhinoDoc Document { get; }

    public static DocumentPropertiesHost NewHost(RhinoDoc doc)
    {
      // The host creates the panel through this factory, passing in its own document and itself.
      return new DocumentPropertiesHost(doc, "Linetypes", Localization.LocalizeString("Linetypes", 1782), "doc_props_linetypes.png", "documentproperties/linetypes.htm", host => new LinetypesPanel(host.Document, host));
      
    }

    void InitializeContent()
    {
      Padding = new Padding(4, 0);
      m_gv = new GridView()
      {
        ShowHeader = true,
      };

      m_gv.Border = BorderType.Line;
      m_gv.GridLines = Eto.Forms.GridLines.Both;

      m_gv.BindDataContext(c => c.DataStore,
        (LinetypesViewModel m) => m.LineTypeCollection);

      // Keeps the pattern column filling the grid. For example, a grid 530 wide gives the last
      // column a width of 400, leaving 130 for the name column and border.
      m_gv.SizeChanged += (sender, e) =>
      {
        m_gv.Columns.Last().Width = Convert.ToInt16(m_gv.Width - 130);
      };

      m_gv.SelectionChanged += (sender, args) =>
      {
        if (!(DataContext is LinetypesViewModel vm))
          return;
        // With no selection (-1), the name column's editable flag keeps whatever value it last
        // had.
        vm.SelectedIndex = m_gv.SelectedRow;
        if (vm.SelectedIndex >= 0)
        {
          m_gv.Columns[0].Editable = vm.CurrentLineTypeItem.PatternBoxEnabled;
        }
 
      };

      m_gv.SelectedRowsChanged += (sender, args) =>
      {
        if (!(DataContext is LinetypesViewModel vm))
          return;
        // SelectedRow is stored apart from SelectedIndex; the pattern box's KeyUp handler reloads
        // this row.
        vm.SelectedRow = m_gv.SelectedRow;

      };

      m_gv.CellEdited += (sender, args) =>
      {
        if (!(DataContext is LinetypesViewModel vm))
          return;
        
        // Names are compared case-insensitively. The edited row always matches itself, so a count
        // of at most one means no other row shares the name.
        var name = vm.LineTypeCollection[args.Row].Name.ToLowerInvariant();
        var isUnique = vm.LineTypeCollection.Count(c => c.Name.ToLowerInvariant() == name) <= 1;

        // The name must also be absent from the document's linetypes. This means leaving a row's
        // name unchanged still counts as a duplicate, because the document already holds that
        // name, and the edit is reverted to that same name.
        if (isUnique)
          isUnique = Document.Linetypes.Count(c => c.Name.ToLowerInvariant() == name) == 0;

        if (!isUnique)
        {
          // Restores the underlying linetype's name, then selects and scrolls to the first row
          // whose name matches the rejected one.
          vm.LineTypeCollection[args.Row].Name = vm.LineTypeCollection[args.Row].LineType.Name;
          m_gv.CancelEdit();
          for (int i = 0; i < vm.LineTypeCollection.Count; i++)
          {
            if (vm.LineTypeCollection[i].Name.ToLowerInvariant() != name)
              continue;
            m_gv.SelectRow(i);
            m_gv.ScrollToRow(i);
            break;
          }
        }
        else
        {
          
          // Only on macOS is the rename written here, wrapped in an undo record. On other
          // platforms the new name stays on the item.
          if (HostUtils.RunningOnOSX)
          {
            Document.UndoRecordingEnabled = true;
            var undoRecord = Document.BeginUndoRecord("RenameLinetype");
            var originalName = vm.LineTypeCollection[args.Row].LineType.Name;
            var linetype = Document.Linetypes.FindName(originalName);
            if (linetype == null) return;
            linetype.Name = vm.LineTypeCollection[args.Row].Name;
            linetype.CommitChanges();
            Document.Views.Redraw();
            // The record is ended only when BeginUndoRecord returned a nonzero serial number.
            if (undoRecord > 0)
              Document.EndUndoRecord(undoRecord);
          }
        }
      };


      var dc = new DrawableCell();
      dc.Paint += Dc_Paint;


      m_gv.Columns.Add(new GridColumn
      {
        DataCell = new TextBoxCell
        {
          Binding = Binding.Property<LineTypeItem, string>(r => r.Name)
        },
        Width = 100,
        Editable = true,
        HeaderText = Localization.LocalizeString("Name", 1783)
      });

      m_gv.Columns.Add(new GridColumn
      {
        DataCell = dc,
        Width = 400,
        Editable = false,
        HeaderText = Localization.LocalizeString("Pattern", 1784)
      });




      var patternBox = new Label { Text = $"{Localization.LocalizeString("Pattern", 1785)}", VerticalAlignment = VerticalAlignment.Center };
      var txtPattern = new TextBox();
      // The text box follows the view model's Pattern and is enabled only when the current item
      // allows pattern editing.
      txtPattern.BindDataContext(c => c.Text, (LinetypesViewModel m) => m.Pattern);
      txtPattern.BindDataContext(
        c => c.Enabled,
        (LinetypesViewModel m) => m.CurrentLineTypeItem.PatternBoxEnabled);

      txtPattern.KeyUp += (sender, e) =>
      {
        if (!(DataContext is LinetypesViewModel vm))
          return;
        // Reloading the selected row on every key makes the drawn pattern follow the typed text.
        m_gv.ReloadData(vm.SelectedRow);
        if (HostUtils.RunningOnOSX)
          vm.UpdateDocLinetypesOnMac();
        
      };

      var mRadioBtn = new RadioButton { Text = $"{Localization.LocalizeString("Millimeter", 1786)}" };
      mRadioBtn.BindDataContext(c => c.Checked, (LinetypesViewModel m) => m.PatternUseMm);

      // Grouped with the millimeter button. Only that button is bound, so checking inches sets
      // PatternUseMm to false.
      var inRadioBtn = new RadioButton(mRadioBtn) { Text = $"{Localization.LocalizeString("Inches", 1787)}" };

      var rdoLayout = new TableLayout { Spacing = new Size(5, 4), Padding = new Padding(0, 0, 1, 0) };
      rdoLayout.Rows.Add(new TableRow(new TableCell(patternBox), new TableCell(txtPattern) { ScaleWidth = true }));
      rdoLayout.Rows.Add(new TableRow(new TableCell(), new TableCell(inRadioBtn)));
      rdoLayout.Rows.Add(new TableRow(new TableCell(), new TableCell(mRadioBtn)));


      var scaleLabel = new Label { Text = $"{Localization.LocalizeString("Linetype scale:", 1788)}" };

      // The scale ranges from 0 to 100 in steps of 0.1. It shows three decimals and starts at 1
      // until the binding supplies LinetypeScaleValue.
      var stepper = new NumericStepper { MinValue = 0, MaxValue = 100, Increment = .1, DecimalPlaces = 3, Value = 1 };

      stepper.BindDataContext(c => c.Value, (LinetypesViewModel m) => m.LinetypeScaleValue);

      var scaleLayout = new TableLayout { Spacing = new Size(4, 4) };
      scaleLayout.Rows.Add(new TableRow(new TableCell(scaleLabel), new TableCell(stepper), new TableCell(null)));


      var addBtn = new Button { Text = $"{Localization.LocalizeString("Add", 1789)}" };

      addBtn.Command = ViewModel.AddCommand;
      // The handler selects the last row, which assumes the command appended the new item to the
      // end.
      addBtn.Click += (sender, args) =>
      {
        if (!(DataContext is LinetypesViewModel vm))
          return;
        m_gv.ReloadData(vm.LineTypeCollection.Count - 1);
        m_gv.SelectRow(vm.LineTypeCollection.Count - 1);
        m_gv.ScrollToRow(vm.LineTypeCollection.Count - 1);
      };

      var copyBtn = new Button { Text = $"{Localization.LocalizeString("Copy", 1811)}" };
      copyBtn.Command = ViewModel.CopyCommand;
      copyBtn.Click += (sender, args) =>
      {
        if (!(DataContext is LinetypesViewModel vm))
          return;
        m_gv.ReloadData(vm.LineTypeCollection.Count - 1);
        m_gv.SelectRow(vm.LineTypeCollection.Count - 1);
        m_gv.ScrollToRow(vm.LineTypeCollection.Count - 1);
      };
      // Copy needs a selected row.
      copyBtn.BindDataContext(c => c.Enabled, (LinetypesViewModel m) => m.SelectedIndex != -1);

      var deleteBtn = new Button { Text = $"{Localization.LocalizeString("Delete", 1790)}" };
      deleteBtn.Command = ViewModel.DeleteCommand;
      deleteBtn.BindDataContext(c => c.Enabled, (LinetypesViewModel m) => m.CanDelete);
      var importBtn = new Button { Text = $"{Localization.LocalizeString("Import...", 1791)}" };
      importBtn.Command = ViewModel.ImportCommand;

      var btnLayout = new TableLayout { Spacing = new Size(4, 4) };
      btnLayout.Rows.Add(new TableRow(new TableCell(addBtn), new TableCell(copyBtn), new TableCell(deleteBtn), new TableCell(importBtn), new TableCell(null, true)));


      var stackLayout = new StackLayout { Spacing = 15, Padding = new Padding(0, 11, 0, 10), HorizontalContentAlignment = HorizontalAlignment.Stretch, VerticalContentAlignment = VerticalAlignment.Stretch, Orientation = Orientation.Vertical };
      stackLayout.Items.Add(new StackLayoutItem(m_gv, false) { Expand = true, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch });
      stackLayout.Items.Add(new StackLayoutItem(rdoLayout, false) { Expand = false, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Bottom });
      stackLayout.Items.Add(new StackLayoutItem(scaleLayout, false) { Expand = false, VerticalAlignment = VerticalAlignment.Bottom });
      stackLayout.Items.Add(new StackLayoutItem(btnLayout, false));

      if (HostUtils.RunningOnOSX)
      {
        stackLayout.Height = 600;
      }

      Content = stackLayout;
    }

    /// <summary>
    /// Draws the pattern as alternating dashes and gaps along the cell's vertical middle. Only
    /// digits, commas and dots survive the filter, so a minus sign is dropped and "-0.5" is drawn
    /// as 0.5.
    /// </summary>
    void Dc_Paint(object sender, CellPaintEventArgs e)
    {
      if (!(e.Item is LineTypeItem lineType))
        return;
      Color foreColor = SystemColors.ControlText;
      if (e.CellState == CellStates.Selected && m_gv.HasFocus)
      {
        foreColor = SystemColors.HighlightText;
      }

      var g = e.Graphics;
      var clipRect = g.ClipBounds;
      // Device scale for pen width and offset; it falls back to 1 when the panel has no parent
      // window.
      var scale = ParentWindow?.LogicalPixelSize ?? 1.0f;
      const int leftOffset = 4;
      var offset = Convert.ToInt16(leftOffset * scale);
      var penWidth = Convert.ToInt16(1 * scale);
      // Drawing stops at this x-position, which is the right edge of the clip bounds less the
      // offset.
      var width = Convert.ToInt16(clipRect.X + clipRect.Width - offset);
      // Each pattern unit becomes 6 points' worth of pixels.
      var scaleVal = 6f * g.PixelsPerPoint;
      var baseLinePos = (int)(clipRect.Y + clipRect.Height / 2);
      var iterations = 0;

      var inputStr = Regex.Replace(lineType.Pattern, @"[^\d,.]", "");
      var strArray = inputStr.Split(',').ToList();
      var arrayLength = strArray.Count;
      int pos = Convert.ToInt16(clipRect.X + offset);

      // Patterns with fewer than two entries are drawn as one solid line.
      if (arrayLength <= 1)
      {
        g.DrawLine(new Pen(foreColor, (int)scale), new PointF(pos, baseLinePos), new PointF(width, baseLinePos));
        return;
      }

      // The pattern repeats until it reaches the right edge. The cap of 250 passes also ends the
      // loop when no entry parses and pos never advances.
      for (iterations = 0; iterations < 250; iterations++)
      {
        if (pos >= width)
          break;
        var max = arrayLength;
        for (var i = 0; i < max; i++)
        {
          if (pos >= width)
            break;
          if (double.TryParse(strArray[i].Trim(), out var addedLength))
          {
            // Inch values are multiplied by 25.4 so both unit modes share one scale.
            if (!lineType.IsMillimeter)
              addedLength *= 25.4;
            var length = scaleVal * addedLength;
            // A zero entry becomes a one-pixel dot. Any segment thinner than the pen is lengthened
            // by the pen width. For example, "0.5,0.25" in millimeters at 1 pixel per point gives
            // a 3-pixel dash and a 1-pixel gap.
            if (Math.Abs(addedLength) <= 0)
              length = 1;
            var curLength = (int)length;
            if ((int)length < penWidth)
              curLength += penWidth;
            if (curLength >= width)
              curLength = width;
            // Even-indexed entries are dashes and odd-indexed entries are gaps, which only advance
            // the position.
            if (i % 2 == 0)
              g.DrawLine(new Pen(foreColor, (int)scale), new PointF(pos, baseLinePos), new PointF(pos + curLength, baseLinePos));
            pos += curLength;
          }
        }
      }
    }

    /// <summary>
    /// The view model is refreshed only when the page becomes active. The method always reports
    /// success.
    /// </summary>
    public bool OnActivate(bool active)
    {
      if (active)
      {
        ViewModel?.OnActivate();
      }
      return true;
    }

    public bool OnApply()
    {
      // With no view model, applying counts as success.
      return ViewModel?.OnApply() ?? true;
     
    }

    public void OnCancel()
    {
      ViewModel.OnCancel();
    }

    /// <summary>
    /// The page does no command work of its own.
    /// </summary>
    public Result RunScript(RhinoDoc doc, RunMode mode)
    {
      return Result.Success;
    }

  }
}
