/*
 * Names thirteen internal output kinds, and an unset value is Unknown, not None, because Unknown
 * is numbered zero.
 */
namespace Commands.Commands.Make2DCommand
{
  enum HiddenLineCurveOutputType
  {
    Unknown,
    VisibleLine,
    HiddenLine,
    VisibleTangent,
    HiddenTangent,
    VisibleCutPlane,
    HiddenCutPlane,
    VisibleSceneSilhouette,
    Annotation,
    Dot,
    Rectangle,
    Point,
    None
  }
}
