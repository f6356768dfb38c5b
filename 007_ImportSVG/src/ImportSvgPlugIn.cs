/*
 * Registers .svg as an importable type. Each read copies the plug-in's remembered object type and
 * grouping choice into SvgFileReadOptions and hands the file to SvgReader. Only scripted (batch)
 * reads first pass through GetOptions, where those remembered choices can be changed on the
 * command line.
 */
using System;
using Rhino;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;

namespace Import_SVG
{
  /// <summary>
  /// Imports SVG files through SvgReader. Scripted imports take the options from the command
  /// line; otherwise the last ones chosen are used.
  /// </summary>
  public class ImportSvgPlugIn : FileImportPlugIn
  {
    /// <summary>
    /// The list position is the ObjectType value passed to the reader: 0 curves, 1 hatches, 2
    /// surfaces.
    /// </summary>
    static readonly string[] g_object_types = { "Curves", "Hatches", "Surfaces" };
    /// <summary>
    /// Starts at 0, so imports make curves until another type is chosen; the values persist for the
    /// plug-in's lifetime.
    /// </summary>
    int m_object_type;
    bool m_retain_grouping = true;

    protected override FileTypeList AddFileTypes(FileReadOptions options)
    {
      var types = new FileTypeList();
      types.AddFileType("Scalable Vector Graphics (*.svg)", "svg");
      return types;
    }

    protected override bool ReadFile(string filename, int index, RhinoDoc doc, FileReadOptions options)
    {
      // A cancelled prompt stops the import before the file is opened.
      if (options.BatchMode && !GetOptions())
        return false;

      var svg_options = new SvgFileReadOptions(options)
      {
        ObjectType = m_object_type,
        RetainGrouping = m_retain_grouping,
        GroupCurveObjectPaths = m_retain_grouping
      };
      return new SvgReader(filename, doc, svg_options).ReadFile();
    }

    bool GetOptions()
    {
      var go = new GetOption();
      go.SetCommandPrompt("SVG import options");
      go.AcceptNothing(true);
      // The options are rebuilt on every pass so the prompt shows the values just chosen; the loop
      // ends only on a non-option result.
      while (true)
      {
        var retain_grouping = new OptionToggle(m_retain_grouping, "No", "Yes");
        go.ClearCommandOptions();
        var object_type = go.AddOptionList("ObjectType", g_object_types, m_object_type);
        go.AddOptionToggle("RetainGrouping", ref retain_grouping);
        var res = go.Get();
        // Enter, which AcceptNothing allows, returns true and keeps the choices; Escape returns
        // false.
        if (GetResult.Option != res)
          return GetResult.Cancel != res;
        if (go.OptionIndex() == object_type)
          m_object_type = go.Option().CurrentListOptionIndex;
        // Read after every option pick; the toggle object is bound by ref, so this picks up a
        // change to RetainGrouping and is harmless otherwise.
        m_retain_grouping = retain_grouping.CurrentValue;
      }
    }
  }
}
