// Stand-in for the host's SubD validity and disposal (SubD.IsValid, Dispose): a control net is valid when it has faces;
// nothing native is held.
using System;

namespace Rhino.Geometry
{
  public partial class SubD : IDisposable
  {
    public bool IsValid => m_faces.Count > 0;
    public void Dispose() { }
  }
}
