/*
 * Captures a Rhino view to an image file. RunCommand gathers the usable views with the active one
 * first and loads a settings model from the command's saved settings. It may size that model from
 * the viewport, then collects options through a dialog or a scripted prompt and settles on a file
 * name. It then renders a bitmap with ViewCapture, saves it in the format picked by the file
 * extension, and writes the model back to settings. The static g_file_name carries the last chosen
 * file between runs as the dialog's default.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Forms;

namespace Commands.Commands.ViewCaptureCommand
{
  [CommandStyle(Style.ScriptRunner)]
  public class ViewCaptureCommand : Command
  {
    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("ViewCaptureToFile"); }
    }

    /// <summary>
    /// Set by the first scripted run of this command instance; later scripted runs keep the stored
    /// width and height unless ResolutionSource is ViewportSize.
    /// </summary>
    private bool scripted_res_set;

    /// <summary>
    /// Fails at once when there is no active view or viewport. A Success from the options step
    /// still leads to Failure when no file name results, the capture returns null, or saving
    /// throws; settings are saved only after a successful write.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var view = doc.Views.ActiveView;

      if (view?.ActiveViewport == null)
        return Result.Failure;
    
      // Views whose ActiveViewport is null are skipped, and the active view is put at index 0.
      // model.ViewIndex later indexes this list, so the order must match what the model was built
      // from.
      var all_views = new List<RhinoView>();

      foreach (var view_to_add in doc.Views.GetViewList(true, true))
      {
        if (view_to_add.ActiveViewport == null)
          continue;

        if (view_to_add.Equals(view))
          all_views.Insert(0, view_to_add);
        else
          all_views.Add(view_to_add);
      }

      var model = ViewCaptureProperties.FromSettings(Settings, all_views.ToArray());
      var display_pipeline_attrs = doc.Views.ActiveView.DisplayPipeline.DisplayPipelineAttributes;
      // A realtime display is recognised by a non-empty RealtimeDisplayId. Its transparency is
      // taken from the document's render settings here and written back to them before the
      // capture.
      bool is_realtime_display = display_pipeline_attrs.RealtimeDisplayId != Guid.Empty;
      if (is_realtime_display)
        model.Transparent = doc.RenderSettings.TransparentBackground;

      // The size is taken from the viewport when the model asks for it, or on the first scripted
      // run so the prompt starts from a real size.
      if (model.ResolutionSource == Resolutions.ViewportSize || (mode == RunMode.Scripted && !scripted_res_set))
      {
        if (mode == RunMode.Scripted)
          scripted_res_set = true;

        if (model.Unit != SizeUnit.Pixels)
        {
          switch (model.Unit)
          {
            case SizeUnit.Inches:
              // Dividing pixels by dpi gives inches, for example 1920 px at 96 dpi gives 20
              // inches. With Dpi zero or negative, the loaded width and height are left unchanged.
              if (model.Dpi > 0)
              {
                model.Height = view.ActiveViewport.Size.Height / model.Dpi;
                model.Width = view.ActiveViewport.Size.Width / model.Dpi;
              }
              break;
            case SizeUnit.Millimeters:
              if (model.Dpi > 0)
              {
                // Converts the inch value to millimetres using a factor of 25.4. For example, 960
                // px at 96 dpi gives 254 mm.
                model.Height = (25.4) * (view.ActiveViewport.Size.Height / model.Dpi);
                model.Width = (25.4) * (view.ActiveViewport.Size.Width / model.Dpi);
              }
              break;
            case SizeUnit.Centimeters:
              if (model.Dpi > 0)
              {
                // Converts the inch value to centimetres using a factor of 2.54. For example, 960
                // px at 96 dpi gives 25.4 cm.
                model.Height = (2.54) * (view.ActiveViewport.Size.Height / model.Dpi);
                model.Width = (2.54) * (view.ActiveViewport.Size.Width / model.Dpi);
              }
              break;
          }
        }
        else
        {
          // In pixels the viewport size is copied as is.
          model.Width = view.ActiveViewport.Size.Width;
          model.Height = view.ActiveViewport.Size.Height;
        }
      }

      var extension = model.Extension;
      string fileName = null;
      string filter = GetFilterString(extension);
      // The scripted path may set fileName and extension. The interactive path only edits the
      // model, and its file is asked for afterwards.
      Result rc = (mode == RunMode.Scripted)
        ? RunScript(ref model, ref fileName, ref extension, filter)
        : RunInteractive(ref model);

      if (rc != Result.Success)
        return rc;

      // A transparent capture is forced to PNG. In scripted mode the file name is already chosen,
      // so this only changes the filter and the extension stored back into settings.
      if (model.Transparent)
      {
        extension = "png";
        filter = GetFilterString(extension);
      }

      if (mode == RunMode.Interactive)
      {
        // Shows the save dialog. On success, extension becomes that of the chosen file.
        if (!GetCaptureFile(out fileName, ref extension, filter))
          return Result.Failure;
      }

      // Reached with null in scripted mode when the prompt loop ended on an input that set no
      // name.
      if (fileName == null)
      {
        RhinoApp.Write(Localization.LocalizeString("Failed: no file name was supplied\n", 500));
        return Result.Failure;
      }

      if (!Directory.Exists(Path.GetDirectoryName(fileName)))
      {
        // Takes the folder of the file name and tries to create it. A failure is only reported,
        // and the command goes on to the capture.
        var d = Path.GetDirectoryName(fileName);
        if (d != null)
        {
          try
          {
            Directory.CreateDirectory(d);
          }
          catch (Exception ex)
          {
            RhinoApp.WriteLine(ex.Message);
            RhinoApp.WriteLine(Localization.LocalizeString(
              "Unable to create directory named \"" + d + "\"", 170));
          }
        }
      }

      try
      {
        string path = Path.GetDirectoryName(fileName);
        path = Directory.Exists(path) ? path : null;
      }
      catch
      {
        RhinoApp.Write(Localization.LocalizeString("Failed: cannot write to {0}\n", 915), fileName);
      }

      // Pushes the chosen transparency into the document's render settings before rendering, so a
      // realtime display draws with it.
      if (is_realtime_display)
        doc.RenderSettings.TransparentBackground = model.Transparent;

      // Turned on only around the capture call and turned off right after it.
      UnsafeNativeMethods.RHC_RegisterAutosaveForTiledCapture(true);
      // Width and Height stay in the model's chosen unit, as the settings keep them. ViewCapture
      // takes the size in pixels, as integers.
      var wh = model.ConvertToPixels();

      ViewCapture captureSettings = new ViewCapture()
      {
        Width = wh.Width,
        Height = wh.Height,
        ScaleScreenItems = false,
        DrawAxes = model.DrawAxes,
        DrawGrid = model.DrawGrid,
        DrawGridAxes = model.DrawGridAxes,
        TransparentBackground = model.Transparent,
        RealtimeRenderPasses = model.Passes

      };

      // If CaptureToBitmap returns null, nothing is written, and the settings are not saved.
      var bitmap = captureSettings.CaptureToBitmap(all_views[model.ViewIndex]);
      UnsafeNativeMethods.RHC_RegisterAutosaveForTiledCapture(false);
      if (bitmap == null)
        return Result.Failure;
      try
      {
        // An unknown extension makes GetImageFormat throw. The catch below turns that into Failure
        // with no message, for example for ".gif".
        var format = GetImageFormat(fileName);
        // Without transparency, a bitmap whose pixel format value is above 24-bit RGB, such as a
        // 32-bit ARGB capture, is redrawn onto a 24-bit RGB bitmap. This drops the alpha channel
        // before saving.
        if (!model.Transparent && bitmap.PixelFormat > System.Drawing.Imaging.PixelFormat.Format24bppRgb)
        {
          using (System.Drawing.Bitmap newbit = new System.Drawing.Bitmap(bitmap.Width, bitmap.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
          {
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(newbit))
            {
              graphics.DrawImage(bitmap, new System.Drawing.PointF(0, 0));

              // JPEG goes through SaveJpeg to set an explicit quality, except on macOS, where the
              // default encoder is used.
              if (format.Equals(System.Drawing.Imaging.ImageFormat.Jpeg) && !HostUtils.RunningOnOSX)
               SaveJpeg(fileName, newbit);
              else
                newbit.Save(fileName, format);
            }
          }
        }
        else
          bitmap.Save(fileName, format);
      }
      catch
      {
        // A failed format lookup or save ends the command without saving the settings.
        return Result.Failure;
      }

      RhinoApp.Write(Localization.LocalizeString("Image successfully saved as {0}\n", 979), fileName);
      // Storing the final extension means the next run's filter list starts with this format.
      model.Extension = extension;
      model.SaveToSettings(Settings);

      return Result.Success;
    }

    /// <summary>
    /// Quality 99 is on the encoder's 0 to 100 scale. The null check skips saving when no bitmap is
    /// given.
    /// </summary>
    void SaveJpeg(string fileName, System.Drawing.Bitmap bitmap)
    {
      var encoder = GetEncoder(System.Drawing.Imaging.ImageFormat.Jpeg);
      var encoderQuality = System.Drawing.Imaging.Encoder.Quality;
      var encoderParameters = new System.Drawing.Imaging.EncoderParameters(1);
      encoderParameters.Param[0] = new System.Drawing.Imaging.EncoderParameter(encoderQuality, 99L);
      bitmap?.Save(fileName, encoder, encoderParameters);
    }

    /// <summary>
    /// Returns the first codec whose FormatID equals the format's Guid, or null when none matches.
    /// </summary>
    static System.Drawing.Imaging.ImageCodecInfo GetEncoder(System.Drawing.Imaging.ImageFormat format)
    {
      foreach (var codec in System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders())
      {
        if (codec.FormatID == format.Guid)
          return codec;
      }
      return null;
    }

    /// <summary>
    /// Matching ignores case under the invariant culture, so "Shot.JPEG" gives "jpeg" and then
    /// Jpeg. A blank name throws ArgumentNullException and any other extension throws a general
    /// Exception.
    /// </summary>
    static System.Drawing.Imaging.ImageFormat GetImageFormat(string fileName)
    {
      if (string.IsNullOrWhiteSpace(fileName)) throw new ArgumentNullException(nameof(fileName));

      switch (Path.GetExtension(fileName).TrimStart('.').ToLower(System.Globalization.CultureInfo.InvariantCulture))
      {
        case "png":
          return System.Drawing.Imaging.ImageFormat.Png;
        case "jpg":
        case "jpeg":
          return System.Drawing.Imaging.ImageFormat.Jpeg;
        case "bmp":
          return System.Drawing.Imaging.ImageFormat.Bmp;
        case "tiff":
        case "tif":
          return System.Drawing.Imaging.ImageFormat.Tiff;
      }

      throw new Exception(Localization.LocalizeString("Invalid bitmap file extension", 917));
    }

    /// <summary>
    /// Moves the first filter containing the extension to the front so the dialog offers it first.
    /// For "jpg" the result is "JPEG (*.jpg,*.jpeg)|*.jpg;*.jpeg|PNG (*.png)|*.png|Windows Bitmap
    /// (*.bmp)|*.bmp||". An extension matching none, such as "tif", leaves the order as written.
    /// </summary>
    private static string GetFilterString(string defaultExtension)
    {
      var filters = new List<string>() {
        "PNG (*.png)|*.png",
        "JPEG (*.jpg,*.jpeg)|*.jpg;*.jpeg",
        "Windows Bitmap (*.bmp)|*.bmp"
      };

      for (int i = 0; i < filters.Count; i++)
      {
        if (filters[i].Contains(defaultExtension))
        {
          var tmp = filters[i];
          filters.RemoveAt(i);
          filters.Insert(0, tmp);
          break;
        }
      }

      // ReSharper disable once UseStringInterpolation
      var filterStr = filters.Aggregate(string.Empty, (current, ext) => current + ext + "|");
      // The list ends with a double bar, one from the last Aggregate step and one added here.
      filterStr += "|";
      return filterStr;
    }

    /// <summary>
    /// Shared by every instance for the lifetime of the process and updated only when a file is
    /// actually chosen.
    /// </summary>
    static string g_file_name;
    
    private static bool GetCaptureFile(out string fileName, ref string extension, string filterStr)
    {
      // A cancelled dialog returns null, which is turned into an empty string and so into a false
      // result.
      fileName = RhinoGet.GetFileName(
        GetFileNameMode.SaveImage, g_file_name,
        Localization.LocalizeString("View Capture File", 641), null,
        RhinoGet.BitmapFileTypes.bmp | RhinoGet.BitmapFileTypes.jpg | RhinoGet.BitmapFileTypes.png | RhinoGet.BitmapFileTypes.tif) ?? string.Empty;

      if (string.IsNullOrWhiteSpace(fileName))
        return false;

      g_file_name = fileName;
      // The extension is stored without its dot, matching the form GetFilterString and RunScript
      // use.
      extension = Path.GetExtension(fileName).TrimStart('.');

      return true;
    }

    /// <summary>
    /// Sets Update and shows the settings panel bound to the model. The dialog starts with
    /// Result.Nothing, so unless something sets another result, RunCommand returns that and
    /// captures nothing.
    /// </summary>
    private static Result RunInteractive(ref ViewCaptureProperties model)
    {
      model.Update = true;
      var dlg = new CommandDialog
      {
        Title = Localization.LocalizeString("View Capture Settings", 639),
        Resizable = true,
        DataContext = model,
        Content = new ViewCapturePanel(),
        ClientSize = new Eto.Drawing.Size(380, 580),
        MinimumSize = new Eto.Drawing.Size(340, 560),
        Result = Result.Nothing,
        ShowHelpButton = true
      };
      dlg.HelpButtonClick += WinOnHelpButtonClick;
      return dlg.ShowModal(RhinoEtoApp.MainWindow);
    }

    private static void WinOnHelpButtonClick(object sender, EventArgs eventArgs)
    {
      RhinoHelp.Show("commands/viewcapturetofile.htm");
    }

    /// <summary>
    /// Each pass rebuilds the options from the current model so changed values show in the prompt.
    /// The loop ends on Enter with a default name, a typed name, Browse, or a non-success command
    /// result. Any other input also ends it, with Success and possibly no file name.
    /// </summary>
    private static Result RunScript(ref ViewCaptureProperties model, ref string fileName, ref string extension, string filter)
    {
      if ( filter == null )
        throw new ArgumentNullException(nameof(filter));
      
      var rc = Result.Success;
      var unitOptions = ViewCaptureProperties.localized_units;

      GetString gs = new GetString();
      gs.SetCommandPrompt(Localization.LocalizeString("Save file name", 980));
      gs.AcceptNothing(true);
      while (rc == Result.Success)
      {
        gs.ClearCommandOptions();

        int iUnit = gs.AddOptionList(Localization.LocalizeCommandOptionName("Unit", 1121), unitOptions, (int)model.Unit);
        // Width and height have a lower limit of 0.01; dpi and passes below have a lower limit of
        // 1.
        OptionDouble optWidth = new OptionDouble(model.Width, true, 0.01);
        int iWidth = gs.AddOptionDouble(Localization.LocalizeCommandOptionName("Width", 918), ref optWidth);
        OptionDouble optHeight = new OptionDouble(model.Height, true, 0.01);
        int iHeight = gs.AddOptionDouble(Localization.LocalizeCommandOptionName("Height", 919), ref optHeight);
        OptionDouble optResolutionScale = new OptionDouble(model.ResolutionScale);
        OptionDouble optDpi = new OptionDouble(model.Dpi, true, 1);

        // Scale is offered only for pixels and Dpi only for other units. The option not added
        // keeps -1.
        int iResolutionScale = -1;
        int iDpi = -1;
        if (model.Unit == SizeUnit.Pixels)
          iResolutionScale = gs.AddOptionDouble(Localization.LocalizeCommandOptionName("Scale", 653), ref optResolutionScale);
        else
          iDpi = gs.AddOptionDouble(Localization.LocalizeCommandOptionName("Dpi", 654), ref optDpi);

        OptionToggle optAspectRatio = new OptionToggle(model.LockAspectRatio,
        Localization.LocalizeCommandOptionValue("No", 967),
        Localization.LocalizeCommandOptionValue("Yes", 968));
        int iAspectRatio = gs.AddOptionToggle(Localization.LocalizeCommandOptionName("LockAspectRatio", 692), ref optAspectRatio);

        OptionToggle optDrawGrid = new OptionToggle(model.DrawGrid,
            Localization.LocalizeCommandOptionValue("No", 926),
            Localization.LocalizeCommandOptionValue("Yes", 927));
        int iDrawGrid = gs.AddOptionToggle(Localization.LocalizeCommandOptionName("DrawGrid", 921), ref optDrawGrid);

        OptionToggle optDrawAxes = new OptionToggle(model.DrawAxes,
            Localization.LocalizeCommandOptionValue("No", 928),
            Localization.LocalizeCommandOptionValue("Yes", 929));
        int iDrawAxes = gs.AddOptionToggle(Localization.LocalizeCommandOptionName("DrawWorldAxes", 922), ref optDrawAxes);

        OptionToggle optDrawGridAxes = new OptionToggle(model.DrawGridAxes,
            Localization.LocalizeCommandOptionValue("No", 930),
            Localization.LocalizeCommandOptionValue("Yes", 931));
        int iDrawGridAxes = gs.AddOptionToggle(Localization.LocalizeCommandOptionName("DrawCPlaneAxes", 923), ref optDrawGridAxes);

        OptionToggle optScaleDpi = new OptionToggle(model.ScaleDpi,
            Localization.LocalizeCommandOptionValue("No", 958),
            Localization.LocalizeCommandOptionValue("Yes", 959));
        int iScaleDrawing = gs.AddOptionToggle(Localization.LocalizeCommandOptionName("ScaleDrawing", 920), ref optScaleDpi);

        OptionToggle optTransparent = new OptionToggle(model.Transparent,
            Localization.LocalizeCommandOptionValue("No", 932),
            Localization.LocalizeCommandOptionValue("Yes", 933));
        int iTransparent = gs.AddOptionToggle(Localization.LocalizeCommandOptionName("TransparentBackground", 925), ref optTransparent);

        OptionInteger optPasses = new OptionInteger(model.Passes,true, 1);
        int iPasses = gs.AddOptionInteger(Localization.LocalizeCommandOptionName("NumberOfPasses", 693), ref optPasses);

        int iBrowseOption = gs.AddOption(Localization.LocalizeCommandOptionName("Browse", 981));

        var rcGet = gs.Get();
        // A cancel or other non-success result ends the loop and is returned to RunCommand as is.
        rc = gs.CommandResult();
        if (rc != Result.Success)
          break;

        // Enter on its own builds a name in the working folder from the current time in 12-hour
        // form with an AM/PM marker, for example "ViewCapture_<stamp>.png".
        if (rcGet == GetResult.Nothing)
        {
          string directory = Rhino.ApplicationSettings.FileSettings.WorkingFolder;
          fileName = DateTime.Now.ToString("yyyyMMdd_hhmmsstt");
          fileName = Path.Combine(directory, "ViewCapture_" + fileName + "." + extension);
          break;
        }

        // A typed "shot" with extension "png" becomes "shot.png". Its directory part is empty, so
        // the name is placed in the working folder.
        if (rcGet == GetResult.String)
        {
          fileName = gs.StringResult();
          var ext = Path.GetExtension(fileName);
          if ( ext.Length == 0 )
            fileName = fileName + "."+extension;

          if (Directory.Exists(Path.GetDirectoryName(fileName)))
            break;

          var working_folder = Rhino.ApplicationSettings.FileSettings.WorkingFolder;
          fileName = Path.Combine(working_folder, Path.GetFileName(fileName));
          break;
        }
        
        // Any other get result ends the loop with Success, leaving fileName as it was.
        if (rcGet != GetResult.Option || gs.Option() == null)
          break;

        if (iUnit == gs.Option().Index)
          model.Unit = (SizeUnit)gs.Option().CurrentListOptionIndex;
        else if (iAspectRatio == gs.Option().Index)
          model.LockAspectRatio = optAspectRatio.CurrentValue;
        else if (iWidth == gs.Option().Index)
        {
          // Typing a size switches the source to Custom so later runs keep it instead of reading
          // the viewport.
          model.ResolutionSource = Resolutions.Custom;
          model.Width = optWidth.CurrentValue;
        }
        else if (iHeight == gs.Option().Index)
        {
          model.ResolutionSource = Resolutions.Custom;
          model.Height = optHeight.CurrentValue;
        }
        else if (iDrawGrid == gs.Option().Index)
          model.DrawGrid = optDrawGrid.CurrentValue;
        else if (iDrawAxes == gs.Option().Index)
          model.DrawAxes = optDrawAxes.CurrentValue;
        else if (iDrawGridAxes == gs.Option().Index)
          model.DrawGridAxes = optDrawGridAxes.CurrentValue;
        else if (iScaleDrawing == gs.Option().Index)
          model.ScaleDpi = optScaleDpi.CurrentValue;
        else if (iTransparent == gs.Option().Index)
        {
          model.Transparent = optTransparent.CurrentValue;
          // Turning transparency on forces PNG, and turning it off restores the model's stored
          // extension.
          extension = model.Transparent ? "png" : model.Extension;
        }
        else if (iResolutionScale == gs.Option().Index)
          model.ResolutionScale = optResolutionScale.CurrentValue;
        else if (iDpi == gs.Option().Index)
          model.Dpi = optDpi.CurrentValue;
        else if (iPasses == gs.Option().Index)
          model.Passes = optPasses.CurrentValue;
        else if (iBrowseOption == gs.Option().Index)
        {
          // Browse opens the save dialog. Cancelling it ends the command with Failure.
          extension = model.Transparent ? "png" : model.Extension;
          filter = GetFilterString(extension);
          if (GetCaptureFile(out fileName, ref extension, filter))
            break;

          rc = Result.Failure;
          break;
        }

      }

      return rc;
    }
  }
}
