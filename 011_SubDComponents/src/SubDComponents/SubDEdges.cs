/*
 * Reads one SubD and outputs four lists of equal length with one entry per edge. Each edge yields
 * a straight control net line, a NURBS curve, its tag as text and its id as text. The same index
 * refers to the same edge in all four lists, so downstream components can match items across lists
 * by position.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

using XformComponents.Properties;

namespace SubDComponents
{
    public class SubDEdges : GH_Component
    {
        public SubDEdges() : base("Sub-D Edges", "SubDEdges", "Extract all edge data from a Sub-D surface.", "Surface", "SubD") { }

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid("{2183C4C6-B5B3-45D2-9261-2096C9357F92}");
        protected override System.Drawing.Bitmap Icon => Resources.SubDEdges_24x24;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("SubD", "S", "Subdivision surface", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddLineParameter("Line", "L", "Edge line", GH_ParamAccess.list);
            pManager.AddCurveParameter("Edge", "E", "Edge curve", GH_ParamAccess.list);
            pManager.AddTextParameter("Tag", "T", "Edge tag", GH_ParamAccess.list);
            pManager.AddTextParameter("Id", "I", "Edge identifier", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            SubD S = null;

            if (!access.GetData(0, ref S)) { return; }

            // The arrays are sized from Edges.Count before the loop, and the foreach fills them in
            // order through the shared index i.
            var N = S.Edges.Count;
            var Id = new GH_String[N];
            var Tag = new GH_String[N];
            var Line = new GH_Line[N];
            var Curve = new GH_Curve[N];

            int i = 0;

            foreach (var edge in S.Edges)
            {
                Line[i] = new GH_Line(edge.ControlNetLine);
                // The edge is converted with the argument true, and the result is wrapped as a
                // curve whether or not the conversion succeeded.
                Curve[i] = new GH_Curve(edge.ToNurbsCurve(true));
                // Tags and ids are output as text produced by ToString, not as numbers or enum
                // values.
                Tag[i] = new GH_String(edge.Tag.ToString());
                Id[i] = new GH_String(edge.Id.ToString());
                i++;
            }

            // The output order matches the order in which the outputs were registered.
            access.SetDataList(0, Line);
            access.SetDataList(1, Curve);
            access.SetDataList(2, Tag);
            access.SetDataList(3, Id);
        }
    }
}
