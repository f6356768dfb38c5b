/*
 * Wraps a native insert-command argument record, held as an IntPtr, so managed code can read and
 * write the block name, descriptions, URL, source archive, boolean prompt flags, enum modes,
 * points, rotation, block id and document serial number. Every property getter and setter goes
 * straight to the native record through UnsafeNativeMethods, so the managed string fields only
 * hold the last value read or written. An instance either owns its record (made by the public
 * constructors and deleted on Dispose or finalization) or borrows one (the internal constructor
 * with autoDelete false). ShowBlockProperties wraps a borrowed pointer, builds view models from it
 * and shows a modal block properties dialog. On Success it copies the edited values back into that
 * same record before returning the result as an int.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Runtime.InteropWrappers;
using System;

namespace Commands.Commands
{
  /// <summary>
  /// Holds one native argument record; m_pointer is the only state the native side sees, and
  /// m_auto_delete decides whether Dispose frees it.
  /// </summary>
  internal class InsertCommandArguments : IDisposable
  {
    // stop clang-format from "fixing" the Rhino enums below
    #region clang_format
    // clang-format off

    public enum InsertAsMode : int
    {
      Block = 0, // IDEF_UPDATE_REDEFINE_BLOCK
      ObjectsInGroup = 1, // IDEF_UPDATE_EXPLODE_TOP_LEVEL
      Objects = 2 // IDEF_UPDATE_EXPLODE_ALL  
    }

    // clang-format on
    #endregion


    # region members
    private string m_block_name;
    /// <summary>
    /// Like m_block_name, these string fields only cache the last value fetched or set. Each getter
    /// overwrites its field from the native record on every call, so the native record stays the
    /// source of truth.
    /// </summary>
    private string m_block_description;
    private string m_url;
    private string m_url_description;
    private string m_source_archive;
    /// <summary>
    /// Defaults to true, so records created by the public constructors are deleted when the
    /// instance is disposed or finalized.
    /// </summary>
    private bool m_auto_delete =true;
    /// <summary>
    /// Native handle used by every property; it becomes IntPtr.Zero after an owning Dispose.
    /// </summary>
    private IntPtr m_pointer;
    #endregion


    #region construction/destruction
    public InsertCommandArguments()
    {
      // Uses the same native constructor as the copy constructor, but passes no source record.
      m_pointer = UnsafeNativeMethods.CRhinoInsertCommandArgs_New(IntPtr.Zero);
    }

    /// <summary>
    /// Borrowing constructor: with autoDelete false, Dispose leaves the record alone, so whoever
    /// supplied pointer stays responsible for freeing it. OnShowBlockProperties uses this path.
    /// </summary>
    internal InsertCommandArguments(IntPtr pointer, bool autoDelete)
    {
      m_pointer = pointer;
      m_auto_delete = autoDelete;
    }

    /// <summary>
    /// Allocates a new owned native record from the source's record. A null source throws
    /// ArgumentException before anything is allocated.
    /// </summary>
    public InsertCommandArguments(InsertCommandArguments source)
    {
      if (source == null)
        throw new System.ArgumentException("source can not be null");
      IntPtr const_ptr_source = source.ConstPointer;
      m_pointer = UnsafeNativeMethods.CRhinoInsertCommandArgs_New(const_ptr_source);
    }

    /// <summary>
    /// Writes the source's values into this instance's existing native record instead of allocating
    /// one, so ownership of m_pointer is unchanged.
    /// </summary>
    public void CopyFrom(InsertCommandArguments source)
    {
      if (source == null)
        throw new System.ArgumentException("source can not be null");
      IntPtr const_ptr_source = source.ConstPointer;
      IntPtr ptr_this = NonConstPointer;
      UnsafeNativeMethods.CRhinoInsertCommandArgs_CopyFrom(const_ptr_source, ptr_this);
    }

    public void Dispose()
    {
      Dispose(true);
    }
    ~InsertCommandArguments()
    {
      Dispose(false);
    }
    /// <summary>
    /// Both Dispose() and the finalizer route here. Only an owned record (m_auto_delete true) is
    /// deleted; a borrowed pointer is left untouched in both cases.
    /// </summary>
    public virtual void Dispose(bool diposing)
    {
      if (m_auto_delete)
      {
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_Delete(ptr);
        // Clearing the handle means later property calls pass IntPtr.Zero rather than the freed
        // address.
        m_pointer = IntPtr.Zero;
      }
    }
    #endregion

    #region public properties
    /// <summary>
    /// The getter fills a temporary StringHolder from the native record, keyed by BlockName. The
    /// setter caches value and pushes it under the same key. The other four string properties
    /// repeat this pattern, each with its own key.
    /// </summary>
    public string BlockName
    {
      get
      {
        IntPtr ptr = ConstPointer;
        // The using block disposes the holder's native string buffer even if GetString throws.
        using (var sh = new StringHolder())
        {
          IntPtr string_ptr = sh.NonConstPointer();
          UnsafeNativeMethods.CRhinoInsertCommandArgs_GetString(ptr, string_ptr, UnsafeNativeMethods.InsertCommandArgsStringConsts.BlockName);
          m_block_name = sh.ToString();
        }
        return m_block_name;
      }
      set
      {
        m_block_name = value;
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetString(ptr, m_block_name, UnsafeNativeMethods.InsertCommandArgsStringConsts.BlockName);
      }
    }

    public string BlockDescription
    {
      get
      {
        IntPtr ptr = ConstPointer;
        using (var sh = new StringHolder())
        {
          IntPtr string_ptr = sh.NonConstPointer();
          UnsafeNativeMethods.CRhinoInsertCommandArgs_GetString(ptr, string_ptr, UnsafeNativeMethods.InsertCommandArgsStringConsts.BlockDescription);
          m_block_description = sh.ToString();
        }
        return m_block_description;
      }
      set
      {
        m_block_description = value;
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetString(ptr, m_block_description, UnsafeNativeMethods.InsertCommandArgsStringConsts.BlockDescription);
      }
    }

    public string Url
    {
      get
      {
        IntPtr ptr = ConstPointer;
        using (var sh = new StringHolder())
        {
          IntPtr string_ptr = sh.NonConstPointer();
          UnsafeNativeMethods.CRhinoInsertCommandArgs_GetString(ptr, string_ptr, UnsafeNativeMethods.InsertCommandArgsStringConsts.Url);
          m_url = sh.ToString();
        }
        return m_url;
      }
      set
      {
        m_url = value;
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetString(ptr, m_url, UnsafeNativeMethods.InsertCommandArgsStringConsts.Url);
      }
    }

    public string UrlDescription
    {
      get 
      { 
        IntPtr ptr = ConstPointer;
        using (var sh = new StringHolder())
        {
          IntPtr string_ptr = sh.NonConstPointer();
          UnsafeNativeMethods.CRhinoInsertCommandArgs_GetString(ptr, string_ptr, UnsafeNativeMethods.InsertCommandArgsStringConsts.UrlDescription);
          m_url_description = sh.ToString();
        }
        return m_url_description;
      }
      set 
      { 
        m_url_description = value;
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetString(ptr, m_url_description, UnsafeNativeMethods.InsertCommandArgsStringConsts.UrlDescription);
      }
    }

    public string SourceArchive
    {
      get
      {
        IntPtr ptr = ConstPointer;
        using (var sh = new StringHolder())
        {
          IntPtr string_ptr = sh.NonConstPointer();
          UnsafeNativeMethods.CRhinoInsertCommandArgs_GetString(ptr, string_ptr, UnsafeNativeMethods.InsertCommandArgsStringConsts.SourceArchive);
          m_source_archive = sh.ToString();
        }
        return m_source_archive;
      }
      set
      {
        m_source_archive = value;
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetString(ptr, m_source_archive, UnsafeNativeMethods.InsertCommandArgsStringConsts.SourceArchive);
      }
    }

    /// <summary>
    /// The boolean flags from here on share one get/set pair of native calls, each distinguished by
    /// its InsertCommandArgsBoolConsts key. Each getter reads the native value on every call rather
    /// than caching it.
    /// </summary>
    public bool DroppingFileOnRhino
    {
      get
      {
        IntPtr ptr = ConstPointer;
        bool rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetBool(ptr, false, UnsafeNativeMethods.InsertCommandArgsBoolConsts.DroppingFileOnRhino);
        return rc;
      }
      set
      {
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetBool(ptr, value, UnsafeNativeMethods.InsertCommandArgsBoolConsts.DroppingFileOnRhino);
      }
    }

    public bool InsertSourceArchive
    {
      get
      {
        IntPtr ptr = ConstPointer;
        bool rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetBool(ptr, false, UnsafeNativeMethods.InsertCommandArgsBoolConsts.InsertSourceArchive);
        return rc;
      }
      set
      {
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetBool(ptr, value, UnsafeNativeMethods.InsertCommandArgsBoolConsts.InsertSourceArchive);
      }
    }

    public bool PromptInsertionPoint
    {
      get
      {
        IntPtr ptr = ConstPointer;
        bool rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetBool(ptr, false, UnsafeNativeMethods.InsertCommandArgsBoolConsts.PromptInsertionPoint);
        return rc;
      }
      set
      {
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetBool(ptr, value, UnsafeNativeMethods.InsertCommandArgsBoolConsts.PromptInsertionPoint);
      }
    }

    public bool PromptRotation
    {
      get
      {
        IntPtr ptr = ConstPointer;
        bool rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetBool(ptr, false, UnsafeNativeMethods.InsertCommandArgsBoolConsts.PromptRotation);
        return rc;
      }
      set
      {
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetBool(ptr, value, UnsafeNativeMethods.InsertCommandArgsBoolConsts.PromptRotation);
      }
    }

    public bool PromptScale
    {
      get
      {
        IntPtr ptr = ConstPointer;
        bool rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetBool(ptr, false, UnsafeNativeMethods.InsertCommandArgsBoolConsts.PromptScale);
        return rc;
      }
      set
      {
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetBool(ptr, value, UnsafeNativeMethods.InsertCommandArgsBoolConsts.PromptScale);
      }
    }

    public bool SkipNestedLinkedDefinitions
    {
      get
      {
        IntPtr ptr = ConstPointer;
        bool rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetBool(ptr, false, UnsafeNativeMethods.InsertCommandArgsBoolConsts.SkipNestedLinkedDefinitions);
        return rc;
      }
      set
      {
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetBool(ptr, value, UnsafeNativeMethods.InsertCommandArgsBoolConsts.SkipNestedLinkedDefinitions);
      }
    }

    public bool UniformlyScale
    {
      get
      {
        IntPtr ptr = ConstPointer;
        bool rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetBool(ptr, false, UnsafeNativeMethods.InsertCommandArgsBoolConsts.UniformlyScale);
        return rc;
      }
      set
      {
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetBool(ptr, value, UnsafeNativeMethods.InsertCommandArgsBoolConsts.UniformlyScale);
      }
    }

    public InsertAsMode InsertAs
    {
      get
      {
        IntPtr ptr = ConstPointer;
        // Example: a stored 1 becomes ObjectsInGroup, while 7 or -1 falls back to Block, so
        // callers never see an undefined enum value.
        int rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetInt(ptr, 0, UnsafeNativeMethods.InsertCommandArgsIntConsts.InsertAs);
        // allowed range [0-2]
        return rc >= 0 && rc <= 2 ? (InsertAsMode)rc : InsertAsMode.Block;
      }
      set
      {
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetInt(ptr, (int)value, UnsafeNativeMethods.InsertCommandArgsIntConsts.InsertAs);
      }
    }

    public InstanceDefinitionLayerStyle LayerStyle
    {
      get
      {
        IntPtr ptr = ConstPointer;
        // As with InsertAs, any value outside 0..2 is returned as
        // InstanceDefinitionLayerStyle.Active instead of being cast blindly.
        int rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetInt(ptr, 0, UnsafeNativeMethods.InsertCommandArgsIntConsts.LayerStyle);
        // allowed range [0-2]
        return rc >= 0 && rc <= 2 ? (InstanceDefinitionLayerStyle)rc : InstanceDefinitionLayerStyle.Active;
      }
      set
      {
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetInt(ptr, (int)value, UnsafeNativeMethods.InsertCommandArgsIntConsts.LayerStyle);
      }
    }

    public InstanceDefinitionUpdateType UpdateType
    {
      get
      {
        IntPtr ptr = ConstPointer;
        // Example: 0, 2 and 3 cast directly, while 1, 4 or a negative value come back as Static.
        int rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetInt(ptr, 0, UnsafeNativeMethods.InsertCommandArgsIntConsts.UpdateType);
        // allowed values 0, 2 and 3
        return rc == 0 || (rc >= 2 && rc <= 3) ? (InstanceDefinitionUpdateType)rc : InstanceDefinitionUpdateType.Static;
      }
      set
      {
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetInt(ptr, (int)value, UnsafeNativeMethods.InsertCommandArgsIntConsts.UpdateType);
      }
    }

    /// <summary>
    /// This is the native document serial number, a uint, not a Guid.
    /// </summary>
    public uint DocumentId
    {
      get
      {
        IntPtr ptr = ConstPointer;
        uint id = UnsafeNativeMethods.CRhinoInsertCommandArgs_DocSerialNumber(ptr);
        return id;
      }
      set
      {
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetDocSerialNumber(ptr, value);
      }
    }

    public Point3d InsertionPoint
    {
      get
      {
        IntPtr ptr = ConstPointer;
        // The getter starts rc at Point3d.Unset, so it returns Unset whenever the native call
        // leaves rc unwritten.
        Point3d rc = Point3d.Unset;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_GetPoint(ptr, ref rc, UnsafeNativeMethods.InsertCommandArgsPointConsts.InsertionPoint);
        return rc;
      }
      set
      {
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetPoint(ptr, value, UnsafeNativeMethods.InsertCommandArgsPointConsts.InsertionPoint);
      }
    }

    /// <summary>
    /// Uses the same point-slot calls as InsertionPoint with its own key, and likewise starts from
    /// Unset.
    /// </summary>
    public Point3d Scale
    {
      get
      {
        IntPtr ptr = ConstPointer;
        Point3d rc = Point3d.Unset;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_GetPoint(ptr, ref rc, UnsafeNativeMethods.InsertCommandArgsPointConsts.Scale);
        return rc;
      }
      set
      {
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetPoint(ptr, value, UnsafeNativeMethods.InsertCommandArgsPointConsts.Scale);
      }
    }

    public Guid BlockId
    {
      get
      {
        IntPtr ptr = ConstPointer;
        Guid id = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetBlockId(ptr);
        return id;
      }
      set
      {
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetBlockId(ptr, value);
      }
    }

    public double RotationAngle
    {
      get
      {
        IntPtr ptr = ConstPointer;
        double angle = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetRotation(ptr);
        return angle;
      }
      set
      {
        IntPtr ptr = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetRotation(ptr, value);
      }
    }
    #endregion

  
    #region pointer helpers
    /// <summary>
    /// Both helpers return the same handle. Getters use ConstPointer, while setters, CopyFrom and
    /// Dispose use NonConstPointer.
    /// </summary>
    internal IntPtr NonConstPointer {  get { return m_pointer; } }
    internal IntPtr ConstPointer { get { return m_pointer; } }
    #endregion

  }

  /// <summary>
  /// The static field holds a delegate to OnShowBlockProperties, keeping it reachable for as long
  /// as the type is loaded.
  /// </summary>
  internal class ShowBlockProperties
  {
    internal delegate int ShowBlockPropertiesCallback(IntPtr hWndParent, IntPtr argsPointer);
    internal static ShowBlockPropertiesCallback ShowBlockPropertiesWindow = OnShowBlockProperties;


    static int OnShowBlockProperties(IntPtr hWndParent, IntPtr argsPointer)
    {
      // Because autoDelete is false, args borrows argsPointer: neither disposal nor finalization
      // of args deletes the record, and the caller keeps ownership.
      var args = new Commands.InsertCommandArguments(argsPointer, autoDelete: false);

      // The options wrap args, and the document used by the view model comes from those options.
      var insertOptions = new ViewModels.InsertInstanceCommandOptions(args);
      var doc = insertOptions.Document;

      // InitBlockPropertiesVM will use both command args and global document instance definition table to initialize
      // the block properties VM, which will make a copy of the relevant IDEF data in command args if they are defined
      // in the instance definition table, otherwise, it will keep the command args values unchanged.
      var viewModel = new ViewModels.BlockPropertiesViewModel(doc, string.Empty, insertOptions, isInsertDialog: true);

      var dlg = UI.BlockPropertiesPanel.CreateDialog(viewModel, false);

      Eto.Forms.Window parentWindow = null;

      // A zero parent handle parents the dialog to Rhino's main Eto window. Otherwise the given
      // native handle is wrapped as an Eto window.
      if (hWndParent == IntPtr.Zero)
        parentWindow = Rhino.UI.RhinoEtoApp.MainWindow;
      else
        parentWindow = Rhino.UI.Runtime.PlatformServiceProvider.Service.GetEtoWindow(hWndParent);

      // Only a Success result writes edits back. args has no storage besides the borrowed pointer,
      // so anything copied into it lands in the caller's record.
      var rc = dlg.ShowModal(parentWindow);
      if(rc == Result.Success)
        viewModel.CommandArgs.CopyTo(args);

      // The Result enum is returned as its integer value to match the delegate signature.
      return (int)rc;
    }
  }
}
