/*
 * Drives a panel that edits the size, scale, position and rotation of the selected objects through
 * their bounding box. Document, command, selection and view events collect selected object ids
 * into a sorted list. UpdatePanelControls then recomputes the box corners and pivot, loads the
 * twelve numeric view models and resets the pending transform. Any property change whose name
 * contains "value" reaches Apply, and CalculateTransform combines size or scale, move and
 * rotation. The result is either one shared Xform or one Xform per object in local mode, and
 * TransformObjects hands it to ApplyBoxEditCommand and runs that command. Settings are stored per
 * document in its string table and mirrored into the plug-in's BoxEdit settings.
 */
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Commands.Commands.BoxEdit
{
  /// <summary>
  /// Holds the panel state for one document, identified by its runtime serial number, so events
  /// from other documents can be filtered out.
  /// </summary>
  class BoxEditViewModel : ViewModel
  {
    /// <summary>
    /// Compared against the integer PivotMode setting through casts. MdBbox (0) uses the per-axis
    /// pivot choices in m_pivot, MdGumball uses the gumball origin, and MdBlockInsertionPoint uses
    /// a block instance's insertion point.
    /// </summary>
    public enum EPivotMode
    {
      MdBbox,
      MdGumball,
      MdBlockInsertionPoint
    }

    bool m_enable_ui;
    int m_maximum_decimal_places;
    bool m_events_hooked;
    bool m_allow_draw;
    /// <summary>
    /// Records whether the last edit came from a size control, so CalculateBoundingBox recomputes
    /// with the same choice between the size path and the scale path.
    /// </summary>
    bool m_do_size;
    /// <summary>
    /// Set for the duration of CalculateTransform. The transform code calls Set on the size and
    /// scale controls, and any value change that reaches Apply while this is set does not start a
    /// nested calculation.
    /// </summary>
    bool m_in_transform_calculation;
    readonly BoxEditViewDraw m_draw;
    BoxEditNumericUpDownViewModel m_size_x_view_model;
    BoxEditNumericUpDownViewModel m_size_y_view_model;
    BoxEditNumericUpDownViewModel m_size_z_view_model;
    BoxEditNumericUpDownViewModel m_scale_x_view_model;
    BoxEditNumericUpDownViewModel m_scale_y_view_model;
    BoxEditNumericUpDownViewModel m_scale_z_view_model;
    BoxEditNumericUpDownViewModel m_position_x_view_model;
    BoxEditNumericUpDownViewModel m_position_y_view_model;
    BoxEditNumericUpDownViewModel m_position_z_view_model;
    BoxEditNumericUpDownViewModel m_rotation_x_view_model;
    BoxEditNumericUpDownViewModel m_rotation_y_view_model;
    BoxEditNumericUpDownViewModel m_rotation_z_view_model;
    /// <summary>
    /// Plane.Unset whenever the document reports no gumball plane; UseGumBallPivot checks for that
    /// value.
    /// </summary>
    Plane m_gumball_plane = Plane.Unset;
    /// <summary>
    /// The four lock flags start from the plug-in's BoxEdit settings and are written back there
    /// whenever their properties change.
    /// </summary>
    bool m_size_lock = CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").GetBool("SizeLock", false);
    bool m_scale_lock = CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").GetBool("ScaleLock", false);
    bool m_position_lock = CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").GetBool("PositionLock", false);
    bool m_rotation_lock = CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").GetBool("RotationLock", false);
    /// <summary>
    /// Per-axis pivot choice, read by CalculatePivotPoint: 0 takes the minimum corner coordinate, 2
    /// the maximum, and any other value the midpoint. SetPivotLocation clamps the entries to 0..2.
    /// </summary>
    readonly int[] m_pivot = { 0, 0, 0 };
    /// <summary>
    /// Axis index (0 = X, 1 = Y, 2 = Z) whose control stays editable and whose value drives all
    /// three axes of a locked group.
    /// </summary>
    int m_uniform_constraint = CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").GetInteger("UniformConstraint", 0);
    bool m_enable_uniform_constraint;
    /// <summary>
    /// Edited objects keyed by id. The first m_sorted_count entries are sorted by Uuid, later
    /// additions form an unsorted tail, and removed entries carry BoxEditObject.MaxUuid until
    /// SortHelper trims them.
    /// </summary>
    readonly List<BoxEditObject> m_list = new List<BoxEditObject>();
    /// <summary>
    /// Combined transform used in global mode; local mode stores one transform on each
    /// BoxEditObject instead.
    /// </summary>
    public Transform Xform;
    /// <summary>
    /// Eight box corners followed by the pivot point at index 8, as filled by CalculateBoundingBox.
    /// </summary>
    public Point3dList Points = new Point3dList(9);
    /// <summary>
    /// World XY, or the active view's construction plane when CPlaneMode is 1; set in
    /// CalculateBoundingBox and read through CPlane.
    /// </summary>
    Plane m_plane;
    /// <summary>
    /// Length of the sorted prefix of m_list that BinarySearch may use.
    /// </summary>
    int m_sorted_count;
    /// <summary>
    /// Number of entries marked with MaxUuid since the last sort; any nonzero value makes the next
    /// search sort and trim first.
    /// </summary>
    int m_removed_count;
    readonly BoxEditObjectComparer m_box_edit_object_comparer = new BoxEditObjectComparer();
    /// <summary>
    /// Ids gathered from one selection event, then added or removed together and cleared.
    /// </summary>
    readonly List<Guid> m_cache = new List<Guid>();
    bool m_enable_pivots;
    bool m_local_enable;
    /// <summary>
    /// True while UpdatePanelControls runs; Apply and nested UpdatePanelControls calls return
    /// immediately while it is set.
    /// </summary>
    bool m_in_update_panel_controls;

    /// <summary>
    /// The drawing conduit starts disabled and drawing is not allowed until a refresh finds
    /// objects. Decimal places fall back to 5 and units to millimeters when the serial number
    /// resolves to no document.
    /// </summary>
    public BoxEditViewModel(uint documentSerialNumber)
    {
      RuntimeSerialNumber = documentSerialNumber;

      m_draw = new BoxEditViewDraw(this) { Enabled = false };
      m_allow_draw = false;
      m_enable_ui = false;

      m_maximum_decimal_places = Document?.DistanceDisplayPrecision ?? 5;
      UnitSystem = Document?.ModelUnitSystem ?? UnitSystem.Millimeters;

      HookEvents();

      // Any property change whose name contains "value", ignoring case, is treated as an edit and
      // forwarded to Apply with the original sender.
      PropertyChanged += (s, e) =>
      {
        if (e.PropertyName.IndexOf("value", StringComparison.OrdinalIgnoreCase) >= 0)
          Apply(s, e);
      };
    }

    /// <summary>
    /// Leaves the enable state untouched while OnApply is true, so running the apply command does
    /// not grey out the panel.
    /// </summary>
    public void EnableControls(bool bEnable)
    {
      if (OnApply)
        return;

      EnableUi = bEnable;
    }

    public bool EnableUi
    {
      get { return m_enable_ui; }
      set { SetProperty(value, ref m_enable_ui); }
    }

    public int MaximumDecimalPlaces
    {
      get { return m_maximum_decimal_places; }
      set { SetProperty(value, ref m_maximum_decimal_places); }
    }

    public UnitSystem UnitSystem { get; set; }
    public DistanceDisplayMode DistanceDisplayMode { get; set; }

    /// <summary>
    /// The plug-in id rendered as text, used as the section key for every per-document setting.
    /// </summary>
    string SettingsSection
    {
      get { return string.Format("{0}", CommandsPlugIn.Instance.Id); }
    }

    /// <summary>
    /// Writes nothing when the serial number no longer resolves to a document.
    /// </summary>
    public void SaveSetting<T>(string key, T value)
    {
      Document?.Strings.SetString(SettingsSection, key, string.Format("{0}", value));
    }

    /// <summary>
    /// Reads the document's string table first and falls back to the plug-in settings only when the
    /// stored text is missing or blank. Text that does not parse as a bool yields defaultValue; for
    /// example, "yes" gives the default, while "True" gives true.
    /// </summary>
    public bool GetSetting(string key, bool defaultValue)
    {
      var value = Document?.Strings.GetValue(SettingsSection, key);

      if (string.IsNullOrWhiteSpace(value))
        return CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").GetBool(key ?? "", defaultValue);

      bool result;
      return bool.TryParse(value, out result) ? result : defaultValue;
    }

    /// <summary>
    /// Same lookup order as the bool overload. Unparsable text such as "1.5" returns defaultValue
    /// rather than the plug-in setting.
    /// </summary>
    public int GetSetting(string key, int defaultValue)
    {
      var value = Document?.Strings.GetValue(SettingsSection, key);

      if (string.IsNullOrWhiteSpace(value))
        return CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").GetInteger(key ?? "", defaultValue);

      int result;
      return int.TryParse(value, out result) ? result : defaultValue;
    }

    /// <summary>
    /// Document text is parsed with the invariant culture, so "0.25" parses the same way whatever
    /// the user's locale. Missing text falls back to the plug-in settings.
    /// </summary>
    public double GetSetting(string key, double defaultValue)
    {
      var value = Document?.Strings.GetValue(SettingsSection, key);

      if (string.IsNullOrWhiteSpace(value))
        return CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").GetDouble(key ?? "", defaultValue);

      double result;
      return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
    }

    /// <summary>
    /// Guarded by m_events_hooked, so calling it twice does not subscribe the handlers twice. After
    /// subscribing, the panel is refreshed and its controls are disabled until a selection arrives.
    /// </summary>
    internal void HookEvents()
    {
      if (m_events_hooked)
        return;

      RhinoDoc.NewDocument += OnNewDocument;
      RhinoDoc.EndOpenDocument += OnEndOpenDocument;
      RhinoDoc.CloseDocument += OnCloseDocument;
      Command.BeginCommand += OnBeginCommand;
      Command.EndCommand += OnEndCommand;
      RhinoDoc.SelectObjects += OnSelectObjects;
      RhinoDoc.DeselectObjects += OnDeselectObjects;
      RhinoDoc.DeselectAllObjects += OnDeselectAllObjects;
      RhinoDoc.ModifyObjectAttributes += OnModifyObjectAttributes;
      RhinoDoc.DocumentPropertiesChanged += OnDocumentPropertiesChanged;
      RhinoView.SetActive += OnSetActiveView;
      RhinoDoc.DeleteRhinoObject += OnDeleteObject;

      UpdatePanelControls();
      EnableControls(false);

      m_events_hooked = true;
    }

    /// <summary>
    /// Detaches exactly the handlers HookEvents attached and clears the flag, so a later HookEvents
    /// can reattach them.
    /// </summary>
    internal void UnHookEvents()
    {
      if (!m_events_hooked)
        return;

      RhinoDoc.NewDocument -= OnNewDocument;
      RhinoDoc.EndOpenDocument -= OnEndOpenDocument;
      RhinoDoc.CloseDocument -= OnCloseDocument;
      Command.BeginCommand -= OnBeginCommand;
      Command.EndCommand -= OnEndCommand;
      RhinoDoc.SelectObjects -= OnSelectObjects;
      RhinoDoc.DeselectObjects -= OnDeselectObjects;
      RhinoDoc.DeselectAllObjects -= OnDeselectAllObjects;
      RhinoDoc.ModifyObjectAttributes -= OnModifyObjectAttributes;
      RhinoDoc.DocumentPropertiesChanged -= OnDocumentPropertiesChanged;
      RhinoView.SetActive -= OnSetActiveView;
      RhinoDoc.DeleteRhinoObject -= OnDeleteObject;

      m_events_hooked = false;
    }

    public uint RuntimeSerialNumber { get; }

    /// <summary>
    /// Refreshed on every panel update so that UseGumBallPivot reflects the gumball's current
    /// position.
    /// </summary>
    public void UpdateGumBallPlane()
    {
      Plane result;
      if ((null != Document) && Document.GetGumballPlane(out result))
      {
        m_gumball_plane = result;
        return;
      }

      m_gumball_plane = Plane.Unset;
    }

    /// <summary>
    /// Returns true only when PivotMode is MdGumball and a gumball plane was found; pivot stays
    /// Point3d.Unset otherwise.
    /// </summary>
    public bool UseGumBallPivot(out Point3d pivot)
    {
      pivot = Point3d.Unset;
      if ((int)EPivotMode.MdGumball == PivotMode && m_gumball_plane != Plane.Unset)
      {
        pivot = m_gumball_plane.Origin;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Resolved again on every access, so it returns null once the document closes; this is why
    /// most callers use ?. on it.
    /// </summary>
    public RhinoDoc Document
    {
      get
      {
        var document = RhinoDoc.FromRuntimeSerialNumber(RuntimeSerialNumber);
        return document;
      }
    }

    /// <summary>
    /// Write-only: besides storing the flag, it immediately turns the drawing conduit on or off and
    /// redraws the views.
    /// </summary>
    public bool AllowDraw
    {
      set
      {
        m_allow_draw = value;
        EnableDraw(m_allow_draw);
      }
    }

    /// <summary>
    /// Edits made while UpdatePanelControls loads values are ignored. Otherwise the sender's
    /// identity chooses the path: a size control selects CalculateSizeTransform, and any other
    /// sender, including the scale, move and rotation controls, takes the scale path. Afterwards
    /// the Δ prefixes are refreshed.
    /// </summary>
    internal void Apply(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (m_in_update_panel_controls)
        return;

      m_do_size = sender == SizeXViewModel || sender == SizeYViewModel || sender == SizeZViewModel;

      if (!m_in_transform_calculation)
        CalculateTransform(m_do_size);

      UpdateDeltaString();
    }

    /// <summary>
    /// Skips the redraw when drawing is already off and is being turned off again. Every other call
    /// toggles the conduit as needed and redraws the document's views.
    /// </summary>
    public void EnableDraw(bool bEnable)
    {
      if (!m_draw.Enabled && !bEnable)
        return;

      if (m_draw.Enabled != bEnable)
        m_draw.Enabled = bEnable;

      Document?.Views?.Redraw();
    }

    /// <summary>
    /// The uniform-constraint selector is offered whenever at least one of the four groups is
    /// locked.
    /// </summary>
    internal void UpdateControls()
    {
      if (SizeLock || ScaleLock || PositionLock || RotationLock)
        EnableUniformConstraint = true;
      else
        EnableUniformConstraint = false;

      UpdatePanelControls();
    }

    /// <summary>
    /// Compares against the previously stored value, which is the document text or the plug-in
    /// fallback. The document copy is always written, but the plug-in setting and the change
    /// notification follow only when the value actually differs.
    /// </summary>
    void SetDoubleProperty(string property, double value, double defaultValue)
    {
      var storedValue = GetSetting(property, defaultValue);
      SaveSetting(property, value);
      if (storedValue != value)
      {
        CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").SetDouble(property ?? "", value);
        RaisePropertyChanged(property);
      }
    }

    /// <summary>
    /// Step size for the size controls, defaulting to 1.0 when neither the document nor the plug-in
    /// has a value.
    /// </summary>
    public double SizeIncrement
    {
      get { return GetSetting("SizeIncrement", 1.0); }
      set { SetDoubleProperty("SizeIncrement", value, 1.0); }
    }

    /// <summary>
    /// Each numeric view model is created on first access with this object as its parent, so every
    /// later access returns the same instance.
    /// </summary>
    public BoxEditNumericUpDownViewModel SizeXViewModel
    {
      get { return m_size_x_view_model ?? (m_size_x_view_model = new BoxEditNumericUpDownViewModel(this)); }
    }

    public BoxEditNumericUpDownViewModel SizeYViewModel
    {
      get { return m_size_y_view_model ?? (m_size_y_view_model = new BoxEditNumericUpDownViewModel(this)); }
    }

    public BoxEditNumericUpDownViewModel SizeZViewModel
    {
      get { return m_size_z_view_model ?? (m_size_z_view_model = new BoxEditNumericUpDownViewModel(this)); }
    }

    /// <summary>
    /// On a real change the lock is persisted to the plug-in settings and the enable states of the
    /// X, Y and Z controls are recomputed.
    /// </summary>
    public bool SizeLock
    {
      get { return m_size_lock; }
      set
      {
        if (SetProperty(value, ref m_size_lock))
        {
          CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").SetBool("SizeLock", m_size_lock);
          OnSizeLockChange();
        }
      }
    }

    /// <summary>
    /// When locked, only the control of the UniformConstraint axis stays enabled; for example,
    /// constraint 1 leaves only Size Y editable. A constraint outside 0..2 leaves the enable states
    /// unchanged. Unlocking enables all three controls.
    /// </summary>
    void OnSizeLockChange()
    {
      if (SizeLock)
      {
        switch (UniformConstraint)
        {
          case 0:
            SizeXViewModel.Enabled = true;
            SizeYViewModel.Enabled = false;
            SizeZViewModel.Enabled = false;
            break;
          case 1:
            SizeXViewModel.Enabled = false;
            SizeYViewModel.Enabled = true;
            SizeZViewModel.Enabled = false;
            break;
          case 2:
            SizeXViewModel.Enabled = false;
            SizeYViewModel.Enabled = false;
            SizeZViewModel.Enabled = true;
            break;
        }
      }
      else
      {
        SizeXViewModel.Enabled = true;
        SizeYViewModel.Enabled = true;
        SizeZViewModel.Enabled = true;
      }

      UpdateControls();
    }

    /// <summary>
    /// Scale step, defaulting to 0.1.
    /// </summary>
    public double ScaleIncrement
    {
      get { return GetSetting("ScaleIncrement", 0.1); }
      set { SetDoubleProperty("ScaleIncrement", value, 0.1); }
    }

    public BoxEditNumericUpDownViewModel ScaleXViewModel
    {
      get { return m_scale_x_view_model ?? (m_scale_x_view_model = new BoxEditNumericUpDownViewModel(this)); }
    }

    public BoxEditNumericUpDownViewModel ScaleYViewModel
    {
      get { return m_scale_y_view_model ?? (m_scale_y_view_model = new BoxEditNumericUpDownViewModel(this)); }
    }

    public BoxEditNumericUpDownViewModel ScaleZViewModel
    {
      get { return m_scale_z_view_model ?? (m_scale_z_view_model = new BoxEditNumericUpDownViewModel(this)); }
    }

    public bool ScaleLock
    {
      get { return m_scale_lock; }
      set
      {
        if (SetProperty(value, ref m_scale_lock))
        {
          CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").SetBool("ScaleLock", m_scale_lock);
          OnScaleLockChange();
        }
      }
    }

    /// <summary>
    /// Same enable pattern as OnSizeLockChange, applied to the scale controls.
    /// </summary>
    void OnScaleLockChange()
    {
      if (ScaleLock)
      {
        switch (UniformConstraint)
        {
          case 0:
            ScaleXViewModel.Enabled = true;
            ScaleYViewModel.Enabled = false;
            ScaleZViewModel.Enabled = false;
            break;
          case 1:
            ScaleXViewModel.Enabled = false;
            ScaleYViewModel.Enabled = true;
            ScaleZViewModel.Enabled = false;
            break;
          case 2:
            ScaleXViewModel.Enabled = false;
            ScaleYViewModel.Enabled = false;
            ScaleZViewModel.Enabled = true;
            break;
        }
      }
      else
      {
        ScaleXViewModel.Enabled = true;
        ScaleYViewModel.Enabled = true;
        ScaleZViewModel.Enabled = true;
      }

      UpdateControls();
    }

    public double PositionIncrement
    {
      get { return GetSetting("PositionIncrement", 1.0); }
      set { SetDoubleProperty("PositionIncrement", value, 1.0); }
    }

    public BoxEditNumericUpDownViewModel PositionXViewModel
    {
      get { return m_position_x_view_model ?? (m_position_x_view_model = new BoxEditNumericUpDownViewModel(this)); }
    }

    public BoxEditNumericUpDownViewModel PositionYViewModel
    {
      get { return m_position_y_view_model ?? (m_position_y_view_model = new BoxEditNumericUpDownViewModel(this)); }
    }

    public BoxEditNumericUpDownViewModel PositionZViewModel
    {
      get { return m_position_z_view_model ?? (m_position_z_view_model = new BoxEditNumericUpDownViewModel(this)); }
    }

    public bool PositionLock
    {
      get { return m_position_lock; }
      set
      {
        if (SetProperty(value, ref m_position_lock))
        {
          CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").SetBool("PositionLock", m_position_lock);
          OnPositionLockChange();
        }
      }
    }

    /// <summary>
    /// Same enable pattern as OnSizeLockChange, applied to the position controls.
    /// </summary>
    void OnPositionLockChange()
    {
      if (PositionLock)
      {
        switch (UniformConstraint)
        {
          case 0:
            PositionXViewModel.Enabled = true;
            PositionYViewModel.Enabled = false;
            PositionZViewModel.Enabled = false;
            break;
          case 1:
            PositionXViewModel.Enabled = false;
            PositionYViewModel.Enabled = true;
            PositionZViewModel.Enabled = false;
            break;
          case 2:
            PositionXViewModel.Enabled = false;
            PositionYViewModel.Enabled = false;
            PositionZViewModel.Enabled = true;
            break;
        }
      }
      else
      {
        PositionXViewModel.Enabled = true;
        PositionYViewModel.Enabled = true;
        PositionZViewModel.Enabled = true;
      }

      UpdateControls();
    }

    /// <summary>
    /// Rotation step, defaulting to 5.0, in the same degree units that CalculateRotateTransform
    /// converts to radians.
    /// </summary>
    public double RotationIncrement
    {
      get { return GetSetting("RotationIncrement", 5.0); }
      set { SetDoubleProperty("RotationIncrement", value, 5.0); }
    }

    public BoxEditNumericUpDownViewModel RotationXViewModel
    {
      get { return m_rotation_x_view_model ?? (m_rotation_x_view_model = new BoxEditNumericUpDownViewModel(this)); }
    }

    public BoxEditNumericUpDownViewModel RotationYViewModel
    {
      get { return m_rotation_y_view_model ?? (m_rotation_y_view_model = new BoxEditNumericUpDownViewModel(this)); }
    }

    public BoxEditNumericUpDownViewModel RotationZViewModel
    {
      get { return m_rotation_z_view_model ?? (m_rotation_z_view_model = new BoxEditNumericUpDownViewModel(this)); }
    }

    public bool RotationLock
    {
      get { return m_rotation_lock; }
      set
      {
        if (SetProperty(value, ref m_rotation_lock))
        {
          CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").SetBool("RotationLock", m_rotation_lock);
          OnRotationLockChange();
        }
      }
    }

    /// <summary>
    /// Same enable pattern as OnSizeLockChange, applied to the rotation controls.
    /// </summary>
    void OnRotationLockChange()
    {
      if (RotationLock)
      {
        switch (UniformConstraint)
        {
          case 0:
            RotationXViewModel.Enabled = true;
            RotationYViewModel.Enabled = false;
            RotationZViewModel.Enabled = false;
            break;
          case 1:
            RotationXViewModel.Enabled = false;
            RotationYViewModel.Enabled = true;
            RotationZViewModel.Enabled = false;
            break;
          case 2:
            RotationXViewModel.Enabled = false;
            RotationYViewModel.Enabled = false;
            RotationZViewModel.Enabled = true;
            break;
        }
      }
      else
      {
        RotationXViewModel.Enabled = true;
        RotationYViewModel.Enabled = true;
        RotationZViewModel.Enabled = true;
      }

      UpdateControls();
    }

    int GetIntProperty(string property)
    {
      return GetSetting(property, 0);
    }

    /// <summary>
    /// Drawing is suspended while the setting is written and then restored to its previous state.
    /// The method returns whether the new value differs from the stored one, and only then are the
    /// plug-in setting and the change notification updated.
    /// </summary>
    bool SetIntProperty(string property, int value)
    {
      var allowDraw = m_allow_draw;
      AllowDraw = false;
      var storedValue = GetSetting(property, 0);
      SaveSetting(property, value);

      var bDelta = storedValue != value;
      if (bDelta)
      {
        CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").SetInteger(property ?? "", value);
        RaisePropertyChanged(property);
      }

      AllowDraw = allowDraw;
      return bDelta;
    }

    /// <summary>
    /// CallerMemberName supplies the calling property's name ("PivotX", "PivotY" or "PivotZ") as
    /// the settings key. Each read also refreshes the cached m_pivot entry.
    /// </summary>
    int GetPivot(int index, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      m_pivot[index] = GetIntProperty(propertyName);
      return m_pivot[index];
    }

    /// <summary>
    /// The value is cached and stored as given. On a change, all three cached entries are clamped
    /// into 0..2 (for example, 5 becomes 2 in m_pivot) and the enable states are refreshed.
    /// </summary>
    void SetPivot(int index, int value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      m_pivot[index] = value;
      if (SetIntProperty(propertyName, m_pivot[index]))
      {
        SetPivotLocation(m_pivot[0], m_pivot[1], m_pivot[2]);
        UpdateControls();
      }
    }

    public int PivotX
    {
      get { return GetPivot(0); }
      set { SetPivot(0, value); }
    }

    public int PivotY
    {
      get { return GetPivot(1); }
      set { SetPivot(1, value); }
    }

    public int PivotZ
    {
      get { return GetPivot(2); }
      set { SetPivot(2, value); }
    }

    /// <summary>
    /// The getter re-reads the setting on every access and overwrites the cached field with it. The
    /// setter compares against that cache, persists the new axis, and re-applies every active lock
    /// to the new axis.
    /// </summary>
    public int UniformConstraint
    {
      get
      {
        m_uniform_constraint = GetIntProperty("UniformConstraint");
        return m_uniform_constraint;
      }
      set
      {
        if (m_uniform_constraint != value)
        {
          var oldValue = m_uniform_constraint ;
          m_uniform_constraint = value;
          SetIntProperty("UniformConstraint", m_uniform_constraint);
          if (oldValue != m_uniform_constraint)
          {
            CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").SetInteger("UniformConstraint", m_uniform_constraint);
            OnUniformConstraintChange();
          }
        }
      }
    }

    public bool EnableUniformConstraint
    {
      get { return m_enable_uniform_constraint; }
      set { SetProperty(value, ref m_enable_uniform_constraint); }
    }

    /// <summary>
    /// Only locked groups need recomputing, because unlocked groups keep all three controls enabled
    /// regardless of the constraint axis.
    /// </summary>
    void OnUniformConstraintChange()
    {
      if (SizeLock)
        OnSizeLockChange();

      if (ScaleLock)
        OnScaleLockChange();

      if (PositionLock)
        OnPositionLockChange();

      if (RotationLock)
        OnRotationLockChange();
    }

    /// <summary>
    /// Bool counterpart of SetIntProperty: drawing is suspended during the write, and the plug-in
    /// setting and notification are updated only on a change.
    /// </summary>
    void SetBoolProperty(string property, bool value)
    {
      var allowDraw = m_allow_draw;
      AllowDraw = false;
      var storedValue = GetSetting(property, false);
      SaveSetting(property, value);
      if (storedValue != value)
      {
        CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").SetBool(property ?? "", value);
        RaisePropertyChanged(property);
      }

      AllowDraw = allowDraw;
    }

    bool GetBoolProperty(string property)
    {
      return GetSetting(property, false);
    }

    /// <summary>
    /// After saving, drawing is switched on again whatever its earlier state, so the conduit
    /// redraws with the new flag.
    /// </summary>
    public bool ShowBbox
    {
      get { return GetBoolProperty("ShowBbox"); }
      set
      {
        AllowDraw = false;
        SetBoolProperty("ShowBbox", value);
        AllowDraw = true;
      }
    }

    /// <summary>
    /// Stored as an int and compared with EPivotMode through casts. Drawing is re-enabled after the
    /// write, as in ShowBbox.
    /// </summary>
    public int PivotMode
    {
      get { return GetIntProperty("PivotMode"); }
      set
      {
        AllowDraw = false;
        SetIntProperty("PivotMode", value);
        AllowDraw = true;
      }
    }

    public bool CopyObjects
    {
      get { return GetBoolProperty("CopyObjects"); }
      set { SetBoolProperty("CopyObjects", value); }
    }

    public bool SelectCopiedObjects
    {
      get { return GetBoolProperty("SelectCopiedObjects"); }
      set { SetBoolProperty("SelectCopiedObjects", value); }
    }

    /// <summary>
    /// Most event handlers do nothing unless this panel is visible.
    /// </summary>
    public bool IsPanelValidAndOpen()
    {
      return Panels.IsPanelVisible(BoxEditPanel.PanelId, true);
    }

    /// <summary>
    /// A new document invalidates the current selection, so the panel is refreshed and disabled
    /// until objects are selected.
    /// </summary>
    public void OnNewDocument(object sender, DocumentEventArgs args)
    {
      if (IsPanelValidAndOpen())
      {
        UpdatePanelControls();
        EnableControls(false);
      }
    }

    public void OnEndOpenDocument(object sender, DocumentEventArgs args)
    {
      if (IsPanelValidAndOpen())
      {
        UpdatePanelControls();
        EnableControls(false);
      }
    }

    /// <summary>
    /// Runs for any closing document, emptying the list and the sorted prefix before refreshing.
    /// </summary>
    public void OnCloseDocument(object sender, DocumentEventArgs args)
    {
      m_list.Clear();
      m_sorted_count = 0;
      UpdatePanelControls();
    }

    public bool OnApply { get; set; }

    /// <summary>
    /// Selection changes made inside commands are ignored elsewhere, so the panel is disabled while
    /// a command runs. The apply command, flagged by OnApply, is exempt.
    /// </summary>
    public void OnBeginCommand(object sender, CommandEventArgs args)
    {
      if (OnApply)
        return;

      UpdatePanelControls();
      EnableControls(false);
    }

    /// <summary>
    /// Only the outermost command ending (stack length 1) triggers a refresh. That refresh rescans
    /// the document's selection, because selection events were ignored while the command ran.
    /// </summary>
    public void OnEndCommand(object sender, CommandEventArgs args)
    {
      var commandStack = Command.GetCommandStack();
      if (null != commandStack && commandStack.Length == 1)
        UpdatePanelControls(true);
    }

    /// <summary>
    /// Ignores events raised inside commands, events from other documents, and events raised while
    /// undo recording is active.
    /// </summary>
    bool ObjectSelectionEventArgsAreValid(Rhino.DocObjects.RhinoObjectSelectionEventArgs args)
    {
      return !Command.InCommand()
        && IsValidArgsDocument(args.Document)
        && !args.Document.UndoRecordingIsActive;
    }

    /// <summary>
    /// Ids are collected first and then added in one pass; AddObject skips ids already in the list.
    /// </summary>
    public void OnSelectObjects(object sender, RhinoObjectSelectionEventArgs args)
    {
      if (!ObjectSelectionEventArgsAreValid(args))
        return;

      foreach (var rhObject in args.RhinoObjects)
      {
        if (null != rhObject)
          CacheObject(rhObject.Id);
      }

      AddCachedObjects();
      UpdatePanelControls();
    }

    /// <summary>
    /// Deselected ids are marked for removal rather than deleted, and the next search sorts and
    /// trims them.
    /// </summary>
    public void OnDeselectObjects(object sender, RhinoObjectSelectionEventArgs args)
    {
      if (!ObjectSelectionEventArgsAreValid(args))
        return;

      foreach (var rhObject in args.RhinoObjects)
      {
        if (null != rhObject)
          CacheObject(rhObject.Id);
      }

      RemoveCachedObjects();
      UpdatePanelControls();
    }

    bool IsValidArgsDocument(RhinoDoc doc)
    {
      return null != doc && doc.RuntimeSerialNumber == RuntimeSerialNumber;
    }

    /// <summary>
    /// A deselect-all empties the list directly instead of marking entries, then disables the
    /// panel.
    /// </summary>
    public void OnDeselectAllObjects(object sender, RhinoDeselectAllObjectsEventArgs args)
    {
      if (Command.InCommand() || !IsValidArgsDocument(args.Document))
        return;

      m_list.Clear();
      m_sorted_count = 0;
      UpdatePanelControls();
      EnableControls(false);
    }

    /// <summary>
    /// Only objects that became hidden are dropped from the edit set; other attribute changes are
    /// ignored.
    /// </summary>
    public void OnModifyObjectAttributes(object sender, Rhino.DocObjects.RhinoModifyObjectAttributesEventArgs args)
    {
      if (Command.InCommand() || !IsValidArgsDocument(args.Document))
        return;

      if (!args.RhinoObject.IsHidden)
        return;

      CacheObject(args.RhinoObject.Id);
      RemoveCachedObjects();
      UpdatePanelControls();
    }

    /// <summary>
    /// Keeps the displayed precision and units in step with the document. The "UnitSystem"
    /// notification is raised only when the unit system or the display mode actually changed, and
    /// drawing is suspended in that case.
    /// </summary>
    public void OnDocumentPropertiesChanged(object sender, DocumentEventArgs args)
    {
      if (IsValidArgsDocument(args.Document) && IsPanelValidAndOpen())
      {
        MaximumDecimalPlaces = Document.DistanceDisplayPrecision;
        UnitSystem unitSystem;
        DistanceDisplayMode displayMode;
        Rhino.UI.Controls.NumericUpDownWithUnitParsing.GetFormatUnitSystem(Document, out unitSystem, out displayMode);
        if (unitSystem != UnitSystem || displayMode != DistanceDisplayMode)
        {
          AllowDraw = false;
          UnitSystem = unitSystem;
          DistanceDisplayMode = displayMode;
          RaisePropertyChanged("UnitSystem");
        }
      }
    }

    /// <summary>
    /// The construction plane used in CPlane mode belongs to the active viewport, so switching
    /// views recomputes the box.
    /// </summary>
    public void OnSetActiveView(object sender, ViewEventArgs args)
    {
      if (Command.InCommand() || null == args.View || !IsValidArgsDocument(args.View.Document))
        return;

      UpdatePanelControls();
    }

    public void OnDeleteObject(object sender, RhinoObjectEventArgs args)
    {
    }

    /// <summary>
    /// Adds every id gathered from the last selection event, then empties the cache.
    /// </summary>
    void AddCachedObjects()
    {
      foreach (var uuid in m_cache)
      {
        AddObject(uuid);
      }

      m_cache.Clear();
    }

    /// <summary>
    /// Marks every id gathered from the last event for removal, then empties the cache.
    /// </summary>
    void RemoveCachedObjects()
    {
      foreach (var uuid in m_cache)
      {
        RemoveObject(uuid);
      }

      m_cache.Clear();
    }

    /// <summary>
    /// Instead of a costly middle removal, the entry's id becomes MaxUuid, which sorts to the end
    /// of the list, and the removal count forces the next search to sort and trim.
    /// </summary>
    void RemoveObject(Guid objectUuid)
    {
      var obj = SearchHelper(objectUuid);
      if (null == obj)
        return;

      obj.Uuid = BoxEditObject.MaxUuid;
      ++m_removed_count;
    }

    void AddObject(RhinoObject obj)
    {
      if (null != obj)
        AddObject(obj.Id);
    }

    /// <summary>
    /// Ids already present are ignored; new entries join the unsorted tail until SortHelper runs.
    /// </summary>
    void AddObject(Guid objectUuid)
    {
      if (null == FindObject(objectUuid))
        m_list.Add(new BoxEditObject() { Uuid = objectUuid });
    }

    /// <summary>
    /// Clears the keyed-in override on every numeric control, so UseRelativeValue again follows
    /// each control's own flag.
    /// </summary>
    void ResetKeyedInText()
    {
      foreach (var kv in NumericControls)
      {
        kv.Value.OverrideUseRelative = false;
      }

      UpdateDeltaString();
    }

    /// <summary>
    /// Rebuilds the list from the document's current selection, including lights and phantoms. The
    /// list is emptied even when the document can no longer be found.
    /// </summary>
    public void FindSelectedObjects()
    {
      m_list.Clear();
      m_sorted_count = 0;

      var settings = new ObjectEnumeratorSettings();
      settings.SelectedObjectsFilter = true;
      settings.ActiveObjects = true;
      settings.NormalObjects = true;
      settings.IncludeLights = true;
      settings.IncludePhantoms = true;

      var doc = Document;
      if (null == doc)
        return;

      var objects = new List<RhinoObject>(doc.Objects.GetObjectList(settings));
      foreach (var rhObject in objects)
      {
        AddObject(rhObject);
      }
    }

    /// <summary>
    /// Counts every entry in m_list, including entries marked removed that SortHelper has not yet
    /// trimmed.
    /// </summary>
    public int ListCount
    {
      get { return m_list.Count; }
    }

    public Plane CPlane
    {
      get { return m_plane; }
    }

    public int CPlaneMode { get; set; }

    /// <summary>
    /// Resets the global transform and appends nine origin points to Points.
    /// </summary>
    void Initialize()
    {
      Xform = Transform.Identity;
      for (var i = 0; i < 9; ++i)
        Points.Add(Point3d.Origin);
    }

    /// <summary>
    /// Resolves each stored id to a document object, keeping only ids that Find returns an object
    /// for. The returned count equals objects.Count, and it is 0 when the document is gone.
    /// </summary>
    public int GetObjects(out List<RhinoObject> objects)
    {
      objects = new List<RhinoObject>();
      var doc = Document;
      if (null == doc)
        return objects.Count;

      foreach (var boxEditObject in m_list)
      {
        if (null == boxEditObject)
          continue;

        var obj = doc.Objects.Find(boxEditObject.Uuid);
        if (null != obj)
          objects.Add(obj);
      }

      return objects.Count;
    }

    /// <summary>
    /// Copies the pending transforms into the ApplyBoxEditCommand singleton, runs that command by
    /// its English name, and then resets the singleton. Returns false when no objects resolve; in
    /// global mode it also returns false when Xform is invalid or the identity.
    /// </summary>
    public bool TransformObjects(bool bCopy, bool bSelectCopy)
    {
      List<RhinoObject> objects;
      if (GetLocalMode())
      {
        if (0 == GetObjects(out objects))
          return false;

        // Local mode sends one transform per object; entries whose transform is invalid or the
        // identity are left out.
        ApplyBoxEditCommand.Instance.Objects.Clear();
        ApplyBoxEditCommand.Instance.Xforms.Clear();
        ApplyBoxEditCommand.Instance.Xform = Transform.Identity;

        ApplyBoxEditCommand.Instance.BLocal = true;
        ApplyBoxEditCommand.Instance.BCopy = bCopy;
        ApplyBoxEditCommand.Instance.BSelectCopy = bSelectCopy;

        foreach (var rhObject in objects)
        {
          if (null == rhObject)
            continue;

          var boxEditObject = FindObject(rhObject);
          if (null == boxEditObject)
            continue;

          if (!boxEditObject.Xform.IsValid)
            continue;

          if (boxEditObject.Xform.IsIdentity)
            continue;

          ApplyBoxEditCommand.Instance.Objects.Add(rhObject);
          ApplyBoxEditCommand.Instance.Xforms.Add(boxEditObject.Xform);
        }

        // The command runs only when at least one object actually changes.
        if (0 < ApplyBoxEditCommand.Instance.Objects.Count)
          RhinoApp.ExecuteCommand(Document, "_" + ApplyBoxEditCommand.Instance.EnglishName);

        // Resets the singleton so that a later, independent run of the command starts empty, in
        // local mode, without copying.
        ApplyBoxEditCommand.Instance.Objects.Clear();
        ApplyBoxEditCommand.Instance.Xforms.Clear();
        ApplyBoxEditCommand.Instance.Xform = Transform.Identity;

        ApplyBoxEditCommand.Instance.BLocal = true;
        ApplyBoxEditCommand.Instance.BCopy = false;
        ApplyBoxEditCommand.Instance.BSelectCopy = false;
      }
      else
      {
        if (GetObjects(out objects) < 1)
          return false;

        if (!Xform.IsValid || Xform.IsIdentity)
          return false;

        // Objects is assigned this same list instance, so the Clear after the command also empties
        // objects; the list is rebuilt from m_list afterwards.
        ApplyBoxEditCommand.Instance.Objects = objects;
        ApplyBoxEditCommand.Instance.Xforms.Clear();
        ApplyBoxEditCommand.Instance.Xform = Xform;

        ApplyBoxEditCommand.Instance.BLocal = false;
        ApplyBoxEditCommand.Instance.BCopy = bCopy;
        ApplyBoxEditCommand.Instance.BSelectCopy = bSelectCopy;

        RhinoApp.ExecuteCommand(Document, "_" + ApplyBoxEditCommand.Instance.EnglishName);

        ApplyBoxEditCommand.Instance.Objects.Clear();
        ApplyBoxEditCommand.Instance.Xforms.Clear();
        ApplyBoxEditCommand.Instance.Xform = Transform.Identity;

        ApplyBoxEditCommand.Instance.BLocal = true;
        ApplyBoxEditCommand.Instance.BCopy = false;
        ApplyBoxEditCommand.Instance.BSelectCopy = false;
      }

      objects.Clear();
      GetObjects(out objects);
      // Render meshes for the edited objects are requested again after the command, from a freshly
      // resolved list.
      RhinoObject.GetRenderMeshes(objects, true, true);

      return true;
    }

    /// <summary>
    /// Counts how many of the three edges leaving corner 0 (to corners 1, 3 and 4, meaning X, Y and
    /// Z) are shorter than SqrtEpsilon. Returns -1 when there are fewer than 8 corners. When
    /// exactly one edge collapses, rect receives the four corners of the face spanned by the
    /// remaining two axes; for example, zero height (corners 0 and 4 coincide) gives rect = 0, 1,
    /// 2, 3.
    /// </summary>
    public static int ClassifyBox(Point3dList corners, out Point3dList rect)
    {
      rect = new Point3dList(4);
      if (8 > corners.Count)
        return -1;

      var count = 0;
      var lineIsSame1_2 = false;
      var lineIsSame1_4 = false;
      var lineIsSame1_5 = false;

      if (RhinoMath.SqrtEpsilon > corners[0].DistanceTo(corners[1]))
      {
        ++count;
        lineIsSame1_2 = true;
      }

      if (RhinoMath.SqrtEpsilon > corners[0].DistanceTo(corners[3]))
      {
        ++count;
        lineIsSame1_4 = true;
      }

      if (RhinoMath.SqrtEpsilon > corners[0].DistanceTo(corners[4]))
      {
        ++count;
        lineIsSame1_5 = true;
      }

      if (1 != count)
        return count;

      rect.Add(corners[0]);
      if (lineIsSame1_2)
      {
        rect.Add(corners[4]);
        rect.Add(corners[7]);
        rect.Add(corners[3]);
      }
      else if (lineIsSame1_4)
      {
        rect.Add(corners[1]);
        rect.Add(corners[5]);
        rect.Add(corners[4]);
      }
      else if (lineIsSame1_5)
      {
        rect.Add(corners[1]);
        rect.Add(corners[2]);
        rect.Add(corners[3]);
      }

      return count;
    }

    /// <summary>
    /// Throws on a null list. Render meshes are requested first, and the method returns false for
    /// an empty list or when fewer meshes come back than objects. When bUseCPlane is true, each
    /// geometry's box is measured in construction-plane coordinates. Returns true once the box
    /// holds data, either grown from a valid box or set by at least one object.
    /// </summary>
    bool GetTightBoundingBox(List<RhinoObject> objects, ref BoundingBox tightBbox, bool bGrowBox, bool bUseCPlane)
    {
      if (null == objects)
        throw new ArgumentNullException("objects");

      if (0 == objects.Count || objects.Count > RhinoObject.GetRenderMeshes(objects, true, true)?.Length)
        return false;

      // An invalid starting box cannot be grown, so the method falls back to building a fresh box.
      if (bGrowBox && !tightBbox.IsValid)
        bGrowBox = false;

      if (!bGrowBox)
      {
        tightBbox.Min = Point3d.Origin;
        tightBbox.Max = Point3d.Origin;
      }

      var worldToCPlane = Transform.Identity;
      if (bUseCPlane)
        worldToCPlane = Transform.ChangeBasis(Plane.WorldXY, m_plane);

      foreach (var rhObject in objects)
      {
        if (null == rhObject)
          continue;

        // The first object sets the box and switches to union mode; later objects extend it.
        if (bGrowBox)
        {
          tightBbox.Union(rhObject.Geometry.GetBoundingBox(worldToCPlane));
        }
        else
        {
          tightBbox = rhObject.Geometry.GetBoundingBox(worldToCPlane);
          bGrowBox = true;
        }
      }

      return bGrowBox;
    }

    public bool EnablePivots
    {
      get { return m_enable_pivots; }
      set { SetProperty(value, ref m_enable_pivots); }
    }

    public bool EnableLocal
    {
      get { return m_local_enable; }
      set { SetProperty(value, ref m_local_enable); }
    }

    /// <summary>
    /// The stored preference; whether local mode actually applies is decided by GetLocalMode.
    /// </summary>
    public bool LocalMode
    {
      get { return GetBoolProperty("LocalMode"); }
      set { SetBoolProperty("LocalMode", value); }
    }

    /// <summary>
    /// Local mode applies only with more than one object, so a single selected object always takes
    /// the global path even when LocalMode is set.
    /// </summary>
    public bool GetLocalMode()
    {
      return LocalMode && 1<m_list.Count;
    }

    /// <summary>
    /// Clears whichever transform store the current mode uses: each object's Xform in local mode,
    /// or the shared Xform otherwise.
    /// </summary>
    public void ResetXform()
    {
      if (GetLocalMode())
      {
        foreach (var boxEditObject in m_list)
        {
          boxEditObject.Xform = Transform.Identity;
        }
      }
      else
      {
        Xform = Transform.Identity;
      }
    }

    /// <summary>
    /// One tenth of the model's absolute tolerance, falling back to 0.001 when no document is
    /// found; for example, 0.01 gives 0.001.
    /// </summary>
    public double Tolerance()
    {
      var tolerance = Document?.ModelAbsoluteTolerance ?? 0.001;
      return tolerance * 0.1;
    }

    /// <summary>
    /// index 1, 3 or 4 selects the X, Y or Z edge from corner 0. Returns the first object's edge
    /// length when every object matches it within Tolerance(); otherwise, or for an empty list, it
    /// returns UnsetValue. For example, with tolerance 0.0001, widths 10 and 10.00005 give 10,
    /// while widths 10 and 12 give UnsetValue.
    /// </summary>
    double LocalDim(int index)
    {
      var count = m_list.Count;
      if (0 == count)
        return RhinoMath.UnsetValue;

      var tol = Tolerance();
      var dim = m_list[0].Points[0].DistanceTo(m_list[0].Points[index]);
      for (var i = 1; i < count; ++i)
      {
        var d = m_list[i].Points[0].DistanceTo(m_list[i].Points[index]);
        if (Math.Abs(dim - d) > tol)
          return RhinoMath.UnsetValue;
      }

      return dim;
    }

    public double LocalDimX()
    {
      return LocalDim(1);
    }

    public double LocalDimY()
    {
      return LocalDim(3);
    }

    public double LocalDimZ()
    {
      return LocalDim(4);
    }

    /// <summary>
    /// Edge lengths of the combined box, measured between corners already mapped back to world
    /// space.
    /// </summary>
    public double GlobalDimX()
    {
      return Points[0].DistanceTo(Points[1]);
    }

    public double GlobalDimY()
    {
      return Points[0].DistanceTo(Points[3]);
    }

    public double GlobalDimZ()
    {
      return Points[0].DistanceTo(Points[4]);
    }

    /// <summary>
    /// The pivot at index 8, returned as is when CPlaneMode is 0 and otherwise re-expressed in
    /// construction-plane coordinates, so the position controls show plane-relative values.
    /// </summary>
    public Point3d GlobalPos()
    {
      var p = Points[8];

      if (0 == CPlaneMode)
        return p;

      var transform = Transform.ChangeBasis(Plane.WorldXY, m_plane);
      p.Transform(transform);

      return p;
    }

    /// <summary>
    /// Compares the objects' pivots axis by axis in world or construction-plane coordinates. Each
    /// axis keeps the shared coordinate, or becomes UnsetValue once any pivot differs by more than
    /// 1e-12. For example, pivots (1,2,3) and (1,5,3) give (1, Unset, 3). The loop stops early once
    /// all three axes are unset.
    /// </summary>
    public Point3d LocalPos()
    {
      if (0 == m_list.Count)
        return Point3d.Unset;

      var transform = Transform.ChangeBasis(Plane.WorldXY, m_plane);
      var center = m_list[0].Points[8];

      if (1 == CPlaneMode)
        center.Transform(transform);

      foreach (var boxEditObject in m_list)
      {
        var otherCenter = boxEditObject.Points[8];
        if (1 == CPlaneMode)
          otherCenter.Transform(transform);

        if (Math.Abs(center.X - otherCenter.X) > 1e-12)
          center.X = RhinoMath.UnsetValue;

        if (Math.Abs(center.Y - otherCenter.Y) > 1e-12)
          center.Y = RhinoMath.UnsetValue;

        if (Math.Abs(center.Z - otherCenter.Z) > 1e-12)
          center.Z = RhinoMath.UnsetValue;

        if (center.X == RhinoMath.UnsetValue &&
            center.Y == RhinoMath.UnsetValue &&
            center.Z == RhinoMath.UnsetValue)
          break;
      }

      return center;
    }

    /// <summary>
    /// A block insertion point wins when the pivot mode requests it, then the gumball origin, then
    /// the per-axis choice between corner 0 (minimum) and corner 6 (maximum). For example, with a
    /// box from (0,0,0) to (10,20,30) and m_pivot {0,1,2}, the result is (0,10,30).
    /// </summary>
    Point3d CalculatePivotPoint(Point3dList points, Rhino.Geometry.Point blockInsertionPoint)
    {
      Point3d rc;

      if (null != blockInsertionPoint && (int)EPivotMode.MdBlockInsertionPoint == PivotMode)
      {
        rc = blockInsertionPoint.Location;
        return rc;
      }

      if (UseGumBallPivot(out rc))
        return rc;

      rc = Point3d.Origin;

      if (m_pivot[0] == 0)
        rc.X = points[0].X;
      else if (m_pivot[0] == 2)
        rc.X = points[6].X;
      else
        rc.X = (points[0].X + points[6].X) / 2.0;

      if (m_pivot[1] == 0)
        rc.Y = points[0].Y;
      else if (m_pivot[1] == 2)
        rc.Y = points[6].Y;
      else
        rc.Y = (points[0].Y + points[6].Y) / 2.0;

      if (m_pivot[2] == 0)
        rc.Z = points[0].Z;
      else if (m_pivot[2] == 2)
        rc.Z = points[6].Z;
      else
        rc.Z = (points[0].Z + points[6].Z) / 2.0;

      return rc;
    }

    /// <summary>
    /// Runs only when an unsorted tail or pending removals exist. MaxUuid entries sort last and are
    /// popped off the end, after which the whole list counts as sorted.
    /// </summary>
    void SortHelper()
    {
      if (m_sorted_count < m_list.Count || m_removed_count > 0)
      {
        var max = BoxEditObject.MaxUuid;
        m_list.Sort(m_box_edit_object_comparer);
        while (m_list.Count > 0 && max == m_list[m_list.Count - 1].Uuid)
          m_list.RemoveAt(m_list.Count - 1);

        m_removed_count = 0;
        m_sorted_count = m_list.Count;
      }
    }

    /// <summary>
    /// Sorts lazily, only when more than 8 entries sit in the unsorted tail or removals are
    /// pending. Otherwise it binary-searches the sorted prefix and scans the tail linearly; for
    /// example, 20 sorted entries and 5 new ones mean one binary search plus at most 5 comparisons.
    /// </summary>
    BoxEditObject SearchHelper(Guid uuid)
    {
      if (null == m_list || 0 == m_list.Count || m_sorted_count > m_list.Count)
        return null;

      if (m_list.Count - m_sorted_count > 8 || m_removed_count > 0)
        SortHelper();

      var search = new BoxEditObject { Uuid = uuid };
      var index = m_list.BinarySearch(0, m_sorted_count, search, m_box_edit_object_comparer);

      if (0 <= index && m_list.Count > index)
      {
        search = m_list[index];
      }
      else
      {
        search = null;
        for (var i = m_sorted_count; m_list.Count > i; ++i)
        {
          if (uuid == m_list[i].Uuid)
          {
            search = m_list[i];
            break;
          }
        }
      }

      return search;
    }

    BoxEditObject FindObject(Guid uuid)
    {
      return SearchHelper(uuid);
    }

    /// <summary>
    /// Invalid or null document objects yield null without a search.
    /// </summary>
    internal BoxEditObject FindObject(RhinoObject rhObject)
    {
      BoxEditObject rc = null;

      if (null != rhObject && rhObject.IsValid)
        rc = FindObject(rhObject.Id);

      return rc;
    }

    /// <summary>
    /// Builds a new array on every access; the values are the lazily created view models, so the
    /// same instances are returned each time.
    /// </summary>
    KeyValuePair<string, BoxEditNumericUpDownViewModel>[] NumericControls
    {
      get
      {
        var numericControls = new[]
        {
          new KeyValuePair<string, BoxEditNumericUpDownViewModel>("ScaleXViewModel", ScaleXViewModel),
          new KeyValuePair<string, BoxEditNumericUpDownViewModel>("ScaleYViewModel", ScaleYViewModel),
          new KeyValuePair<string, BoxEditNumericUpDownViewModel>("ScaleZViewModel", ScaleZViewModel),
          new KeyValuePair<string, BoxEditNumericUpDownViewModel>("SizeXViewModel", SizeXViewModel),
          new KeyValuePair<string, BoxEditNumericUpDownViewModel>("SizeYViewModel", SizeYViewModel),
          new KeyValuePair<string, BoxEditNumericUpDownViewModel>("SizeZViewModel", SizeZViewModel),
          new KeyValuePair<string, BoxEditNumericUpDownViewModel>("PositionXViewModel", PositionXViewModel),
          new KeyValuePair<string, BoxEditNumericUpDownViewModel>("PositionYViewModel", PositionYViewModel),
          new KeyValuePair<string, BoxEditNumericUpDownViewModel>("PositionZViewModel", PositionZViewModel),
          new KeyValuePair<string, BoxEditNumericUpDownViewModel>("RotationXViewModel", RotationXViewModel),
          new KeyValuePair<string, BoxEditNumericUpDownViewModel>("RotationYViewModel", RotationYViewModel),
          new KeyValuePair<string, BoxEditNumericUpDownViewModel>("RotationZViewModel", RotationZViewModel)
        };

        return numericControls;
      }
    }

    /// <summary>
    /// Relative controls show a Δ prefix, so the user can tell that the number is an offset added
    /// to each object rather than an absolute value.
    /// </summary>
    void UpdateDeltaString()
    {
      foreach (var kv in NumericControls)
      {
        kv.Value.PrefixText = UseRelativeValue(kv.Value) ? "Δ" : "";
      }
    }

    void DebugDump(string msg, BoxEditNumericUpDownViewModel vm)
    {
    }

    /// <summary>
    /// In local mode a keyed-in value (OverrideUseRelative) forces absolute entry for that control;
    /// otherwise the control's own relative flag decides.
    /// </summary>
    bool UseRelativeValue(BoxEditNumericUpDownViewModel vm)
    {
      if (GetLocalMode() && vm.OverrideUseRelative)
        return false;

      return vm.UseRelativeValue;
    }

    /// <summary>
    /// Scale factors are target length divided by current edge length, where the target is current
    /// length plus offset for relative controls, or the absolute value otherwise. For example, a
    /// 10-unit X edge with Size X set to 15, or with +5 relative, gives fx = 1.5. A zero-length
    /// edge yields a factor of 0. The factors are mirrored into the scale controls.
    /// </summary>
    public Transform CalculateSizeTransform(Point3dList points)
    {
      DebugDump("CalculateSizeTransform::SizeXViewModel", SizeXViewModel);

      var transform = Transform.Identity;
      if (8 > points.Count)
        return transform;

      var x = points[1] - points[0];
      var y = points[3] - points[0];
      var z = points[4] - points[0];

      SizeXViewModel.ShowAlternateText = false;
      SizeYViewModel.ShowAlternateText = false;
      SizeZViewModel.ShowAlternateText = false;

      var xLength = x.Length;
      var yLength = y.Length;
      var zLength = z.Length;

      var dimx = UseRelativeValue(SizeXViewModel) ? xLength + SizeXViewModel.RelativeValue : SizeXViewModel.Value;
      var dimy = UseRelativeValue(SizeYViewModel) ? yLength + SizeYViewModel.RelativeValue : SizeYViewModel.Value;
      var dimz = UseRelativeValue(SizeZViewModel) ? zLength + SizeZViewModel.RelativeValue : SizeZViewModel.Value;

      var fx = Math.Abs(xLength) > 0.0 ? dimx / xLength : 0.0;
      var fy = Math.Abs(yLength) > 0.0 ? dimy / yLength : 0.0;
      var fz = Math.Abs(zLength) > 0.0 ? dimz / zLength : 0.0;

      // Each of these cases leaves the identity: all axes unchanged, or one axis flat (factor 0)
      // with the other two unchanged, as when a planar box with height 0 keeps its width and
      // depth.
      if (0.0 == fx && 0.0 == fy && 0.0 == fz)
        return transform;

      if (1.0 == fx && 1.0 == fy && 0.0 == fz)
        return transform;

      if (1.0 == fx && 0.0 == fy && 1.0 == fz)
        return transform;

      if (0.0 == fx && 1.0 == fy && 1.0 == fz)
        return transform;

      if (1.0 == fx && 1.0 == fy && 1.0 == fz)
        return transform;

      x.Unitize();
      y.Unitize();

      // Scaling happens about the pivot at index 8, using the construction plane's axes.
      var cPlane = CPlane;
      cPlane.Origin = points[8];

      // A locked group scales all axes by the factor of the constraint axis; for example,
      // constraint 1 with fy = 2 doubles every dimension.
      if (SizeLock)
      {
        switch (UniformConstraint)
        {
          case 0:
            transform = Transform.Scale(cPlane, fx, fx, fx);
            break;
          case 1:
            transform = Transform.Scale(cPlane, fy, fy, fy);
            break;
          case 2:
            transform = Transform.Scale(cPlane, fz, fz, fz);
            break;
        }
      }
      else
      {
        transform = Transform.Scale(cPlane, fx, fy, fz);
      }

      // For relative size entries in local mode, the scale control shows 1 when the offset is zero
      // and a "varies" state otherwise, because one offset gives each object a different factor.
      if (GetLocalMode())
      {
        if (UseRelativeValue(SizeXViewModel))
        {
          if (0.0 == SizeXViewModel.RelativeValue)
            ScaleXViewModel.Set(1.0);
          else
            ScaleXViewModel.SetVaries(1.0);
        }
        else
        {
          ScaleXViewModel.Set(fx);
        }

        if (UseRelativeValue(SizeYViewModel))
        {
          if (0.0 == SizeYViewModel.RelativeValue)
            ScaleYViewModel.Set(1.0);
          else
            ScaleYViewModel.SetVaries(1.0);
        }
        else
        {
          ScaleYViewModel.Set(fy);
        }

        if (UseRelativeValue(SizeZViewModel))
        {
          if (0.0 == SizeZViewModel.RelativeValue)
            ScaleZViewModel.Set(1.0);
          else
            ScaleZViewModel.SetVaries(1.0);
        }
        else
        {
          ScaleZViewModel.Set(fz);
        }
      }
      else
      {
        ScaleXViewModel.Set(fx);
        ScaleYViewModel.Set(fy);
        ScaleZViewModel.Set(fz);
      }

      return transform;
    }

    /// <summary>
    /// Factors come straight from the scale controls. Any zero factor, or all three equal to 1,
    /// returns the identity. The resulting dimensions are mirrored into the size controls; for
    /// example, a 10-unit X edge scaled by 1.5 shows Size X = 15.
    /// </summary>
    public Transform CalculateScaleTransform(Point3dList points)
    {
      DebugDump("CalculateScaleTransform::SizeXViewModel", SizeXViewModel);

      var transform = Transform.Identity;
      if (8 > points.Count)
        return transform;

      ScaleXViewModel.ShowAlternateText = false;
      ScaleYViewModel.ShowAlternateText = false;
      ScaleZViewModel.ShowAlternateText = false;

      var fx = UseRelativeValue(ScaleXViewModel) ? ScaleXViewModel.RelativeValue : ScaleXViewModel.Value;
      var fy = UseRelativeValue(ScaleYViewModel) ? ScaleYViewModel.RelativeValue : ScaleYViewModel.Value;
      var fz = UseRelativeValue(ScaleZViewModel) ? ScaleZViewModel.RelativeValue : ScaleZViewModel.Value;

      if (0.0 == fx || 0.0 == fy || 0.0 == fz)
        return transform;

      if (1.0 == fx && 1.0 == fy && 1.0 == fz)
        return transform;

      var x = points[1] - points[0];
      var y = points[3] - points[0];
      var z = points[4] - points[0];

      var dimx = x.Length * fx;
      var dimy = y.Length * fy;
      var dimz = z.Length * fz;

      x.Unitize();
      y.Unitize();
      z.Unitize();

      var cPlane = CPlane;
      cPlane.Origin = points[8];

      if (ScaleLock)
      {
        switch (UniformConstraint)
        {
          case 0:
            transform = Transform.Scale(cPlane, fx, fx, fx);
            break;
          case 1:
            transform = Transform.Scale(cPlane, fy, fy, fy);
            break;
          case 2:
            transform = Transform.Scale(cPlane, fz, fz, fz);
            break;
        }
      }
      else
      {
        transform = Transform.Scale(cPlane, fx, fy, fz);
      }

      // In local mode with relative size controls, a factor of 1 leaves the size unset, and any
      // other factor marks the size as varying, because each object ends up with a different size.
      if (GetLocalMode())
      {
        if (UseRelativeValue(SizeXViewModel))
        {
          if (1.0 == fx)
            SizeXViewModel.Set(RhinoMath.UnsetValue);
          else
            SizeXViewModel.SetVaries(RhinoMath.UnsetValue);
        }
        else
        {
          SizeXViewModel.Set(dimx);
        }

        if (UseRelativeValue(SizeYViewModel))
        {
          if (1.0 == fy)
            SizeYViewModel.Set(RhinoMath.UnsetValue);
          else
            SizeYViewModel.SetVaries(RhinoMath.UnsetValue);
        }
        else
        {
          SizeYViewModel.Set(dimy);
        }

        if (UseRelativeValue(SizeZViewModel))
        {
          if (1.0 == fz)
            SizeZViewModel.Set(RhinoMath.UnsetValue);
          else
            SizeZViewModel.SetVaries(RhinoMath.UnsetValue);
        }
        else
        {
          SizeZViewModel.Set(dimz);
        }
      }
      else
      {
        SizeXViewModel.Set(dimx);
        SizeYViewModel.Set(dimy);
        SizeZViewModel.Set(dimz);
      }

      return transform;
    }

    /// <summary>
    /// Builds a translation that moves the pivot at index 8 to the target point. Absolute controls
    /// give a target coordinate and relative controls give an offset. For example, pivot (1,2,3)
    /// with absolute X = 4 yields the translation (3,0,0). A tiny delta returns the identity.
    /// </summary>
    public Transform CalculateMoveTransform(Point3dList points)
    {
      var transform = Transform.Identity;
      if (8 > points.Count)
        return transform;

      double tx, ty, tz;
      bool hasX_value, hasY_value, hasZ_value;

      if (UseRelativeValue(PositionXViewModel))
      {
        tx = PositionXViewModel.RelativeValue;
        hasX_value = true;
      }
      else
      {
        tx = PositionXViewModel.Value;
        hasX_value = false;
      }

      if (UseRelativeValue(PositionYViewModel))
      {
        ty = PositionYViewModel.RelativeValue;
        hasY_value = true;
      }
      else
      {
        ty = PositionYViewModel.Value;
        hasY_value = false;
      }

      if (UseRelativeValue(PositionZViewModel))
      {
        tz = PositionZViewModel.RelativeValue;
        hasZ_value = true;
      }
      else
      {
        tz = PositionZViewModel.Value;
        hasZ_value = false;
      }

      // A locked group copies both the constraint axis's value and its relative flag to the other
      // two axes.
      if (PositionLock)
      {
        switch (UniformConstraint)
        {
          case 0:
            ty = tx;
            hasY_value = hasX_value;
            tz = tx;
            hasZ_value = hasX_value;
            break;
          case 1:
            tx = ty;
            hasX_value = hasY_value;
            tz = ty;
            hasZ_value = hasY_value;
            break;
          case 2:
            tx = tz;
            hasX_value = hasZ_value;
            ty = tz;
            hasY_value = hasZ_value;
            break;
        }
      }

      Vector3d delta;

      // In local mode each axis either adds its offset to this object's pivot or uses the absolute
      // value. This is done in construction-plane coordinates when CPlaneMode is 1, and the target
      // is mapped back to world before taking the difference.
      if (GetLocalMode())
      {
        var origin = points[8];

        if (1 == CPlaneMode)
        {
          var worldToCPlane = Transform.ChangeBasis(Plane.WorldXY, CPlane);
          origin.Transform(worldToCPlane);
        }

        var p = new Point3d(hasX_value ? (origin.X + tx) : tx, hasY_value ? (origin.Y + ty) : ty, hasZ_value ? (origin.Z + tz) : tz);

        if (1 == CPlaneMode)
        {
          var cPlaneToWorld = Transform.ChangeBasis(CPlane, Plane.WorldXY);
          p.Transform(cPlaneToWorld);
        }

        delta = p - points[8];
      }
      else
      {
        // In global mode the control values form the target point directly, read in plane
        // coordinates when CPlaneMode is 1.
        var p = new Point3d(tx, ty, tz);

        if (1 == CPlaneMode)
        {
          var cPlaneToWorld = Transform.ChangeBasis(CPlane, Plane.WorldXY);
          p.Transform(cPlaneToWorld);
        }

        delta = p - points[8];
      }

      if (delta.IsTiny())
        return transform;

      transform = Transform.Translation(delta);

      return transform;
    }

    /// <summary>
    /// Angles are in degrees. Starting from the construction plane centred on the pivot, each
    /// nonzero, set angle turns the frame about its current axis: X first, then the already rotated
    /// Y, then the rotated Z. PlaneToPlane maps the original frame onto the rotated one; for
    /// example, rotx = 90 alone turns the box a quarter turn about the plane's X axis through the
    /// pivot.
    /// </summary>
    public Transform CalculateRotateTransform(Point3dList points)
    {
      var transform = Transform.Identity;
      if (8 > points.Count)
        return transform;

      var rotx = RotationXViewModel.Value;
      var roty = RotationYViewModel.Value;
      var rotz = RotationZViewModel.Value;

      // As with position, a locked group uses the constraint axis's angle for all three axes.
      if (RotationLock)
      {
        switch (UniformConstraint)
        {
          case 0:
            roty = rotx;
            rotz = rotx;
            break;
          case 1:
            rotx = roty;
            rotz = roty;
            break;
          case 2:
            rotx = rotz;
            roty = rotz;
            break;
        }
      }

      if (0.0 == rotx && 0.0 == roty && 0.0 == rotz)
        return transform;

      var center = points[8];
      var x = points[1] - points[0];
      x.Unitize();

      var y = points[3] - points[0];
      y.Unitize();

      var cPlane = CPlane;
      cPlane.Origin = center;

      var rotPlane = cPlane;

      if (0.0 != rotx && RhinoMath.UnsetValue != rotx)
      {
        var rotTransform = Transform.Rotation(rotx*Math.PI/180.0, rotPlane.XAxis, rotPlane.Origin);
        rotPlane.Transform(rotTransform);
      }

      if (0.0 != roty && RhinoMath.UnsetValue != roty)
      {
        var rotTransform = Transform.Rotation(roty*Math.PI/180.0, rotPlane.YAxis, rotPlane.Origin);
        rotPlane.Transform(rotTransform);
      }

      if (0.0 != rotz && RhinoMath.UnsetValue != rotz)
      {
        var rotTransform = Transform.Rotation(rotz*Math.PI/180.0, rotPlane.ZAxis, rotPlane.Origin);
        rotPlane.Transform(rotTransform);
      }

      transform = Transform.PlaneToPlane(cPlane, rotPlane);

      return transform;
    }

    /// <summary>
    /// The product applies the rightmost transform first, so scaling happens, then translation,
    /// then rotation. An invalid product leaves the previous transform in place. Drawing stays off
    /// during the calculation and is re-enabled only when objects exist and drawing is allowed.
    /// </summary>
    public void CalculateTransform(bool bSize)
    {
      DebugDump("CalculateTransform::BEFORE::SizeXViewModel", SizeXViewModel);

      EnableDraw(false);
      m_in_transform_calculation = true;

      if (!GetLocalMode())
      {
        var tmpSizeResult = bSize ? CalculateSizeTransform(Points) : CalculateScaleTransform(Points);
        var tmpMoveResult = CalculateMoveTransform(Points);
        var tmpRotateResult = CalculateRotateTransform(Points);
        var transform = tmpRotateResult * tmpMoveResult * tmpSizeResult;
        if (transform.IsValid)
          Xform = transform;
      }
      else
      {
        List<RhinoObject> objects;
        GetObjects(out objects);
        foreach (var rhObject in objects)
        {
          if (null == rhObject)
            continue;
          var boxEditObject = FindObject(rhObject);

          if (null == boxEditObject)
            continue;

          var sizeTransform = bSize ? CalculateSizeTransform(boxEditObject.Points) : CalculateScaleTransform(boxEditObject.Points);
          var moveTransform = CalculateMoveTransform(boxEditObject.Points);
          var rotateTransform = CalculateRotateTransform(boxEditObject.Points);
          var transform = rotateTransform * moveTransform * sizeTransform;

          if (transform.IsValid)
            boxEditObject.Xform = transform;
        }
      }

      m_in_transform_calculation = false;
      if (0 < m_list.Count && m_allow_draw)
        EnableDraw(true);

      DebugDump("CalculateTransform::AFTER::SizeXViewModel", SizeXViewModel);
    }

    /// <summary>
    /// Orders entries by Uuid for sorting and binary search; a null on either side compares as
    /// equal.
    /// </summary>
    class BoxEditObjectComparer : IComparer<BoxEditObject>
    {
      public int Compare(BoxEditObject a, BoxEditObject b)
      {
        if (null == a || null == b)
          return 0;

        return a.Uuid.CompareTo(b.Uuid);
      }
    }

    int ClampIntValue(int input, int min, int max)
    {
      if (min > input)
        input = min;
      else if (max < input)
        input = max;

      return input;
    }

    /// <summary>
    /// Each axis is clamped into 0..2, so values such as -1 or 7 become 0 or 2.
    /// </summary>
    public void SetPivotLocation(int x, int y, int z)
    {
      m_pivot[0] = ClampIntValue(x, 0, 2);
      m_pivot[1] = ClampIntValue(y, 0, 2);
      m_pivot[2] = ClampIntValue(z, 0, 2);
    }

    /// <summary>
    /// Recomputes the nine reference points (eight corners plus pivot) from the edited objects,
    /// then recalculates the transform with the last size-or-scale choice. Returns false when no
    /// objects resolve or the combined box cannot be built.
    /// </summary>
    public bool CalculateBoundingBox()
    {
      EnableDraw(false);
      List<RhinoObject> objects;
      if (0 == GetObjects(out objects))
      {
        Initialize();
        return false;
      }

      m_plane = Plane.WorldXY;

      // In CPlane mode the box is measured in the active viewport's construction plane, so it
      // lines up with that plane rather than with world axes.
      if (1 == CPlaneMode)
      {
        var activeView = Document.Views.ActiveView;
        if (null != activeView)
          m_plane = activeView.ActiveViewport.ConstructionPlane();
      }

      // global mode
      if (!GetLocalMode())
      {
        var bboxUnion = new BoundingBox();
        if (!GetTightBoundingBox(objects, ref bboxUnion, false, (1 == CPlaneMode)))
          return false;

        // Corner order: 0 is the minimum corner, 1 is +X, 2 is +X+Y, 3 is +Y, and 4 to 7 repeat
        // that pattern at maximum Z. The X, Y and Z edges are therefore 0→1, 0→3 and 0→4, and
        // corner 6 is the maximum corner.
        Points = new Point3dList(9)
        {
          bboxUnion.Corner(true, true, true),
          bboxUnion.Corner(false, true, true),
          bboxUnion.Corner(false, false, true),
          bboxUnion.Corner(true, false, true),
          bboxUnion.Corner(true, true, false),
          bboxUnion.Corner(false, true, false),
          bboxUnion.Corner(false, false, false),
          bboxUnion.Corner(true, false, false)
        };

        Rhino.Geometry.Point blockInsertionPoint = null;

        // Only a lone block instance supplies an insertion point in global mode; with several
        // objects, no single insertion point applies.
        if (1 == objects.Count)
        {
          if (ObjectType.InstanceReference == objects[0].ObjectType)
          {
            var instanceObject = (InstanceObject)objects[0];
            blockInsertionPoint = new Point(instanceObject.InsertionPoint);
          }
        }

        Points.Add(CalculatePivotPoint(Points, blockInsertionPoint));

        // Points were computed in plane coordinates; this maps them back to world space.
        if (1 == CPlaneMode)
        {
          var transform = Transform.ChangeBasis(m_plane, Plane.WorldXY);
          Points.Transform(transform);
        }
      }
      else
      {
        // local mode
        foreach (var rhObject in objects)
        {
          if (null == rhObject)
            continue;
          var boxEditObject = FindObject(rhObject);
          if (null == boxEditObject)
            continue;

          var subObjects = new List<RhinoObject>() { rhObject };
          var tmpBbox = new BoundingBox();

          // An object whose box cannot be built is reset and skipped, and the remaining objects
          // are still processed.
          if (!GetTightBoundingBox(subObjects, ref tmpBbox, false, (1 == CPlaneMode)))
          {
            boxEditObject.Initialize();
            continue;
          }

          boxEditObject.Points = new Point3dList(9)
          {
            tmpBbox.Corner(true, true, true),
            tmpBbox.Corner(false, true, true),
            tmpBbox.Corner(false, false, true),
            tmpBbox.Corner(true, false, true),
            tmpBbox.Corner(true, true, false),
            tmpBbox.Corner(false, true, false),
            tmpBbox.Corner(false, false, false),
            tmpBbox.Corner(true, false, false)
          };

          Rhino.Geometry.Point blockInsertionPoint = null;

          if (ObjectType.InstanceReference == rhObject.ObjectType)
          {
            var instanceObject = (InstanceObject)rhObject;
            blockInsertionPoint = new Point(instanceObject.InsertionPoint);
          }

          boxEditObject.Points.Add(CalculatePivotPoint(boxEditObject.Points, blockInsertionPoint));

          if (1 == CPlaneMode)
          {
            var transform = Transform.ChangeBasis(m_plane, Plane.WorldXY);
            boxEditObject.Points.Transform(transform);
          }
        }
      }

      CalculateTransform(m_do_size);

      return true;
    }

    void CacheObject(Guid objectUuid)
    {
      m_cache.Add(objectUuid);
    }

    string m_selected_object_text = "";
    public string SelectedObjectText
    {
      get { return m_selected_object_text; }
      set { SetProperty(value, ref m_selected_object_text); }
    }

    /// <summary>
    /// Scope guard used with using, so the re-entry flag is cleared even when UpdatePanelControls
    /// returns early.
    /// </summary>
    class InUpdatePanelControls : IDisposable
    {
      BoxEditViewModel Parent { get; }

      public InUpdatePanelControls(BoxEditViewModel vm)
      {
        Parent = vm;
        vm.m_in_update_panel_controls = true;
      }

      public void Dispose()
      {
        Parent.m_in_update_panel_controls = false;
      }
    }

    /// <summary>
    /// Re-entry is blocked, so value changes raised while the controls are loaded neither restart
    /// this method nor reach Apply. Drawing is suspended and nothing more happens when the panel is
    /// hidden. Otherwise the method rebuilds the box, chooses relative or absolute entry, loads
    /// sizes and positions, resets scale and rotation to neutral, clears the pending transform, and
    /// re-enables pivots and local mode as the pivot mode allows.
    /// </summary>
    public void UpdatePanelControls(bool bFindSelectedObjects = false)
    {
      if (m_in_update_panel_controls)
        return;
      using (new InUpdatePanelControls(this))
      {
        DebugDump("UpdatePanelControls::BEFORE::SizeXViewModel", SizeXViewModel);

        AllowDraw = false;

        if (!IsPanelValidAndOpen())
          return;

        m_draw.SetGlobalBBoxColor(Document.Layers.CurrentLayer.Color);

        // find selected objects
        ResetKeyedInText();

        if (bFindSelectedObjects)
          FindSelectedObjects();

        UpdateGumBallPlane();
        CalculateBoundingBox();

        if (GetLocalMode())
        {
          // In local mode a dimension switches to relative (Δ) entry when the objects' lengths
          // disagree, because no single absolute value would describe them.
          SizeXViewModel.UseRelativeValue = RhinoMath.UnsetValue == LocalDimX();
          SizeYViewModel.UseRelativeValue = RhinoMath.UnsetValue == LocalDimY();
          SizeZViewModel.UseRelativeValue = RhinoMath.UnsetValue == LocalDimZ();
          ScaleXViewModel.UseRelativeValue = RhinoMath.UnsetValue == LocalDimX();
          ScaleYViewModel.UseRelativeValue = RhinoMath.UnsetValue == LocalDimX();
          ScaleZViewModel.UseRelativeValue = RhinoMath.UnsetValue == LocalDimX();
          // Positions start relative in local mode and are narrowed below to the axes where the
          // objects' pivots actually differ.
          PositionXViewModel.UseRelativeValue = PositionYViewModel.UseRelativeValue = PositionZViewModel.UseRelativeValue = GetLocalMode();
        }
        else
        {
          SizeXViewModel.UseRelativeValue = SizeYViewModel.UseRelativeValue = SizeZViewModel.UseRelativeValue = false;
          ScaleXViewModel.UseRelativeValue = ScaleYViewModel.UseRelativeValue = ScaleZViewModel.UseRelativeValue = false;
          PositionXViewModel.UseRelativeValue = PositionYViewModel.UseRelativeValue = PositionZViewModel.UseRelativeValue = false;
          RotationXViewModel.UseRelativeValue = RotationYViewModel.UseRelativeValue = RotationZViewModel.UseRelativeValue = false;
        }

        var objectCount = ListCount;
        if (objectCount == 0)
        {
          // With nothing selected the size and position controls show zero.
          SelectedObjectText = Localization.LocalizeString("0 objects selected", 867);
          SizeXViewModel.Set(0.0);
          SizeYViewModel.Set(0.0);
          SizeZViewModel.Set(0.0);
          PositionXViewModel.Set(0.0);
          PositionYViewModel.Set(0.0);
          PositionZViewModel.Set(0.0);
        }
        else
        {
          SelectedObjectText = (1 == objectCount) ? Localization.LocalizeString("1 object selected", 868) : string.Format(Localization.LocalizeString("{0} objects selected", 869), objectCount);

          if (GetLocalMode())
          {
            SizeXViewModel.Set(LocalDimX());
            SizeYViewModel.Set(LocalDimY());
            SizeZViewModel.Set(LocalDimZ());
          }
          else
          {
            SizeXViewModel.Set(GlobalDimX());
            SizeYViewModel.Set(GlobalDimY());
            SizeZViewModel.Set(GlobalDimZ());
          }

          if (GetLocalMode())
          {
            var u = LocalPos();
            PositionXViewModel.UseRelativeValue = PositionXViewModel.UseRelativeValue && RhinoMath.UnsetValue == u.X;
            PositionXViewModel.Set(u.X);
            PositionYViewModel.UseRelativeValue = PositionYViewModel.UseRelativeValue && RhinoMath.UnsetValue == u.Y;
            PositionYViewModel.Set(u.Y);
            PositionZViewModel.UseRelativeValue = PositionZViewModel.UseRelativeValue && RhinoMath.UnsetValue == u.Z;
            PositionZViewModel.Set(u.Z);
          }
          else
          {
            var u = GlobalPos();
            PositionXViewModel.Set(u.X);
            PositionYViewModel.Set(u.Y);
            PositionZViewModel.Set(u.Z);
          }
        }

        // Each refresh treats the current geometry as the starting point, so scale returns to 1
        // and rotation to 0.
        ScaleXViewModel.Set(1.0);
        ScaleYViewModel.Set(1.0);
        ScaleZViewModel.Set(1.0);
        RotationXViewModel.Set(0.0);
        RotationYViewModel.Set(0.0);
        RotationZViewModel.Set(0.0);
        ResetXform();

        // Controls are enabled only when there is something to edit.
        EnableControls(0 != objectCount);
        if (0 != objectCount)
        {
          Point3d gumBallPivot;
          // Per-axis pivot choices are ignored while the gumball supplies the pivot, so their
          // controls are disabled.
          EnablePivots = !UseGumBallPivot(out gumBallPivot);
          EnableLocal = true;

          // A gumball pivot forces global mode, because one shared pivot is used. Block-insertion
          // pivots force local mode, because each block has its own insertion point.
          if ((int)EPivotMode.MdGumball == PivotMode)
          {
            if (UseGumBallPivot(out gumBallPivot))
            {
              LocalMode = false;
              EnableLocal = false;
            }
          }
          else if ((int)EPivotMode.MdBlockInsertionPoint == PivotMode)
          {
            LocalMode = true;
            EnableLocal = false;
          }

          // Drawing is re-enabled only when objects are present; with none, it stays off as set at
          // the start.
          AllowDraw = true;
        }

        DebugDump("UpdatePanelControls::AFTER::SizeXViewModel", SizeXViewModel);
      }
    }
  }
}
