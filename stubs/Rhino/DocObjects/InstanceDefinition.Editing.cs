// Stand-in for the host's block definition edits (Rhino.DocObjects.InstanceDefinition.SourceArchive, UpdateType,
// UsesDefinition; InstanceDefinitionTable.ModifyGeometry, ModifySourceArchive, RefreshLinkedBlock). A linked
// definition is read from its file through the import plug-ins, as the host's Import would read it, and read again
// when the host is idle after its file changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public enum InstanceDefinitionUpdateType
  {
    Static = 0,
    Embedded = 1,
    LinkedAndEmbedded = 2,
    Linked = 3
  }

  public partial class InstanceDefinition
  {
    public string SourceArchive { get; internal set; } = "";
    public InstanceDefinitionUpdateType UpdateType { get; internal set; }
    /// <summary>When the linked file was last read (or linked).</summary>
    internal DateTime m_file_time;

    /// <summary>0 when this definition does not use the other, 1 when it holds an instance of it, 2 or more when nested deeper.</summary>
    public int UsesDefinition(int otherIdefIndex)
    {
      foreach (var obj in m_objects)
      {
        if (!(obj.Geometry is InstanceReferenceGeometry reference)) continue;
        var nested = obj.Document.InstanceDefinitions.FirstOrDefault(d => d.Id == reference.ParentIdefId);
        if (nested == null) continue;
        if (nested.Index == otherIdefIndex) return 1;
        var depth = nested.UsesDefinition(otherIdefIndex);
        if (depth > 0) return depth + 1;
      }
      return 0;
    }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class InstanceDefinitionTable
  {
    RhinoObject[] DefinitionObjects(IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
    {
      var attribute_list = attributes?.ToList() ?? new List<ObjectAttributes>();
      // Each piece is a document object of its geometry's kind (a text object for a text), as in the host.
      return geometry.Select((g, i) => m_doc.Objects.NewObject(g.Duplicate(), i < attribute_list.Count ? attribute_list[i]?.Duplicate() : null)).ToArray();
    }

    /// <summary>The definition's objects become copies of the geometry; false for no geometry or no such definition.</summary>
    public bool ModifyGeometry(int idefIndex, IEnumerable<GeometryBase> newGeometry, IEnumerable<ObjectAttributes> newAttributes)
    {
      var objects = DefinitionObjects(newGeometry ?? new GeometryBase[0], newAttributes);
      if (idefIndex < 0 || idefIndex >= Count || objects.Length == 0) return false;
      this[idefIndex].m_objects = objects;
      return true;
    }

    public bool ModifySourceArchive(int idefIndex, string sourceArchive, InstanceDefinitionUpdateType updateType, bool quiet)
    {
      if (idefIndex < 0 || idefIndex >= Count) return false;
      this[idefIndex].SourceArchive = sourceArchive ?? "";
      this[idefIndex].UpdateType = updateType;
      var path = m_doc.FindFile(sourceArchive);
      this[idefIndex].m_file_time = path == "" ? DateTime.MinValue : File.GetLastWriteTimeUtc(path);
      return true;
    }

    /// <summary>A linked definition's objects read again from its file; false when the file is not there or gives nothing.</summary>
    public bool RefreshLinkedBlock(InstanceDefinition definition)
    {
      var path = definition == null ? null : m_doc.FindFile(definition.SourceArchive);
      if (string.IsNullOrEmpty(path)) return false;
      var scratch = new RhinoDoc();
      definition.m_file_time = File.GetLastWriteTimeUtc(path);
      if (!Runtime.StandInHost.ReadFile(scratch, path, new PlugIns.FileReadOptions { BatchMode = true, ImportMode = true }))
        return false;
      return ModifyGeometry(definition.Index, scratch.Objects.Select(o => o.Geometry), scratch.Objects.Select(o => o.Attributes));
    }

    /// <summary>The linked definitions whose file changed since it was read are read again (the host's update of linked blocks).</summary>
    internal void RefreshChangedLinkedBlocks()
    {
      foreach (var definition in this.Where(d => d.UpdateType == InstanceDefinitionUpdateType.Linked || d.UpdateType == InstanceDefinitionUpdateType.LinkedAndEmbedded).ToList())
      {
        var path = m_doc.FindFile(definition.SourceArchive);
        if (path != "" && File.GetLastWriteTimeUtc(path) > definition.m_file_time && RefreshLinkedBlock(definition))
          RhinoApp.WriteLine("Linked block \"{0}\" updated from {1}.", definition.Name, path);
      }
    }
  }
}
