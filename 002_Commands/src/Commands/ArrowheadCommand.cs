/*
 * Toggles an arrowhead on whichever end of a picked curve lies nearer the pick. It reads the curve
 * parameter at the pick point and chooses start or end by comparing that parameter with the domain
 * midpoint. It then flips the matching decoration flag and writes the attributes back only if they
 * differ.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.DocObjects.Tables;
using Rhino.UI;
using Rhino.DocObjects;

namespace Commands.Commands
{
    public class ArrowheadCommand : Command
    {
        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("Arrowhead"); }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            GetObject go = new GetObject();
            go.SubObjectSelect = false;
            go.EnablePreSelect(false, true);
            go.SetCommandPrompt(Localization.LocalizeString("Select curve near end to add or remove an arrowhead", 126));
            go.GeometryFilter = ObjectType.Curve;
            go.Get();
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            ObjRef objref = go.Object(0);
            double t;
            // t receives the curve parameter at the spot where the curve was picked.
            Curve crv = objref.CurveParameter(out t);
            if (null != crv)
            {
                // Example: a domain of 0 to 10 has midpoint 5, so a pick at t = 3 selects the
                // start (0) and t = 7 the end (1); a pick exactly at the midpoint goes to the end.
                int end = (t < crv.Domain.Mid) ? 0 : 1;

                ObjectAttributes attrib = objref.Object().Attributes;
                ObjectDecoration deco = attrib.ObjectDecoration;

                // Each branch clears the flag if it is set and sets it if it is clear, leaving the
                // other end's arrowhead untouched.
                if (end == 0)
                {
                    if ((deco & ObjectDecoration.StartArrowhead) == ObjectDecoration.StartArrowhead)
                        deco &= (~ObjectDecoration.StartArrowhead);
                    else
                        deco |= ObjectDecoration.StartArrowhead;
                }
                else
                {
                    if ((deco & ObjectDecoration.EndArrowhead) == ObjectDecoration.EndArrowhead)
                        deco &= (~ObjectDecoration.EndArrowhead);
                    else
                        deco |= ObjectDecoration.EndArrowhead;
                }
                if (attrib.ObjectDecoration != deco)
                {
                    attrib.ObjectDecoration = deco;
                    doc.Objects.ModifyAttributes(objref, attrib, false);
                }
            }

            doc.Views.Redraw();
            // Success is returned even when no curve came back from the reference.
            return Result.Success;
        }
    }
}
