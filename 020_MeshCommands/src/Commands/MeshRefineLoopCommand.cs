/*
 * Runs a hidden command that refines a mesh by Loop subdivision using a formula chosen on the
 * command line. The inherited option hooks are extended so the formula option is added and its
 * index kept, and that index is later matched to read the user's choice back.
 */
namespace MeshCommands.Commands
{
  [System.Runtime.InteropServices.Guid("a2a32145-0ef8-48a5-98bc-ff0118f336be")]
  [Rhino.Commands.CommandStyle(Rhino.Commands.Style.Hidden)]
  public class MeshRefineLoopCommand : RefinementCommandWithCreaseEdgeOptions
  {
    public override string EnglishName
    {
      get { return "TestMeshRefineLoop"; }
    }

    /// <summary>
    /// Stays Centroid until the user switches the option, and also seeds the option's initial
    /// choice.
    /// </summary>
    private Rhino.Geometry.MeshRefinements.LoopFormula m_formula = Rhino.Geometry.MeshRefinements.LoopFormula.Centroid;

    protected override Rhino.Geometry.Mesh RunCommandSpecialization(Rhino.Geometry.Mesh mesh, Rhino.Geometry.MeshRefinements.RefinementSettings ops)
    {
      return Rhino.Geometry.Mesh.CreateRefinedLoopMesh(mesh, m_formula, ops);
    }

    private int m_formula_option_index;
    protected override void OptionsAddAdditional(Rhino.Input.Custom.GetObject go)
    {
      // Add an additional option commands here
      base.OptionsAddAdditional(go);
      m_formula_option_index = go.AddOptionEnumList("Formula", m_formula);
    }

    protected override void OptionsOnSwitch(Rhino.Input.Custom.GetObject go, Rhino.Input.Custom.CommandLineOption commandLineOption, int optionIndex)
    {
      // Handle additional option commands here
      base.OptionsOnSwitch(go, commandLineOption, optionIndex);
      // Only the index saved in OptionsAddAdditional identifies this option, so that method must
      // run first.
      if (optionIndex == m_formula_option_index)
        m_formula = go.GetSelectedEnumValue<Rhino.Geometry.MeshRefinements.LoopFormula>();
    }
  }
}
