namespace RhinoSplash
{
  /// <summary>One link of a news or tips feed.</summary>
  internal class LinkData
  {
    public string Url { get; set; }
    public string Label { get; set; }
    public string ToolTip { get; set; }
  }
}
