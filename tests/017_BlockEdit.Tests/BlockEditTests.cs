/*
 * Tests in-place block editing in the active document. Block() deletes every object and builds a
 * fresh block, so each test starts from the same layout in the one shared document. `_-BlockEdit
 * <id>` opens a session: it places world-positioned copies of the block's objects, tags them with
 * BlockEditUserData naming the instance, hides the instance and locks the other objects. The
 * Apply, AddObjects, RemoveObjects, InsertionPoint, Close and Discard subcommands then act on that
 * open session. The SVG import plug-in is also loaded, so a linked .svg source can be read back
 * into the block.
 */
using System;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Xunit;

public class BlockEditTests
{
  /// <summary>
  /// Read once, when the class is initialised; every test then works on this same document object.
  /// </summary>
  static readonly RhinoDoc Doc = RhinoDoc.ActiveDoc;

  static BlockEditTests()
  {
    StandInHost.LoadPlugIn(typeof(BlockEdit.BlockEditPlugIn).Assembly);
    StandInHost.LoadPlugIn(typeof(Import_SVG.ImportSvgPlugIn).Assembly);
  }

  /// <summary>An empty document holding a block of one line from 0,0,0 to 1,0,0, placed at 10,0,0; also a loose line.</summary>
  static (InstanceDefinition Definition, InstanceObject Instance, Guid Loose) Block()
  {
    // ToList takes a snapshot, so the object table is not enumerated while it is being changed by
    // the deletions.
    foreach (var o in Doc.Objects.ToList()) Doc.Objects.Delete(o, true);
    // The definition's geometry is relative to its base point at the origin. The instance's
    // translation of 10,0,0 puts the line at 10..11 in world space.
    var index = Doc.InstanceDefinitions.Add(Guid.NewGuid().ToString("N"), "", Point3d.Origin,
      new GeometryBase[] { new LineCurve(new Point3d(0, 0, 0), new Point3d(1, 0, 0)) }, null);
    var instance = Doc.Objects.AddInstanceObject(index, Transform.Translation(10, 0, 0), null);
    var loose = Doc.Objects.Add(new LineCurve(new Point3d(10, 5, 0), new Point3d(12, 5, 0)));
    return (Doc.InstanceDefinitions[index], (InstanceObject)Doc.Objects.FindId(instance), loose);
  }

  static Point3d[] Ends(RhinoObject o) => new[] { ((Curve)o.Geometry).PointAtStart, ((Curve)o.Geometry).PointAtEnd };
  /// <summary>
  /// Finds the session's copies through their user data. The instance itself is left out in case it
  /// carries the same reference.
  /// </summary>
  static RhinoObject[] Copies(Guid instance) => Doc.Objects.Where(o => BlockEdit.BlockEditUserData.Get(o)?.InstanceRefId == instance && o.Id != instance).ToArray();

  [Fact]
  public void EditingCopiesTheBlockInPlaceAndApplyWritesItBack()
  {
    var (definition, instance, loose) = Block();
    RhinoApp.RunScript($"_-BlockEdit {instance.Id}", false);
    var copy = Copies(instance.Id).Single();
    // The copy sits at world position: the definition's 0..1 plus the instance's translation of 10
    // gives 10..11.
    Assert.Equal(new[] { new Point3d(10, 0, 0), new Point3d(11, 0, 0) }, Ends(copy));
    Assert.True(Doc.Objects.FindId(instance.Id).IsHidden);
    Assert.True(Doc.Objects.FindId(loose).IsLocked);

    // The edited copy runs from 10,0 to 10,3. Apply maps it back through the inverse translation,
    // giving 0,0 to 0,3 in the definition.
    Doc.Objects.Replace(copy.Id, new LineCurve(new Point3d(10, 0, 0), new Point3d(10, 3, 0)));
    RhinoApp.RunScript("_-BlockEdit Apply", false);
    Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(0, 3, 0) }, Ends(definition.GetObjects().Single()));
    // Apply writes the definition but keeps the session open, so the copy is still there.
    Assert.Single(Copies(instance.Id));

    RhinoApp.RunScript("_-BlockEdit Close", false);
    Assert.Empty(Copies(instance.Id));
    Assert.False(Doc.Objects.FindId(instance.Id).IsHidden);
    Assert.False(Doc.Objects.FindId(loose).IsLocked);
    // After Close, even an object that was only locked during the session carries no BlockEdit
    // data.
    Assert.Null(BlockEdit.BlockEditUserData.Get(Doc.Objects.FindId(loose)));
  }

  [Fact]
  public void AddedObjectsJoinTheBlockAndRemovedOnesStayInTheModel()
  {
    var (definition, instance, loose) = Block();
    RhinoApp.RunScript($"_-BlockEdit {instance.Id}", false);
    var copy = Copies(instance.Id).Single();
    // The loose line at world 10,5..12,5 joins the block, and the copy is taken out of it.
    RhinoApp.RunScript($"_-BlockEdit AddObjects {loose} Enter", false);
    RhinoApp.RunScript($"_-BlockEdit RemoveObjects {copy.Id} Enter", false);
    RhinoApp.RunScript("_-BlockEdit Close", false);

    // The added line is stored through the inverse translation (10,5 becomes 0,5). It then leaves
    // the model, while the removed copy stays at its world position without a tag.
    Assert.Equal(new[] { new Point3d(0, 5, 0), new Point3d(2, 5, 0) }, Ends(definition.GetObjects().Single()));
    Assert.Null(Doc.Objects.FindId(loose));
    var kept = Doc.Objects.FindId(copy.Id);
    Assert.Equal(new[] { new Point3d(10, 0, 0), new Point3d(11, 0, 0) }, Ends(kept));
    Assert.Null(BlockEdit.BlockEditUserData.Get(kept));
  }

  [Fact]
  public void NewInsertionPointMovesTheOriginAndKeepsInstancesInPlace()
  {
    var (definition, instance, _) = Block();
    RhinoApp.RunScript($"_-BlockEdit {instance.Id}", false);
    // World point 11,0,0 is 1,0,0 in block space. The geometry shifts by -1, so 0..1 becomes
    // -1..0, and the instance translation grows to 11. The world position stays 10..11.
    RhinoApp.RunScript("_-BlockEdit InsertionPoint 11,0,0", false);
    RhinoApp.RunScript("_-BlockEdit Close", false);

    Assert.Equal(new[] { new Point3d(-1, 0, 0), new Point3d(0, 0, 0) }, Ends(definition.GetObjects().Single()));
    var moved = (InstanceObject)Doc.Objects.FindId(instance.Id);
    Assert.Equal(Transform.Translation(11, 0, 0), moved.InstanceXform);
  }

  [Fact]
  public void DiscardLeavesTheBlockAndTheModelAsTheyWere()
  {
    var (definition, instance, loose) = Block();
    var before = definition.GetObjects().Single();
    RhinoApp.RunScript($"_-BlockEdit {instance.Id}", false);
    var copy = Copies(instance.Id).Single();
    RhinoApp.RunScript($"_-BlockEdit AddObjects {loose} Enter", false);
    RhinoApp.RunScript($"_-BlockEdit RemoveObjects {copy.Id} Enter", false);
    RhinoApp.RunScript("_-BlockEdit Discard", false);

    // Assert.Same shows that the definition's object was never replaced, not merely restored to
    // equal geometry.
    Assert.Same(before, definition.GetObjects().Single());
    Assert.Null(Doc.Objects.FindId(copy.Id));
    Assert.Null(BlockEdit.BlockEditUserData.Get(Doc.Objects.FindId(loose)));
    // Only the instance and the loose line remain: the copy is gone and the loose line was not
    // absorbed.
    Assert.Equal(2, Doc.Objects.Count);
  }

  [Fact]
  public void ToolsRunOnlyWhenBlockEditHandsThemOver()
  {
    var (definition, instance, loose) = Block();
    RhinoApp.RunScript($"_-BlockEdit {instance.Id}", false);
    // The tool command is run on its own rather than through a BlockEdit subcommand. It changes
    // nothing: the definition keeps one object and the loose line stays in the model.
    RhinoApp.RunScript($"_-BlockEditAddObjects {loose} Enter", false);
    RhinoApp.RunScript("_-BlockEdit Close", false);
    Assert.Single(definition.GetObjects());
    Assert.NotNull(Doc.Objects.FindId(loose));
  }

  [Fact]
  public void NestedBlocksAreEditedAsInstancesAndABlockCannotHoldItself()
  {
    // The outer block holds the inner one moved by 0,1,0, and one outer instance is placed at
    // 0,2,0. Editing that instance should yield a nested copy at 0,1,0 + 0,2,0 = 0,3,0.
    var (inner, inner_instance, _) = Block();
    var outer_index = Doc.InstanceDefinitions.Add(Guid.NewGuid().ToString("N"), "", Point3d.Origin,
      new GeometryBase[] { new InstanceReferenceGeometry(inner.Id, Transform.Translation(0, 1, 0)) }, null);
    var outer = Doc.Objects.AddInstanceObject(outer_index, Transform.Translation(0, 2, 0), null);
    var other_outer = Doc.Objects.AddInstanceObject(outer_index, Transform.Identity, null);

    RhinoApp.RunScript($"_-BlockEdit {outer}", false);
    var nested = (InstanceObject)Copies(outer).Single();
    Assert.Equal(Transform.Translation(0, 3, 0), nested.InstanceXform);
    // The instance of the inner block joins the outer block. The outer block's own instance cannot
    // join, because the block would then contain itself, so it stays in the model.
    RhinoApp.RunScript($"_-BlockEdit AddObjects {other_outer} {inner_instance.Id} Enter", false);
    RhinoApp.RunScript("_-BlockEdit Close", false);

    var held = Doc.InstanceDefinitions[outer_index].GetObjects().Select(o => (InstanceReferenceGeometry)o.Geometry).ToArray();
    Assert.Equal(2, held.Length);
    Assert.All(held, g => Assert.Equal(inner.Id, g.ParentIdefId));
    Assert.NotNull(Doc.Objects.FindId(other_outer));
  }

  [Fact]
  public void EditingTheEmbeddedCopyOfALinkedBlockUnlinksIt()
  {
    var (definition, instance, _) = Block();
    // Marks the definition as linked to a file path that does not exist.
    Doc.InstanceDefinitions.ModifySourceArchive(definition.Index, "/nowhere/part.svg", InstanceDefinitionUpdateType.Linked, true);
    Action<Window> user = w =>
    {
      // Selects the second radio button and clears the first. The result below shows that this
      // chooses editing the embedded copy.
      var radios = w.Children.OfType<RadioButton>().ToArray();
      radios[1].Checked = true;
      radios[0].Checked = false;
      ((Dialog)w).DefaultButton.PerformClick();
    };
    EtoPlatform.ModalShowing += user;
    try { RhinoApp.RunScript($"_BlockEdit {instance.Id}", false); }
    finally { EtoPlatform.ModalShowing -= user; }
    Assert.Equal("", definition.SourceArchive);
    Assert.Single(Copies(instance.Id));
    // Discard closes the session, so later tests do not start with one still open.
    RhinoApp.RunScript("_-BlockEdit Discard", false);
  }

  [Fact]
  public void ChoosingTheLinkedFileAsksFirstAndRemembersDontAskAgain()
  {
    var (definition, instance, _) = Block();
    Doc.InstanceDefinitions.ModifySourceArchive(definition.Index, "/nowhere/part.svg", InstanceDefinitionUpdateType.Linked, true);
    var shown = 0;
    // The first dialog has no check box and is accepted. The second has the "don't ask again" box,
    // which is ticked before the dialog is cancelled. This is why exactly two dialogs are counted.
    Action<Window> user = w =>
    {
      shown++;
      var check = w.Children.OfType<CheckBox>().FirstOrDefault();
      if (check == null) { ((Dialog)w).DefaultButton.PerformClick(); return; }
      check.Checked = true;
      ((Dialog)w).AbortButton.PerformClick();
    };
    EtoPlatform.ModalShowing += user;
    try { RhinoApp.RunScript($"_BlockEdit {instance.Id}", false); }
    finally { EtoPlatform.ModalShowing -= user; }
    Assert.Equal(2, shown);
    // The flag is static, so the ticked box stays in effect for any later test in the same run.
    Assert.False(BlockEdit.BlockEditPlugIn.PromptToPromptToShellExecute);
    Assert.Equal("/nowhere/part.svg", definition.SourceArchive);
    // After the cancel, the link is kept and no session is opened.
    Assert.Empty(Copies(instance.Id));
  }

  [Fact]
  public void TheLinkedFileOpensInItsProgramAndTheBlockIsReadAgainWhenThatEnds()
  {
    var (definition, instance, _) = Block();
    var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".svg");
    System.IO.File.WriteAllText(file, "<svg xmlns=\"http://www.w3.org/2000/svg\"><line x1=\"0\" y1=\"0\" x2=\"5\" y2=\"0\"/></svg>");
    Doc.InstanceDefinitions.ModifySourceArchive(definition.Index, file, InstanceDefinitionUpdateType.Linked, true);
    // Puts StandInBrowser on the path, so opening the linked file starts it.
    StandIn.Servers.StandInBrowser.InstallOnPath();
    // The program the opener starts writes a change to the file while it is open.
    Environment.SetEnvironmentVariable("EDITOR", "sed -i s/x2=.5./x2=\"7\"/");
    try { RhinoApp.RunScript($"_-BlockEdit {instance.Id} LinkedFile Enter", false); }
    finally { Environment.SetEnvironmentVariable("EDITOR", null); }
    var ends = Ends(definition.GetObjects().Single());
    // The file's line ran from 0 to 5; a length of 7 proves the block was read again from the
    // changed file after the program ended.
    Assert.Equal(7, ends[0].DistanceTo(ends[1]), 6);
  }
}
