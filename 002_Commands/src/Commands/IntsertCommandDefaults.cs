using System;
using System.Linq;
using Commands.ViewModels;
using Rhino.DocObjects;

namespace Commands.Commands
{
  /// <summary>
  /// Instance properties hold the per-run option defaults, while the static block name and id are
  /// shared by every instance.
  /// </summary>
  class IntsertCommandDefaults
  {
    /// <summary>
    /// The static constructor sets the block name to empty rather than null, so readers can compare
    /// it without a null check.
    /// </summary>
    static IntsertCommandDefaults()
    {
      BlockName = string.Empty;
      BlockId = Guid.Empty;
    }

    /// <summary>
    /// These values are the fallbacks used when Settings has nothing valid stored.
    /// </summary>
    public IntsertCommandDefaults()
    {
      InsertAs = InsertCommandArguments.InsertAsMode.Block;
      UpdateType = InstanceDefinitionUpdateType.Static;
      LayerStyle = InstanceDefinitionLayerStyle.None;
      SkipNestedLinkedDefinitions = false;
    }

    /// <summary> If the last input is to block, as block, embedded,
    /// layer from block, and skip nested xref do the rest of the options.
    /// Then save the insert_as_mode, update_type, layer_style, skip_nested_xrefs.
    /// Next time, restore the insert_as mode, update_type, layer_style, and skip_nested_xrefs.
    /// if update_type is static or embedded then the value of skip_nested_xrefs do not matter.</summary>
    public InsertCommandArguments.InsertAsMode InsertAs { get; set; }

    public InstanceDefinitionUpdateType UpdateType { get; set; }
    public InstanceDefinitionLayerStyle LayerStyle { get; set; }
    public bool SkipNestedLinkedDefinitions { get; set; }

    public static string BlockName { get; set; }
    public static Guid BlockId { get; set; }
  }
}
