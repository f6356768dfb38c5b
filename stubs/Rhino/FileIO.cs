// Stand-in for the host's file I/O types: file type lists and read options (Rhino.PlugIns), write options and the PLY
// writer the host provides to plug-ins, which writes real PLY files (Rhino.FileIO).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;

namespace Rhino.PlugIns
{
  public class FileTypeList
  {
    internal readonly List<(string Description, string[] Extensions, bool ShowOptionsButton)> Types = new List<(string, string[], bool)>();

    public FileTypeList() { }
    public FileTypeList(string description, string extension) { AddFileType(description, extension); }

    public int AddFileType(string description, string extension) => AddFileType(description, extension, false);
    public int AddFileType(string description, string extension, bool showOptionsButtonInFileDialog)
    {
      Types.Add((description, new[] { extension }, showOptionsButtonInFileDialog));
      return Types.Count - 1;
    }
    public int AddFileType(string description, string extension1, string extension2, bool showOptionsButtonInFileDialog)
    {
      Types.Add((description, new[] { extension1, extension2 }, showOptionsButtonInFileDialog));
      return Types.Count - 1;
    }
    public int AddFileType(string description, IEnumerable<string> extensions)
    {
      Types.Add((description, extensions.ToArray(), false));
      return Types.Count - 1;
    }

    internal int IndexOf(string extension) => Types.FindIndex(t => t.Extensions.Any(e => string.Equals(e.TrimStart('.'), extension.TrimStart('.'), StringComparison.OrdinalIgnoreCase)));
  }

  public class FileReadOptions
  {
    public bool BatchMode { get; set; }
    public bool ImportMode { get; set; }
  }
}

namespace Rhino.FileIO
{
  public class FileWriteOptions
  {
    public bool SuppressDialogBoxes { get; set; }
    public bool WriteSelectedObjectsOnly { get; set; }
  }

  public class FilePlyWriteOptions
  {
    public FilePlyWriteOptions(FileWriteOptions options) { WriteOptions = options; }
    internal FileWriteOptions WriteOptions { get; }
    public bool ExportASCII { get; set; }
    public bool ExportNormals { get; set; }
    public bool ExportColors { get; set; }
    public bool ExportMaterial { get; set; }
  }

  public static class FilePly
  {
    /// <summary>
    /// Writes the document's meshes (the selected ones when the options say so) as one PLY mesh: vertices with
    /// normals and colours as asked, then faces as vertex lists.
    /// </summary>
    public static WriteFileResult Write(string filename, RhinoDoc doc, FilePlyWriteOptions options)
    {
      var mesh = new Mesh();
      foreach (var obj in doc.Objects.Where(o => !options.WriteOptions.WriteSelectedObjectsOnly || o.IsSelected(false) > 0))
        if (obj.Geometry is Mesh m)
          mesh.Append(m);
      if (mesh.Faces.Count == 0)
      {
        RhinoApp.WriteLine("No meshes to export.");
        return WriteFileResult.Failure;
      }
      var normals = options.ExportNormals;
      if (normals && mesh.Normals.Count != mesh.Vertices.Count)
        mesh.Normals.ComputeNormals();
      var colors = options.ExportColors && mesh.VertexColors.Count == mesh.Vertices.Count;

      var header = new StringBuilder();
      header.Append("ply\n");
      header.Append(options.ExportASCII ? "format ascii 1.0\n" : "format binary_little_endian 1.0\n");
      header.AppendFormat("element vertex {0}\n", mesh.Vertices.Count);
      header.Append("property float x\nproperty float y\nproperty float z\n");
      if (normals) header.Append("property float nx\nproperty float ny\nproperty float nz\n");
      if (colors) header.Append("property uchar red\nproperty uchar green\nproperty uchar blue\n");
      header.AppendFormat("element face {0}\n", mesh.Faces.Count);
      header.Append("property list uchar int vertex_indices\nend_header\n");

      using (var stream = File.Create(filename))
      {
        var bytes = Encoding.ASCII.GetBytes(header.ToString());
        stream.Write(bytes, 0, bytes.Length);
        if (options.ExportASCII)
        {
          var text = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\n" };
          for (var i = 0; i < mesh.Vertices.Count; i++)
          {
            var v = mesh.Vertices[i];
            var line = new List<string> { F(v.X), F(v.Y), F(v.Z) };
            if (normals) line.AddRange(new[] { F(mesh.Normals[i].X), F(mesh.Normals[i].Y), F(mesh.Normals[i].Z) });
            if (colors) line.AddRange(new[] { mesh.VertexColors[i].R.ToString(), mesh.VertexColors[i].G.ToString(), mesh.VertexColors[i].B.ToString() });
            text.WriteLine(string.Join(" ", line));
          }
          foreach (var f in mesh.Faces)
            text.WriteLine(f.IsQuad ? $"4 {f.A} {f.B} {f.C} {f.D}" : $"3 {f.A} {f.B} {f.C}");
          text.Flush();
        }
        else
        {
          var bin = new BinaryWriter(stream);
          for (var i = 0; i < mesh.Vertices.Count; i++)
          {
            var v = mesh.Vertices[i];
            bin.Write(v.X); bin.Write(v.Y); bin.Write(v.Z);
            if (normals) { bin.Write(mesh.Normals[i].X); bin.Write(mesh.Normals[i].Y); bin.Write(mesh.Normals[i].Z); }
            if (colors) { bin.Write(mesh.VertexColors[i].R); bin.Write(mesh.VertexColors[i].G); bin.Write(mesh.VertexColors[i].B); }
          }
          foreach (var f in mesh.Faces)
          {
            var vi = f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C };
            bin.Write((byte)vi.Length);
            foreach (var i in vi) bin.Write(i);
          }
          bin.Flush();
        }
      }
      return WriteFileResult.Success;
    }

    static string F(float x) => x.ToString("R", CultureInfo.InvariantCulture);
  }
}
