/*
 * Loads the plug-in into Rhino and wires up what it contributes: native callback hooks, render
 * content and mesh providers, docked panels, options and properties pages, and one dynamic command
 * per embedded Python script. The constructor sets Instance before it registers panels. OnLoad
 * repeats that registration behind a static flag, so the panels are registered only once. On
 * Windows, a startup handler reads a stored setting and may show a modal notification about
 * plug-ins that need updating. The text-field hook lets native code open a modal dialog and get
 * the formatted field string back through a native string pointer.
 */
#pragma warning disable 1591

using System.Drawing;
using System;
using System.Collections.Generic;
using Eto.Forms;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.Render;
using Rhino.UI;
using Rhino.DocObjects.Tables;
using Rhino.PlugIns;
using System.Reflection;
using Rhino.FileIO;
using Rhino.UI.Controls;
using Rhino.UI.ViewModels;
using Rhino.UI.Forms;
using Rhino.Runtime.Notifications;
using Icon = System.Drawing.Icon;
using Image = System.Drawing.Image;
using Notification = Rhino.Runtime.Notifications.Notification;
using Command = Rhino.Commands.Command;

namespace Commands
{
  /// <summary>
  /// Instance points at the most recently constructed plug-in object, and panel registration passes
  /// it as the owning plug-in.
  /// </summary>
  public class CommandsPlugIn : PlugIn
  {
    /// <summary>
    /// Set once the panels are registered, so the second call (from OnLoad, after the constructor's
    /// call) does nothing.
    /// </summary>
    private static bool g_system_panels_registered;

    public CommandsPlugIn()
    {
      // Must run before RegisterSystemPanels, which passes Instance as the owner to each
      // RegisterPanel call.
      Instance = this;
      RegisterSystemPanels();
    }

    public static CommandsPlugIn Instance { get; private set; }

    public static bool PackageManagerApplicationRestartRequired { get; set; }

    /// <summary>
    /// link text grid
    /// </summary>
    public static GridView LtGrid { get; set; }

    public static Icon GetIcon(string resourceName)
    {
      // Names are relative to the embedded resources folder, so "advanced_settings.png" is looked
      // up as "Commands.Resources.advanced_settings.png" in this assembly.
      return DrawingUtilities.IconFromResource("Commands.Resources." + resourceName, typeof(CommandsPlugIn).Assembly);
    }

    public static Image GetImage(string resourceName)
    {
      return DrawingUtilities.ImageFromResource("Commands.Resources." + resourceName, typeof(CommandsPlugIn).Assembly);
    }

    protected override LoadReturnCode OnLoad(ref string errorMessage)
    {
      // A failed base load is returned as-is and skips all the registration below.
      var rc = base.OnLoad(ref errorMessage);

      if (rc != LoadReturnCode.Success)
        return rc;

      // Hands native code the managed callbacks for block properties, file drop and the text-field
      // dialog, plus a value from the annotation style page.
      CommandsUnsafeNativeMethods.CRhCmnCommandsCallbacks_SetHooks(
        Commands.ShowBlockProperties.ShowBlockPropertiesWindow,
        Commands.InsertCommand.DropFileOnRhino,
        GetTextFieldHook,
        UI.AnnotationStyles.StyleOptionsDialogPage.g_is_annotation_style_page);

      // The update-plug-ins notification is only offered on Windows; on other platforms the
      // Initialized handler is never attached.
      if (HostUtils.RunningOnWindows)
        RhinoApp.Initialized += RhinoApp_Initialized;

      FactoryBase.Register(this);

      RenderContent.RegisterContent(this);

      CustomRenderMeshProvider.RegisterProviders(GetType().Assembly, Id);

      // Normally does nothing here because the constructor already registered the panels; the
      // static flag makes the repeat call harmless.
      RegisterSystemPanels();

      UI.EdgeContinuity.EdgeContinuityPanel.Register();

      return LoadReturnCode.Success;
    }

    internal static void RegisterSystemPanels()
    {
      if (g_system_panels_registered)
        return;
      Panels.RegisterPanel(Instance, typeof(UI.UserStringsPanelControl), Localization.LocalizeString("Document User Text", 1264), Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(Rhino.Resources.ResourceIds.DocumentUsertextIco), PanelType.PerDoc);
      Panels.RegisterPanel(Instance, typeof(Commands.MacroEditorCommand.MacroEditorPanel), Localization.LocalizeString("Macro Editor", 634), Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(Rhino.Resources.ResourceIds.MacroEditorIco));
      g_system_panels_registered = true;
    }

    void RhinoApp_Initialized(object sender, EventArgs e)
    {
      // "ShowOnStartup" defaults to true, so this check runs on every startup until the user picks
      // the alternate button.
      var showUpdatePluginsOnStartup = Commands.UpdatePluginsCommand.TheUpdatePluginsCommand.Settings.GetBool("ShowOnStartup", true);
      if(!showUpdatePluginsOnStartup)
        return;
      var plugins = Commands.UpdatePluginsCommand.GetPluginsThatNeedToUpdate();
      // No notification appears when no plug-in needs updating.
      if (plugins.Count > 0)
      {
        Notification notification = new Notification(null)
        {
          Title = Localization.LocalizeString("Update Your Plug-ins", 1563),
          Message = Localization.LocalizeString("Your Rhino 5 plug-ins may have updates available to run in Rhino 6", 1564),
          CancelButtonTitle = Localization.LocalizeString("Close", 1565),
          ConfirmButtonTitle = Localization.LocalizeString("Check Now...", 1566),
          AlternateButtonTitle = Localization.LocalizeString("Don't Show Me Again", 1567)
        };
        // Confirm opens the update page for the plug-ins found above, and Alternate stores
        // ShowOnStartup=false so later startups return early. Any other button, such as Close,
        // falls through the switch with no action.
        notification.ButtonClicked = buttonClicked =>
        {
          switch (buttonClicked)
          {
            case ButtonType.Confirm:
              Commands.UpdatePluginsCommand.OpenUpdatePluginsPage(plugins);
              notification.HideModal();
              break;
            case ButtonType.Alternate:
              Commands.UpdatePluginsCommand.TheUpdatePluginsCommand.Settings.SetBool("ShowOnStartup", false);
              notification.HideModal();
              break;
          }
        };
        // Added to the notification center before it is shown modally.
        NotificationCenter.Notifications.Add(notification);
        notification.ShowModal();
      }
    }

    /// <summary>
    /// Loads with the application rather than on first use, so OnLoad's hooks and registrations are
    /// in place from startup.
    /// </summary>
    public override PlugInLoadTime LoadTime { get { return PlugInLoadTime.AtStartup; } }

    protected override void CreateCommands()
    {
      base.CreateCommands();

      // Built in python commands
      string[] names = Assembly.GetManifestResourceNames();
      const string extension = ".py";
      // Each embedded resource of the plug-in's assembly whose name ends in ".py" becomes a
      // dynamic command, named after the dot-separated segment just before the extension.
      foreach (string n in names)
      {
        if (n.EndsWith(extension, StringComparison.InvariantCulture))
        {
          // Searches backwards for the previous dot, starting at the character just before ".py".
          // For "A.B.Foo.py" (length 10) the search starts at index 6 and finds the dot at 3, so
          // index is 4 and the substring of length 10-3-4=3 is "Foo". With no earlier dot,
          // LastIndexOf returns -1, index becomes 0 and the whole stem is used.
          int index = n.LastIndexOf(".", n.Length - extension.Length - 1, StringComparison.CurrentCultureIgnoreCase) + 1;
          var commandName = n.Substring(index, n.Length - extension.Length - index);

          // Names that begin with "Test" (case-sensitive) get the test command type; all other
          // names get the regular Python command.
          Command cmd = commandName.StartsWith("Test", StringComparison.InvariantCulture) ? new Commands.PythonTestCommand(commandName, n) : new Commands.PythonCommand(commandName, n);
          Rhino.Runtime.HostUtils.RegisterDynamicCommand(this, cmd);
        }
      }
    }

    protected override void DocumentPropertiesDialogPages(RhinoDoc doc, List<OptionsDialogPage> pages)
    {
      // Appends the annotation styles and user-text pages directly, and lets the earth location
      // and document properties helpers add their own pages to the same list.
      pages.Add(new UI.AnnotationStyles.StylesOptionsDialogPage(doc));
      UI.EarthLocationOptionsDialogPage.DocumentPropertiesDialogPages(doc, pages);
      pages.Add(new UI.UserStringsDocumentOptionsPage(doc));
      UI.DocumentProperties.DocumentPropertiesHost.AddPages(doc, pages);
    }

    protected override void ObjectPropertiesPages(List<ObjectPropertiesPage> pages)
    {
      pages.Add(new UI.UserStringsObjectPropertiesPage());
      pages.Add(new UI.TestTextEditPropertiesPage());
      pages.Add(new TestObjectPropertiesPage());
      pages.Add(new TestViewPropertiesPage());
    }

    protected override void OptionsDialogPages(List<OptionsDialogPage> pages)
    {
      pages.Add(new EditSettingsOptionsDialogPage());
      pages.Add(new UI.PluginManagerPage());
      ViewModels.LicenseOptionsViewModel.OptionsDialogPages(pages);
    }

    /// <summary>
    /// Reuses the base page's panel and logging, but registers as a view page and keeps its own
    /// update count.
    /// </summary>
    class TestViewPropertiesPage : TestObjectPropertiesPage
    {
      int m_update_count;

      public override PropertyPageType PageType { get { return PropertyPageType.View; } }

      public override string EnglishPageTitle { get { return "TestViewPropertiesPage"; } }

      public override bool ShouldDisplay(ObjectPropertiesPageEventArgs e)
      {
        // Hidden when the developer toggle is off. Otherwise it shows for parallel-projection
        // viewports, and also when the event has no viewport, because the null falls back to true.
        if (!Commands.Developer.TestShowTestPropertiesPanels.Instance.Show)
          return false;
        return e.Viewport?.IsParallelProjection ?? true;
      }

      public override void UpdatePage(ObjectPropertiesPageEventArgs e)
      {
        DumpEventArgs(e, "UpdatePage");
        // Relies on PageControl having created ContentControl. The count is pre-incremented, so
        // the first update reports 1.
        ContentControl.Label.Text = string.Format("Viewport({0}) - UpdatePage({1})",
          e.Viewport?.Name ?? "null",
          ++m_update_count);
      }
    }

    class TestObjectPropertiesPage : ObjectPropertiesPage
    {
      /// <summary>
      /// Static, so every page instance and the subclass share one running sequence number across
      /// all log lines.
      /// </summary>
      protected static int g_debug_print_count;
      protected ContentPanel ContentControl;

      /// <summary>
      /// Created on first access and reused afterwards. UpdatePage dereferences ContentControl, so
      /// this property must be read before updates arrive.
      /// </summary>
      public override object PageControl { get { return ContentControl ?? (ContentControl = new ContentPanel(this)); } }

      public override string EnglishPageTitle { get { return "TestObjectPropertiesPage"; } }

      public override Icon PageIcon(System.Drawing.Size sizeInPixels)
      {
        Icon icon = DrawingUtilities.IconFromResource("Commands.Resources.test-resolution.ico", sizeInPixels, GetType().Assembly);
        return icon;
      }

      public override bool ShouldDisplay(ObjectPropertiesPageEventArgs e)
      {
        bool rc = Commands.Developer.TestShowTestPropertiesPanels.Instance.Show;
        return rc;
      }

      public override bool OnActivate(bool active)
      {
        RhinoApp.WriteLine(String.Format("{0}::TestObjectPropertiesPage::OnActivate({1})", g_debug_print_count++, active));
        return base.OnActivate(active);
      }

      public override Result RunScript(ObjectPropertiesPageEventArgs e)
      {
        DumpEventArgs(e, "RunScript");

        int obj_index = 0;
        foreach ( RhinoObject obj in e.Objects)
        {
          // A null entry in the object list prints Guid.Empty instead of throwing.
          RhinoApp.WriteLine(String.Format("{0}:Object Id:{1}", obj_index++, obj?.Id ?? Guid.Empty));
        }
        return Result.Success;
      }

      protected void DumpEventArgs(ObjectPropertiesPageEventArgs e, string reason)
      {
        RhinoApp.WriteLine(String.Format("{0}::{1}::Document({2}:{3}) Selected object count({4})", g_debug_print_count++, reason, e.DocRuntimeSerialNumber, e.Document, e.ObjectCount));
      }

      public override void UpdatePage(ObjectPropertiesPageEventArgs e)
      {
        DumpEventArgs(e, "UpdatePage");

        // Refreshes unit display and precision from the current document. Resetting ModifyCount
        // means the next ModifyPage click reports 1 again.
        ContentControl.ViewModel.UnitsDistanceDisplayAndPrecisionFromDoc(e.Document);
        ContentControl.ModifyCount = 0;
        ContentControl.Label.Text = String.Format("ObjectCount = {0}", e.ObjectCount);
      }

      protected class ContentPanel : Panel
      {
        public ContentPanel(ObjectPropertiesPage page)
        {
          // Set before the numeric control is built, because ViewModel casts DataContext and would
          // otherwise be null when UseViewModelUnits reads it.
          DataContext = new TestViewModel();

          Button button =
            new Button {Text = "Call ModifyPage"};
          // The callback reads Label, which is assigned below. It already exists by the time a
          // click can happen.
          button.Click +=
            (sender, args) =>
              page.ModifyPage(
                eventArgs =>
                  Label.Text = String.Format("OnModifyPage({0}) eventArgs.ObjectCount({1})", ++ModifyCount,
                    eventArgs.ObjectCount));

          Label = new Label();
          var tri = new NumericUpDownWithUnitParsing(true);
          tri.UseViewModelUnits(ViewModel);

          Content = new TableLayout
          {
            Padding = 4,
            Spacing = new Eto.Drawing.Size(5, 5),
            Rows =
            {
              button,
              Label,
              tri,
              null
            }
          };
          // On macOS the panel gets an explicit size of 600 by 800; other platforms keep the
          // layout's own size.
          if (HostUtils.RunningOnOSX)
          {
            Size = new Eto.Drawing.Size(600, 800);
          }
        }

        public int ModifyCount { get; set; }

        public Label Label { get; }

        /// <summary>
        /// Returns null if DataContext has been replaced with something other than a TestViewModel.
        /// </summary>
        public TestViewModel ViewModel { get { return DataContext as TestViewModel; } }

        public class TestViewModel : ViewModel
        {
        }
      }
    }

    class EditSettingsOptionsDialogPage : OptionsDialogPage
    {
      Eto.Forms.Control m_host;
      Image m_page_image;
      /// <summary>
      /// Loaded from embedded resources on the first request and cached after that.
      /// </summary>
      public override Image PageImage { get { return m_page_image ?? (m_page_image = GetImage("advanced_settings.png")); } }

      public EditSettingsOptionsDialogPage()
        : base(Localization.LocalizeString("Advanced", 26))
      {
      }

      public override bool OnActivate(bool active)
      {
        // Needs PageControl to have run first, because m_host is only created there. Returns true
        // when the host has no EditOptionsViewModel; otherwise the view model decides.
        var vm = m_host.DataContext as ViewModels.EditOptionsViewModel;
        return vm == null || vm.OnActivate(active);
      }

      public override object PageControl
      {
        get
        {
          return m_host ?? (m_host = new UI.EditOptionsPanel{DataContext = new ViewModels.EditOptionsViewModel()});
        }
      }

      public override void OnHelp()
      {
        RhinoHelp.Show("Options/Advanced.htm");
      }
    }

    /// <summary>
    /// The native callback passes a pointer to a native string buffer to fill, plus the coordinates
    /// for the dialog anchor.
    /// </summary>
    internal delegate bool GetTextFieldCallback(IntPtr blockName, int x, int y);

    /// <summary>
    /// A shared, initially empty list; being static, its contents last for the whole session
    /// regardless of which panel or document uses it.
    /// </summary>
    public static List<UI.UserStringItem> UserTextClipboard { get; set; } = new List<UI.UserStringItem>();
    /// <summary>
    /// Held in a static field so the delegate instance handed to native code in OnLoad stays
    /// referenced.
    /// </summary>
    internal static GetTextFieldCallback GetTextFieldHook = OnGetTextFieldHook;

    protected static bool OnGetTextFieldHook(System.IntPtr blockName, int x, int y)
    {
      System.Drawing.Point location = new System.Drawing.Point(x, y);
      var formattedString = GetTextField(location);
      // Writes the dialog result into the native buffer even when it is empty, and returns true
      // only when the text has non-whitespace content.
      Rhino.Runtime.InteropWrappers.StringWrapper.SetStringOnPointer(blockName, formattedString);
      return !string.IsNullOrWhiteSpace(formattedString);
    }

    protected static string GetTextField(System.Drawing.Point location)
    {
      // Builds the view model against whichever document is active when the hook fires.
      var viewModel = new TextFieldViewModel(RhinoDoc.ActiveDoc);

      Eto.Drawing.Point? anchor = null;
      // A value of -1 in either coordinate means no anchor, so the dialog picks its own position.
      // For example, (-1, 200) gives no anchor.
      if (location.X != -1 && location.Y != -1)
      {
        anchor = new Eto.Drawing.Point(location.X, location.Y);
      }

      var dlg = Rhino.UI.Controls.TextFieldPanel.CreateDialog(viewModel, anchor);

      // Stays empty when the dialog returns anything other than Success.
      string result = System.String.Empty;
      var res = dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);

      if (res == Rhino.Commands.Result.Success)
      {
        result = viewModel.CalculateFinalFormatString();
      }

      return result;
    }

  }
}
