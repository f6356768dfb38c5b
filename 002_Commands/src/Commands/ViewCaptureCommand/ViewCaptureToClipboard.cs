/*
 * Captures a Rhino view to a bitmap and places it on the clipboard as an image. RunCommand gathers
 * the views with the active one first and loads a ViewCaptureProperties model from the command
 * settings, sometimes filling its size from the active viewport. RunInteractive (a dialog) or
 * RunScript (command-line options) then edits the model by ref. On Success the model's size is
 * converted to pixels, ViewCapture renders the view chosen by the model's ViewIndex, and the model
 * is saved back to settings. Any other result returns before capture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Forms;
using Size = Eto.Drawing.Size;

namespace Commands.Commands.ViewCaptureCommand
{
  [CommandStyle(Style.Transparent)]
  public class ViewCaptureToClipboard : Rhino.Commands.Command
  {
    /// <summary>
    /// This per-instance flag makes the viewport size apply to a scripted run only the first time
    /// this instance runs scripted, unless the resolution source is ViewportSize.
    /// </summary>
    private bool scripted_res_set;

    public override string EnglishName => LOC.COMMANDNAME("ViewCaptureToClipboard");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var rhinoView = doc.Views.ActiveView;
      // The command fails when there is no active view or that view has no active viewport,
      // because the viewport's size is read below.
      if (rhinoView?.ActiveViewport == null) return Result.Failure;

      var views = new List<RhinoView>();
      // Views without an active viewport are skipped, and the active view goes to index 0; this
      // same array is given to the model and indexed by its ViewIndex.
      foreach (var view in doc.Views.GetViewList(true, true))
      {
        if (view.ActiveViewport == null) continue;

        if (view.Equals(rhinoView))
          views.Insert(0, view);
        else
          views.Add(view);
      }

      var model = ViewCaptureProperties.FromSettings(Settings, views.ToArray());

      var realtimeDisplayId = doc.Views.ActiveView.DisplayPipeline.DisplayPipelineAttributes.RealtimeDisplayId;
      // A non-empty realtime display id marks a realtime display mode. For that mode the
      // transparent flag starts from the document render settings and is written back to them
      // after a successful run.
      var capturingRealtimeDisplayMode = realtimeDisplayId != Guid.Empty;
      if (capturingRealtimeDisplayMode)
        model.Transparent = doc.RenderSettings.TransparentBackground;

      // The clipboard copy is set to PNG whatever extension the settings held.
      model.Extension = "png";
      // The size is taken from the active viewport when the resolution follows it, and also on the
      // first scripted run of this instance, so the command-line values start from the viewport.
      if (model.ResolutionSource == Resolutions.ViewportSize || (mode == RunMode.Scripted && !scripted_res_set))
      {
        if (mode == RunMode.Scripted) scripted_res_set = true;
        // Non-pixel units divide the pixel size by Dpi; a Dpi of 0 or less leaves Width and Height
        // as loaded.
        if (model.Unit != SizeUnit.Pixels)
        {
          switch (model.Unit)
          {
            case SizeUnit.Inches:
              if (model.Dpi > 0)
              {
                // Dividing pixels by dots per inch gives inches, so 600 px at 300 dpi gives 2.
                model.Height = rhinoView.ActiveViewport.Size.Height / model.Dpi;
                model.Width = rhinoView.ActiveViewport.Size.Width / model.Dpi;
              }
              break;

            case SizeUnit.Millimeters:
              if (model.Dpi > 0)
              {
                // Uses 25.4 millimetres per inch; 600 px at 300 dpi gives 50.8.
                model.Height = 25.4 * (rhinoView.ActiveViewport.Size.Height / model.Dpi);
                model.Width = 25.4 * (rhinoView.ActiveViewport.Size.Width / model.Dpi);
              }
              break;

            case SizeUnit.Centimeters:
              if (model.Dpi > 0)
              {
                // Uses 2.54 centimetres per inch; 600 px at 300 dpi gives 5.08.
                model.Height = 2.54 * (rhinoView.ActiveViewport.Size.Height / model.Dpi);
                model.Width = 2.54 * (rhinoView.ActiveViewport.Size.Width / model.Dpi);
              }
              break;
          }
        }
        else
        {
          // In pixel units the viewport size is copied unchanged.
          model.Width = rhinoView.ActiveViewport.Size.Width;
          model.Height = rhinoView.ActiveViewport.Size.Height;
        }
      }

      // Both editors change the model through ref, and any result other than Success returns
      // before the capture and the settings save.
      var rc = mode == RunMode.Scripted ? RunScript(ref model) : RunInteractive(ref model);
      if (rc != Result.Success) return rc;

      if (capturingRealtimeDisplayMode)
        doc.RenderSettings.TransparentBackground = model.Transparent;
      // This call is paired with the false call placed right after CaptureToBitmap.
      UnsafeNativeMethods.RHC_RegisterAutosaveForTiledCapture(true);

      // The capture size comes from ConvertToPixels rather than from Width and Height directly,
      // because those may be held in inches, millimetres or centimetres.
      var size = model.ConvertToPixels();
      var capture = new ViewCapture
      {
        Width = size.Width,
        Height = size.Height,
        ScaleScreenItems = model.ScaleDpi,
        DrawAxes = model.DrawAxes,
        DrawGrid = model.DrawGrid,
        DrawGridAxes = model.DrawGridAxes,
        TransparentBackground = model.Transparent,
        Preview = false,
        RealtimeRenderPasses = model.Passes
      };

      // Create Bitmap
      System.Drawing.Bitmap image = capture.CaptureToBitmap(views[model.ViewIndex]);

      UnsafeNativeMethods.RHC_RegisterAutosaveForTiledCapture(false);

      // Copy to Clipboard
      var clipboard = new Clipboard
      {
        Image = image.ToEto()
      };

      // Settings are saved only after a capture, so a cancelled edit leaves the stored settings
      // unchanged.
      model.SaveToSettings(Settings);

      return Result.Success;
    }

    /// <summary>
    /// The model is the dialog's DataContext, and Result starts as Nothing. RunCommand goes on to
    /// capture only when the dialog returns Success.
    /// </summary>
    static Result RunInteractive(ref ViewCaptureProperties model)
    {
      model.Update = true;
      var dlg = new CommandDialog
      {
        Title = Localization.LocalizeString("View Capture Settings", 639),
        Resizable = true,
        DataContext = model,
        Content = new ViewCapturePanel(),
        ClientSize = new Size(380, 580),
        MinimumSize = new Size(340, 560),
        Result = Result.Nothing,
        ShowHelpButton = true
      };

      dlg.HelpButtonClick += WinOnHelpButtonClick;
        
      return dlg.ShowModal(RhinoEtoApp.MainWindow);
    }

    static void WinOnHelpButtonClick(object sender, EventArgs eventArgs)
    {
      RhinoHelp.Show("commands/viewcapturetoclipboard.htm");
    }

    /// <summary>
    /// Shows one prompt per option change and ends when the user presses Enter, where rc stays
    /// Success and the capture proceeds, or cancels, where the non-Success result is returned.
    /// </summary>
    static Result RunScript(ref ViewCaptureProperties model)
    {
      var rc = Result.Success;
      var localizedUnits = ViewCaptureProperties.localized_units;
      var getScale = new GetString();

      getScale.SetCommandPrompt(Localization.LocalizeString("Press enter to capture", 499));
      getScale.AcceptNothing(true);

      while (rc == Result.Success)
      {
        // Every option is rebuilt from the model each round, because Unit decides whether Scale or
        // Dpi is offered and the options must show the latest values.
        getScale.ClearCommandOptions();
        int unitOptionsIndex = getScale.AddOptionList(Localization.LocalizeCommandOptionName("Unit",1121), localizedUnits, (int)model.Unit);
        // Width and Height are offered truncated to whole numbers, with a lower limit of 1.
        var wOption = new OptionDouble((int)model.Width, true, 1);
        int changeWidthOptionIndex = getScale.AddOptionDouble(Localization.LocalizeCommandOptionName("Width",918), ref wOption);
        var hOption = new OptionDouble((int)model.Height, true, 1);
        int changeHeightOptionIndex = getScale.AddOptionDouble(Localization.LocalizeCommandOptionName("Height",919), ref hOption);
        var scaleOption = new OptionDouble(model.ResolutionScale);
        var dpiOption = new OptionDouble(model.Dpi, true, 1);
        // Whichever of Scale or Dpi is not added keeps its index at -1.
        int changeScaleOptionIndex = -1, changeDpiOptionIndex=-1;
        if(model.Unit == SizeUnit.Pixels)
          changeScaleOptionIndex = getScale.AddOptionDouble(Localization.LocalizeCommandOptionName("Scale",1122), ref scaleOption);
        else
          changeDpiOptionIndex = getScale.AddOptionDouble(Localization.LocalizeCommandOptionName("Dpi",1123), ref dpiOption);

        var lockAspectRatioToggle = new OptionToggle(model.LockAspectRatio, Localization.LocalizeCommandOptionValue("No",967), Localization.LocalizeCommandOptionValue("Yes",968));
        int lockAspectRatioOptionIndex = getScale.AddOptionToggle(Localization.LocalizeCommandOptionName("LockApectRatio",916), ref lockAspectRatioToggle);

        var drawGridToggle = new OptionToggle(model.DrawGrid, Localization.LocalizeCommandOptionValue("No",926), Localization.LocalizeCommandOptionValue("Yes",927));
        int drawGridOptionIndex = getScale.AddOptionToggle(Localization.LocalizeCommandOptionName("DrawGrid",921), ref drawGridToggle);

        var drawAxesToggle = new OptionToggle(model.DrawAxes, Localization.LocalizeCommandOptionValue("No",928), Localization.LocalizeCommandOptionValue("Yes",929));
        int drawAxesOptionIndex = getScale.AddOptionToggle(Localization.LocalizeCommandOptionName("DrawWorldAxes",922), ref drawAxesToggle);

        var drawGridAxesToggle = new OptionToggle(model.DrawGridAxes, Localization.LocalizeCommandOptionValue("No",930), Localization.LocalizeCommandOptionValue("Yes",931));
        int drawGridAxesOptionIndex = getScale.AddOptionToggle(Localization.LocalizeCommandOptionName("DrawCPlaneAxes",923), ref drawGridAxesToggle);

        var scaleDrawingToggle = new OptionToggle(model.ScaleDpi, Localization.LocalizeCommandOptionValue("No",958), Localization.LocalizeCommandOptionValue("Yes",959));
        int scaleDrawingOptionIndex = getScale.AddOptionToggle(Localization.LocalizeCommandOptionName("ScaleDrawing",920), ref scaleDrawingToggle);

        var transparentToggle = new OptionToggle(model.Transparent, Localization.LocalizeCommandOptionValue("No",932), Localization.LocalizeCommandOptionValue("Yes",933));
        int transparentOptionIndex = getScale.AddOptionToggle(Localization.LocalizeCommandOptionName("TransparentBackground",925), ref transparentToggle);

        var passesOption = new OptionInteger(model.Passes, true, 1);
        int passesOptionIndex = getScale.AddOptionInteger(Localization.LocalizeCommandOptionName("NumberOfPasses",1124), ref passesOption);

        var res = getScale.Get();
        rc = getScale.CommandResult();
        // Enter, a cancel or any non-option result ends the loop; for Enter, rc holds Success.
        if (rc != Result.Success || res != GetResult.Option || getScale.Option() == null)
        {
          break;
        }

        if (unitOptionsIndex == getScale.Option().Index)
        {
          // The chosen list position is cast straight to SizeUnit, and the current index comes
          // from (int)model.Unit, so localized_units must list the units in the enum's order.
          model.Unit = (SizeUnit) getScale.Option().CurrentListOptionIndex;
        }
        else if (lockAspectRatioOptionIndex == getScale.Option().Index)
        {
          model.LockAspectRatio = lockAspectRatioToggle.CurrentValue;
        }
        else if (changeWidthOptionIndex == getScale.Option().Index)
        {
          // Typing a width or height switches the resolution source to Custom, so a later
          // interactive run does not overwrite it with the viewport size.
          model.ResolutionSource = Resolutions.Custom;
          // With the ratio locked, height follows the new width: 800 by 600 with a new width of
          // 400 gives ar 0.75 and a height of 300. A width of 0 skips the ratio so there is no
          // division by zero.
          if (model.LockAspectRatio && model.Width > 0)
          {
            double ar = model.Height / model.Width;
            model.Width = wOption.CurrentValue;
            model.Height = ar * model.Width;
          }
          else
          {
            model.Width = wOption.CurrentValue;
          }
        }
        else if (changeHeightOptionIndex == getScale.Option().Index)
        {
          model.ResolutionSource = Resolutions.Custom;
          // The mirror case: 800 by 600 with a new height of 300 gives ar of about 1.333 and a
          // width of 400.
          if (model.LockAspectRatio && model.Height > 0)
          {
            double ar = model.Width / model.Height;
            model.Height = hOption.CurrentValue;
            model.Width = ar * model.Height;
          }
          else
          {
            model.Height = hOption.CurrentValue;
          }

          // After a height change in pixel units, both sides are cut to whole numbers.
          if (model.Unit == SizeUnit.Pixels)
          {
            model.Width = (int) model.Width;
            model.Height = (int) model.Height;
          }
        }
        else if (drawGridOptionIndex == getScale.Option().Index)
        {
          model.DrawGrid = drawGridToggle.CurrentValue;
        }
        else if (drawAxesOptionIndex == getScale.Option().Index)
        {
          model.DrawAxes = drawAxesToggle.CurrentValue;
        }
        else if (drawGridAxesOptionIndex == getScale.Option().Index)
        {
          model.DrawGridAxes = drawGridAxesToggle.CurrentValue;
        }
        else if (scaleDrawingOptionIndex == getScale.Option().Index)
        {
          model.ScaleDpi = scaleDrawingToggle.CurrentValue;
        }
        else if (transparentOptionIndex == getScale.Option().Index)
        {
          model.Transparent = transparentToggle.CurrentValue;
        }
        else if (changeScaleOptionIndex == getScale.Option().Index)
        {
          // Scale is offered only in pixel units and Dpi only in the other units, so at most one
          // of these two branches can match.
          model.ResolutionScale = scaleOption.CurrentValue;
        }
        else if (changeDpiOptionIndex == getScale.Option().Index)
        {
          model.Dpi = dpiOption.CurrentValue;
        }
        else if (passesOptionIndex == getScale.Option().Index)
        {
          model.Passes = passesOption.CurrentValue;
        }
      }
      return rc;
    }
  }
}
