/*
 * Computes an offset copy of one mesh on demand and caches it until Amount or Direction changes.
 * Result runs Process, which chooses among three Mesh.Offset calls by direction: Unset, zero, or
 * an explicit vector.
 */
using System;
using System.Diagnostics;
using Rhino.Geometry;

namespace MeshUtilities
{
  class Thickener
  {
    Mesh _sourceMesh;
    double _amount;
    Vector3d _direction;
    bool _processed;

    Mesh _thickenedMesh;
    Vector3d _autoDirection = Vector3d.Unset;

    public Thickener(Mesh mesh)
    {
      if (null == mesh)
        throw new ArgumentNullException("Null mesh passed to Thickener");
      _sourceMesh = mesh;
      Amount = 1;
      Direction = Vector3d.Unset;
      UnProcess();
    }

    /// <summary>  
    /// Get/Set the thicken amount;
    /// </summary>  
    public double Amount { get { return _amount; } set 
      { if (_amount != value) 
        {
          _amount = value;
          UnProcess();
        }
     }
    }
    /// <summary>  
    /// Get/Set the thicken direction;
    /// </summary>  
    public Vector3d Direction
    {
      get { return _direction; }
      set
      {
        if (_direction != value)
        {
          _direction = value;
          UnProcess();
        }
      }
    }

    /// <summary>  
    /// Get the automatically calculated thicken direction;
    /// </summary>  
    public Vector3d AutoDirection
    {
      get
      {
        // An explicit non-zero direction wins. Otherwise the vertex normals are summed, unitized
        // and cached once. For example, (0,0,1) and (0,1,0) give about (0,0.707,0.707). A zero
        // sum, including a mesh with no normals, falls back to the Z axis.
        if (_direction.IsValid && !_direction.IsZero)
          return _direction;
        if (!_autoDirection.IsValid)
        {
          _autoDirection = Vector3d.Zero;
          foreach (Vector3f normal in _sourceMesh.Normals)
          {
            Vector3d v = normal;
            _autoDirection += v;
          }
          if (!_autoDirection.Unitize())
            _autoDirection = Vector3d.ZAxis;
        }
        return _autoDirection;
      }
    }

    void UnProcess()
    {
      _thickenedMesh = null;
      _processed = false;
    }

    public void Process()
    {
      if (_processed)
        return;

      // An Unset direction offsets with no direction argument. Every branch passes the amount
      // negated, and the two directional calls also negate the direction.
      if (!Direction.IsValid)
      {
        _thickenedMesh = _sourceMesh.Offset(-Amount, true);
      }
      else if (!Direction.IsZero)
      {
        _thickenedMesh = _sourceMesh.Offset(-Amount, true, -Direction);
      }
      else
      {
        _thickenedMesh = _sourceMesh.Offset(-Amount, true, -AutoDirection);
      }

      _processed = true;
    }

    public void Result(out Mesh meshOut)
    {
      Process();
      meshOut = _thickenedMesh;
    }
  }
}
