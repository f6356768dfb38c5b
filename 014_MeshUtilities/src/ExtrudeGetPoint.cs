using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Display;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace MeshUtilities
{
  /// <summary>
  /// Point getter that previews the extrusion as the cursor moves. It holds one MeshExtruder per
  /// selected object id, and all of them share the same translation.
  /// </summary>
  class ExtrudeGetPoint : GetPoint
  {
    MeshSubObjectSelection _meshSubObjectSelection;
    Dictionary<Guid, MeshExtruder> _extruders;
    Transform _transform;
    bool _uvnMode;
    ExtrudeDirection _direction;

    public ExtrudeGetPoint(RhinoDoc document, MeshSubObjectSelection meshSubObjectSelection, ExtrudeDirection direction, bool uvnMode)
    {
      _meshSubObjectSelection = meshSubObjectSelection;
      // These setters run before _extruders exists, so they skip propagation. Each extruder gets
      // Transform and UVN directly in the loop below.
      UvnMode = uvnMode;
      Direction = direction;
      Document = document;

      StartPoint = Point3d.Unset;
      CurrentPoint = Point3d.Unset;
      // Both points are still Unset here, so this yields a zero translation.
      Transform = ComputeTransform();

      _extruders = new Dictionary<Guid, MeshExtruder>();
      foreach (KeyValuePair<Guid, List<ComponentIndex>> kv in _meshSubObjectSelection.ObjectComponenIndices)
      {
        Guid id = kv.Key;
        List<ComponentIndex> cil = kv.Value;

        MeshObject mo = Document.Objects.FindId(id) as MeshObject;
        if (mo == null)
        {
          // Every id in the selection must resolve to a MeshObject, otherwise construction stops.
          throw new ArgumentException("Invalid objects passed to ExtrudeGetPoint");
        }

        var extruder = new MeshExtruder(mo.MeshGeometry, cil);
        extruder.Transform = Transform;
        extruder.UVN = UvnMode;
        _extruders[id] = extruder;
      }
   }

    /// <summary>
    /// Compute the tranformation for the extrusion direction and amount
    /// </summary>
    /// <param name="amountInput">
    /// Amount of extrusion or -Double.MaxValue to compute amount
    /// from the start and current point values
    /// </param>
    /// <returns></returns>
    Transform ComputeTransform(double amountInput = -Double.MaxValue)
    {
      var unitDirection = Vector3d.Zero;
      double amount = 0;
      // -Double.MaxValue marks "no typed amount". Any other value, including zero or a negative,
      // is used as the distance along the axis.
      if (amountInput != -Double.MaxValue)
      {
        // method called to set the transformation from some other
        // user input - use that input value
        switch (Direction)
        {
          case ExtrudeDirection.Free:
            // A typed amount in Free mode has no picked direction, so it goes along world Z.
            unitDirection = Vector3d.ZAxis;
            break;
          case ExtrudeDirection.X:
            unitDirection = Vector3d.XAxis;
            break;
          case ExtrudeDirection.Y:
            unitDirection = Vector3d.YAxis;
            break;
          case ExtrudeDirection.Z:
            unitDirection = Vector3d.ZAxis;
            break;
        }

        amount = amountInput;
      }
      else
      {
        // method called for a getpoint mouse move. The user hasn't
        // entered any direction/distance input. Compute those values
        // from the start and current points. The start point must
        // be valid in order for this to work.
        if (StartPoint.IsValid)
        {
          if (CurrentPoint.IsValid)
          {
            switch (Direction)
            {
              case ExtrudeDirection.Free:
                // Free moves by the whole cursor offset, e.g. start (0,0,0) and current (1,2,3)
                // translate by (1,2,3).
                unitDirection = CurrentPoint - StartPoint;
                amount = 1;
                break;
              case ExtrudeDirection.X:
                unitDirection = Vector3d.XAxis;
                // Only the component along the axis counts, e.g. start (0,0,0) and current (2,5,1)
                // give an X move of 2.
                amount = Vector3d.XAxis * (CurrentPoint - StartPoint);
                break;
              case ExtrudeDirection.Y:
                unitDirection = Vector3d.YAxis;
                amount = Vector3d.YAxis * (CurrentPoint - StartPoint);
                break;
              case ExtrudeDirection.Z:
                unitDirection = Vector3d.ZAxis;
                amount = Vector3d.ZAxis * (CurrentPoint - StartPoint);
                break;
            }
          }
        }
      }

      return Transform.Translation(amount * unitDirection);
    }

    public Point3d StartPoint
    {
      get;
      set;
    }

    Point3d CurrentPoint
    {
      get;
      set;
    }

    protected override void OnMouseMove(GetPointMouseEventArgs e)
    {
      CurrentPoint = e.Point;
      // Recomputed before the base call, so handlers of this move see the new translation.
      Transform = ComputeTransform();
      base.OnMouseMove(e);
    }

    protected override void OnDynamicDraw(GetPointDrawEventArgs e)
    {
      if (StartPoint != Point3d.Unset)
      {
        e.Display.DrawPoint(StartPoint, System.Drawing.Color.White);
      }
      if (CurrentPoint != Point3d.Unset)
      {
        e.Display.DrawPoint(CurrentPoint, System.Drawing.Color.White);
      }

      if (_extruders != null)
      {
        foreach (MeshExtruder extruder in _extruders.Values)
        {
          // Each extruder's Transform is kept in step with this getter's Transform by the setter
          // below, so these lines match the current translation.
          Line[] lines = extruder.PreviewLines;
          e.Display.DrawLines(lines, System.Drawing.Color.Black);
        }
      }
    }

    public Transform Transform
    {
      get { return _transform; }
      set
      {
        // Extruders are only touched when the value actually changes.
        if (_transform != value)
        {
          if (_extruders != null)
          {
            foreach (KeyValuePair<Guid, MeshExtruder> kv in _extruders)
            {
              kv.Value.Transform = value;
            }
          }

          _transform = value;
        }
      }
    }

    public bool UvnMode
    {
      get { return _uvnMode; }
      set
      {
        if (_uvnMode != value)
        {
          if (_extruders != null)
          {
            foreach (KeyValuePair<Guid, MeshExtruder> kv in _extruders)
            {
              kv.Value.UVN = value;
            }
          }
          _uvnMode = value;
        }
      }
    }

    public ExtrudeDirection Direction
    {
      get { return _direction; }
      set
      {
        if (_direction != value)
        {
          // The field is assigned first because ComputeTransform reads Direction.
          _direction = value;
          Transform = ComputeTransform();
        }
      }
    }

    public RhinoDoc Document
    {
      get;
      private set;
    }

    public Vector3d DirectionVector
    {
      get
      {
        var direction = Vector3d.Zero;
        switch (Direction)
        {
          case ExtrudeDirection.Free:
            // Free has no fixed axis. The command only adds a constraint line when the direction
            // is not Free.
            direction = Vector3d.Zero;
            break;
          case ExtrudeDirection.X:
            direction = Vector3d.XAxis;
            break;
          case ExtrudeDirection.Y:
            direction = Vector3d.YAxis;
            break;
          case ExtrudeDirection.Z:
            direction = Vector3d.ZAxis;
            break;
        }

        return direction;
      }
    }

    /// <summary>
    /// Call this method after the extrude get point method finishes with a result of number
    /// or point in order to get the extruded meshes
    /// </summary>
    /// <returns>
    /// Dictionary containing the resulting extruded meshes. Guid is object Id and Mesh is
    /// the extrusion result
    /// </returns>
    public Dictionary<Guid, Mesh> ExtrudedMeshes()
    {
      // A typed number replaces the mouse-derived translation. For a point result, the last mouse
      // move already set it.
      if (Result() == GetResult.Number)
      {
        // user has typed in a specific depth
        Transform = ComputeTransform(Number());
      }

      // Otherwise the user is selecting a point and the transform has already
      // been calculated for each the input starting and ending points.

      var meshes = new Dictionary<Guid, Mesh>();

      foreach (KeyValuePair<Guid, MeshExtruder> kv in _extruders)
      {
        Mesh newMesh;
        // The command treats a null mesh here as a failed object.
        kv.Value.ExtrudedMesh(out newMesh);
        meshes.Add(kv.Key, newMesh);
      }

      return meshes;
    }
  }
}
