namespace QuadRemesh.EngineClasses
{
  /// <summary>
  /// The remesh options as the dialog, the command line and the saved settings hold them. A new instance holds the
  /// defaults that "reset" goes back to.
  /// </summary>
  public class QuadRemeshSettings
  {
    public int TargetQuadCount { get; set; } = 2000;
    /// <summary>0 to 100 percent.</summary>
    public double AdaptiveSize { get; set; } = 50;
    public bool AdaptiveQuadCount { get; set; } = true;
    public bool DetectHardEdges { get; set; } = true;
    public bool UseIndexedNormals { get; set; }
    /// <summary>0 off, 1 smart, 2 strict.</summary>
    public int UseBrepFacesMode { get; set; }
    /// <summary>The mirrored axes as letters in X, Y, Z order, e.g. "XZ"; empty for none.</summary>
    public string SymmetryAxis { get; set; } = string.Empty;
    public double TargetEdgeLength { get; set; }
    /// <summary>When on, the quad count comes from the target edge length instead of TargetQuadCount.</summary>
    public bool UseTargetEdgeLength { get; set; }
  }
}
