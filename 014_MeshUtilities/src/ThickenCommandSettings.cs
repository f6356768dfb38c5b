/*
 * Keeps a single lazily created settings object holding the thicken command's fixed-direction
 * flag; the value lives only in memory for as long as the process runs.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace MeshUtilities
{
  class ThickenCommandSettings
  {
    #region constructor
    /// <summary>
    /// The constructor is private, so Instance is the only way to get an object.
    /// </summary>
    private ThickenCommandSettings()
    { }
    #endregion

    #region properties unsaved settings
    public static ThickenCommandSettings Instance
    {
      get
      {
        if (null == _instance)
        {
          _instance = new ThickenCommandSettings();
        }
        return _instance;
      }
    }

    public bool FixedDirection
    {
      get
      {
        return _fixedDirection;
      }
      set
      {
        _fixedDirection = value;
      }
    }
    #endregion

    #region member variables

    private static ThickenCommandSettings _instance;
    private bool _fixedDirection;
    #endregion
  }
}
