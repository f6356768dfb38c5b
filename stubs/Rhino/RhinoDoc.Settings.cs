// Stand-in for more of the host's document (Rhino.RhinoDoc): tolerances, default attributes, views and the document
// events plug-ins subscribe to (the stand-in host opens no files and makes no new documents, so they are not raised).
using System;

namespace Rhino
{
  public partial class RhinoDoc
  {
    DocObjects.Tables.ViewTable m_views;

    public DocObjects.Tables.ViewTable Views => m_views ?? (m_views = new DocObjects.Tables.ViewTable());
    public double ModelAngleToleranceRadians { get; set; } = RhinoMath.ToRadians(1.0);
    public double ModelAngleToleranceDegrees => RhinoMath.ToDegrees(ModelAngleToleranceRadians);

    public DocObjects.ObjectAttributes CreateDefaultAttributes() => new DocObjects.ObjectAttributes();

    public static event EventHandler<DocumentOpenEventArgs> BeginOpenDocument;
    public static event EventHandler<DocumentEventArgs> NewDocument;
  }

  public class DocumentOpenEventArgs : DocumentEventArgs
  {
    internal DocumentOpenEventArgs(RhinoDoc doc, string fileName) : base(doc) { FileName = fileName; }
    public string FileName { get; }
  }
}
