/*
 * Gives Grasshopper the display name of this component assembly.
 */
using Grasshopper.Kernel;

namespace IOComponents
{
  public class IOComponentsInfo : GH_AssemblyInfo
  {
    public override string Name => "IO Components";
  }
}
