// ReSharper disable once CheckNamespace
namespace MeshUtilities
{

  /// <summary>
  /// Free leaves the direction unconstrained; X, Y and Z lock it to that axis.
  /// </summary>
  enum ExtrudeDirection
  {
    Free, X, Y, Z
  }

}
