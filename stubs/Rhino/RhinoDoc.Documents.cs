// Stand-in for the host's open documents (Rhino.RhinoDoc.FromRuntimeSerialNumber, Path, Open, FindFile and the
// open-document events): the host opens a file by reading it through its import plug-ins into a new document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Rhino
{
  public partial class RhinoDoc
  {
    static readonly List<RhinoDoc> g_documents = new List<RhinoDoc>();

    public static event EventHandler<DocumentOpenEventArgs> EndOpenDocument;

    public string Path { get; private set; }

    public static RhinoDoc FromRuntimeSerialNumber(uint serialNumber) => g_documents.FirstOrDefault(d => d.RuntimeSerialNumber == serialNumber);

    /// <summary>The document of the file, opened now or before (wasAlreadyOpen); null when no import plug-in reads it.</summary>
    public static RhinoDoc Open(string filePath, out bool wasAlreadyOpen)
    {
      var path = System.IO.Path.GetFullPath(filePath);
      var doc = g_documents.FirstOrDefault(d => d.Path == path);
      wasAlreadyOpen = doc != null;
      if (doc != null) return doc;
      doc = new RhinoDoc { Path = path };
      BeginOpenDocument?.Invoke(null, new DocumentOpenEventArgs(doc, path));
      var ok = Runtime.StandInHost.ReadFile(doc, path, new PlugIns.FileReadOptions { OpenMode = true });
      EndOpenDocument?.Invoke(null, new DocumentOpenEventArgs(doc, path));
      if (ok) return doc;
      g_documents.Remove(doc);
      return null;
    }

    /// <summary>The full path of the file, looked for as given, then beside the document's file; empty when not found.</summary>
    public string FindFile(string fileName)
    {
      if (string.IsNullOrWhiteSpace(fileName)) return "";
      if (File.Exists(fileName)) return System.IO.Path.GetFullPath(fileName);
      var beside = Path == null ? null : System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path), System.IO.Path.GetFileName(fileName));
      return beside != null && File.Exists(beside) ? beside : "";
    }
  }
}

namespace Rhino.Runtime
{
  public static partial class StandInHost
  {
    /// <summary>Reads the file into the document with the import plug-in for its extension; false when none reads it.</summary>
    internal static bool ReadFile(RhinoDoc doc, string path, PlugIns.FileReadOptions options)
    {
      var p = FindImporter(System.IO.Path.GetExtension(path), options, out _, out var index);
      return p != null && File.Exists(path) && p.Read(System.IO.Path.GetFullPath(path), index, doc, options);
    }
  }
}
