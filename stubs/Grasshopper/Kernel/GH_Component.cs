// Stand-in for the node editor's components (Grasshopper.Kernel): a component registers its inputs and outputs, and is
// computed by solving it once per item of its item-access inputs (the longest list; shorter ones repeat their last
// item) and once in all when it has none. Without wires, an input's data is its own persistent values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
  public enum GH_ParameterSide
  {
    Input = 0,
    Output = 1
  }

  public interface IGH_VariableParameterComponent
  {
    bool CanInsertParameter(GH_ParameterSide side, int index);
    bool CanRemoveParameter(GH_ParameterSide side, int index);
    IGH_Param CreateParameter(GH_ParameterSide side, int index);
    bool DestroyParameter(GH_ParameterSide side, int index);
    void VariableParameterMaintenance();
  }

  public interface IGH_PreviewArgs
  {
    DisplayPipeline Display { get; }
  }

  public interface IGH_DataAccess
  {
    bool GetData<T>(int index, ref T destination);
    bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
    bool SetData(int index, object data);
    bool SetDataList(int index, IEnumerable data);
    bool SetDataTree(int index, IGH_Structure tree);
    void DisableGapLogic();
  }

  public class GH_ComponentParamServer
  {
    public List<IGH_Param> Input { get; } = new List<IGH_Param>();
    public List<IGH_Param> Output { get; } = new List<IGH_Param>();

    public bool RegisterInputParam(IGH_Param param) => RegisterInputParam(param, Input.Count);
    public bool RegisterInputParam(IGH_Param param, int index) { Input.Insert(index, param); return true; }
    public bool RegisterOutputParam(IGH_Param param) { Output.Add(param); return true; }
    public bool UnregisterInputParameter(IGH_Param param) => Input.Remove(param);
    public bool UnregisterOutputParameter(IGH_Param param) => Output.Remove(param);
    /// <summary>Tells the editor's canvas to lay the component out again; there is no canvas here.</summary>
    public void OnParametersChanged() { }

    /// <summary>The first of the characters not yet used as a nickname, then the characters with 2, 3 … after them.</summary>
    public static string InventUniqueNickname(string characters, IEnumerable<IGH_Param> existingParameters)
    {
      var taken = new HashSet<string>(existingParameters.Select(p => p.NickName));
      for (var n = 1; ; n++)
        foreach (var c in characters)
        {
          var name = n == 1 ? c.ToString() : c.ToString() + n;
          if (!taken.Contains(name))
            return name;
        }
    }
  }

  /// <summary>Adds parameters of each type to one side of a component.</summary>
  public abstract class GH_ParamManager
  {
    readonly List<IGH_Param> m_side;
    internal GH_ParamManager(List<IGH_Param> side) { m_side = side; }

    public IGH_Param this[int index] => m_side[index];
    public int ParamCount => m_side.Count;

    public int AddParameter(IGH_Param parameter, string name, string nickname, string description, GH_ParamAccess access)
    {
      parameter.Name = name;
      parameter.NickName = nickname;
      parameter.Description = description;
      parameter.Access = access;
      m_side.Add(parameter);
      return m_side.Count - 1;
    }

    int Add(IGH_Param parameter, string name, string nickname, string description, GH_ParamAccess access, params object[] defaults)
    {
      var index = AddParameter(parameter, name, nickname, description, access);
      ((IGH_PersistentParam)parameter).SetPersistentData(defaults);
      return index;
    }

    public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Boolean(), name, nickname, description, access);
    public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default) => Add(new Param_Boolean(), name, nickname, description, access, @default);
    public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Integer(), name, nickname, description, access);
    public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default) => Add(new Param_Integer(), name, nickname, description, access, @default);
    public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_String(), name, nickname, description, access);
    public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Point(), name, nickname, description, access);
    public int AddLineParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Line(), name, nickname, description, access);
    public int AddBoxParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Box(), name, nickname, description, access);
    public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Curve(), name, nickname, description, access);
    public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Mesh(), name, nickname, description, access);
    public int AddSubDParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_SubD(), name, nickname, description, access);
    public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_GenericObject(), name, nickname, description, access);
  }

  public class GH_InputParamManager : GH_ParamManager
  {
    internal GH_InputParamManager(GH_Component owner) : base(owner.Params.Input) { }
  }

  public class GH_OutputParamManager : GH_ParamManager
  {
    internal GH_OutputParamManager(GH_Component owner) : base(owner.Params.Output) { }
  }

  public abstract class GH_Component : GH_ActiveObject
  {
    protected GH_Component(string name, string nickname, string description, string category, string subCategory)
      : base(name, nickname, description, category, subCategory)
    {
      RegisterInputParams(new GH_InputParamManager(this));
      RegisterOutputParams(new GH_OutputParamManager(this));
    }

    public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();
    /// <summary>The text shown under the component.</summary>
    public string Message { get; set; }

    protected abstract void RegisterInputParams(GH_InputParamManager pManager);
    protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
    protected abstract void SolveInstance(IGH_DataAccess DA);
    protected virtual void BeforeSolveInstance() { }
    protected virtual void AfterSolveInstance() { }
    protected virtual void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) { }
    /// <summary>
    /// Both preview members do nothing here: the bounding box is always empty and nothing is drawn,
    /// whereas the node editor's components by default bound and draw the geometry in their
    /// outputs.
    /// </summary>
    public virtual BoundingBox ClippingBox => BoundingBox.Empty;
    public virtual void DrawViewportWires(IGH_PreviewArgs args) { }

    /// <summary>The component's context menu, as the editor builds it when the component is right-clicked.</summary>
    public void AppendMenuItems(ToolStripDropDown menu) => AppendAdditionalComponentMenuItems(menu);

    public override void ExpireSolution(bool recompute)
    {
      foreach (var p in Params.Input.Concat(Params.Output)) p.ClearData();
      base.ExpireSolution(recompute);
    }

    /// <summary>Collects the inputs and solves; a required input without data, or an exception, is reported instead.</summary>
    internal void ComputeData()
    {
      m_expired = false;
      foreach (var p in Params.Input) { ((GH_ActiveObject)p).m_owner = this; p.CollectData(); }
      foreach (var p in Params.Output) p.ClearData();
      var missing = Params.Input.FirstOrDefault(p => !p.Optional && p.VolatileData.IsEmpty);
      if (missing != null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {missing.NickName} failed to collect data");
        return;
      }
      var iterations = Params.Input.Where(p => p.Access == GH_ParamAccess.item).Select(p => p.VolatileData.DataCount).DefaultIfEmpty(1).Max();
      try
      {
        BeforeSolveInstance();
        for (var i = 0; i < Math.Max(iterations, 1); i++)
          SolveInstance(new DataAccess(this, i));
        AfterSolveInstance();
      }
      catch (Exception e)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception: " + e.Message);
      }
    }

    class DataAccess : IGH_DataAccess
    {
      readonly GH_Component m_owner;
      readonly int m_iteration;
      internal DataAccess(GH_Component owner, int iteration) { m_owner = owner; m_iteration = iteration; }

      public bool GetData<T>(int index, ref T destination)
      {
        // Items from all branches are flattened into one list and picked by iteration, so branch
        // paths play no part in matching, unlike the node editor, which matches inputs branch by
        // branch; with items a and b, iteration 3 takes index Math.Min(3, 1) = 1, so b.
        var items = m_owner.Params.Input[index].VolatileData.AllData(true).ToList();
        if (items.Count == 0)
          return false;
        var goo = items[Math.Min(m_iteration, items.Count - 1)];
        if (goo is T same) { destination = same; return true; }
        if (goo.CastTo(ref destination))
          return true;
        m_owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {goo.TypeName} to {typeof(T).Name}");
        return false;
      }

      public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
      {
        var data = m_owner.Params.Input[index].VolatileData;
        tree = new GH_Structure<T>();
        foreach (var path in data.Paths)
          tree.AppendRange(data.get_Branch(path).Cast<object>().Select(o => o is T t ? t : default(T)), path);
        return true;
      }

      public bool SetData(int index, object data)
      {
        m_owner.Params.Output[index].AddVolatileData(new GH_Path(0), m_iteration, data);
        return true;
      }

      public bool SetDataList(int index, IEnumerable data)
      {
        m_owner.Params.Output[index].AddVolatileDataList(new GH_Path(m_iteration), data);
        return true;
      }

      public bool SetDataTree(int index, IGH_Structure tree)
      {
        m_owner.Params.Output[index].AddVolatileDataTree(tree);
        return true;
      }

      /// <summary>Every iteration here writes where it is, so there are no gaps to fill.</summary>
      public void DisableGapLogic() { }
    }
  }
}
