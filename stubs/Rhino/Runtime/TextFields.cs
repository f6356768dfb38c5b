// Stand-in for the host's text fields (RhinoApp.ParseTextField, Rhino.UI.ViewModels.TextFieldViewModel,
// Rhino.UI.Controls.TextFieldPanel): each "%<Function(args)>%" in a text is replaced by its value, computed from the
// document: ObjectName, UserText, DocumentText, CurveLength and Area of an object by id ("id" or "id:type,index"
// for a part), Date and Notes-free constants. The field builder dialog picks a function and its argument.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino
{
  public static partial class RhinoApp
  {
    static readonly Regex g_field = new Regex("%<\\s*(\\w+)\\s*\\((.*?)\\)\\s*>%");

    /// <summary>The text with each field replaced by its value; a field that cannot be computed gives "####".</summary>
    public static string ParseTextField(string formula, RhinoObject obj, RhinoObject topParentObject)
    {
      if (formula == null) return null;
      return g_field.Replace(formula, m =>
      {
        var args = m.Groups[2].Value.Split(',').Select(a => a.Trim().Trim('"')).Where(a => a.Length > 0).ToArray();
        return Runtime.TextFields.Evaluate(m.Groups[1].Value, args, obj) ?? "####";
      });
    }
  }
}

namespace Rhino.Runtime
{
  static class TextFields
  {
    /// <summary>
    /// Only these six functions are known to this stub; Rhino's text fields also offer others, such
    /// as FileName, ObjectLayer, PageName and ModelUnits, which here fall through to null and show
    /// as "####".
    /// </summary>
    internal static readonly string[] Functions = { "Area", "CurveLength", "ObjectName", "UserText", "DocumentText", "Date" };

    internal static string Evaluate(string function, string[] args, RhinoObject context)
    {
      var doc = context?.Document ?? RhinoDoc.ActiveDoc;
      RhinoObject ById(string arg, out string part)
      {
        part = null;
        var colon = arg.IndexOf(':');
        if (colon >= 0) { part = arg.Substring(colon + 1); arg = arg.Substring(0, colon); }
        return Guid.TryParse(arg, out var id) ? doc.Objects.FindId(id) : null;
      }
      string Number(double value) => double.IsNaN(value) ? null : value.ToString("F" + doc.DistanceDisplayPrecision, CultureInfo.InvariantCulture);
      switch (function)
      {
        case "ObjectName":
          return (args.Length > 0 ? ById(args[0], out _) : context)?.Attributes.Name ?? "";
        case "UserText":
          if (args.Length == 1) return context?.Attributes.GetUserString(args[0]) ?? "";
          return args.Length >= 2 ? ById(args[0], out _)?.Attributes.GetUserString(args[1]) ?? "" : null;
        case "DocumentText":
          return args.Length > 0 ? doc.Strings.GetValue(args[0]) ?? "" : null;
        case "Date":
          return DateTime.Now.ToString(args.Length > 0 ? args[0] : "d", CultureInfo.InvariantCulture);
        case "CurveLength":
          return args.Length > 0 && ById(args[0], out _)?.Geometry is Curve curve ? Number(curve.GetLength()) : null;
        case "Area":
          return args.Length > 0 ? Number(Area(ById(args[0], out _)?.Geometry)) : null;
      }
      return null;
    }

    /// <summary>The area a closed planar curve bounds (from its samples), or a mesh's surface area.</summary>
    internal static double Area(GeometryBase geometry)
    {
      // Only closed curves and meshes get an area in this stub; Rhino's Area field also measures
      // surfaces, breps and hatches, which here give NaN and so "####".
      switch (geometry)
      {
        case Curve curve when curve.IsClosed:
          var points = curve.SamplePoints();
          var n = new Vector3d(0, 0, 0);
          for (var i = 0; i < points.Count; i++)
          {
            Point3d a = points[i], b = points[(i + 1) % points.Count];
            n += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
          }
          return n.Length / 2;
        case Mesh mesh:
          double area = 0;
          foreach (var f in mesh.Faces)
          {
            Point3d a = mesh.Vertices.Point3dAt(f.A), b = mesh.Vertices.Point3dAt(f.B), c = mesh.Vertices.Point3dAt(f.C);
            area += Vector3d.CrossProduct(b - a, c - a).Length / 2;
            if (f.IsQuad) area += Vector3d.CrossProduct(c - a, mesh.Vertices.Point3dAt(f.D) - a).Length / 2;
          }
          return area;
      }
      return double.NaN;
    }
  }
}

namespace Rhino.UI.ViewModels
{
  /// <summary>The field builder's choice: a function and the text of its argument.</summary>
  public class TextFieldViewModel : ViewModel
  {
    string m_function = "ObjectName";
    string m_argument = "";

    public TextFieldViewModel(RhinoDoc doc) { Document = doc; }

    public RhinoDoc Document { get; }
    public IList<string> Functions => Rhino.Runtime.TextFields.Functions;
    public string SelectedFunction { get => m_function; set => SetProperty(value, ref m_function); }
    public string Argument { get => m_argument; set => SetProperty(value, ref m_argument); }

    public string CalculateFinalFormatString() =>
      string.IsNullOrEmpty(SelectedFunction) ? "" :
      "%<" + SelectedFunction + "(" + string.Join(",", (Argument ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => "\"" + a.Trim() + "\"")) + ")>%";
  }
}

namespace Rhino.UI.Controls
{
  public static class TextFieldPanel
  {
    public static Forms.CommandDialog CreateDialog(ViewModels.TextFieldViewModel viewModel, Eto.Drawing.Point? anchor)
    {
      var functions = new DropDown { DataStore = viewModel.Functions };
      functions.SelectedValueBinding.Convert(v => v as string, s => s).BindDataContext((ViewModels.TextFieldViewModel m) => m.SelectedFunction);
      var argument = new TextBox();
      argument.TextBinding.BindDataContext((ViewModels.TextFieldViewModel m) => m.Argument);
      var dialog = new Forms.CommandDialog
      {
        Title = "Text Field",
        DataContext = viewModel,
        Content = new TableLayout(new TableRow(new Label { Text = "Function:" }, functions), new TableRow(new Label { Text = "Argument:" }, argument))
      };
      if (anchor.HasValue) dialog.Location = anchor.Value;
      return dialog;
    }
  }
}
