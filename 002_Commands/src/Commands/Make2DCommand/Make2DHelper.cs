/*
 * Turns the chosen Rhino objects into a flat hidden-line drawing that is added to the document.
 * The constructor sorts the visible inputs into annotations, text dots and geometry. Block
 * instances are exploded into their parts, each with its own transform. ComputeHld runs the
 * hidden-line solver on a background task for one viewport and its clipping planes, and Esc
 * cancels it. A Draw2D overload then builds a transform from hidden-line space onto a target plane
 * and hands it to Activate, which adds curves, points, the view rectangle, annotations and dots on
 * layers picked by Make2DLayerTable. Draw2D needs a successful ComputeHld first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Commands.Commands.Make2DCommand
{
  /// <summary>
  /// Holds the inputs from construction and the last solver result, so one selection can be
  /// recomputed for other views or properties and then drawn.
  /// </summary>
  class Make2DHelper
  {
    /// <summary>
    /// Assembly passed to the localization calls for the prompt and error strings.
    /// </summary>
    static readonly System.Reflection.Assembly g_assembly = typeof(Make2DHelper).Assembly;

    /// <summary>
    /// Geometry sent to the solver; each entry is passed as the tag of its own geometry, which is
    /// how Activate finds the source of an output curve.
    /// </summary>
    readonly List<HldObject> m_hld_objects = new List<HldObject>();
    /// <summary>
    /// Clipping planes given at construction; ComputeHld uses only those enabled in the viewport it
    /// receives.
    /// </summary>
    readonly ClippingPlaneObject[] m_cp_objects;
    readonly List<HldAnnotation> m_annotation_objects = new List<HldAnnotation>();
    readonly List<HldDot> m_dot_objects = new List<HldDot>();
    readonly double m_tolerance;

    /// <summary>
    /// Replaced by UpdateProperties, along with the layer table built from it.
    /// </summary>
    Make2DProperties m_properties;
    readonly RhinoDoc m_doc;
    /// <summary>
    /// Result of the last ComputeHld; null before the first call and after a cancelled or failed
    /// one.
    /// </summary>
    HiddenLineDrawing m_hidden_line_drawing;
    /// <summary>
    /// Cached 2D extents in hidden-line space; Empty means not yet computed, so Make2DBoundingBox
    /// fills it on first use.
    /// </summary>
    BoundingBox m_bbox = BoundingBox.Empty;
    /// <summary>
    /// World-space annotation extents; once SetWorldAnnotationBoundingBox sets them, they are used
    /// in place of the per-annotation boxes.
    /// </summary>
    BoundingBox m_world_ann_box = BoundingBox.Empty;
    Make2DLayerTable m_layer_table;
    /// <summary>
    /// Activate transforms this polyline in place, so its coordinates change after each drawing
    /// made with a view.
    /// </summary>
    Polyline m_view_rectangle;
    bool m_is_parallel_view = false;
    string m_description;
    bool m_use_world_ann_box = false;
    /// <summary>
    /// Clipping planes applied in every ComputeHld whatever their viewport list says, unlike
    /// m_cp_objects.
    /// </summary>
    ClippingPlaneObject[] m_active_cps = null;

    public Make2DHelper(RhinoDoc doc, ObjRef[] objRefs, ClippingPlaneObject[] cpObs, Make2DProperties inProperties, Polyline viewRectangle, bool isParallelView)
    {
      m_doc = doc;
      m_properties = inProperties;
      m_layer_table = new Make2DLayerTable(doc, m_properties);
      m_cp_objects = cpObs;
      m_tolerance = doc.ModelAbsoluteTolerance;
      m_view_rectangle = viewRectangle;
      m_is_parallel_view = isParallelView;
      foreach (ObjRef objRef in objRefs)
      {
        // Null references and hidden objects add nothing to the drawing.
        if (objRef == null)
          continue;
        RhinoObject rh_obj = objRef.Object();
        if (rh_obj == null || !rh_obj.Visible)
          continue;

        // At most one of the three casts succeeds; anything that is not an annotation, dot or
        // instance falls through to plain geometry.
        AnnotationObjectBase ann_obj = rh_obj as AnnotationObjectBase;
        InstanceObject inst_obj = rh_obj as InstanceObject;
        TextDotObject dot_obj = rh_obj as TextDotObject;

        if (ann_obj != null)
        {
          AnnotationBase ann = ann_obj.Geometry as AnnotationBase;
          if (ann != null)
          {
            // Keeps the annotation's plane normal so the draw step can test whether the text faces
            // the view.
            HldAnnotation hldann = new HldAnnotation(ann_obj, (uint)rh_obj.Attributes.LayerIndex, ann.Plane.Normal);
            m_annotation_objects.Add(hldann);
          }
        }
        else if (dot_obj != null)
        {
          TextDot dt = dot_obj.Geometry as TextDot;
          if (dt != null)
          {
            HldDot hldot = new HldDot(dot_obj, (uint)rh_obj.Attributes.LayerIndex);
            m_dot_objects.Add(hldot);
          }
        }
        else if (inst_obj != null)
        {
          RhinoObject[] rhino_objects;
          ObjectAttributes[] attributes;
          Transform[] xforms;
          // Explodes the block into its parts, each with a transform that places it in world
          // space.
          inst_obj.Explode(true, out rhino_objects, out attributes, out xforms);
          // If the three arrays differ in length, the whole instance is skipped.
          if (rhino_objects.Length == attributes.Length && rhino_objects.Length == xforms.Length)
          {
            for (int i = 0; i < rhino_objects.Length; i++)
            {
              // Parts that are hidden or locked are left out, though a top-level object is
              // filtered only by visibility.
              if (!rhino_objects[i].Visible || rhino_objects[i].IsLocked)
                continue;
              ann_obj = rhino_objects[i] as AnnotationObjectBase;
              dot_obj = rhino_objects[i] as TextDotObject;
              if (ann_obj != null)
              {
                AnnotationBase ann = ann_obj.Geometry as AnnotationBase;
                if (ann != null)
                {
                  // Annotations and dots inside a block take the layer of the instance itself;
                  // plain parts below use the layer in their own attributes.
                  HldAnnotation hldann = new HldAnnotation(ann_obj, (uint)rh_obj.Attributes.LayerIndex, ann.Plane.Normal, xforms[i]);
                  m_annotation_objects.Add(hldann);
                }
              }
              else if (dot_obj != null)
              {
                TextDot dot = dot_obj.Geometry as TextDot;
                if (dot != null)
                {
                  HldDot hldott = new HldDot(dot_obj, (uint)rh_obj.Attributes.LayerIndex, xforms[i]);
                  m_dot_objects.Add(hldott);
                }
              }
              else
              {
                HldObject ho = new HldObject(rhino_objects[i].Geometry, xforms[i], rhino_objects[i].Id, (uint)attributes[i].LayerIndex);
                m_hld_objects.Add(ho);
              }
            }
          }
        }
        else
        {
          // A plain object is already in world space, so it gets the identity transform.
          HldObject ho = new HldObject(rh_obj.Geometry, Transform.Identity, rh_obj.Id, (uint)rh_obj.Attributes.LayerIndex);
          m_hld_objects.Add(ho);
        }
      }
    }

    /// <summary>
    /// Swaps the output settings without touching the solver result or the cached box, so a drawing
    /// can be redrawn with new layers or styles without running ComputeHld again.
    /// </summary>
    public void UpdateProperties(Make2DProperties inProperties, bool isParallelView, Polyline rectPline)
    {
      m_properties = inProperties;
      m_is_parallel_view = isParallelView;
      m_view_rectangle = rectPline;
      // The layer table depends on the properties, so it is rebuilt along with them.
      m_layer_table = new Make2DLayerTable(m_doc, m_properties);
    }

    public void AddActiveClippingPlanes(ClippingPlaneObject[] activeCps)
    {
      m_active_cps = activeCps;
    }    

    public int DotObjectsCount()
    {
      return m_dot_objects.Count();
    }

    public int AnnotationObjectsCount()
    {
      return m_annotation_objects.Count();
    }

    /// <summary>
    /// Runs the hidden-line solver for vp and stores the result. Returns false when the user
    /// cancels or the solver returns null, and then m_hidden_line_drawing stays null.
    /// </summary>
    public bool ComputeHld(ViewportInfo vp, string description)
    {
      m_description = description;
      // A new result makes the old extents stale, so the cached box is cleared with the old
      // drawing.
      if (m_hidden_line_drawing != null)
      {
        m_hidden_line_drawing.Dispose();
        m_bbox = BoundingBox.Empty;
      }
      m_hidden_line_drawing = null;
      HiddenLineDrawingParameters hld_params = new HiddenLineDrawingParameters
      {
        AbsoluteTolerance = m_tolerance,
        IncludeTangentEdges = m_properties.ShowTangents,
        IncludeHiddenCurves = m_properties.CreateHidden
      };
      // A perspective target that is invalid or in front of the near plane is moved to the middle
      // of the frustum. For example, near 1 and far 100 give a target distance of 50.5.
      if (vp.IsPerspectiveProjection)
      {
        double tod = vp.TargetDistance(false);
        double frustum_near = vp.FrustumNear;
        double frustum_far = vp.FrustumFar;
        if (!RhinoMath.IsValidDouble(tod) || tod < frustum_near)
        {
          tod = 0.5 * (frustum_near + frustum_far);
          vp.SetFrustumNearFar(frustum_near, frustum_far, 0.0, 0.0, tod);
        }
      }
      hld_params.SetViewport(vp);
      if (m_cp_objects != null)
      {
        foreach (ClippingPlaneObject cpOb in m_cp_objects)
        {
          Guid vid = vp.Id;
          // A construction-time clipping plane counts only if it is enabled in this viewport,
          // found by comparing the viewport Id.
          if (cpOb.ClippingPlaneGeometry.ViewportIds().Contains(vid))
          {
            Plane cp = cpOb.ClippingPlaneGeometry.Plane;
            cp.Flip();
            hld_params.AddClippingPlane(cp);
          }
        }
      }

      if (m_active_cps != null)
      {
        foreach (ClippingPlaneObject active_cp in m_active_cps)
        {
          Plane cp = active_cp.ClippingPlaneGeometry.Plane;
          cp.Flip();
          hld_params.AddClippingPlane(cp);
        }
      }

      foreach (HldObject hldob in m_hld_objects)
      {
        // The HldObject is passed as the tag so each output segment can be traced back to its
        // source object and layer.
        hld_params.AddGeometry(hldob.Geom, hldob.Xform, hldob);
      }

      GetCancel gc = new GetCancel();
      gc.SetCommandPrompt(m_description + Rhino.UI.Localization.LocalizeString(" Press Esc to cancel", g_assembly, 803));
      gc.ProgressReporting = true;
      // The solver runs on a worker thread with the cancel token and progress reporter, while
      // gc.Wait keeps the command responsive and returns a non-Success result on Esc.
      var hld_task = Task.Run(() => HiddenLineDrawing.Compute(hld_params, true, gc.Progress, gc.Token), gc.Token);
      Result result = gc.Wait(hld_task, m_doc);
      bool rc = false;
      if (result == Result.Success)
      {
        // The task result is read only after Success, so a cancelled task is never waited on here.
        m_hidden_line_drawing = hld_task.Result;
        rc = m_hidden_line_drawing != null;
      }
      return rc;
    }

    /// <summary>
    /// Fixes the annotation extents used by later bounding-box requests, for example a box gathered
    /// over several views by AnnotationBoxWorldAxisViews.
    /// </summary>
    public void SetWorldAnnotationBoundingBox(BoundingBox box)
    {
      m_world_ann_box = box;
      m_use_world_ann_box = true;
    }
    
    
    /// <summary>
    /// Computes the extents once per solver result and reuses them. It includes hidden curves only
    /// when they will be drawn, then adds annotation extents. It needs a non-null
    /// m_hidden_line_drawing.
    /// </summary>
    public BoundingBox Make2DBoundingBox()
    {
      if (!m_bbox.IsValid) {
        m_bbox = m_hidden_line_drawing.BoundingBox(m_properties.CreateHidden);
            UnionAnnotationBox(ref m_bbox);
      }
      return m_bbox;
    }

    /// <summary>
    /// Adds annotation extents to box: the fixed world box if one was set, otherwise the box of
    /// each annotation and dot that will be drawn.
    /// </summary>
    bool UnionAnnotationBox(ref BoundingBox box)
    {
      if ( m_use_world_ann_box )
      {
        // The eight corners are mapped into hidden-line space and boxed again, because a
        // world-aligned box does not stay axis-aligned after the view transform.
        Point3d[] corners = m_world_ann_box.GetCorners();
        if ( corners != null )
        {
          box.Union(new BoundingBox(corners, m_hidden_line_drawing.WorldToHiddenLine));
          return true;
        }
      }
      else if ( GetUnionAnnotationBox(ref box) )
        return true;
      return false;
    }

    /// <summary>
    /// Uses the same tests as Activate so the box matches what is drawn: annotations that lie flat
    /// to a parallel view, and dots only in parallel views. Always returns true.
    /// </summary>
    bool GetUnionAnnotationBox(ref BoundingBox box)
    {
      foreach (HldAnnotation ha in m_annotation_objects)
      {
        if (ha.Annotation != null && HLR_FlatToView(ha, m_hidden_line_drawing.Viewport))
        {
          box.Union(ha.Annotation.Geometry.GetBoundingBox(m_hidden_line_drawing.WorldToHiddenLine));       
        }
      }

      foreach (HldDot hd in m_dot_objects)
      {
        if (hd.Dot != null && m_hidden_line_drawing.Viewport.IsParallelProjection)
        {
          box.Union(hd.Dot.Geometry.GetBoundingBox(m_hidden_line_drawing.WorldToHiddenLine));
        }
      }
      return true;
    }

    /// <summary>
    /// Unions in world coordinates every annotation whose normal points along planViewPlane.Normal,
    /// plus every text dot regardless of the plane.
    /// </summary>
    void GetWorldAnnotationBox(ref BoundingBox box, Plane planViewPlane)
    {
      foreach (HldAnnotation ha in m_annotation_objects)
      {
        // Only the same direction counts here, not the opposite one, unlike the view test, which
        // checks both.
        if (ha.Annotation != null && ha.Annotation.Geometry != null && HLR_FlatToView(ha.Normal, planViewPlane.Normal))
        {
          box.Union(ha.Annotation.Geometry.GetBoundingBox(true));
        }
      }

      foreach (HldDot hd in m_dot_objects)
      {
        if (hd.Dot != null && hd.Dot.Geometry != null)
        {
          box.Union(hd.Dot.Geometry.GetBoundingBox(true));
        }
      }
    }

    /// <summary>
    /// Gathers the world extents of annotations facing one of three axis directions. The first
    /// plane is spanned by X and Z, so its normal is -Y; the other two are +Z and +X.
    /// </summary>
    public BoundingBox AnnotationBoxWorldAxisViews()
    {
      BoundingBox box = BoundingBox.Empty;
      Plane[] world_plane = new Plane[3];
      Plane planView = new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.ZAxis);

      world_plane[0] = planView;
      world_plane[1] = Plane.WorldXY;
      world_plane[2] = Plane.WorldYZ;

      for (int i = 0; i < 3; i++)
        GetWorldAnnotationBox(ref box, world_plane[i]);
      return box;
    }

    /// <summary>
    /// Places the drawing at its natural scale. With left justification, the lower-left corner of
    /// the 2D box lands on basePoint; otherwise basePoint is only added as an offset. Throws if no
    /// drawing has been computed.
    /// </summary>
    public void Draw2D(Point2d basePoint, Plane drawPlane, JustificationStyle placement, double scale, bool isView)
    {
      if ( m_hidden_line_drawing == null )
        throw new NullReferenceException(Rhino.UI.Localization.LocalizeString("Draw2D called with null m_hidden_line_drawing", g_assembly, 804));
      
      Transform t;

      // flatten points (project to world XY plane)
      t = Transform.PlanarProjection(Plane.WorldXY);

      // find 2D bounding box of flattened geometry
      BoundingBox box = Make2DBoundingBox();

      // transform from X-Y plane to the target plane 
      Transform xy_to_target = Transform.PlaneToPlane(Plane.WorldXY, drawPlane);

      // Example: basePoint (10,5) with box.Min (2,3) and LeftJustified gives delta (8,2), which
      // moves the corner (2,3) onto (10,5).
      Vector2d delta = new Vector2d(basePoint.X, basePoint.Y);

      if (placement == JustificationStyle.LeftJustified)
      // translate so left-bottom of the 2D bounding box will land on the base point
        delta -= new Vector2d(box.Min.X, box.Min.Y);

      // Transforms apply right to left: flatten onto world XY, move by delta, then map XY onto
      // drawPlane.
      t = Transform.Translation(new Vector3d(delta.X, delta.Y, 0));
      t = xy_to_target * t;

      // combined flattening, translating, and any plane-to-plane transformation
      t = t * Transform.PlanarProjection(Plane.WorldXY);
      Activate(m_hidden_line_drawing, m_layer_table, m_annotation_objects.ToArray(), m_dot_objects.ToArray(), t, isView);
    }
        
    /// <summary>
    /// Fits the drawing inside a basePoint-plus-diagonal rectangle on drawPlane, centred and scaled
    /// evenly. Returns false when no drawing exists.
    /// </summary>
    public bool Draw2D(Point2d basePoint, Plane drawPlane, JustificationStyle placement, Vector2d diagonal, bool isView)
    {
      if (m_hidden_line_drawing == null)
        return false;
      // find 2D bounding box of flattened geometry
      BoundingBox box = Make2DBoundingBox();

      // find scale factor to make diagonal have desired length
      double scale = double.MaxValue;
      // Takes the smaller of the two axis ratios so both extents fit. For example, a 20 by 10 box
      // and a 10 by 10 diagonal give 0.5 and 1.0, so the scale is 0.5.
      if (box.Diagonal[0] > 0.0)
        {
        double xscale = diagonal.X / box.Diagonal[0];
        scale = xscale;
        }
      if (box.Diagonal[1] > 0.0)
        {
        double yscale = diagonal.Y / box.Diagonal[1];
        scale = Math.Min(scale, yscale);
        }

      // When both extents are zero, neither ratio was taken and the drawing is left unscaled.
      if (scale.Equals(double.MaxValue))
        scale = 1.0;

      // scale about origin with scala factor
      Transform scale_xform = Transform.Scale(Plane.WorldXY, scale, scale, scale);


      // translate so that center of 2d bounding box lands on world origin
      Vector2d offset = new Vector2d(box.Center.X, box.Center.Y);
      offset *= -1.0;
      Transform center_xform = Transform.Translation(offset.X, offset.Y, 0.0);

      // translate from world XY plane to the target plane and translate so that 
      // center of drawing lands in the middle of the target rectangle
      Transform xy_to_target = Transform.PlaneToPlane(Plane.WorldXY, drawPlane);
      // Target for the box centre: the middle of the rectangle whose corner is basePoint.
      Vector2d delta = new Vector2d(basePoint.X + 0.5 * diagonal.X, basePoint.Y + 0.5 * diagonal.Y);
      Transform middle = Transform.Translation(delta.X, delta.Y, 0);

      // combine all three transformations, an then flatten points into world XY plane          
      Transform t = Transform.PlanarProjection(Plane.WorldXY);
      // Applied right to left: flatten, move the box centre to the origin, scale about the origin,
      // move to the rectangle middle, then map onto drawPlane.
      t = xy_to_target * middle * scale_xform * center_xform * t;
      Activate(m_hidden_line_drawing, m_layer_table, m_annotation_objects.ToArray(), m_dot_objects.ToArray(), t, isView);
      return true;
    }
    
    /// <summary>
    /// An annotation is drawn only in a parallel view, and only when its normal points toward or
    /// away from the camera.
    /// </summary>
    bool HLR_FlatToView(HldAnnotation ha, ViewportInfo view)
    {
      if ( !view.IsParallelProjection )
        return false;
      bool rc = HLR_FlatToView(ha.Normal, -1.0 * view.CameraDirection);
      if ( !rc )
        rc = HLR_FlatToView(ha.Normal, 1.0 * view.CameraDirection);
      return rc;
    }

    bool HLR_FlatToView(Vector3d annNormal, Vector3d cplaneNormal)
    {
         // For unit vectors, a dot product above 0.998 means the angle between them is under about
         // 3.6 degrees.
         return (annNormal * cplaneNormal) > .998;
      }

    /// <summary>
    /// Adds the solved drawing to the document. Curves and points are already in hidden-line space,
    /// so they use only hldToPage. Annotations and dots are still in world space, so they use
    /// xform, which also contains the world-to-hidden-line step.
    /// </summary>
    void Activate(HiddenLineDrawing hld, 
                        Make2DLayerTable layerTable, 
                        HldAnnotation[] annotation,
                        HldDot[] dot,
                        Transform hldToPage,
                        bool isView)         
    {
      // World-to-page transform for annotations, dots and the view rectangle.
      var xform = hldToPage * hld.WorldToHiddenLine;
      Transform xfor = Transform.Identity;
      // If we have a view rectangle, convert the rectangle from the current cplane to World 
      //coordinates and draw it in drawing on view layout. Translate the drawing from cplane
      // to world so the viewport rectangle and drawing are on the same coordinates.
      if (m_view_rectangle != null & isView)
      {
        // The rectangle is expected in world coordinates here. Its lower-left page corner then
        // sets the translation xfor, which is applied to every output so the rectangle starts at
        // the world origin.
        m_view_rectangle.Transform(xform);
        Point3d m = m_view_rectangle.BoundingBox.Min;
        xfor = Transform.Translation(new Vector3d(Point3d.Origin - m));
        xform = xfor * xform;
      }
      // Maps each new object id to the id of its source object, for grouping at the end.
      var ids_to_group = new Dictionary<Guid, Guid>();

      foreach (HiddenLineDrawingSegment iterator in hld.Segments)
      {
        if (iterator == null)
          continue;
        if (iterator.ParentCurve == null)
          continue;
        // Segments with no silhouette type produce no output.
        if (iterator.ParentCurve.SilhouetteType == SilhouetteType.None)
          continue;
        HiddenLineCurveOutputType ctyp;
        // User cut-plane edges are drawn when visible, or when hidden if hidden curves are on;
        // system cut-plane edges are never drawn.
        if (iterator.ParentCurve.SilhouetteType == SilhouetteType.UserCutPlane)
        {
          if (iterator.SegmentVisibility == HiddenLineDrawingSegment.Visibility.Visible)
            ctyp = HiddenLineCurveOutputType.VisibleCutPlane;
          else if ((layerTable.CreateHidden) && (iterator.SegmentVisibility == HiddenLineDrawingSegment.Visibility.Hidden))
            ctyp = HiddenLineCurveOutputType.HiddenCutPlane;
          else
            ctyp = HiddenLineCurveOutputType.None;
        }
        else if (iterator.ParentCurve.SilhouetteType == SilhouetteType.SystemCutPlane)
          ctyp = HiddenLineCurveOutputType.None;
        else if (iterator.ParentCurve.SilhouetteType == SilhouetteType.CurveOnSurface)
        {
          // Tangent edges appear only when ShowTangents is on; hidden ones also need CreateHidden.
          if ((layerTable.ShowTangents) && (iterator.SegmentVisibility == HiddenLineDrawingSegment.Visibility.Visible))
            ctyp = HiddenLineCurveOutputType.VisibleTangent;
          else if ((layerTable.ShowTangents) && (layerTable.CreateHidden) && (iterator.SegmentVisibility == HiddenLineDrawingSegment.Visibility.Hidden))
            ctyp = HiddenLineCurveOutputType.HiddenTangent;
          else
            ctyp = HiddenLineCurveOutputType.None;
        }
        else if (iterator.SegmentVisibility == HiddenLineDrawingSegment.Visibility.Visible)
        {
          // Visible outline segments are marked as scene silhouettes only when that output is
          // enabled; otherwise they are ordinary visible lines.
          if (m_properties.CreateSceneSilhouette && iterator.IsSceneSilhouette)
          {
            ctyp = HiddenLineCurveOutputType.VisibleSceneSilhouette;
          }
          else
          {
            ctyp = HiddenLineCurveOutputType.VisibleLine;
          }
        }
        else if ((layerTable.CreateHidden) && (iterator.SegmentVisibility == HiddenLineDrawingSegment.Visibility.Hidden))
          ctyp = HiddenLineCurveOutputType.HiddenLine;
        else
          ctyp = HiddenLineCurveOutputType.None;
          
        if (ctyp == HiddenLineCurveOutputType.None)
          continue;
        int layerIndex = -1;
        ObjectAttributes attributes = new ObjectAttributes();
        HiddenLineDrawingObject sourceObj = iterator.ParentCurve.SourceObject;
        if ((sourceObj?.Tag is HldObject hldObject))
        {
          RhinoObject rhObj = m_doc.Objects.Find(hldObject.Id);
          InstanceObject instObj = rhObj as InstanceObject;
          // For an id that resolves to an instance, default attributes are kept and only the layer
          // recorded at construction is used.
          if ( instObj != null )
          {
            layerIndex = (int)hldObject.LayerIndex;
          }
          else if (rhObj != null)
          {         
            layerIndex = rhObj.Attributes.LayerIndex;
            // A copy of the source attributes is edited so the source object is untouched. The
            // material is cleared because the output is plain curves.
            attributes = rhObj.Attributes.Duplicate();        
            attributes.MaterialIndex = -1;

            // FromInputObjects copies layer-driven colour onto the object, so the look survives
            // the move to the output layer. ByOutputLayers makes every property follow the output
            // layer instead.
            if ( m_properties.OutputProperties == OutputProperties.FromInputObjects )
            {
              if ( rhObj.Attributes.ColorSource == ObjectColorSource.ColorFromLayer )
              {
                attributes.ColorSource = ObjectColorSource.ColorFromObject;
                attributes.ObjectColor = m_doc.Layers[layerIndex].Color;
              }
              if ( rhObj.Attributes.PlotColorSource == ObjectPlotColorSource.PlotColorFromLayer )
              {
                attributes.PlotColorSource = ObjectPlotColorSource.PlotColorFromObject;
                attributes.PlotColor = m_doc.Layers[layerIndex].PlotColor;
              }
              // Cut-plane curves and scene silhouettes keep a by-layer plot weight, so the output
              // layer decides how heavy they are.
              if (rhObj.Attributes.PlotWeightSource == ObjectPlotWeightSource.PlotWeightFromLayer &&
                 iterator.ParentCurve.SilhouetteType != SilhouetteType.UserCutPlane &&
                 ctyp != HiddenLineCurveOutputType.VisibleSceneSilhouette)
              {
                attributes.PlotWeightSource = ObjectPlotWeightSource.PlotWeightFromObject;
                attributes.PlotWeight = m_doc.Layers[layerIndex].PlotWeight;
              }
              else
              {
                attributes.PlotWeightSource = ObjectPlotWeightSource.PlotWeightFromLayer;
              }
            }
            else if (m_properties.OutputProperties == OutputProperties.ByOutputLayers)
            {
              attributes.ColorSource = ObjectColorSource.ColorFromLayer;
              attributes.LinetypeSource = ObjectLinetypeSource.LinetypeFromLayer;
              attributes.PlotColorSource = ObjectPlotColorSource.PlotColorFromLayer;
              attributes.PlotWeightSource = ObjectPlotWeightSource.PlotWeightFromLayer;
            }

        }
        }
        // A segment whose source could not be found keeps layerIndex -1 and is skipped.
        if (layerIndex >= 0)
        {
          // Picks the output layer from the source layer and the curve type; a negative result
          // keeps the source layer.
          int hiddenLayerIndex = layerTable.GetLayerIndex(layerIndex, ctyp);
          if (hiddenLayerIndex >= 0)
            attributes.LayerIndex = hiddenLayerIndex;
          attributes.RemoveFromAllGroups();
          Curve curve = iterator.CurveGeometry.DuplicateCurve();
          if (curve != null)
          {
            curve.Transform(hldToPage);
            // Applied after the page transform, so segments shorter than 1e-12 in page units are
            // removed.
            curve.RemoveShortSegments(1e-12);
            curve.Transform(xfor);
            Guid id = m_doc.Objects.AddCurve(curve, attributes);
            m_doc.Objects.Select(id);
            // Scene-silhouette copies on their own layer are not grouped with their source
            // object's other output.
            if (sourceObj?.Tag is HldObject sourceObject && ctyp != HiddenLineCurveOutputType.VisibleSceneSilhouette)
            {
              RhinoObject child = m_doc.Objects.Find(sourceObject.Id);
              ids_to_group.Add(id, child.Id);
            }
          }

          // A scene silhouette is also written a second time as an ordinary visible line on the
          // visible-line layer, and that copy is grouped with its source.
          if ( ctyp == HiddenLineCurveOutputType.VisibleSceneSilhouette )
          {
            ctyp = HiddenLineCurveOutputType.VisibleLine;
            hiddenLayerIndex = layerTable.GetLayerIndex(layerIndex, ctyp);
            if ( hiddenLayerIndex >= 0 )
            {
              attributes.LayerIndex = hiddenLayerIndex;
              Guid id = m_doc.Objects.AddCurve(curve, attributes);
              m_doc.Objects.Select(id);
              if ( sourceObj?.Tag is HldObject sourceObject2 )
              {
                RhinoObject child = m_doc.Objects.Find(sourceObject2.Id);
                ids_to_group.Add(id, child.Id);
              }
            }
          }
        }
      }
      foreach (HiddenLineDrawingPoint iterator in hld.Points)
        {
        if (iterator == null)
            continue;
        // Points have only visible or hidden types. Unlike segments, hidden points do not check
        // CreateHidden here.
        HiddenLineCurveOutputType ctyp;
        if (iterator.PointVisibility == HiddenLineDrawingPoint.Visibility.Visible)
          ctyp = HiddenLineCurveOutputType.VisibleLine;
        else if (iterator.PointVisibility == HiddenLineDrawingPoint.Visibility.Hidden)
          ctyp = HiddenLineCurveOutputType.HiddenLine;
        else
          ctyp = HiddenLineCurveOutputType.None;
        if (ctyp == HiddenLineCurveOutputType.None)
          continue;
        int layerIndex = -1;
        ObjectAttributes attributes = new ObjectAttributes();

        HiddenLineDrawingObject sourceObj = iterator.SourceObject;
        if ((sourceObj?.Tag is HldObject hldObject))
        {
          RhinoObject rhObj = m_doc.Objects.Find(hldObject.Id);
          InstanceObject instObj = rhObj as InstanceObject;
          if ( instObj != null )
          {
            layerIndex = (int)hldObject.LayerIndex;
          }
          else if (rhObj != null)
          {
            layerIndex = rhObj.Attributes.LayerIndex;
            attributes = rhObj.Attributes.Duplicate();
            attributes.MaterialIndex = -1;

            if ( m_properties.OutputProperties == OutputProperties.FromInputObjects )
            {
              if ( rhObj.Attributes.ColorSource == ObjectColorSource.ColorFromLayer )
              {
                attributes.ColorSource = ObjectColorSource.ColorFromObject;
                attributes.ObjectColor = m_doc.Layers[layerIndex].Color;
              }
              if ( rhObj.Attributes.PlotColorSource == ObjectPlotColorSource.PlotColorFromLayer )
              {
                attributes.PlotColorSource = ObjectPlotColorSource.PlotColorFromObject;
                attributes.PlotColor = m_doc.Layers[layerIndex].PlotColor;
              }
              // In FromInputObjects mode, points always get the layer plot weight baked onto the
              // object; no type is exempt as it is for curves.
              attributes.PlotWeightSource = ObjectPlotWeightSource.PlotWeightFromObject;
              attributes.PlotWeight = m_doc.Layers[layerIndex].PlotWeight;
            }
            else if (m_properties.OutputProperties == OutputProperties.ByOutputLayers)
            {
              attributes.ColorSource = ObjectColorSource.ColorFromLayer;
              attributes.LinetypeSource = ObjectLinetypeSource.LinetypeFromLayer;
              attributes.PlotColorSource = ObjectPlotColorSource.PlotColorFromLayer;
              attributes.PlotWeightSource = ObjectPlotWeightSource.PlotWeightFromLayer;
            }
          }
        }
        if (layerIndex >= 0)
        {
          int hiddenLayerIndex = layerTable.GetLayerIndex(layerIndex, ctyp);
          if (hiddenLayerIndex >= 0)
            attributes.LayerIndex = hiddenLayerIndex;
          attributes.RemoveFromAllGroups();
          Point3d pt = iterator.Location;
          pt.Transform(hldToPage);
          pt.Transform(xfor);
          Guid id = m_doc.Objects.AddPoint(pt, attributes);
          m_doc.Objects.Select(id);
          if (sourceObj?.Tag is HldObject sourceObject && ctyp != HiddenLineCurveOutputType.VisibleSceneSilhouette)
          {
            RhinoObject child = m_doc.Objects.Find(sourceObject.Id);
            ids_to_group.Add(id, child.Id);
          }
        }
      }
      // add to group if creating groups is true
      if (m_properties.CreateGroup)
      {
        // Every output id is paired with its source id, and one new group is made for each
        // distinct source. All curves and points from one object then end up in the same group.
        var sorted_ids = ids_to_group.OrderBy(kv => kv.Value).ToList();
        var gindices = new Dictionary<Guid, int>();
        foreach (KeyValuePair<Guid, Guid> id in ids_to_group)
        {
          int gidx;
          if (!gindices.TryGetValue(id.Value, out gidx))
          {
            gidx = m_doc.Groups.Add();
            gindices.Add(id.Value, gidx);
          }
          m_doc.Groups.AddToGroup(gidx, id.Key);
        }
      }

      //Make the view rectangle
      if (m_properties.ShowViewRectangle && ((m_properties.LayoutStyle == LayoutStyle.ViewProjection)||
        (m_properties.LayoutStyle == LayoutStyle.CPlane && m_is_parallel_view)))
      {
        if(m_view_rectangle != null)
        {
          // Layer 0 is passed as the source layer, so the output layer comes from the Rectangle
          // type.
          int hiddenLayerIndex = layerTable.GetLayerIndex(layertable_index: 0, ctyp: HiddenLineCurveOutputType.Rectangle);
          ObjectAttributes attributes = new ObjectAttributes();
          if (hiddenLayerIndex >= 0)
            attributes.LayerIndex = hiddenLayerIndex;
          // With isView false, xfor is the identity and the rectangle is added as it is.
          m_view_rectangle.Transform(xfor);
          Guid id = m_doc.Objects.AddPolyline(m_view_rectangle, attributes);
          m_doc.Objects.Select(id);
        }
      }

      foreach (HldAnnotation iterator in annotation)
      {
        if (iterator.Annotation != null && HLR_FlatToView(iterator, hld.Viewport))
        {
          HiddenLineCurveOutputType ctyp = HiddenLineCurveOutputType.Annotation;
          int hiddenLayerIndex = layerTable.GetLayerIndex((int)iterator.LayerIndex, ctyp);

          // Adds a transformed copy without removing the original. The block transform is applied
          // first, then world to page.
          Guid the_annotation_id = m_doc.Objects.Transform(iterator.Annotation, (xform * iterator.Xform), false);
          if (the_annotation_id != Guid.Empty) 
          {
            // The copy is moved to the annotation output layer and removed from any groups it
            // inherited from the source.
            ObjectAttributes attributes = iterator.Annotation.Attributes.Duplicate();
            attributes.LayerIndex = hiddenLayerIndex;
            attributes.RemoveFromAllGroups();
            m_doc.Objects.ModifyAttributes(the_annotation_id, attributes, true);
            m_doc.Objects.Select(the_annotation_id);
          }
        }
      }
      foreach (HldDot iterator in dot)
      {
        // Dots are drawn only from parallel views, matching the test used for the bounding box.
        if (iterator.Dot != null && hld.Viewport.IsParallelProjection)
        {
          HiddenLineCurveOutputType ctyp = HiddenLineCurveOutputType.Dot;
          int hiddenLayerIndex = layerTable.GetLayerIndex((int)iterator.LayerIndex, ctyp);
          if (iterator.Dot.DuplicateGeometry() is TextDot td)
            {
              ObjectAttributes attributes = iterator.Dot.Attributes.Duplicate();
              attributes.LayerIndex = hiddenLayerIndex;
              attributes.RemoveFromAllGroups();
              // The duplicated dot is moved with the same world-to-page and block transform as
              // annotations.
              td.Transform(xform * iterator.Xform);
              Guid id = m_doc.Objects.AddTextDot(td, attributes);
              if (id != Guid.Empty)
                  m_doc.Objects.Select(id);
            }
        }
      }
    }

    /// <summary>
    /// Builds a parallel view looking straight down onto cplane that encloses the box. For a box
    /// whose diagonal length is 10, the radius is 5, the camera sits 10 units above the centre
    /// along the normal, the frustum is 10 units wide, and near and far are 5 and 15. A sphere of
    /// radius 5 around the centre therefore lies between them.
    /// </summary>
    public static ViewportInfo GetPlanView(Plane cplane, BoundingBox bbox)
    {
      Point3d pt = bbox.Center;
      double radius = bbox.Diagonal.Length / 2;
        // Backs the camera off along the normal by twice the radius so the whole bounding sphere
        // is in front of it.
        pt += 2.0 * radius * cplane.Normal;
      ViewportInfo viewInfo = new ViewportInfo();
        viewInfo.ChangeToParallelProjection(false);
        viewInfo.SetCameraLocation(pt);
        viewInfo.SetCameraDirection(-cplane.Normal);
        viewInfo.SetCameraUp(cplane.YAxis);
        viewInfo.SetFrustum(-radius, radius, -radius, radius, radius, 3.0 * radius);
        return viewInfo;
    }

    /// <summary>
    /// Same as the plan view above, but starts from a copy of another viewport's settings; a null
    /// viewport falls back to the default.
    /// </summary>
    public static ViewportInfo GetPlanView(RhinoViewport other_view, Plane cplane, BoundingBox bbox)
    {
      if (other_view == null)
        return GetPlanView(cplane, bbox);

      Point3d pt = bbox.Center;
      double radius = bbox.Diagonal.Length / 2;
        pt += 2.0 * radius * cplane.Normal;
      ViewportInfo viewInfo = new ViewportInfo(other_view);
        viewInfo.ChangeToParallelProjection(false);
        viewInfo.SetCameraLocation(pt);
        viewInfo.SetCameraDirection(-cplane.Normal);
        viewInfo.SetCameraUp(cplane.YAxis);
        viewInfo.SetFrustum(-radius, radius, -radius, radius, radius, 3.0 * radius);
        return viewInfo;
    }

    /// <summary>
    /// Makes a standalone perspective viewport zoomed to fit the box and returns its settings; no
    /// document view is changed.
    /// </summary>
    public static ViewportInfo GetPerspectiveView(BoundingBox bbox)
    {
      RhinoViewport vport = new RhinoViewport();
      vport.SetProjection(DefinedViewportProjection.Perspective, "myPers", true);
      vport.ZoomBoundingBox(bbox);
      ViewportInfo vp = new ViewportInfo(vport);
      return vp;
    }
  }
}
