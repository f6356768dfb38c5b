/*
 * Applies box-edit transforms to Rhino objects as a hidden, non-repeating command that works from
 * state placed in its public fields before it runs. That state is the objects plus either one
 * transform per object (local mode) or one shared transform, and the copy flags. RunCommand
 * transforms the objects through the TransformCommand base and, when asked, selects only the new
 * copies. It then resets every field to its default so the next run starts clean.
 * TestBoxEditNumericControl is a hidden command that opens a modal dialog comparing three numeric
 * controls bound to one small view model.
 */
#pragma warning disable 1591

using System.Collections.Generic;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Eto.Forms;

namespace Commands.Commands.BoxEdit
{
  [CommandStyle(Style.Hidden | Style.DoNotRepeat)]
  public class ApplyBoxEditCommand : TransformCommand
  {
    /// <summary>
    /// Objects to transform; in local mode entry i is paired with Xforms[i], so both lists must
    /// have the same length.
    /// </summary>
    public List<RhinoObject> Objects;
    public List<Transform> Xforms;
    public Transform Xform;
    public bool BLocal;
    public bool BCopy;
    /// <summary>
    /// Only acts together with BCopy: afterwards the originals are deselected and the new copies
    /// selected.
    /// </summary>
    public bool BSelectCopy;

    public ApplyBoxEditCommand()
    {
      Instance = this;
      Objects = new List<RhinoObject>(16);
      Xforms = new List<Transform>(16);
      Xform = Transform.Identity;
      BLocal = true;
      BCopy = false;
      BSelectCopy = false;
    }

    public static ApplyBoxEditCommand Instance { get; private set; }

    public override string EnglishName => Rhino.UI.LOC.COMMANDNAME("ApplyBoxEdit");
    
    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Serial number the next new object will receive; copies made below get numbers from here
      // upward, which is how the selection loop finds them.
      uint next_runtime_serial_number = 0;
      if (BCopy && BSelectCopy)
        next_runtime_serial_number = RhinoObject.NextRuntimeSerialNumber;

      int count = Objects.Count;

      if (BLocal)
      {
        // Mismatched lengths break the pairing, so nothing is transformed, and because this
        // returns early the fields are not reset.
        if (count != Xforms.Count) return Rhino.Commands.Result.Nothing;

        for (int i = 0; i < count; i++)
        {
          if (true == Xforms[i].IsValid)
          {
            if (Xforms[i].IsIdentity == false)
            {
              TransformObjectList xformObjects = new TransformObjectList();
              xformObjects.Add(Objects[i]);
              TransformObjects(xformObjects, Xforms[i], BCopy, true);
            }
          }
        }
      }
      else
      {
        // Empty input or an invalid or identity transform does nothing and also returns before the
        // fields are reset.
        if (count == 0 || false == Xform.IsValid || Xform.IsIdentity) return Rhino.Commands.Result.Nothing; 
        TransformObjectList xformObjects = new TransformObjectList();
        for (int i = 0; i < count; i++)
          xformObjects.Add(Objects[i]);
        TransformObjects(xformObjects, Xform, BCopy, true);
      }

      if (BCopy && BSelectCopy)
      {
        for (int i = 0; count > i; i++)
        {
          if (null != Objects[i]) Objects[i].Select(false);
        }
        // Walks every serial number from the one recorded before transforming up to, but not
        // including, the current next one; e.g. recorded 100 and now 103 visits 100, 101 and 102,
        // selecting each that is found and selectable.
        for (var runtime_serial_number = RhinoObject.NextRuntimeSerialNumber; runtime_serial_number > next_runtime_serial_number; next_runtime_serial_number++)
        {
          RhinoObject obj = doc.Objects.Find(next_runtime_serial_number);
          if (null != obj && obj.IsSelectable(true, false, false, false))
            obj.Select(true);
        }
      }

      // Back to constructor defaults so a later run cannot reuse objects or transforms from this
      // one.
      Objects.Clear();
      Xforms.Clear();
      Xform = Transform.Identity;
      BLocal = true;
      BCopy = false;
      BSelectCopy = false;

      return Rhino.Commands.Result.Success;
    }
  }

  #region TestBoxEditNumericControl
  [CommandStyle(Style.Hidden)]
  public class TestBoxEditNumericControl : Rhino.Commands.Command
  {
    public static TestBoxEditNumericControl Instance => null;

    public override string EnglishName => "TestBoxEditNumericControl";

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var vm = new TestBoxEditNumericViewModel(doc.RuntimeSerialNumber);
      var dialog = new CommandDialog
      {
        Content = new TestBoxEditNumericPanel(vm),
        ShowHelpButton = false
      };
      return dialog.ShowModal(RhinoEtoApp.MainWindow);
    }

    internal class TestBoxEditNumericViewModel : BoxEditViewModel
    {
      /// <summary>
      /// Static, so the value survives closing and reopening the test dialog.
      /// </summary>
      static double g_value = 1.0;
      double m_increment;

      public TestBoxEditNumericViewModel(uint documentSerialNumber)
        : base(documentSerialNumber)
      {
        NudVm = new BoxEditNumericUpDownViewModel(this);
      }

      internal BoxEditNumericUpDownViewModel NudVm;
      public double Increment
      {
        get => m_increment;
        set => SetProperty(value, ref m_increment);
      }

      #region Value

      public double Value
      {
        get
        {
          // Each read and write of Value is echoed to the command line to show when the bound
          // controls access it.
          RhinoApp.WriteLine($"Value.get({g_value})");
          return g_value;
        }
        set
        {
          SetProperty(value, ref g_value);
          RhinoApp.WriteLine($"Value.set({g_value})");
        }
      }

      #endregion // Value
    }

    internal class TestBoxEditNumericPanel : Eto.Forms.Panel
    {
      public TestBoxEditNumericPanel(TestBoxEditNumericViewModel vm)
      {
        DataContext = vm;

        BoxEditNumericUpDown cc = new BoxEditNumericUpDown(vm.NudVm);
        cc.Bind(c => c.Increment, vm, m => m.Increment, DualBindingMode.TwoWay);
        cc.MaximumDecimalPlaces = vm.Document.DistanceDisplayPrecision;
        cc.UseDistanceDisplayMode = true;
        cc.Bind(c => c.Value, vm, m => m.Value, DualBindingMode.TwoWay);

        NumericUpDownWithUnitParsing nud = new NumericUpDownWithUnitParsing(true);
        nud.Bind(c => c.Increment, vm, m => m.Increment, DualBindingMode.TwoWay);
        nud.MaximumDecimalPlaces = vm.Document.DistanceDisplayPrecision;
        // This control shares Increment but is not bound to Value, so it starts at 1.0 on its own.
        nud.Value = 1.0;

        NumericUpDownByOrderOfMagnitude oo_m = new NumericUpDownByOrderOfMagnitude();
        // Changing the order-of-magnitude control writes Increment, and the two-way bindings carry
        // that step to the other two controls.
        oo_m.ValueChanged += (sender, args) => { vm.Increment = oo_m.Value;};
        oo_m.SetBaseValue(1.0);

        Content = new TableLayout 
        {
          Rows =
          {
            new TableRow(new TableCell(new Label { Text = "BoxEdit NumericUpDown" }), cc),
            new TableRow(new TableCell(new Label { Text = "Base class NumericUpDown" }), nud),
            new TableRow(new TableCell(new Label { Text = "Order of Magnitude" }), oo_m),
          }
        };
      }
    }
  }
  #endregion // TestBoxEditNumericControl
}

#pragma warning restore 1591
