// Stand-in for the host's analysis meshing parameters (Rhino.RhinoDoc.GetAnalysisMeshingParameters): the defaults.
using Rhino.Geometry;

namespace Rhino
{
  public partial class RhinoDoc
  {
    public MeshingParameters GetAnalysisMeshingParameters() => MeshingParameters.Default;
  }
}
