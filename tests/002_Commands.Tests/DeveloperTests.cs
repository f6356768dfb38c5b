using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Forms;
using Xunit;
using Command = Rhino.Commands.Command;
using Rhino.DocObjects.Custom;
using Rhino.UI.Controls;
using static CommandsTests;

/// <summary>The developer and test commands, grouped by what they share.</summary>
public class DeveloperTests
{
  static DeveloperTests() => StandInHost.LoadPlugIn(typeof(Commands.CommandsPlugIn).Assembly);

  /// <summary>Runs the script; gives the result of the command it names.</summary>
  static Result ResultOf(string script)
  {
    var name = script.Split(' ')[0].TrimStart('_', '-');
    var result = (Result?)null;
    EventHandler<CommandEventArgs> ended = (s, e) => { if (e.CommandEnglishName == name) result = e.CommandResult; };
    Command.EndCommand += ended;
    try { RhinoApp.RunScript(script, false); }
    finally { Command.EndCommand -= ended; }
    Assert.NotNull(result);
    return result.Value;
  }

  /// <summary>Every control in the window or control, depth first.</summary>
  static IEnumerable<Control> All(Control root) => new[] { root }.Concat(root is Container c ? c.Children : Enumerable.Empty<Control>());

  /// <summary>Runs the script; each modal window shown meanwhile is handed to the user, then closes.</summary>
  static Result WithModal(string script, Action<Window> user, List<Window> shown = null)
  {
    Action<Window> showing = w => { shown?.Add(w); user?.Invoke(w); };
    EtoPlatform.ModalShowing += showing;
    try { return ResultOf(script); }
    finally { EtoPlatform.ModalShowing -= showing; }
  }

  [Fact]
  public void DialogDemosShowTheirDialogAndGiveWhatItCloses()
  {
    var shown = new List<Window>();
    // Closed without a button: cancelled.
    Assert.Equal(Result.Cancel, WithModal("_TestAssets", null, shown));
    var assets = (CommandDialog)shown.Last();
    Assert.Equal("Rhino.UI Assets", assets.Title);
    var tree = All(assets).OfType<TreeGridView>().Single();
    Assert.NotEmpty(((TreeGridItemCollection)tree.DataStore).Cast<ITreeGridItem>());

    Assert.Equal(Result.Success, WithModal("_TestOptionsGridList", w => ((CommandDialog)w).OkButton.PerformClick(), shown));
    var sections = ((TreeGridItemCollection)All(shown.Last()).OfType<Rhino.UI.Controls.OptionsTreeGridView>().Single().DataStore).Cast<TreeGridItem>().ToList();
    Assert.Equal(4, sections.Count);
    Assert.Equal(7, sections[1].Children.Count);

    // The dialog starts with the default buttons, the radio list on them.
    CommandDialog.ShowButtons first = CommandDialog.ShowButtons.None;
    object selected = null;
    Assert.Equal(Result.Cancel, WithModal("_TestCommandDialogButtons", w =>
    {
      first = ((CommandDialog)w).Buttons;
      selected = All(w).OfType<EnumRadioButtonList<CommandDialog.ShowButtons>>().Single().SelectedValue;
    }));
    Assert.Equal(CommandDialog.DefaultShowButtons, first);
    Assert.Equal(CommandDialog.DefaultShowButtons, selected);

    Assert.Equal(Result.Cancel, WithModal("_TestEtoTabIndex", null, shown));
    // Three tables of three rows, each a text box and a check box, in their own tab order.
    Assert.Equal(9, All(shown.Last()).OfType<TextBox>().Count());
    Assert.Equal(new[] { 0, 1, 2 }, All(shown.Last()).OfType<TableLayout>().Where(t => t.Rows.Count == 3).Select(t => t.TabIndex).OrderBy(i => i));

    // Two viewport controls in a plain dialog; the command reports success however it closes.
    Assert.Equal(Result.Success, WithModal("_TestMfcFreedom", null, shown));
    Assert.Equal(new[] { "GH_HACK" }, All(shown.Last()).OfType<ViewportControl>().Select(v => v.Viewport.Name).Where(n => n == "GH_HACK"));
    Assert.Equal(2, All(shown.Last()).OfType<ViewportControl>().Count());

    // TestLineTypeDialog lists By Parent and By Layer, each under its own name (the names were swapped), above the
    // document's linetypes.
    Assert.Equal(Result.Success, WithModal("_TestLineTypeDialog", null, shown));
    var rows = ((System.Collections.IEnumerable)All(shown.Last()).OfType<GridView>().Single().DataStore).Cast<object>().ToList();
    string RowName(object row) => (string)row.GetType().GetProperty("Name").GetValue(row);
    Linetype RowLinetype(object row) => (Linetype)row.GetType().GetProperty("Linetype").GetValue(row);
    Assert.Equal(new[] { Doc.Linetypes.ByParentLinetypeName, Doc.Linetypes.ByLayerLinetypeName }, rows.Take(2).Select(RowName));
    Assert.All(rows.Take(2), r => Assert.Equal(RowName(r), RowLinetype(r).Name));
    Assert.Contains(rows.Skip(2), r => RowName(r) == "Continuous");
  }

  [Fact]
  public void ModelessFormsAndPanelsOpen()
  {
    Assert.Equal(Result.Success, ResultOf("_TestEtoFormWithConduit"));
    Assert.Equal(Result.Success, ResultOf("_TestRhinoDotNetCrash"));

    Assert.Equal(Result.Success, ResultOf("_TestShowRhinoUiDialogPanels"));
    Assert.True(Panels.IsPanelVisible(typeof(Rhino.UI.DialogPanels.PlotWidth).GUID));
    Assert.True(Panels.IsPanelVisible(typeof(Rhino.UI.DialogPanels.Linetype).GUID));

    Assert.Equal(Result.Success, ResultOf("_TestRhinoUiSettings"));
    Assert.True(Panels.IsPanelVisible(typeof(RhinoUiSettingsPanel).GUID));

    // One panel per document, made for the document it shows.
    Assert.Contains("new MultiDocPanel(" + Doc.RuntimeSerialNumber + ")", Printed("_TestMultiDocPanel"));
    Assert.True(Panels.IsPanelVisible(typeof(Commands.Commands.Developer.MultiDocPanel).GUID));
  }

  [Fact]
  public void ObjectMakingTestCommandsAddTheirObjects()
  {
    // TestLorveza: a custom mesh object, a 10 box of 2x2x2 faces a side.
    var lorveza = Run("_TestLorveza").Single();
    Assert.IsAssignableFrom<CustomMeshObject>(lorveza);
    Assert.Equal(24, ((Mesh)lorveza.Geometry).Faces.Count);
    Assert.Equal(new Point3d(10, 10, 10), lorveza.Geometry.GetBoundingBox(true).Max, new PointComparer());

    // TestScreenWidgets adds its box once, then only toggles the widget.
    Assert.Single(Run("_TestScreenWidgets"));
    Assert.Empty(Run("_TestScreenWidgets"));

    // TestRndAc: a line and an aligned dimension along it, its ends on the line's ends.
    var added = Run("_TestRndAc");
    var line = (LineCurve)added.Single(o => o.Geometry is LineCurve).Geometry;
    var dimension = (LinearDimension)added.Single(o => o.Geometry is LinearDimension).Geometry;
    Assert.True(dimension.Aligned);
    Assert.Equal(line.Line.Length, dimension.NumericValue, 9);
    Assert.Equal(line.Line.From, dimension.Arrowhead1End, new PointComparer());
    Assert.Equal(line.Line.To, dimension.Arrowhead2End, new PointComparer());
    // A right-handed plane: its normal is the world's Z.
    Assert.Equal(1, dimension.Plane.ZAxis * Vector3d.CrossProduct(dimension.Plane.XAxis, dimension.Plane.YAxis), 9);

    // TestVelnefen2 gives the picked object a red basic render material.
    var target = Doc.Objects.AddPoint(new Point3d(0, 0, 0));
    Assert.Equal(Result.Success, ResultOf($"_SelNone _TestVelnefen2 <{target}>"));
    var material = Doc.Objects.FindId(target).RenderMaterial;
    Assert.Same(material, Doc.RenderMaterials[Doc.RenderMaterials.Count - 1]);
    var red = Rhino.Render.RenderMaterial.CreateBasicMaterial(new Material { DiffuseColor = System.Drawing.Color.Red, Reflectivity = 0.5 });
    Assert.Equal(red.RenderHash, material.RenderHash);

    // TestCurveBooleanInRhinoCommon: what is left of the first curve without the second, selected; a second curve
    // inside the first leaves the first with the second as a hole.
    var a = Doc.Objects.AddCurve(new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 4, 0), new Point3d(0, 4, 0), new Point3d(0, 0, 0) }));
    var b = Doc.Objects.AddCurve(new PolylineCurve(new[] { new Point3d(1, 1, 0), new Point3d(2, 1, 0), new Point3d(2, 2, 0), new Point3d(1, 2, 0), new Point3d(1, 1, 0) }));
    var difference = Run($"_SelNone _TestCurveBooleanInRhinoCommon <{a}> <{b}>");
    Assert.Equal(new[] { "16.000", "1.000" }, difference.Select(d => RhinoApp.ParseTextField($"%<Area(\"{d.Id}\")>%", null, null)));
    Assert.All(difference, d => Assert.True(d.IsSelected(false) > 0));
    // The second inside out: nothing is left.
    Assert.Empty(Run($"_SelNone _TestCurveBooleanInRhinoCommon <{b}> <{a}>"));
    // Crossing circles: the first less the lens they share (4π - 4.91), a closed polyline.
    var left = Doc.Objects.AddCurve(new ArcCurve(new Circle(Plane.WorldXY, 2)));
    var right = Doc.Objects.AddCurve(new ArcCurve(new Circle(new Plane(new Point3d(2, 0, 0), Vector3d.XAxis, Vector3d.YAxis), 2)));
    var rest = Run($"_SelNone _TestCurveBooleanInRhinoCommon <{left}> <{right}>").Single();
    Assert.True(((PolylineCurve)rest.Geometry).IsClosed);
    Assert.InRange(double.Parse(RhinoApp.ParseTextField($"%<Area(\"{rest.Id}\")>%", null, null)), 7.6, 7.7);
    RhinoApp.RunScript("_SelNone", false);
  }

  [Fact]
  public void TestTitleBlockInsertsTheBlockAndAsksForEachUserTextFieldItsTextsName()
  {
    var plane = Plane.WorldXY;
    var style = Doc.DimStyles.Current;
    var name = "TitleBlock" + Guid.NewGuid().ToString("N");
    var index = Doc.InstanceDefinitions.Add(name, "", Point3d.Origin, new GeometryBase[]
    {
      TextEntity.Create("Title: %<UserText(Block, Title, Untitled)>%", plane, style, false, 0, 0),
      TextEntity.Create("By %<UserText(Block,Owner)>% and %<UserText(Block,a,b,c)>%", plane, style, false, 0, 0),
      new LineCurve(new Point3d(0, 0, 0), new Point3d(10, 0, 0))
    }, null);
    var input = RhinoApp.CommandLineInput;
    // The title takes its default (Enter); the owner is typed on a line of its own.
    RhinoApp.CommandLineInput = new StringReader("\nAda Lovelace\n");
    List<RhinoObject> added;
    try { added = Run($"_TestTitleBlock {index} 5,6,0"); }
    finally { RhinoApp.CommandLineInput = input; }
    var block = (InstanceObject)added.Single();
    Assert.Equal(Doc.InstanceDefinitions[index].Id, block.InstanceDefinition.Id);
    Assert.Equal(new Point3d(5, 6, 0), block.InsertionPoint, new PointComparer());
    Assert.Equal("Untitled", block.Attributes.GetUserString("Title"));
    Assert.Equal("Ada Lovelace", block.Attributes.GetUserString("Owner"));
    // A field of three parts names no key.
    Assert.Null(block.Attributes.GetUserString("a"));
  }

  [Fact]
  public void SettingTestCommandsStoreTheirChoice()
  {
    Assert.Equal(Result.Success, ResultOf("_-TestEnableETOHatchOptions Enable=Yes"));
    Assert.True(Commands.Commands.TestCommands.TestEnableETOHatchOptions.Instance.GetEtoHatchesVisibleState());
    Assert.Equal(Result.Success, ResultOf("_-TestEnableETOHatchOptions Enable=No"));
    Assert.False(Commands.Commands.TestCommands.TestEnableETOHatchOptions.Instance.GetEtoHatchesVisibleState());
    Assert.Equal(Result.Cancel, ResultOf("_-TestEnableETOLinetypesOptions !"));
    Assert.Equal(Result.Success, ResultOf("_-TestEnableETOLinetypesOptions Enable=Yes"));
    Assert.True(Commands.Commands.TestCommands.TestEnableETOLinetypesOptions.Instance.Settings.GetBool("EnableETOLinetypes", false));

    // The annotation dialogs' rich-text font mode, until Escape.
    RhinoApp.RunScript("_TestRtfApplyModes RtfFontApplyMode=SelectedRuns !", false);
    Assert.Equal(Rhino.UI.ViewModels.RtfFontApplyModes.SelectedRuns, Rhino.UI.ViewModels.AnnotationViewModel.RtfFontApplyMode);
    RhinoApp.RunScript("_TestRtfApplyModes RtfFontApplyMode=Default !", false);
    Assert.Equal(Rhino.UI.ViewModels.RtfFontApplyModes.Default, Rhino.UI.ViewModels.AnnotationViewModel.RtfFontApplyMode);

    // TestAddDimStyle adds a style under an unused name and makes it current.
    var before = Doc.DimStyles.Current;
    Assert.Equal(Result.Success, ResultOf("_TestAddDimStyle"));
    Assert.NotEqual(before.Id, Doc.DimStyles.Current.Id);
    Assert.NotEqual(before.Name, Doc.DimStyles.Current.Name);
    Doc.DimStyles.SetCurrent(before.Index, true);
  }

  [Fact]
  public void PrintingTestCommandsPrintWhatTheHostHas()
  {
    var tables = Printed("_TestZenroRexIterateTables");
    Assert.Contains("Default : IsDeleted=False : IsReference=False", tables.Substring(tables.IndexOf("DimensionStyles")));
    Assert.Contains("Print width: Type(Hairline) Text(Hairline) Width(0)", tables);
    Assert.Contains("Print width: Type(Width) Text(0.35) Width(0.35)", tables);

    // The machine's Arial families, from Eto and from the host: the same faces.
    var fonts = Printed("_TestFontAc").Replace("\r", "");
    var arial = System.Drawing.FontFamily.Families.Where(f => f.Name.Contains("Arial")).ToList();
    var eto = fonts.Substring(0, fonts.IndexOf("Rhino:")).Split('\n').Count(l => l.StartsWith("family: "));
    Assert.Equal(arial.Sum(f => new[] { System.Drawing.FontStyle.Regular, System.Drawing.FontStyle.Bold, System.Drawing.FontStyle.Italic, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic }.Count(f.IsStyleAvailable)), eto);
    Assert.NotEmpty(Eto.Drawing.Fonts.AvailableFontFamilies);
    var family = Eto.Drawing.Fonts.AvailableFontFamilies.First();
    Assert.Contains(family.Typefaces, t => !t.Bold && !t.Italic || family.Typefaces.All(x => x.Bold || x.Italic));

    Assert.Contains("Not running on Mac", Printed("_TestMonoVersion"));
    Assert.Contains("Under construction.", Printed("_TestManageNativePtr"));
    // The stand-in host writes no model files: the command says so and fails.
    Assert.Contains("the stand-in host writes no model files", Printed("_TestBuzzy"));
    Assert.Equal(Result.Failure, ResultOf("_TestBuzzy"));
  }
}
