// Stand-in for the host's model-file reader (Rhino.FileIO.File3dm): the stand-in reads no geometry, only the notes of a
// model file in its own plain layout: a first line "3dm model (stand-in)", then sections that each start with a line
// "[Name]"; the lines of the "[Notes]" section are the notes. Such files carry no preview image.
using System;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Rhino.FileIO
{
  public partial class File3dm
  {
    public const string StandInHeader = "3dm model (stand-in)";

    /// <summary>The model's notes, or null when the file is missing, not in the stand-in layout or has none.</summary>
    public static string ReadNotes(string path)
    {
      if (!File.Exists(path)) return null;
      var lines = File.ReadAllLines(path);
      if (lines.Length == 0 || lines[0] != StandInHeader) return null;
      var start = Array.IndexOf(lines, "[Notes]");
      if (start < 0) return null;
      var notes = lines.Skip(start + 1).TakeWhile(l => !(l.StartsWith("[") && l.EndsWith("]")));
      return string.Join("\r\n", notes);
    }

    public static Bitmap ReadPreviewImage(string path) => null;
  }
}
