namespace BlockEdit
{
  using System;

  using Rhino;
  using Rhino.DocObjects;
  using Rhino.FileIO;
  using Rhino.Geometry;
  using Rhino.PlugIns;

  /// <summary>
  /// The block instance being edited in place: the instance, its definition, where the instance puts the definition
  /// and the insertion point picked for it, which moves when the changes are applied.
  /// </summary>
  public class EditItem
  {
    public EditItem(Guid instanceId, Guid definitionId, Transform instanceXform)
    {
      InstanceId = instanceId;
      DefinitionId = definitionId;
      InstanceXform = instanceXform;
    }

    public Guid InstanceId { get; }
    public Guid DefinitionId { get; }
    public Transform InstanceXform { get; set; }

    /// <summary>The new insertion point in model coordinates, or null while it stays where it is.</summary>
    public Point3d? InsertionPoint { get; set; }
  }

  /// <summary>
  /// What an editor edits: its edit item, and whether the model has been prepared for it (the definition's objects
  /// copied in, the rest locked). Written with the document while an edit runs.
  /// </summary>
  public class EditItemCollection
  {
    public EditItem EditItem { get; internal set; }
    public bool ModelPreparedForEdit { get; internal set; }

    public bool WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
    {
      archive.WriteGuid(EditItem.InstanceId);
      archive.WriteGuid(EditItem.DefinitionId);
      archive.WriteBool(EditItem.InsertionPoint.HasValue);
      var point = EditItem.InsertionPoint ?? Point3d.Origin;
      archive.WriteDouble(point.X);
      archive.WriteDouble(point.Y);
      archive.WriteDouble(point.Z);
      return !archive.WriteErrorOccured;
    }

    /// <summary>The objects were saved with their BlockEdit data, so the model read with them is prepared as it was.</summary>
    public bool ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
    {
      var instance_id = archive.ReadGuid();
      var definition_id = archive.ReadGuid();
      var moved = archive.ReadBool();
      var point = new Point3d(archive.ReadDouble(), archive.ReadDouble(), archive.ReadDouble());
      if (archive.ReadErrorOccured || !(doc.Objects.FindId(instance_id) is InstanceObject instance))
        return false;
      EditItem = new EditItem(instance_id, definition_id, instance.InstanceXform) { InsertionPoint = moved ? point : (Point3d?)null };
      ModelPreparedForEdit = true;
      return true;
    }
  }
}
