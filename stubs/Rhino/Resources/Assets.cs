// Stand-in for the host's image resources (Rhino.Resources.Assets, ResourceIds): the host's art is not here, so each
// resource it names is a blank placeholder (a transparent 16x16 icon, or bitmap of that size) made in code.
using System.Collections.Generic;
using System.IO;

namespace Rhino.Resources
{
  public static class ResourceIds
  {
    public const string BoxEditIco = "Rhino.UI.Resources.BoxEdit.ico";
    public const string DocumentUsertextIco = "Rhino.UI.Resources.DocumentUsertext.ico";
    public const string MacroEditorIco = "Rhino.UI.Resources.MacroEditor.ico";
    public const string PointDeviationIco = "Rhino.UI.Resources.PointDeviation.ico";
  }

  /// <summary>One image of the host, with its platform variants and scaled copies.</summary>
  public class ResourceFile
  {
    internal ResourceFile(string resourceName) { ResourceName = resourceName; }
    public string ResourceName { get; }
    public string MacResourceName => null;
    public string WindowsResourceName => null;
    public List<string> ScalePropertyNames { get; } = new List<string>();
  }

  public static class Assets
  {
    public static class Rhino
    {
      /// <summary>
      /// Only these four names are held, so every TryGet below gives null for any other resource
      /// name, where the host's dictionary holds its whole image set.
      /// </summary>
      public static Dictionary<string, ResourceFile> ResourceDictionary { get; } = new Dictionary<string, ResourceFile>
      {
        { ResourceIds.BoxEditIco, new ResourceFile(ResourceIds.BoxEditIco) },
        { ResourceIds.DocumentUsertextIco, new ResourceFile(ResourceIds.DocumentUsertextIco) },
        { ResourceIds.MacroEditorIco, new ResourceFile(ResourceIds.MacroEditorIco) },
        { ResourceIds.PointDeviationIco, new ResourceFile(ResourceIds.PointDeviationIco) }
      };

      public static class SystemDrawing
      {
        public static class Icons
        {
          public static System.Drawing.Icon TryGet(string resourceName) =>
            ResourceDictionary.ContainsKey(resourceName) ? BlankIcon.SystemDrawingIcon() : null;
        }
      }

      public static class Eto
      {
        public static class Icons
        {
          public static global::Eto.Drawing.Image TryGet(string resourceName) =>
            ResourceDictionary.ContainsKey(resourceName) ? new global::Eto.Drawing.Icon(new MemoryStream(BlankIcon.Bytes())) : null;
        }

        public static class Bitmaps
        {
          public static global::Eto.Drawing.Image TryGet(string resourceName) =>
            ResourceDictionary.ContainsKey(resourceName) ? new global::Eto.Drawing.Bitmap(16, 16, global::Eto.Drawing.PixelFormat.Format32bppRgba) : null;
        }
      }
    }
  }

  /// <summary>A transparent 16x16, 32-bit icon file made in memory.</summary>
  static class BlankIcon
  {
    internal static byte[] Bytes()
    {
      const int size = 16;
      var stream = new MemoryStream();
      var w = new BinaryWriter(stream);
      var image_size = 40 + size * size * 4 + size * 4;
      w.Write((short)0); w.Write((short)1); w.Write((short)1);
      w.Write((byte)size); w.Write((byte)size); w.Write((byte)0); w.Write((byte)0);
      w.Write((short)1); w.Write((short)32); w.Write(image_size); w.Write(22);
      w.Write(40); w.Write(size); w.Write(size * 2); w.Write((short)1); w.Write((short)32);
      w.Write(0); w.Write(0); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
      w.Write(new byte[size * size * 4]);
      w.Write(new byte[size * 4]);
      return stream.ToArray();
    }

    internal static System.Drawing.Icon SystemDrawingIcon() => new System.Drawing.Icon(new MemoryStream(Bytes()));
  }
}
