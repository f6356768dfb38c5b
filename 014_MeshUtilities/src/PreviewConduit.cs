/*
 * Display conduit, enabled on construction, that draws a stored mesh copy in place of each object
 * whose id has one, and draws the previewable's lines in the foreground. DrawOverlay sets
 * _drawingOverlay on non-dynamic redraws; while it is set, DrawForeground skips the lines, and
 * PostDrawObjects calls OnAfterDrawOverlay and then clears it.
 */
namespace MeshUtilities
{
  using System.Collections.Generic;
  using System.Drawing;
  using Rhino.DocObjects;
  using Rhino.Geometry;
  using Rhino.Display;
  using Rhino;
  using Rhino.Collections;
  using Rhino.Input;
  using System;

  class PreviewConduit : DisplayConduit, IDisposable
  {
    IPreviewable _previewable;
    bool _drawingOverlay;

    protected Dictionary<Guid, Mesh> previewMeshes = new Dictionary<Guid, Mesh>();
    public List<Line> Lines { get; set; }

    public PreviewConduit(IPreviewable previewable)
    {
      _previewable = previewable;
      Enabled = true;
      _drawingOverlay = false;
    }

    public void Dispose()
    {
      Enabled = false;
    }

    protected override void PreDrawObject(DrawObjectEventArgs e)
    {
      base.PreDrawObject(e);

      Mesh mesh;
      if (previewMeshes.TryGetValue(e.RhinoObject.Id, out mesh))
      {
        e.DrawObject = false;
        if (e.Display.DrawingWires)
        {
          Color newMeshWireColor = e.Display.DisplayPipelineAttributes.MeshSpecificAttributes.AllMeshWiresColor;
          // An Empty wire color falls back to black so the preview wires stay visible.
          if (newMeshWireColor == System.Drawing.Color.Empty)
            newMeshWireColor = Color.Black;
          e.Display.DrawMeshWires(mesh, newMeshWireColor);
        }
        else
        {
          DisplayMaterial material = new DisplayMaterial();
          e.Display.DrawMeshShaded(mesh, material);
        }
      }
    }

    protected override void DrawOverlay(DrawEventArgs e)
    {
      if (e.Display.IsDynamicDisplay)
        return;
      _drawingOverlay = true;
    }

    protected override void DrawForeground(DrawEventArgs e)
    {
      if (!_drawingOverlay && _previewable != null)
      {
        Color a = e.Display.DisplayPipelineAttributes.MeshSpecificAttributes.AllMeshWiresColor;
        Color b = Rhino.ApplicationSettings.AppearanceSettings.SelectedObjectColor;
        int r1 = a.A, r2 = a.R, r3 = a.G, r4 = a.B;
        int r5 = b.A, r6 = b.R, r7 = b.G, r8 = b.B;
        const int MISSING_LINE_THICK_SELECTED = 2;
        // Each ARGB channel weighs the wire color once and the selection color twice, with integer
        // division; for example, red values 0 and 255 give (0 + 2*255)/3 = 170.
        Color lineColor = Color.FromArgb((r1 + 2 * r5) / 3, (r2 + 2 * r6) / 3, (r3 + 2 * r7) / 3, (r4 + 2 * r8) / 3);

        foreach (Line line in _previewable.Lines)
          e.Display.DrawLine(line, lineColor, MISSING_LINE_THICK_SELECTED);
      }
      base.DrawForeground(e);
    }

    protected override void PostDrawObjects(DrawEventArgs e)
    {
      if (_drawingOverlay && _previewable != null)
        _previewable.OnAfterDrawOverlay();
      _drawingOverlay = false;
      base.PostDrawObjects(e);
    }

    public void SetPreviewMesh(Guid uuidObject, Mesh mesh)
    {
      // A copy is stored, so later edits to the caller's mesh do not change the preview, and a
      // second call for the same id replaces the earlier entry.
      previewMeshes[uuidObject] = mesh.DuplicateMesh();
    }
  }
}
