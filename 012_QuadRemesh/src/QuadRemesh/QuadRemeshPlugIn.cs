using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI;

namespace QuadRemesh
{
  ///<summary>
  /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
  /// class. DO NOT create instances of this class yourself. It is the
  /// responsibility of Rhino to create an instance of this class.</para>
  ///</summary>
  public class QuadRemeshPlugIn : PlugIn
  {
    /// <summary>
    /// The host creates this instance when the plug-in loads; Instance points to it.
    /// </summary>
    public QuadRemeshPlugIn()
    {
      Instance = this;
    }

    ///<summary>Gets the only instance of the QuadRemeshPlugIn plug-in.</summary>
    public static QuadRemeshPlugIn Instance { get; private set; }

    /// <summary>
    /// No load-time setup; loading always reports success.
    /// </summary>
    protected override LoadReturnCode OnLoad (ref string errorMessage)
    {
      return LoadReturnCode.Success;
    }
  }
}
