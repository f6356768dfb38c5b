// The host example's component-host part: it loads component libraries, and its command SolveComponent creates a
// component by name, gives each input the values typed for it, solves it in the one component document and prints
// its outputs, adding their geometry to the host's document (selected, for the next component to take). A component
// that the document solves again later (a watched file changed) is printed again. A parameter made by name takes the
// typed values as its own and prints them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;

public class ComponentHostPlugIn : PlugIn
{
  static readonly List<Type> g_components = new List<Type>();
  public static readonly GH_Document Document = new GH_Document();

  static ComponentHostPlugIn()
  {
    Document.SolutionEnd += (sender, e) => { foreach (var c in e.Solved) Print(c); };
  }

  /// <summary>Registers the assembly's components and parameters; returns the library's name, or null when it has none.</summary>
  public static string LoadLibrary(Assembly assembly)
  {
    var types = assembly.GetTypes().Where(t => typeof(GH_ActiveObject).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToList();
    if (types.Count == 0)
      return null;
    g_components.AddRange(types.Except(g_components));
    var info = assembly.GetTypes().FirstOrDefault(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t) && !t.IsAbstract);
    return info == null ? assembly.GetName().Name : ((GH_AssemblyInfo)Activator.CreateInstance(info)).Name;
  }

  internal static GH_ActiveObject Create(string name) =>
    g_components.Select(t => (GH_ActiveObject)Activator.CreateInstance(t))
      .FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(c.NickName, name, StringComparison.OrdinalIgnoreCase));

  internal static void Print(GH_ActiveObject obj)
  {
    var component = obj as GH_Component;
    RhinoApp.WriteLine("{0}{1}", obj.Name, string.IsNullOrEmpty(component?.Message) ? "" : " [" + component.Message + "]");
    foreach (var level in new[] { GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Error })
      foreach (var message in obj.RuntimeMessages(level))
        RhinoApp.WriteLine("  {0}: {1}", level, message);
    var doc = RhinoDoc.ActiveDoc;
    doc.Objects.UnselectAll();
    foreach (var output in component?.Params.Output ?? new List<IGH_Param> { (IGH_Param)obj })
    {
      var items = output.VolatileData.AllData(true).ToList();
      RhinoApp.WriteLine("  {0} ({1}): {2}", output.NickName, output.Name, string.Join("; ", items));
      foreach (var geometry in items.Select(i => i.ScriptVariable()).OfType<GeometryBase>())
        doc.Objects.FindId(doc.Objects.Add(geometry, null)).Select(true);
    }
  }
}

public class SolveComponentCommand : Command
{
  public override string EnglishName => "SolveComponent";

  protected override Result RunCommand(RhinoDoc doc, RunMode mode)
  {
    var name = Ask("Component name", true);
    if (string.IsNullOrEmpty(name))
      return Result.Cancel;
    var obj = ComponentHostPlugIn.Create(name);
    if (obj == null)
    {
      RhinoApp.WriteLine("No component named {0}", name);
      return Result.Failure;
    }
    if (!(obj is GH_Component component))
    {
      var rc = AskValues((IGH_Param)obj);
      if (rc == Result.Success)
      {
        ((IGH_Param)obj).CollectData();
        ComponentHostPlugIn.Print(obj);
      }
      return rc;
    }

    if (component is IGH_VariableParameterComponent variable)
    {
      var inputs = component.Params.Input;
      if (variable.CanInsertParameter(GH_ParameterSide.Input, inputs.Count) &&
          int.TryParse(Ask($"Number of inputs <{inputs.Count}>", false), out var count))
      {
        while (inputs.Count < count && variable.CanInsertParameter(GH_ParameterSide.Input, inputs.Count))
          component.Params.RegisterInputParam(variable.CreateParameter(GH_ParameterSide.Input, inputs.Count));
        while (inputs.Count > Math.Max(count, 0) && variable.CanRemoveParameter(GH_ParameterSide.Input, inputs.Count - 1) &&
               variable.DestroyParameter(GH_ParameterSide.Input, inputs.Count - 1))
          component.Params.UnregisterInputParameter(inputs[inputs.Count - 1]);
      }
      variable.VariableParameterMaintenance();
    }

    // The context menu, for components that add items to it: items are clicked by their text ("Delay/Short").
    var menu_method = component.GetType().GetMethod("AppendAdditionalComponentMenuItems", BindingFlags.Instance | BindingFlags.NonPublic);
    if (menu_method.DeclaringType != typeof(GH_Component))
    {
      var menu = new ToolStripDropDown();
      component.AppendMenuItems(menu);
      string text;
      while (!string.IsNullOrEmpty(text = Ask("Menu item to click (Enter when done)", false)))
      {
        ToolStripMenuItem item = null;
        var items = menu.Items;
        foreach (var part in text.Split('/'))
        {
          item = items.OfType<ToolStripMenuItem>().FirstOrDefault(i => string.Equals(i.Text, part, StringComparison.OrdinalIgnoreCase));
          if (item == null) break;
          items = item.DropDownItems;
        }
        if (item == null)
          RhinoApp.WriteLine("No menu item {0}", text);
        else
          item.PerformClick();
      }
    }

    foreach (var param in component.Params.Input)
    {
      var rc = AskValues(param);
      if (rc != Result.Success)
        return rc;
    }

    ComponentHostPlugIn.Document.AddObject(component, true);
    return Result.Success;
  }

  /// <summary>
  /// A geometry input takes an object of its type from the document (selected, or typed as its id); any other
  /// takes a typed value, or several separated by ";". Enter keeps the input's default.
  /// </summary>
  static Result AskValues(IGH_Param param)
  {
    if (!(param is IGH_PersistentParam input))
      return Result.Success;
    var prompt = $"{param.Name} ({param.NickName})";
    if (!input.PersistentData.IsEmpty)
      prompt += " <" + string.Join(";", input.PersistentData.AllData(true)) + ">";
    var value_type = param.Type.BaseType?.IsGenericType == true ? param.Type.BaseType.GetGenericArguments()[0] : typeof(object);
    if (typeof(GeometryBase).IsAssignableFrom(value_type))
    {
      var go = new GetGeometry(value_type);
      go.SetCommandPrompt(prompt);
      go.AcceptNothing(true);
      var got = go.Get();
      if (got == GetResult.Object)
        input.SetPersistentData(go.Object(0).Geometry());
      return got == GetResult.Cancel ? Result.Cancel : Result.Success;
    }
    var gs = new GetString();
    gs.SetCommandPrompt(prompt);
    gs.AcceptNothing(true);
    var result = gs.Get();
    if (result == GetResult.Nothing)
      return Result.Success;
    if (result != GetResult.String)
      return Result.Cancel;
    var words = gs.StringResult().Split(';');
    input.SetPersistentData(words.Select(Parse).ToArray());
    if (input.PersistentData.DataCount == words.Length)
      return Result.Success;
    RhinoApp.WriteLine("{0} takes no {1}", prompt, gs.StringResult());
    return Result.Failure;
  }

  /// <summary>Numbers: one is a number, two or three a point, six the corners of a box; Yes/No/True/False; else text.</summary>
  static object Parse(string word)
  {
    var numbers = word.Split(',').Select(p => double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : (double?)null).ToArray();
    if (numbers.All(n => n.HasValue))
    {
      var n = numbers.Select(v => v.Value).ToArray();
      switch (n.Length)
      {
        case 1: return n[0];
        case 2: return new Point3d(n[0], n[1], 0);
        case 3: return new Point3d(n[0], n[1], n[2]);
        case 6: return new BoundingBox(new Point3d(n[0], n[1], n[2]), new Point3d(n[3], n[4], n[5]));
      }
    }
    switch (word.ToLowerInvariant())
    {
      case "yes": case "true": return true;
      case "no": case "false": return false;
      default: return word;
    }
  }

  static string Ask(string prompt, bool required)
  {
    var gs = new GetString();
    gs.SetCommandPrompt(prompt);
    gs.AcceptNothing(!required);
    return gs.Get() == GetResult.String ? gs.StringResult() : null;
  }

  class GetGeometry : GetObject
  {
    readonly Type m_type;
    public GetGeometry(Type type) { m_type = type; }
    public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex) =>
      componentIndex.IsUnset && m_type.IsInstanceOfType(geometry);
  }
}
