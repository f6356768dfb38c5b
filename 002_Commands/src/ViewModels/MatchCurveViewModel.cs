/*
 * Holds the inputs and options for matching one curve to another, and redraws the document's views
 * whenever an option property changes. The constructor converts both object references to NURBS
 * curves and records, for each one, whether it was picked in the second half of its domain. It
 * then sets the options through their setters and only after that subscribes the redraw handler,
 * so construction itself triggers no redraw. Curve(index) and Rev(index) let callers address
 * either curve as 0 or 1.
 */
using System;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;

namespace Commands.ViewModels
{
  class MatchCurveViewModel : ViewModel
  {
    readonly ObjRef m_curve_ref0;
    readonly ObjRef m_curve_ref1;

    readonly NurbsCurve m_curve0;
    readonly NurbsCurve m_curve1;

    bool m_rev0;
    bool m_rev1;
    /// <summary>
    /// Continuity starts at Position, but the constructor overwrites it with the caller's value.
    /// </summary>
    NurbsCurve.NurbsCurveEndConditionType m_continuity = NurbsCurve.NurbsCurveEndConditionType.Position;
    NurbsCurve.NurbsCurveEndConditionType m_preserve;

    bool m_average;
    bool m_join;
    bool m_merge;
    bool m_perpendicular;
    readonly RhinoDoc m_doc;

    public MatchCurveViewModel(RhinoDoc doc, ObjRef curveRef0, ObjRef curveRef1, 
      NurbsCurve.NurbsCurveEndConditionType continuity, NurbsCurve.NurbsCurveEndConditionType preserve, bool average, bool join, bool merge,
      bool perpendicular)
    {
      m_doc = doc;
      m_curve_ref0 = curveRef0;
      m_curve_ref1 = curveRef1;
      // Runs in the constructor because the curve fields are readonly; it throws when either
      // reference is null or yields no curve.
      CalcInputCurves(curveRef0, curveRef1, out m_curve0, out m_rev0, out m_curve1, out m_rev1);

      Continuous = continuity;
      Preserve = preserve;
      Average = average;
      Join = join;
      Merge = merge;
      PerpToEdge = perpendicular;

      // Any property change, including Rev0 and Rev1, redraws every view of the document.
      PropertyChanged += (sender, e) =>
      {
        UpdateView();
      };

    }

    public void UpdateView()
    {
      m_doc.Views.Redraw();
    }

    void CalcInputCurve(ObjRef objref, out NurbsCurve nc, out bool rev)
    {
      // Only a mouse pick supplies a pick parameter. For example, on domain [0,10] a pick at t=7
      // is past the midpoint 5, so rev becomes true. Other selection methods take the whole curve
      // and leave rev false.
      var sub_crv = (objref.SelectionMethod() == SelectionMethod.MousePick);
      rev = false;
      Curve crv;
      if (sub_crv)
      {
        double t;
        crv = objref.CurveParameter(out t);
        if (crv != null)
        {
          var dm = crv.Domain.Mid;
          if (t > dm)
            rev = true;
        }
      }
      else
        crv = objref.Curve();
      // A missing curve gives a null NurbsCurve, which CalcInputCurves turns into an
      // ArgumentException.
      nc = crv == null ? null : crv.ToNurbsCurve();
    }

    void CalcInputCurves(ObjRef ref0, ObjRef ref1, out NurbsCurve curve0, out bool rev0, out NurbsCurve curve1, out bool rev1)
    {
      curve0 = curve1 = null;
      rev0 = rev1 = false;

      if (ref0 == null)
        throw new ArgumentNullException("ref0");
      if (ref1 == null)
        throw new ArgumentNullException("ref1");

      CalcInputCurve(ref0, out curve0, out rev0);
      CalcInputCurve(ref1, out curve1, out rev1);

      if (curve0 == null)
        throw new ArgumentException("ref0: curve must not be null");
      if (curve1 == null)
        throw new ArgumentException("ref1: curve must not be null");
    }

    public RhinoDoc Document => m_doc;
    public NurbsCurve Curve0 => m_curve0;
    public NurbsCurve Curve1 => m_curve1;

    public bool Rev0
    {
      get { return m_rev0; }
      set { SetProperty(value, ref m_rev0); }
    }

    public bool Rev1
    {
      get { return m_rev1; }
      set { SetProperty(value, ref m_rev1); }
    }

    public NurbsCurve.NurbsCurveEndConditionType Continuous
    {
      get { return m_continuity; }
      set { SetProperty(value, ref m_continuity); }
    }

    public NurbsCurve.NurbsCurveEndConditionType Preserve
    {
      get { return m_preserve; }
      set { SetProperty(value, ref m_preserve); }
    }

    public bool Average
    {
      get { return m_average; }
      set { SetProperty(value, ref m_average); }
    }

    public bool Join
    {
      get { return m_join; }
      set { SetProperty(value, ref m_join); }
    }

    public bool Merge
    {
      get { return m_merge; }
      set { SetProperty(value, ref m_merge); }
    }

    public bool PerpToEdge
    {
      get { return m_perpendicular; }
      set { SetProperty(value, ref m_perpendicular); }
    }

    public ObjRef CurveRef0 => m_curve_ref0;
    public ObjRef CurveRef1 => m_curve_ref1;

    /// <summary>
    /// Any index other than 0 or 1 returns null.
    /// </summary>
    public NurbsCurve Curve(int index)
    {
      if (index == 0) return m_curve0;
      if (index == 1) return m_curve1;
      return null;
    }

    /// <summary>
    /// Unlike Curve, every index other than 0 returns Rev1's value, e.g. Rev(5) equals Rev1.
    /// </summary>
    public bool Rev(int index)
    {
      return index == 0 ? m_rev0 : m_rev1;
    }
  }
}
