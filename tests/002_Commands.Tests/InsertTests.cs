/*
 * Tests the block-inserting commands, with an SVG import plug-in loaded alongside the command
 * plug-in. Block defines a named unit-box definition, SvgFile writes a fresh temporary SVG of two
 * lines, and InsertDialog builds a callback that fills the Insert dialog and clicks its default
 * button. Each test passes such a callback to PageTests.WithModal around a scripted command, then
 * checks what was added.
 */
using System;
using System.IO;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Xunit;

public class InsertTests
{
  static InsertTests()
  {
    // Reading CommandsTests.Doc runs that class's static constructor, so the command plug-in is
    // loaded before the SVG plug-in.
    _ = CommandsTests.Doc;
    StandInHost.LoadPlugIn(typeof(Import_SVG.ImportSvgPlugIn).Assembly);
  }

  static RhinoDoc Doc => CommandsTests.Doc;

  static string SvgFile()
  {
    var path = Path.Combine(Path.GetTempPath(), "logo" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".svg");
    File.WriteAllText(path, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"100mm\" height=\"50mm\"><line x1=\"0\" y1=\"0\" x2=\"10\" y2=\"0\"/><line x1=\"0\" y1=\"5\" x2=\"10\" y2=\"5\"/></svg>");
    return path;
  }

  static void Block(string name)
  {
    // A definition is added only once per name, so tests sharing a name reuse it.
    if (Doc.InstanceDefinitions.Find(name) != null) return;
    var mesh = Mesh.CreateFromBox(new BoundingBox(0, 0, 0, 1, 1, 1), 1, 1, 1);
    Doc.InstanceDefinitions.Add(name, "", Point3d.Origin, new GeometryBase[] { mesh }, new[] { new ObjectAttributes() });
  }

  /// <summary>The Insert dialog as a user fills it: the block, how it is inserted, OK.</summary>
  static Action<Window> InsertDialog(string block, int insertAs) => w =>
  {
    // A null block keeps the dialog's own selection. insertAs picks the radio row: 0 inserts an
    // instance, 1 grouped objects and 2 plain objects, as the tests below check.
    var list = PageTests.Find<ListBox>(w);
    if (block != null)
      list.SelectedIndex = list.DataStore.Cast<object>().ToList().FindIndex(b => b.ToString() == block);
    PageTests.Find<RadioButtonList>(w).SelectedIndex = insertAs;
    ((Dialog<Rhino.Commands.Result>)w).DefaultButton.PerformClick();
  };

  [Fact]
  public void InsertPlacesTheChosenBlockAsAnInstanceOrAsGroupedObjects()
  {
    Block("Chair");
    Block("Table");
    RhinoObject[] added = null;
    PageTests.WithModal(InsertDialog("Table", 0), () => added = CommandsTests.Run("_Insert 5,0,0").ToArray());
    var instance = (InstanceObject)added.Single();
    Assert.Equal("Table", instance.InstanceDefinition.Name);
    // The definition's base point is the origin, so the instance transform must carry it to the
    // picked point.
    Assert.Equal(new Point3d(5, 0, 0), Point3d.Origin.Transform2(instance.InstanceXform));

    PageTests.WithModal(InsertDialog("Chair", 1), () => added = CommandsTests.Run("_Insert 0,5,0").ToArray());
    Assert.Equal(ObjectType.Mesh, added.Single().ObjectType);
    // Inserted as objects, the mesh lands in exactly one group.
    Assert.Single(added.Single().Attributes.GetGroupList());
  }

  [Fact]
  public void InsertBlockOpensTheInsertDialogOnTheNamedBlock()
  {
    Block("Lamp");
    Block("Sofa");
    RhinoObject[] added = null;
    // The dialog is accepted unchanged, so the block named on the command line is the one
    // inserted.
    PageTests.WithModal(w => ((Dialog<Rhino.Commands.Result>)w).DefaultButton.PerformClick(), () => added = CommandsTests.Run("_-InsertBlock Sofa 2,2,0").ToArray());
    Assert.Equal("Sofa", ((InstanceObject)added.Single()).InstanceDefinition.Name);
    Assert.Contains("Unable to insert block Bed", CommandsTests.Printed("_-InsertBlock Bed"));
  }

  [Fact]
  public void InsertFileMakesABlockOfTheFileNamedInItsBlockProperties()
  {
    var path = SvgFile();
    var titles = new System.Collections.Generic.List<string>();
    RhinoObject[] added = null;
    PageTests.WithModal(w =>
    {
      // Titles are recorded to check that the Insert dialog comes before Block Definition
      // Properties.
      titles.Add(w.Title);
      if (w.Title == "Insert")
        InsertDialog(null, 0)(w);
      else
      {
        PageTests.Find<TextBox>(w).Text = "Logo";
        ((Dialog<Rhino.Commands.Result>)w).DefaultButton.PerformClick();
      }
    }, () => added = CommandsTests.Run("_InsertFile \"" + path + "\" Enter 0,0,0").ToArray());
    Assert.Equal(new[] { "Insert", "Block Definition Properties" }, titles);
    var definition = ((InstanceObject)added.Single()).InstanceDefinition;
    Assert.Equal("Logo", definition.Name);
    // The SVG's two line elements become the definition's two objects.
    Assert.Equal(2, definition.GetObjects().Length);
  }

  [Fact]
  public void AFileDroppedOnTheMainWindowIsInsertedAsObjects()
  {
    var definitions = Doc.InstanceDefinitions.Count;
    RhinoObject[] added = null;
    PageTests.WithModal(InsertDialog(null, 2), () =>
    {
      var before = Doc.Objects.Select(o => o.Id).ToList();
      // Answers the prompts that follow the drop.
      RhinoApp.CommandLineInput = new StringReader("Enter 0,0,0\n");
      Assert.Equal(Rhino.Commands.Result.Success, StandInHost.DropFile(SvgFile()));
      RhinoApp.CommandLineInput = null;
      added = Doc.Objects.Where(o => !before.Contains(o.Id)).ToArray();
    });
    Assert.Equal(2, added.Count(o => o.ObjectType == ObjectType.Curve));
    // Inserting as plain objects leaves the number of definitions unchanged.
    Assert.Equal(definitions, Doc.InstanceDefinitions.Count);
    // A file that does not exist makes the drop fail.
    Assert.Equal(Rhino.Commands.Result.Failure, StandInHost.DropFile(Path.Combine(Path.GetTempPath(), "missing.svg")));
  }
}

static class PointExtensions
{
  /// <summary>
  /// Point3d is a struct, so the parameter is a copy and the caller's point stays unchanged.
  /// </summary>
  public static Point3d Transform2(this Point3d p, Transform xform) { p.Transform(xform); return p; }
}
