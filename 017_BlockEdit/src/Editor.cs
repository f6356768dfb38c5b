namespace BlockEdit
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Linq;

  using BlockEdit.UI;
  using Rhino;
  using Rhino.Commands;
  using Rhino.DocObjects;
  using Rhino.Geometry;
  using Rhino.Input;
  using Rhino.Input.Custom;
  using Rhino.UI;

  /// <summary>
  /// The in-place block editor of one document. BlockEdit on a block instance copies the definition's objects into the
  /// model where the instance puts them, hides the instance and locks everything else; the copies are then edited like
  /// any other objects. While the edit runs, BlockEdit offers the tools (each run by its hidden sub-command) and
  /// closing with or without the changes. Which part each object plays is kept in its BlockEditUserData, so a session
  /// is saved with the document.
  /// </summary>
  public class Editor
  {
    static readonly Dictionary<uint, Editor> g_editors = new Dictionary<uint, Editor>();
    readonly uint m_doc_serial_number;

    Editor(uint docSerialNumber)
    {
      m_doc_serial_number = docSerialNumber;
    }

    /// <summary>The document's editor, made when there is none; null when there is no such document.</summary>
    public static Editor Get(uint docSerialNumber)
    {
      if (g_editors.TryGetValue(docSerialNumber, out var editor))
        return editor;
      if (RhinoDoc.FromRuntimeSerialNumber(docSerialNumber) == null)
        return null;
      return g_editors[docSerialNumber] = new Editor(docSerialNumber);
    }

    public static Editor TryGet(uint docSerialNumber) => g_editors.TryGetValue(docSerialNumber, out var editor) ? editor : null;
    public static Editor TryGet(RhinoDoc doc) => doc == null ? null : TryGet(doc.RuntimeSerialNumber);
    public static void RemoveEditor(uint docSerialNumber) => g_editors.Remove(docSerialNumber);

    public EditItemCollection Collection { get; } = new EditItemCollection();
    public bool InPlaceEditIsRunning => Collection.EditItem != null;

    /// <summary>The tool whose sub-command may run next; set when BlockEdit hands a tool to it.</summary>
    public CommandToRun CommandToRun { get; private set; }

    RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number);

    /// <summary>
    /// Starts an edit on a picked block instance, or offers the tools while one runs. A linked block's file is
    /// edited in another program when forceEditLinkedBlock is set; otherwise the instance comes back in
    /// linkedInstanceId and its file is opened in this program on the next run.
    /// </summary>
    public Result InPlaceEdit(RunMode mode, bool forceEditLinkedBlock, ref Guid linkedInstanceId)
    {
      var doc = Document;
      if (doc == null)
        return Result.Failure;
      if (linkedInstanceId != Guid.Empty)
      {
        var linked = doc.Objects.FindId(linkedInstanceId) as InstanceObject;
        linkedInstanceId = Guid.Empty;
        return linked == null ? Result.Failure : OpenLinkedFile(doc, linked.InstanceDefinition);
      }
      if (InPlaceEditIsRunning)
        return ChooseTool(doc, mode);

      var go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select block to edit", this, 67));
      go.GeometryFilter = ObjectType.InstanceReference;
      go.Get();
      if (go.CommandResult() != Result.Success)
        return go.CommandResult();
      var instance = go.Object(0).Object() as InstanceObject;
      var definition = instance?.InstanceDefinition;
      if (definition == null)
        return Result.Failure;

      if (definition.UpdateType == InstanceDefinitionUpdateType.Linked || definition.UpdateType == InstanceDefinitionUpdateType.LinkedAndEmbedded)
      {
        var rc = ChooseLinkedOrEmbedded(doc, definition, mode, out var edit_linked_file);
        if (rc != Result.Success)
          return rc;
        if (edit_linked_file)
        {
          rc = ConfirmShellExecute(mode);
          if (rc != Result.Success)
            return rc;
          if (!forceEditLinkedBlock)
          {
            linkedInstanceId = instance.Id;
            return Result.Success;
          }
          return EditLinkedFile(doc, definition);
        }
        // Editing the embedded definition unlinks it for good, as the dialog says.
        doc.InstanceDefinitions.ModifySourceArchive(definition.Index, "", InstanceDefinitionUpdateType.Static, true);
      }
      return BeginEdit(doc, instance, definition);
    }

    Result ChooseLinkedOrEmbedded(RhinoDoc doc, InstanceDefinition definition, RunMode mode, out bool editLinkedFile)
    {
      if (mode == RunMode.Interactive)
        return EditLinkedAndEmbeddedForm.ShowForm(null, doc, definition, out editLinkedFile);
      var go = new GetOption();
      go.SetCommandPrompt(string.Format(Localization.LocalizeString("Block \"{0}\" is linked to {1}: edit", this, 68), definition.Name, definition.SourceArchive));
      var linked = go.AddOption("LinkedFile");
      go.AddOption("Embedded");
      editLinkedFile = go.Get() == GetResult.Option && go.OptionIndex() == linked;
      return go.Result() == GetResult.Option ? Result.Success : Result.Cancel;
    }

    static Result ConfirmShellExecute(RunMode mode)
    {
      if (mode != RunMode.Interactive || !BlockEditPlugIn.PromptToPromptToShellExecute)
        return Result.Success;
      var rc = PromptShellExecuteForm.ShowForm(null, out var dont_ask_again);
      if (dont_ask_again)
        BlockEditPlugIn.PromptToPromptToShellExecute = false;
      return rc;
    }

    /// <summary>The linked file's full path; when it cannot be found the user browses for it, and the definition keeps the new path.</summary>
    string FindLinkedFile(RhinoDoc doc, InstanceDefinition definition)
    {
      var path = doc.FindFile(definition.SourceArchive);
      if (!string.IsNullOrEmpty(path))
        return path;
      var dialog = new OpenFileDialog { Title = Localization.LocalizeString("Find the linked file", this, 69) };
      if (!dialog.ShowOpenDialog())
        return null;
      doc.InstanceDefinitions.ModifySourceArchive(definition.Index, dialog.FileName, definition.UpdateType, true);
      return dialog.FileName;
    }

    /// <summary>Opens the linked file in another program, waits until it exits, then reads the block again.</summary>
    Result EditLinkedFile(RhinoDoc doc, InstanceDefinition definition)
    {
      var path = FindLinkedFile(doc, definition);
      if (path == null)
        return Result.Cancel;
      Process process;
      try
      {
        // The system's opener: the shell on Windows, else xdg-open, which Mono's shell execute looks up but never starts.
        process = Process.Start(Environment.OSVersion.Platform == PlatformID.Win32NT ? new ProcessStartInfo(path) { UseShellExecute = true }
          : new ProcessStartInfo("xdg-open", "\"" + path + "\"") { UseShellExecute = false });
      }
      catch (Win32Exception e)
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Unable to open {0}: {1}", this, 70), path, e.Message);
        return Result.Failure;
      }
      if (process != null)
      {
        ShellExecuteForm.ShowForm(process);
        process.WaitForExit();
      }
      if (!doc.InstanceDefinitions.RefreshLinkedBlock(definition))
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Unable to read block \"{0}\" again from {1}.", this, 71), definition.Name, path);
        return Result.Failure;
      }
      RhinoApp.WriteLine(Localization.LocalizeString("Block \"{0}\" read again from {1}.", this, 72), definition.Name, path);
      return Result.Success;
    }

    /// <summary>Opens the linked file as a document of this program.</summary>
    Result OpenLinkedFile(RhinoDoc doc, InstanceDefinition definition)
    {
      var path = definition == null ? null : FindLinkedFile(doc, definition);
      if (path == null)
        return Result.Cancel;
      if (ShellExecuteForm.OpenFile(path) == null)
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Unable to open {0}.", this, 73), path);
        return Result.Failure;
      }
      RhinoApp.WriteLine(Localization.LocalizeString("Opened {0} to edit block \"{1}\".", this, 74), path, definition.Name);
      return Result.Success;
    }

    Result BeginEdit(RhinoDoc doc, InstanceObject instance, InstanceDefinition definition)
    {
      var item = new EditItem(instance.Id, definition.Id, instance.InstanceXform);
      Collection.EditItem = item;
      // Everything else is locked while the block is edited; what was locked or hidden already is left as it is.
      foreach (var obj in doc.Objects.ToList())
      {
        if (obj.Id == instance.Id || obj.IsLocked || obj.IsHidden)
          continue;
        BlockEditUserData.Attach(obj, false, false, true, false, Guid.Empty);
        doc.Objects.Lock(obj.Id, true);
      }
      BlockEditUserData.Attach(instance, true, false, false, false, instance.Id);
      doc.Objects.Hide(instance.Id, true);
      foreach (var member in definition.GetObjects())
      {
        var geometry = member.Geometry.Duplicate();
        geometry.Transform(item.InstanceXform);
        var copy = doc.Objects.FindId(doc.Objects.Add(geometry, member.Attributes));
        BlockEditUserData.Attach(copy, false, true, false, false, instance.Id);
      }
      Collection.ModelPreparedForEdit = true;
      RhinoApp.WriteLine(Localization.LocalizeString(
        "Editing block \"{0}\" ({1} objects). Run BlockEdit again to add or remove objects, move the insertion point, apply, close or discard.", this, 75),
        definition.Name, definition.GetObjects().Length);
      return Result.Success;
    }

    /// <summary>
    /// The block edit tools: a tool is handed to its hidden sub-command, which runs next on the command line;
    /// Close applies the changes and ends the edit, Discard ends it leaving the block as last applied.
    /// </summary>
    Result ChooseTool(RhinoDoc doc, RunMode mode)
    {
      var go = new GetOption();
      go.SetCommandPrompt(string.Format(Localization.LocalizeString("Editing block \"{0}\"", this, 76), Definition(doc)?.Name));
      var tools = new[]
      {
        (Option: "AddObjects", Tool: CommandToRun.AddObject, Command: "BlockEditAddObjects"),
        (Option: "RemoveObjects", Tool: CommandToRun.RemoveObject, Command: "BlockEditRemoveObjects"),
        (Option: "InsertionPoint", Tool: CommandToRun.BasePoint, Command: "BlockEditPickInsertionPoint"),
        (Option: "Apply", Tool: CommandToRun.ApplyInPlaceEditItemChanges, Command: "BlockEditApplyInPlaceEditItemChanges"),
      };
      foreach (var tool in tools)
        go.AddOption(tool.Option);
      var close = go.AddOption("Close");
      var discard = go.AddOption("Discard");
      if (go.Get() != GetResult.Option)
        return Result.Cancel;
      if (go.OptionIndex() == close || go.OptionIndex() == discard)
        return Close(doc, go.OptionIndex() == close);
      var chosen = tools[go.OptionIndex() - 1];
      CommandToRun = chosen.Tool;
      RhinoApp.SendKeystrokes((mode == RunMode.Scripted ? "_-" : "_") + chosen.Command, false);
      return Result.Success;
    }

    InstanceDefinition Definition(RhinoDoc doc) => doc.InstanceDefinitions.FirstOrDefault(d => d.Id == Collection.EditItem?.DefinitionId);

    /// <summary>The objects that carry BlockEdit data.</summary>
    static List<(RhinoObject Object, BlockEditUserData Data)> Tagged(RhinoDoc doc) =>
      doc.Objects.Select(o => (Object: o, Data: BlockEditUserData.Get(o))).Where(t => t.Data != null).ToList();

    /// <summary>An object of the edited block, or one removed from it when removed is set.</summary>
    bool IsEditObject(BlockEditUserData data, bool removed) =>
      data != null && !data.SelectedIRef && data.InstanceRefId == Collection.EditItem.InstanceId && data.ItemWasRemoved == removed;

    public Result AddObjects(RunMode mode)
    {
      CommandToRun = CommandToRun.None;
      var doc = Document;
      var definition = Definition(doc);
      // The objects outside the block were locked for the edit; they are unlocked while the new ones are picked.
      var outside = Tagged(doc).Where(t => t.Data.LockedObject && t.Data.InstanceRefId == Guid.Empty).Select(t => t.Object.Id).ToList();
      foreach (var id in outside)
        doc.Objects.Unlock(id, true);
      var go = new GetEditObject(o => !IsEditObject(BlockEditUserData.Get(o), false));
      go.SetCommandPrompt(Localization.LocalizeString("Select objects to add to the block", this, 77));
      go.GetMultiple(1, 0);
      var added = 0;
      if (go.CommandResult() == Result.Success)
      {
        foreach (var obj in go.Objects().Select(r => r.Object()))
        {
          // A block cannot hold itself, directly or through the blocks it holds.
          var nested = (obj as InstanceObject)?.InstanceDefinition;
          if (nested != null && (nested.Index == definition.Index || nested.UsesDefinition(definition.Index) > 0))
          {
            RhinoApp.WriteLine(Localization.LocalizeString("Block \"{0}\" cannot be added to block \"{1}\": it would hold itself.", this, 78), nested.Name, definition.Name);
            continue;
          }
          var data = BlockEditUserData.Get(obj);
          if (IsEditObject(data, true))
            data.ItemWasRemoved = false;
          else
            BlockEditUserData.Attach(obj, false, false, false, false, Collection.EditItem.InstanceId);
          outside.Remove(obj.Id);
          added++;
        }
      }
      foreach (var id in outside)
        doc.Objects.Lock(id, true);
      doc.Objects.UnselectAll();
      if (added == 0)
        return Result.Cancel;
      RhinoApp.WriteLine(Localization.LocalizeString("{0} objects added to block \"{1}\".", this, 79), added, definition.Name);
      return Result.Success;
    }

    public Result RemoveObjects(RunMode mode)
    {
      CommandToRun = CommandToRun.None;
      var doc = Document;
      var go = new GetEditObject(o => IsEditObject(BlockEditUserData.Get(o), false));
      go.SetCommandPrompt(Localization.LocalizeString("Select objects to remove from the block", this, 80));
      go.GetMultiple(1, 0);
      if (go.CommandResult() != Result.Success)
        return go.CommandResult();
      foreach (var obj in go.Objects().Select(r => r.Object()))
        BlockEditUserData.Get(obj).ItemWasRemoved = true;
      doc.Objects.UnselectAll();
      RhinoApp.WriteLine(Localization.LocalizeString("{0} objects removed from block \"{1}\"; they stay in the model.", this, 81), go.ObjectCount, Definition(doc).Name);
      return Result.Success;
    }

    public Result PickInsertionPoint(RunMode mode)
    {
      CommandToRun = CommandToRun.None;
      var gp = new GetPoint();
      gp.SetCommandPrompt(Localization.LocalizeString("New insertion point", this, 82));
      gp.Get();
      if (gp.CommandResult() != Result.Success)
        return gp.CommandResult();
      Collection.EditItem.InsertionPoint = gp.Point();
      RhinoApp.WriteLine(Localization.LocalizeString("The insertion point moves to {0} when the changes are applied.", this, 83), gp.Point());
      return Result.Success;
    }

    public Result ApplyInPlaceEditItemChangesCommand(RunMode mode)
    {
      CommandToRun = CommandToRun.None;
      return Apply(Document) ? Result.Success : Result.Failure;
    }

    /// <summary>
    /// The edited objects, brought back from where the instance puts them, become the definition's objects; the edit
    /// goes on. A new insertion point becomes the definition's origin, and every instance moves its placement to
    /// match, so nothing moves in the model. Objects removed from the block become ordinary objects.
    /// </summary>
    bool Apply(RhinoDoc doc)
    {
      var item = Collection.EditItem;
      var definition = Definition(doc);
      var tagged = Tagged(doc);
      var members = tagged.Where(t => IsEditObject(t.Data, false)).ToList();
      if (definition == null || members.Count == 0)
      {
        RhinoApp.WriteLine(Localization.LocalizeString("A block needs at least one object: add one, or discard the changes.", this, 84));
        return false;
      }
      if (!item.InstanceXform.TryGetInverse(out var to_definition))
        return false;
      var offset = item.InsertionPoint.HasValue ? (Vector3d)(to_definition * item.InsertionPoint.Value) : Vector3d.Zero;
      to_definition = Transform.Translation(-offset) * to_definition;
      var geometry = new List<GeometryBase>();
      var attributes = new List<ObjectAttributes>();
      foreach (var member in members)
      {
        var g = member.Object.Geometry.Duplicate();
        if (!g.Transform(to_definition))
        {
          RhinoApp.WriteLine(Localization.LocalizeString("A {0} object cannot be placed in the block.", this, 85), member.Object.ObjectType);
          return false;
        }
        var a = member.Object.Attributes.Duplicate();
        BlockEditUserData.Delete(a);
        geometry.Add(g);
        attributes.Add(a);
      }
      if (!doc.InstanceDefinitions.ModifyGeometry(definition.Index, geometry, attributes))
        return false;
      if (!offset.IsZero)
      {
        var move = Transform.Translation(offset);
        foreach (var instance in doc.Objects.OfType<InstanceObject>().Where(i => i.InstanceDefinition?.Index == definition.Index).ToList())
          doc.Objects.Replace(instance.Id, new InstanceReferenceGeometry(definition.Id, instance.InstanceXform * move));
        item.InstanceXform = item.InstanceXform * move;
      }
      item.InsertionPoint = null;
      // The definition now holds the edited objects, so each one is a copy of it from here on.
      foreach (var member in members)
        member.Data.TempObject = true;
      foreach (var removed in tagged.Where(t => IsEditObject(t.Data, true)))
        BlockEditUserData.Delete(removed.Object);
      RhinoApp.WriteLine(Localization.LocalizeString("Block \"{0}\" now holds {1} objects.", this, 86), definition.Name, members.Count);
      return true;
    }

    /// <summary>Ends the edit, with the changes applied first when apply is set: the copies go, the instance shows, the rest is unlocked.</summary>
    Result Close(RhinoDoc doc, bool apply)
    {
      if (apply && !Apply(doc))
        return Result.Failure;
      foreach (var (obj, data) in Tagged(doc))
      {
        if (data.SelectedIRef)
        {
          if (!data.WasHidden)
            doc.Objects.Show(obj.Id, true);
        }
        else if (data.InstanceRefId == Collection.EditItem.InstanceId)
        {
          if (data.TempObject)
          {
            doc.Objects.Delete(obj, true);
            continue;
          }
        }
        else if (data.LockedObject && !data.WasLocked)
          doc.Objects.Unlock(obj.Id, true);
        BlockEditUserData.Delete(obj);
      }
      RhinoApp.WriteLine(apply
        ? Localization.LocalizeString("Block edit closed.", this, 87)
        : Localization.LocalizeString("Block edit discarded.", this, 88));
      Collection.EditItem = null;
      Collection.ModelPreparedForEdit = false;
      CommandToRun = CommandToRun.None;
      return Result.Success;
    }

    /// <summary>Picks objects that pass the editor's filter.</summary>
    class GetEditObject : GetObject
    {
      readonly Func<RhinoObject, bool> m_filter;
      public GetEditObject(Func<RhinoObject, bool> filter) { m_filter = filter; }
      public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex) => m_filter(rhObject);
    }
  }
}
