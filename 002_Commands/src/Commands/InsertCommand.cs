/*
 * Runs the Insert command from three entry points: the command line, a file dropped on Rhino, and
 * the static helpers called by the hidden InsertFile and InsertBlock commands. Every path ends in
 * RunCommandHelper on the single instance kept in g_the_insert_command. RunCommandHelper builds a
 * view model from the saved settings and the shared g_default_command_options. It shows the dialog
 * in interactive mode, then hands the resulting arguments to the native insert command. After that
 * run it writes the choices back to the settings.
 */
#pragma warning disable CA1712
#pragma warning disable 1591

using System;
using System.Text;

using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Runtime;
using Rhino.UI.Forms;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;

using Rhino.UI.ViewModels;
using Commands.ViewModels;
using Commands.UI;
using Rhino.Runtime.InteropWrappers;

namespace Commands.Commands
{
  public class InsertCommand : Command
  {
    public InsertCommand()
    {
      // The static entry points have no instance of their own, so they reach RunCommandHelper
      // through this reference; until a constructor has run, the drop path returns Failure.
      g_the_insert_command = this;
    }

    static InsertCommand g_the_insert_command;
    private static readonly InsertInstanceCommandOptions g_default_command_options = new InsertInstanceCommandOptions();


    /// <summary>
    /// Used to set the arguments of the InsertCommand for a file
    /// dropped on Rhino and then run it.
    /// </summary>
    protected static int OnDropFileOnRhino(uint documentId, IntPtr constPointerFileName)
    {
      if (g_the_insert_command is null)
        return (int)Result.Failure;

      // The native side identifies the document by its runtime serial number, so an unknown or
      // closed document resolves to null and the drop fails.
      RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(documentId);
      if (doc is null)
        return (int)Result.Failure;

      return (int)PrivateInsertFile(doc, StringHolder.GetString(constPointerFileName), true);
    }

    internal delegate int DropFileOnRhinoCallback(uint documentId, IntPtr constPointerFileName);
    /// <summary>
    /// Keeping the callback in a static field gives a delegate instance with the native signature
    /// that stays reachable for the life of the type.
    /// </summary>
    internal static DropFileOnRhinoCallback DropFileOnRhino = OnDropFileOnRhino;

    internal static Result InsertFileCommand(RhinoDoc doc)
    {
      if (null == doc)
        return Result.Failure;

      string filename = RhinoGet.GetFileName(GetFileNameMode.OpenFileIndependent, string.Empty,
        LOC.STR("Select File to Insert", Assembly), RhinoEtoApp.MainWindow);

      // A null, empty or whitespace-only name from the file dialog is treated as a cancel rather
      // than a failure.
      if (!String.IsNullOrWhiteSpace(filename))
        return PrivateInsertFile(doc, filename, false);

      return Result.Cancel; // user canceled
    }

    internal static Result InsertBlockCommand(RhinoDoc doc, string blockName)
    {
      if (null == doc)
        return Result.Failure;
      InstanceDefinition idef = doc.InstanceDefinitions.Find(blockName);
      if (null == idef)
      {
        RhinoApp.WriteLine(String.Format(LOC.STR("Unable to insert block {0}, it not does not exist in the current model", Assembly), blockName));
        return Result.Failure;
      }
      // The found definition's own name and id are stored in the static defaults before the
      // interactive run.
      IntsertCommandDefaults.BlockName = idef.Name;
      IntsertCommandDefaults.BlockId = idef.Id;
      return g_the_insert_command.RunCommandHelper(doc, RunMode.Interactive, null);
    }

    static System.Reflection.Assembly Assembly => typeof(InsertCommand).Assembly;

    /// <summary>
    /// Used for InsertFile and DropFile.
    /// </summary>
    static private Result PrivateInsertFile(RhinoDoc doc, string fileName, bool dropping)
    {
      try
      {
        if (doc is null)
          return Result.Failure;

        if (String.IsNullOrWhiteSpace(fileName) || !System.IO.File.Exists(fileName))
          return Result.Failure;

        // Compares the open model's path with the chosen file, ignoring case, so a model cannot be
        // inserted into itself; the caption tells a drop apart from a menu insert.
        if (0 == String.Compare(doc.Path, fileName, StringComparison.InvariantCultureIgnoreCase))
        {
          string msg = Localization.LocalizeString("You can not insert a model into itself", Assembly, 1);
          string caption = dropping ? Localization.LocalizeString("Dropping File For Open Error", Assembly, 2) : LOC.STR("File Insert Error", Assembly);
          Dialogs.ShowMessage(msg, caption, ShowMessageButton.OK, ShowMessageIcon.Warning);
          return Result.Failure;
        }

        return g_the_insert_command.RunCommandHelper(doc, RunMode.Interactive, fileName);
      }
      catch(Exception ex)
      {
        // Any exception is reported and falls through to the Failure return below instead of
        // propagating to the caller.
        HostUtils.ExceptionReport(ex);
      }

      return Result.Failure;
    }

    public override string EnglishName => LOC.COMMANDNAME("Insert");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      return RunCommandHelper(doc, mode, null);    
    }

    Result RunCommandHelper(RhinoDoc doc, RunMode mode, string fileDroppedOnRhino)
    {
      IntsertCommandDefaults cmd_defaults = GetDefaults();
      // A non-blank file name means the call came from a drop or from InsertFile; a null name
      // means a plain run or an InsertBlock run.
      bool dropping = !String.IsNullOrWhiteSpace(fileDroppedOnRhino);
      g_default_command_options.DroppingFileOnRhino = dropping;
      if (dropping)
        g_default_command_options.SourceArchive = fileDroppedOnRhino;

      InsertCommandViewModel model = new InsertCommandViewModel(doc, g_default_command_options, cmd_defaults, dropping);
      model.CommandOptions.BlockDescription = null;
      model.CommandOptions.UrlDescription = null;
      model.CommandOptions.Url = null;
      // The shared options only overwrite SourceArchive when dropping, so the model's copy is
      // cleared here to keep an earlier drop's file from reaching a plain run; the URL and block
      // description are cleared for the same reason.
      model.CommandOptions.SourceArchive = dropping ? g_default_command_options.SourceArchive : null;

      // Scripted runs skip the dialog and go straight to building arguments from the defaults.
      Result rc = (mode == RunMode.Interactive) ? RunInteractive(model) : Result.Success;
      if (rc == Result.Success)
      {
        using (var args = model.ToInsertCommandArguments())
        {
          rc = RunRhinoInsertCommand(args, mode == RunMode.Interactive);
          // Defaults are saved after the native run whatever its result, and the using block
          // disposes the arguments only after both calls.
          SetDefaults(args);
        }
      }

      return rc;
    }

    Result RunInteractive(InsertCommandViewModel model)
    {
      if (model.DroppingFileOnRhino)
      {
        // A null result from the drop handling means the user backed out, which ends the command
        // as Cancel without showing the main dialog.
        InsertInstanceOptions options = model.DoFileDropped(model.SourceArchive);
        if (options is null)
          return Result.Cancel;
        model.Url = options.Url;
        model.UrlDescription = options.UrlDescription;
        model.BlockName = options.BlockName;
        model.BlockDescription = options.BlockDescription;
        model.UpdateType = options.UpdateType;
        model.LayerStyle = options.LayerStyle;
        model.SkipNestedLinkedDefinitions = options.SkipNestedLinkedDefinitions;
      }

      CommandDialog dialog = new CommandDialog
      {
        Title = Localization.LocalizeString("Insert", 35),
        MinimumSize = new Eto.Drawing.Size(400, 475),
        Resizable = true,
        DataContext = model,
        Content = new InsertPanel(model.PreviewDisplayMode, model.PreviewProjection, model.Document.DistanceDisplayPrecision)
      };

      // The dialog's own result decides whether RunCommandHelper goes on to run the insert.
      return dialog.ShowModal(RhinoEtoApp.MainWindow);
    }

    IntsertCommandDefaults GetDefaults()
    {
      IntsertCommandDefaults def = new IntsertCommandDefaults();
      // Each stored integer is only accepted if it falls inside the enum's valid values; for
      // example an unset key returning Int32.MaxValue fails the check and InsertAs keeps its Block
      // default.
      int insert_as = Settings.GetInteger("InsertAs", (int)def.InsertAs);
      // Internal save only stores in integer. BY default the internal save stores Int32.MaxValue if no int is stored in the settings bag.
      if (insert_as >= (int)(InsertCommandArguments.InsertAsMode.Block) && insert_as <= (int)(InsertCommandArguments.InsertAsMode.Objects)) 
        def.InsertAs = (InsertCommandArguments.InsertAsMode)insert_as;

      // Update type values are checked one by one, so any integer other than Static,
      // LinkedAndEmbedded or Linked leaves the Static default in place.
      int update_type = Settings.GetInteger("UpdateType", (int)def.UpdateType);
      // Internal save only stores in integer. BY default the internal save stores Int32.MaxValue if no int is stored in the settings bag.
      if (update_type == (int)InstanceDefinitionUpdateType.Static ||
          update_type == (int)InstanceDefinitionUpdateType.LinkedAndEmbedded ||
          update_type == (int)InstanceDefinitionUpdateType.Linked)
        def.UpdateType = (InstanceDefinitionUpdateType)update_type;


      int layer_style = Settings.GetInteger("LayerStyle", (int)def.LayerStyle);
      // Internal save only stores in integer. BY default the internal save stores Int32.MaxValue if no int is stored in the settings bag.
      if (layer_style >= (int)(InstanceDefinitionLayerStyle.None) && layer_style <= (int)(InstanceDefinitionLayerStyle.Reference))
        def.LayerStyle = (InstanceDefinitionLayerStyle)layer_style;

      def.SkipNestedLinkedDefinitions = Settings.GetBool("SkipNestedLinkedDefinitions", def.SkipNestedLinkedDefinitions);

      return def;
    }

    void SetDefaults(InsertCommandArguments defaults)
    {
      // Save last used insert as mode default
      Settings.SetInteger("InsertAs", (int)defaults.InsertAs);
      IntsertCommandDefaults.BlockId = defaults.BlockId;
      IntsertCommandDefaults.BlockName = defaults.BlockName;

      // Only a Block insert from a source archive saves the block options; inserting as another
      // mode stores InsertAs and the block name and id but leaves UpdateType, LayerStyle and
      // SkipNestedLinkedDefinitions as they were.
      if (defaults.InsertAs != InsertCommandArguments.InsertAsMode.Block ||
          !defaults.InsertSourceArchive)
          return;

      Settings.SetInteger("UpdateType", (int)defaults.UpdateType);

      // The layer style is saved only for Linked definitions, so a Static or LinkedAndEmbedded
      // insert keeps the last linked choice.
      if (defaults.UpdateType == InstanceDefinitionUpdateType.Linked)
        Settings.SetInteger("LayerStyle", (int)defaults.LayerStyle);

      Settings.SetBool("SkipNestedLinkedDefinitions", defaults.SkipNestedLinkedDefinitions);
    }

    /// <summary>
    /// The unsafe version of RunRhinoInsertCommand. Sends an InsertCommandarguments
    /// to the native side and runs the command.
    /// </summary>
    static Result RunRhinoInsertCommand(InsertCommandArguments args, bool interactive)
    {
      IntPtr ptr = args.NonConstPointer;
      int rc = UnsafeNativeMethods.CRhinoInsertCommand_Run(ptr, interactive);
      var result = (Result)rc;
      // Native codes are mapped back to Result; anything outside Success through
      // CancelModelessDialog, other than ExitRhino, becomes Failure, so a returned -1 reports
      // Failure.
      return (result >= Result.Success && result <= Result.CancelModelessDialog) || (result == Result.ExitRhino) ? result : Result.Failure;
    }
  }

}
