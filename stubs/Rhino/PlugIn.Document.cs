// Stand-in for the host's plug-in document data (Rhino.PlugIns.PlugIn.ShouldCallWriteDocument, WriteDocument,
// ReadDocument): the host asks each plug-in for its data when a document is saved and hands it back when read.
using Rhino.FileIO;

namespace Rhino.PlugIns
{
  public abstract partial class PlugIn
  {
    protected virtual bool ShouldCallWriteDocument(FileWriteOptions options) => false;
    protected virtual void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options) { }
    protected virtual void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options) { }
  }
}
