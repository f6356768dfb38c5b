// Stand-in for the host's exploding of block instances and object visibility (InstanceObject.Explode,
// RhinoObject.Visible): an instance's pieces are copies of its definition's objects (nested instances exploded in
// turn), not in the document, each with its attributes and the transform that places it; the pieces themselves are
// not moved. An object is visible unless it is hidden or deleted.
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public partial class RhinoObject
  {
    public bool Visible => !IsHidden && !IsDeleted;
  }

  public partial class InstanceObject
  {
    public void Explode(bool quiet, out RhinoObject[] pieces, out ObjectAttributes[] pieceAttributes, out Transform[] pieceTransforms)
    {
      var objects = new List<RhinoObject>();
      var attributes = new List<ObjectAttributes>();
      var xforms = new List<Transform>();
      Collect(this, InstanceXform, objects, attributes, xforms);
      pieces = objects.ToArray();
      pieceAttributes = attributes.ToArray();
      pieceTransforms = xforms.ToArray();
    }

    static void Collect(InstanceObject instance, Transform xform, List<RhinoObject> objects, List<ObjectAttributes> attributes, List<Transform> xforms)
    {
      var definition = instance.InstanceDefinition;
      if (definition == null) return;
      foreach (var piece in definition.GetObjects())
      {
        if (piece is InstanceObject nested)
          Collect(nested, xform * nested.InstanceXform, objects, attributes, xforms);
        else
        {
          objects.Add(instance.Document.Objects.NewPiece(piece));
          attributes.Add(piece.Attributes.Duplicate());
          xforms.Add(xform);
        }
      }
    }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    /// <summary>A copy of the object, of its kind, outside the table.</summary>
    internal RhinoObject NewPiece(RhinoObject piece) => NewObject(piece.Geometry.Duplicate(), piece.Attributes.Duplicate());
  }
}
