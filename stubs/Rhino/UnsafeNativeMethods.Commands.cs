// Stand-in for the host's native edge continuity analysis settings (UnsafeNativeMethods.CRhEdgeContinuity_*), its
// toolbar macro runner and command window caret: the analysis settings are kept as the host keeps them (the stand-in
// draws no analysis), picked edge pairs are counted; a toolbar macro is run on the command line.
using System;
using Rhino;
using Rhino.Display;

public static partial class UnsafeNativeMethods
{
  static VisualAnalysisMode.EdgeContinuityMode g_ec_mode = VisualAnalysisMode.EdgeContinuityMode.Distance;
  static int g_ec_density = 4, g_ec_pairs;
  static double g_ec_scale = 1, g_ec_curvature_tolerance = 0.05, g_ec_tangent_tolerance = 0.5, g_ec_distance_tolerance = 0.01;
  static int g_ec_good = System.Drawing.Color.Green.ToArgb(), g_ec_bad = System.Drawing.Color.Red.ToArgb(), g_ec_max = System.Drawing.Color.Yellow.ToArgb();
  static bool g_ec_show_distance = true, g_ec_show_tangency, g_ec_show_curvature, g_ec_on;

  public static VisualAnalysisMode.EdgeContinuityMode CRhEdgeContinuity_Continuity() => g_ec_mode;
  public static void CRhEdgeContinuity_SetContinuity(VisualAnalysisMode.EdgeContinuityMode mode) { g_ec_mode = mode; g_ec_on = true; }
  public static int CRhEdgeContinuity_Density() => g_ec_density;
  public static void CRhEdgeContinuity_SetDensity(int density) { g_ec_density = Math.Max(2, density); }
  public static double CRhEdgeContinuity_Scale() => g_ec_scale;
  public static void CRhEdgeContinuity_SetScale(double scale) { g_ec_scale = scale; }
  public static double CRhEdgeContinuity_CurvatureTolerance() => g_ec_curvature_tolerance;
  public static void CRhEdgeContinuity_SetCurvatureTolerance(double tolerance) { g_ec_curvature_tolerance = tolerance; }
  public static double CRhEdgeContinuity_TangentTolerance() => g_ec_tangent_tolerance;
  public static void CRhEdgeContinuity_SetTangentTolerance(double tolerance) { g_ec_tangent_tolerance = tolerance; }
  public static double CRhEdgeContinuity_DistanceTolerance() => g_ec_distance_tolerance;
  public static void CRhEdgeContinuity_SetDistanceTolerance(double tolerance) { g_ec_distance_tolerance = tolerance; }
  public static int CRhEdgeContinuity_GoodHairColor() => g_ec_good;
  public static void CRhEdgeContinuity_SetGoodHairColor(int argb) { g_ec_good = argb; }
  public static int CRhEdgeContinuity_BadHairColor() => g_ec_bad;
  public static void CRhEdgeContinuity_SetBadHairColor(int argb) { g_ec_bad = argb; }
  public static int CRhEdgeContinuity_MaxHairColor() => g_ec_max;
  public static void CRhEdgeContinuity_SetMaxHairColor(int argb) { g_ec_max = argb; }
  public static bool CRhEdgeContinuity_ShowDistance() => g_ec_show_distance;
  public static void CRhEdgeContinuity_SetShowDistance(bool show) { g_ec_show_distance = show; }
  public static bool CRhEdgeContinuity_ShowTangency() => g_ec_show_tangency;
  public static void CRhEdgeContinuity_SetShowTangency(bool show) { g_ec_show_tangency = show; }
  public static bool CRhEdgeContinuity_ShowCurvature() => g_ec_show_curvature;
  public static void CRhEdgeContinuity_SetShowCurvature(bool show) { g_ec_show_curvature = show; }
  public static void CRhEdgeContinuity_AddEdgeContinuityPair() { g_ec_pairs++; g_ec_on = true; }
  public static void CRhEdgeContinuity_RemoveEdgeContinuityPair() { if (g_ec_pairs > 0) g_ec_pairs--; }
  public static void CRhEdgeContinuity_RemoveAllEdgeContinuityPairs() { g_ec_pairs = 0; }
  public static void CRhEdgeContinuity_Off() { g_ec_on = false; }

  /// <summary>A toolbar button's macro, run as typed on the command line.</summary>
  public static void CRhinoUiToolBarManager_OnToolBarButtonClicked(string macro, object button) => RhinoApp.RunScript(macro, true);

  /// <summary>
  /// Does nothing in this stub, unlike the host, which moves keyboard focus to the command line's
  /// caret.
  /// </summary>
  public static void CRhinoApp_ActivateCommandWindowCaret() { }
}
