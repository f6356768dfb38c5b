/*
 * Wraps one document hatch pattern as a list row, pairing it with a display name and two
 * permission flags. CanDelete and CanRename recompute their answer from the wrapped pattern on
 * every read and store it in their backing field. Because of that, a value assigned through either
 * setter lasts only until the next read. Name raises a change notification for bound views, while
 * HatchPattern is a plain property that both flag getters read. That means HatchPattern must be
 * assigned before either flag is read.
 */
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.UI;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Runtime;
using Rhino.FileIO;

namespace Commands.UI.DocumentProperties
{
  class HatchItem : ViewModel
  {
    bool m_can_delete;
    bool m_can_rename;
    string m_name;

    ///<summary>
    ///Return false if the hatch pattern is a reference, a system component,
    ///has a locked name or is one of the default hatch patterns.
    ///</summary>
    public bool CanDelete
    {
      get
      {
        // Starts at true, and the first matching check clears it. Any one match gives false, so
        // the order of the branches does not change the result.
        m_can_delete = true;
        if (HatchPattern.IsReference)
        {
          m_can_delete = false;
        }
        else if (HatchPattern.IsSystemComponent)
        {
          m_can_delete = false;
        }
        else if (HatchPattern.NameIsLocked)
        {
          m_can_delete = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Grid.Name)
        {
          // Names are compared with ==, which is exact and case-sensitive. For example, a pattern
          // named like a default but differing only in letter case is still deletable.
          m_can_delete = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Dash.Name)
        {
          m_can_delete = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Grid60.Name)
        {
          m_can_delete = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Hatch1.Name)
        {
          m_can_delete = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Hatch2.Name)
        {
          m_can_delete = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Hatch3.Name)
        {
          m_can_delete = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Plus.Name)
        {
          m_can_delete = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Solid.Name)
        {
          m_can_delete = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Squares.Name)
        {
          m_can_delete = false;
        }
        // The backing field is overwritten on every read, so it always holds the latest computed
        // answer.
        return m_can_delete;
      }
      set
      {
        // Stored value is replaced the next time the getter runs.
        m_can_delete = value;
      }
    }

    public bool CanRename
    {
      get
      {
        // Applies the same checks, in the same order, as CanDelete, so the two flags always agree.
        m_can_rename = true;
        if (HatchPattern.IsReference)
        {
          m_can_rename = false;
        }
        else if (HatchPattern.IsSystemComponent)
        {
          m_can_rename = false;
        }
        else if (HatchPattern.NameIsLocked)
        {
          m_can_rename = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Grid.Name)
        {
          m_can_rename = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Dash.Name)
        {
          m_can_rename = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Grid60.Name)
        {
          m_can_rename = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Hatch1.Name)
        {
          m_can_rename = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Hatch2.Name)
        {
          m_can_rename = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Hatch3.Name)
        {
          m_can_rename = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Plus.Name)
        {
          m_can_rename = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Solid.Name)
        {
          m_can_rename = false;
        }
        else if (HatchPattern.Name == Rhino.DocObjects.HatchPattern.Defaults.Squares.Name)
        {
          m_can_rename = false;
        }
        return m_can_rename;
      }
      set
      {
        m_can_rename = value;
      }
    }

    public string Name
    {
      get { return m_name; }
      set
      {
        // The notification is raised only when SetProperty reports that the stored name actually
        // changed.
        if (SetProperty(value, ref m_name))
        {
          RaisePropertyChanged("Name");
        }
      }
    }

    /// <summary>
    /// If this is null, reading CanDelete or CanRename throws a NullReferenceException, because
    /// both getters dereference it first.
    /// </summary>
    public HatchPattern HatchPattern { get; set; }
  }
}
