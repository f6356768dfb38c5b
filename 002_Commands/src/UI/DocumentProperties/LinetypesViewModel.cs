/*
 * Backs the linetypes page of the document properties dialog. It mirrors the document's linetype
 * table in an observable list of LineTypeItem rows that the view binds to, and lets the user add,
 * copy, delete, import and re-pattern linetypes. Pattern text is edited as comma-separated lengths
 * shown in millimetres or inches, and is turned into signed segment arrays only when it is written
 * to the document. On macOS each edit is written to the document at once inside its own undo
 * record. Elsewhere, edits, deletions and object or layer resets are queued in the item flags and
 * the DeletedItems, ObjectsToResetLinetype and LayersToResetLinetype lists, and OnApply writes
 * them in one pass.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Runtime;
using OpenFileDialog = Eto.Forms.OpenFileDialog;


namespace Commands.UI.DocumentProperties
{
  class LinetypesViewModel : ViewModel
  {
    /// <summary>
    /// Millimetres per inch. Patterns are multiplied by it to go from inches to millimetres and
    /// divided by it for the reverse.
    /// </summary>
    const double ONE_INCH_TO_MM = 25.4;

    /// <summary>
    /// The commands are wired before LoadLinetypes fills the collection and sets Document. Page is
    /// kept so dialogs can later find their parent window.
    /// </summary>
    public LinetypesViewModel(RhinoDoc doc, OptionsDialogPage page)
    {
      Page = page;

      AddCommand = new RelayCommand<Object>(obj => AddButtonCommand());
      CopyCommand = new RelayCommand<Object>(obj => CopyButtonCommand());
      DeleteCommand = new RelayCommand<Object>(obj => DeleteButtonCommand());
      ImportCommand = new RelayCommand<Object>(obj => ImportButtonCommand());

      LoadLinetypes(doc);
    }

    /// <summary>
    /// Rows removed from the list whose linetypes exist in the document. DeleteLinetype deletes
    /// them from the table on apply; on macOS, DeleteButtonCommand deletes them at once.
    /// </summary>
    public List<LineTypeItem> DeletedItems { get; set; }
    /// <summary>
    /// Objects and layers that used a deleted linetype; their linetype index is set to -1 before
    /// the deletion. These lists are created lazily, so they stay null until a delete is confirmed.
    /// </summary>
    public List<RhinoObject> ObjectsToResetLinetype { get; set; }
    public List<Layer> LayersToResetLinetype { get; set; }

    readonly string m_title_str = Localization.LocalizeString("Model References Linetype", 1832);
    readonly string m_str_delete_linetype = Localization.LocalizeString("Do you want to delete the linetype?", 1833);

    #region CanDelete
    bool m_can_delete;
    /// <summary>
    /// Recomputed on each read from the selected row. It is false with no selection, for system and
    /// reference linetypes, and for rows below index 6 whose index is locked; every other row can
    /// be deleted. The result is cached in m_can_delete so the setter's SetProperty compares
    /// against it.
    /// </summary>
    public bool CanDelete
    {
      get
      {
        if (SelectedIndex < 0)
        {
          m_can_delete = false;
          return false;
        }
        if (LineTypeCollection[SelectedIndex].LineType.IsSystemComponent)
        {
          m_can_delete = false;
          return false;
        }
        if (LineTypeCollection[SelectedIndex].LineType.IsReference)
        {
          m_can_delete = false;
          return false;
        }
        if (LineTypeCollection[SelectedIndex].LineTypeIndex < 6)
        {
          if (LineTypeCollection[SelectedIndex].LineType.IndexIsLocked == false)
          {
            m_can_delete = true;
            return true;
          }
          m_can_delete = false;
          return false;
        }

        m_can_delete = true;
        return true;
      }
      set
      {
        // A change is copied to the selected row, so the setter needs a valid SelectedIndex.
        if (SetProperty(value, ref m_can_delete))
        {
          LineTypeCollection[SelectedIndex].CanDelete = value;
        }
      }
    }
    #endregion

    #region CurrentLineTypeItem
    LineTypeItem m_current_line_type_item;
    public LineTypeItem CurrentLineTypeItem
    {
      get { return m_current_line_type_item; }
      set
      {
        // With no selection, a blank placeholder item with the pattern box disabled is stored
        // instead of the passed value.
        if (SelectedIndex < 0)
        {
          m_current_line_type_item = new LineTypeItem {PatternBoxEnabled = false, CanDelete = false};
          RaisePropertyChanged("CanDelete");
          return;
        }

        // The passed value is stored and then replaced by the selected row's item, so the property
        // always ends on the row at SelectedIndex. CanDelete is re-announced only when the two
        // differ.
        m_current_line_type_item = value;
        if (SetProperty(LineTypeCollection[SelectedIndex], ref m_current_line_type_item))
        {
          RaisePropertyChanged("CanDelete");
        }
      }
    }
    #endregion

    #region Document
    RhinoDoc Document { get; set; }
    #endregion

    #region LineTypeCollection
    public ObservableCollection<LineTypeItem> LineTypeCollection { get; set; }
    #endregion

    #region LinetypeScaleValue
    double m_linetypescale;
    public double LinetypeScaleValue
    {
      get { return m_linetypescale; }
      set
      {
        m_linetypescale = value;

        #region MM_IN
        // On macOS a changed scale goes to the document at once, in its own undo record; on other
        // platforms OnApply copies LinetypeScaleValue to the document. UiUpdate is false while
        // LoadLinetypes reads the scale from the document, so loading does not write it back.
        if (HostUtils.RunningOnOSX)
        {
          if (!UiUpdate)
            return;
          Document.UndoRecordingEnabled = true;
          uint undoRecordSN = Document.BeginUndoRecord("EditLinetypeScale");
          Document.Linetypes.LinetypeScale = m_linetypescale;
          Document.Views.Redraw();
          if (undoRecordSN > 0)
            Document.EndUndoRecord(undoRecordSN);
        }
        #endregion
      }
    }
    #endregion

    #region UiUpdate
    /// <summary>
    /// Set false by LoadLinetypes while it loads and true afterwards.
    /// </summary>
    public bool UiUpdate { get; set; }
    #endregion

    #region Pattern
    /// <summary>
    /// Returns an item's pattern as two-decimal millimetre values joined by ", ", or an empty
    /// string for reference and system linetypes. The regex keeps only digits, commas and dots, so
    /// spaces, letters and minus signs are dropped. Example: an inch item showing "0.50, 0.25"
    /// gives "12.70, 6.35". If no value parses, OriginalPattern is returned, and "1.0" if that is
    /// empty too.
    /// </summary>
    private static string GetPatternInMm(LineTypeItem lt)
    {
      if (lt.LineType.IsReference || lt.LineType.IsSystemComponent)
        return string.Empty;

      string temp_pattern = Regex.Replace(lt.Pattern, @"[^\d,.]", "");
      string[] small_str_array = temp_pattern.Split(',');

      string string_result = string.Empty;

      foreach (string num in small_str_array)
      {
        double temp_num;
        if (double.TryParse(num, out temp_num))
        {
          if (!lt.IsMillimeter)
          {
            string_result += string.Format("{0:F2}, ", temp_num * (ONE_INCH_TO_MM));
          }
          else
          {
            string_result += string.Format("{0:F2}, ", temp_num);
          }
        }
      }

      // Trims the trailing ", " left by the loop.
      string_result = string_result.Length > 2 ? string_result.Substring(0, string_result.Length - 2) : lt.OriginalPattern;

      if (string.IsNullOrEmpty(string_result))
      {
        string_result = "1.0";
      }

      return string_result;
    }

    /// <summary>
    /// Writes the pattern of each collection row to the document linetype of the same name. Rows
    /// are matched by Name with an exact, case-sensitive comparison, and document linetypes without
    /// a row are left unchanged.
    /// </summary>
    public void UpdateDocLinetypesOnMac()
    {
      foreach (Linetype dlt in Document.Linetypes)
      {
        LineTypeItem lti = LineTypeCollection.FirstOrDefault(c => c.Name == dlt.Name);

        if (lti != null)
        {
          UpdateDocumentLinetypePattern(dlt, lti);
        }
      }
    }
    /// <summary>
    /// Turns the item's pattern into segment lengths and writes them to the given document
    /// linetype. Example: "12.70, 6.35, 2.00" becomes [12.7, -6.35, 2.0]; odd positions are negated
    /// because the stripped text carries no signs. CommitChanges and the redraw run only when
    /// SetSegments reports success, and on macOS the change is wrapped in an undo record.
    /// </summary>
    private void UpdateDocumentLinetypePattern(Linetype documentLinetype, LineTypeItem lti)
    {
      string temp_pattern = GetPatternInMm(lti);
      temp_pattern = Regex.Replace(temp_pattern, @"[^\d,.]", "");
      string[] small_str_array = temp_pattern.Split(',');
      // Each piece must parse as a number; double.Parse throws otherwise, for example on an empty
      // piece.
      double[] double_array = small_str_array.Select(double.Parse).ToArray();

      for (int i = 0; i < double_array.Length; i++)
      {
        if (i % 2 != 0)
        {
          double_array[i] = double_array[i] * -1;
        }
      }

      uint undorecord_sn = 0;
      if (HostUtils.RunningOnOSX)
      {
        Document.UndoRecordingEnabled = true;
        undorecord_sn = Document.BeginUndoRecord("EditLinetype");
      }

      bool rc = documentLinetype.SetSegments(double_array);
      if (rc == true)
      {
        documentLinetype.CommitChanges();
        Document.Views.Redraw();
      }

      if (HostUtils.RunningOnOSX)
      {
        if (undorecord_sn > 0)
          Document.EndUndoRecord(undorecord_sn);
      }

    }

    /// <summary>
    /// Rewrites the shown pattern of every editable row in the chosen unit. Switching to inches
    /// divides by 25.4 with four decimals and sets ConvertRequired, so a later switch back to
    /// millimetres multiplies by 25.4: "12.70" becomes "0.5000" and then "12.70" again. Rows
    /// without ConvertRequired keep their values when millimetres are chosen. IsMillimeter records
    /// the unit the text now holds, which GetPatternInMm reads.
    /// </summary>
    private void ParsePatternString(bool useMm)
    {
      foreach (LineTypeItem lti in LineTypeCollection)
      {
        if (!lti.LineType.IsReference && !lti.LineType.IsSystemComponent)
        {
          string temp_str = Regex.Replace(lti.Pattern, @"[^\d,.]", "");
          string[] small_str_array = temp_str.Split(',');
          string string_result = string.Empty;

          bool convert_required = false;

          foreach (string num in small_str_array)
          {
            double temp_num;
            if (double.TryParse(num, out temp_num))
            {
              if (useMm == true)
              {
                if (lti.ConvertRequired == true)
                {
                  string_result += string.Format("{0:F2}, ", temp_num * (ONE_INCH_TO_MM));
                  lti.IsMillimeter = true;
                }
                else
                {
                  string_result += string.Format("{0:F2}, ", temp_num);
                  lti.IsMillimeter = true;
                }
              }
              else
              {
                string_result += string.Format("{0:F4}, ", temp_num / (ONE_INCH_TO_MM));
                convert_required = true;
                lti.IsMillimeter = false;
              }
            }
          }

          lti.ConvertRequired = convert_required;
          // Removes the trailing ", " left by the loop.
          string_result = string_result.Substring(0, string_result.Length - 2);

          lti.Pattern = string_result;
        }
      }
    }

    bool m_pattern_use_mm = true;
    string m_pattern;
    /// <summary>
    /// Converts every row before storing the flag, then announces Pattern and SelectedIndex so the
    /// shown text is reread.
    /// </summary>
    public bool PatternUseMm
    {
      get
      {
        return m_pattern_use_mm;
      }
      set
      {
        ParsePatternString(value);
        SetProperty(value, ref m_pattern_use_mm);
        RaisePropertyChanged("Pattern");
        RaisePropertyChanged("SelectedIndex");
      }
    }
    /// <summary>
    /// Reads and writes the selected row's pattern, with m_pattern kept as a copy. With no
    /// selection it reads as empty and ignores writes.
    /// </summary>
    public string Pattern
    {
      get
      {
        if (SelectedIndex < 0)
          return string.Empty;

        m_pattern = LineTypeCollection[SelectedIndex].Pattern;
        return m_pattern;
      }
      set
      {
        if (SelectedIndex < 0)
          return;

        SetProperty(value, ref m_pattern);
        LineTypeCollection[SelectedIndex].Pattern = value;
      }
    }
    #endregion

    #region SelectedIndex
    int m_selected_index;

    int m_selected_row;
    /// <summary>
    /// Ignored while SelectedIndex is negative; a change re-announces SelectedIndex so the view
    /// reselects. AddButtonCommand and CopyButtonCommand set it to the last row after appending.
    /// </summary>
    public int SelectedRow
    {
      get { return m_selected_row; }
      set
      {
        if (SelectedIndex < 0)
          return;

        if (SetProperty(value, ref m_selected_row))
        {
          RaisePropertyChanged("SelectedIndex");
        }
      }
    }
    /// <summary>
    /// The value is stored without a range check and then used to index LineTypeCollection, so it
    /// must be -1 or a valid row index.
    /// </summary>
    public int SelectedIndex
    {
      get
      {
        return m_selected_index;
      }
      set
      {
        SetProperty(value, ref m_selected_index);
        // Any valid row, including the first, updates the current item and cached pattern.
        if (SelectedIndex >= 0)
        {
          SetProperty(LineTypeCollection[value], ref m_current_line_type_item);
          SetProperty(LineTypeCollection[value].Pattern, ref m_pattern);
        }

        RaisePropertyChanged("CurrentLineTypeItem");
        RaisePropertyChanged("Pattern");
        RaisePropertyChanged("CanDelete");
      }
    }
    #endregion

    #region MyRegion
    /// <summary>
    /// The window that hosts Page, used as the owner of the modal dialogs.
    /// </summary>
    Window ParentWindow { get { return RhinoEtoApp.DocumentPropertiesWindowForPage(Page); } }
    OptionsDialogPage Page { get; }

    /// <summary>
    /// Returns 1 for Yes, 2 for Yes to All, 3 for No and 4 for No to All; Cancel and closing the
    /// window return 0, which the import treats as cancel.
    /// </summary>
    int ImportLinetypeNameConflictDialog(LineTypeItem newLti, LineTypeItem oldLti)
    {
      var dlg = new Dialog();
      dlg.Padding = new Padding(2, 2);
      dlg.Title = Localization.LocalizeString("Import Linetypes", 1840);

      string str_existing_linetype = Localization.LocalizeString("Document linetype", 1841);
      string str_new_linetype = Localization.LocalizeString("Imported linetype", 1842);
      string str_duplicate_linetype_message = Localization.LocalizeString("A linetype named", 1843);
      string str_duplicate_linetype_message_part2 = Localization.LocalizeString("already exists.", 1844);
      string str_replace_message = Localization.LocalizeString("Do you want to replace it with a new definition?", 1845);
      string final_message = str_duplicate_linetype_message + " " + oldLti.Name + " " + str_duplicate_linetype_message_part2;

      var message_layout = new StackLayout { Orientation = Orientation.Vertical };
      message_layout.Items.Add(new StackLayoutItem(new Label { Text = final_message }, false));
      message_layout.Items.Add(new StackLayoutItem(new Label { Text = str_replace_message }, false));

      var message_holder_layout = new StackLayout { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Left };
      message_holder_layout.Items.Add(message_layout);
      message_holder_layout.Padding = new Padding(6, 4, 0, 6);

      var linetype_master_layout = new StackLayout
      {
        Orientation = Orientation.Vertical,
        HorizontalContentAlignment = HorizontalAlignment.Center,
        Spacing = 4,
        Padding = new Padding(4, 4, 4, 0),
      };

      Size panel_sz = new Size(406, 32);
      Panel oldpanel = new Panel { Size = panel_sz };
      DrawLineType oldLineTypeDrawable = new DrawLineType(oldLti);
      oldpanel.Content = oldLineTypeDrawable;

      Panel newpanel = new Panel { Size = panel_sz };
      DrawLineType newLineTypeDrawable = new DrawLineType(newLti) { Size = panel_sz };
      newpanel.Content = newLineTypeDrawable;

      linetype_master_layout.Items.Add(str_existing_linetype + " " + oldLti.Name);
      linetype_master_layout.Items.Add(new StackLayoutItem { Control = oldpanel });
      linetype_master_layout.Items.Add(str_new_linetype + " " + newLti.Name);
      linetype_master_layout.Items.Add(new StackLayoutItem { Control = newpanel });

      int btnselection = 0;
      Button btn_yes = new Button { Text = Localization.LocalizeString("Yes", 1846) };
      btn_yes.Click += (sender, args) =>
      {
        btnselection = 1;
        dlg.Close();
      };
      Button btn_yes_to_all = new Button { Text = Localization.LocalizeString("Yes to All", 1847) };
      btn_yes_to_all.Click += (sender, args) =>
      {
        btnselection = 2;
        dlg.Close();
      };
      Button btn_no = new Button { Text = Localization.LocalizeString("No", 1848) };
      btn_no.Click += (sender, args) =>
      {
        btnselection = 3;
        dlg.Close();
      };
      Button btn_no_to_all = new Button { Text = Localization.LocalizeString("No to All", 1849) };
      btn_no_to_all.Click += (sender, args) =>
      {
        btnselection = 4;
        dlg.Close();
      };
      Button btn_cancel = new Button { Text = Localization.LocalizeString("Cancel", 1850) };
      btn_cancel.Click += (sender, args) =>
      {
        btnselection = 0;
        dlg.Close();
      };

      StackLayout msgbuttons_masterlayout = new StackLayout { Orientation = Orientation.Horizontal, Spacing = 4 };
      msgbuttons_masterlayout.Items.Add(btn_yes);
      msgbuttons_masterlayout.Items.Add(btn_yes_to_all);
      msgbuttons_masterlayout.Items.Add(btn_no);
      msgbuttons_masterlayout.Items.Add(btn_no_to_all);
      msgbuttons_masterlayout.Items.Add(btn_cancel);

      linetype_master_layout.Items.Add(msgbuttons_masterlayout);

      StackLayout dialog_master_layout = new StackLayout { Orientation = Orientation.Vertical };
      dialog_master_layout.Items.Add(message_holder_layout);
      dialog_master_layout.Items.Add(linetype_master_layout);
      dialog_master_layout.Spacing = 4;

      dialog_master_layout.Padding = new Padding(4, 4);
      dlg.Content = dialog_master_layout;

      // ShowModal returns only after the dialog closes, so btnselection then holds the value set
      // by the clicked button, or its initial 0.
      dlg.ShowModal(ParentWindow);

      return btnselection;
    }
    #endregion

    #region LoadLinetypes
    /// <summary>
    /// Binds the view model to a document and rebuilds the list. UiUpdate is off for the duration,
    /// so the scale assignment is not written back on macOS. DeletedItems starts empty here.
    /// </summary>
    public void LoadLinetypes(RhinoDoc doc)
    {
      UiUpdate = false;

      Document = doc;
      LinetypeScaleValue = doc.Linetypes.LinetypeScale;

      DeletedItems = new List<LineTypeItem>();
      LoadLineTypeCollection(false);

      UiUpdate = true;
    }

    /// <summary>
    /// With reset, the existing collection is cleared and refilled, keeping the same instance for
    /// any binding; otherwise a new collection is created. LoadDefaultLinetypes runs first so the
    /// table holds its defaults before it is read.
    /// </summary>
    void LoadLineTypeCollection(bool reset)
    {
      if (reset)
      {
        LineTypeCollection.Clear();
      }
      else
      {
        LineTypeCollection = new ObservableCollection<LineTypeItem>();
      }

      Document.Linetypes.LoadDefaultLinetypes();

      // Index -1 is looked up separately. The result becomes the first row, with an empty pattern
      // and its pattern box disabled.
      Linetype bylayer_linetype = Document.Linetypes.FindIndex(-1);

      // Add ByLayer manually.
      if (bylayer_linetype != null)
      {
        var by_layer_line = new LineTypeItem
        {
          Name = bylayer_linetype.Name,
          OriginalPattern = string.Empty,
          Pattern = string.Empty,
          PatternBoxEnabled = false,
          LineType = bylayer_linetype,
        };
        LineTypeCollection.Add(by_layer_line);
      }

      // All non-deleted linetypes in the document table follow, sorted by Name.
      var line_types = Document.Linetypes.Where(c => !c.IsDeleted).Select(CreateLineTypeItem).ToList();

      foreach (LineTypeItem lti in line_types.OrderBy(c => c.Name))
      {
        LineTypeCollection.Add(lti);
      }
    }

    LineTypeItem CreateLineTypeItem(Linetype lt)
    {
      return CreateLineTypeItem(lt, false);
    }

    /// <summary>
    /// Builds a row from a linetype. Segment lengths are read as GetSegment returns them and
    /// written with two decimals: lengths 0.5 and 0.25 give "0.50, 0.25", and a linetype with no
    /// segments gets "1.0". Pattern and OriginalPattern start equal, and EditDocLinetype compares
    /// against OriginalPattern later.
    /// </summary>
    LineTypeItem CreateLineTypeItem(Linetype lt, bool import)
    {
      int segment_count = lt.SegmentCount;
      string pattern = string.Empty;

      for (int i = 0; i < segment_count; i++)
      {
        double segment;
        bool bSolid;
        lt.GetSegment(i, out segment, out bSolid);

        pattern += string.Format("{0:F2}, ", segment);
      }

      pattern = pattern.Length >= 2 ? pattern.Substring(0, pattern.Length - 2) : "1.0";

      bool can_edit = !lt.IsReference && !lt.IsSystemComponent;
      // Rows below index 6 with a locked index are not editable, matching the CanDelete rule.
      if (can_edit == true && lt.Index < 6 && lt.IndexIsLocked == true)
      {
        can_edit = false;
      }

      var thisitem = new LineTypeItem
      {
        Name = lt.Name,
        Pattern = pattern,
        OriginalPattern = pattern,
        LineType = lt,
        PatternBoxEnabled = can_edit,
        IsMillimeter = true,
        ConvertRequired = false,
        LineTypeIndex = lt.Index,
        Import = import,
      };

      return thisitem;
    }

    /// <summary>
    /// Returns false for reference linetypes and linetypes with locked names. Existing items are
    /// left alone and report success; only imported or new items are added to the document, or
    /// replace the document linetype of their name.
    /// </summary>
    public bool AddDocLinetype(LineTypeItem lt)
    {
      if (lt.LineType.IsReference || lt.LineType.NameIsLocked)
        return false;

      if (!lt.Import && !lt.NewLinetype)
        return true;

      // Segments are first set on the item's own Linetype from the pattern text. That object is
      // what Add receives when no linetype of the name exists.
      UpdateNewLinetypeSegmentsFromUiValues(lt);

      // An imported replacement that keeps an existing name overwrites the document linetype of
      // that name.
      var doc_linetype = Document.Linetypes.FindName(lt.LineType.Name);
      if (doc_linetype != null)
      {
        // The row is repointed at the document's linetype so later edits target the table entry.
        lt.LineTypeIndex = doc_linetype.Index;
        lt.LineType = doc_linetype;
        UpdateDocumentLinetypePattern(doc_linetype, lt);
        return true;
      }

      // Add returns the new table index, and the row is repointed at the table's linetype at that
      // index.
      int cnt = Document.Linetypes.Add(lt.LineType);
      lt.LineTypeIndex = cnt;
      lt.LineType = Document.Linetypes[cnt];
      return true;
    }

    /// <summary>
    /// Writes an existing row back to its document linetype and returns whether anything was
    /// written. The pattern counts as changed only when GetPatternInMm gives non-empty text that
    /// differs from OriginalPattern. Both use two decimals, so an untouched millimetre pattern
    /// compares equal. Reference and system rows give empty text, so they never count as pattern
    /// changes.
    /// </summary>
    public bool EditDocLinetype(LineTypeItem lt)
    {
      string new_pattern = GetPatternInMm(lt);
      bool pattern_changed = !string.IsNullOrEmpty(new_pattern) && (new_pattern != lt.OriginalPattern);
      bool name_changed = (lt.Name != lt.LineType.Name);

      // Nothing changed.
      if (!pattern_changed && !name_changed && !lt.Import)
      {
        return false;
      }

      // The table is indexed by LineTypeIndex, so that field must hold this row's document index.
      var doc_linetype = Document.Linetypes[lt.LineTypeIndex];

      if (lt.Name != lt.LineType.Name)
      {
        doc_linetype.Name = lt.Name;
        doc_linetype.CommitChanges();
      }

      UpdateDocumentLinetypePattern(doc_linetype, lt);
      // Resets every row's display to millimetres through ParsePatternString.
      // UpdateDocumentLinetypes reaches this once for each edited row.
      PatternUseMm = true;

      return true;
    }

    /// <summary>
    /// Updates a Linetype segments from the UI values
    /// </summary>
    /// <param name="lti"></param>
    static void UpdateNewLinetypeSegmentsFromUiValues(LineTypeItem lti)
    {
      if (lti.Name != lti.LineType.Name)
      {
        lti.LineType.Name = lti.Name;
        lti.LineType.CommitChanges();
      }

      // Same text-to-segments conversion as UpdateDocumentLinetypePattern, but applied to the
      // row's own Linetype, with no commit, redraw or undo record.
      string temp_pattern = GetPatternInMm(lti);
      temp_pattern = Regex.Replace(temp_pattern, @"[^\d,.]", "");
      string[] small_str_array = temp_pattern.Split(',');
      double[] double_array = small_str_array.Select(double.Parse).ToArray();

      for (int i = 0; i < double_array.Length; i++)
      {
        if (i%2 != 0)
        {
          double_array[i] = double_array[i]*-1;
        }
      }

      lti.LineType.SetSegments(double_array);
    }

    /// <summary>
    /// Writes the queued changes on platforms other than macOS. The resets run before the deletion,
    /// so no object or layer is left with the index of a removed linetype. Additions and edits
    /// follow, then the scale. Setting m_reload_linetypes asks OnActivate to rebuild the list.
    /// </summary>
    public bool OnApply()
    {
      // Update Linetypes here.
      if (HostUtils.RunningOnOSX)
      {
        // Already done on Mac
        return true;
      }

      ResetObjectLinetype();
      ResetLayerLinetype();
      DeleteLinetype();
      UpdateDocumentLinetypes();

      Document.Linetypes.LinetypeScale = LinetypeScaleValue;
      m_reload_linetypes = true;

      Document.Views.Redraw();

      return true;
    }
    public void OnCancel()
    {
    }
    #endregion

    #region Commands
    public ICommand AddCommand { get; set; }
    public ICommand CopyCommand { get; set; }
    public ICommand DeleteCommand { get; set; }
    public ICommand ImportCommand { get; set; }

    /// <summary>
    /// Appends a new default linetype named with the first free two-digit suffix, checked
    /// case-insensitively against both the list and the document table. Example: if "Line Pattern
    /// 01" and "line pattern 02" exist, the new name is "Line Pattern 03". From 100 on, the number
    /// has three digits.
    /// </summary>
    void AddButtonCommand()
    {
      string name = Localization.LocalizeString("Line Pattern", 1852);

      string next_lt_name;
      int i = 1;
      while (true)
      {
        next_lt_name = string.Format("{0} {1:D2}", name, i);

        int found_in_collection = LineTypeCollection.Count(c => (string.Equals(c.Name, next_lt_name, StringComparison.InvariantCultureIgnoreCase)));
        int found_in_document = Document.Linetypes.Count(c => string.Equals(c.Name, next_lt_name, StringComparison.InvariantCultureIgnoreCase));

        if ((found_in_collection == 0) && (found_in_document == 0))
          break;

        i++;
      }

      var lt = new Linetype();
      lt.Default();
      lt.Name = next_lt_name;

      #region MM_IN
      lt.CommitChanges();
      // Create the linetype.
      LineTypeItem lti = CreateLineTypeItem(lt, true);
      // Import is set by the create call and NewLinetype here. Either flag makes
      // UpdateDocumentLinetypes add the row rather than edit it.
      lti.NewLinetype = true;

      LineTypeCollection.Add(lti);

      // On macOS the linetype goes into the document at once and both flags are cleared, so later
      // passes treat the row as an existing linetype.
      if (HostUtils.RunningOnOSX)
      {
        // Assuming the collection doesn't update on add of a new linetype
        Document.UndoRecordingEnabled = true;
        uint undorecord_sn = Document.BeginUndoRecord("AddLinetype");
        int cnt = Document.Linetypes.Add(lt);
        lti.LineType = Document.Linetypes[cnt];
        lti.LineTypeIndex = cnt;
        lti.Import = false;
        lti.NewLinetype = false;

        Document.Views.Redraw();

        if (undorecord_sn > 0)
          Document.EndUndoRecord(undorecord_sn);
      }
      #endregion

      SelectedRow = LineTypeCollection.Count - 1;
      RaisePropertyChanged("SelectedRow");
    }

    /// <summary>
    /// Names the copy after the selected linetype with any trailing space and digits removed. For
    /// example, "Dashed 03" gives the base "Dashed" and the first free name from "Dashed 01"
    /// upward. Only the pattern text is copied; the new Linetype keeps its default segments until
    /// the pattern is written, at once on macOS or by AddDocLinetype on apply.
    /// </summary>
    void CopyButtonCommand()
    {
      if (SelectedIndex == -1 || SelectedIndex >= LineTypeCollection.Count)
      {
        return;
      }
      Linetype old_lt = LineTypeCollection[SelectedIndex].LineType;

      var regex = new Regex(@" \d+$");
      string name = regex.Replace(old_lt.Name, string.Empty);

      // Get the next available line pattern name
      string next_lt_name;
      int i = 1;
      while (true)
      {
        next_lt_name = string.Format("{0} {1:D2}", name, i);

        int found_in_collection = LineTypeCollection.Count(c => (string.Equals(c.Name, next_lt_name, StringComparison.InvariantCultureIgnoreCase)));
        int found_in_document = Document.Linetypes.Count(c => string.Equals(c.Name, next_lt_name, StringComparison.InvariantCultureIgnoreCase));

        if ((found_in_collection == 0) && (found_in_document == 0))
          break;

        i++;
      }

      var lt = new Linetype();
      lt.Default();
      lt.Name = next_lt_name;

      //Create a new Linetype
      LineTypeItem lti = CreateLineTypeItem(lt, true);
      lti.NewLinetype = true;
      lti.Pattern = LineTypeCollection[SelectedIndex].Pattern;
      LineTypeCollection.Add(lti);

      if (HostUtils.RunningOnOSX)
      {
        // Assuming the collection doesn't update on add of a new linetype
        Document.UndoRecordingEnabled = true;
        uint undorecord_sn = Document.BeginUndoRecord("CopyLinetype");
        int cnt = Document.Linetypes.Add(lt);
        lti.LineTypeIndex = cnt;
        lti.LineType = Document.Linetypes[cnt];
        lti.Import = false;
        lti.NewLinetype = false;
        UpdateDocumentLinetypePattern(Document.Linetypes[cnt], lti);
        if (undorecord_sn > 0)
          Document.EndUndoRecord(undorecord_sn);
      }

      SelectedRow = LineTypeCollection.Count - 1;
      RaisePropertyChanged("SelectedRow");
    }
    /// <summary>
    /// Rows not yet in the document are only removed from the list. For document linetypes, system
    /// and reference ones are refused. If objects or layers use the linetype, the user must confirm
    /// each group, and refusing either one cancels the whole delete. Confirmed users are queued for
    /// reset, and the row is queued in DeletedItems.
    /// </summary>
    void DeleteButtonCommand()
    {
      if (SelectedIndex < 0)
        return;

      LineTypeItem lti = LineTypeCollection[SelectedIndex];

      if (!lti.Import && !lti.NewLinetype)
      {
        // Get the real linetype from the document;
        var real_linetype = Document.Linetypes.First(c => c.LinetypeIndex == lti.LineTypeIndex);
        if (real_linetype == null)
        {
          return;
        }

        if (real_linetype.IsSystemComponent)
        {
          return;
        }
        if (real_linetype.IsReference)
        {
          return;
        }

        List<RhinoObject> objects_using_linetype = Document.Objects.Where(c => c.Attributes.LinetypeIndex == lti.LineType.Index).ToList();

        if (objects_using_linetype.Any())
        {
          string obj = Localization.LocalizeString("object.", 1834);
          string objs = Localization.LocalizeString("objects.", 1835);

          string referenced_str = obj;

          if (objects_using_linetype.Count > 1)
          {
            referenced_str = objs;
          }

          // Example: Linetype "Dashed" is referenced by 3 objects. The delete question is appended
          // on the next line.
          string string_message1 = Localization.LocalizeString(string.Format("Linetype \"{0}\" is referenced by {1} {2}",
            real_linetype.Name, objects_using_linetype.Count, referenced_str), 1836);

          string rhino = Localization.LocalizeString("Rhino", 1802);
          string title = string.Format("{0} {1} {2}", rhino, RhinoApp.Version.Major, m_title_str);

          string final_message = string_message1 + "\r\n" + m_str_delete_linetype;

          var result = Dialogs.ShowMessage(final_message, title, ShowMessageButton.YesNo, ShowMessageIcon.Information);

          if (result != ShowMessageResult.Yes)
            return;
        }

        List<Layer> layers_using_linetype = Document.Layers.Where(c => c.LinetypeIndex == lti.LineTypeIndex).ToList();

        if (layers_using_linetype.Any())
        {
          string layer = Localization.LocalizeString("layer.", 1837);
          string layers = Localization.LocalizeString("layers.", 1838);

          string referenced_str = layer;

          if (layers_using_linetype.Count > 1)
          {
            referenced_str = layers;
          }

          string string_message1 = Localization.LocalizeString(string.Format("Linetype \"{0}\" is referenced by {1} {2}",
            real_linetype.Name, layers_using_linetype.Count, referenced_str), 1839);

          string final_message = string_message1 + "\r\n" + m_str_delete_linetype;

          string rhino = Localization.LocalizeString("Rhino", 1802);
          string title = string.Format("{0} {1} {2}", rhino, RhinoApp.Version.Major, m_title_str);

          var result = Dialogs.ShowMessage(final_message, title, ShowMessageButton.YesNo, ShowMessageIcon.Information);

          if (result != ShowMessageResult.Yes)
            return;

          if (LayersToResetLinetype == null)
            LayersToResetLinetype = new List<Layer>();
          LayersToResetLinetype.AddRange(layers_using_linetype);
        }

        if (objects_using_linetype.Any())
        {
          if (ObjectsToResetLinetype == null)
            ObjectsToResetLinetype = new List<RhinoObject>();
          ObjectsToResetLinetype.AddRange(objects_using_linetype);
        }

        DeletedItems.Add(lti);

      }

      LineTypeCollection.Remove(lti);

      // On macOS the queued resets and deletions are applied at once inside one undo record,
      // followed by a delete of the removed row's own linetype.
      if (HostUtils.RunningOnOSX)
      {
        Document.UndoRecordingEnabled = true;
        uint undorecord_sn = Document.BeginUndoRecord("DeleteLinetype");
        ResetObjectLinetype();
        ResetLayerLinetype();
        foreach (var item in DeletedItems)
        {
          Document.Linetypes.Delete(item.LineType.Index, true);
        }
        DeletedItems.Clear();
        Document.Linetypes.Delete(lti.LineType.Index, true);
        Document.Views.Redraw();
        if (undorecord_sn > 0)
          Document.EndUndoRecord(undorecord_sn);
      }

      // Re-announces SelectedIndex so bound views refresh after the row is gone.
      RaisePropertyChanged("SelectedIndex");
    }

    /// <summary>
    /// Reads linetypes from a chosen file and lets the user pick which to import. Name clashes are
    /// settled one at a time through the conflict dialog. The list is only changed after every
    /// selected linetype has been decided.
    /// </summary>
    void ImportButtonCommand()
    {
      try
      {
        var dlg = new OpenFileDialog { MultiSelect = false };
        dlg.Title = Localization.LocalizeString("Select Linetype file", 1792);
        dlg.Filters.Add(new FileFilter
        {
          Name = Localization.LocalizeString("Rhino 3D Models (*.3dm)", 1793),
          Extensions = new[] { Localization.LocalizeString("*.3dm",1794) },
        });
        dlg.Filters.Add(new FileFilter
        {
          Name = Localization.LocalizeString("Linetype files (*.lin,*.txt)", 1795),
          Extensions = new[] { Localization.LocalizeString("*.lin",1796), Localization.LocalizeString("*.txt",1797) },
        });
        dlg.Filters.Add(new FileFilter
        {
          Name = Localization.LocalizeString("Supported Files (*.*)",1798),
          Extensions = new[] { Localization.LocalizeString("*.lin",1799), Localization.LocalizeString("*.txt",1800), Localization.LocalizeString("*.3dm",1801) },
        });
        // Index 2 is the third filter, the combined one, because filter indexes count from zero.
        dlg.CurrentFilterIndex = 2;

        var result = dlg.ShowDialog(ParentWindow);

        if (result != DialogResult.Ok)
          return;
        if (!dlg.Filenames.Any()) return;

        if (!File.Exists(dlg.FileName))
          return;


        string path = dlg.FileName;

        // Read the Linetypes
        Linetype[] linetypes = Linetype.ReadFromFile(path);

        if (!linetypes.Any())
        {
          string rhino = Localization.LocalizeString("Rhino", 1802);
          string linetypes_str = Localization.LocalizeString("Linetypes", 1803);

          string title = rhino + " " + RhinoApp.Version.Major + " " + linetypes_str;

          string no_linetypes_message = Localization.LocalizeString("No linetypes found in", 1804);
          Dialogs.ShowMessage(no_linetypes_message + "\n\r" + dlg.FileName, title, ShowMessageButton.OK, ShowMessageIcon.Exclamation);
          return;
        }

        var linetype_import_ui = new LineTypeImportUi(linetypes);
        // Cleared before the import dialog is shown, and only OnApply sets it again, so OnActivate
        // does not rebuild the list over pending imported rows.
        m_reload_linetypes = false;

        linetype_import_ui.Owner = ParentWindow;
        Result import_ui_result = linetype_import_ui.ShowModal();

        if (import_ui_result != Result.Success)
          return;

        var remove_list = new List<LineTypeItem>();
        var add_list = new List<LineTypeItem>();

        bool add_all = false;
        bool skip_all = false;

        //Get our list of imported linetypes
        foreach (var lt in linetype_import_ui.LineTypeCollection)
        {
          if (!(lt.Selected))
            continue;

          // Ok got a selected linetype.
          var to_add = CreateLineTypeItem(lt.Linetype, true);

          // Answers use the conflict dialog's codes. The initial 0 also covers the no-conflict
          // case, which the add test below reaches through doc_linetype being null.
          int conflict_answer = 0;

          LineTypeItem doc_linetype = LineTypeCollection.FirstOrDefault(c => (string.Equals(c.LineType.Name, lt.Linetype.Name, StringComparison.InvariantCultureIgnoreCase)));

          // Names are compared case-insensitively. After Yes to All no dialog is shown; after No
          // to All, each further conflict is answered as No without asking.
          if (!add_all && LineTypeCollection.Any(c => (string.Equals(c.LineType.Name, lt.Linetype.Name, StringComparison.InvariantCultureIgnoreCase))))
          {

            conflict_answer = skip_all ? 3 : ImportLinetypeNameConflictDialog(to_add, doc_linetype);
            if (conflict_answer == 4)
            {
              skip_all = true;
              conflict_answer = 3;
            }

            // Cancel leaves the list untouched, because removals and additions are applied only
            // after the loop.
            if (conflict_answer == 0)
            {
              //Cancel
              return;
            }


            if (conflict_answer == 2)
            {
              add_all = true;
            }
          }

          // A row is added when there was no conflict, on Yes, or once Yes to All was chosen. A
          // conflicting non-system row is replaced; its document linetype keeps the name, so
          // AddDocLinetype later finds it by name and overwrites its pattern. A conflicting system
          // linetype is kept, and the import is renamed instead.
          if (add_all || (conflict_answer == 1) || doc_linetype == null)
          {
            // Replacing doc linetype.
            if (doc_linetype != null
                && !doc_linetype.LineType.IsSystemComponent)
            {
              add_list.Add(to_add);
              remove_list.Add(doc_linetype);
            }
            else
            {
              if (doc_linetype != null)
              {
                string s = doc_linetype.Name;
                // The suffix is one more than the number of rows whose name contains the old name.
                // With only "Continuous" in the list, the import becomes "Continuous 02".
                int num = LineTypeCollection.Count(c => (c.Name.Contains(s))) + 1;
                string temp_string = s + " " + num.ToString().PadLeft(2, '0');

                to_add.Name = temp_string;
                to_add.LineType.Name = temp_string;
              }

              add_list.Add(to_add);
            }
          }
        }

        // Replaced rows are removed and the imports appended, so imports end up after the
        // name-sorted rows.
        foreach (LineTypeItem lti in remove_list)
        {
          LineTypeCollection.Remove(lti);
        }

        foreach (LineTypeItem lti in add_list)
        {
          LineTypeCollection.Add(lti);
        }

        // On macOS the imported rows are written to the document at once; elsewhere they wait for
        // OnApply.
        if (HostUtils.RunningOnOSX)
        {
          UpdateDocumentLinetypes();
        }
      }
      catch (Exception ex)
      {
        // Any exception during the import is reported and not rethrown, leaving the list as far as
        // the import had got.
        HostUtils.DebugString("Exception caught during linetype import");
        HostUtils.ExceptionReport(ex);
      }
    }

    #endregion


    #region MACYBO SECTION

    /// <summary>
    /// On platforms other than Windows, rebuilds the list in place from the document when
    /// m_reload_linetypes is set.
    /// </summary>
    public void OnActivate()
    {
      if(Rhino.Runtime.HostUtils.RunningOnWindows)
        return;
      if(!m_reload_linetypes)
        return;
      LoadLineTypeCollection(true);
    }

    /// <summary>
    /// Sets each queued object's linetype index to -1 and commits it, then empties the queue so a
    /// second apply does nothing.
    /// </summary>
    void ResetObjectLinetype()
    {
      if (ObjectsToResetLinetype != null)
      {
        foreach (RhinoObject ro in ObjectsToResetLinetype)
        {
          ro.Attributes.LinetypeIndex = -1;

          ro.CommitChanges();
        }
        ObjectsToResetLinetype.Clear();
        Document.Views.Redraw();
      }
    }

    /// <summary>
    /// Does the same for queued layers, setting each layer's linetype index to -1, then empties the
    /// queue.
    /// </summary>
    void ResetLayerLinetype()
    {
      if (LayersToResetLinetype != null)
      {
        foreach (Layer tempLayer in LayersToResetLinetype)
        {
          tempLayer.LinetypeIndex = -1;
        }
        LayersToResetLinetype.Clear();
        Document.Views.Redraw();
      }
    }

    /// <summary>
    /// Deletes the document linetype of each queued row by its current index, then empties the
    /// queue.
    /// </summary>
    void DeleteLinetype()
    {
      if (!DeletedItems.Any())
        return;

      //Delete unused Linetypes
      foreach (LineTypeItem lti in DeletedItems)
      {
        Document.Linetypes.Delete(lti.LineType.Index, true);
      }

      DeletedItems.Clear();
    }

    /// <summary>
    /// Set by OnApply and cleared when an import starts; read by OnActivate.
    /// </summary>
    bool m_reload_linetypes = false;

    /// <summary>
    /// Routes each row: imported or new rows go to AddDocLinetype, and all others go to
    /// EditDocLinetype.
    /// </summary>
    void UpdateDocumentLinetypes()
    {
      foreach (LineTypeItem lti in LineTypeCollection)
      {
        if (lti.Import || lti.NewLinetype)
        {
          AddDocLinetype(lti);
        }
        else
        {
          EditDocLinetype(lti);
        }
      }
    }

    #endregion
  }
}
