// Stand-in for more of the host's dimension style (Rhino.DocObjects.DimensionStyle): named copies and disposal; and
// model files (Rhino.FileIO.File3dm), which the stand-in host can neither read nor write.
using System;

namespace Rhino.DocObjects
{
  public partial class DimensionStyle : IDisposable
  {
    /// <summary>A copy under another name and id, as a child of the given parent (Guid.Empty for none).</summary>
    public DimensionStyle Duplicate(string newName, Guid newId, Guid newParentId)
    {
      var rc = Duplicate();
      rc.Name = newName;
      rc.Id = newId;
      rc.Index = -1;
      rc.ParentId = newParentId;
      return rc;
    }

    public void Dispose() { }
  }
}

namespace Rhino.FileIO
{
  /// <summary>
  /// A model file being made or read. The stand-in host cannot read or write its model files: the tables are kept in
  /// memory, reading gives nothing and Write says so and fails.
  /// </summary>
  public partial class File3dm : IDisposable
  {
    public class File3dmSettings
    {
      public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Millimeters;
      public double ModelAbsoluteTolerance { get; set; } = 0.001;
      public double ModelRelativeTolerance { get; set; } = 0.01;
      public double ModelAngleToleranceRadians { get; set; } = RhinoMath.ToRadians(1.0);
    }

    readonly RhinoDoc m_doc = new RhinoDoc();

    public File3dmSettings Settings { get; } = new File3dmSettings();
    public System.Collections.Generic.List<DocObjects.Layer> AllLayers { get; } = new System.Collections.Generic.List<DocObjects.Layer>();
    public DocObjects.Tables.InstanceDefinitionTable AllInstanceDefinitions => m_doc.InstanceDefinitions;
    public DocObjects.Tables.ObjectTable Objects => m_doc.Objects;

    /// <summary>The stand-in host writes no model files.</summary>
    public bool Write(string path, int version)
    {
      RhinoApp.WriteLine("Unable to write {0}: the stand-in host writes no model files.", path);
      return false;
    }

    public void Dispose() { }

    /// <summary>The stand-in host reads no model files: no styles.</summary>
    public static DocObjects.DimensionStyle[] ReadDimensionStyles(string path) => null;
  }
}
