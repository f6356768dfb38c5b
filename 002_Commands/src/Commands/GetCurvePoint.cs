/*
 * A GetPoint that draws a live preview of a leader curve while the user picks its points. The
 * constructor builds a NURBS curve from the points picked so far plus one extra control point.
 * OnMouseMove moves that extra point to the cursor and works out an arrowhead transform from the
 * curve's start tangent. OnDynamicDraw then draws the curve, its control polygon for degree 2, and
 * the arrowhead. The arrowhead is scaled by the dimension style, so the state set in OnMouseMove
 * must be in place before each draw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.UI.ViewModels;

namespace Commands.Commands
{
    class GetCurvePoint : GetPoint
    {
        /// <summary>
        /// Preview curve: the picked points plus a trailing rubber-band point. It stays null when
        /// too few points were passed in.
        /// </summary>
        private NurbsCurve m_nc;
        /// <summary>
        /// Maps the unit arrowhead from WorldXY onto the curve start. It keeps its last value when
        /// the tangent check in OnMouseMove fails.
        /// </summary>
        private Transform m_arrow_xform;
        private readonly Arrowhead m_arrowhead;
        private readonly DimensionStyle m_dimstyle;

        RhinoDoc doc { get; set; }

        /// <summary>
        /// Only degree 2 is kept; any other value becomes 1, and a single point also forces degree
        /// 1. The list is read but never changed here.
        /// </summary>
        public GetCurvePoint(RhinoDoc Doc, DimensionStyle dimstyle, int degree, ref List<Point3d> pts)
        {
            var arrowtype = dimstyle.LeaderArrowType;
            var arrowblockid = dimstyle.LeaderArrowBlockId;
            doc = Doc;
            m_dimstyle = dimstyle;

            if (degree != 2)
                degree = 1;
            if (pts.Count == 1)
                degree = 1;

            // An empty list leaves m_nc null, so nothing is previewed before the first pick. For
            // example, 2 points at degree 2 give 3 control points, the third a copy of the second.
            if (pts.Count >= degree)
            {
                m_nc = new NurbsCurve(degree, pts.Count + 1);
                for (int i = 0; i < pts.Count; i++)
                    m_nc.Points.SetPoint(i, pts[i]);
                // The duplicated last point is the one UpdateCurve later moves to the cursor.
                m_nc.Points.SetPoint(pts.Count, pts.Last());
                m_nc.Knots.CreateUniformKnots(1.0);
            }

            m_arrowhead = new Arrowhead(arrowtype, arrowblockid);
        }

        /// <summary>
        /// Moves the last control point to the cursor and rebuilds uniform knots, so the preview
        /// follows the mouse.
        /// </summary>
        private void UpdateCurve(Point3d point)
        {
            // Line/Curve Update
            if (m_nc != null)
            {
                int last_index = m_nc.Points.Count;
                // The curve needs at least two control points, so there is a picked point before
                // the moving one.
                if (1 < last_index)
                {
                    // dont update if the test point is too close
                    if (point.DistanceTo(m_nc.Points[last_index - 2].Location) > 0.01)
                    {
                        // The move is skipped within 0.01 of the last picked point, which keeps
                        // the final span from collapsing to zero length.
                        m_nc.Points[last_index - 1] = (ControlPoint)point;
                        m_nc.Knots.CreateUniformKnots(1.0);
                    }
                }
            }
        }

        protected override void OnMouseMove(GetPointMouseEventArgs e)
        {
            UpdateCurve(e.Point);

            // Arrow
            RhinoViewport vp = e.Viewport;
            if (m_nc != null && m_nc.Points.Count() > 1 && GetPlanarConstraint(ref vp, out Plane plane))
            {
                // TangentAtStart is a unit vector when valid, so a length above 0.9 screens out
                // the zero vector a degenerate start gives.
                Vector3d tan_v = m_nc.TangentAtStart;
                if (tan_v.Length > 0.9) // this check prevents funky arrows with bad tangent values on the starting line
                {
                    Point3d pt0 = m_nc.PointAtStart;
                    // The start point and a point one unit along the tangent are expressed in the
                    // constraint plane's own x,y coordinates.
                    pt0 = plane.ClosestPoint(pt0);
                    Point3d pt1 = pt0 + tan_v;
                    plane.Origin = pt0;
                    plane.ClosestParameter(pt1, out double x, out double y);

                    m_arrow_xform = Transform.PlaneToPlane(Plane.WorldXY, plane);
                    // Rotation(sin, cos) with sin = -y and cos = -x turns by the tangent angle
                    // plus 180 degrees. A tangent along the plane's x axis (x=1, y=0) gives a half
                    // turn. The rotation happens in WorldXY before the plane mapping.
                    m_arrow_xform *= Transform.Rotation(-y, -x, Plane.WorldXY.ZAxis, Plane.WorldXY.Origin);
                }
            }
            base.OnMouseMove(e);
        }

        protected void DrawNurbsCurveControlPolygon(DisplayPipeline dp, ref NurbsCurve nc)
        {
            var curve_color = doc.Layers.CurrentLayer.Color;
            dp.DrawCurve(m_nc, curve_color);

            // Degree 1 previews only the curve; higher degrees also show dotted control-polygon
            // edges and control points.
            if (nc.Degree > 1)
            {
                for (int i = 1; i < nc.Points.Count; i++)
                    dp.DrawDottedLine(nc.Points[i - 1].Location, nc.Points[i].Location, curve_color);
                for (int i = 0; i < nc.Points.Count; i++)
                    dp.DrawPoint(nc.Points[i].Location, PointStyle.ControlPoint, 3, curve_color);
            }
        }

        protected override void OnDynamicDraw(GetPointDrawEventArgs e)
        {
            // Draw preview 
            if (m_nc != null)
            {
                DrawNurbsCurveControlPolygon(e.Display, ref m_nc);
                if (m_nc.Points.Count > 1)
                {
                    // draw the arrowhead
                    var curve_color = doc.Layers.CurrentLayer.Color;

                    // The arrow size is the viewport's dimension scale times the style's leader
                    // arrow length. The scale is applied about the origin first, then
                    // m_arrow_xform places the arrow.
                    var scale = AnnotationBase.GetDimensionScale(e.RhinoDoc, m_dimstyle, e.Viewport);
                    scale *= m_dimstyle.LeaderArrowLength;
                    var xform = m_arrow_xform * Transform.Scale(Plane.WorldXY.Origin, scale);

                    e.Display.DrawAnnotationArrowhead(m_arrowhead, xform, curve_color);
                }
            }

            base.OnDynamicDraw(e);
        }
    }
}
