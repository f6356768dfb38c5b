/*
 * Hidden developer commands that open test dialogs or panels, or flip settings that persist.
 * TestAssets builds a resource image browser. A tree grid lists each entry of the Rhino resource
 * dictionary, with its Mac, Windows and scaled variants as children. Selecting a row loads that
 * resource into an ImageView shared with the dialog, and resizing the view refreshes a size label.
 * The other commands show a fixed options tree, float or open panels, toggle settings through
 * RhinoGet.GetBool, or let the user choose which CommandDialog buttons appear.
 */
using System;
using System.Drawing;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.UI.ObjectProperties;
using Eto.Drawing;
using Eto.Forms;
using Color = Eto.Drawing.Color;
using Image = Eto.Drawing.Image;
using ImageView = Eto.Forms.ImageView;
using Size = Eto.Drawing.Size;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden)]
  public class TestAssets : Command
  {
    public override string EnglishName => nameof(TestAssets);

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The view starts at zero size, so nothing shows until a selection sizes it to the loaded
      // image.
      var image = new ImageView { Width = 0, Height = 0, BackgroundColor = Colors.Wheat };
      var size_label = new Label { TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Top };
      // The label follows the view's size change rather than the selection, so it depends on
      // OnSelectedItemChanged resizing the view; with no image it is blanked.
      image.SizeChanged += (sender, e) => size_label.Text = image.Image != null ? $"{image.Image.Width}x{image.Image.Height}" : "";

      var grid = new ImageTreeGrid(image);
      // The null rows and null cells around the image and label act as stretching spacers, so both
      // sit centered in the scrollable right pane.
      var splitter = new Splitter
        {
          Orientation = Orientation.Horizontal,
          Panel1 = new TableLayout
          {
            Padding = new Padding(0, 0, 8, 0),
            Spacing = RhinoLayout.Spacing(),
            Rows =
            {
              grid
            }
          },

          Panel2 = new Scrollable
          {
            Border = BorderType.Line,
            Content = new TableLayout
            {
              Padding = 0,
              Rows =
              {
                null,
                new TableRow(
                  null,
                  new TableLayout
                  {
                    Rows =
                    {
                      new TableRow(null, image, null)
                    }
                  },
                  null),
                new TableRow(null, size_label, null),
                null,
              }
            }
          }
        };
      // The left panel's width is set after the splitter is built because Panel1 is only reachable
      // once the initializer has run.
      splitter.Panel1.Width = 300;

      var dialog = new CommandDialog
        {
          Resizable = true,
          Size = new Size(600, 400),
          Title = "Rhino.UI Assets",
          Content = new RhinoDialogTableLayout(sizeToContent: false)
          {
            Rows =
            {
              new TableRow(splitter) { ScaleHeight = true }
            }
          }
        };

      // The modal result is passed straight back as the command result.
      var result = dialog.ShowModal(RhinoEtoApp.MainWindow);
      return result;
    }

    /// <summary>
    /// Paths starting with this prefix are shown with it stripped. Only those paths get a
    /// ResourceString, so only they can be loaded.
    /// </summary>
    private static string ResourcesString => "Rhino.UI.Resources.";

    /// <summary>
    /// Returns null for a null or empty name; the selection handler treats a null image as nothing
    /// to show.
    /// </summary>
    private static Image LoadImage(string resource)
    {
      if (string.IsNullOrEmpty(resource))
        return null;

      // A name with no extension gets an empty extension here and falls through to the bitmap
      // table. For example, "Rhino.UI.Resources.X.ico" yields ".ico" and goes to Icons.
      var extension = Path.GetExtension(resource);
      if (extension.Equals(".ico", StringComparison.OrdinalIgnoreCase))
        return Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(resource);
      return Rhino.Resources.Assets.Rhino.Eto.Bitmaps.TryGet(resource);
    }

    /// <summary>
    /// Tree of resource names that pushes the selected resource's image into the shared ImageView.
    /// </summary>
    private class ImageTreeGrid : TreeGridView
    {

      private class ImageTreeGridItem : TreeGridItem
      {
        public ImageTreeGridItem(string prefix, string resourcePath, Rhino.Resources.ResourceFile file)
        {
          // ResourceString stays null for paths without the prefix, such as the "Scaled" folder
          // node, so selecting those rows clears the preview.
          if (resourcePath.StartsWith(ResourcesString, StringComparison.Ordinal))
            ResourceString = resourcePath;

          // A null prefix concatenates as empty. With prefix "Mac: " and path
          // "Rhino.UI.Resources.A.png", Text becomes "Mac: A.png".
          Text = resourcePath.StartsWith(ResourcesString, StringComparison.Ordinal) ?
            prefix + resourcePath.Substring(ResourcesString.Length) :
            prefix + resourcePath;

          // The entry is kept so the second pass in the constructor can read its platform and
          // scale names.
          ResourceFile = file;
        }

        public override string ToString() => Text;

        public string Text { get; }
        public string ResourceString { get; }
        public Rhino.Resources.ResourceFile ResourceFile { get; }
      }

      /// <summary>
      /// The same ImageView the dialog lays out, so changes made here show in the right pane.
      /// </summary>
      private ImageView Image { get; }

      public ImageTreeGrid(ImageView imageView)
      {
        Image = imageView;
        Width = 200;
        // A single read-only column, bound to Text, with the header hidden below.
        Columns.Add(
          new GridColumn
          {
            Editable = false,
            AutoSize = true,
            DataCell = new TextBoxCell
            {
              Binding = Binding.Property<ImageTreeGridItem, string>(m => m.Text)
            }
          });
        ShowHeader = false;

        var data_store = new TreeGridItemCollection();
        // First pass: one top-level item per dictionary entry, with no children yet.
        foreach (var kvp in Rhino.Resources.Assets.Rhino.ResourceDictionary)
        {
          var entry = kvp.Value;
          var item = new ImageTreeGridItem(null, entry.ResourceName, entry);

          // Entries that will get a Mac or Windows child start expanded; entries with only scaled
          // variants start collapsed.
          item.Expanded = !string.IsNullOrEmpty(entry.MacResourceName) || !string.IsNullOrEmpty(entry.WindowsResourceName);
          data_store.Add(item);
        }

        // The sort is ordinal on Text and runs before children are added, so only top-level items
        // are ordered; the casts fall back to "" for non-item rows.
        data_store.Sort((x, y) => string.Compare((x as ImageTreeGridItem)?.Text ?? "", (y as ImageTreeGridItem)?.Text ?? "", StringComparison.Ordinal));

        // Add platform and scaled variants of each entry in the list above ...
        foreach (ImageTreeGridItem item in data_store)
        {
          // Second pass over the sorted list attaches variant children using the entry stored on
          // each item.
          var entry = item.ResourceFile;
          if (!string.IsNullOrEmpty(entry.MacResourceName))
            item.Children.Add(new ImageTreeGridItem("Mac: ", entry.MacResourceName, entry));

          if (!string.IsNullOrEmpty(entry.WindowsResourceName))
            item.Children.Add(new ImageTreeGridItem("Windows: ", entry.WindowsResourceName, entry));

          if (entry.ScalePropertyNames.Count > 0)
          {
            // "Scaled" lacks the resource prefix, so this folder row has no ResourceString and
            // loads nothing when selected.
            var scale_folder = new ImageTreeGridItem(null, "Scaled", entry) { Expanded = false };
            foreach (var scaled_image_name in entry.ScalePropertyNames)
              scale_folder.Children.Add(new ImageTreeGridItem("Scale: ", scaled_image_name, entry));
            item.Children.Add(scale_folder);
          }
        }

        // The data store is assigned only after the whole tree is built.
        DataStore = data_store;
      }

      protected override void OnSelectedItemChanged(EventArgs e)
      {
        // Rows without a ResourceString pass null, which yields no image.
        var image = LoadImage((SelectedItem as ImageTreeGridItem)?.ResourceString);
        
        // The view takes the image's pixel size, or zero with no image, which collapses it and
        // fires the label update.
        Image.Width = image?.Width ?? 0;
        Image.Height = image?.Height ?? 0;
        Image.Image = image;

        // The base call comes last, so other selection handlers already see the new image.
        base.OnSelectedItemChanged(e);
      }
  }
  }

  [CommandStyle(Style.Hidden)]
  public class TestOptionsGridList : Command
  {
    public override string EnglishName => nameof(TestOptionsGridList);

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The dialog's DataContext is an OptionsViewModel, while each tree item below sets its own
      // starting value inline.
      var dialog = new CommandDialog
      {
        DataContext = new OptionsViewModel(),
        Resizable = true,
        Size = new Size(400, 600),
        Content = new OptionsTreeGridView
        {
          DataStore = new TreeGridItemCollection(new []
            {
              new OptionsTreeGridSeparatorItem("Viewport")
              {
                // Each separator groups its child rows under a titled section.
                Children = 
                {
                  new OptionsTreeGridTextItem("Title:")   { Value = "viewport title" },
                  new OptionsTreeGridDoubleItem("Width:"),
                  new OptionsTreeGridDoubleItem("Height:"),
                  new OptionsTreeGridColorItem("Projection:"){Value=System.Drawing.Color.Red},
                }
              },
              new OptionsTreeGridSeparatorItem("Camera")
              {
                Children = 
                {
                  new OptionsTreeGridDoubleItem("Lens Length:"),
                  new OptionsTreeGridDoubleItem("Rotation:"),
                  new OptionsTreeGridDoubleItem("X Location:"),
                  new OptionsTreeGridDoubleItem("Y Location:"),
                  new OptionsTreeGridDoubleItem("Z Location:"),
                  new OptionsTreeGridDoubleItem("Distance to Target:"),
                  new OptionsTreeGridButtonItem("Location:"){ Value = "Place..." },
                }
              },
              new OptionsTreeGridSeparatorItem("Target")
              {
                Children = 
                {
                  new OptionsTreeGridDoubleItem("X Location:"),
                  new OptionsTreeGridDoubleItem("Y Location:"),
                  new OptionsTreeGridDoubleItem("Z Location:"),
                  new OptionsTreeGridButtonItem("Location:"){ Value = "Place..." },
                }
              },
              new OptionsTreeGridSeparatorItem("Wallpaper")
              {
                Children =
                {
                  new OptionsTreeGridTextItem("Filename:"),
                  new OptionsTreeGridBoolItem("Show:"){Value = true},
                  new OptionsTreeGridBoolItem("Gray:"),
                }
              },

            })
        },
      };

      var result = dialog.ShowModal(RhinoEtoApp.MainWindow);
      return result;
    }

    /// <summary>
    /// Each setter passes the new value and its backing field to SetProperty.
    /// </summary>
    class OptionsViewModel : ViewModel
    {
      private string _Title = "some random title";
      public string Title
      {
        // A null title reads back as an empty string.
        get => _Title ?? "";
        set => SetProperty(value, ref _Title);
      }

      private System.Drawing.Color _Color = System.Drawing.Color.Magenta;
      public System.Drawing.Color Color
      {
        get => _Color;
        set => SetProperty(value, ref _Color);
      }

      private bool _Show = true;
      public bool Show
      {
        get => _Show;
        set => SetProperty(value, ref _Show);
      }

      private bool _Gray = true;
      public bool Gray
      {
        get => _Gray;
        set => SetProperty(value, ref _Gray);
      }
    }

  }

  [CommandStyle(Style.Hidden)]
  public class TestShowRhinoUiDialogPanels : Command
  {
    public override string EnglishName => nameof(TestShowRhinoUiDialogPanels);

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Each panel is found by the GUID of its type and shown floating.
      Panels.FloatPanel(typeof(Rhino.UI.DialogPanels.PlotWidth).GUID, Panels.FloatPanelMode.Show);
      Panels.FloatPanel(typeof(Rhino.UI.DialogPanels.Linetype).GUID, Panels.FloatPanelMode.Show);
      return Result.Success;
    }
  }

  [CommandStyle(Style.Hidden)]
  public class TestUseDotNetObjectProperties : Command
  {
    public override string EnglishName => nameof(TestUseDotNetObjectProperties);

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The panel is registered before OpenPanel looks it up by its type GUID.
      PropertiesEditorPanel.Register();
      Panels.OpenPanel(typeof(PropertiesEditorPanel).GUID);
      return Result.Success;
    }
  }

  [CommandStyle(Style.Hidden)]
  public class TestShowTestAnnotationPropertiesPanel : Command
  {
    /// <summary>
    /// Set by the constructor so other code can read Use through this instance.
    /// </summary>
    public static TestShowTestAnnotationPropertiesPanel Instance { get; private set; }

    public TestShowTestAnnotationPropertiesPanel()
    {
      Instance = this;
    }

    public override string EnglishName => nameof(TestShowTestAnnotationPropertiesPanel);

    public bool Use
    {
      // The getter key is nameof(this class) and the setter key is EnglishName, which returns that
      // same string, so both touch one setting; the default is false.
      get { return Settings.GetBool(nameof(TestShowTestAnnotationPropertiesPanel), false); }
      private set { Settings.SetBool(EnglishName, value); }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      bool use = Use;
      // The prompt starts from the stored value; "No" maps to false and "Yes" to true. A cancel or
      // any other non-success result is returned as is.
      var rc = RhinoGet.GetBool("Show the test annotation edit page in object properties", true, "No", "Yes", ref use);
      if (rc != Result.Success)
        return rc;

      // Choosing the current value changes nothing and reports Result.Nothing.
      if (use == Use)
        return Result.Nothing;

      Use = use;
      return Result.Success;
    }
  }

  [CommandStyle(Style.Hidden)]
  public class TestShowTestPropertiesPanels : Command
  {
    public static TestShowTestPropertiesPanels Instance { get; private set; }

    public TestShowTestPropertiesPanels()
    {
      Instance = this;
    }

    public override string EnglishName => nameof(TestShowTestPropertiesPanels);

    public bool Show
    {
      // Stored under the key "Show" in this command's settings, false by default.
      get { return Settings.GetBool("Show", false); }
      private set { Settings.SetBool("Show", value); }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      bool use = Show;
      var rc = RhinoGet.GetBool("Show test properties panels", true, "Hide", "Show", ref use);
      if (rc != Result.Success)
        return rc;

      if (use == Show)
        return Result.Nothing;

      Show = use;
      // The new value is only stored here; the message tells the user a restart is needed.
      RhinoApp.WriteLine("You must restart Rhino to apply these changes.");
      return Result.Success;
    }
  }

  [CommandStyle(Style.Hidden)]
  public class TestCommandDialogButtons : Command
  {
    public override string EnglishName => nameof(TestCommandDialogButtons);

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The radio list starts at the dialog's default button set.
      var radio_list = new EnumRadioButtonList<CommandDialog.ShowButtons> { Orientation = Eto.Forms.Orientation.Vertical, SelectedValue = CommandDialog.DefaultShowButtons };
      var dialog = new CommandDialog
      {
        Title = "TestEtoTabIndex",
        Content = new TableLayout
        {
          Padding = 10,
          Spacing = new Size(5, 5),
          Rows =
          {
            radio_list,
          }
        }
      };

      // The handler is attached after the dialog exists because it writes to it, so each pick
      // changes the shown buttons at once.
      radio_list.SelectedValueChanged += (sender, args) =>
      {
        dialog.Buttons = radio_list.SelectedValue;
      };

      var result = dialog.ShowModal(RhinoEtoApp.MainWindow);
      return result;
    }
  }


}
