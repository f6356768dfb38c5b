/*
 * Drives the plug-in's document-properties, options and object-properties pages the way the host's
 * dialogs do. Each test builds a page's control and activates it, then finds child controls by
 * type and text and clicks or edits them. It then calls OnApply where changes are deferred and
 * reads the result back from the shared document. Modal dialogs opened by a button are answered
 * through WithModal, which hooks EtoPlatform.ModalShowing. Command-line prompts are fed through
 * RhinoApp.CommandLineInput, which is reset to null afterwards so later commands read normally.
 */
using System;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using Xunit;

public class PageTests
{
  /// <summary>
  /// Touching CommandsTests.Doc forces the shared document's setup to run before any test in this
  /// class uses it.
  /// </summary>
  static PageTests() { _ = CommandsTests.Doc; }

  static Commands.CommandsPlugIn Plugin => Commands.CommandsPlugIn.Instance;

  /// <summary>
  /// Only the container's Children are searched. First throws when nothing matches, so a missing
  /// control fails the test at the lookup.
  /// </summary>
  internal static T Find<T>(object root, Func<T, bool> match = null) where T : Control =>
    ((Container)root).Children.OfType<T>().First(c => match == null || match(c));

  /// <summary>Shows the page as the host's dialog does: builds its control and activates it.</summary>
  static OptionsDialogPage Show(OptionsDialogPage page)
  {
    // Reading PageControl builds the page's controls, which must exist before OnActivate.
    _ = page.PageControl;
    page.OnActivate(true);
    return page;
  }

  static OptionsDialogPage DocumentPage(string title) =>
    Show(Plugin.GetDocumentPropertiesDialogPages(CommandsTests.Doc).Single(p => p.EnglishPageTitle == title));

  /// <summary>The index of the item of that Name in a list's data store.</summary>
  internal static int IndexOf(System.Collections.IEnumerable items, string name) =>
    items.Cast<object>().ToList().FindIndex(m => m.GetType().GetProperty("Name").GetValue(m) as string == name);

  /// <summary>Runs the action while a modal dialog shown meanwhile is answered by the user.</summary>
  internal static void WithModal(Action<Window> user, Action action)
  {
    // The handler is removed in finally so a failing action cannot leave it answering later
    // dialogs.
    EtoPlatform.ModalShowing += user;
    try { action(); }
    finally { EtoPlatform.ModalShowing -= user; }
  }

  [Fact]
  public void AnnotationStylesPageAddsANewStyleOnApplyAndNotBefore()
  {
    var styles = CommandsTests.Doc.DimStyles;
    var page = DocumentPage("Annotation Styles");
    WithModal(w =>
    {
      Find<TextBox>(w).Text = "Plans";
      ((Dialog<Rhino.Commands.Result>)w).DefaultButton.PerformClick();
    }, () => Find<Button>(page.PageControl, b => b.Text == "New...").PerformClick());
    // New... only adds a child page. The style reaches the document's table on OnApply.
    Assert.Null(styles.FindName("Plans"));
    Assert.Contains(page.Children, c => c.EnglishPageTitle == "Plans");
    // Not yet applied, the new style cannot be made current from the command line.
    var current = styles.Current.Name;
    // The blank second line ends the script, and the reader is cleared in finally so later input
    // comes from the command line again.
    RhinoApp.CommandLineInput = new System.IO.StringReader("CurrentStyle Plans\n\n");
    try { Assert.Equal(Rhino.Commands.Result.Success, page.RunScript(CommandsTests.Doc, Rhino.Commands.RunMode.Scripted)); }
    finally { RhinoApp.CommandLineInput = null; }
    // The script succeeds but leaves the current style unchanged, because Plans is not yet in the
    // table.
    Assert.Equal(current, styles.Current.Name);
    page.OnApply();
    Assert.NotNull(styles.FindName("Plans"));
  }

  [Fact]
  public void AnnotationStylesMatchCopiesTheChosenStyleUnlessCancelled()
  {
    var styles = CommandsTests.Doc.DimStyles;
    var big = styles[styles.Add("Big")];
    big.TextHeight = 5;
    var target = styles[styles.Add("Target")];
    var page = DocumentPage("Annotation Styles");
    var grid = Find<GridView>(page.PageControl);
    grid.SelectRow(IndexOf(grid.DataStore, "Target"));
    var match = Find<Button>(page.PageControl, b => b.Text == "Match...");
    // The abort button cancels the Match dialog, so Apply leaves Target as it was.
    WithModal(w => ((Dialog<Rhino.Commands.Result>)w).AbortButton.PerformClick(), match.PerformClick);
    page.OnApply();
    Assert.Equal(1, styles.FindName("Target").TextHeight);
    WithModal(w =>
    {
      var list = Find<ListBox>(w);
      // Big, with a text height of 5, is chosen as the style to copy from.
      list.SelectedIndex = IndexOf(list.DataStore, "Big");
      ((Dialog<Rhino.Commands.Result>)w).DefaultButton.PerformClick();
    }, match.PerformClick);
    page.OnApply();
    Assert.Equal(5, styles.FindName("Target").TextHeight);
  }

  [Fact]
  public void LinetypesPageAddsALinetypeWithTheTypedPatternOnApply()
  {
    CommandsTests.Doc.Linetypes.Add(new Rhino.DocObjects.Linetype { Name = "Linked", IsReference = true });
    var page = DocumentPage("Linetypes");
    Find<Button>(page.PageControl, b => b.Text == "Add").PerformClick();
    // The pattern 2, 1 becomes two segments with a total length of 3.
    Find<TextBox>(page.PageControl).Text = "2, 1";
    page.OnApply();
    var linetype = CommandsTests.Doc.Linetypes.FindName("Line Pattern 01");
    Assert.Equal(2, linetype.SegmentCount);
    Assert.Equal(3, linetype.PatternLength);
  }

  [Fact]
  public void HatchPageRenamesThePatternAndSetsTheModelSpaceScale()
  {
    CommandsTests.Doc.HatchPatterns.Add(new Rhino.DocObjects.HatchPattern { Name = "Bricks" });
    var page = DocumentPage("Hatch");
    var grid = Find<GridView>(page.PageControl);
    grid.SelectRow(IndexOf(grid.DataStore, "Bricks"));
    // Rename reads the new name from the command line, so the input is set before the click and
    // cleared after it.
    RhinoApp.CommandLineInput = new System.IO.StringReader("Tiles\n");
    Find<Button>(page.PageControl, b => b.Text == "Rename...").PerformClick();
    RhinoApp.CommandLineInput = null;
    Find<CheckBox>(page.PageControl).Checked = true;
    Find<NumericStepper>(page.PageControl).Value = 2.5;
    page.OnApply();
    Assert.NotNull(CommandsTests.Doc.HatchPatterns.FindName("Tiles"));
    Assert.Equal(2.5, CommandsTests.Doc.ModelSpaceHatchScale);
  }

  [Fact]
  public void LocationPageWritesTheEarthAnchorPointOnApply()
  {
    var page = DocumentPage("Location");
    var steppers = ((Container)page.PageControl).Children.OfType<NumericStepper>().ToList();
    // Index 0 is the latitude stepper and index 1 the longitude stepper, as the checks below show.
    steppers[0].Value = 47.5;
    steppers[1].Value = -122.25;
    page.OnApply();
    Assert.Equal(47.5, CommandsTests.Doc.EarthAnchorPoint.EarthBasepointLatitude);
    Assert.Equal(-122.25, CommandsTests.Doc.EarthAnchorPoint.EarthBasepointLongitude);
  }

  [Fact]
  public void UserTextIsAddedToTheDocumentAndCopiedFromItOntoTheSelectedObjects()
  {
    var doc = CommandsTests.Doc;
    doc.Strings.SetString("Author", "Ann");
    var page = DocumentPage("Document User Text");
    // Add writes the new key Key1 with an empty value straight to the document, without OnApply.
    Find<Button>(page.PageControl, b => b.Text == "Add").PerformClick();
    Assert.Equal("", doc.Strings.GetValue("Key1"));
    var grid = Find<GridView>(page.PageControl);
    // Finds the row of the Author key to copy.
    grid.SelectRow(grid.DataStore.Cast<Commands.UI.UserStringItem>().ToList().FindIndex(i => i.Key == "Author"));
    Find<Button>(page.PageControl, b => b.Text == "Copy").PerformClick();

    var objects = new[] { CommandsTests.Run("_-MeshBox 0,0,0 1,1,0 1").Single(), CommandsTests.Run("_-MeshBox 3,0,0 4,1,0 1").Single() };
    var objectPage = Plugin.GetObjectPropertiesPages().Single(p => p.EnglishPageTitle == "Attribute User Text");
    // Both boxes are handed to the object page as the objects being edited, so Paste writes to
    // each.
    objectPage.UpdatePage(new ObjectPropertiesPageEventArgs(doc, objects, null));
    Find<Button>(objectPage.PageControl, b => b.Text == "Paste").PerformClick();
    Assert.All(objects, o => Assert.Equal("Ann", doc.Objects.FindId(o.Id).Attributes.GetUserString("Author")));
  }

  [Fact]
  public void AdvancedPageFindsAPlugInSettingAndWritesTheEditedValue()
  {
    var settings = Plugin.Settings.AddChild("BoxEdit");
    settings.SetBool("SizeLock", false);
    var page = Show(Plugin.GetOptionsDialogPages().Single(p => p.EnglishPageTitle == "Advanced"));
    // The lowercase search still finds SizeLock, and the item's name is the plug-in name followed
    // by the settings path.
    Find<SearchBox>(page.PageControl).Text = "sizelock";
    var item = Find<GridView>(page.PageControl).DataStore.Cast<object>().Single();
    Assert.Equal("Commands.BoxEdit.SizeLock", item.GetType().GetProperty("Name").GetValue(item));
    // Setting Value on the grid item writes the plug-in setting at once.
    item.GetType().GetProperty("Value").SetValue(item, "true");
    Assert.True(settings.GetBool("SizeLock", false));
  }

  [Fact]
  public void PlugInsPageFindsThePlugInByItsCommandAndSetsAskToLoad()
  {
    var page = Show(Plugin.GetOptionsDialogPages().Single(p => p.EnglishPageTitle == "Plug-ins"));
    // The plug-in is found by the name of a command it provides, not by its own name.
    Find<SearchBox>(page.PageControl).Text = "meshbox";
    var rows = Find<GridView>(page.PageControl).DataStore.Cast<Commands.UI.PluginInformation>().ToList();
    Assert.Equal(new[] { Plugin.Id }, rows.Select(r => r.Id));
    Assert.Contains(((Container)page.PageControl).Children.OfType<Label>(), l => l.Text == Plugin.Name);
    // Unchecking the box sets the global flag at once.
    Find<CheckBox>(page.PageControl, c => c.Text == "Ask to load disabled plug-ins").Checked = false;
    Assert.False(Rhino.PlugIns.PlugIn.AskOnLoadProtection);
  }

  [Fact]
  public void LicensesPageListsNoLicenceSinceTheLicenceServiceGrantsNone()
  {
    var page = Show(Plugin.GetOptionsDialogPages().Single(p => p.EnglishPageTitle == "Licenses"));
    Assert.Contains(((Container)page.PageControl).Children.OfType<Label>(), l => l.Text == "There are no licenses to display");
    Assert.Empty(((Container)page.PageControl).Children.OfType<Button>());
  }

  /// <summary>Opens the host's Properties panel with the object selected alone; gives what the pages printed.</summary>
  static string ShowProperties(Guid id)
  {
    // Only this object is left selected, so the properties pages show it alone.
    CommandsTests.Doc.Objects.UnselectAll();
    CommandsTests.Doc.Objects.Select(id);
    return CommandsTests.Printed("_TestUseDotNetObjectProperties");
  }

  /// <summary>
  /// The Properties panel is found by its type's GUID, and the page by its English title.
  /// </summary>
  static ObjectPropertiesPage PropertyPage(string title) =>
    ((Rhino.UI.ObjectProperties.PropertiesEditorPanel)Panels.GetPanel(typeof(Rhino.UI.ObjectProperties.PropertiesEditorPanel).GUID)).Pages.Single(p => p.EnglishPageTitle == title);

  [Fact]
  public void TestAnnotationEditPageRewritesTheSelectedText()
  {
    var doc = CommandsTests.Doc;
    // This enables the test annotation page so the Properties panel lists it.
    RhinoApp.RunScript("_-TestShowTestAnnotationPropertiesPanel Yes", false);
    var id = doc.Objects.Add(Rhino.Geometry.TextEntity.Create("Old", Rhino.Geometry.Plane.WorldXY, doc.DimStyles.Current, false, 0, 0), null);
    ShowProperties(id);
    var page = PropertyPage("Test Annotation edit");
    Assert.Equal("Old", Find<TextArea>(page.PageControl).Text);
    Find<TextArea>(page.PageControl).Text = "New";
    Find<Button>(page.PageControl, b => b.Text == "Apply").PerformClick();
    Assert.Equal("New", ((Rhino.Geometry.TextEntity)doc.Objects.FindId(id).Geometry).PlainText);
  }

  [Fact]
  public void TestPropertiesPagesReportTheirUpdatesAndModifyCalls()
  {
    RhinoApp.RunScript("_-TestShowTestPropertiesPanels Show", false);
    var id = CommandsTests.Run("_-MeshBox 0,0,0 1,1,0 1").Single().Id;
    // The printed update names the document by its runtime serial number.
    Assert.Contains("UpdatePage::Document(" + CommandsTests.Doc.RuntimeSerialNumber, ShowProperties(id));
    var page = PropertyPage("TestObjectPropertiesPage");
    Find<Button>(page.PageControl, b => b.Text == "Call ModifyPage").PerformClick();
    Assert.Contains(((Container)page.PageControl).Children.OfType<Label>(), l => l.Text == "OnModifyPage(1) eventArgs.ObjectCount(1)");
  }

  [Fact]
  public void TheHostFindsTheChildPageOfAnAnnotationStyle()
  {
    var styles = CommandsTests.Doc.DimStyles;
    var other = styles[styles.Add("Other")];
    var page = DocumentPage("Annotation Styles");
    var child = page.Children.Single(c => c.EnglishPageTitle == "Other");
    // The child page matches its own style's id and not the current style's id.
    Assert.True(StandInHost.IsAnnotationStylePage(child, other.Id));
    Assert.False(StandInHost.IsAnnotationStylePage(child, styles.Current.Id));
  }

  [Fact]
  public void TheHostBuildsATextFieldWithTheFieldDialog()
  {
    string field = null;
    WithModal(w =>
    {
      // Choosing the UserText field with key Author builds the quoted field expression checked
      // below.
      Find<DropDown>(w).SelectedValue = "UserText";
      Find<TextBox>(w).Text = "Author";
      ((Dialog<Rhino.Commands.Result>)w).DefaultButton.PerformClick();
    }, () => field = StandInHost.GetTextField(-1, -1));
    Assert.Equal("%<UserText(\"Author\")>%", field);
    // Aborting the field dialog makes GetTextField give null.
    WithModal(w => ((Dialog<Rhino.Commands.Result>)w).AbortButton.PerformClick(), () => field = StandInHost.GetTextField(10, 10));
    Assert.Null(field);
  }
}
