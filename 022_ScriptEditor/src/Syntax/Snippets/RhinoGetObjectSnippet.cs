/*
 * Builds script lines that call Rhino.GetObject or Rhino.GetObjects from the public settings
 * fields, turning the ObjectType flags into a sum such as 4+8 for the filter argument.
 * RefactorSnippetSource rewrites m_Source from these fields each time it runs. SnippetFrontend
 * gives a new editing control this snippet to load.
 */
using System;
using System.Linq;

using QWhale.Editor;

namespace Syntax.Snippets
{
  class RhinoGetObjectSnippet : AbstractRhinoSnippet
  {
    // Filter type enum.  The [Flags] attribute indicates the enum values should
    // be treated as combinatorial bit values.
    [Flags]
    public enum ObjectType
    {
      /// <summary>
      /// All is zero, so a bit test against it always succeeds, which is why CreateFilterString
      /// checks it on its own.
      /// </summary>
      All = 0,
      Point = 1,
      PointCloud = 2,
      Curve = 4,
      Surface = 8,
      Polysurface = 0x10,
      Mesh = 0x20,
      Light = 0x100,
      Annotation = 0x200,
      Block = 0x1000,
      TextDot = 0x2000,
      Grip = 0x4000,
      Detail = 0x8000,
      Hatch = 0x10000,
      Morph = 0x20000,
      Cage = 0x08000000,
      Phantom = 0x10000000,
      ClippingPlane = 0x20000000
    }

    /// <summary>
    /// When true, the output starts with a Dim line for the result variable.
    /// </summary>
    public bool m_DeclareVariable;
    public ObjectType m_Filter;
    /// <summary>
    /// Chooses GetObjects, which also takes the group-picking flag, over GetObject.
    /// </summary>
    public bool m_AllowMultiple;

    public RhinoGetObjectSnippet()
    {
    }

    public string m_ResultVariable = "strObjectID";
    public string m_Prompt = "Select an object";
    public bool m_AllowPreselect = true;
    public bool m_Select = true;
    public bool m_PickEntireGroups = true;

    public override string Category
    {
      // Only need to implement the getter for these properties
      get
      {
        return "Interface";
      }
    }

    public override string Description
    {
      get
      {
        return "GetObject(s) implementation";
      }
    }

    public override string Name
    {
      get
      {
        return "Pick objects";
      }
    }

    /// <summary>
    /// Compile a filter string up out of the member flag
    /// </summary>
    public static string CreateFilterString(ObjectType iFilter)
    {
      if (iFilter == ObjectType.All) { return "0"; }
      string ret = "";
      // Each listed flag that is set adds its number and a plus sign, in ascending order. Bits not
      // in this list are ignored, so a filter holding only such bits yields an empty string.
      if ((iFilter & ObjectType.Point) == ObjectType.Point)
        ret += (int)ObjectType.Point + "+";
      if ((iFilter & ObjectType.PointCloud) == ObjectType.PointCloud)
        ret += (int)ObjectType.PointCloud + "+";
      if ((iFilter & ObjectType.Curve) == ObjectType.Curve)
        ret += (int)ObjectType.Curve + "+";
      if ((iFilter & ObjectType.Surface) == ObjectType.Surface)
        ret += (int)ObjectType.Surface + "+";
      if ((iFilter & ObjectType.Polysurface) == ObjectType.Polysurface)
        ret += (int)ObjectType.Polysurface + "+";
      if ((iFilter & ObjectType.Mesh) == ObjectType.Mesh)
        ret += (int)ObjectType.Mesh + "+";
      if ((iFilter & ObjectType.Light) == ObjectType.Light)
        ret += (int)ObjectType.Light + "+";
      if ((iFilter & ObjectType.Annotation) == ObjectType.Annotation)
        ret += (int)ObjectType.Annotation + "+";
      if ((iFilter & ObjectType.Block) == ObjectType.Block)
        ret += (int)ObjectType.Block + "+";
      if ((iFilter & ObjectType.TextDot) == ObjectType.TextDot)
        ret += (int)ObjectType.TextDot + "+";
      if ((iFilter & ObjectType.Grip) == ObjectType.Grip)
        ret += (int)ObjectType.Grip + "+";
      if ((iFilter & ObjectType.Detail) == ObjectType.Detail)
        ret += (int)ObjectType.Detail + "+";
      if ((iFilter & ObjectType.Hatch) == ObjectType.Hatch)
        ret += (int)ObjectType.Hatch + "+";
      if ((iFilter & ObjectType.Morph) == ObjectType.Morph)
        ret += (int)ObjectType.Morph + "+";
      if ((iFilter & ObjectType.Cage) == ObjectType.Cage)
        ret += (int)ObjectType.Cage + "+";
      if ((iFilter & ObjectType.Phantom) == ObjectType.Phantom)
        ret += (int)ObjectType.Phantom + "+";
      if ((iFilter & ObjectType.ClippingPlane) == ObjectType.ClippingPlane)
        ret += (int)ObjectType.ClippingPlane + "+";
      // Example: Point | Curve builds "1+4+", and trimming the trailing plus gives "1+4".
      return ret.TrimEnd("+".ToCharArray());
    }

    /// <summary>
    /// The source is cleared first so the method can run again after a field changes without
    /// duplicating lines.
    /// </summary>
    public override bool RefactorSnippetSource()
    {
      // Clear the base
      m_Source.Clear();

      // Now compose each line into this
      if (m_DeclareVariable)
      {
        m_Source.Add(String.Format("Dim {0}", m_ResultVariable));
      }

      string line;
      if (m_AllowMultiple)
      {
        line = String.Format("{0} = Rhino.GetObjects(\"{1}\", ",
          m_ResultVariable, m_Prompt);

        line += CreateFilterString(m_Filter) + ", ";

        // The Booleans print as True or False. The argument order is prompt, filter, group
        // picking, preselection, selection.
        line += String.Format("{0}, {1}, {2})", m_PickEntireGroups,
          m_AllowPreselect, m_Select);
      }
      else
      {
        line = String.Format("{0} = Rhino.GetObject(\"{1}\", ",
          m_ResultVariable, m_Prompt);

        line += CreateFilterString(m_Filter) + ", ";

        line += String.Format("{0}, {1})",
          m_AllowPreselect, m_Select);
      }
      // With the defaults, m_DeclareVariable set and a Curve filter, the single-pick output is Dim
      // strObjectID, then strObjectID = Rhino.GetObject("Select an object", 4, True, True), then
      // the If IsNull block.
      m_Source.Add(line);
      m_Source.Add(String.Format("If IsNull({0}) Then", m_ResultVariable));
      m_Source.Add("'<Add exit code>");
      m_Source.Add("End If");

      return true;
    }

    public override BaseSnippetControl SnippetFrontend()
    {
      // A new front-end control is created on every call and filled from this snippet's fields.
      ScriptEditor.Controls.RhinoGetObjectFrontEnd fe =
        new ScriptEditor.Controls.RhinoGetObjectFrontEnd();
      fe.LoadSnippet(this);
      return fe;
    }

  }
}
