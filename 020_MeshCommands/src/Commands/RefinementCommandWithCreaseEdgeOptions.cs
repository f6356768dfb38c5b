using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.MeshRefinements;
using Rhino.Input;
using Rhino.Input.Custom;

namespace MeshCommands.Commands
{
  /// <summary>
  /// A mesh refinement command: picks meshes with the refinement options (passes, naked edges) and the subclass's
  /// own, has the subclass refine each one and puts the result in its place.
  /// </summary>
  public abstract class RefinementCommandWithCreaseEdgeOptions : Command
  {
    private readonly OptionInteger m_level = new OptionInteger(1, 1, 5);
    private CreaseEdges m_naked_edges = CreaseEdges.Auto;
    private int m_naked_edges_option_index;

    protected abstract Mesh RunCommandSpecialization(Mesh mesh, RefinementSettings ops);

    /// <summary>
    /// Adds the options; the prompt is rebuilt after every option, so list options show their current value.
    /// </summary>
    protected virtual void OptionsAddAdditional(GetObject go)
    {
      var level = m_level;
      go.AddOptionInteger("Level", ref level);
      m_naked_edges_option_index = go.AddOptionEnumList("NakedEdges", m_naked_edges);
    }

    protected virtual void OptionsOnSwitch(GetObject go, CommandLineOption commandLineOption, int optionIndex)
    {
      if (optionIndex == m_naked_edges_option_index)
        m_naked_edges = go.GetSelectedEnumValue<CreaseEdges>();
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var go = new GetObject();
      go.SetCommandPrompt("Select meshes to refine");
      go.GeometryFilter = ObjectType.Mesh;
      go.SubObjectSelect = false;
      while (true)
      {
        go.ClearCommandOptions();
        OptionsAddAdditional(go);
        var rc = go.GetMultiple(1, 0);
        if (rc == GetResult.Object)
          break;
        if (rc != GetResult.Option)
          return go.CommandResult();
        OptionsOnSwitch(go, go.Option(), go.OptionIndex());
      }

      var ops = new RefinementSettings { Level = m_level.CurrentValue, NakedEdgeMode = m_naked_edges };
      foreach (var objref in go.Objects())
      {
        var refined = RunCommandSpecialization(objref.Mesh(), ops);
        if (refined == null)
        {
          RhinoApp.WriteLine("Unable to refine the mesh.");
          return Result.Failure;
        }
        doc.Objects.Replace(objref, refined);
      }
      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
