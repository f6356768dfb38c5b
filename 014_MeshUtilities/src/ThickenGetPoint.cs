/*
 * Drives an interactive point pick that sets a thickening amount for a set of meshes. Each picked
 * mesh gets its own Thickener, and the point is kept on a line through the reference point along
 * the averaged automatic direction of those thickeners. Moving the mouse turns the point's signed
 * distance along that line into Amount, which the property setter passes to every thickener. The
 * dynamic draw previews each thickener's current result. ThickenedMeshes is read after the pick
 * and prefers a typed number over the amount set by the mouse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace MeshUtilities
{
  class ThickenGetPoint : GetPoint
  {
    #region constructors

    /// <summary>
    /// Throws ArgumentException if any reference is not a mesh object.
    /// </summary>
    public ThickenGetPoint(RhinoDoc document, List<ObjRef> objects, Point3d referencePoint, double amount, Vector3d direction)
    {
      _objectSelection = objects;
      Amount = amount;
      Direction = direction;
      Document = document;
      ReferencePoint = referencePoint;
      CurrentPoint = referencePoint;

      // Until this dictionary exists, the Amount and Direction setters only store their values,
      // and ConstrainVector returns the world Z axis.
      _thickeners = new Dictionary<Guid, Thickener>();
      foreach (var objRef in _objectSelection)
      {
        var meshObject = objRef.Object() as MeshObject;
        if (null == meshObject)
        {
          throw new ArgumentException("Invalid objects passed to ThickenGetPoint");  
        }

        // Each new thickener copies the Amount and Direction held at this moment.
        var thickener = new Thickener(meshObject.MeshGeometry);
        thickener.Amount = Amount;
        thickener.Direction = Direction;
        _thickeners[objRef.ObjectId] = thickener;
      }

      // Once the thickeners exist, the constraint line is set again using their averaged
      // direction.
      Constrain(ReferencePoint, ReferencePoint + ConstrainVector);
    }

    #endregion

    #region properties

    public Point3d ReferencePoint
    {
      get
      {
        return _referencePoint;
      }
      set
      {
        // A changed reference point recomputes Amount from the current point and moves the
        // constraint line to start at the new point.
        if (_referencePoint != value)
        {
          _referencePoint = value;
          if (CurrentPoint.IsValid)
          {
            Amount = (CurrentPoint - ReferencePoint) * ConstrainVector;
          }
          Constrain(ReferencePoint, ReferencePoint + ConstrainVector);
        }
      }
    }

    /// <summary>
    /// Sums the AutoDirection of every thickener and unitizes the sum. If the sum cannot be
    /// unitized, for example when two directions cancel out, the world Z axis is used instead.
    /// </summary>
    private Vector3d ConstrainVector
    {
      get
      {
        var rc = Vector3d.ZAxis;
        if (null != _thickeners)
        {
          rc = Vector3d.Zero;
          foreach (var pair in _thickeners)
          {
            rc += pair.Value.AutoDirection;
          }
          if (!rc.Unitize())
          {
            rc = Vector3d.ZAxis;
          }
        }
        return rc;
      }
    }


    private Point3d CurrentPoint { get; set; }

    #endregion

    #region overrides

    protected override void OnMouseMove(GetPointMouseEventArgs e)
    {
      CurrentPoint = e.Point;
      // The dot product gives the signed distance along the constraint direction. For example, a
      // reference point at the origin, direction Z and a current point at (3, 4, 2) give an Amount
      // of 2.
      Amount = (CurrentPoint - ReferencePoint) * ConstrainVector;
      base.OnMouseMove(e);
    }

    protected override void OnDynamicDraw(GetPointDrawEventArgs e)
    {
      if(ReferencePoint != Point3d.Unset)
      {
        e.Display.DrawPoint(ReferencePoint, Color.White);
      }
      if (CurrentPoint != Point3d.Unset)
      {
        e.Display.DrawPoint(CurrentPoint, Color.White);
      }
      if (null != _thickeners)
      {
        foreach (var thickener in _thickeners.Values)
        {
          Mesh mesh;
          // The preview asks every thickener for a fresh result each time a frame is drawn.
          thickener.Result(out mesh);
          if (null != mesh)
          {
            e.Display.DrawMeshWires(mesh, Color.Black);
          }
        }
      }
    }
    #endregion

    #region settings properties

    public double Amount
    {
      get
      {
        return _amount;
      }
      set
      {
        // Assigning an equal value does nothing, so the thickeners are updated only on a real
        // change.
        if (_amount != value)
        {
          if (null != _thickeners)
          {
            foreach (var pair in _thickeners)
            {
              pair.Value.Amount = value;
            }
          }
          _amount = value;
        }
      }
    }

    public Vector3d Direction
    {
      get
      {
        return _direction;
      }
      set
      {
        if (_direction != value)
        {
          if (null != _thickeners)
          {
            foreach (var pair in _thickeners)
            {
              pair.Value.Direction = value;
            }
          }
          _direction = value;
        }
      }
    }

    public RhinoDoc Document { get; private set; }

    #endregion

    #region methods

    public Dictionary<Guid, Mesh> ThickenedMeshes()
    {
      // A number typed at the prompt replaces the amount set by the mouse before the results are
      // built.
      if (Result() == GetResult.Number)
      {
        Amount = Number();
      }

      var meshes = new Dictionary<Guid, Mesh>();
      foreach (var pair in _thickeners)
      {
        Mesh mesh;
        pair.Value.Result(out mesh);
        // Results are keyed by object id, so the caller can replace each object with its thickened
        // mesh.
        meshes.Add(pair.Key, mesh);
      }
      return meshes;
    }
    #endregion

    #region member variables
    private Point3d _referencePoint;
    private List<ObjRef> _objectSelection;
    private Dictionary<Guid, Thickener> _thickeners;
    private double _amount;
    private Vector3d _direction;
    #endregion
  }
}
