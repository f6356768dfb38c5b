using System;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.DocObjects;

namespace BlockEdit
{
  /// <summary>
  /// Used to specify which InPlaceEditorCommand.RefTool to run.
  /// </summary>
  public enum CommandToRun
  {
    /// <summary>
    /// No tool is running.
    /// </summary>
    None,
    /// <summary>
    /// Add objects tool.
    /// </summary>
    AddObject,

    /// <summary>
    /// Remove objects tool.
    /// </summary>
    RemoveObject,

    /// <summary>
    /// Move base point tool.
    /// </summary>
    BasePoint,

    /// <summary>
    /// Apply changes and continue.
    /// </summary>
    ApplyInPlaceEditItemChanges,
  }

  /// <summary>
  /// codes in sorted order
  /// </summary>
  internal static class TypeCode
  {
    /// <summary>
    /// Chunk type codes as bit flags; TCODE_ANONYMOUS_CHUNK is the OR of the CRC and user bits,
    /// 0x40008000.
    /// </summary>
    public const uint TCODE_USER = 0x40000000;
    public const uint TCODE_CRC = 0x00008000;
    public const uint TCODE_ANONYMOUS_CHUNK = TCODE_CRC | TCODE_USER;
    public const uint TCODE_TABLE = 0x10000000;
    public const uint TCODE_TABLEREC = 0x20000000;
    public const uint TCODE_ENDOFTABLE = 0xFFFFFFFF;
    public const uint TCODE_ENDOFFILE = 0x00007FFF;
  }
}
