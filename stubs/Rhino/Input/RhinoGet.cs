// Stand-in for the host's one-call getters (Rhino.Input.RhinoGet): each reads the typed answers as the getters do. The
// file dialogs read a typed file name. A rectangle is two opposite corners on the plane of the first (world XY
// directions), a box that rectangle and a height (a number or a point), with face counts as options.
using System;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Rhino.Input
{
  public enum GetFileNameMode
  {
    Open = 0, OpenTemplate = 1, OpenImage = 2, OpenRhinoOnly = 3, OpenToolbarCollection = 4, OpenTextFile = 5,
    OpenWorksession = 6, Import = 7, Attach = 8, LoadRhinoPlugIn = 9, Save = 10, SaveSmall = 11, SaveTemplate = 12,
    SaveImage = 13, Export = 14, SaveToolbarCollection = 15, SaveTextFile = 16, SaveWorksession = 17,
    OpenFileIndependent = 18
  }

  public static partial class RhinoGet
  {
    [Flags]
    public enum BitmapFileTypes { bmp = 1, jpg = 2, pcx = 4, png = 8, tif = 16, tga = 32 }

    public static Result GetString(string prompt, bool acceptNothing, ref string outputString)
    {
      var gs = new GetString();
      gs.SetCommandPrompt(prompt);
      gs.AcceptNothing(acceptNothing);
      var rc = gs.Get();
      if (rc == GetResult.String) outputString = gs.StringResult();
      return rc == GetResult.String || rc == GetResult.Nothing ? Result.Success : Result.Cancel;
    }

    public static Result GetBool(string prompt, bool acceptNothing, string offPrompt, string onPrompt, ref bool boolValue)
    {
      var go = new GetOption();
      go.SetCommandPrompt(prompt);
      go.AcceptNothing(acceptNothing);
      var off = go.AddOption(offPrompt);
      var on = go.AddOption(onPrompt);
      var rc = go.Get();
      if (rc == GetResult.Nothing) return Result.Nothing;
      if (rc != GetResult.Option) return Result.Cancel;
      boolValue = go.OptionIndex() == on;
      return Result.Success;
    }

    public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber) =>
      GetNumber(prompt, acceptNothing, ref outputNumber, double.MinValue, double.MaxValue);

    public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber, double lowerLimit, double upperLimit)
    {
      var gn = new GetNumber();
      gn.SetCommandPrompt(prompt);
      gn.AcceptNothing(acceptNothing);
      gn.SetDefaultNumber(outputNumber);
      gn.SetLowerLimit(lowerLimit, false);
      gn.SetUpperLimit(upperLimit, false);
      var rc = gn.Get();
      if (rc == GetResult.Nothing) return Result.Nothing;
      if (rc != GetResult.Number) return Result.Cancel;
      outputNumber = gn.Number();
      return Result.Success;
    }

    public static Result GetInteger(string prompt, bool acceptNothing, ref int outputNumber) =>
      GetInteger(prompt, acceptNothing, ref outputNumber, int.MinValue, int.MaxValue);

    public static Result GetInteger(string prompt, bool acceptNothing, ref int outputNumber, int lowerLimit, int upperLimit)
    {
      var gi = new GetInteger();
      gi.SetCommandPrompt(prompt);
      gi.AcceptNothing(acceptNothing);
      gi.SetLowerLimit(lowerLimit, false);
      gi.SetUpperLimit(upperLimit, false);
      var rc = gi.Get();
      if (rc == GetResult.Nothing) return Result.Nothing;
      if (rc != GetResult.Number) return Result.Cancel;
      outputNumber = gi.Number();
      return Result.Success;
    }

    public static Result GetPoint(string prompt, bool acceptNothing, out Point3d point)
    {
      point = Point3d.Unset;
      var gp = new GetPoint();
      gp.SetCommandPrompt(prompt);
      gp.AcceptNothing(acceptNothing);
      var rc = gp.Get();
      if (rc == GetResult.Nothing) return Result.Nothing;
      if (rc != GetResult.Point) return Result.Cancel;
      point = gp.Point();
      return Result.Success;
    }

    public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
    {
      rhObject = null;
      var go = new GetObject();
      go.SetCommandPrompt(prompt);
      go.AcceptNothing(acceptNothing);
      go.GeometryFilter = filter;
      var rc = go.Get();
      if (rc == GetResult.Nothing) return Result.Nothing;
      if (rc != GetResult.Object) return Result.Cancel;
      rhObject = go.Object(0);
      return Result.Success;
    }

    public static Result GetMultipleObjects(string prompt, bool acceptNothing, ObjectType filter, out ObjRef[] rhObjects)
    {
      rhObjects = null;
      var go = new GetObject();
      go.SetCommandPrompt(prompt);
      go.AcceptNothing(acceptNothing);
      go.GeometryFilter = filter;
      var rc = go.GetMultiple(1, 0);
      if (rc == GetResult.Nothing) return Result.Nothing;
      if (rc != GetResult.Object) return Result.Cancel;
      rhObjects = go.Objects();
      return Result.Success;
    }

    /// <summary>The typed file name (the dialog's title is the prompt); null when cancelled or left empty.</summary>
    public static string GetFileName(GetFileNameMode mode, string defaultName, string title, object parent)
    {
      // The mode and parent arguments are not used here: the host's dialog opens or saves
      // according to mode and belongs to the parent window, while this stub reads one typed line
      // for every mode.
      var gs = new GetString();
      gs.SetCommandPrompt(string.IsNullOrEmpty(title) ? "File name" : title);
      gs.AcceptNothing(true);
      var rc = gs.Get();
      if (rc == GetResult.Nothing && !string.IsNullOrEmpty(defaultName)) return defaultName;
      return rc == GetResult.String && !string.IsNullOrWhiteSpace(gs.StringResult()) ? gs.StringResult() : null;
    }

    /// <summary>
    /// The fileTypes argument is ignored in this stub, while the host's dialog lists only files of
    /// the chosen image types.
    /// </summary>
    public static string GetFileName(GetFileNameMode mode, string defaultName, string title, object parent, BitmapFileTypes fileTypes) =>
      GetFileName(mode, defaultName, title, parent);

    /// <summary>Letters and digits of the text, as the host's option names allow.</summary>
    public static string StringToCommandOptionName(string stringToConvert) =>
      new string((stringToConvert ?? "").Where(c => char.IsLetterOrDigit(c) || c == '_').ToArray());

    public static Result GetRectangleWithCounts(int minimumXCount, ref int xCount, int minimumYCount, ref int yCount, out Point3d[] corners)
    {
      var zCount = 0;
      return GetCorners(false, minimumXCount, ref xCount, minimumYCount, ref yCount, 0, ref zCount, out corners);
    }

    public static Result GetBoxWithCounts(int minimumXCount, ref int xCount, int minimumYCount, ref int yCount, int minimumZCount, ref int zCount, out Point3d[] corners) =>
      GetCorners(true, minimumXCount, ref xCount, minimumYCount, ref yCount, minimumZCount, ref zCount, out corners);

    static Result GetCorners(bool box, int minX, ref int xCount, int minY, ref int yCount, int minZ, ref int zCount, out Point3d[] corners)
    {
      corners = null;
      var x = new OptionInteger(Math.Max(xCount, minX), minX, int.MaxValue);
      var y = new OptionInteger(Math.Max(yCount, minY), minY, int.MaxValue);
      var z = new OptionInteger(Math.Max(zCount, minZ), minZ, int.MaxValue);
      var points = new Point3d[box ? 3 : 2];
      var prompts = box ? new[] { "First corner of base", "Other corner of base", "Height" } : new[] { "First corner of rectangle", "Other corner" };
      for (var i = 0; i < points.Length; i++)
      {
        var gp = new GetPoint();
        gp.SetCommandPrompt(prompts[i]);
        gp.AddOptionInteger("XFaces", ref x);
        gp.AddOptionInteger("YFaces", ref y);
        if (box) gp.AddOptionInteger("ZFaces", ref z);
        if (i == 2) gp.AcceptNumber(true, false);
        var rc = gp.Get();
        if (rc == GetResult.Option) { i--; continue; }
        if (rc == GetResult.Number) points[i] = points[0] + new Vector3d(0, 0, gp.Number());
        else if (rc == GetResult.Point) points[i] = gp.Point();
        else return Result.Cancel;
      }
      Point3d a = points[0], c = new Point3d(points[1].X, points[1].Y, a.Z);
      if (Math.Abs(c.X - a.X) < RhinoMath.ZeroTolerance || Math.Abs(c.Y - a.Y) < RhinoMath.ZeroTolerance)
        return Result.Failure;
      var rect = new[] { a, new Point3d(c.X, a.Y, a.Z), c, new Point3d(a.X, c.Y, a.Z) };
      if (box)
      {
        var h = points[2].Z - a.Z;
        if (Math.Abs(h) < RhinoMath.ZeroTolerance) return Result.Failure;
        rect = rect.Concat(rect.Select(p => p + new Vector3d(0, 0, h))).ToArray();
      }
      corners = rect;
      xCount = x.CurrentValue;
      yCount = y.CurrentValue;
      zCount = z.CurrentValue;
      return Result.Success;
    }
  }
}
