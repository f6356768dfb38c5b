// Stand-in for the node editor's data types (Grasshopper.Kernel.Types): "goo" wrappers around values, which cast
// from other values, describe themselves and write and read themselves; and the conversions they share.
using System;
using System.Globalization;
using GH_IO.Serialization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public interface IGH_Goo
  {
    bool IsValid { get; }
    string IsValidWhyNot { get; }
    string TypeName { get; }
    string TypeDescription { get; }
    IGH_Goo Duplicate();
    bool CastFrom(object source);
    bool CastTo<Q>(ref Q target);
    object ScriptVariable();
    bool Write(GH_IWriter writer);
    bool Read(GH_IReader reader);
  }

  public abstract class GH_Goo<T> : IGH_Goo
  {
    protected T m_value;

    protected GH_Goo() { }
    protected GH_Goo(T value) { m_value = value; }

    public virtual T Value { get => m_value; set => m_value = value; }
    public virtual bool IsValid => m_value != null;
    public virtual string IsValidWhyNot => IsValid ? null : "No " + TypeName.ToLowerInvariant();
    public abstract string TypeName { get; }
    public abstract string TypeDescription { get; }
    public abstract IGH_Goo Duplicate();
    public abstract override string ToString();
    public virtual bool CastFrom(object source) => false;

    public virtual bool CastTo<Q>(ref Q target)
    {
      if (!(m_value is Q value))
        return false;
      target = value;
      return true;
    }

    public virtual object ScriptVariable() => m_value;
    /// <summary>A type that does not override these cannot be written to, or read from, an archive.</summary>
    public virtual bool Write(GH_IWriter writer) => false;
    public virtual bool Read(GH_IReader reader) => false;
  }

  public class GH_Integer : GH_Goo<int>
  {
    public GH_Integer() { }
    public GH_Integer(int value) : base(value) { }
    public override string TypeName => "Integer";
    public override string TypeDescription => "A whole number";
    public override IGH_Goo Duplicate() => new GH_Integer(Value);
    public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    public override bool CastFrom(object source) { var rc = GH_Convert.ToInt32(source, out var v, GH_Conversion.Both); if (rc) Value = v; return rc; }
    public override bool Write(GH_IWriter writer) { writer.SetInt32("number", Value); return true; }
    public override bool Read(GH_IReader reader) { Value = reader.GetInt32("number"); return true; }
  }

  public class GH_Number : GH_Goo<double>
  {
    public GH_Number() { }
    public GH_Number(double value) : base(value) { }
    public override string TypeName => "Number";
    public override string TypeDescription => "A number";
    public override IGH_Goo Duplicate() => new GH_Number(Value);
    public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    public override bool CastFrom(object source) { var rc = GH_Convert.ToDouble(source, out var v); if (rc) Value = v; return rc; }
    public override bool Write(GH_IWriter writer) { writer.SetDouble("number", Value); return true; }
    public override bool Read(GH_IReader reader) { Value = reader.GetDouble("number"); return true; }
  }

  public class GH_Boolean : GH_Goo<bool>
  {
    public GH_Boolean() { }
    public GH_Boolean(bool value) : base(value) { }
    public override string TypeName => "Boolean";
    public override string TypeDescription => "True or false";
    public override IGH_Goo Duplicate() => new GH_Boolean(Value);
    public override string ToString() => Value ? "True" : "False";

    /// <summary>From a boolean, a number (not zero is true) or the text true/false/yes/no.</summary>
    public override bool CastFrom(object source)
    {
      source = GH_Convert.Unwrap(source);
      if (source is bool b) { Value = b; return true; }
      if (source is string s)
      {
        s = s.Trim().ToLowerInvariant();
        if (s == "true" || s == "yes") { Value = true; return true; }
        if (s == "false" || s == "no") { Value = false; return true; }
        return false;
      }
      if (!GH_Convert.ToDouble(source, out var d)) return false;
      Value = d != 0;
      return true;
    }

    public override bool Write(GH_IWriter writer) { writer.SetBoolean("boolean", Value); return true; }
    public override bool Read(GH_IReader reader) { Value = reader.GetBoolean("boolean"); return true; }
  }

  public class GH_String : GH_Goo<string>
  {
    public GH_String() { }
    public GH_String(string value) : base(value) { }
    public override string TypeName => "Text";
    public override string TypeDescription => "A piece of text";
    public override IGH_Goo Duplicate() => new GH_String(Value);
    public override string ToString() => Value ?? "";

    /// <summary>From text, or from a number or other plain value as its invariant text.</summary>
    public override bool CastFrom(object source)
    {
      source = GH_Convert.Unwrap(source);
      if (source is string s) Value = s;
      else if (source is IConvertible c) Value = c.ToString(CultureInfo.InvariantCulture);
      else return false;
      return true;
    }

    public override bool Write(GH_IWriter writer) { writer.SetString("text", Value); return true; }
    public override bool Read(GH_IReader reader) { Value = reader.GetString("text"); return true; }
  }

  public class GH_Point : GH_Goo<Point3d>
  {
    public GH_Point() { }
    public GH_Point(Point3d value) : base(value) { }
    public override bool IsValid => Value.IsValid;
    public override string TypeName => "Point";
    public override string TypeDescription => "A 3D point";
    public override IGH_Goo Duplicate() => new GH_Point(Value);
    public override string ToString() => Value.ToString();
    public override bool CastFrom(object source) { if (!(GH_Convert.Unwrap(source) is Point3d p)) return false; Value = p; return true; }
    public override bool Write(GH_IWriter writer) { GH_Convert.WritePoint(writer, "", Value); return true; }
    public override bool Read(GH_IReader reader) { Value = GH_Convert.ReadPoint(reader, ""); return true; }
  }

  public class GH_Line : GH_Goo<Line>
  {
    public GH_Line() { }
    public GH_Line(Line value) : base(value) { }
    public override bool IsValid => Value.From.IsValid && Value.To.IsValid;
    public override string TypeName => "Line";
    public override string TypeDescription => "A straight line segment";
    public override IGH_Goo Duplicate() => new GH_Line(Value);
    public override string ToString() => $"Line {Value.From} to {Value.To}";
    public override bool CastFrom(object source) { if (!(GH_Convert.Unwrap(source) is Line l)) return false; Value = l; return true; }
    public override bool Write(GH_IWriter writer) { GH_Convert.WritePoint(writer, "from", Value.From); GH_Convert.WritePoint(writer, "to", Value.To); return true; }
    public override bool Read(GH_IReader reader) { Value = new Line(GH_Convert.ReadPoint(reader, "from"), GH_Convert.ReadPoint(reader, "to")); return true; }
  }

  public class GH_Box : GH_Goo<Box>
  {
    public GH_Box() { }
    public GH_Box(Box value) : base(value) { }
    public override bool IsValid => Value.IsValid;
    public override string TypeName => "Box";
    public override string TypeDescription => "A box";
    public override IGH_Goo Duplicate() => new GH_Box(Value);
    public override string ToString() => Value.ToString();

    /// <summary>From a box, or from a bounding box (its two corners).</summary>
    public override bool CastFrom(object source)
    {
      source = GH_Convert.Unwrap(source);
      if (source is Box box) Value = box;
      else if (source is BoundingBox bbox) Value = new Box(bbox);
      else return false;
      return true;
    }
  }

  public class GH_Curve : GH_Goo<Curve>
  {
    public GH_Curve() { }
    public GH_Curve(Curve value) : base(value) { }
    public override string TypeName => "Curve";
    public override string TypeDescription => "A curve";
    public override IGH_Goo Duplicate() => new GH_Curve(Value?.DuplicateCurve());
    public override string ToString() => Value == null ? "No curve" : $"Curve {Value.PointAtStart} to {Value.PointAtEnd}";
    /// <summary>
    /// Only a Curve, or goo holding one, casts here; a Line or other plain geometry gives false,
    /// while Grasshopper's curve type also turns lines, arcs and circles into curves. Curves and
    /// meshes here have no Write or Read, so they cannot be stored in an archive, unlike in
    /// Grasshopper, where such data can be internalised.
    /// </summary>
    public override bool CastFrom(object source) { if (!(GH_Convert.Unwrap(source) is Curve c)) return false; Value = c; return true; }
  }

  public class GH_Mesh : GH_Goo<Mesh>
  {
    public GH_Mesh() { }
    public GH_Mesh(Mesh value) : base(value) { }
    public override string TypeName => "Mesh";
    public override string TypeDescription => "A polygon mesh";
    public override IGH_Goo Duplicate() => new GH_Mesh(Value?.DuplicateMesh());
    public override string ToString() => Value == null ? "No mesh" : $"Mesh ({Value.Vertices.Count} vertices, {Value.Faces.Count} faces)";
    public override bool CastFrom(object source) { if (!(GH_Convert.Unwrap(source) is Mesh m)) return false; Value = m; return true; }
  }

  public class GH_SubD : GH_Goo<SubD>
  {
    public GH_SubD() { }
    public GH_SubD(SubD value) : base(value) { }
    public override string TypeName => "SubD";
    public override string TypeDescription => "A subdivision surface";
    public override IGH_Goo Duplicate() => new GH_SubD((SubD)Value?.Duplicate());
    public override string ToString() =>
      Value == null ? "No SubD" : $"SubD ({Value.Vertices.Count} vertices, {Value.Edges.Count} edges, {Value.Faces.Count} faces)";
    public override bool CastFrom(object source) { if (!(GH_Convert.Unwrap(source) is SubD s)) return false; Value = s; return true; }
  }

  /// <summary>Any value, as it is.</summary>
  public class GH_ObjectWrapper : GH_Goo<object>
  {
    public GH_ObjectWrapper() { }
    public GH_ObjectWrapper(object value) : base(value) { }
    public override string TypeName => "Object";
    public override string TypeDescription => "Any value";
    public override IGH_Goo Duplicate() => new GH_ObjectWrapper(Value);
    public override string ToString() => Value?.ToString() ?? "Null";
    public override bool CastFrom(object source) { Value = GH_Convert.Unwrap(source); return Value != null; }
  }
}

namespace Grasshopper.Kernel
{
  using Grasshopper.Kernel.Types;

  /// <summary>Primary conversions take whole numbers as they are; secondary ones also round numbers and read text.</summary>
  [Flags]
  public enum GH_Conversion
  {
    Primary = 1,
    Secondary = 2,
    Both = 3
  }

  public static class GH_Convert
  {
    internal static object Unwrap(object data) => data is IGH_Goo goo ? goo.ScriptVariable() : data;

    public static bool ToInt32(object data, out int destination, GH_Conversion conversion_level)
    {
      destination = 0;
      data = Unwrap(data);
      if (data is int i) { destination = i; return true; }
      if (!ToDouble(data, out var d) || d < int.MinValue || d > int.MaxValue)
        return false;
      if (conversion_level == GH_Conversion.Primary && (data is string || d != Math.Round(d)))
        return false;
      destination = (int)Math.Round(d);
      return true;
    }

    /// <summary>From any number, a boolean (1 or 0) or invariant text.</summary>
    public static bool ToDouble(object data, out double destination)
    {
      destination = 0;
      data = Unwrap(data);
      if (data is string s)
        return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out destination);
      if (!(data is IConvertible c) || c.GetTypeCode() < TypeCode.Boolean || c.GetTypeCode() > TypeCode.Decimal || c.GetTypeCode() == TypeCode.Char)
        return false;
      destination = c.ToDouble(CultureInfo.InvariantCulture);
      return true;
    }

    /// <summary>The goo type for a plain value; goo as it is; anything else wrapped.</summary>
    public static IGH_Goo ToGoo(object data)
    {
      switch (data)
      {
        case null: return null;
        case IGH_Goo goo: return goo;
        case int i: return new GH_Integer(i);
        case double d: return new GH_Number(d);
        case bool b: return new GH_Boolean(b);
        case string s: return new GH_String(s);
        case Rhino.Geometry.Point3d p: return new GH_Point(p);
        case Rhino.Geometry.Line l: return new GH_Line(l);
        case Rhino.Geometry.Box x: return new GH_Box(x);
        case Rhino.Geometry.Curve c: return new GH_Curve(c);
        case Rhino.Geometry.Mesh m: return new GH_Mesh(m);
        case Rhino.Geometry.SubD sd: return new GH_SubD(sd);
        default: return new GH_ObjectWrapper(data);
      }
    }

    internal static void WritePoint(GH_IO.Serialization.GH_IWriter writer, string name, Rhino.Geometry.Point3d p)
    {
      writer.SetDouble(name + "x", p.X);
      writer.SetDouble(name + "y", p.Y);
      writer.SetDouble(name + "z", p.Z);
    }

    internal static Rhino.Geometry.Point3d ReadPoint(GH_IO.Serialization.GH_IReader reader, string name) =>
      new Rhino.Geometry.Point3d(reader.GetDouble(name + "x"), reader.GetDouble(name + "y"), reader.GetDouble(name + "z"));
  }
}
