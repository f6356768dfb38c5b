// Stand-in for the host's annotation view models (Rhino.UI.ViewModels.AnnotationViewModel, RTextViewModel,
// RLeaderViewModel, TextDotViewModel and the dimension view models): the settings the text, leader, dot and dimension
// dialogs edit. Made for one new annotation, a model edits it in place; made for document objects (Cep.Edit), it
// edits a copy of the first and writes the shared edits to every object on CommitTextString (or gives each object's
// annotation with them from CreateCurrentAnnotation, in turn).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI.Annotations;

namespace Rhino.UI.ViewModels
{
  /// <summary>What a model is for: creating an annotation, editing objects, or editing only their text.</summary>
  public enum Cep { Create = 0, Edit = 1, Text = 2 }

  public enum RtfFontApplyModes { Default = 0, AllRuns = 1, SelectedRuns = 2 }

  public class AnnotationViewModel : ViewModel
  {
    readonly AnnotationObjectBase[] m_objects;
    readonly AnnotationBase m_original;

    public static RtfFontApplyModes RtfFontApplyMode { get; set; }

    protected AnnotationViewModel(RhinoDoc doc, AnnotationBase annotation, DimensionStyle style)
    {
      Document = doc;
      Annotation = annotation;
      if (style != null && annotation.DimensionStyleId == Guid.Empty) annotation.DimensionStyleId = style.Id;
      Mode = Cep.Create;
    }

    protected AnnotationViewModel(RhinoDoc doc, IEnumerable<AnnotationObjectBase> objects, Cep mode)
    {
      Document = doc;
      m_objects = objects.Where(o => o != null).ToArray();
      m_original = m_objects.FirstOrDefault()?.AnnotationGeometry;
      Annotation = (AnnotationBase)m_original?.Duplicate();
      Mode = mode;
    }

    public RhinoDoc Document { get; }
    public Cep Mode { get; }
    protected AnnotationBase Annotation { get; }

    public string TextString
    {
      get => Annotation?.PlainText ?? "";
      set { if (Annotation != null && Annotation.PlainText != value) { Annotation.PlainText = value ?? ""; RaisePropertyChanged(); } }
    }

    public string PlainText { get => TextString; set => TextString = value; }

    public double TextHeight
    {
      get => Annotation?.TextHeight ?? 1.0;
      set { if (Annotation != null) { Annotation.TextHeight = value; RaisePropertyChanged(); } }
    }

    public double TextRotationDegrees
    {
      get => RhinoMath.ToDegrees(Annotation?.TextRotationRadians ?? 0);
      set { if (Annotation != null) { Annotation.TextRotationRadians = RhinoMath.ToRadians(value); RaisePropertyChanged(); } }
    }

    /// <summary>Wider text than this is wrapped; the dialogs leave it unlimited.</summary>
    public double WrapWidth { get; set; } = double.MaxValue;

    public IEnumerable<string> AnnotationStyleNames => Document.DimStyles.Where(s => !s.IsDeleted).Select(s => s.Name).ToList();

    public DimensionStyle ParentDimensionStyle => Document.DimStyles.FindId(Annotation?.DimensionStyleId ?? Guid.Empty) ?? Document.DimStyles.Current;

    public string ParentDimensionStyleName
    {
      get => ParentDimensionStyle?.Name;
      set
      {
        var style = Document.DimStyles.FindName(value);
        if (style == null || Annotation == null) return;
        Annotation.DimensionStyleId = style.Id;
        RaisePropertyChanged();
      }
    }

    public List<AnnotationFontQuartet> FontQuartets => Functions.FontQuartets;
    public string SelectedFontQuartetName
    {
      get => Annotation?.FontFace;
      set { Annotation?.SetFacename(true, value); RaisePropertyChanged(); }
    }

    public TextHorizontalAlignment? HorizontalAlignment { get; set; }
    public TextVerticalAlignment? VerticalAlignment { get; set; }

    int m_next_object;

    /// <summary>
    /// Creating: the annotation itself. Editing: the next object's annotation (in turn, from the first) with the edits
    /// the model shares (text, height, style).
    /// </summary>
    public AnnotationBase CreateCurrentAnnotation()
    {
      if (m_objects == null || m_objects.Length == 0) return Annotation;
      var geometry = (AnnotationBase)m_objects[m_next_object++ % m_objects.Length].AnnotationGeometry.Duplicate();
      geometry.PlainText = Annotation.PlainText;
      geometry.TextHeight = Annotation.TextHeight;
      geometry.DimensionStyleId = Annotation.DimensionStyleId;
      return geometry;
    }

    /// <summary>Writes the edited annotation to every object being edited.</summary>
    public bool CommitTextString()
    {
      if (m_objects == null || Annotation == null) return false;
      foreach (var obj in m_objects)
      {
        var geometry = (AnnotationBase)obj.AnnotationGeometry.Duplicate();
        geometry.PlainText = Annotation.PlainText;
        geometry.TextHeight = Annotation.TextHeight;
        geometry.DimensionStyleId = Annotation.DimensionStyleId;
        Document.Objects.Replace(obj.Id, geometry);
      }
      return true;
    }

    /// <summary>Leaves the objects as they were before the dialog.</summary>
    public void CancelPreviewAndDiscardUncommittedChanges()
    {
      if (m_original != null && Annotation != null) Annotation.PlainText = m_original.PlainText;
    }
  }

  public class RTextViewModel : AnnotationViewModel
  {
    public RTextViewModel(RhinoDoc doc, TextEntity text, DimensionStyle style) : base(doc, text, style) { }
    public RTextViewModel(RhinoDoc doc, TextObject[] objects, Cep mode) : base(doc, objects, mode) { }

    public bool TextObjectScriptedBold { get; set; }
    public bool TextObjectScriptedItalic { get; set; }
    public int TextObjectType { get; set; }
    public double TextObjectThickness { get; set; } = 10;
    public bool TextObjectGrouping { get; set; }
    public bool TextObjectAllowSingleStroke { get; set; }
    public bool TextObjectMakeSmallCaps { get; set; }
    public double TextObjectSmallCapsScale { get; set; } = 80;
    public bool TextObjectAddSpacing { get; set; }
    public double TextObjectSpacing { get; set; }
    public bool TextObjectUseTextCenterToPosition { get; set; }
  }

  public class RLeaderViewModel : AnnotationViewModel
  {
    public RLeaderViewModel(RhinoDoc doc, Leader leader, DimensionStyle style) : base(doc, leader, style) { }
    public RLeaderViewModel(RhinoDoc doc, LeaderObject[] objects, Cep mode) : base(doc, objects, mode) { }
  }

  public class LinearDimensionViewModel : AnnotationViewModel
  {
    public LinearDimensionViewModel(RhinoDoc doc, LinearDimensionObject[] objects, Cep mode) : base(doc, objects, mode) { }
  }

  public class AngularDimensionViewModel : AnnotationViewModel
  {
    public AngularDimensionViewModel(RhinoDoc doc, AngularDimensionObject[] objects, Cep mode) : base(doc, objects, mode) { }
  }

  public class OrdinateDimensionViewModel : AnnotationViewModel
  {
    public OrdinateDimensionViewModel(RhinoDoc doc, OrdinateDimensionObject[] objects, Cep mode) : base(doc, objects, mode) { }
  }

  public class RadialDimensionViewModel : AnnotationViewModel
  {
    public RadialDimensionViewModel(RhinoDoc doc, RadialDimensionObject[] objects, Cep mode) : base(doc, objects, mode) { }
  }

  /// <summary>The dot dialog's settings, from a dot; CreateDotFromCurrentState makes the dot they describe.</summary>
  public class TextDotViewModel : ViewModel
  {
    string m_text, m_text2, m_face;
    int m_height;

    public TextDotViewModel(TextDot dot)
    {
      m_text = dot?.Text ?? "";
      m_text2 = dot?.SecondaryText ?? "";
      m_face = dot?.FontFace ?? "Arial";
      m_height = dot?.FontHeight ?? 14;
    }

    public string Text { get => m_text; set => SetProperty(value, ref m_text); }
    public string Text2 { get => m_text2; set => SetProperty(value, ref m_text2); }
    public string FontFace { get => m_face; set => SetProperty(value, ref m_face); }
    public int PixelHeight { get => m_height; set => SetProperty(value, ref m_height); }

    /// <summary>A new dot with these settings, at the given dot's place (or the origin).</summary>
    public TextDot CreateDotFromCurrentState(TextDot dot) =>
      new TextDot(Text, dot?.Point ?? Point3d.Origin) { SecondaryText = Text2, FontFace = FontFace, FontHeight = PixelHeight };
  }
}
