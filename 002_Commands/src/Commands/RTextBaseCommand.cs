/*
 * Lets the user either place a text annotation or convert text into curves, surfaces, polysurfaces
 * or extrusions, depending on the flag a subclass passes to the constructor. RunCommand builds a
 * TextEntity and an RTextViewModel, fills the text-object options from persisted Settings, then
 * gathers choices through the command line (RunScript) when scripted or through a modal dialog
 * (RunInteractive) otherwise. It then wraps long text. The annotation path positions and adds the
 * text through PositionText. The geometry path saves the options and passes the text to
 * AddTextObjectResultsToDoc, which uses the nested PositionObjects point getter to drag the
 * generated geometry into place. The rotation and the last text-object entity are kept between
 * runs in instance fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rhino;
using Rhino.DocObjects;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Forms;
using Rhino.UI.Annotations;
using Rhino.Runtime;
using Commands.UI;
using Line = Rhino.Geometry.Line;

namespace Commands.Commands
{
	/// <summary>
	/// Shared implementation for both modes. Concrete commands differ only in the flag they pass to
	/// the protected constructor.
	/// </summary>
	public abstract class RTextBaseCommand : Rhino.Commands.Command
	{
		/// <summary>
		/// The flag is fixed for the lifetime of the command instance and selects the annotation
		/// path (false) or the text-object geometry path (true) everywhere below.
		/// </summary>
		protected RTextBaseCommand(bool textObject)
		{
			MakeTextObject = textObject;
		}

    protected bool MakeTextObject { get; }

		/// <summary>
		/// The order of steps matters. The model must be filled before the getters run, the
		/// scripted newline restore must happen before wrapping measures the text, and the
		/// dimension style is resolved only after the user has chosen one.
		/// </summary>
		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
      // Only the annotation path reports a start event.
      if (!MakeTextObject)
			Analytics.Send("command: Text", "start");

			var view = doc.Views.ActiveView;
      // World XY is the fallback when there is no active view. On the annotation path this plane
      // is later replaced by the placement returned from PositionText.
      var plane = Plane.WorldXY;
      if (view != null)
        plane = view.ActiveViewport.ConstructionPlane();
      var ds = doc.DimStyles.Current;
      // The rotation is kept in degrees but TextEntity.Create takes radians, so 90 becomes about
      // 1.5708.
      double text_rotation = RhinoMath.ToRadians(m_text_rotation);

      // This branch runs only on the first text-object run of this instance. It sets the style's
      // font from the saved family, defaulting to the style's current family, and creates the
      // entity that later runs reuse.
      if (MakeTextObject && (null == m_text_object_text))
      {
        ds.Font = new Rhino.DocObjects.Font(Settings.GetString("TextObjectFont", ds.Font.FamilyName));
        m_text_object_text = TextEntity.Create("Rhino", Plane.WorldXY, ds, false, 0, text_rotation);
      }
      // Text-object runs edit the persistent entity, so the previous run's string comes back as
      // the default. Annotation runs start from a new empty entity each time.
      TextEntity text = MakeTextObject ? m_text_object_text : TextEntity.Create("", Plane.WorldXY, ds, false, 0, text_rotation);

      // Rhino 6 by default will use the text from the text object from
      // last time the command is used. The fix for this is IF the edit text box
      // contains carriage returns, strip the carriage returns for presentation
      // to the user with the ReplacedWith string, and if the user DIDN'T change the string
      // then reset back to the OriginalText (with carriage returns) before adding the
      // text object to the document
      var replaceInfo = new { WasReplaced = false, OriginalText = "", ReplacedWith = "" };
      if (MakeTextObject)
      {
        if (mode == RunMode.Scripted)
        {
          // Both the platform newline and a bare line feed are checked. On Windows "AB\r\nCD\nEF"
          // first loses "\r\n" and then has "\n" turned into a space, giving "ABCD EF".
          if (m_text_object_text.PlainText.Contains(System.Environment.NewLine) || m_text_object_text.PlainText.Contains("\n"))
          {
            replaceInfo = new
            {
              WasReplaced = true,
              OriginalText = m_text_object_text.PlainText,
              ReplacedWith = m_text_object_text.PlainText.Replace(Environment.NewLine, "").Replace('\n', ' ')
            };
            // On this path text and m_text_object_text are the same object, so the flattened
            // string is also what RunScript offers as the default at the prompt.
            m_text_object_text.PlainText = replaceInfo.ReplacedWith;
          }
        }
      }

			// Create viewmodel from the text
			var model = new RTextViewModel(doc, text, ds);
      // The model works in degrees. The stored rotation is reapplied so consecutive runs keep the
      // last angle.
      model.TextRotationDegrees = m_text_rotation;

      if (MakeTextObject)
      {
        // These keys are the ones written back after a successful text-object run, so a cancelled
        // run leaves them untouched. Defaults come from the current style or fixed values such as
        // thickness 10 and small-caps scale 80, which is a percent divided by 100 further down.
        model.SelectedFontQuartetName = Settings.GetString("TextObjectFont", ds.Font.FamilyPlusFaceName);
        model.TextObjectScriptedBold = Settings.GetBool("TextObjectScriptedBold", ds.Font.Bold);
        model.TextObjectScriptedItalic = Settings.GetBool("TextObjectScriptedItalic", ds.Font.Italic);
        model.TextHeight = Settings.GetDouble("TextObjectHeight", ds.TextHeight);
        model.TextObjectType = Settings.GetInteger("TextObjectType", 0);
        model.TextObjectThickness = Settings.GetDouble("TextObjectThickness", 10);
        model.TextObjectGrouping = Settings.GetBool("TextObjectGrouping", false);
        model.TextObjectAllowSingleStroke = Settings.GetBool("TextObjectAllowSingleStroke", false);
        model.TextObjectMakeSmallCaps = Settings.GetBool("TextObjectMakeSmallCaps", false);
        model.TextObjectSmallCapsScale = Settings.GetDouble("TextObjectSmallCapsScale", 80);
        model.TextObjectAddSpacing = Settings.GetBool("TextObjectAddSpacing", false);
        model.TextObjectSpacing = Settings.GetDouble("TextObjectSpacing", 0);
        model.TextObjectUseTextCenterToPosition = Settings.GetBool("UseTextCenterToPosition", false);
        model.HorizontalAlignment = Settings.GetEnumValue("TextObjectHorizontalAlignment", ds.TextHorizontalAlignment);
        model.VerticalAlignment = Settings.GetEnumValue("TextObjectVerticalAlignment", ds.TextVerticalAlignment);
      }

			// Get the user's choices, with command prompt or dialog box.
			var rc = mode == RunMode.Scripted ? RunScript(model, doc) : RunInteractive(model);

			// On cancel or failure nothing is added, no settings are written and the rotation
			// field keeps its old value.
			if (rc != Result.Success)
				return rc;

      
      // Both strings are trimmed, so differences only in leading or trailing whitespace still
      // count as unchanged and bring back the multi-line original. Any real edit keeps the user's
      // single-line string.
      if (MakeTextObject && mode == RunMode.Scripted && replaceInfo.WasReplaced)
      {
        // if the user didn't change the replaced string, restore the original text
        if (text.PlainText.Trim() == replaceInfo.ReplacedWith.Trim())
          text.PlainText = replaceInfo.OriginalText;
      }

      // If no formatting blocks, then set the format width to always word wrap
      if (0 > text.RichText.IndexOf("%<") || text.RichText.IndexOf("%<") > text.RichText.IndexOf(">%"))
      {
        var text_width = text.TextModelWidth;
        // Wrapping happens only when the text is wider than the wrap width. A model width of 50
        // with a WrapWidth of 30 wraps at 30, while a width of 20 is left as is.
        if (model.WrapWidth < text_width)
        {
          text.TextIsWrapped = true;
          text.FormatWidth = model.WrapWidth;
          text.WrapText();
        }
      }

      // Get the dimstyle that the user chose
      ds = text.GetDimensionStyle(model.ParentDimensionStyle);
      // If the chosen style cannot be resolved, the command ends with Nothing before anything is
      // added or saved.
      if (ds == null) return Result.Nothing;

      // The rotation is saved before placement, so even a cancelled placement keeps the new angle
      // for the next run.
      m_text_rotation = model.TextRotationDegrees;

      if (!MakeTextObject)
      {
        // PositionText changes plane through ref only on success. Otherwise the entity is not
        // added.
        rc = PositionText(doc, ref plane, text, ds);
        if (rc == Result.Success)
        {
          text.Plane = plane;
          doc.Objects.AddText(text);
        }
        // The entity is stored whether or not placement succeeded.
        m_text_object_text = text;
        doc.Views.Redraw();
        return rc;
      }

      // If we reached this point using the Text Object command, we want to
      // save the add the text object to the command and save any commandline options
      if (MakeTextObject)
      {
        // Scripted runs copy the font, bold and italic chosen on the command line from the model
        // onto the entity before any geometry is built from it.
        if (mode == RunMode.Scripted)
        {
          text.SetFacename(true, model.SelectedFontQuartetName);
          text.SetBold(model.TextObjectScriptedBold);
          text.SetItalic(model.TextObjectScriptedItalic);
        }

        // save font
        Settings.SetString("TextObjectFont", model.SelectedFontQuartetName);
        Settings.SetBool("TextObjectScriptedBold", model.TextObjectScriptedBold);
        Settings.SetBool("TextObjectScriptedItalic", model.TextObjectScriptedItalic);
        Settings.SetDouble("TextObjectHeight", model.TextHeight);
        Settings.SetInteger("TextObjectType", model.TextObjectType);
        Settings.SetDouble("TextObjectThickness", model.TextObjectThickness);
        Settings.SetBool("TextObjectGrouping", model.TextObjectGrouping);
        Settings.SetBool("TextObjectAllowSingleStroke", model.TextObjectAllowSingleStroke);
        Settings.SetBool("TextObjectMakeSmallCaps", model.TextObjectMakeSmallCaps);
        Settings.SetDouble("TextObjectSmallCapsScale", model.TextObjectSmallCapsScale);
        Settings.SetBool("TextObjectAddSpacing", model.TextObjectAddSpacing);
        Settings.SetDouble("TextObjectSpacing", model.TextObjectSpacing);
        Settings.SetBool("UseTextCenterToPosition", model.TextObjectUseTextCenterToPosition);
        // A null alignment stores Left. Left, Center and Right are stored as given. Any other
        // value matches no case and leaves the stored setting unchanged.
        switch (model.HorizontalAlignment)
        {
          case null:
            Settings.SetEnumValue("TextObjectHorizontalAlignment", TextHorizontalAlignment.Left);
            break;
          case TextHorizontalAlignment.Left:
          case TextHorizontalAlignment.Center:
          case TextHorizontalAlignment.Right:
            Settings.SetEnumValue("TextObjectHorizontalAlignment", model.HorizontalAlignment.Value);
            break;
        }
        // Same rule for vertical alignment. Null stores Bottom, while Top, Middle and Bottom are
        // stored as given.
        switch (model.VerticalAlignment)
        {
          case null:
            Settings.SetEnumValue("TextObjectVerticalAlignment", TextVerticalAlignment.Bottom);
            break;
          case TextVerticalAlignment.Top:
          case TextVerticalAlignment.Middle:
          case TextVerticalAlignment.Bottom:
            Settings.SetEnumValue("TextObjectVerticalAlignment", model.VerticalAlignment.Value);
            break;
        }
      }
      
      // Add text object as curves, surfaces, or extrusions
      var textObjectType = model.TextObjectType;
      // When the application uses extrusions, type 2 (Solids) or higher is turned into 3. Solids
      // then come out as extrusions rather than polysurfaces.
      if (2 <= textObjectType && Rhino.ApplicationSettings.GeneralSettings.UseExtrusions)
        textObjectType = 3;
      // Small caps at scale 80 pass 0.8, and 1.0 when small caps are off. Spacing passes 0 when
      // AddSpacing is off. Thickness is passed as the height parameter.
      rc = AddTextObjectResultsToDoc(doc, textObjectType, model.TextObjectAllowSingleStroke, model.TextObjectGrouping,
        model.TextObjectUseTextCenterToPosition, model.TextObjectMakeSmallCaps ? model.TextObjectSmallCapsScale / 100.0 : 1.0, model.TextObjectThickness, model.TextObjectAddSpacing ? model.TextObjectSpacing : 0, text,
        text.GetDimensionStyle(model.ParentDimensionStyle));

      doc.Views.Redraw();
      return rc;
		}

    /// <summary>
    /// Builds geometry for the type code: 0 curves, 1 surfaces, 2 polysurfaces, 3 extrusions. It
    /// then runs one PositionObjects placement and adds every piece with the same attributes, on
    /// the current layer.
    /// </summary>
    private Rhino.Commands.Result AddTextObjectResultsToDoc(RhinoDoc doc, int textObjectType, bool bAllowOpen, bool bGroupObjects, bool bUseCenterToPostion, double smallCapsScale,
                double height, double spacing, TextEntity text, DimensionStyle dimstyle)
    {
      // Without an entity there is nothing to convert, so the result is Failure.
      if (null == text)
        return Result.Failure;
      var attribs = new ObjectAttributes();
      attribs.LayerIndex = doc.Layers.CurrentLayerIndex;

      // The group is named after the plain text. If that add returns a negative index, an unnamed
      // group is added instead. The group is created before placement runs.
      if (bGroupObjects)
      {
        var group_index = doc.Groups.Add(text.PlainText);
        if (group_index < 0)
          group_index = doc.Groups.Add();
        attribs.AddToGroup(group_index);
      }

      // Failure is the result for any type code that matches no branch below.
      Result rc = Result.Failure;

      if (0 == textObjectType) // curves
      {
        // bAllowOpen is only used here, so single-stroke open outlines affect only the curve
        // output.
        var curves = text.CreateCurves(dimstyle, bAllowOpen, smallCapsScale, spacing);
        var count = curves.Length;
        // The using block disposes the point getter whichever result placement returns.
        using (var pos_object = new PositionObjects(text.Plane.Origin, curves, null, null, bUseCenterToPostion))
        {
          Transform xform;

          // Placement prompts for a point. Pieces are transformed and added only on Success, so a
          // cancelled prompt adds nothing.
          rc = pos_object.GetTransform(out xform);
          if (rc == Result.Success)
          {
            for (int i = 0; i < count; i++)
            {
              curves[i].Transform(xform);
              doc.Objects.AddCurve(curves[i], attribs);
            }
          }
        }
        return rc;
      }
      // Surfaces follow the same placement pattern, passed in the brep slot of PositionObjects.
      if (1 == textObjectType)  // surfaces
      {
        var breps = text.CreateSurfaces(dimstyle, smallCapsScale, spacing);
        var count = breps.Length;
        using (var pos_object = new PositionObjects(text.Plane.Origin, null, breps, null, bUseCenterToPostion))
        {
          Transform xform;

          rc = pos_object.GetTransform(out xform);
          if (rc == Result.Success)
          {
            for (int i = 0; i < count; i++)
            {
              breps[i].Transform(xform);
              doc.Objects.AddBrep(breps[i], attribs);
            }
          }
        }
        return rc;
      }
      // Polysurfaces use height as the thickness and share the brep slot with surfaces.
      if (2 == textObjectType) // Polysurfaces
      {
        var breps = text.CreatePolySurfaces(dimstyle, height, smallCapsScale, spacing);
        var count = breps.Length;
        using (var pos_object = new PositionObjects(text.Plane.Origin, null, breps, null, bUseCenterToPostion))
        {
          Transform xform;

          rc = pos_object.GetTransform(out xform);
          if (rc == Result.Success)
          {
            for (int i = 0; i < count; i++)
            {
              breps[i].Transform(xform);
              doc.Objects.AddBrep(breps[i], attribs);

            }
          }
        }
        return rc;
      }
      // Extrusions take the third slot of PositionObjects and are added with AddExtrusion.
      if (3 == textObjectType) // extrusions
      {
        var extrusions = text.CreateExtrusions(dimstyle, height, smallCapsScale, spacing);
        var count = extrusions.Length;
        using (var pos_object = new PositionObjects(text.Plane.Origin, null, null, extrusions, bUseCenterToPostion))
        {
          Transform xform;

          rc = pos_object.GetTransform(out xform);
          if (rc == Result.Success)
          {
            for (int i = 0; i < count; i++)
            {
              extrusions[i].Transform(xform);
              doc.Objects.AddExtrusion(extrusions[i], attribs);
            }
          }
        }

        return rc;
      }

      return Result.Failure;
    }

    /// <summary>
    /// Runs the annotation placement getter. On success it replaces plane with the orientation the
    /// getter returns and the picked point as origin.
    /// </summary>
    private static Result PositionText(RhinoDoc doc, ref Plane plane, TextEntity textEntity, DimensionStyle dimensionStyle)
    {
      var gp = new PositionTextGetpoint(doc, plane, textEntity, dimensionStyle);
      Plane textPlane;
      var rc = gp.GetTextPosition(out textPlane);
      if (rc == Result.Success)
      {
        plane = textPlane;
        // The origin is overwritten because GetTextPosition supplies orientation, while the picked
        // point decides where the text sits.
        plane.Origin = gp.Point();
      }
      // Dispose is called directly rather than through using. It still runs on every path because
      // the method has no early return.
      gp.Dispose();
      return rc;
    }

    /// <summary>
    /// Shows the matching panel in a modal command dialog bound to the model. The dialog's result
    /// becomes the command result.
    /// </summary>
    private Result RunInteractive(RTextViewModel model)
		{
      // Set up the UI to show the real settings and
      // call on the command, waiting for the modeless
      // form to close.
      RTextPanel panel;
      if (!MakeTextObject)
      {
        panel = new RTextPanel(true, false, MakeTextObject) {DataContext = model};
      }
      else
      {
        panel = new RTextObjectPanel(true, false, MakeTextObject) { DataContext = model };
      }
      // Sizes are fixed per mode and platform, for example 303×548 for text objects outside macOS.
      var size = MakeTextObject ? (HostUtils.RunningOnOSX ? new Size(393, 578) : new Size(303, 548)) : (HostUtils.RunningOnOSX ? new Size(397, 500) : new Size(327, 400));
      // The minimum size equals the initial size, so the dialog can grow but not shrink below its
      // first layout.
      var minimumSize = size;

      var win = new CommandDialog() { Content = panel, Size = size, Resizable = true, MinimumSize = minimumSize };
      if (!MakeTextObject)
        win.Title = Localization.LocalizeString("Text", 707);
      else
        win.Title = Localization.LocalizeString("Text Object", 1303);
      // When the dialog closes with a blank or whitespace-only string, the result is forced to
      // Cancel, so RunCommand stops without adding anything.
      win.Closed += (object sender, EventArgs args) =>
        {
          if (string.IsNullOrWhiteSpace(model.TextString))
            win.Result = Result.Cancel;
        };

      // ShowModal blocks until the dialog closes and returns its Result, including the Cancel set
      // by the handler above.
      return win.ShowModal(RhinoEtoApp.MainWindow);
    }

    /// <summary>
    /// The rotation is kept in degrees and persists across runs on this instance. It is read into
    /// the model at the start of a run and written back after the user's choices.
    /// </summary>
    double m_text_rotation;
    /// <summary>
    /// The text-object entity persists across runs so its string is reused. It is written on the
    /// annotation path too, after placement.
    /// </summary>
    private TextEntity m_text_object_text;

    /// <summary>
    /// Prompts for a font name and sets SelectedFontQuartetName when the input matches a known
    /// quartet. Cancel, empty input or the current name leave the model unchanged.
    /// </summary>
    private void GetFontName(RTextViewModel model)
    {
      var gs = new GetString();
      gs.SetCommandPrompt(Localization.LocalizeString("Enter new font name", 1507));
      gs.AcceptUndo(false);

      GetResult rc = GetResult.String;
      // The loop repeats only after an unknown name, so the user can retry without leaving the
      // option.
      while (GetResult.String == rc)
      {
        rc = gs.Get();
        if (GetResult.String != rc)
          return;

        var input = gs.StringResult();
        if (string.IsNullOrEmpty(input))
          return;

        // Input equal to the current font, ignoring case, changes nothing.
        if (string.Equals(input, model.SelectedFontQuartetName, StringComparison.InvariantCultureIgnoreCase))
          return;

        string new_font_name = null;
        // The match ignores case, but the stored name takes the quartet's own spelling. For
        // example, "arial" can become "Arial".
        foreach (var quad in model.FontQuartets)
        {
          if (string.Equals(input, quad.QuartetName, StringComparison.InvariantCultureIgnoreCase) ||
            string.Equals(input, quad.QuartetName, StringComparison.InvariantCultureIgnoreCase))
          {
            new_font_name = quad.QuartetName;
            break;
          }
        }

        // An unknown name prints a message and prompts again instead of leaving the option.
        if (new_font_name == null)
        {
          RhinoApp.WriteLine(Localization.LocalizeString("{0} is not a valid font name.", 1508), input);
          continue;
        }

        model.SelectedFontQuartetName = new_font_name;
        return;
      }
    }

    /// <summary>
    /// The list position is cast straight to TextHorizontalAlignment, and the current enum is cast
    /// to int as the default index. This order therefore has to follow the enum's numeric order.
    /// </summary>
    private List<LocalizeStringPair> GetHorizontalNameList()
    {
      return new List<LocalizeStringPair>()
      {
        Localization.LocalizeCommandOptionValue("Left", 1545),
        Localization.LocalizeCommandOptionValue("Center", 1546),
        Localization.LocalizeCommandOptionValue("Right", 1548)
      };
    }

    /// <summary>
    /// Vertical positions are mapped explicitly in both directions, so this order need only match
    /// those switches: 0 Top, 1 Middle, 2 Bottom.
    /// </summary>
    private List<LocalizeStringPair> GetVerticalNameList()
    {
      return new List<LocalizeStringPair>()
      {
        Localization.LocalizeCommandOptionValue("Top", 1549),
        Localization.LocalizeCommandOptionValue("Middle", 1550),
        Localization.LocalizeCommandOptionValue("Bottom", 1551)
      };
    }

		/// <summary>
		/// Runs a command-line prompt whose options edit the model in place. Entering a non-blank
		/// string ends with Success. Cancel returns Cancel, and any other end leaves the initial
		/// Nothing.
		/// </summary>
		private Result RunScript(RTextViewModel model, RhinoDoc doc)
		{
			var getResult = Result.Nothing;

      GetResult rc = GetResult.NoResult;
      // Holds the chosen style across prompt rounds, so the list option shows the last pick as
      // current.
      var styleIndex = doc.DimStyles.CurrentIndex;
      // The getter and all options are rebuilt every round from the model. Options shown depending
      // on earlier choices, such as Thickness or SmallCapsScale, appear in the round after they
      // are enabled.
      while (rc != GetResult.Cancel && rc != GetResult.Nothing)
      {
        var gs = new GetString();
        gs.SetCommandPrompt(Localization.LocalizeString("Text String", 79));
        gs.AcceptUndo(false);
        gs.AcceptNothing(false);

        var styleNames = new List<string>(model.AnnotationStyleNames.Count());
        foreach (var stylename in model.AnnotationStyleNames)
        {
          // Spaces and hyphens in style names become underscores before the names are offered as
          // list values. The chosen index is still resolved against the original names.
          var s = stylename.Replace(' ', '_').Replace('-','_');
          styleNames.Add(s);
        }

        // A -1 index marks an option not added this round, so the matching comparison in the
        // switch never fires for it.
        int style_index = -1;
        if (!MakeTextObject)
          style_index = gs.AddOptionList((string)Localization.LocalizeCommandOptionName("Style", 97), styleNames, styleIndex);
        var height_option = new OptionDouble(model.TextHeight);
        var height_index = gs.AddOptionDouble(Localization.LocalizeCommandOptionName("Height", 99), ref height_option);

        var rotation_option = new OptionDouble(model.TextRotationDegrees);
        var rotation_index = gs.AddOptionDouble(Localization.LocalizeCommandOptionName("Rotation", 100), ref rotation_option);

        var no_value = Localization.LocalizeCommandOptionValue("No", 1537);
        var no_str = Localization.LocalizeString("No", 1509);
        var yes_value = Localization.LocalizeCommandOptionValue("Yes", 1538);
        var yes_str = Localization.LocalizeString("Yes", 1510);

        int type_index = -1;
        int halign_index = -1;
        int valign_index = -1;

        var object_thickness_option = new OptionDouble(model.TextObjectThickness);
        int object_thickness_index = -1;
        var object_grouping_option = new OptionToggle(model.TextObjectGrouping, no_value, yes_value);
        int object_grouping_index = -1;
        var object_italic_option = new OptionToggle(model.TextObjectScriptedItalic, no_value, yes_value);
        int object_italic_index = -1;
        var object_bold_option = new OptionToggle(model.TextObjectScriptedBold, no_value, yes_value);
        int object_bold_index = -1;
        var object_single_stroke_option = new OptionToggle(model.TextObjectAllowSingleStroke, no_value, yes_value);
        int object_single_stroke_index = -1;
        var object_smallcaps_option = new OptionToggle(model.TextObjectMakeSmallCaps, no_value, yes_value);
        int object_smallcaps_index = -1;
        var object_smallcaps_scale_option = new OptionDouble(model.TextObjectSmallCapsScale);
        int object_smallcaps_scale_index = -1;
        var object_spacing_option = new OptionToggle(model.TextObjectAddSpacing, no_value, yes_value);
        int object_spacing_index = -1;
        var object_spacing_value_option = new OptionDouble(model.TextObjectSpacing);
        int object_spacing_value_index = -1;
        var object_use_center_option = new OptionToggle(model.TextObjectUseTextCenterToPosition, no_value, yes_value);
        int object_use_center_index = -1;

        int fontselect_index = -1;
        int fontname_index2 = -1;
        if (MakeTextObject)
        {
          fontselect_index = gs.AddOption(Localization.LocalizeCommandOptionName("Font", 1511), new LocalizeStringPair(model.SelectedFontQuartetName, model.SelectedFontQuartetName));
          fontname_index2 = gs.AddOption(Localization.LocalizeCommandOptionName("FontName", 834), new LocalizeStringPair(model.SelectedFontQuartetName, model.SelectedFontQuartetName), true);
          object_italic_index = gs.AddOptionToggle(Localization.LocalizeCommandOptionName("Italic", 1526), ref object_italic_option);
          object_bold_index = gs.AddOptionToggle(Localization.LocalizeCommandOptionName("Bold", 1527), ref object_bold_option);

          // The default index comes from casting the current horizontal alignment to int. This
          // relies on the list order described above.
          halign_index = gs.AddOptionList(Localization.LocalizeCommandOptionName("HorizontalAlignment", 1501), GetHorizontalNameList(), (int)model.HorizontalAlignment);

          // Bottom is the fallback, so a null or unrecognized vertical alignment shows Bottom as
          // current.
          int valign_enum_index = 2; // Bottom
          if (model.VerticalAlignment == TextVerticalAlignment.Middle)
            valign_enum_index = 1; // Middle
          else if (model.VerticalAlignment == TextVerticalAlignment.Top)
            valign_enum_index = 0; // Top
          valign_index = gs.AddOptionList(Localization.LocalizeCommandOptionName("VerticalAlignment", 1542), GetVerticalNameList(), valign_enum_index);

          var type_names = new List<LocalizeStringPair>();
          type_names.Add(Localization.LocalizeCommandOptionValue("Curves", 1539));
          type_names.Add(Localization.LocalizeCommandOptionValue("Surfaces", 1540));
          type_names.Add(Localization.LocalizeCommandOptionValue("Solids", 1541));

          // The list position is stored as the type code directly: 0 Curves, 1 Surfaces, 2 Solids.
          type_index = gs.AddOptionList(Localization.LocalizeCommandOptionName("CreateGeometry", 1528), type_names, model.TextObjectType);
          // Thickness is offered only for Solids, the one type that uses it.
          if (2 == model.TextObjectType)
            object_thickness_index = gs.AddOptionDouble(Localization.LocalizeCommandOptionName("Thickness", 1529), ref object_thickness_option);

          object_grouping_index = gs.AddOptionToggle(Localization.LocalizeCommandOptionName("GroupOutput", 1530), ref object_grouping_option);
          object_single_stroke_index = gs.AddOptionToggle(Localization.LocalizeCommandOptionName("AllowSingleStrokeFonts", 1531), ref object_single_stroke_option);
          object_smallcaps_index = gs.AddOptionToggle(Localization.LocalizeCommandOptionName("LowerCaseAsSmallCaps", 1532), ref object_smallcaps_option);
          if (model.TextObjectMakeSmallCaps)
            object_smallcaps_scale_index = gs.AddOptionDouble(Localization.LocalizeCommandOptionName("SmallCapsScale", 1533), ref object_smallcaps_scale_option);
          object_spacing_index = gs.AddOptionToggle(Localization.LocalizeCommandOptionName("AddSpacing", 1534), ref object_spacing_option);
          if (model.TextObjectAddSpacing)
            object_spacing_value_index = gs.AddOptionDouble(Localization.LocalizeCommandOptionName("Spacing", 1535), ref object_spacing_value_option);
          object_use_center_index = gs.AddOptionToggle(Localization.LocalizeCommandOptionName("UseTextCenterToPosition", 1536), ref object_use_center_option);

          // The stored entity's text, possibly flattened earlier, becomes the default string.
          gs.SetDefaultString(m_text_object_text.PlainText);
        }

        // Each round makes a single call to Get. Option picks update the model and loop again,
        // while a string or a cancel ends the loop.
        rc = gs.Get();
        switch (rc)
        {
          case GetResult.Option:
            var option = gs.Option();
            if (style_index == option.Index)
            {
              styleIndex = option.CurrentListOptionIndex;
              // The list index is resolved against the unmodified style names, so a name like "My
              // Style" is stored with its space.
              var styleName = model.AnnotationStyleNames.ToList()[styleIndex];
              RhinoApp.WriteLine(Localization.LocalizeString("StyleName: {0}", 93), styleName);

              model.ParentDimensionStyleName = styleName;      
            }
            else if (height_index == option.Index)
            {
              var height = height_option.CurrentValue;
              RhinoApp.WriteLine(Localization.LocalizeString("Height: {0}", 94), height);
              model.TextHeight = height;
            }
            else if (rotation_index == option.Index)
            {
              var angle = rotation_option.CurrentValue;
              RhinoApp.WriteLine(Localization.LocalizeString("Rotation: {0}", 95), angle);
              model.TextRotationDegrees = angle;
            }
            else if (type_index == option.Index)
            {
              // Only the code changes here. Thickness appears or disappears on the next round.
              model.TextObjectType = option.CurrentListOptionIndex;

              var print_value = Localization.LocalizeString("Curves", 1512);
              if (1 == model.TextObjectType)
                print_value = Localization.LocalizeString("Surfaces", 1513);
              else if (2 == model.TextObjectType)
                print_value = Localization.LocalizeString("Solids", 1514);
              RhinoApp.WriteLine(Localization.LocalizeString("CreateGeometry: {0}", 1515), print_value);
            }
            else if (object_thickness_index == option.Index)
            {
              model.TextObjectThickness = object_thickness_option.CurrentValue;
              RhinoApp.WriteLine(Localization.LocalizeString("Thickness: {0}", 1516), model.TextObjectThickness);
            }
            else if (object_grouping_index == option.Index)
            {
              model.TextObjectGrouping = object_grouping_option.CurrentValue;
              RhinoApp.WriteLine(Localization.LocalizeString("GroupOutput: {0}", 1517), model.TextObjectGrouping ? yes_str : no_str);
            }
            else if (object_single_stroke_index == option.Index)
            {
              model.TextObjectAllowSingleStroke = object_single_stroke_option.CurrentValue;
              RhinoApp.WriteLine(Localization.LocalizeString("AllowSingleStrokeFonts: {0}", 1518), model.TextObjectAllowSingleStroke ? yes_str : no_str);
            }
            else if (object_smallcaps_index == option.Index)
            {
              model.TextObjectMakeSmallCaps = object_smallcaps_option.CurrentValue;
              RhinoApp.WriteLine(Localization.LocalizeString("LowerCaseAsSmallCaps: {0}", 1519), model.TextObjectMakeSmallCaps ? yes_str : no_str);
            }
            else if (object_smallcaps_scale_index == option.Index)
            {
              model.TextObjectSmallCapsScale = object_smallcaps_scale_option.CurrentValue;
              RhinoApp.WriteLine(Localization.LocalizeString("SmallCapsScale: {0}", 1520), model.TextObjectSmallCapsScale);
            }
            else if (object_spacing_index == option.Index)
            {
              model.TextObjectAddSpacing = object_spacing_option.CurrentValue;
              RhinoApp.WriteLine(Localization.LocalizeString("AddSpacing: {0}", 1521), model.TextObjectAddSpacing ? yes_str : no_str);
            }
            else if (object_spacing_value_index == option.Index)
            {
              model.TextObjectSpacing = object_spacing_value_option.CurrentValue;
              RhinoApp.WriteLine(Localization.LocalizeString("Spacing: {0}", 1522), model.TextObjectSpacing);
            }
            else if (object_use_center_index == option.Index)
            {
              model.TextObjectUseTextCenterToPosition = object_use_center_option.CurrentValue;
              RhinoApp.WriteLine(Localization.LocalizeString("UseTextCenterToPosition: {0}", 1523), model.TextObjectUseTextCenterToPosition ? yes_str : no_str);
            }
            else if (fontselect_index == option.Index || fontname_index2 == option.Index)
            {
              GetFontName(model);
            }
            else if (object_italic_index == option.Index)
            {
              model.TextObjectScriptedItalic = object_italic_option.CurrentValue;
              RhinoApp.WriteLine(Localization.LocalizeString("Italic: {0}", 1524), model.TextObjectScriptedItalic ? yes_str : no_str);
            }
            else if (object_bold_index == option.Index)
            {
              model.TextObjectScriptedBold = object_bold_option.CurrentValue;
              RhinoApp.WriteLine(Localization.LocalizeString("Bold: {0}", 1525), model.TextObjectScriptedBold ? yes_str : no_str);
            }
            else if (halign_index == option.Index)
            {
              // The index goes through byte into the enum, which matches the list order kept by
              // GetHorizontalNameList.
              model.HorizontalAlignment = (TextHorizontalAlignment)((byte)option.CurrentListOptionIndex);
              RhinoApp.WriteLine(Localization.LocalizeString("HorizontalAlignment: {0}", 608), GetHorizontalNameList()[option.CurrentListOptionIndex].ToString());
            }
            else if (valign_index == option.Index)
            {
              // Each list position is mapped explicitly to a vertical alignment, mirroring the
              // default mapping computed before the prompt.
              switch(option.CurrentListOptionIndex)
              {
              case 0:
                model.VerticalAlignment = TextVerticalAlignment.Top;
                RhinoApp.WriteLine(Localization.LocalizeString("VerticalAlignment: {0}", 1035), GetVerticalNameList()[option.CurrentListOptionIndex].ToString());
                break;
              case 1:
                model.VerticalAlignment = TextVerticalAlignment.Middle;
                RhinoApp.WriteLine(Localization.LocalizeString("VerticalAlignment: {0}", 1036), GetVerticalNameList()[option.CurrentListOptionIndex].ToString());
                break;
              case 2:
                model.VerticalAlignment = TextVerticalAlignment.Bottom;
                RhinoApp.WriteLine(Localization.LocalizeString("VerticalAlignment: {0}", 1037), GetVerticalNameList()[option.CurrentListOptionIndex].ToString());
                break;
              }
            }
            break;

          case GetResult.String:
            var input = gs.StringResult();
            RhinoApp.WriteLine(Localization.LocalizeString("Text string: {0}", 96), input);

            // Blank input keeps the loop running, so at least one visible character is required to
            // finish.
            if (!string.IsNullOrWhiteSpace(input))
            {
              model.PlainText = input;
              model.TextString = input;    // this WILL actually change the RichText in the case that the user is trying to edit a text entity
              // Setting rc to Cancel is what stops the while loop. The method still returns
              // Success through getResult.
              rc = GetResult.Cancel;       // ends the input loop
              getResult = Result.Success; // return a success
            }
            break;

          // A cancel ends both the loop and the command with Cancel.
          case GetResult.Cancel:
            getResult = Result.Cancel;
            break;
        }
      }

      // Nothing is returned when the loop ends through GetResult.Nothing without an accepted
      // string.
      return getResult;
		}

    /// <summary>
    /// Internal dynamic get point class used to dynamically calculate a
    /// transformation to apply to collections of curves, surfaces, polysurfaces,
    /// and extrusions
    /// </summary>
    private class PositionObjects : GetPoint
    {
      /// <summary>
      /// Recomputed on every mouse move and once more for the final point. The dynamic preview
      /// draws with it.
      /// </summary>
      private Transform m_xform;
      private Curve[] m_curves;
      private Brep[] m_breps;
      private Extrusion[] m_extrusions;
      private readonly bool m_b_use_text_center_for_placement;

      /// <summary>
      /// The union of all input pieces' boxes. Only its center X and Y are used, and only when
      /// centered placement is on.
      /// </summary>
      private BoundingBox m_bbox;
      private Point3d m_startPt;

      /// <summary>
      /// Any of the three arrays may be null. Only the non-null ones contribute to the box and are
      /// drawn.
      /// </summary>
      public PositionObjects(Point3d startPt, Curve[] curves, Brep[] breps, Extrusion[] extrusions, bool bUseTextCenterForPlacement)
      {
        m_startPt = startPt;
        m_bbox = new BoundingBox();

        m_curves = curves;
        m_breps = breps;
        m_extrusions = extrusions;
        m_b_use_text_center_for_placement = bUseTextCenterForPlacement;

        if (null != m_curves)
        {
          var count = m_curves.Length;
          for (int i = 0; i < count; i++)
            m_bbox = BoundingBox.Union(m_bbox, m_curves[i].GetBoundingBox(false));
        }

        if (null != breps)
        {
          var count = breps.Length;
          for (int i = 0; i < count; i++)
            m_bbox = BoundingBox.Union(m_bbox, breps[i].GetBoundingBox(false));
        }

        if (null != m_extrusions)
        {
          var count = m_extrusions.Length;
          for (int i = 0; i < count; i++)
            m_bbox = BoundingBox.Union(m_bbox, m_extrusions[i].GetBoundingBox(false));
        }
      }

      /// <summary>
      /// The reference point is the start point's X and Y, or the box center's, evaluated on the
      /// construction plane. The translation moves it to the picked point. For example, a start of
      /// (2,3) and a pick at (10,10,0) on a world-aligned plane gives (8,7,0).
      /// </summary>
      public void CalculateTransform(RhinoViewport viewport, Point3d point)
      {
        var plane = viewport.ConstructionPlane();
        var location = plane.PointAt(m_startPt.X, m_startPt.Y);
        if (m_b_use_text_center_for_placement)
          location = plane.PointAt(m_bbox.Center.X, m_bbox.Center.Y);
        var vector = point - location;
        m_xform = Transform.Translation(vector);
        // The change of basis is multiplied on the right, so geometry gets it first and the
        // translation after.
        var change_xform = Transform.ChangeBasis(plane, Plane.WorldXY);
        m_xform *= change_xform;
      }

      /// <summary>
      /// The base handler runs before the transform is updated for the point under the cursor.
      /// </summary>
      protected override void OnMouseMove(GetPointMouseEventArgs e)
      {
        base.OnMouseMove(e);
        CalculateTransform(e.Viewport, e.Point);
      }

      /// <summary>
      /// The push and pop must pair so the model transform applies only to this preview.
      /// </summary>
      protected override void OnDynamicDraw(GetPointDrawEventArgs e)
      {
        base.OnDynamicDraw(e);
        e.Display.PushModelTransform(m_xform);
        // Surface edges are forced on so the brep and extrusion wires are visible during dragging,
        // then the user's setting is restored.
        bool bShowEdges = e.Display.DisplayPipelineAttributes.ShowSurfaceEdges;
        e.Display.DisplayPipelineAttributes.ShowSurfaceEdges = true;
        if (null != m_curves)
        {
          var count = m_curves.Length;
          for (int i = 0; i < count; i++)
            e.Display.DrawCurve(m_curves[i], Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor);
        }
        if (null != m_breps)
        {
          var count = m_breps.Length;
          for (int i = 0; i < count; i++)
            e.Display.DrawBrepWires(m_breps[i], Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor);
        }
        if (null != m_extrusions)
        {
          var count = m_extrusions.Length;
          for (int i = 0; i < count; i++)
            e.Display.DrawExtrusionWires(m_extrusions[i], Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor);
        }
        e.Display.DisplayPipelineAttributes.ShowSurfaceEdges = bShowEdges;

        e.Display.PopModelTransform();
      }

      /// <summary>
      /// xform stays Identity unless the command result is Success. Callers only apply it on
      /// Success.
      /// </summary>
      public Result GetTransform(out Transform xform)
      {
        xform = Transform.Identity;
        // The final transform is computed from the picked point in the active viewport of the view
        // that received the pick, not from the last mouse move.
        if (Get() == GetResult.Point)
          CalculateTransform(View().ActiveViewport, Point());

        var rc = CommandResult();
        if (rc == Rhino.Commands.Result.Success)
          xform = m_xform;
        return rc;
      }

    }

	}
}
