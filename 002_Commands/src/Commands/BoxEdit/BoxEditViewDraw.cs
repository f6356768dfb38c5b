/*
 * Draws box-edit feedback in the overlay pass for the document whose serial number matches its
 * view model. In global mode it draws one frame from the view model's points and shared transform
 * and previews all objects moved by that transform. In local mode it does the same for each object
 * using that object's BoxEditObject. Point size, point style and line thickness are read from the
 * pipeline on every frame. Colour is either a single frame colour or each object's draw colour.
 */
#pragma warning disable 1591

using System;
using System.Drawing;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Collections;

namespace Commands.Commands.BoxEdit
{
  internal class BoxEditViewDraw : DisplayConduit
  {
    Rhino.Display.DisplayPipeline m_dp;

    bool m_cp_solid_lines;
    bool m_cp_single_color;
    bool m_cp_hide_points;
    bool m_cp_hidden;
    Color m_cp_color;
    Color m_object_color;
    int m_n_cv_size = 2;
    Rhino.Display.PointStyle m_e_cv_style = Rhino.Display.PointStyle.ControlPoint;
    int m_n_cp_wire_thickness = 1;

    bool m_use_object_color;

    BoxEditViewModel ViewModel { get; }

    public BoxEditViewDraw(BoxEditViewModel viewModel)
    {
      ViewModel = viewModel;
      // Frame colour starts as the current layer's colour until SetGlobalBBoxColor replaces it.
      m_cp_color = viewModel.Document.Layers.CurrentLayer.Color;
    }

    public void SetGlobalBBoxColor(Color color) { m_cp_color = color; }

    bool SetDisplayPipeline(Rhino.Display.DisplayPipeline dp)
    {
      if (null == dp)
      {
        return false;
      }

      m_dp = dp;
      
      // Point size, point style and wire thickness follow the current display mode; without
      // attributes the previous values, or the defaults above, stay.
      if (null != m_dp.DisplayPipelineAttributes)
      {
        m_n_cv_size = (int)m_dp.DisplayPipelineAttributes.PointRadius;
        m_e_cv_style = m_dp.DisplayPipelineAttributes.PointStyle;
        m_n_cp_wire_thickness = m_dp.DisplayPipelineAttributes.CurveThickness;
      }

      return true;
    }

    System.Drawing.Color DrawColor()
    {
      // Object colour is used only when per-object colouring is on and single-colour mode is off;
      // otherwise the frame colour.
      return ((m_cp_single_color || !m_use_object_color) ? m_cp_color : m_object_color);
    }

    void DrawLine(Rhino.Geometry.Point3d pt0, Rhino.Geometry.Point3d p1)
    {
      if (!m_cp_hidden)
      {
        int pattern = (m_cp_solid_lines ? 0x01111111 : 0x00001111);
        m_dp.DrawPatternedLine(new Line(pt0, p1), DrawColor(), pattern, m_n_cp_wire_thickness);
      }
    }

    void DrawPoint(Rhino.Geometry.Point3d pt)
    {
      if (!m_cp_hide_points)
      {
        m_dp.DrawPoint(pt, m_e_cv_style, m_n_cv_size, DrawColor());
      }
    }

    void DrawBox(Rhino.Collections.Point3dList corners)
    {
      // Needs eight corners: 0–3 form one face and 4–7 the opposite face, with corner i joined to
      // corner i+4.
      if ((corners.Count < 8) || m_cp_hidden) return;

      DrawLine(corners[0], corners[1]);
      DrawLine(corners[1], corners[2]);
      DrawLine(corners[2], corners[3]);
      DrawLine(corners[3], corners[0]);
      DrawLine(corners[4], corners[5]);
      DrawLine(corners[5], corners[6]);
      DrawLine(corners[6], corners[7]);
      DrawLine(corners[7], corners[4]);
      DrawLine(corners[0], corners[4]);
      DrawLine(corners[1], corners[5]);
      DrawLine(corners[2], corners[6]);
      DrawLine(corners[3], corners[7]);

      // Midpoints of the four edges joining the two faces, linked into a ring halfway between
      // them.
      DrawLine((corners[0] + corners[4]) * 0.5, (corners[1] + corners[5]) * 0.5);
      DrawLine((corners[1] + corners[5]) * 0.5, (corners[2] + corners[6]) * 0.5);
      DrawLine((corners[2] + corners[6]) * 0.5, (corners[3] + corners[7]) * 0.5);
      DrawLine((corners[3] + corners[7]) * 0.5, (corners[0] + corners[4]) * 0.5);

      // Second ring, through the midpoints of edges 0–3, 1–2, 5–6 and 4–7.
      DrawLine((corners[0] + corners[3]) * 0.5, (corners[1] + corners[2]) * 0.5);
      DrawLine((corners[1] + corners[2]) * 0.5, (corners[5] + corners[6]) * 0.5);
      DrawLine((corners[5] + corners[6]) * 0.5, (corners[4] + corners[7]) * 0.5);
      DrawLine((corners[4] + corners[7]) * 0.5, (corners[0] + corners[3]) * 0.5);

      // Third ring, through the midpoints of edges 0–1, 4–5, 6–7 and 2–3.
      DrawLine((corners[0] + corners[1]) * 0.5, (corners[4] + corners[5]) * 0.5);
      DrawLine((corners[4] + corners[5]) * 0.5, (corners[6] + corners[7]) * 0.5);
      DrawLine((corners[6] + corners[7]) * 0.5, (corners[2] + corners[3]) * 0.5);
      DrawLine((corners[2] + corners[3]) * 0.5, (corners[0] + corners[1]) * 0.5);

      // Each line joins the centres of two opposite faces, e.g. the centre of face 0–3 (midpoint
      // of its diagonal 0–2) to the centre of face 4–7, so all three cross at the box centre.
      DrawLine((corners[0] + corners[2]) * 0.5, (corners[4] + corners[6]) * 0.5);
      DrawLine((corners[1] + corners[6]) * 0.5, (corners[0] + corners[7]) * 0.5);
      DrawLine((corners[0] + corners[5]) * 0.5, (corners[3] + corners[6]) * 0.5);
    }

    void DrawRectangle(Rhino.Collections.Point3dList corners)
    {
      if ((corners.Count < 4) || m_cp_hidden) return;

      DrawLine(corners[0], corners[1]);
      DrawLine(corners[1], corners[2]);
      DrawLine(corners[2], corners[3]);
      DrawLine(corners[3], corners[0]);

      // Two lines join the midpoints of opposite sides, splitting the rectangle into quarters.
      DrawLine((corners[0] + corners[1]) * 0.5, (corners[2] + corners[3]) * 0.5);
      DrawLine((corners[1] + corners[2]) * 0.5, (corners[3] + corners[0]) * 0.5);
    }

    protected override void DrawOverlay(DrawEventArgs e)
    {
      if (e.RhinoDoc == null || e.RhinoDoc.RuntimeSerialNumber != ViewModel.RuntimeSerialNumber)
        return;

      if (ViewModel.GetObjects(out var objects) < 1) return;

      if (!SetDisplayPipeline(e.Display)) return;

      // Object colours are used in local mode or when there is only one object; several objects
      // sharing one frame use the frame colour.
      m_use_object_color = ViewModel.GetLocalMode() || objects.Count == 1;

      // The pipeline's object colour is overwritten for the previews below and restored at the
      // end.
      var save_object_color = e.Display.DisplayPipelineAttributes.ObjectColor;

      if (!ViewModel.GetLocalMode())
      {
        if (ViewModel.ShowBbox)
        {
          // Points are copied before transforming so the view model's own points stay
          // untransformed; e.g. a 10-unit X translation draws every corner and the index-8 point
          // 10 units along X.
          var corners = new Rhino.Collections.Point3dList(ViewModel.Points);
          corners.Transform(ViewModel.Xform);

          // Result 0 draws the full box and 1 the flattened rectangle from rect_corners; any other
          // result draws only the extra point.
          int bbm = BoxEditViewModel.ClassifyBox(corners, out var rect_corners);

          m_object_color = objects[0].Attributes.DrawColor(e.RhinoDoc);
          if (0 == bbm)
            DrawBox(corners);
          else
          {
            if (1 == bbm)
              DrawRectangle(rect_corners);
          }

          DrawPoint(corners[8]);
        }

        // Object previews appear only while a valid, non-identity transform is pending.
        if (ViewModel.Xform.IsValid && (false == ViewModel.Xform.IsIdentity))
        {
          foreach (RhinoObject obj in objects)
          {
            m_object_color = obj.Attributes.DrawColor(e.RhinoDoc);
            if (null != obj)
            {
              e.Display.DisplayPipelineAttributes.ObjectColor =
                obj.Attributes.DrawColor(e.RhinoDoc);
              e.Display.DrawObject(obj, ViewModel.Xform);
            }
          }
        }
      }
      else
      {
        foreach (RhinoObject obj in objects)
        {
          if (null != obj)
          {
            // Objects without a matching BoxEditObject get neither frame nor preview.
            var bobj = ViewModel.FindObject(obj);
            if (null != bobj)
            {
              m_object_color = obj.Attributes.DrawColor(e.RhinoDoc);
              if (ViewModel.ShowBbox)
              {
                var corners = new Rhino.Collections.Point3dList(bobj.Points);
                corners.Transform(bobj.Xform);

                int bbm = BoxEditViewModel.ClassifyBox(corners, out var rect_corners);

                if (0 == bbm)
                  DrawBox(corners);
                else if (1 == bbm)
                  DrawRectangle(rect_corners);

                DrawPoint(corners[8]);
              }

              if (bobj.Xform.IsValid)
              {
                if (!bobj.Xform.IsIdentity)
                {
                  e.Display.DisplayPipelineAttributes.ObjectColor = DrawColor();
                  e.Display.DrawObject(obj, bobj.Xform);
                }
              }
            }
          }
        }
      }

      e.Display.DisplayPipelineAttributes.ObjectColor = save_object_color;
    }
  }
}

#pragma warning restore 1591
