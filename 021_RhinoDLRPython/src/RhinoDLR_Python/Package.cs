using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;

namespace RhinoDLR_Python
{
  /// <summary>
  /// One branch of the library browser: a Python module or a .NET assembly whose items are listed when it is first
  /// opened (Build, on a worker thread), and whose items' documentation can be asked for by path.
  /// </summary>
  abstract class Package
  {
    static readonly List<Package> m_packages = new List<Package>();
    EventHandler<ModuleItemAddedEventArgs> m_item_added;

    protected Package(string name)
    {
      Name = name;
      Root = new ModuleItem(this, name, name, ModuleItemType.Package);
      lock (m_packages)
        m_packages.Add(this);
    }

    public string Name { get; }
    public ModuleItem Root { get; private set; }
    public ModuleState State { get; set; }
    public bool IsBuilt => State == ModuleState.Built;
    public bool IsBuilding => State == ModuleState.Building;

    /// <summary>How many items the build has added so far.</summary>
    public int Count { get; private set; }

    /// <summary>The package made last under that name (the one the browser shows).</summary>
    public static Package FindPackageByName(string name)
    {
      lock (m_packages)
        return m_packages.LastOrDefault(p => p.Name == name);
    }

    public void SetItemAddedCallback(EventHandler<ModuleItemAddedEventArgs> callback)
    {
      m_item_added = callback;
    }

    public void Build()
    {
      State = ModuleState.Building;
      Count = 0;
      var root = new ModuleItem(this, Name, Name, ModuleItemType.Package);
      try
      {
        BuildItems(root);
      }
      finally
      {
        Root = root;
        State = ModuleState.Built;
      }
    }

    protected abstract void BuildItems(ModuleItem root);

    /// <summary>The documentation of the item at path, or null.</summary>
    public abstract string Doc(string path);

    protected ModuleItem AddItem(ModuleItem parent, string name, string path, ModuleItemType type)
    {
      var item = new ModuleItem(this, name, path, type);
      parent.Children.Add(item);
      Count++;
      m_item_added?.Invoke(this, new ModuleItemAddedEventArgs(this, item));
      return item;
    }
  }

  /// <summary>A Python module's names: functions, modules and the rest (as properties), with their doc strings.</summary>
  class PythonModulePackage : Package
  {
    readonly string m_module_name;

    public PythonModulePackage(string name, string moduleName) : base(name)
    {
      m_module_name = moduleName;
    }

    static ScriptEngine Engine => RhinoPython.Host.Engine;

    object Import(ScriptScope scope)
    {
      Engine.Execute("import " + m_module_name, scope);
      return Engine.Execute(m_module_name, scope);
    }

    protected override void BuildItems(ModuleItem root)
    {
      var ops = Engine.Operations;
      object module;
      try
      {
        module = Import(Engine.CreateScope());
      }
      catch (Exception)
      {
        return;
      }
      foreach (var name in ops.GetMemberNames(module).Where(n => !n.StartsWith("_")))
      {
        object member = ops.GetMember(module, name);
        var type = member is IronPython.Runtime.PythonModule ? ModuleItemType.Module : ops.IsCallable(member) ? ModuleItemType.Function : ModuleItemType.Property;
        AddItem(root, name, m_module_name + "." + name, type);
      }
    }

    public override string Doc(string path)
    {
      try
      {
        var scope = Engine.CreateScope();
        Import(scope);
        object doc = Engine.Operations.GetMember(Engine.Execute(path, scope), "__doc__");
        return string.Format("{0}\n\n{1}", path, doc);
      }
      catch (Exception)
      {
        return null;
      }
    }
  }

  /// <summary>Python's built-in functions and types.</summary>
  class BuiltInPythonModule : PythonModulePackage
  {
    public BuiltInPythonModule() : base("Python", "builtins") { }
  }

  /// <summary>A module of the Python library that ships with the plug-in (rhinoscriptsyntax, scriptcontext …).</summary>
  class RhinoScriptPackage : PythonModulePackage
  {
    public RhinoScriptPackage(string name, string moduleName) : base(name, moduleName) { }
  }

  /// <summary>A .NET assembly: its namespaces, their public types, and the types' methods, properties and events.</summary>
  class DotNetModule : Package
  {
    readonly string m_title;
    readonly Assembly m_assembly;

    public DotNetModule(string name, string title, Assembly assembly) : base(name)
    {
      m_title = title;
      m_assembly = assembly;
    }

    protected override void BuildItems(ModuleItem root)
    {
      foreach (var ns in m_assembly.GetExportedTypes().GroupBy(t => t.Namespace ?? "").OrderBy(g => g.Key))
      {
        var ns_item = AddItem(root, ns.Key, ns.Key, ModuleItemType.Module);
        foreach (var type in ns.OrderBy(t => t.Name))
        {
          var type_item = AddItem(ns_item, type.Name, type.FullName, type.IsEnum ? ModuleItemType.Enum : ModuleItemType.Package);
          var members = type.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
            .Where(m => !(m is MethodBase method && method.IsSpecialName) && !(m is Type))
            .GroupBy(m => m.Name);
          foreach (var member in members.OrderBy(g => g.Key))
          {
            var kind = member.First().MemberType;
            var item_type = kind == MemberTypes.Method ? ModuleItemType.Function : kind == MemberTypes.Event ? ModuleItemType.Event : ModuleItemType.Property;
            AddItem(type_item, member.Key, type.FullName + "." + member.Key, item_type);
          }
        }
      }
    }

    /// <summary>A type's full name and base type, or the signatures of a member's overloads.</summary>
    public override string Doc(string path)
    {
      var type = m_assembly.GetType(path);
      if (type != null)
        return string.Format("{0}\n\n{1} : {2}", m_title, type.FullName, type.BaseType);
      int dot = path.LastIndexOf('.');
      type = dot > 0 ? m_assembly.GetType(path.Substring(0, dot)) : null;
      if (type == null)
        return string.Format("{0}\n\nnamespace {1}", m_title, path);
      var members = type.GetMember(path.Substring(dot + 1));
      return string.Format("{0}\n\n{1}", type.FullName, string.Join("\n", members.Select(m => m.ToString())));
    }
  }

  class ModuleItem
  {
    public ModuleItem(Package package, string name, string path, ModuleItemType type)
    {
      Package = package;
      Name = name;
      Path = path;
      Type = type;
    }

    public Package Package { get; }
    public string Name { get; }
    public string Path { get; }
    public ModuleItemType Type { get; }
    public List<ModuleItem> Children { get; } = new List<ModuleItem>();
  }

  class ModuleItemAddedEventArgs : EventArgs
  {
    public ModuleItemAddedEventArgs(Package package, ModuleItem item)
    {
      Package = package;
      Item = item;
    }

    public Package Package { get; }
    public ModuleItem Item { get; }
  }
}
