/*
 * Creates a text dot, or edits an existing one, through a view model that is filled in either by a
 * dialog or by a scripted prompt loop. The create command seeds the model from a cached default
 * dot whose height comes from settings. It then lets the user place the dot with a live preview
 * and saves the chosen height back. The edit command finds the dot by runtime serial number, runs
 * the same dialog or script step, and replaces the object with a dot built from the model.
 */
using System;
using System.Text;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.UI.ViewModels;
using Rhino.UI.Forms;
using Eto.Forms;
using Rhino.UI.Controls;
using Eto.Drawing;

namespace Commands.Commands
{
  public class TextDotCommand : Rhino.Commands.Command
  {
    public override string EnglishName { get { return LOC.COMMANDNAME("Dot"); } }

    int DefaultTextHeight
    {
      // Stored under the dot_height key, defaulting to 14 when nothing is saved.
      get { return Settings.GetInteger("dot_height", 14); }
      set { Settings.SetInteger("dot_height", value); }
    }

    TextDot m_default_dot;
    TextDot DefaultDot
    {
      get
      {
        // Built on first use and then reused for the life of this command instance; a stored
        // height of zero or less keeps the dot's own font height.
        if (m_default_dot==null)
        {
          m_default_dot = new TextDot("", Point3d.Origin);
          int height = DefaultTextHeight;
          if (height>0)
            m_default_dot.FontHeight = height;
          m_default_dot.FontFace = "Arial";
        }
        return m_default_dot;
      }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      TextDotViewModel model = new TextDotViewModel(DefaultDot);
      // Scripted runs use the command-line prompts and any other mode uses the modal dialog; both
      // write into the same model.
      Result rc = mode == RunMode.Scripted ? RunScript(model) : RunInteractive(model);
      if (rc != Result.Success)
        return rc;

      // run the getpoint prompt
      var dot = model.CreateDotFromCurrentState(null);
      using (GetPoint gp = new GetPoint())
      {
        gp.DynamicDraw += (sender, e) =>
        {
          dot.Point = e.CurrentPoint;
          var dot_color = e.Display.DisplayPipelineAttributes.ObjectColor;
          // The contrast colour comes from the object colour's HSL lightness: pure blue gives 0.5
          // and so white text and border, while pure white gives 1.0 and so black.
          var fill_color = dot_color.GetBrightness() < 0.65f ? System.Drawing.Color.White : System.Drawing.Color.Black;
          e.Display.DrawDot(dot, dot_color, fill_color, fill_color);
        };
        gp.Get();
        if (gp.CommandResult() != Result.Success)
          return gp.CommandResult();
        // The picked point replaces the last preview position before the dot is added.
        dot.Point = gp.Point();
      }

      // add the dot
      doc.Objects.Add(dot);
      doc.Views.Redraw();
      // The height is saved only after the dot is added.
      DefaultTextHeight = model.PixelHeight;
      return Result.Success;
    }

    internal Result RunInteractive(TextDotViewModel model)
    {
      var dlg = new CommandDialog
      {
        Title = Localization.LocalizeString("Dot", 15),
        DataContext = model,
        Content = new TextDotPanel(),
        ClientSize = new Size(300, 240),
        MinimumSize = new Size(300, 240),
        Resizable = true
      };
      return dlg.ShowModal(RhinoEtoApp.MainWindow);
    }

    internal Result RunScript(TextDotViewModel model)
    {
      int height = model.PixelHeight;
      string face = model.FontFace;
      string displayText = null;
      string secondaryText = model.Text2;

      var gs = new GetString();
      GetResult result = GetResult.Cancel;
      int which = 0;
      // Enter with no primary text ends the loop with displayText still null, which returns Nothing
      // below.
      while (result != GetResult.Nothing && displayText==null)
      {
        // Options are rebuilt on each pass because the prompt and the switch option's label depend
        // on which text is being entered.
        gs.ClearCommandOptions();
        gs.AcceptNothing(true);
        gs.SetCommandPrompt(which == 0 ? Localization.LocalizeString("Text string", 696) : Localization.LocalizeString("Secondary text string", 697));
        int font_option = gs.AddOption(Localization.LocalizeCommandOptionName("Font", 700));
        int height_option = gs.AddOption(Localization.LocalizeCommandOptionName("Height", 701));
        int switch_option = gs.AddOption(which == 0 ? Localization.LocalizeCommandOptionName("SecondaryText", 702) : Localization.LocalizeCommandOptionName("DisplayText", 703));
        result = gs.Get();

        switch (result)
        {
          case GetResult.Cancel:
            return Result.Cancel;
          case GetResult.String:
            if (which == 0)
            {
              // Setting the primary text ends the loop. Secondary text does not, so the prompt
              // stays on the secondary text until the user switches back.
              displayText = gs.StringResult();
            }
            else
            {
              secondaryText = gs.StringResult();
            }
            break;
          case GetResult.Option:
            if (gs.OptionIndex() == font_option)
            {
              string current = face;
              // Empty input is accepted, and a blank result keeps the previous face.
              Result rc = RhinoGet.GetString(Localization.LocalizeString("Font name", 699), true, ref face);
              if (rc != Result.Success)
                return rc;
              if (string.IsNullOrWhiteSpace(face))
                face = current;
            }
            else if (gs.OptionIndex() == switch_option)
            {
              // Flips between 0 and 1: 0 prompts for the display text and 1 for the secondary
              // text.
              which = 1 - which;
            }
            else if (gs.OptionIndex() == height_option)
            {
              // Height is limited to 1 to 100000, and the loop goes on whatever this prompt
              // returns.
              RhinoGet.GetInteger(Localization.LocalizeString("Height", 89), false, ref height, 1, 100000);
            }
            break;
        }
      }
      if (displayText == null)
        return Result.Nothing;

      // The model is written only once primary text exists, so an early return leaves it
      // unchanged.
      model.Text = displayText;
      model.Text2 = secondaryText;
      model.FontFace = face;
      model.PixelHeight = height;
      return Result.Success;
    }
  }

  [CommandStyle(Style.Hidden)]
  public class DotEditCommand : TextDotCommand
  {
    public override string EnglishName => LOC.COMMANDNAME("DotDCEdit");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      int sn = 0;
      // The serial number is read as an int and cast to uint, so -1 becomes 4294967295.
      Result rc = RhinoGet.GetInteger("serial number", false, ref sn);
      if (rc != Result.Success)
        return rc;
      TextDotObject rhobj = RhinoObject.FromRuntimeSerialNumber((uint)sn) as TextDotObject;
      if (rhobj == null)
        return Result.Failure;
      ObjRef objref = new ObjRef(rhobj);
      TextDot dot = objref.TextDot();
      if (dot == null)
        return Result.Failure;
      TextDotViewModel model = new TextDotViewModel(dot);

      // invoke the dot dialog
      rc = mode == RunMode.Scripted ? RunScript(model) : RunInteractive(model);
      if (rc != Result.Success)
        return rc;

      // replace the dot in the model
      var new_dot = model.CreateDotFromCurrentState(dot);
      if (doc.Objects.Replace(objref, new_dot))
      {
        doc.Views.Redraw();
        return Result.Success;
      }
      return Result.Failure;
    }
  }
}
