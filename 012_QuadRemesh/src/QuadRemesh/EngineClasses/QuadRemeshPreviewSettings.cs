namespace QuadRemesh.EngineClasses
{
  /// <summary>The values a preview was made with; a preview is redone when any of them changes.</summary>
  public class QuadRemeshPreviewSettings
  {
    public bool CreaseSubD { get; set; }
    public bool CreateSubD { get; set; }
    public bool RefitMesh { get; set; }
    public int CurveInterpType { get; set; }
    public double WeldAngle { get; set; }
    public QuadRemeshSettings RemesherSettings { get; set; }
  }
}
