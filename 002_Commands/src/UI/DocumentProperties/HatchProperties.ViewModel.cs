using Eto.Forms;
using Eto.Drawing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Rhino;
using Rhino.UI;
using Rhino.Commands;
using System.Linq;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Runtime;
using Rhino.FileIO;
using OpenFileDialog = Eto.Forms.OpenFileDialog;

namespace Commands.UI.DocumentProperties
{
  /// <summary>
  /// View model for the hatch page of document properties. It mirrors the document's hatch pattern
  /// table in HatchCollection and writes additions and the model-space scale back only in OnApply.
  /// </summary>
  internal class HatchViewModel : ViewModel
  {
    bool m_can_delete;
    int m_selected_row;
    double m_model_space_hatch_scale;
    bool m_enable_hatch_scaling;
    bool m_can_rename;

    public List<HatchItem> DeletedItems { get; set; }

    public HatchViewModel(RhinoDoc doc, OptionsDialogPage page)
    {
      Page = page;
      HatchCollection = new ObservableCollection<HatchItem>();
      LoadViewModel(doc);
      DeleteCommand = new RelayCommand<object>((obj) => DeleteButtonCommand());
      ImportCommand = new RelayCommand<object>((obj) => ImportButtonCommand());
      RenameCommand = new RelayCommand<object>((obj) => RenameButtonCommand());
    }

    /// <summary>
    /// Static, so the last constructed view model's page decides which window every instance uses
    /// as its parent.
    /// </summary>
    static OptionsDialogPage Page { get; set; }
    
    private static Window ParentWindow
    {
      get
      {
        // Looked up on each access so that dialogs are parented to the properties window that
        // holds this page.
        var dialog = RhinoEtoApp.DocumentPropertiesWindowForPage(Page);
        return dialog;
      }
    }

    void LoadViewModel(RhinoDoc doc)
    {
      // Reloading is skipped when the same document is active again, which keeps unapplied imports
      // and renames across page activations. A new document discards them and starts DeletedItems
      // empty.
      if (Document?.RuntimeSerialNumber == doc.RuntimeSerialNumber) return;
      Document = doc;
      DeletedItems = new List<HatchItem>();
      LoadHatchCollection();
    }

    /// <summary> Determines if user can edit the hatch property that is currently selected
    ///   in the list box.</summary>
    public bool CanRename
    {
      get
      {
        // SelectedRow is -1 when nothing is selected. It must be checked before indexing
        // HatchCollection below.
        if (SelectedRow < 0)
        {
          m_can_rename = false;
          return m_can_rename;
        }
        if (HatchCollection.Count == 0)
        {
          m_can_rename = false;
          return m_can_rename;
        }
        // A pattern in use by any hatch object cannot be renamed, whatever the item itself allows.
        if (IsHatchInUse())
        {
          m_can_rename = false;
          return m_can_rename;
        }
        m_can_rename = HatchCollection[SelectedRow].CanRename;
        return m_can_rename;
      }
      set
      {
        // The item is updated only when the new value differs from the last computed one.
        if (SetProperty(value, ref m_can_rename))
        {
          HatchCollection[SelectedRow].CanRename = value;
        }
      }
    }

    /// <summary> Determines if user can delete the hatch that is currently selected
    ///   in the list box.</summary>
    public bool CanDelete
    {
      get
      {
        if (SelectedRow < 0)
        {
          m_can_delete = false;
          return m_can_delete;
        }
        if (HatchCollection.Count == 0)
        {
          m_can_delete = false;
          return m_can_delete;
        }
        // The item's own rule comes first: references, system components, locked names and the
        // nine default names.
        if (!HatchCollection[SelectedRow].CanDelete)
        {
          m_can_delete = false;
          return m_can_delete;
        }
        if (IsHatchInUse())
        {
          m_can_delete = false;
          return m_can_delete;
        }
        // If we get through all the checks nothing is stopping us from deleting. 
        m_can_delete = true;
        return m_can_delete;
      }
      set
      {
        if (SetProperty(value, ref m_can_delete))
        {
          HatchCollection[SelectedRow].CanDelete = value;
        }
      }
    }

    /// <summary> Determines if we can scale hatches to show view</summary>
    public bool EnableHatchScaling
    {
      get { return m_enable_hatch_scaling; }
      set
      {
        if (SetProperty(value, ref m_enable_hatch_scaling))
        {
          RaisePropertyChanged(nameof(EnableHatchScaling));
        }
      }
    }

    /// <summary> Determines how large a hatch pattern appears in model space </summary>
    public double ModelSpaceHatchScale
    {
      get { return m_model_space_hatch_scale; }
      set
      {
        if (SetProperty(value, ref m_model_space_hatch_scale))
        {
          RaisePropertyChanged(nameof(ModelSpaceHatchScale));
        }
      }
    }

    /// <summary> Determines the location in the list of the item the user has currently
    ///   selected. If no item is selected it is -1 </summary>
    public int SelectedRow
    {
      get { return m_selected_row; }
      set
      {
        if (SetProperty(value, ref m_selected_row))
        {
          // Both flags depend on the selected row, so the bound buttons must re-query them
          // whenever the selection changes.
          RaisePropertyChanged(nameof(CanDelete));
          RaisePropertyChanged(nameof(CanRename));
        }
      }
    }

    private RhinoDoc Document { get; set; }

    public ObservableCollection<HatchItem> HatchCollection { get; set; }

    /// <summary> Determines if any objects are using the currently selected hatch. </summary>
    private bool IsHatchInUse()
    {
      // This scans every hatch object in the document on each query, so its cost grows with the
      // number of hatches.
      RhinoObject[] hatch_objects = Document.Objects.FindByObjectType(ObjectType.Hatch);
      foreach (RhinoObject obj in hatch_objects)
      {
        if (obj.Geometry is Hatch hatch)
        {
          HatchItem matching_hatch = HatchCollection.FirstOrDefault(c => c.HatchPattern.Index == hatch.PatternIndex);
          // A match is counted only when the object's pattern index is also in the collection.
          // Imported items not yet applied can share an index with a document pattern.
          if ((matching_hatch != null) && (hatch.PatternIndex == HatchCollection[SelectedRow].HatchPattern.Index))
          {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Adds any of the nine default patterns that is missing, looked up by name. A renamed default
    /// is added again under its default name.
    /// </summary>
    private void AddDefaultHatchesToHatchTable()
    {
      HatchPattern pattern = Document.HatchPatterns.FindName(HatchPattern.Defaults.Solid.Name);
      if (pattern == null)
      {
        Document.HatchPatterns.Add((HatchPattern.Defaults.Solid));
      }
      pattern = Document.HatchPatterns.FindName(HatchPattern.Defaults.Hatch1.Name);
      if (pattern == null)
      {
        Document.HatchPatterns.Add((HatchPattern.Defaults.Hatch1));
      }
      pattern = Document.HatchPatterns.FindName(HatchPattern.Defaults.Hatch2.Name);
      if (pattern == null)
      {
        Document.HatchPatterns.Add((HatchPattern.Defaults.Hatch2));
      }
      pattern = Document.HatchPatterns.FindName(HatchPattern.Defaults.Hatch3.Name);
      if (pattern == null)
      {
        Document.HatchPatterns.Add((HatchPattern.Defaults.Hatch3));
      }
      pattern = Document.HatchPatterns.FindName(HatchPattern.Defaults.Dash.Name);
      if (pattern == null)
      {
        Document.HatchPatterns.Add((HatchPattern.Defaults.Dash));
      }
      pattern = Document.HatchPatterns.FindName(HatchPattern.Defaults.Grid.Name);
      if (pattern == null)
      {
        Document.HatchPatterns.Add((HatchPattern.Defaults.Grid));
      }
      pattern = Document.HatchPatterns.FindName(HatchPattern.Defaults.Grid60.Name);
      if (pattern == null)
      {
        Document.HatchPatterns.Add((HatchPattern.Defaults.Grid60));
      }
      pattern = Document.HatchPatterns.FindName(HatchPattern.Defaults.Plus.Name);
      if (pattern == null)
      {
        Document.HatchPatterns.Add((HatchPattern.Defaults.Plus));
      }
      pattern = Document.HatchPatterns.FindName(HatchPattern.Defaults.Squares.Name);
      if (pattern == null)
      {
        Document.HatchPatterns.Add((HatchPattern.Defaults.Squares));
      }
    }

    void LoadHatchCollection()
    {
      HatchCollection = new ObservableCollection<HatchItem>();
      // Defaults are restored before listing, so the collection always shows them even if they
      // were deleted earlier.
      AddDefaultHatchesToHatchTable();
      foreach (HatchPattern pattern in Document.HatchPatterns)
      {
        // These flags are nominal, because HatchItem's getters recompute both flags from the
        // pattern.
        HatchCollection.Add(new HatchItem { HatchPattern = pattern, Name = pattern.Name, CanDelete = true, CanRename = true });
      }
      // Raises a property change only when the document value differs from the field.
      ModelSpaceHatchScale = Document.ModelSpaceHatchScale;
    }

    /// <summary> If the user tries to import a hatch pattern with the same name as a hatch pattern
    ///   that is already in the document, this message box pops up.</summary>
    private static int ImportHatchNameConflictDialog(HatchItem newHatch, HatchItem oldHatch)
    {
      //The dialog box will pop up very soon and we want it to pop up on the correct monitor
      //So parent the window to the Document properties window
      var dlg = new Eto.Forms.Dialog { Padding = new Padding(2, 2), Title = Localization.LocalizeString("Import Hatch Patterns", 1814) };
      string documentPatternLabel = Localization.LocalizeString("Document Hatch Pattern", 1815);
      string importedPatternLabel = Localization.LocalizeString("Imported Hatch Pattern", 1816);
      string replacePrompt = Localization.LocalizeString("A hatch pattern named " + oldHatch.Name + " already exists.\nDo you want to replace it with a new definition?", 1858);
      // Build the prompt line (long text & wrapped)
      var prompt = new StackLayout { Orientation = Orientation.Vertical, Items = { new Label { Text = replacePrompt } } };
      var textstack = new StackLayout { Orientation = Orientation.Vertical, Items = { prompt }, HorizontalContentAlignment = HorizontalAlignment.Left, Padding = new Padding(6, 4, 0, 6) };
      var stack = new StackLayout { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Center, Spacing = 4, Padding = new Padding(4, 4, 4, 0) };
      // Visualization of preexisting and incoming hatch pattern
      Size size = new Size(406, 70);
      var panel_2d_1 = new Eto.Forms.Panel { Size = size};
      var hatch1 = new DrawHatchPattern(oldHatch.HatchPattern);
      panel_2d_1.Content = hatch1;
      var panel_2d2 = new Eto.Forms.Panel { Size = size};
      var hatch2 = new DrawHatchPattern(newHatch.HatchPattern) { Size = size };
      panel_2d2.Content = hatch2;
      stack.Items.Add(documentPatternLabel + " " + oldHatch.Name);
      stack.Items.Add(panel_2d_1);
      stack.Items.Add(importedPatternLabel + " " + newHatch.Name);
      stack.Items.Add(panel_2d2);
      int btnselection = 0;
      var yesbutton = new Eto.Forms.Button { Text = Localization.LocalizeString("Yes", 1820) };
      yesbutton.Click += (sender, args) => {
      btnselection = 1;
      dlg.Close();
    };
      var yestoallbutton = new Eto.Forms.Button { Text = Localization.LocalizeString("Yes to All", 1821) };
      yestoallbutton.Click += (sender, args) => {
      btnselection = 2;
      dlg.Close();
    };
      var nobutton = new Eto.Forms.Button { Text = Localization.LocalizeString("No", 1822) };
      nobutton.Click += (sender, args) => {
      btnselection = 3;
      dlg.Close();
    };
      var notoallbutton = new Eto.Forms.Button { Text = Localization.LocalizeString("No to All", 1823) };
      notoallbutton.Click += (sender, args) => {
      btnselection = 4;
      dlg.Close();
    };
      var cancelbutton = new Eto.Forms.Button { Text = Localization.LocalizeString("Cancel", 1824) };
      cancelbutton.Click += (sender, args) => {
      btnselection = 0;
      dlg.Close();
    };
      var buttonstack = new StackLayout { Orientation = Orientation.Horizontal, Spacing = 4 };
      buttonstack.Items.Add(yesbutton);
      buttonstack.Items.Add(yestoallbutton);
      buttonstack.Items.Add(nobutton);
      buttonstack.Items.Add(notoallbutton);
      buttonstack.Items.Add(cancelbutton);
      stack.Items.Add(buttonstack);
      var layout = new StackLayout { Orientation = Orientation.Vertical, Items = { textstack, stack }, Spacing = 4, Padding = new Padding(4, 4) };
      // Layout the dialog
      dlg.Content = layout;
      // Modal: the method blocks until a button closes the dialog, and btnselection holds the
      // choice.
      dlg.ShowModal(ParentWindow);
      return btnselection;
    }

    private HatchItem CreateHatchItem(HatchPattern h)
    {
      HatchItem item = new HatchItem();
      item.Name = h.Name;
      item.HatchPattern = h;
      item.CanDelete = true;
      // Reference patterns come from linked data and cannot be deleted. System components can be
      // neither deleted nor renamed.
      if (h.IsReference || h.IsSystemComponent)
      {
        item.CanDelete = false;
      }
      item.CanRename = !h.IsSystemComponent;
      return item;
    }

    #region UI button handlers

    public System.Windows.Input.ICommand RenameCommand { get; set; }
    public System.Windows.Input.ICommand DeleteCommand { get; set; }
    public System.Windows.Input.ICommand ImportCommand { get; set; }

    private void DeleteButtonCommand()
    {
      // First find which hatch we are talking about in the hatch pattern table
      // Then make sure it is not currently being used by any hatch objects
      HatchItem hatch_item = HatchCollection[SelectedRow];
      HatchPattern hatchdef = null;
      // Matches by reference equality with the item's pattern object. If nothing matches, hatchdef
      // stays null.
      foreach (HatchPattern pattern in Document.HatchPatterns)
      {
        if (pattern == hatch_item.HatchPattern)
        {
          hatchdef = pattern;
        }
      }
      RhinoObject[] hatch_objects = Document.Objects.FindByObjectType(ObjectType.Hatch);
      foreach (RhinoObject obj in hatch_objects)
      {
        if (obj.Geometry is Hatch hatch)
        {
          // Deletion silently does nothing when any hatch object still uses this pattern index.
          if (hatch.PatternIndex == hatch_item.HatchPattern.Index)
          {
            return;
          }
        }
      }
      // Unlike imports, a deletion takes effect in the document immediately rather than waiting
      // for Apply.
      HatchCollection.Remove(hatch_item);
      Document.HatchPatterns.Delete(hatchdef);
    }

    /// <summary> This is the function for importing a hatch pattern that is called
    ///   when the user clicks the "Import" button.</summary>
    private void ImportButtonCommand()
    {
      try
      {
        OpenFileDialog openDialog = new OpenFileDialog();
        openDialog.MultiSelect = false;
        openDialog.Title = Localization.LocalizeString("Import Hatch Pattern", 1825);
        openDialog.Filters.Add(new FileFilter { Name = Localization.LocalizeString("Rhino 3D Models (*.3dm)", 1793), Extensions = new[] { Localization.LocalizeString("*.3dm", 1794) } });
        openDialog.Filters.Add(new FileFilter { Name = Localization.LocalizeString("Hatch Pattern Files (*.pat)", 1826), Extensions = new[] { Localization.LocalizeString("*.pat", 1827) } });
        openDialog.Filters.Add(new FileFilter { Name = Localization.LocalizeString("Supported Files (*.*)", 1798), Extensions = new[] { Localization.LocalizeString("*.pat", 1828), Localization.LocalizeString("*.3dm", 1801) } });
        // Index 2 selects the combined .pat/.3dm filter by default.
        openDialog.CurrentFilterIndex = 2;
        var result = openDialog.ShowDialog(ParentWindow);
        if (result != DialogResult.Ok)
        {
          return;
        }
        if (!openDialog.Filenames.Any())
        {
          return;
        }
        if (!System.IO.File.Exists(openDialog.FileName))
        {
          return;
        }
        // A null result means no patterns were read. It is reported to the user, and nothing is
        // imported.
        HatchPattern[] hatches_in_import_doc = HatchPattern.ReadFromFile(openDialog.FileName, true);
        if (hatches_in_import_doc==null)
        {
          string rhino = Localization.LocalizeString("Rhino", 1802);
          string hatchpatterns = Localization.LocalizeString("Hatch patterns", 1829);
          string title = $"{rhino} {RhinoApp.Version.Major} {hatchpatterns}";
          string nohatch = Localization.LocalizeString($"No hatch patterns found in \"{openDialog.FileName}\"", 1859);
          Dialogs.ShowMessage(nohatch, title, ShowMessageButton.OK, ShowMessageIcon.Warning);
          return;
      }
        var import = new HatchImportUi(hatches_in_import_doc);
        var ok = import.ShowModal(ParentWindow);
        // If the user cancels the selection dialog, nothing changes.
        if (ok != Result.Success) return;
        // Check the UI results and push certain hatch items into the import collection
        // If we have a conflict post a message box /w y/n, apply only when y
        List<HatchItem> import_hatches = new List<HatchItem>();
        List<HatchItem> overwritten_hatches = new List<HatchItem>();
        // Set when the user chooses to overwrite all remaining conflicts
        bool overwrite_permanently = false;
        // Set when the user chooses to skip all remaining conflicts
        bool skip_permanently = false;
        foreach (HatchImport hatch_import in import.HatchCollection)
        {
          if (hatch_import.Selected)
          {
            HatchItem hatch_item_coming_in = CreateHatchItem(hatch_import.HatchPattern);
            int yes_to_replace = 0;
            // Names are compared case-insensitively and culture-invariantly, so "Grid" and "grid"
            // clash.
            HatchItem hatch_item_in_doc = HatchCollection.FirstOrDefault(c => string.Equals(c.HatchPattern.Name, hatch_import.HatchPattern.Name, StringComparison.InvariantCultureIgnoreCase));
            if (overwrite_permanently == false && (HatchCollection.Any(c => string.Equals(c.HatchPattern.Name, hatch_import.HatchPattern.Name, StringComparison.InvariantCultureIgnoreCase))))
            {
              yes_to_replace = skip_permanently ? 3 : ImportHatchNameConflictDialog(hatch_item_coming_in, hatch_item_in_doc);
              if (yes_to_replace==4)
              {
                skip_permanently = true;
                yes_to_replace = 3;
              }
              if (yes_to_replace==0)
              {
                // A cancel on any conflict abandons the whole import, including items already
                // accepted earlier in this loop, because the collection is updated only after the
                // loop.
                return;
              }
              if (yes_to_replace==2)
              {
                overwrite_permanently = true;
              }
            }
            // Answering No (3) skips only this pattern. Items with no clash are always taken.
            if (overwrite_permanently || yes_to_replace == 1 || hatch_item_in_doc==null)
            {
              // If we are overriding an old hatch pattern
              if (hatch_item_in_doc != null && (hatch_item_in_doc.HatchPattern.IsSystemComponent == false))
              {
                import_hatches.Add(hatch_item_coming_in);
                overwritten_hatches.Add(hatch_item_in_doc);
              }
              // If we are renaming the hatch pattern
              else
              {
                // Original hatch pattern is a SystemComponent (cannot be overridden)
                // And we need to give this foreign hatch pattern an acceptable name
                if (hatch_item_in_doc != null)
                {
                  string name_new = hatch_item_in_doc.Name;
                  // The suffix counts existing names that contain the base name. For example,
                  // "Solid" with "Solid" and "Solid 02" present gives "Solid 03". Counting by
                  // substring can produce a suffix greater than expected.
                  int incrementer = HatchCollection.Count(c => c.Name.Contains(name_new))+ 1;
                  string name_new_new = name_new + " " + incrementer.ToString().PadLeft(2, '0');
                  hatch_item_coming_in.Name = name_new_new;
                  hatch_item_coming_in.HatchPattern.Name = name_new_new;
                }
                import_hatches.Add(hatch_item_coming_in);
              }
            }
          }
        }
        // Remove all of the overwritten hatches from the HatchCollection
        foreach(HatchItem h in overwritten_hatches)
        {
          HatchCollection.Remove(h);
        }
        // Add the all of the imports into the HatchCollection
        foreach (HatchItem h in import_hatches)
        {
          HatchCollection.Add(h);
          // Selects the last added item, so the newest import ends up highlighted.
          SelectedRow = HatchCollection.Count - 1;
          RaisePropertyChanged("SelectedRow");
        }
      }
      catch (Exception ex)
      {
        HostUtils.DebugString("Exception caught during hatch import");
        HostUtils.ExceptionReport(ex);
      }
    }

    private void RenameButtonCommand()
    {
      string title = Localization.LocalizeString("Rename", 1831);
      string name = HatchCollection[SelectedRow].Name;
      bool accepted;
      string newName;
      // Returns false when the user cancels the edit box.
      accepted = Dialogs.ShowEditBox(title, string.Empty, name, false, out newName);
      if (!accepted)
      {
        return;
      }
      if (newName == name)
      {
        return;
      }
      HatchPattern hatchPattern = HatchCollection[SelectedRow].HatchPattern;
      // The item's pattern name changes at once, before the document entry is found by Id.
      HatchCollection[SelectedRow].Name = newName;
      HatchCollection[SelectedRow].HatchPattern.Name = newName;
      if (!(hatchPattern == null))
      {
        for (int i = 0; i < Document.HatchPatterns.Count; i++)
        {
          // Matches by Id rather than index, then swaps in the document's pattern instance.
          if (!(Document.HatchPatterns[i].Id != hatchPattern.Id))
          {
            Document.HatchPatterns[i].Name = newName;
            HatchCollection[SelectedRow].HatchPattern = Document.HatchPatterns[i];
            return;
          }
        }
      }
      return;
    }

    /// <summary>Gives the code to execute for activation.</summary>
    public void OnActivate()
    {
      LoadViewModel(RhinoDoc.ActiveDoc);
    }

    /// <summary>Gives the code to execute for apply.</summary>
    public bool OnApply()
    {
      foreach (HatchItem item in HatchCollection)
      {
        // Patterns whose name is not in the document are added. Imported replacements that keep an
        // existing name overwrite the document pattern of that name.
        HatchPattern hatch = Document.HatchPatterns.FindName(item.HatchPattern.Name);
        if (hatch == null)
        {
          Document.HatchPatterns.Add(item.HatchPattern);
        }
        else if (hatch.Id != item.HatchPattern.Id)
        {
          Document.HatchPatterns.Modify(item.HatchPattern, hatch.Index, true);
        }
      }
      AddDefaultHatchesToHatchTable();
      // The scale is written only while scaling is enabled. Otherwise an edited
      // ModelSpaceHatchScale is discarded.
      if (m_enable_hatch_scaling)
      {
        Document.ModelSpaceHatchScale = m_model_space_hatch_scale;
        Document.Views.Redraw();
      }
      return true;
    }

    /// <summary>Gives the code to execute for closing.</summary>
    public void OnCancel()
    {
      return;
    }

    /// <summary>Gives the entry for script.</summary>
    public Result RunScript(RhinoDoc doc, RunMode mode)
    {
      return Result.Success;
    }
    #endregion
  }
}
