/*
 * Holds the models behind block insertion and the block properties dialog. InsertInstanceOptions
 * carries one block definition's name, description, link and update settings, with change notices.
 * InsertInstanceCommandOptions adds placement and prompt choices, and moves the whole set to and
 * from InsertCommandArguments field by field. InsertCommandViewModel edits a private copy of the
 * options it is given and writes that copy into fresh arguments on request. Picking a block copies
 * its id, name and description into the copy; a dropped file yields a new block entry built from
 * the file name and the remembered defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Commands.Commands;

namespace Commands.UI
{
  /// <summary>
  /// The settings of one block definition as Insert and the block properties show them: name,
  /// description, link and how a linked file is updated.
  /// </summary>
  public class InsertInstanceOptions : Rhino.UI.ViewModel
  {
    string m_block_name;
    string m_block_description;
    string m_url;
    string m_url_description;
    string m_source_archive;
    /// <summary>
    /// A new entry is Static with layer style None until a caller sets otherwise; DoFileDropped
    /// overrides both from the defaults.
    /// </summary>
    InstanceDefinitionUpdateType m_update_type = InstanceDefinitionUpdateType.Static;
    InstanceDefinitionLayerStyle m_layer_style = InstanceDefinitionLayerStyle.None;
    bool m_skip_nested;

    public Guid Id { get; set; }
    public string BlockName { get => m_block_name; set => SetProperty(value, ref m_block_name); }
    public string BlockDescription { get => m_block_description; set => SetProperty(value, ref m_block_description); }
    public string Url { get => m_url; set => SetProperty(value, ref m_url); }
    public string UrlDescription { get => m_url_description; set => SetProperty(value, ref m_url_description); }
    public string SourceArchive { get => m_source_archive; set => SetProperty(value, ref m_source_archive); }
    public InstanceDefinitionUpdateType UpdateType { get => m_update_type; set => SetProperty(value, ref m_update_type); }
    public InstanceDefinitionLayerStyle LayerStyle { get => m_layer_style; set => SetProperty(value, ref m_layer_style); }
    public bool SkipNestedLinkedDefinitions { get => m_skip_nested; set => SetProperty(value, ref m_skip_nested); }

    /// <summary>
    /// Gives the name as display text, or an empty string when the name is null.
    /// </summary>
    public override string ToString() => BlockName ?? string.Empty;

    /// <summary>One entry per block definition of the document, by name.</summary>
    public static IList<InsertInstanceOptions> FromDocument(RhinoDoc doc) =>
      doc == null ? new List<InsertInstanceOptions>() :
      doc.InstanceDefinitions.OrderBy(d => d.Name).Select(d => new InsertInstanceOptions { Id = d.Id, BlockName = d.Name, BlockDescription = d.Description }).ToList();
  }
}

namespace Commands.ViewModels
{
  /// <summary>
  /// A block definition's settings plus how one Insert places it: as a block, grouped objects or
  /// objects, at which point, scale and rotation, and which of them are asked for.
  /// </summary>
  public class InsertInstanceCommandOptions : UI.InsertInstanceOptions
  {
    public InsertInstanceCommandOptions()
    {
      // Requires an active document, because its serial number is read directly.
      DocumentId = RhinoDoc.ActiveDoc.RuntimeSerialNumber;
    }

    /// <summary>
    /// Copies every field from the arguments, the block settings first and then the Insert choices.
    /// CopyTo is its mirror, and Copy uses the two together to clone.
    /// </summary>
    internal InsertInstanceCommandOptions(InsertCommandArguments args)
    {
      DocumentId = args.DocumentId;
      BlockName = args.BlockName;
      BlockDescription = args.BlockDescription;
      Url = args.Url;
      UrlDescription = args.UrlDescription;
      SourceArchive = args.SourceArchive;
      Id = args.BlockId;
      UpdateType = args.UpdateType;
      LayerStyle = args.LayerStyle;
      SkipNestedLinkedDefinitions = args.SkipNestedLinkedDefinitions;
      InsertAs = args.InsertAs;
      DroppingFileOnRhino = args.DroppingFileOnRhino;
      InsertSourceArchive = args.InsertSourceArchive;
      PromptInsertionPoint = args.PromptInsertionPoint;
      PromptScale = args.PromptScale;
      PromptRotation = args.PromptRotation;
      UniformlyScale = args.UniformlyScale;
      InsertionPoint = args.InsertionPoint;
      Scale = args.Scale;
      RotationAngle = args.RotationAngle;
    }

    /// <summary>
    /// Only the serial number is stored; Document repeats the lookup on every read.
    /// </summary>
    public uint DocumentId { get; set; }
    public RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(DocumentId);
    internal InsertCommandArguments.InsertAsMode InsertAs { get; set; }
    public bool DroppingFileOnRhino { get; set; }
    public bool InsertSourceArchive { get; set; }
    /// <summary>
    /// By default only the insertion point is asked for, scaling is uniform at 1,1,1, and the block
    /// goes in at the origin with no rotation.
    /// </summary>
    public bool PromptInsertionPoint { get; set; } = true;
    public bool PromptScale { get; set; }
    public bool PromptRotation { get; set; }
    public bool UniformlyScale { get; set; } = true;
    public Point3d InsertionPoint { get; set; } = Point3d.Origin;
    /// <summary>
    /// Holds one scale factor per axis in X, Y and Z. UniformScale in the Insert view model reads X
    /// and sets all three.
    /// </summary>
    public Point3d Scale { get; set; } = new Point3d(1, 1, 1);
    /// <summary>
    /// In radians; RotationDegrees converts in both directions.
    /// </summary>
    public double RotationAngle { get; set; }

    internal void CopyTo(InsertCommandArguments args)
    {
      args.DocumentId = DocumentId;
      // Null strings are written as empty strings, so the arguments never get a null name,
      // description, link or path.
      args.BlockName = BlockName ?? "";
      args.BlockDescription = BlockDescription ?? "";
      args.Url = Url ?? "";
      args.UrlDescription = UrlDescription ?? "";
      args.SourceArchive = SourceArchive ?? "";
      args.BlockId = Id;
      args.UpdateType = UpdateType;
      args.LayerStyle = LayerStyle;
      args.SkipNestedLinkedDefinitions = SkipNestedLinkedDefinitions;
      args.InsertAs = InsertAs;
      args.DroppingFileOnRhino = DroppingFileOnRhino;
      args.InsertSourceArchive = InsertSourceArchive;
      args.PromptInsertionPoint = PromptInsertionPoint;
      args.PromptScale = PromptScale;
      args.PromptRotation = PromptRotation;
      args.UniformlyScale = UniformlyScale;
      args.InsertionPoint = InsertionPoint;
      args.Scale = Scale;
      args.RotationAngle = RotationAngle;
    }

    /// <summary>
    /// Clones by a round trip through a temporary InsertCommandArguments. The clone holds exactly
    /// the fields that CopyTo writes and the constructor reads, so a new field must be added to
    /// both or it is lost here.
    /// </summary>
    internal InsertInstanceCommandOptions Copy()
    {
      // The arguments are disposed once the new options have been read from them.
      using (var args = new InsertCommandArguments())
      {
        CopyTo(args);
        return new InsertInstanceCommandOptions(args);
      }
    }
  }

  /// <summary>
  /// The Insert dialog's model: the document's blocks (or a file to insert), and the command
  /// options the dialog edits.
  /// </summary>
  class InsertCommandViewModel : Rhino.UI.ViewModel
  {
    UI.InsertInstanceOptions m_selected_block;

    /// <summary>
    /// doc must not be null, because its serial number is read below. Edits go to a copy of
    /// options, so the caller's object is unchanged. The copy is then bound to doc, to the dropping
    /// flag and to the default insert mode.
    /// </summary>
    internal InsertCommandViewModel(RhinoDoc doc, InsertInstanceCommandOptions options, IntsertCommandDefaults defaults, bool dropping)
    {
      Document = doc;
      Defaults = defaults;
      CommandOptions = options.Copy();
      CommandOptions.DocumentId = doc.RuntimeSerialNumber;
      CommandOptions.DroppingFileOnRhino = dropping;
      CommandOptions.InsertAs = defaults.InsertAs;
      Blocks = UI.InsertInstanceOptions.FromDocument(doc);
      // Preselects the block whose id matches the defaults, then one with a matching name, then
      // the first. With no blocks the selection stays null. Setting it here also copies that
      // block's id, name and description into CommandOptions.
      SelectedBlock = Blocks.FirstOrDefault(b => b.Id == IntsertCommandDefaults.BlockId) ?? Blocks.FirstOrDefault(b => b.BlockName == IntsertCommandDefaults.BlockName) ?? Blocks.FirstOrDefault();
    }

    public RhinoDoc Document { get; }
    internal IntsertCommandDefaults Defaults { get; }
    public InsertInstanceCommandOptions CommandOptions { get; }
    public IList<UI.InsertInstanceOptions> Blocks { get; }
    /// <summary>
    /// Fixed preview settings: wireframe, seen from the top.
    /// </summary>
    public string PreviewDisplayMode => "Wireframe";
    public string PreviewProjection => "Top";

    public UI.InsertInstanceOptions SelectedBlock
    {
      get { return m_selected_block; }
      set
      {
        // Nothing is copied when SetProperty reports no change or the selection is cleared, so
        // name and description edits survive both cases.
        if (!SetProperty(value, ref m_selected_block) || value == null)
          return;
        CommandOptions.Id = value.Id;
        BlockName = value.BlockName;
        BlockDescription = value.BlockDescription;
      }
    }

    public bool DroppingFileOnRhino => CommandOptions.DroppingFileOnRhino;
    public string SourceArchive => CommandOptions.SourceArchive;
    /// <summary>
    /// These pass straight through to CommandOptions, so the dialog always edits the copy made in
    /// the constructor. They raise no change notice on this view model.
    /// </summary>
    public string Url { get => CommandOptions.Url; set => CommandOptions.Url = value; }
    public string UrlDescription { get => CommandOptions.UrlDescription; set => CommandOptions.UrlDescription = value; }
    public string BlockName { get => CommandOptions.BlockName; set => CommandOptions.BlockName = value; }
    public string BlockDescription { get => CommandOptions.BlockDescription; set => CommandOptions.BlockDescription = value; }
    public InstanceDefinitionUpdateType UpdateType { get => CommandOptions.UpdateType; set => CommandOptions.UpdateType = value; }
    public InstanceDefinitionLayerStyle LayerStyle { get => CommandOptions.LayerStyle; set => CommandOptions.LayerStyle = value; }
    public bool SkipNestedLinkedDefinitions { get => CommandOptions.SkipNestedLinkedDefinitions; set => CommandOptions.SkipNestedLinkedDefinitions = value; }
    /// <summary>
    /// Shown as an int; any value set is cast to InsertAsMode as it is, so callers pass that enum's
    /// values.
    /// </summary>
    public int InsertAs { get => (int)CommandOptions.InsertAs; set => CommandOptions.InsertAs = (InsertCommandArguments.InsertAsMode)value; }
    public bool PromptInsertionPoint { get => CommandOptions.PromptInsertionPoint; set => CommandOptions.PromptInsertionPoint = value; }
    public bool PromptScale { get => CommandOptions.PromptScale; set => CommandOptions.PromptScale = value; }
    public bool PromptRotation { get => CommandOptions.PromptRotation; set => CommandOptions.PromptRotation = value; }
    /// <summary>
    /// Reads only X. Setting a value writes it to all three axes, so 2 gives 2,2,2.
    /// </summary>
    public double UniformScale { get => CommandOptions.Scale.X; set => CommandOptions.Scale = new Point3d(value, value, value); }
    /// <summary>
    /// Stored in radians and shown in degrees: 90 here becomes about 1.5708 in RotationAngle.
    /// </summary>
    public double RotationDegrees { get => RhinoMath.ToDegrees(CommandOptions.RotationAngle); set => CommandOptions.RotationAngle = RhinoMath.ToRadians(value); }

    /// <summary>
    /// A dropped file is inserted as a block named after the file, with the remembered link
    /// settings; null when the file does not exist.
    /// </summary>
    public UI.InsertInstanceOptions DoFileDropped(string path)
    {
      // Blank paths, and paths where no file exists, give null, so callers can tell a usable drop
      // from none.
      if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
        return null;
      // The block is named after the file without its extension, so chair.3dm becomes chair. The
      // link is the full path, and the update and layer settings come from the defaults.
      return new UI.InsertInstanceOptions
      {
        BlockName = Path.GetFileNameWithoutExtension(path),
        SourceArchive = path,
        UpdateType = Defaults.UpdateType,
        LayerStyle = Defaults.LayerStyle,
        SkipNestedLinkedDefinitions = Defaults.SkipNestedLinkedDefinitions
      };
    }

    /// <summary>
    /// Builds new arguments on each call. Because InsertCommandArguments is disposable, the caller
    /// owns the result.
    /// </summary>
    internal InsertCommandArguments ToInsertCommandArguments()
    {
      var args = new InsertCommandArguments();
      // InsertSourceArchive is derived, not edited: it is true exactly when a source file path is
      // set, so it is recomputed just before copying.
      CommandOptions.InsertSourceArchive = !string.IsNullOrEmpty(CommandOptions.SourceArchive);
      CommandOptions.CopyTo(args);
      return args;
    }
  }

  /// <summary>
  /// The block properties dialog's model: a block definition's name, description, link and update
  /// settings, edited on CommandArgs.
  /// </summary>
  class BlockPropertiesViewModel : Rhino.UI.ViewModel
  {
    public BlockPropertiesViewModel(RhinoDoc doc, string blockName, InsertInstanceCommandOptions commandArgs, bool isInsertDialog)
    {
      Document = doc;
      // Unlike the Insert view model, this keeps the caller's options object itself, so edits here
      // change it directly.
      CommandArgs = commandArgs;
      IsInsertDialog = isInsertDialog;
      // An explicit block name wins; an empty one falls back to the name already in commandArgs,
      // or to empty. With no document, or no definition of that name, commandArgs is left as it
      // came.
      var idef = doc?.InstanceDefinitions.Find(string.IsNullOrEmpty(blockName) ? commandArgs.BlockName ?? "" : blockName);
      if (idef != null)
      {
        CommandArgs.BlockName = idef.Name;
        CommandArgs.BlockDescription = idef.Description;
        CommandArgs.Id = idef.Id;
      }
    }

    public RhinoDoc Document { get; }
    public InsertInstanceCommandOptions CommandArgs { get; }
    public bool IsInsertDialog { get; }
  }
}
