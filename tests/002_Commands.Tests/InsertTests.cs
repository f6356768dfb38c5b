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
    if (Doc.InstanceDefinitions.Find(name) != null) return;
    var mesh = Mesh.CreateFromBox(new BoundingBox(0, 0, 0, 1, 1, 1), 1, 1, 1);
    Doc.InstanceDefinitions.Add(name, "", Point3d.Origin, new GeometryBase[] { mesh }, new[] { new ObjectAttributes() });
  }

  /// <summary>The Insert dialog as a user fills it: the block, how it is inserted, OK.</summary>
  static Action<Window> InsertDialog(string block, int insertAs) => w =>
  {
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
    Assert.Equal(new Point3d(5, 0, 0), Point3d.Origin.Transform2(instance.InstanceXform));

    PageTests.WithModal(InsertDialog("Chair", 1), () => added = CommandsTests.Run("_Insert 0,5,0").ToArray());
    Assert.Equal(ObjectType.Mesh, added.Single().ObjectType);
    Assert.Single(added.Single().Attributes.GetGroupList());
  }
}

static class PointExtensions
{
  public static Point3d Transform2(this Point3d p, Transform xform) { p.Transform(xform); return p; }
}
