// Stand-in for the host's native Insert command and its argument block (UnsafeNativeMethods.CRhinoInsertCommandArgs_*,
// CRhinoInsertCommand_Run). The argument block is a managed object behind a handle. Running the command inserts the
// named block definition of the document as a block instance, as grouped objects or as loose objects, at the
// insertion point with the scale and rotation given (asked on the command line where the block says to prompt). A
// file's contents are read through the import plug-ins: as a block they become a new definition (named after the
// file unless the arguments name it, with the block properties asked for when run interactively), else loose or
// grouped objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime.InteropWrappers;

public static partial class UnsafeNativeMethods
{
  /// <summary>
  /// Run below reads only BlockName, BlockDescription and SourceArchive, the InsertSourceArchive
  /// and three prompt flags, and InsertAs and UpdateType. Url, UrlDescription, LayerStyle,
  /// UniformlyScale, SkipNestedLinkedDefinitions and DroppingFileOnRhino are only stored and read
  /// back, while the host's Insert command acts on them.
  /// </summary>
  public enum InsertCommandArgsStringConsts : int { BlockName = 0, BlockDescription = 1, Url = 2, UrlDescription = 3, SourceArchive = 4 }
  public enum InsertCommandArgsBoolConsts : int { DroppingFileOnRhino = 0, InsertSourceArchive = 1, PromptInsertionPoint = 2, PromptRotation = 3, PromptScale = 4, SkipNestedLinkedDefinitions = 5, UniformlyScale = 6 }
  public enum InsertCommandArgsIntConsts : int { InsertAs = 0, LayerStyle = 1, UpdateType = 2 }
  public enum InsertCommandArgsPointConsts : int { InsertionPoint = 0, Scale = 1 }

  class InsertArgs
  {
    public Dictionary<InsertCommandArgsStringConsts, string> Strings = new Dictionary<InsertCommandArgsStringConsts, string>();
    public Dictionary<InsertCommandArgsBoolConsts, bool> Bools = new Dictionary<InsertCommandArgsBoolConsts, bool>();
    public Dictionary<InsertCommandArgsIntConsts, int> Ints = new Dictionary<InsertCommandArgsIntConsts, int>();
    public Point3d InsertionPoint = Point3d.Origin;
    public Point3d Scale = new Point3d(1, 1, 1);
    public Guid BlockId;
    public double Rotation;
    public uint DocSerialNumber;

    public InsertArgs Copy()
    {
      var rc = (InsertArgs)MemberwiseClone();
      rc.Strings = new Dictionary<InsertCommandArgsStringConsts, string>(Strings);
      rc.Bools = new Dictionary<InsertCommandArgsBoolConsts, bool>(Bools);
      rc.Ints = new Dictionary<InsertCommandArgsIntConsts, int>(Ints);
      return rc;
    }
  }

  static InsertArgs Args(IntPtr pointer) => (InsertArgs)GCHandle.FromIntPtr(pointer).Target;

  public static IntPtr CRhinoInsertCommandArgs_New(IntPtr constSource) =>
    GCHandle.ToIntPtr(GCHandle.Alloc(constSource == IntPtr.Zero ? new InsertArgs { DocSerialNumber = RhinoDoc.ActiveDoc.RuntimeSerialNumber } : Args(constSource).Copy()));

  public static void CRhinoInsertCommandArgs_CopyFrom(IntPtr constSource, IntPtr pointer)
  {
    var handle = GCHandle.FromIntPtr(pointer);
    handle.Target = Args(constSource).Copy();
  }

  public static void CRhinoInsertCommandArgs_Delete(IntPtr pointer)
  {
    if (pointer != IntPtr.Zero) GCHandle.FromIntPtr(pointer).Free();
  }

  public static void CRhinoInsertCommandArgs_GetString(IntPtr pointer, IntPtr stringHolder, InsertCommandArgsStringConsts which) =>
    StringWrapper.SetStringOnPointer(stringHolder, Args(pointer).Strings.TryGetValue(which, out var s) ? s : "");
  public static void CRhinoInsertCommandArgs_SetString(IntPtr pointer, string value, InsertCommandArgsStringConsts which) => Args(pointer).Strings[which] = value;

  public static bool CRhinoInsertCommandArgs_GetBool(IntPtr pointer, bool defaultValue, InsertCommandArgsBoolConsts which) =>
    Args(pointer).Bools.TryGetValue(which, out var b) ? b : defaultValue;
  public static void CRhinoInsertCommandArgs_SetBool(IntPtr pointer, bool value, InsertCommandArgsBoolConsts which) => Args(pointer).Bools[which] = value;

  public static int CRhinoInsertCommandArgs_GetInt(IntPtr pointer, int defaultValue, InsertCommandArgsIntConsts which) =>
    Args(pointer).Ints.TryGetValue(which, out var i) ? i : defaultValue;
  public static void CRhinoInsertCommandArgs_SetInt(IntPtr pointer, int value, InsertCommandArgsIntConsts which) => Args(pointer).Ints[which] = value;

  public static void CRhinoInsertCommandArgs_GetPoint(IntPtr pointer, ref Point3d point, InsertCommandArgsPointConsts which) =>
    point = which == InsertCommandArgsPointConsts.Scale ? Args(pointer).Scale : Args(pointer).InsertionPoint;
  public static void CRhinoInsertCommandArgs_SetPoint(IntPtr pointer, Point3d point, InsertCommandArgsPointConsts which)
  {
    if (which == InsertCommandArgsPointConsts.Scale) Args(pointer).Scale = point; else Args(pointer).InsertionPoint = point;
  }

  public static Guid CRhinoInsertCommandArgs_GetBlockId(IntPtr pointer) => Args(pointer).BlockId;
  public static void CRhinoInsertCommandArgs_SetBlockId(IntPtr pointer, Guid id) => Args(pointer).BlockId = id;
  public static double CRhinoInsertCommandArgs_GetRotation(IntPtr pointer) => Args(pointer).Rotation;
  public static void CRhinoInsertCommandArgs_SetRotation(IntPtr pointer, double angle) => Args(pointer).Rotation = angle;
  public static uint CRhinoInsertCommandArgs_DocSerialNumber(IntPtr pointer) => Args(pointer).DocSerialNumber;
  public static void CRhinoInsertCommandArgs_SetDocSerialNumber(IntPtr pointer, uint serialNumber) => Args(pointer).DocSerialNumber = serialNumber;

  /// <summary>The host's Insert command run with the block's arguments; returns a command result.</summary>
  public static int CRhinoInsertCommand_Run(IntPtr pointer, bool interactive)
  {
    var args = Args(pointer);
    var doc = RhinoDoc.FromRuntimeSerialNumber(args.DocSerialNumber) ?? RhinoDoc.ActiveDoc;
    var file = args.Strings.TryGetValue(InsertCommandArgsStringConsts.SourceArchive, out var f) ? f : "";
    var from_file = !string.IsNullOrEmpty(file) && args.Bools.TryGetValue(InsertCommandArgsBoolConsts.InsertSourceArchive, out var b) && b;
    var insert_as = args.Ints.TryGetValue(InsertCommandArgsIntConsts.InsertAs, out var mode) ? mode : 0;
    var idef = from_file ? null : doc.InstanceDefinitions.FirstOrDefault(d => d.Id == args.BlockId) ??
               (args.Strings.TryGetValue(InsertCommandArgsStringConsts.BlockName, out var name) ? doc.InstanceDefinitions.Find(name) : null);
    IEnumerable<RhinoObject> source = idef?.GetObjects();
    if (from_file)
    {
      var scratch = new RhinoDoc();
      if (!Rhino.Runtime.StandInHost.ReadFile(scratch, file, new Rhino.PlugIns.FileReadOptions { BatchMode = true, ImportMode = true }) || scratch.Objects.Count == 0)
      {
        RhinoApp.WriteLine("Unable to read " + file);
        return (int)Result.Failure;
      }
      source = scratch.Objects.ToList();
      if (insert_as == 0 && (idef = AddFileDefinition(doc, pointer, file, source, interactive)) == null)
        return (int)Result.Cancel;
    }
    if (source == null)
    {
      RhinoApp.WriteLine("No block to insert.");
      return (int)Result.Failure;
    }
    var point = args.InsertionPoint;
    var scale = args.Scale;
    var rotation = args.Rotation;
    if (args.Bools.TryGetValue(InsertCommandArgsBoolConsts.PromptInsertionPoint, out var ask) && ask)
    {
      var gp = new GetPoint();
      gp.SetCommandPrompt("Insertion point");
      if (gp.Get() != GetResult.Point) return (int)Result.Cancel;
      point = gp.Point();
    }
    // Asks for one factor and scales all three axes by it, even when UniformlyScale is false; the
    // host's Insert command can ask for separate X, Y and Z scales.
    if (args.Bools.TryGetValue(InsertCommandArgsBoolConsts.PromptScale, out ask) && ask)
    {
      var s = scale.X;
      var rc = RhinoGet.GetNumber("Scale", false, ref s);
      if (rc != Result.Success) return (int)rc;
      scale = new Point3d(s, s, s);
    }
    if (args.Bools.TryGetValue(InsertCommandArgsBoolConsts.PromptRotation, out ask) && ask)
    {
      var degrees = RhinoMath.ToDegrees(rotation);
      var rc = RhinoGet.GetNumber("Rotation angle", false, ref degrees);
      if (rc != Result.Success) return (int)rc;
      rotation = RhinoMath.ToRadians(degrees);
    }
    var xform = Transform.Translation(point - Point3d.Origin) * Transform.Rotation(rotation, Point3d.Origin) *
                Transform.Scale(Plane.WorldXY, scale.X, scale.Y, scale.Z);
    if (insert_as == 0)
      return doc.Objects.AddInstanceObject(idef.Index, xform, null) == Guid.Empty ? (int)Result.Failure : (int)Result.Success;
    var group = insert_as == 1 ? doc.Groups.Add(doc.Groups.GetUnusedGroupName()) : -1;
    foreach (var obj in source)
    {
      var geometry = obj.Geometry.Duplicate();
      geometry.Transform(xform);
      var attributes = obj.Attributes.Duplicate();
      if (group >= 0) attributes.AddToGroup(group);
      doc.Objects.Add(geometry, attributes);
    }
    return (int)Result.Success;
  }
  /// <summary>
  /// The file's objects as a new block definition: named after the file unless the arguments name a free name; run
  /// interactively, the block properties are asked for first (null when cancelled). A linked definition keeps its file.
  /// </summary>
  static InstanceDefinition AddFileDefinition(RhinoDoc doc, IntPtr pointer, string file, IEnumerable<RhinoObject> objects, bool interactive)
  {
    var args = Args(pointer);
    if (!args.Strings.TryGetValue(InsertCommandArgsStringConsts.BlockName, out var name) || string.IsNullOrWhiteSpace(name) || doc.InstanceDefinitions.Find(name) != null)
      args.Strings[InsertCommandArgsStringConsts.BlockName] = System.IO.Path.GetFileNameWithoutExtension(file);
    if (interactive && Rhino.Runtime.StandInHost.ShowBlockProperties(pointer) == Result.Cancel)
      return null;
    args = Args(pointer);
    name = args.Strings[InsertCommandArgsStringConsts.BlockName];
    var index = doc.InstanceDefinitions.Add(name, args.Strings.TryGetValue(InsertCommandArgsStringConsts.BlockDescription, out var d) ? d : "",
      Point3d.Origin, objects.Select(o => o.Geometry), objects.Select(o => o.Attributes));
    if (index < 0) return null;
    var update = (InstanceDefinitionUpdateType)(args.Ints.TryGetValue(InsertCommandArgsIntConsts.UpdateType, out var u) ? u : 0);
    if (update != InstanceDefinitionUpdateType.Static)
      doc.InstanceDefinitions.ModifySourceArchive(index, file, update, true);
    return doc.InstanceDefinitions[index];
  }
}
