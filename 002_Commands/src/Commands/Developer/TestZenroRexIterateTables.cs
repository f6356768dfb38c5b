/*
 * Writes each layer and dimension style in the document to the command line, showing its deleted
 * and reference flags, then lists the plot widths returned by PlotWidth.GetPlotWidths with their
 * type, text and width.
 */
using Commands.Internal;
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden)]
  public class TestZenroRexIterateTables : Command
  {
    public override string EnglishName
    {
      get { return "TestZenroRexIterateTables"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      RhinoApp.WriteLine("Layer table >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
      foreach (var layer in doc.Layers)
      {
        RhinoApp.WriteLine($"{layer.Name} : IsDeleted={layer.IsDeleted} : IsReference={layer.IsReference}");
      }

      RhinoApp.WriteLine("DimensionStyles >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
      foreach (var dimstyle in doc.DimStyles)
      {
        RhinoApp.WriteLine($"{dimstyle.Name} : IsDeleted={dimstyle.IsDeleted} : IsReference={dimstyle.IsReference}");
      }

      // The widths come back through the out parameter, which the loop then walks; the call's
      // return value is not used.
      PlotWidth.GetPlotWidths(RhinoGetPlotWidthArgs.ALL, true, out var all_widths);
      foreach (var width in all_widths)
      {
        RhinoApp.WriteLine($"Print width: Type({width.Type}) Text({width.Text}) Width({width.Width})");
      }

      return Result.Success;
    }
  }
}
