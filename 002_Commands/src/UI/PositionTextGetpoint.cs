/*
 * Lets the user pick a point while a text entity previews under the cursor, then returns the
 * chosen placement as a plane. Each mouse move rebuilds m_text_xform from the fixed base text
 * transform and the construction plane moved to the cursor. Dynamic drawing renders the text with
 * that transform, and GetTextPosition runs Get and maps a world XY plane through it.
 */
using Eto.Forms;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.UI
{
    class PositionTextGetpoint : GetPoint
    {
        Transform m_text_xform;
        readonly Transform m_base_text_xform;

        readonly TextEntity m_text;
        readonly Rhino.DocObjects.DimensionStyle m_dimension_style;

        public PositionTextGetpoint(RhinoDoc doc, Plane plane, TextEntity text, Rhino.DocObjects.DimensionStyle dimensionStyle)
        {
            m_text = text;
            m_dimension_style = dimensionStyle;
            var text_plane = new Plane(plane);
            var viewport = doc.Views.ActiveView.ActiveViewport;
            double dimscale = AnnotationBase.GetDimensionScale(doc, dimensionStyle, viewport);
            // Computed once with the active viewport's dimension scale, and reused on every mouse
            // move.
            m_base_text_xform = m_text.GetTextTransform(dimscale, m_dimension_style);
            m_text_xform = Transform.PlaneToPlane(m_text.Plane, text_plane);
        }

        protected override void OnMouseMove(GetPointMouseEventArgs e)
        {
            base.OnMouseMove(e);
            Plane draw_plane = new Plane(e.Viewport.ConstructionPlane()) { Origin = e.Point };
            Transform xf = Transform.PlaneToPlane(Plane.WorldXY, draw_plane);
            // The base text transform applies first, then the mapping from world XY onto the plane
            // at the cursor.
            m_text_xform = Transform.Multiply(xf, m_base_text_xform);
        }

        protected override void OnDynamicDraw(GetPointDrawEventArgs e)
        {
            base.OnDynamicDraw(e);
            e.Display.DrawText(m_text, AppearanceSettings.FeedbackColor, m_text_xform);
        }

        public Result GetTextPosition(out Plane plane)
        {
            plane = new Plane(Plane.WorldXY);
            Get();
            Result rc = CommandResult();
            if (rc == Rhino.Commands.Result.Success)
            {
                var angle = m_text.TextRotationRadians;
                var rotation = Transform.Rotation(-angle, plane.ZAxis, Point3d.Origin);
                // Right-multiplying applies the rotation by the negative text angle first, ahead
                // of the placement transform.
                m_text_xform *= (rotation);
                plane.Transform(m_text_xform);
            }
            return rc;
        }
    }
}
