using Rhino.PlugIns;

namespace Import_SVG
{
  /// <summary>
  /// What the SvgReader is asked to make: ObjectType 0 keeps filled shapes as curves, 1 makes
  /// solid hatches and 2 planar surfaces. The debug members add the path commands' own curves.
  /// </summary>
  internal class SvgFileReadOptions
  {
    internal SvgFileReadOptions(FileReadOptions options)
    {
      Options = options;
    }

    internal FileReadOptions Options { get; }
    internal int ObjectType { get; set; }
    internal bool RetainGrouping { get; set; }
    internal bool GroupCurveObjectPaths { get; set; }
    internal bool AddDebugCurves { get; set; }
    internal int DebugStartCurveIndex { get; set; } = -1;
    internal int DebugEndCurveIndex { get; set; } = -1;
    internal bool DebugObjectNaming { get; set; }
  }
}
