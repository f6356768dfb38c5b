/*
 * Binds the generic dimension edit loop to four dimension kinds: linear, angular, ordinate and
 * radial. Each class supplies only its localized command name, prompt and dialog title, a help
 * page path, a view model built in edit mode from the picked objects, and a matching panel.
 * Picking, the dialog and replacement all come from the base class. All four are marked hidden.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.UI;

namespace Commands.Commands
{
  /// <summary>
  /// The type arguments make the base loop cast picks to LinearDimensionObject and new geometry to
  /// LinearDimension.
  /// </summary>
  [CommandStyle(Style.Hidden)]
  public class LinearDimensionEditCommand : DimensionEditCommand<LinearDimensionObject, LinearDimension>
  {
    public override string EnglishName => LOC.COMMANDNAME("LinearDimensionEdit");
    protected override string CommandPrompt => Localization.LocalizeString("Linear Dimension to Edit", 8);
    protected override string DialogTitle => Localization.LocalizeString("Edit Linear Dimension", 642);
    internal override Rhino.UI.ViewModels.AnnotationViewModel AnnotationViewModel(RhinoDoc doc, LinearDimensionObject[] annotations)
    {
      // Edit mode with the whole picked array, so one dialog covers every selected linear
      // dimension at once.
      return new Rhino.UI.ViewModels.LinearDimensionViewModel(doc, annotations, Rhino.UI.ViewModels.Cep.Edit);
    }

    /// <summary>
    /// Expression-bodied, so each read builds a new panel; the base reads it once per dialog,
    /// giving every dialog its own panel.
    /// </summary>
    internal override Rhino.UI.Controls.AnnotationPanel AnnotationPanel => new Rhino.UI.Controls.LinearDimensionPanel(false);
    /// <summary>
    /// Relative help page opened by the dialog's Help button.
    /// </summary>
    protected override string HelpLink { get; } = "commands/dim.htm";
  }

  /// <summary>
  /// Same pattern as the linear command, typed to AngularDimensionObject and AngularDimension.
  /// </summary>
  [CommandStyle(Style.Hidden)]
  public class AngularDimensionEditCommand : DimensionEditCommand<AngularDimensionObject, AngularDimension>
  {
    public override string EnglishName => LOC.COMMANDNAME("AngularDimensionEdit");
    protected override string CommandPrompt => Localization.LocalizeString("Angular Dimension to Edit", 643);
    protected override string DialogTitle => Localization.LocalizeString("Edit Angular Dimension", 644);
    internal override Rhino.UI.ViewModels.AnnotationViewModel AnnotationViewModel(RhinoDoc doc, AngularDimensionObject[] annotations)
    {
      return new Rhino.UI.ViewModels.AngularDimensionViewModel(doc, annotations, Rhino.UI.ViewModels.Cep.Edit);
    }

    internal override Rhino.UI.Controls.AnnotationPanel AnnotationPanel => new Rhino.UI.Controls.AngularDimensionPanel(false);
    protected override string HelpLink { get; } = "commands/dimangle.htm";
  }

  /// <summary>
  /// Ordinate variant: picks are cast to OrdinateDimensionObject and replacements to
  /// OrdinateDimension.
  /// </summary>
  [CommandStyle(Style.Hidden)]
  public class OrdinateDimensionEditCommand : DimensionEditCommand<OrdinateDimensionObject, OrdinateDimension>
  {
    public override string EnglishName => LOC.COMMANDNAME("OrdinateDimensionEdit");
    protected override string CommandPrompt => Localization.LocalizeString("Ordinate Dimension to Edit", 645);
    protected override string DialogTitle => Localization.LocalizeString("Edit Ordinate Dimension", 704);
    internal override Rhino.UI.ViewModels.AnnotationViewModel AnnotationViewModel(RhinoDoc doc, OrdinateDimensionObject[] annotations)
    {
      return new Rhino.UI.ViewModels.OrdinateDimensionViewModel(doc, annotations, Rhino.UI.ViewModels.Cep.Edit);
    }

    /// <summary>
    /// A fresh OrdinateDimensionPanel on each access, as with the other three panels.
    /// </summary>
    internal override Rhino.UI.Controls.AnnotationPanel AnnotationPanel => new Rhino.UI.Controls.OrdinateDimensionPanel(false);
    protected override string HelpLink { get; } = "commands/dimordinate.htm";
  }


  /// <summary>
  /// Radial variant, typed to RadialDimensionObject and RadialDimension, with its help page set to
  /// the radius dimension topic.
  /// </summary>
  [CommandStyle(Style.Hidden)]
  public class RadialDimensionEditCommand : DimensionEditCommand<RadialDimensionObject, RadialDimension>
  {
    public override string EnglishName => LOC.COMMANDNAME("RadialDimensionEdit");
    protected override string CommandPrompt => Localization.LocalizeString("Radial Dimension to Edit", 705);
    protected override string DialogTitle => Localization.LocalizeString("Edit Radial Dimension", 706);
    internal override Rhino.UI.ViewModels.AnnotationViewModel AnnotationViewModel(RhinoDoc doc, RadialDimensionObject[] annotations)
    {
      return new Rhino.UI.ViewModels.RadialDimensionViewModel(doc, annotations, Rhino.UI.ViewModels.Cep.Edit);
    }

    internal override Rhino.UI.Controls.AnnotationPanel AnnotationPanel => new Rhino.UI.Controls.RadialDimensionPanel(false);
    protected override string HelpLink { get; } = "commands/dimradius.htm";
  }
}
