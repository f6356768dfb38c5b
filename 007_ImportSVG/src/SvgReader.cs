/*
 * Converts an SVG file into Rhino document objects. ReadFile loads the XML, hands the root svg
 * element to ReadNode, and adds the returned curves, hatches, breps, text and block instances to
 * the document. ReadNode dispatches on the element name. Containers (svg, g) push their own
 * attributes onto m_attribs_stack, read their children recursively, then pop. Shape elements merge
 * that stack with their own attributes, and with CSS rules from an earlier style element, into one
 * SvgAttributes. Geometry is built with y negated, then the stacked transform is applied, and
 * CreateObjectList turns the curves into document items according to the import options.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Xml;

using Rhino;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.DocObjects;

namespace Import_SVG
{
  internal partial class SvgReader
  {
    // saves information about a single path command
    private class PathCommand
    {
      /// <summary>
      /// Command letter as written in the path data, with its case kept: upper case means absolute
      /// coordinates and lower case means relative. It is '\0' until set.
      /// </summary>
      public char Command;
      /// <summary>
      /// Every number between this letter and the next command letter, in order. One command can
      /// carry several coordinate sets; "L 1 2 3 4" holds four values and draws two segments.
      /// </summary>
      public readonly List<double> Values;

      public PathCommand()
      {
        Command = '\0';
        Values = new List<double>();
      }
    }

    /// <summary>
    /// Attributes of one element, or the merged attributes of an element and its ancestors. Numeric
    /// fields start as NaN and strings as null to mean "not given". The getters substitute
    /// defaults: 0, or 1 for opacity, stroke width and font size, black for colours, and an empty
    /// string. StackSvgAttributes reads the raw fields so that only values actually given override.
    /// </summary>
    private class SvgAttributes
    {
      /// <summary>
      /// Set only while the root svg element's width or height is read with a unit.
      /// StackSvgAttributes does not carry it over.
      /// </summary>
      private Rhino.UnitSystem m_units;
      private string m_path;
      private double m_opacity = Double.NaN;
      private double m_x = Double.NaN;
      private double m_x1 = Double.NaN;
      private double m_x2 = Double.NaN;
      private double m_y = Double.NaN;
      private double m_y1 = Double.NaN;
      private double m_y2 = Double.NaN;
      private double m_dx = Double.NaN;
      private double m_dy = Double.NaN;
      private double m_width = Double.NaN;
      private double m_height = Double.NaN;
      private double m_cx = Double.NaN;
      private double m_cy = Double.NaN;
      private double m_r = Double.NaN;
      private double m_rx = Double.NaN;
      private double m_ry = Double.NaN;
      private double m_stroke_width = Double.NaN;
      private bool m_b_stroke_color_is_set;
      private System.Drawing.Color m_stroke_color;
      private bool m_b_fill_color_is_set;
      private System.Drawing.Color m_fill_color;
      /// <summary>
      /// ClassName and Style are kept per element and are not merged by StackSvgAttributes.
      /// ReadSvgAttributes uses them to look up a CSS rule and the inline declarations.
      /// </summary>
      internal string ClassName = "";
      internal string Style = "";
      /// <summary>
      /// Starts as identity. When stacking, a child's transform is multiplied on the right, so the
      /// parent's transform acts on points after the child's.
      /// </summary>
      internal Rhino.Geometry.Transform Xform = Rhino.Geometry.Transform.Identity;
      /// <summary>
      /// Values of a points attribute, x and y alternating, with y not yet negated.
      /// </summary>
      internal double[] Numbers;
      internal double[] Rotate;
      private double m_font_size = Double.NaN;
      private string m_text_anchor;
      private string m_font_family;
      private string m_font_style;
      private string m_font_weight;
      private string m_text_decoration;
      private string m_xlink;
      private string m_id;
      /// <summary>
      /// Copied from the reader's running counter by GetStackedSvgAttributes. It is not stacked.
      /// </summary>
      internal int DisplayOrder;
      /// <summary>
      /// Document group indexes, outermost group first, built up as parent and child lists are
      /// concatenated.
      /// </summary>
      internal int[] GroupIndexes;

      internal double Opacity
      {
        // NaN means unset, and reading it then gives full opacity.
        get { return Double.IsNaN(m_opacity) ? 1.0 : m_opacity; }
        set { m_opacity = value; }
      }

      internal double X
      {
        get { return Double.IsNaN(m_x) ? 0.0 : m_x; }
        set { m_x = value; }
      }

      internal double X1
      {
        get { return Double.IsNaN(m_x1) ? 0.0 : m_x1; }
        set { m_x1 = value; }
      }

      internal double X2
      {
        get { return Double.IsNaN(m_x2) ? 0.0 : m_x2; }
        set { m_x2 = value; }
      }

      internal double Y
      {
        get { return Double.IsNaN(m_y) ? 0.0 : m_y; }
        set { m_y = value; }
      }

      internal double Y1
      {
        get { return Double.IsNaN(m_y1) ? 0.0 : m_y1; }
        set { m_y1 = value; }
      }

      internal double Y2
      {
        get { return Double.IsNaN(m_y2) ? 0.0 : m_y2; }
        set { m_y2 = value; }
      }

      internal double Dx
      {
        get { return Double.IsNaN(m_dx) ? 0.0 : m_dx; }
        set { m_dx = value; }
      }

      internal double Dy
      {
        get { return Double.IsNaN(m_dy) ? 0.0 : m_dy; }
        set { m_dy = value; }
      }

      internal Rhino.UnitSystem Units
      {
        get { return m_units; }
        set { m_units = value; }
      }

      internal double Width
      {
        get { return Double.IsNaN(m_width) ? 0.0 : m_width; }
        set { m_width = value; }
      }

      internal double Height
      {
        get { return Double.IsNaN(m_height) ? 0.0 : m_height; }
        set { m_height = value; }
      }

      internal double Cx
      {
        get { return Double.IsNaN(m_cx) ? 0.0 : m_cx; }
        set { m_cx = value; }
      }

      internal double Cy
      {
        get { return Double.IsNaN(m_cy) ? 0.0 : m_cy; }
        set { m_cy = value; }
      }

      internal double R
      {
        get { return Double.IsNaN(m_r) ? 0.0 : m_r; }
        set { m_r = value; }
      }

      internal double Rx
      {
        get { return Double.IsNaN(m_rx) ? 0.0 : m_rx; }
        set { m_rx = value; }
      }

      internal double Ry
      {
        get { return Double.IsNaN(m_ry) ? 0.0 : m_ry; }
        set { m_ry = value; }
      }

      internal string Path
      {
        get { return (null != m_path) ? m_path : ""; }
        set { m_path = value; }
      }

      internal bool StrokeColorIsSet
      {
        get { return m_b_stroke_color_is_set; }
      }

      internal System.Drawing.Color StrokeColor
      {
        // Gives black when no stroke was given. StrokeColorIsSet tells that case apart from an
        // explicit black.
        get { return m_b_stroke_color_is_set ? m_stroke_color : System.Drawing.Color.Black; }
        set
        {
          m_stroke_color = value;
          m_b_stroke_color_is_set = true;
        }
      }

      internal bool FillColorIsSet
      {
        get { return m_b_fill_color_is_set; }
      }

      internal System.Drawing.Color FillColor
      {
        get { return m_b_fill_color_is_set ? m_fill_color : System.Drawing.Color.Black; }
        set
        {
          m_fill_color = value;
          m_b_fill_color_is_set = true;
        }
      }

      internal bool StrokeWidthIsSet
      {
        // Set means any non-NaN value, including one assigned from an integer stroke-width.
        get { return (!Double.IsNaN(m_stroke_width)); }
      }

      internal double StrokeWidth
      {
        get { return Double.IsNaN(m_stroke_width) ? 1.0 : m_stroke_width; }
        set { m_stroke_width = value; }
      }

      internal string TextAnchor
      {
        get { return (null != m_text_anchor) ? m_text_anchor : ""; }
        set { m_text_anchor = value; }
      }

      internal string FontFamily
      {
        get { return (null != m_font_family) ? m_font_family : ""; }
        set { m_font_family = value; }
      }

      internal string FontStyle
      {
        get { return (null != m_font_style) ? m_font_style : ""; }
        set { m_font_style = value; }
      }

      internal string FontWeight
      {
        get { return (null != m_font_weight) ? m_font_weight : ""; }
        set { m_font_weight = value; }
      }

      internal string TextDecoration
      {
        get { return (null != m_text_decoration) ? m_text_decoration : ""; }
        set { m_text_decoration = value; }
      }

      internal double FontSize
      {
        // Defaults to 1 when no font-size was read. FindOrCreateDimStyle then uses 1 both in the
        // style name and as the dimension scale.
        get { return Double.IsNaN(m_font_size) ? 1.0 : m_font_size; }
        set { m_font_size = value; }
      }

      internal string Xlink
      {
        get { return (null != m_xlink) ? m_xlink : ""; }
        set { m_xlink = value; }
      }

      internal string Id
      {
        get { return (null != m_id) ? m_id : ""; }
        set { m_id = value; }
      }

      /// <summary>
      /// Overlays updateTo onto this object. Each value updateTo actually has (not NaN, not empty,
      /// or colour flag set) replaces this one's, and unset values leave this one alone. Point
      /// lists, group lists, the transform and the id combine instead of replacing. Units,
      /// ClassName, Style, Rotate and DisplayOrder are left untouched.
      /// </summary>
      internal void StackSvgAttributes(SvgAttributes updateTo)
      {
        if (!Double.IsNaN(updateTo.m_x))
          m_x = updateTo.m_x;

        if (!Double.IsNaN(updateTo.m_x1))
          m_x1 = updateTo.m_x1;

        if (!Double.IsNaN(updateTo.m_x2))
          m_x2 = updateTo.m_x2;

        if (!Double.IsNaN(updateTo.m_y))
          m_y = updateTo.m_y;

        if (!Double.IsNaN(updateTo.m_y1))
          m_y1 = updateTo.m_y1;

        if (!Double.IsNaN(updateTo.m_y2))
          m_y2 = updateTo.m_y2;

        if (!Double.IsNaN(updateTo.m_width))
          m_width = updateTo.m_width;

        if (!Double.IsNaN(updateTo.m_height))
          m_height = updateTo.m_height;

        if (!Double.IsNaN(updateTo.m_r))
          m_r = updateTo.m_r;

        if (!Double.IsNaN(updateTo.m_rx))
          m_rx = updateTo.m_rx;

        if (!Double.IsNaN(updateTo.m_ry))
          m_ry = updateTo.m_ry;

        if (!Double.IsNaN(updateTo.m_cx))
          m_cx = updateTo.m_cx;

        if (!Double.IsNaN(updateTo.m_cy))
          m_cy = updateTo.m_cy;

        if (!Double.IsNaN(updateTo.m_dx))
          m_dx = updateTo.m_dx;

        if (!Double.IsNaN(updateTo.m_dy))
          m_dy = updateTo.m_dy;

        // Point lists are concatenated, with this object's numbers first and updateTo's after
        // them.
        if (null != updateTo.Numbers && 0 < updateTo.Numbers.Length)
        {
          var list = new List<double>();

          if (null != Numbers && 0 < Numbers.Length)
            list.AddRange(Numbers);

          list.AddRange(updateTo.Numbers);
          Numbers = list.ToArray();
        }

        if (!String.IsNullOrEmpty(updateTo.m_path))
          m_path = updateTo.m_path;

        // Group memberships accumulate, so an element inside two retained g groups ends up in
        // both.
        if (null != updateTo.GroupIndexes && 0 < updateTo.GroupIndexes.Length)
        {
          var list = new List<int>();

          if (null != GroupIndexes && 0 < GroupIndexes.Length)
            list.AddRange(GroupIndexes);

          list.AddRange(updateTo.GroupIndexes);
          GroupIndexes = list.ToArray();
        }

        // The product is this × updateTo, so the update's transform acts on points first. Example:
        // a g with translate(10,0) holding a path with scale(2) maps x=1 first to 2 and then to
        // 12.
        if (updateTo.Xform.IsValid && !updateTo.Xform.IsIdentity)
        {
          Xform *= updateTo.Xform;
        }

        if (!String.IsNullOrEmpty(updateTo.m_xlink))
          m_xlink = updateTo.m_xlink;

        // Ids chain with an underscore: a parent id "a" and a child id "b" give "a_b", which
        // becomes the object name.
        if (!String.IsNullOrEmpty(updateTo.m_id))
        {
          if (!String.IsNullOrEmpty(m_id))
            m_id = m_id + "_" + updateTo.m_id;
          else
            m_id = updateTo.m_id;
        }

        if (!Double.IsNaN(updateTo.m_font_size))
          m_font_size = updateTo.m_font_size;

        if (!String.IsNullOrEmpty(updateTo.m_font_family))
          m_font_family = updateTo.m_font_family;

        if (!String.IsNullOrEmpty(updateTo.m_font_style))
          m_font_style = updateTo.m_font_style;

        if (!String.IsNullOrEmpty(updateTo.m_font_weight))
          m_font_weight = updateTo.m_font_weight;

        if (!String.IsNullOrEmpty(updateTo.m_text_decoration))
          m_text_decoration = updateTo.m_text_decoration;

        if (!String.IsNullOrEmpty(updateTo.m_text_anchor))
          m_text_anchor = updateTo.m_text_anchor;

        // Assigning through the setter also raises this object's is-set flag.
        if (updateTo.StrokeColorIsSet)
          StrokeColor = updateTo.StrokeColor;

        if (updateTo.FillColorIsSet)
          FillColor = updateTo.FillColor;

        if (!Double.IsNaN(updateTo.m_opacity))
          m_opacity = updateTo.m_opacity;

        if (!Double.IsNaN(updateTo.m_stroke_width))
          m_stroke_width = updateTo.m_stroke_width;
      }
    }

    /// <summary>
    /// One item to add to the document. It is either Object with Attribs, or, when Object is null,
    /// an instance of the block InstanceDefId placed by InstanceRefXform.
    /// </summary>
    protected class SvgRhinoObject
    {
      public GeometryBase Object;
      public ObjectAttributes Attribs;
      public Guid InstanceDefId;
      public Rhino.Geometry.Transform InstanceRefXform;
    }

    private SvgFileReadOptions m_options;
    /// <summary>
    /// Own, unstacked attributes of each open svg and g element, outermost first. An entry is
    /// pushed before that container's children are read and popped after them.
    /// </summary>
    private readonly List<SvgAttributes> m_attribs_stack = new List<SvgAttributes>();
    private XmlDocument m_xml_doc;
    private readonly RhinoDoc m_rhino_doc;
    private readonly string m_svg_path;
    /// <summary>
    /// Counter for generated GroupN names. It only grows, so each generated name is tried once per
    /// read.
    /// </summary>
    private int m_generic_group_index = 0;
    /// <summary>
    /// CSS rules from style elements, keyed by the selector text as written (for example "rect.a",
    /// ".a" or "path"). Read_style_Node fills it, and ReadSvgAttributes consults it for elements
    /// read afterwards.
    /// </summary>
    private System.Collections.Generic.Dictionary<string,SvgAttributes> m_style_list
                        = new System.Collections.Generic.Dictionary<string, SvgAttributes>();
    /// <summary>
    /// Ids of the dimension styles created during this read, keyed by the generated style name, so
    /// text with the same look shares one style.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<string, Guid> m_named_dim_styles = new System.Collections.Generic.Dictionary<string, Guid>();
    /// <summary>
    /// Index of the solid hatch pattern added in the constructor. Every hatch made for a filled
    /// shape uses it.
    /// </summary>
    private readonly Int32 m_solid_hatch_index;
    private readonly double m_solid_hatch_scale;
    private readonly double m_solid_hatch_rotation;
    private readonly double m_model_absolute_tolerance;
    /// <summary>
    /// Incremented once before each child of an svg or g element is read. The value becomes the
    /// DisplayOrder of that child's objects, so later siblings get higher values.
    /// </summary>
    private Int32 m_display_order = 0;
    /// <summary>
    /// True only while the svg element's own attributes are being read, so only its width and
    /// height can record units.
    /// </summary>
    private bool bCheckForUnits = false;

    /// <summary>
    /// Each new reader adds a fresh solid hatch pattern to the document. It also caches the model
    /// tolerance used later for hatches, planar breps, boolean unions and self-intersection tests.
    /// </summary>
    internal SvgReader(string path, RhinoDoc doc, SvgFileReadOptions options)
    {
      m_options = options;
      m_rhino_doc = doc;
      m_svg_path = path;
      m_model_absolute_tolerance = m_rhino_doc.ModelAbsoluteTolerance;
      var pattern = new HatchPattern {FillType = HatchPatternFillType.Solid};
      m_solid_hatch_index = m_rhino_doc.HatchPatterns.Add(pattern);
      m_solid_hatch_scale = 1;
      m_solid_hatch_rotation = 0;
    }

    /// <summary>
    /// Entry point. It parses the file, converts the svg element, and adds every resulting item to
    /// the document. It returns true if the conversion produced at least one item, without checking
    /// whether each add succeeded.
    /// </summary>
    internal bool ReadFile()
    {
      m_xml_doc = new XmlDocument();

      if (null == m_xml_doc)
        return false;

      // DTDs are ignored and no resolver is set, so no external DTD or entity is fetched while
      // loading. Whitespace, comments and processing instructions are dropped, so child node lists
      // hold only elements and real text.
      var settings = new XmlReaderSettings
      {
        DtdProcessing = DtdProcessing.Ignore,
        IgnoreWhitespace = true,
        IgnoreComments = true,
        IgnoreProcessingInstructions = true,
        XmlResolver = null
      };
      var r = XmlReader.Create(m_svg_path, settings);
      m_xml_doc.Load(r);

      // The document's top-level nodes can include the XML declaration. Only a node named svg,
      // compared without case, is converted.
      var root_list = m_xml_doc.ChildNodes;
      int i, count = root_list.Count;

      // Materials created per object in CreateObjectAttributes fall inside this change batch. Both
      // return paths below close it with EndChange.
      m_rhino_doc.RenderMaterials.BeginChange(Rhino.Render.RenderContent.ChangeContexts.Program);

      List<SvgRhinoObject> list = null;
      for (i = 0; i < count; i++)
      {
        var node = root_list[i];
        if (0 == String.Compare("SVG", node.Name, StringComparison.OrdinalIgnoreCase))
          list = ReadNode(node);
      }

      if (null != list && 0 < list.Count)
      {
        count = list.Count;
        for (i = 0; i < count; i++)
        {
          // Geometry items are added directly. Items carrying only a definition id become block
          // instances, with the definition index looked up from that id.
          if (null != list[i].Object)
          {
            m_rhino_doc.Objects.Add(list[i].Object, list[i].Attribs);
          }
          else if (Guid.Empty != list[i].InstanceDefId)
          {
            m_rhino_doc.Objects.AddInstanceObject(m_rhino_doc.InstanceDefinitions.InstanceDefinitionIndex(list[i].InstanceDefId, true), list[i].InstanceRefXform, list[i].Attribs);
          }
        }
        m_rhino_doc.RenderMaterials.EndChange();
        r.Close();
        return (0 < list.Count);
      }
      m_rhino_doc.RenderMaterials.EndChange();
      r.Close();
      return false;
    }

    protected List<SvgRhinoObject> Read_a_Node(XmlNode node)
    {
      return null;
    }

    protected List<SvgRhinoObject> Read_animate_Node(XmlNode node)
    {
      return null;
    }

    protected List<SvgRhinoObject> Read_animateMotion_Node(XmlNode node)
    {
      return null;
    }

    protected List<SvgRhinoObject> Read_animateTransform_Node(XmlNode node)
    {
      return null;
    }

    protected List<SvgRhinoObject> Read_audio_Node(XmlNode node)
    {
      return null;
    }

    protected List<SvgRhinoObject> Read_canvas_Node(XmlNode node)
    {
      return null;
    }

    /// <summary>
    /// Parses an SVG transform list such as "translate(10,20) rotate(30)" into one Rhino transform
    /// for y-flipped coordinates. It splits on ')', reads the numbers after each '(' and builds one
    /// matrix per recognised function. Functions with an unexpected number of values are skipped.
    /// </summary>
    Rhino.Geometry.Transform ConvertTransform(string values)
    {
      var xform = Rhino.Geometry.Transform.Identity;
      var substrs = values.Split(')');
      int i, count = substrs.Length;
      var list = new List<Rhino.Geometry.Transform>(count);
      for (i = 0; i < count; i++)
      {
        substrs[i] = substrs[i].Trim();
        // The keywords are tested in this order, so each piece is classified by the first keyword
        // it contains.
        if (0 <= substrs[i].IndexOf("translate", StringComparison.OrdinalIgnoreCase))
        {
          int offset = substrs[i].IndexOf("(", StringComparison.OrdinalIgnoreCase);
          if (0 <= offset)
          {
            double[] pts = ParseMultiNumberString(substrs[i].Substring(offset + 1));
            // Missing values default to 0, and y is negated to match the flipped y axis.
            // translate(10,20) moves by (10,-20).
            var translate_xform = Rhino.Geometry.Transform.Translation(new Rhino.Geometry.Vector3d((pts.Length > 0) ? pts[0] : 0.0, (pts.Length > 1) ? -pts[1] : 0.0, 0.0)); 
            list.Add(translate_xform);
          }
        }
        else if (0 <= substrs[i].IndexOf("scale", StringComparison.OrdinalIgnoreCase))
        {
          int offset = substrs[i].IndexOf("(", StringComparison.OrdinalIgnoreCase);
          if (0 <= offset)
          {
            double[] pts = ParseMultiNumberString(substrs[i].Substring(offset + 1));
            // One value scales x and y alike, and two scale them separately. z stays at 1, and any
            // other count adds nothing.
            if (1 == pts.Length)
              list.Add(Rhino.Geometry.Transform.Scale(Rhino.Geometry.Plane.WorldXY, pts[0], pts[0], 1.0));
            else if (2 == pts.Length)
              list.Add(Rhino.Geometry.Transform.Scale(Rhino.Geometry.Plane.WorldXY, pts[0], pts[1], 1.0));
          }
        }
        else if (0 <= substrs[i].IndexOf("rotate", StringComparison.OrdinalIgnoreCase))
        {
          int offset = substrs[i].IndexOf("(", StringComparison.OrdinalIgnoreCase);
          if (0 <= offset)
          {
            double[] pts = ParseMultiNumberString(substrs[i].Substring(offset + 1));
            if (1 <= pts.Length)
            {
              // The angle is negated because flipping y reverses the turning sense. An optional
              // centre (cx, cy) becomes (cx, -cy); without one the rotation is about the origin.
              Rhino.Geometry.Transform rotate_xform = Rhino.Geometry.Transform.Rotation(-Rhino.RhinoMath.ToRadians(pts[0]), new Rhino.Geometry.Point3d((pts.Length > 1) ? pts[1] : 0.0, (pts.Length > 2) ? -pts[2] : 0.0, 0.0));
              list.Add(rotate_xform);
            }
          }
        }
        else if (0 <= substrs[i].IndexOf("matrix", StringComparison.OrdinalIgnoreCase))
        {
          int offset = substrs[i].IndexOf("(", StringComparison.OrdinalIgnoreCase);
          if (0 <= offset)
          {
            double[] pts = ParseMultiNumberString(substrs[i].Substring(offset + 1));
            // SVG matrix(a,b,c,d,e,f) maps x'=a·x+c·y+e and y'=b·x+d·y+f. Replacing y with -y on
            // both sides gives X'=a·X−c·Y+e and Y'=−b·X+d·Y−f, which is what these six entries
            // hold.
            if (6 == pts.Length)
            {
              var matrix = Rhino.Geometry.Transform.Identity;
              matrix.M00 = pts[0];
              matrix.M01 = -pts[2];
              matrix.M03 = pts[4];
              matrix.M10 = -pts[1];
              matrix.M11 = pts[3];
              matrix.M13 = -pts[5];

              list.Add(matrix);
            }
          }
        }
        else if (0 <= substrs[i].IndexOf("skewX", StringComparison.OrdinalIgnoreCase))
        {
          int offset = substrs[i].IndexOf("(", StringComparison.OrdinalIgnoreCase);
          if (0 <= offset)
          {
            double[] pts = ParseMultiNumberString(substrs[i].Substring(offset + 1));
            if (1 == pts.Length)
            {
              var matrix = Rhino.Geometry.Transform.Identity;
              // skewX(a) is x'=x+tan(a)·y. With y flipped it becomes X'=X−tan(a)·Y, hence the
              // negated entry.
              matrix.M01 = -Math.Tan(Rhino.RhinoMath.ToRadians(pts[0]));
              list.Add(matrix);
            }
          }
        }
        else if (0 <= substrs[i].IndexOf("skewY", StringComparison.OrdinalIgnoreCase))
        {
          int offset = substrs[i].IndexOf("(", StringComparison.OrdinalIgnoreCase);
          if (0 <= offset)
          {
            double[] pts = ParseMultiNumberString(substrs[i].Substring(offset + 1));
            if (1 == pts.Length)
            {
              var matrix = Rhino.Geometry.Transform.Identity;
              // skewY(a) is y'=y+tan(a)·x. With y flipped it becomes Y'=Y−tan(a)·X.
              matrix.M10 = -Math.Tan(Rhino.RhinoMath.ToRadians(pts[0]));
              list.Add(matrix);
            }
          }
        }
      }
      // The pieces multiply left to right, so the last one listed acts on points first, as SVG
      // requires. "translate(10,0) scale(2)" sends x=1 first to 2 and then to 12.
      count = list.Count;
      for (i = 0; i < count; i++)
        xform *= list[i];

      return xform;
    }

    double[] ConvertRotate(string values)
    {
      var list = new List<double>();
      return list.ToArray();
    }

    /// <summary>
    /// Turns finished curves into document items. When a fill colour is set, m_options.ObjectType 1
    /// gives solid hatches, 2 gives planar breps, and other values keep the curves. Unfilled shapes
    /// always stay curves. Returns null if either argument is null.
    /// </summary>
    List<SvgRhinoObject> CreateObjectList(List<Curve> curves, SvgAttributes attribs)
    {
      if (null == curves || null == attribs)
        return null;

      var list = new List<SvgRhinoObject>(curves.Count);
      GeometryBase[] geometrys;
      if (attribs.FillColorIsSet)
      {
        double tolerance = m_model_absolute_tolerance;
        switch (m_options.ObjectType)
        {
          case 1:
            // If hatching the curves as given returns null, it is tried once more on their boolean
            // union.
            geometrys = Hatch.Create(curves, m_solid_hatch_index, m_solid_hatch_rotation, m_solid_hatch_scale, tolerance);
            if (null == geometrys)
              geometrys = Hatch.Create(Curve.CreateBooleanUnion(curves, tolerance), m_solid_hatch_index, m_solid_hatch_rotation, m_solid_hatch_scale, tolerance);
            break;
          case 2:
            geometrys = Brep.CreatePlanarBreps(curves, tolerance);
            break;
          default:
            geometrys = curves.ToArray();
            break;
        }
      }
      else
      {
        geometrys = curves.ToArray();
      }
      // Any conversion that returned null falls back to the plain curves, so the shape still
      // arrives.
      if (null == geometrys)
        geometrys = curves.ToArray();

      // One ObjectAttributes, and so one material, is shared by every item made from these curves.
      var attribs_out = CreateObjectAttributes(attribs);
      int i, geometry_count = geometrys.Length;
      for (i = 0; i < geometry_count; i++)
      {
        var new_object = new SvgRhinoObject
        {
          Object = geometrys[i],
          Attribs = attribs_out
        };
        list.Add(new_object);
      }
      return list;
    }

    /// <summary>
    /// Circle centred at (cx, -cy) with radius r. If the circle is not valid, for example because r
    /// was missing and so is 0, the element yields nothing.
    /// </summary>
    protected List<SvgRhinoObject> Read_circle_Node(XmlNode node)
    {
      var attribs = GetStackedSvgAttributes(node.Attributes);
      if (null == attribs)
        return null;

      var circle = new Circle(new Rhino.Geometry.Point3d(attribs.Cx, -attribs.Cy, 0), attribs.R);
      if (circle.IsValid)
      {
        // The curve is transformed, not the circle, so a stretch or skew gives an ellipse.
        var curve = circle.ToNurbsCurve();
        if (attribs.Xform.IsValid && !attribs.Xform.IsIdentity)
          curve.Transform(attribs.Xform);

        var curves = new List<Curve>() { curve };
        return CreateObjectList(curves, attribs);
      }
      return null;
    }

    protected bool Read_clipPath_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_cursor_Node(XmlNode node)
    {
      return true;
    }

    /// <summary>
    /// Each child that has an id becomes a block definition named by that id, with base point at
    /// the origin, holding the geometry ReadNode produced for it. The child's own attributes are
    /// read only for the id; ReadNode still applies the enclosing stack to the geometry. Children
    /// without an id or without items are read and dropped. Returns false only when defs has no
    /// children.
    /// </summary>
    protected bool Read_defs_Node(XmlNode node)
    {
      var list = node.ChildNodes;
      if (0 == list.Count)
        return false;

      int i, count = list.Count;
      for (i = 0; i < count; i++)
      {
        var attribs = ReadSvgAttributes(list[i].Attributes);
        var list2 = ReadNode(list[i]);
        if (null != list2 && 0 < list2.Count && !String.IsNullOrEmpty(attribs.Id))
        {
          int j, count2 = list2.Count;
          var geometrys = new List<GeometryBase>(count2);
          var attribs2 = new List<ObjectAttributes>(count2);
          for (j = 0; j < count2; j++)
          {
            geometrys.Add(list2[j].Object);
            attribs2.Add(list2[j].Attribs);
          }
          m_rhino_doc.InstanceDefinitions.Add(attribs.Id, null, Point3d.Origin, geometrys, attribs2);
        }
      }
      return true;
    }

    protected bool Read_desc_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_discard_Node(XmlNode node)
    {
      return true;
    }

    /// <summary>
    /// Axis-aligned ellipse centred at (cx, -cy) with radii rx and ry. Any rotation or skew comes
    /// only from the stacked transform applied below.
    /// </summary>
    protected List<SvgRhinoObject> Read_ellipse_Node(XmlNode node)
    {
      var attribs = GetStackedSvgAttributes(node.Attributes);
      if (null == attribs)
        return null;

      var ellipse = new Rhino.Geometry.Ellipse(new Plane(new Point3d(attribs.Cx, -attribs.Cy, 0), Vector3d.XAxis, Vector3d.YAxis), attribs.Rx, attribs.Ry);
      NurbsCurve curve = ellipse.ToNurbsCurve();
      if (curve.IsValid)
      {
        if (attribs.Xform.IsValid && !attribs.Xform.IsIdentity)
          curve.Transform(attribs.Xform);

        var curves = new List<Curve>() { curve };
        return CreateObjectList(curves, attribs);
      }
      return null;
    }

    protected bool Read_fe_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_filter_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_foreignObject_Node(XmlNode node)
    {
      return true;
    }

    /// <summary>
    /// Appends a document group index to attribs.GroupIndexes. An element with an id joins the
    /// group of that name, creating it if absent, so elements sharing an id share one group.
    /// Without an id, a fresh name Group0, Group1 and so on is taken.
    /// </summary>
    private void AddGroupToAttributes(ref SvgAttributes attribs)
    {
      int group_index;
      string name = attribs.Id;
      if (String.IsNullOrEmpty(name))
      {
        name = String.Format("Group{0}", m_generic_group_index++);
        group_index = m_rhino_doc.Groups.Find(name);
        // Tries names until one matches no existing group. If Group0 and Group1 already exist, the
        // first call settles on Group2.
        while (Rhino.RhinoMath.UnsetIntIndex != group_index)
        {
          name = String.Format("Group{0}", m_generic_group_index++);
          group_index = m_rhino_doc.Groups.Find(name);
        }
      }
      else
      {
        group_index = m_rhino_doc.Groups.Find(name);
      }

      // If the group still has no index after Add, attribs is left unchanged.
      if (Rhino.RhinoMath.UnsetIntIndex == group_index)
        group_index = m_rhino_doc.Groups.Add(name);

      if (Rhino.RhinoMath.UnsetIntIndex != group_index)
      {
        var list = new List<int>();
        if (null != attribs.GroupIndexes && 0 < attribs.GroupIndexes.Length)
          list.AddRange(attribs.GroupIndexes);

        list.Add(group_index);
        attribs.GroupIndexes = list.ToArray();
      }
    }

    /// <summary>
    /// Container element. Its own attributes (not yet stacked) are pushed so that every descendant
    /// inherits them through GetStackedSvgAttributes, and they are popped after the children. The
    /// returned list holds all descendants' items in document order.
    /// </summary>
    protected List<SvgRhinoObject> Read_g_Node(XmlNode node)
    {
      var attribs = ReadSvgAttributes(node.Attributes);
      if (null == attribs)
        return null;

      // With RetainGrouping the group index goes into the pushed attributes, so it reaches every
      // descendant object.
      if (m_options.RetainGrouping)
        AddGroupToAttributes(ref attribs);

      m_attribs_stack.Add(attribs);

      var node_list = node.ChildNodes;
      int i, count = node_list.Count;
      var list = new List<SvgRhinoObject>();
      for (i = 0; i < count; i++)
      {
        // Counted before each child node, so each child's objects carry a higher DisplayOrder than
        // its earlier siblings'.
        m_display_order++;

        var list2 = ReadNode(node_list[i]);
        if (null != list2 && 0 < list2.Count)
          list.AddRange(list2);
      }
      // Popped whatever the children returned, keeping the stack matched to the element nesting.
      m_attribs_stack.RemoveAt(m_attribs_stack.Count - 1);

      return list;
    }

    protected bool Read_hatch_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_hatchpath_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_iframe_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_image_Node(XmlNode node)
    {
      return true;
    }

    /// <summary>
    /// Segment from (x1,-y1) to (x2,-y2). If the LineCurve is not valid, the element yields
    /// nothing.
    /// </summary>
    protected List<SvgRhinoObject> Read_line_Node(XmlNode node)
    {
      var attribs = GetStackedSvgAttributes(node.Attributes);
      if (null == attribs)
        return null;

      var line = new LineCurve(new Point3d(attribs.X1, -attribs.Y1, 0), new Point3d(attribs.X2, -attribs.Y2, 0));

      if (line.IsValid)
      {
        if (attribs.Xform.IsValid && !attribs.Xform.IsIdentity)
          line.Transform(attribs.Xform);

        var curves = new List<Curve>() { line };
        return CreateObjectList(curves, attribs);
      }
      return null;
    }

    protected bool Read_linearGradient_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_marker_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_mask_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_mesh_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_meshgradient_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_meshpatch_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_meshrow_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_metadata_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_mpath_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_Attributes(XmlAttributeCollection attribs)
    {
      return true;
    }

    /// <summary>
    /// Decides whether the segment made for command index idx is also added to the document by
    /// itself, for inspecting path parsing. With AddDebugCurves on: both bounds -1 accepts every
    /// index; a start of -1 accepts idx up to the end bound; an end of -1 accepts idx from the
    /// start bound. Other combinations return false.
    /// </summary>
    private bool AddDebugCurve(int idx)
    {
      if (!m_options.AddDebugCurves)
        return false;

      if (-1 == m_options.DebugStartCurveIndex && -1 == m_options.DebugEndCurveIndex)
        return true;

      if (-1 == m_options.DebugStartCurveIndex && idx <= m_options.DebugEndCurveIndex)
        return true;

      if (-1 == m_options.DebugEndCurveIndex && idx >= m_options.DebugStartCurveIndex)
        return true;

      return false;
    }

    /// <summary>
    /// Parses SVG path data in two passes. The first splits the string into commands with their
    /// numbers. The second replays them, tracking the pen position and the last control point, and
    /// builds one PolyCurve per subpath. Segments whose ends are within SqrtEpsilon are dropped.
    /// Returns null for an empty string; otherwise the list may still be empty.
    /// </summary>
    protected List<PolyCurve> CreateCurvesFromPath(string path)
    {
      if (String.IsNullOrEmpty(path))
        return null;

      // put everything into a list to resolve implicit point commands ("absolute coordinates")
      // fill this list with the values from our path description
      var command_list = new List<PathCommand>();

      int idx = 0;
      int path_len = path.Length;
      PathCommand new_command = null;
      var list_value = "";
      while (idx < path_len)
      {
        // Any ASCII letter except e or E starts a new command. e and E stay in the number text so
        // exponents parse. "M10 20L30 40" yields M with [10, 20] and L with [30, 40].
        if ((('A' <= path[idx]) && ('Z' >= path[idx])) || (('a' <= path[idx]) && ('z' >= path[idx])))
        {
          // workaround for scientific format numbers (1.00000-e12)
          if ('E' != path[idx] && 'e' != path[idx])
          {
            if (null != new_command)
            {
              if (!String.IsNullOrEmpty(list_value)) // multiple values
                new_command.Values.AddRange(ParseMultiNumberString(list_value));

              command_list.Add(new_command);
            }
            list_value = "";
            new_command = new PathCommand {Command = path[idx]};
            idx++;
            continue;
          }
        }
        // Digits, signs, dots, spaces and commas collect until the next command letter.
        // ParseMultiNumberString then splits them into numbers.
        list_value += path[idx];
        idx++;
      }

      // The last command has no following letter to flush it, so it is added here.
      if (null != new_command)
      {
        if (!String.IsNullOrEmpty(list_value)) // multiple values
          new_command.Values.AddRange(ParseMultiNumberString(list_value));

        command_list.Add(new_command);
      }

      var list = new List<PolyCurve>();

      // Unset stands for "no current point yet". Drawing commands before the first moveto fail
      // their Unset checks and are skipped.
      var unset_point = Point3d.Unset;

      // last_start_ctrl_point is the previous segment's last inner control point, which S and T
      // reflect. last_end_ctrl_point is the pen position, already in y-flipped coordinates.
      var last_start_ctrl_point = unset_point;
      var last_end_ctrl_point = unset_point;
      var close_start_point = unset_point;
      PolyCurve current_polyline = null;
      int count = command_list.Count;
      for (idx = 0; idx < count; idx++)
      {
        // Name used only for debug curves, for example PathCommand_L_3.
        var attribs = new ObjectAttributes {Name = String.Format("PathCommand_{0}_{1}", command_list[idx].Command, idx)};

        if (Point3d.Unset == close_start_point && Point3d.Unset != last_end_ctrl_point)
          close_start_point = last_end_ctrl_point;

        // Every command gets a polycurve to append to, even right after a moveto or closepath has
        // cleared it.
        if (null == current_polyline)
          current_polyline = new PolyCurve();

        switch (command_list[idx].Command)
        {
          case 'M':
          case 'm': // moveto
          {
            int num_values = command_list[idx].Values.Count;
            if (2 > num_values)
              break;

            // A lower-case m moves relative to the pen, except as the first command, where it is
            // absolute. Example: a pen at SVG (5,5) is stored as (5,-5); "m 10 10" gives (15,-15),
            // which is SVG (15,15).
            if ('m' == (command_list[idx]).Command && Point3d.Unset != last_end_ctrl_point)
            {
              last_end_ctrl_point.X += command_list[idx].Values[0];
              last_end_ctrl_point.Y += -command_list[idx].Values[1];
              last_end_ctrl_point.Z = 0.0;
            }
            else
            {
              last_end_ctrl_point.X = command_list[idx].Values[0];
              last_end_ctrl_point.Y = -command_list[idx].Values[1];
              last_end_ctrl_point.Z = 0.0;
            }

            close_start_point = last_end_ctrl_point;
            // A moveto ends the running subpath. The subpath is kept if it has segments.
            if (null != current_polyline && 0 < current_polyline.SegmentCount)
              list.Add(current_polyline);

            current_polyline = null;
            // Pairs after the first in a moveto are implicit linetos, relative for m and absolute
            // for M. "M 0 0 10 0 10 10" draws two lines. A trailing single value is ignored.
            if (4 <= num_values) // more Points given -> treat as line
            {
              current_polyline = new PolyCurve();
              int i = 2;
              while (num_values - 1 > i)
              {
                var line = new LineCurve();
                line.SetStartPoint(last_end_ctrl_point);
                last_start_ctrl_point = last_end_ctrl_point;
                last_end_ctrl_point.X += command_list[idx].Values[i];
                last_end_ctrl_point.Y += -command_list[idx].Values[i + 1];

                // For an absolute M, the relative sum computed above is overwritten with the given
                // coordinates.
                if ('M' == (command_list[idx]).Command)
                {
                  last_end_ctrl_point.X = command_list[idx].Values[i];
                  last_end_ctrl_point.Y = -command_list[idx].Values[i + 1];
                }

                line.SetEndPoint(last_end_ctrl_point);

                if (AddDebugCurve(idx))
                  m_rhino_doc.Objects.AddCurve(line, attribs);

                if (Rhino.RhinoMath.SqrtEpsilon < line.PointAtEnd.DistanceTo(line.PointAtStart))
                  current_polyline?.Append(line);
                i += 2;
              }
            }
          }
            break;

            case 'Z':
            case 'z':
            // Closepath adds a closing segment only when the end lies more than SqrtEpsilon from
            // the start. The subpath is then stored and the pen returns to its start, so following
            // relative commands measure from there.
            if (null != current_polyline && 0 < current_polyline.SegmentCount)
            {
              if (Rhino.RhinoMath.SqrtEpsilon < current_polyline.PointAtEnd.DistanceTo(
                current_polyline.PointAtStart))
              {
                var line = new Line(current_polyline.PointAtEnd, current_polyline.PointAtStart);

                if (AddDebugCurve(idx))
                  m_rhino_doc.Objects.AddLine(line, attribs);

                current_polyline.Append(line);
              }
              list.Add(current_polyline);

              last_start_ctrl_point = last_end_ctrl_point;
              last_end_ctrl_point = current_polyline.PointAtStart;
            }
            current_polyline = null;
            break;

            case 'L':
            case 'l': //  lineto
            {
              int num_values = command_list[idx].Values.Count;
              if (!(Point3d.Unset != last_end_ctrl_point) || 2 > num_values)
                break;

              // Each coordinate pair adds one segment, and an odd trailing value is ignored. From
              // (0,0), "l 5 0 0 5" draws to (5,0) and then (5,-5).
              for (int i = 0; i < num_values - 1; i += 2)
              {
                var line = new LineCurve();

                line.SetStartPoint(last_end_ctrl_point);
                last_start_ctrl_point = last_end_ctrl_point;
                last_end_ctrl_point.X += command_list[idx].Values[i];
                last_end_ctrl_point.Y += -command_list[idx].Values[i + 1];

                if ('L' == (command_list[idx]).Command)
                {
                  last_end_ctrl_point.X = command_list[idx].Values[i];
                  last_end_ctrl_point.Y = -command_list[idx].Values[i + 1];
                }

                line.SetEndPoint(last_end_ctrl_point);

                if (AddDebugCurve(idx))
                  m_rhino_doc.Objects.AddCurve(line, attribs);

                // ignore segments that are shorter than our tolerance
                if (Rhino.RhinoMath.SqrtEpsilon < line.PointAtEnd.DistanceTo(
                  line.PointAtStart))
                  current_polyline?.Append(line);
              }
            }
            break;

            case 'H':
            case 'h': // horizontal lineto
            {
              if (!(Point3d.Unset != last_end_ctrl_point) || 1 > command_list[idx].Values.Count)
                break;

              // Only the first value is used, and y stays unchanged. From (2,-4), "h 3" ends at
              // (5,-4).
              var line = new LineCurve();

              line.SetStartPoint(last_end_ctrl_point);
              last_start_ctrl_point = last_end_ctrl_point;
              last_end_ctrl_point.X += command_list[idx].Values[0];

              if ('H' == (command_list[idx]).Command)
                last_end_ctrl_point.X = command_list[idx].Values[0];

              line.SetEndPoint(last_end_ctrl_point);

              if (AddDebugCurve(idx))
                m_rhino_doc.Objects.AddCurve(line, attribs);

              // ignore segments that are shorter than our tolerance
              if (!(Rhino.RhinoMath.SqrtEpsilon < line.PointAtEnd.DistanceTo(line.PointAtStart)) || null == current_polyline) continue;

              // Reached only when the segment is long enough. The continue above moves straight on
              // to the next command, with the same effect as break.
              current_polyline.Append(line);
            }
            break;

            case 'V':
            case 'v': // vertical lineto
            {
              // v and V change only y, negated like every y. From (0,0), "v 3" goes to (0,-3).
              if (!(Point3d.Unset != last_end_ctrl_point) || 1 > command_list[idx].Values.Count)
                break;

              var line = new LineCurve();

              line.SetStartPoint(last_end_ctrl_point);
              last_start_ctrl_point = last_end_ctrl_point;
              last_end_ctrl_point.Y += -command_list[idx].Values[0];

              if ('V' == (command_list[idx]).Command)
                last_end_ctrl_point.Y = -command_list[idx].Values[0];

              line.SetEndPoint(last_end_ctrl_point);

              if (AddDebugCurve(idx))
                m_rhino_doc.Objects.AddCurve(line, attribs);

              // ignore segments that are shorter than our tolerance
              if (!(Rhino.RhinoMath.SqrtEpsilon < line.PointAtEnd.DistanceTo(line.PointAtStart)) || null == current_polyline) continue;

              current_polyline.Append(line);
            }
            break;

            case 'C':
            case 'c': // curveto
            {
              int num_values = command_list[idx].Values.Count;
              if (Point3d.Unset != last_end_ctrl_point && 6 <= num_values)
              {
                // Each group of six values is one cubic Bézier: two control points and an end
                // point. With c, each point is relative to the segment's start. A remainder of
                // fewer than six values is unused.
                for (int i = 0; i < num_values - 5; i += 6)
                {
                  // Dimension 3, not rational, order 4 with 4 control points makes a cubic. The
                  // knot vector {0,0,0,1,1,1} set below makes it a single Bézier span from start
                  // to end.
                  var onc = new NurbsCurve(3, false, 4, 4);
                  onc.Points[0] = last_end_ctrl_point;

                  var pt = new Point3d(command_list[idx].Values[i], -command_list[idx].Values[i + 1], 0);
                  if ('c' == command_list[idx].Command)
                    pt += last_end_ctrl_point;
                  onc.Points[1] = pt;

                  pt = new Point3d(command_list[idx].Values[i + 2], -command_list[idx].Values[i + 3], 0);
                  if ('c' == command_list[idx].Command)
                    pt += last_end_ctrl_point;
                  onc.Points[2] = pt;

                  pt = new Point3d(command_list[idx].Values[i + 4], -command_list[idx].Values[i + 5], 0);
                  if ('c' == command_list[idx].Command)
                    pt += last_end_ctrl_point;
                  onc.Points[3] = pt;

                  onc.Knots[0] = onc.Knots[1] = onc.Knots[2] = 0.0;
                  onc.Knots[3] = onc.Knots[4] = onc.Knots[5] = 1.0;


                  // ignore segments that are shorter than our tolerance
                  if (Rhino.RhinoMath.SqrtEpsilon < onc.PointAtEnd.DistanceTo(onc.PointAtStart))
                    current_polyline?.Append(onc);

                  // The second control point is kept for a following S, and the pen moves to the
                  // end point.
                  last_start_ctrl_point = onc.Points[2].Location;
                  last_end_ctrl_point = onc.Points[3].Location;
                }
              }
              // The debug copy here is the whole running polycurve, not just this command's
              // segments.
              if (AddDebugCurve(idx))
                m_rhino_doc.Objects.AddCurve(current_polyline, attribs);
            }
            break;

            case 'S':
            case 's': // smooth curveto
            {
              int num_values = command_list[idx].Values.Count;
              if (!(Point3d.Unset != last_end_ctrl_point) || 4 > num_values)
                break;

              // Each group of four values is one smooth cubic: its second control point and its
              // end point. The first control point is derived.
              for (int i = 0; i < num_values - 3; i += 4)
              {
                var onc = new NurbsCurve(3, false, 4, 4);
                onc.Points[0] = last_end_ctrl_point;

                // The first control point is the reflection of the previous second control point,
                // 2·P − C, when the previous command was C or S. For example, with P=(10,0) and
                // C=(8,2) it becomes (12,-2). Otherwise it is the current point.
                if (Point3d.Unset != last_start_ctrl_point && (0 < i || (0 < idx && 0 <= "CcSs".IndexOf(command_list[idx - 1].Command))))
                  onc.Points[1] = (Point3d)(2.0 * last_end_ctrl_point - last_start_ctrl_point);
                else
                  onc.Points[1] = last_end_ctrl_point;

                var pt = new Point3d(command_list[idx].Values[i], -command_list[idx].Values[i + 1], 0);
                if ('s' == command_list[idx].Command)
                {
                  pt += last_end_ctrl_point;
                }
                onc.Points[2] = pt;

                pt = new Point3d(command_list[idx].Values[i + 2], -command_list[idx].Values[i + 3], 0);
                if ('s' == command_list[idx].Command)
                {
                  pt += last_end_ctrl_point;
                }
                onc.Points[3] = pt;

                onc.Knots[0] = onc.Knots[1] = onc.Knots[2] = 0.0;
                onc.Knots[3] = onc.Knots[4] = onc.Knots[5] = 1.0;


                if (AddDebugCurve(idx))
                  m_rhino_doc.Objects.AddCurve(onc, attribs);

                // ignore segments that are shorter than our tolerance
                if (Rhino.RhinoMath.SqrtEpsilon < onc.PointAtEnd.DistanceTo(onc.PointAtStart))
                  current_polyline?.Append(onc);

                last_start_ctrl_point = onc.Points[2].Location;
                last_end_ctrl_point = onc.Points[3].Location;
              }
            }
            break;

            case 'Q':
            case 'q': // quadratic curveto
            {
              int num_values = command_list[idx].Values.Count;
              if (!(Point3d.Unset != last_end_ctrl_point) || 4 > num_values)
                break;

              for (int i = 0; i < num_values - 3; i += 4)
              {
                // Order 3 with three control points makes a quadratic Bézier, with knots
                // {0,0,1,1}.
                var onc = new NurbsCurve(3, false, 3, 3);
                onc.Points[0] = last_end_ctrl_point;

                var pt = new Point3d(command_list[idx].Values[i], -command_list[idx].Values[i + 1], 0);
                if ('q' == (command_list[idx]).Command)
                  pt += last_end_ctrl_point;
                onc.Points[1] = pt;

                pt = new Point3d(command_list[idx].Values[i + 2], -command_list[idx].Values[i + 3], 0);
                if ('q' == (command_list[idx]).Command)
                  pt += last_end_ctrl_point;
                onc.Points[2] = pt;

                onc.Knots[0] = 0.0;
                onc.Knots[1] = 0.0;
                onc.Knots[2] = 1.0;
                onc.Knots[3] = 1.0;

                if (AddDebugCurve(idx))
                  m_rhino_doc.Objects.AddCurve(onc, attribs);

                // ignore segments that are shorter than our tolerance
                if (Rhino.RhinoMath.SqrtEpsilon < onc.PointAtEnd.DistanceTo(onc.PointAtStart))
                  current_polyline?.Append(onc);

                // The single control point is kept so that a following T can reflect it.
                last_start_ctrl_point = onc.Points[1].Location;
                last_end_ctrl_point = onc.Points[2].Location;
              }
            }
            break;

            case 'T':
            case 't': // smooth quadratic curveto
            {
              int num_values = command_list[idx].Values.Count;
              // As for S, the control point is the reflection of the previous one when the
              // previous command was Q or T, and otherwise the current point.
              if (!(Point3d.Unset != last_end_ctrl_point) || 2 > num_values)
                break;

              for (int i = 0; i < num_values - 1; i += 2)
              {
                var onc = new NurbsCurve(3, false, 3, 3);
                onc.Points[0] = last_end_ctrl_point;
                // With the pen at (4,0) and the previous control at (3,1), the reflected control
                // is (5,-1).
                if (0 < i || (0 < idx && 0 <= "QqTt".IndexOf(command_list[idx - 1].Command)))
                  onc.Points[1] = (Point3d)(2.0 * last_end_ctrl_point - last_start_ctrl_point);
                else
                  onc.Points[1] = last_end_ctrl_point;

                var pt = new Point3d(command_list[idx].Values[i], -command_list[idx].Values[i + 1], 0);
                if ('t' == (command_list[idx]).Command)
                  pt += last_end_ctrl_point;
                onc.Points[2] = pt;

                onc.Knots[0] = 0.0;
                onc.Knots[1] = 0.0;
                onc.Knots[2] = 1.0;
                onc.Knots[3] = 1.0;

                if (AddDebugCurve(idx))
                  m_rhino_doc.Objects.AddCurve(onc, attribs);

                // ignore segments that are shorter than our tolerance
                if (Rhino.RhinoMath.SqrtEpsilon < onc.PointAtEnd.DistanceTo(onc.PointAtStart))
                  current_polyline?.Append(onc);

                last_start_ctrl_point = onc.Points[1].Location;
                last_end_ctrl_point = onc.Points[2].Location;
              }
            }
            break;

            case 'A':
            case 'a': // elliptic arc
            {
              int num_values = command_list[idx].Values.Count;
              if (!(Point3d.Unset != last_end_ctrl_point) || 7 > num_values)
                break;

              // Seven values per arc: rx, ry, x-axis rotation, large-arc flag, sweep flag, then
              // end x and end y. A flag counts as set when nonzero.
              for (int i = 0; i < num_values - 6; i += 7)
              {
                var start_point = last_end_ctrl_point;
                var end_point = new Point3d(command_list[idx].Values[i + 5], -command_list[idx].Values[i + 6], 0);
                if ('a' == (command_list[idx]).Command)
                  end_point += start_point;


                var curve = CalculateEllipticalArc(
                  command_list[idx].Values[i],
                  command_list[idx].Values[i + 1],
                  command_list[idx].Values[i + 2],
                  0.0 != command_list[idx].Values[i + 3],
                  0.0 != command_list[idx].Values[i + 4],
                  start_point, end_point);

                if (AddDebugCurve(idx))
                  m_rhino_doc.Objects.AddCurve(curve, attribs);

                // The arc may come back null or as a polycurve. AddCurveToPolyCurve skips null and
                // appends a polycurve segment by segment.
                AddCurveToPolyCurve(current_polyline, curve);

                last_start_ctrl_point = start_point;
                last_end_ctrl_point = end_point;
              }
            }
            break;
        }
      }

      // The last subpath has no later moveto to store it, so it is added here.
      if (null != current_polyline && 0 < current_polyline.SegmentCount)
        list.Add(current_polyline);

      return list;
    }

    /// <summary>
    /// Converts SVG endpoint arc parameters into a curve. It finds the ellipse centre from the
    /// endpoints, radii, rotation and flags, builds that ellipse, and returns the part between the
    /// two points that the flags select. The points are already in y-flipped coordinates. Returns
    /// null if no curve can be made.
    /// </summary>
    private Curve CalculateEllipticalArc(double xRadius, double yRadius, double rotationInDegrees,
                                         bool largeArcFlag, bool sweepFlag, Point3d startPt, Point3d endPt)
    {
      // svg rotates in the opposite direction
      rotationInDegrees = -rotationInDegrees;

      double cosTheta = Math.Cos(Rhino.RhinoMath.ToRadians(rotationInDegrees));
      double sinTheta = Math.Sin(Rhino.RhinoMath.ToRadians(rotationInDegrees));
      // Half the chord, rotated into the ellipse's own axes, gives (x1, y1), the start point
      // relative to the chord midpoint.
      double x = (startPt.X - endPt.X) / 2.0;
      double y = (startPt.Y - endPt.Y) / 2.0;
      double x1 = (cosTheta * x) + (sinTheta * y);
      double y1 = (-sinTheta * x) + (cosTheta * y);
      xRadius = Math.Abs(xRadius);
      yRadius = Math.Abs(yRadius);
      double rxSq = xRadius * xRadius;
      double rySq = yRadius * yRadius;
      double x1Sq = x1 * x1;
      double y1Sq = y1 * y1;
      // A value above 1 means the radii are too small to reach both points, so they are scaled up
      // by its square root. Example: rx=ry=1 with a chord of length 4 gives radiiCheck 4, and both
      // radii grow to 2.
      double radiiCheck = x1Sq / rxSq + y1Sq / rySq;
      if (radiiCheck > 1)
      {
        xRadius = Math.Sqrt(radiiCheck) * xRadius;
        yRadius = Math.Sqrt(radiiCheck) * yRadius;
      }
      // Squared factor from the centre formula. When it comes out negative it is clamped to 0,
      // which puts the centre on the chord midpoint.
      double tmp = (rxSq * rySq - rxSq * y1Sq - rySq * x1Sq) / (rxSq * y1Sq + rySq * x1Sq);


      if (tmp < 0)
        tmp = 0;


      tmp = Math.Sqrt(tmp);
      double cXP = tmp * (xRadius * y1 / yRadius);
      double cYP = tmp * (-(yRadius * x1) / xRadius);

      // Two centres are possible. The sign picks one and flips when exactly one of the large-arc
      // and sweep flags is set.
      if (largeArcFlag != sweepFlag)
      {
        cXP = -cXP;
        cYP = -cYP;
      }
      // The centre offset is rotated back and added to the chord midpoint to give the centre in
      // drawing coordinates.
      double cX = (cosTheta * cXP - sinTheta * cYP) +
                  ((startPt.X + endPt.X) / 2.0);
      double cY = (sinTheta * cXP + cosTheta * cYP) +
                  ((startPt.Y + endPt.Y) / 2.0);

      Point3d center = new Point3d(cX, cY, 0);
      var plane = new Plane(center, Vector3d.XAxis, Vector3d.YAxis);
      // The ellipse axes follow the negated x-axis rotation, turning about the centre.
      if (0.0 != rotationInDegrees)
        plane.Transform(Rhino.Geometry.Transform.Rotation(Rhino.RhinoMath.ToRadians(rotationInDegrees), center));

      var ellipse = new Rhino.Geometry.Ellipse(plane, xRadius, yRadius);
      var nurb = ellipse.ToNurbsCurve();

      if (null == nurb)
        return null;

      double start_t;
      // Parameters of the two end points on the full ellipse.
      nurb.ClosestPoint(startPt, out start_t);

      double end_t;
      nurb.ClosestPoint(endPt, out end_t);

      // c1 runs from start to end in the ellipse's own direction, and c2 covers the rest. After
      // the Reverse below, c2 also runs from start to end, the other way round.
      var c1 = nurb.Trim(start_t, end_t);
      var c2 = nurb.Trim(end_t, start_t);

      if (null == c1 && null == c2)
        return null;

      if (null == c1)
      {
        c2.Reverse();
        return c2;
      }
      if (null == c2)
        return c1;

      c2.Reverse();
      double length1 = c1.GetLength();
      double length2 = c2.GetLength();
      // need to make sure we take the correct arc based on the
      // largeArcFlag and sweepFlag                                                           
      if (Math.Abs(length1 - length2) < 1.490116119385e-07)
      {
        // The two pieces are of equal length, as for two halves, so the sweep flag picks the
        // direction.
        return sweepFlag ? c2 : c1;
      }
      // Otherwise the large-arc flag picks the longer piece and a clear flag picks the shorter
      // one.
      if (largeArcFlag)
      {
        return (length1 > length2) ? c1 : c2;
      }
      else
      {
        return (length1 < length2) ? c1 : c2;
      }
    }

    // convert string to Color
    private Color ConvertColor(string str)
    {
      // Accepts #rrggbb, #rgb and colour names. In the short form each digit is doubled, so #f00
      // gives 255 for red. Hex digits that fail to parse become 0, and
      // "none", null or empty give black.
      if (!String.IsNullOrEmpty(str))
      {
        // Long form: two hex digits per channel, so #ff8000 gives (255,128,0).
        if (7 == str.Length && '#' == str[0])
        {
          Int32.TryParse(str.Substring(1, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int r);
          Int32.TryParse(str.Substring(3, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int g);
          Int32.TryParse(str.Substring(5, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int b);
          return Color.FromArgb(r, g, b);
        }
        else if (4 == str.Length && '#' == str[0])
        {
          Int32.TryParse(str.Substring(1, 1), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int r);
          Int32.TryParse(str.Substring(2, 1), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int g);
          Int32.TryParse(str.Substring(3, 1), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int b);
          // Multiplying by 17 repeats the digit, so 8 gives 136, which is 0x88.
          return Color.FromArgb(r * 17, g * 17, b * 17);
        }
        else if (0 != String.Compare("none", str, StringComparison.OrdinalIgnoreCase))
        {
          // Any other text is looked up by colour name, such as "red".
          return Color.FromName(str);
        }
      }
      return Color.Black;
    }

    /// <summary>
    /// Builds the path's subpaths and applies the stacked transform. When a fill is set and
    /// ObjectType asks for hatches or breps, each subpath is made into a closed region before
    /// CreateObjectList.
    /// </summary>
    protected List<SvgRhinoObject> Read_path_Node(XmlNode node)
    {
      var attribs = GetStackedSvgAttributes(node.Attributes);
      if (null == attribs)
        return null;

      var curves = CreateCurvesFromPath(attribs.Path);

      if (null != curves)
      {
        int i, count = curves.Count;
        // Several subpaths go into one group when GroupCurveObjectPaths is on.
        if (1 < count && m_options.GroupCurveObjectPaths)
          AddGroupToAttributes(ref attribs);

        var curves2 = new List<Curve>();

        // Runs backwards so that RemoveAt(i) shifts only subpaths already handled.
        for (i = count - 1; 0 <= i; i--)
        {
          if (attribs.Xform.IsValid && !attribs.Xform.IsIdentity)
            curves[i].Transform(attribs.Xform);

          if (attribs.FillColorIsSet && 0 != m_options.ObjectType)
          {
            // A self-intersecting outline, such as a figure eight, is replaced by its
            // boolean-union regions. These go into curves2 ahead of the remaining subpaths.
            var intersections = Rhino.Geometry.Intersect.Intersection.CurveSelf(curves[i], m_model_absolute_tolerance);
            if (0 < intersections.Count)
            {
              var pieces = Curve.CreateBooleanUnion(new Curve[] { curves[i] }, m_model_absolute_tolerance);
              if (0 < pieces.Length)
              {
                curves.RemoveAt(i);
                foreach (var piece in pieces)
                  curves2.Add(piece);
                continue;
              }
            }
            // An open fill boundary is closed with a straight segment from its end to its start.
            if (!curves[i].IsClosed)
              curves[i].Append(new LineCurve(curves[i].PointAtEnd, curves[i].PointAtStart));
          }
        }

        // Subpaths that were not split keep their original order after the union pieces.
        curves2.AddRange(curves);

        return CreateObjectList(curves2, attribs);
      }
      return null;
    }

    protected bool Read_pattern_Node(XmlNode node)
    {
      return true;
    }

    /// <summary>
    /// Reads x,y pairs from points, negating y. An odd count of numbers yields nothing. The first
    /// point is appended again to close the outline.
    /// </summary>
    protected List<SvgRhinoObject> Read_polygon_Node(XmlNode node)
    {
      var attribs = GetStackedSvgAttributes(node.Attributes);
      if (null == attribs)
        return null;

      Polyline polyline = null;
      if (null != attribs.Numbers)
      {
        int num_values = attribs.Numbers.Length;
        // For example, 5 numbers leave remainder 1 and the element is dropped.
        Math.DivRem(num_values, 2, out var remainder);
        if (0 != remainder)
          return null;

        polyline = new Polyline(num_values / 2);
        for (int i = 0; i < num_values; i += 2)
        {
          polyline.Add(attribs.Numbers[i], -attribs.Numbers[i + 1], 0);
        }
      }

      if (null != polyline && polyline.IsValid)
      {
        // close our curve
        polyline.Add(polyline[0]);
        if (attribs.Xform.IsValid && !attribs.Xform.IsIdentity)
          polyline.Transform(attribs.Xform);

        var curves = new List<Curve>() { new PolylineCurve(polyline) };
        return CreateObjectList(curves, attribs);
      }
      return null;
    }

    /// <summary>
    /// Splits a number list on spaces and commas, and also where a '-' or a second '.' starts a new
    /// number without a separator. "10-5.5.5" yields 10, -5.5 and 0.5. A '-' right after an 'e'
    /// stays in the exponent, so "1e-3" parses whole. Tokens that Double.TryParse rejects are
    /// dropped.
    /// </summary>
    private double[] ParseMultiNumberString(string str)
    {
      var list = new List<double>();

      int i, count = str.Length;
      string values = "";
      for (i = 0; i < count; i++)
      {
        // Trace of "10-5.5": the '-' flushes "10" and begins "-5". The next '.' is the token's
        // first, so it joins, giving "-5.5".
        if ((' ' == str[i]) || (',' == str[i]) ||
            ('-' == str[i] && !values.EndsWith("e", StringComparison.OrdinalIgnoreCase)) ||
            ('.' == str[i] && 0 <= values.IndexOf(".", StringComparison.Ordinal)))
        {
          if (!String.IsNullOrEmpty(values))
          {
            if (Double.TryParse(values, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var new_value))
              list.Add(new_value);
          }

          values = "";

          if ('-' == str[i] || '.' == str[i]) // begin a new value
            values += str[i];

          continue;
        }

        values += str[i];
      }
      if (!String.IsNullOrEmpty(values))
      {
        if (Double.TryParse(values, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var new_value))
          list.Add(new_value);
      }

      return list.ToArray();
    }

    /// <summary>
    /// Builds the document attributes for one element. The name comes from the stacked id, the
    /// object colour from the fill or else the stroke, and a new material in that colour is
    /// created. Group memberships and the current layer are added.
    /// </summary>
    private ObjectAttributes CreateObjectAttributes(SvgAttributes attribs)
    {
      var attributes = new ObjectAttributes
      {
        Name = attribs.Id,
        ColorSource = ObjectColorSource.ColorFromObject,
        MaterialSource = ObjectMaterialSource.MaterialFromObject,
        DisplayOrder = attribs.DisplayOrder
      };

      // With DebugObjectNaming the id is replaced by a name such as DisplayOrder_12.
      if (m_options.DebugObjectNaming)
      {
        // make up a name
        attributes.Name = String.Format("DisplayOrder_{0}", attributes.DisplayOrder);
      }

      if (attribs.FillColorIsSet)
      {
        attributes.ObjectColor = attribs.FillColor;
      }
      else if (attribs.StrokeColorIsSet)
      {
        attributes.ObjectColor = attribs.StrokeColor;
      }

      // Each call adds a new material. Opacity 0.25 gives transparency 0.75. Without fill or
      // stroke, the material takes the default object colour of ObjectAttributes.
      var material = new Material {DiffuseColor = attributes.ObjectColor};
      if (1.0 != attribs.Opacity)
      {
        material.Transparency = 1 - attribs.Opacity;
      }
      // Also registers the material as an imported render material, inside the change batch that
      // ReadFile opened.
      Rhino.Render.RenderMaterial.CreateImportedMaterial(material, m_rhino_doc, false);
      attributes.MaterialIndex = m_rhino_doc.Materials.Add(material);

      if (m_options.RetainGrouping || m_options.GroupCurveObjectPaths)
      {
        if (null != attribs.GroupIndexes && 0 < attribs.GroupIndexes.Length)
        {
          // Groups are added innermost first, since GroupIndexes lists outer groups before inner
          // ones.
          for (int i = attribs.GroupIndexes.Length - 1; 0 <= i; i--)
          {
            attributes.AddToGroup(attribs.GroupIndexes[i]);
          }
        }
      }

      // Every imported object goes on the document's current layer.
      attributes.LayerIndex = m_rhino_doc.Layers.CurrentLayerIndex;

      return attributes;
    }

    /// <summary>
    /// Plain number conversion. The units overload is given UnitSystem.None, and whatever units it
    /// reports are discarded.
    /// </summary>
    private bool ConvertStringToNumber(string str, out double d)
    {
      var units = UnitSystem.None;
      return ConvertStringToNumber(str, out d, ref units);
    }

    /// <summary>
    /// Stores one attribute, matched by case-insensitive name, into attribs. Returns true if the
    /// name was recognised and, for numeric names, the value converted. If a numeric value fails to
    /// convert, the name falls through the remaining checks and the method returns false.
    /// </summary>
    private bool SetSvgAttribute(ref SvgAttributes attribs, string name, string value)
    {
      // The name test and the conversion share one condition, so a font-size that does not convert
      // is not stored.
      if (0 == String.Compare("font-size", name, StringComparison.OrdinalIgnoreCase) && ConvertStringToNumber(value, out var dValue))
      {
        attribs.FontSize = dValue;
        return true;
      }
      if (0 == String.Compare("font-family", name, StringComparison.OrdinalIgnoreCase))
      {
        attribs.FontFamily = value;
        return true;
      }
      if (0 == String.Compare("font-style", name, StringComparison.OrdinalIgnoreCase))
      {
        attribs.FontStyle = value;
        return true;
      }
      if (0 == String.Compare("font-weight", name, StringComparison.OrdinalIgnoreCase))
      {
        attribs.FontWeight = value;
        return true;
      }
      if (0 == String.Compare("text-decoration", name, StringComparison.OrdinalIgnoreCase))
      {
        attribs.TextDecoration = value;
        return true;
      }
      if (0 == String.Compare("text-anchor", name, StringComparison.OrdinalIgnoreCase))
      {
        attribs.TextAnchor = value;
        return true;
      }
      if (0 == String.Compare("x", name, StringComparison.OrdinalIgnoreCase) && ConvertStringToNumber(value, out dValue))
      {
        attribs.X = dValue;
        return true;
      }
      if (0 == String.Compare("x1", name, StringComparison.OrdinalIgnoreCase) && ConvertStringToNumber(value, out dValue))
      {
        attribs.X1 = dValue;
        return true;
      }
      if (0 == String.Compare("x2", name, StringComparison.OrdinalIgnoreCase) && ConvertStringToNumber(value, out dValue))
      {
        attribs.X2 = dValue;
        return true;
      }
      if (0 == String.Compare("y", name, StringComparison.OrdinalIgnoreCase) && ConvertStringToNumber(value, out dValue))
      {
        attribs.Y = dValue;
        return true;
      }
      if (0 == String.Compare("y1", name, StringComparison.OrdinalIgnoreCase) && ConvertStringToNumber(value, out dValue))
      {
        attribs.Y1 = dValue;
        return true;
      }
      if (0 == String.Compare("y2", name, StringComparison.OrdinalIgnoreCase) && ConvertStringToNumber(value, out dValue))
      {
        attribs.Y2 = dValue;
        return true;
      }
      if (0 == String.Compare("width", name, StringComparison.OrdinalIgnoreCase))
      {
        // width and height record their unit only while bCheckForUnits is set, which is only
        // during the svg element's own attributes.
        var units = UnitSystem.None;
        if (ConvertStringToNumber(value, out var numValue, ref units))
        {
          if (bCheckForUnits && UnitSystem.None != units)
          {
            attribs.Units = units;
          }
          attribs.Width = numValue;
          return true;
        }
      }

      if (0 == String.Compare("height", name, StringComparison.OrdinalIgnoreCase))
      {
        var units = UnitSystem.None;
        if (ConvertStringToNumber(value, out var numValue, ref units))
        {
          if (bCheckForUnits && UnitSystem.None != units)
          {
            attribs.Units = units;
          }
          attribs.Height = numValue;
          return true;
        }
      }
      if (0 == String.Compare("xlink:href", name, StringComparison.OrdinalIgnoreCase))
      {
        attribs.Xlink = value;
        return true;
      }
      if (0 == String.Compare("d", name, StringComparison.OrdinalIgnoreCase))
      {
        attribs.Path = value;
        return true;
      }
      if (0 == String.Compare("class", name, StringComparison.OrdinalIgnoreCase))
      {
        attribs.ClassName = value;
        return true;
      }
      if (0 == String.Compare("style", name, StringComparison.OrdinalIgnoreCase))
      {
        attribs.Style = value;
        return true;
      }
      if (0 == String.Compare("id", name, StringComparison.OrdinalIgnoreCase))
      {
        attribs.Id = value;
        return true;
      }
      if (0 == String.Compare("cx", name, StringComparison.OrdinalIgnoreCase) && ConvertStringToNumber(value, out dValue))
      {
        attribs.Cx = dValue;
        return true;
      }
      if (0 == String.Compare("cy", name, StringComparison.OrdinalIgnoreCase) && ConvertStringToNumber(value, out dValue))
      {
        attribs.Cy = dValue;
        return true;
      }
      if (0 == String.Compare("dx", name, StringComparison.OrdinalIgnoreCase) && ConvertStringToNumber(value, out dValue))
      {
        attribs.Dx = dValue;
        return true;
      }
      if (0 == String.Compare("dy", name, StringComparison.OrdinalIgnoreCase) && ConvertStringToNumber(value, out dValue))
      {
        attribs.Dy = dValue;
        return true;
      }
      if (0 == String.Compare("r", name, StringComparison.OrdinalIgnoreCase) && ConvertStringToNumber(value, out dValue))
      {
        attribs.R = dValue;
        return true;
      }
      if (0 == String.Compare("rx", name, StringComparison.OrdinalIgnoreCase) && ConvertStringToNumber(value, out dValue))
      {
        attribs.Rx = dValue;
        return true;
      }
      if (0 == String.Compare("ry", name, StringComparison.OrdinalIgnoreCase) && ConvertStringToNumber(value, out dValue))
      {
        attribs.Ry = dValue;
        return true;
      }
      if (0 == String.Compare("points", name, StringComparison.OrdinalIgnoreCase))
      {
        attribs.Numbers = ParseMultiNumberString(value);
        return true;
      }
      if (0 == String.Compare("transform", name, StringComparison.OrdinalIgnoreCase))
      {
        attribs.Xform = ConvertTransform(value);
        return true;
      }
      if (0 == String.Compare("rotate", name, StringComparison.OrdinalIgnoreCase))
      {
        attribs.Rotate = ConvertRotate(value);
        return true;
      }
      // fill="none" is accepted but leaves the fill unset, so the shape stays an outline even when
      // ObjectType asks for hatches or breps.
      if (0 == String.Compare("fill", name, StringComparison.OrdinalIgnoreCase))
      {
        if (0 != String.Compare("none", value, StringComparison.OrdinalIgnoreCase))
          attribs.FillColor = ConvertColor(value);
        return true;
      }
      if (0 == String.Compare("stroke", name, StringComparison.OrdinalIgnoreCase))
      {
        if (0 != String.Compare("none", value, StringComparison.OrdinalIgnoreCase))
          attribs.StrokeColor = ConvertColor(value);
        return true;
      }
      // stroke-width must be a plain integer. "1.5" or "2px" fail to parse, and the call then
      // returns false.
      if (0 == String.Compare("stroke-width", name, StringComparison.OrdinalIgnoreCase) && Int32.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int w))
      {
        attribs.StrokeWidth = w;
        return true;
      }
      if (0 == String.Compare("opacity", name, StringComparison.OrdinalIgnoreCase) && ConvertStringToNumber(value, out dValue))
      {
        attribs.Opacity = dValue;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Reads one element's own attributes, not stacked with its parents. Precedence from lowest to
    /// highest is XML attributes, then one matching CSS rule, then the inline style attribute,
    /// because each later step is stacked on top. Null or empty input returns a fresh object with
    /// everything unset.
    /// </summary>
    private SvgAttributes ReadSvgAttributes(XmlAttributeCollection xmlAttribs, string nodeType = "")
    {
      var attribs = new SvgAttributes();
      if (null == xmlAttribs || 0 >= xmlAttribs.Count)
        return attribs;
      // The element name, such as "rect", serves as the CSS type selector.
      if (String.IsNullOrEmpty(nodeType))
        nodeType = xmlAttribs[0].OwnerElement?.Name;

      int i, count = xmlAttribs.Count;
      for (i = 0; i < count; i++)
      {
        SetSvgAttribute(ref attribs, xmlAttribs[i].Name, xmlAttribs[i].Value);
      }

      // The lookup runs when the element has a class, or when any CSS rules exist and the element
      // name is known.
      if (!String.IsNullOrEmpty(attribs.ClassName) || (!String.IsNullOrEmpty(nodeType) && 0 < m_style_list.Count))
      {
        // Only the first match among "rect.a", ".a" and "rect" applies, for class "a"; rules are
        // not combined. Without a class, the first two keys tried are "rect." and ".".
        if (m_style_list.TryGetValue(String.Format(nodeType + "." + attribs.ClassName), out var style_attribs))
        {
          attribs.StackSvgAttributes(style_attribs);
        }
        else if (m_style_list.TryGetValue(String.Format("." + attribs.ClassName), out style_attribs))
        {
          attribs.StackSvgAttributes(style_attribs);
        }
        else if (m_style_list.TryGetValue(String.Format(nodeType ?? ""), out style_attribs))
        {
          attribs.StackSvgAttributes(style_attribs);
        }
      }

      // The inline style is stacked last, so style="fill:blue" beats both fill="red" and any CSS
      // rule.
      if (!String.IsNullOrEmpty(attribs.Style))
        attribs.StackSvgAttributes(ReadSvgAttributesFromStyle(attribs.Style));

      return attribs;
    }

    /// <summary>
    /// Merges every open container's attributes, outermost first, and then the element's own on
    /// top. The nearest value wins, and transforms compose with the parent acting after the child.
    /// </summary>
    private SvgAttributes GetStackedSvgAttributes(XmlAttributeCollection xmlAttribs, string nodeType = "")
    {
      var attribs = new SvgAttributes();
      int i, count = m_attribs_stack.Count;
      for (i = 0; i < count; i++)
        attribs.StackSvgAttributes(m_attribs_stack[i]);
      attribs.StackSvgAttributes(ReadSvgAttributes(xmlAttribs, nodeType));

      // DisplayOrder comes from the running counter, not from any attribute.
      attribs.DisplayOrder = m_display_order;

      return attribs;
    }

    /// <summary>
    /// Same point handling as Read_polygon_Node, but the outline is left open.
    /// </summary>
    protected List<SvgRhinoObject> Read_polyline_Node(XmlNode node)
    {
      var attribs = GetStackedSvgAttributes(node.Attributes);
      if (null == attribs)
        return null;

      Polyline polyline = null;
      if (null != attribs.Numbers)
      {
        // Make sure we have an even number of values
        int num_values = attribs.Numbers.Length;
        Math.DivRem(num_values, 2, out var remainder);
        if (0 != remainder)
          return null;

        polyline = new Polyline(num_values / 2);
        for (int i = 0; i < num_values; i += 2)
        {
          polyline.Add(attribs.Numbers[i], -attribs.Numbers[i + 1], 0);
        }
      }

      if (null != polyline && polyline.IsValid)
      {
        if (attribs.Xform.IsValid && !attribs.Xform.IsIdentity)
          polyline.Transform(attribs.Xform);

        var curves = new List<Curve>() { new PolylineCurve(polyline) };
        return CreateObjectList(curves, attribs);
      }
      return null;
    }

    protected bool Read_radialGradient_Node(XmlNode node)
    {
      return true;
    }

    /// <summary>
    /// Appends crv to polycurve, flattening a PolyCurve into its segments. A null crv or a null
    /// polycurve adds nothing.
    /// </summary>
    private void AddCurveToPolyCurve(PolyCurve polycurve, Curve crv)
    {
      if (null == crv)
        return;
      if (crv is PolyCurve polyCurve)
      {
        int i, count = polyCurve.SegmentCount;
        for (i = 0; i < count; i++)
        {
          polycurve?.Append(polyCurve.SegmentCurve(i));
        }
      }
      else
      {
        polycurve?.Append(crv);
      }
      return;
    }

    /// <summary>
    /// Outline of a rect in flipped coordinates. It starts at the top-left along the top edge and
    /// runs clockwise as seen in Rhino. With no positive rx or ry it is four lines; otherwise four
    /// straight edges alternate with four quarter-ellipse corners.
    /// </summary>
    private Rhino.Geometry.PolyCurve GetRectanglePolyCurve(SvgAttributes attribs)
    {
      var poly = new Rhino.Geometry.PolyCurve();

      double rx = attribs.Rx;
      double ry = attribs.Ry;
      // The rect is rounded if rx or ry is positive.
      if (0.0 >= rx && 0.0 >= ry)
      {
        poly = new Rhino.Geometry.PolyCurve();
        poly.Append(new Rhino.Geometry.Line(
          new Rhino.Geometry.Point3d(attribs.X, -attribs.Y, 0),
          new Rhino.Geometry.Point3d(attribs.X + attribs.Width, -attribs.Y, 0)));

        poly.Append(new Rhino.Geometry.Line(
          new Rhino.Geometry.Point3d(attribs.X + attribs.Width, -attribs.Y, 0),
          new Rhino.Geometry.Point3d(attribs.X + attribs.Width, -attribs.Y - attribs.Height, 0)));

        poly.Append(new Rhino.Geometry.Line(
          new Rhino.Geometry.Point3d(attribs.X + attribs.Width, -attribs.Y - attribs.Height, 0),
          new Rhino.Geometry.Point3d(attribs.X, -attribs.Y - attribs.Height, 0)));

        poly.Append(new Rhino.Geometry.Line(
          new Rhino.Geometry.Point3d(attribs.X, -attribs.Y - attribs.Height, 0),
          new Rhino.Geometry.Point3d(attribs.X, -attribs.Y, 0)));
      }
      else
      {
        // A missing or non-positive radius copies the other one, so rx=3 alone gives 3 by 3
        // corners.
        if (0.0 >= rx)
          rx = ry;
        else if (0.0 >= ry)
          ry = rx;

        // The corner radius is capped at half the width or height, so the straight edges never
        // overlap.
        if (attribs.Width / 2.0 < rx)
          rx = attribs.Width / 2.0;

        if (attribs.Height / 2.0 < ry)
          ry = attribs.Height / 2.0;

        // Example: x=0, y=0, width 10, height 4, rx=ry=3. ry is capped to 2, the top edge runs
        // from (3,0) to (7,0), and the first corner ends at (10,-2).
        Rhino.Geometry.Point3d end_pt, start_pt = new Rhino.Geometry.Point3d(attribs.X + rx,
          -attribs.Y, 0);
        end_pt = new Rhino.Geometry.Point3d(attribs.X + attribs.Width - rx, -attribs.Y, 0);
        poly.Append(new Rhino.Geometry.Line(start_pt, end_pt));

        start_pt = end_pt;
        end_pt = new Rhino.Geometry.Point3d(attribs.X + attribs.Width,
          -(attribs.Y + ry), 0);
        // Small arc with sweep set, between points that are rx and ry apart along the axes. Here
        // that is the quarter of the ellipse centred at the corner's inner point, (7,-2) in the
        // example.
        AddCurveToPolyCurve(poly, CalculateEllipticalArc(rx, ry, 0, false, true, start_pt, end_pt));

        start_pt = end_pt;
        end_pt = new Rhino.Geometry.Point3d(attribs.X + attribs.Width,
          -(attribs.Y + attribs.Height - ry), 0);
        poly.Append(new Rhino.Geometry.Line(start_pt, end_pt));

        start_pt = end_pt;
        end_pt = new Rhino.Geometry.Point3d(attribs.X + attribs.Width - rx,
          -(attribs.Y + attribs.Height), 0);
        AddCurveToPolyCurve(poly, CalculateEllipticalArc(rx, ry, 0, false, true, start_pt, end_pt));

        start_pt = end_pt;
        end_pt = new Rhino.Geometry.Point3d(attribs.X + rx,
          -(attribs.Y + attribs.Height), 0);
        poly.Append(new Rhino.Geometry.Line(start_pt, end_pt));

        start_pt = end_pt;
        end_pt = new Rhino.Geometry.Point3d(attribs.X, -(attribs.Y + attribs.Height - ry),
          0);
        AddCurveToPolyCurve(poly, CalculateEllipticalArc(rx, ry, 0, false, true, start_pt, end_pt));

        start_pt = end_pt;
        end_pt = new Rhino.Geometry.Point3d(attribs.X, -(attribs.Y + ry), 0);
        poly.Append(new Rhino.Geometry.Line(start_pt, end_pt));

        start_pt = end_pt;
        end_pt = new Rhino.Geometry.Point3d(attribs.X + rx, -attribs.Y, 0);
        AddCurveToPolyCurve(poly, CalculateEllipticalArc(rx, ry, 0, false, true, start_pt, end_pt));
      }

      return poly;
    }

    /// <summary>
    /// Builds the outline, applies the stacked transform, and hands the result to CreateObjectList.
    /// An invalid outline yields nothing.
    /// </summary>
    protected List<SvgRhinoObject> Read_rect_Node(XmlNode node)
    {
      var attribs = GetStackedSvgAttributes(node.Attributes);
      if (null == attribs)
        return null;

      var poly = GetRectanglePolyCurve(attribs);
      if (poly.IsValid)
      {
        if (attribs.Xform.IsValid && !attribs.Xform.IsIdentity)
          poly.Transform(attribs.Xform);

        var curves = new List<Curve>() { poly };
        return CreateObjectList(curves, attribs);
      }
      return null;
    }

    protected bool Read_script_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_set_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_solidcolor_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_stop_Node(XmlNode node)
    {
      return true;
    }

    /// <summary>
    /// Parses CSS declarations such as "fill:#f00; stroke-width:2" into a fresh object through
    /// SetSvgAttribute. Entries that do not split into exactly two parts on ':' are skipped.
    /// </summary>
    private SvgAttributes ReadSvgAttributesFromStyle(string style)
    {
      var attribs = new SvgAttributes();

      char[] delimiters = { ';' };
      string[] substrs = style.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
      int i, count = substrs.Length;
      for (i = 0; i < count; i++)
      {
        substrs[i] = substrs[i].Trim();
        // The same array is reused as the ':' delimiter once the ';' split is done.
        delimiters[0] = ':';
        string[] osubstrs = substrs[i].Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
        // Names and values are trimmed, so "fill : red" and "fill:red" read the same.
        if (2 == osubstrs.Length)
          SetSvgAttribute(ref attribs, osubstrs[0].Trim(), osubstrs[1].Trim());
      }

      return attribs;
    }

    /// <summary>
    /// Reads the CSS rules in the text of the style element's first child into m_style_list. Only
    /// elements read after this style element see its rules. Returns false when the element has no
    /// children.
    /// </summary>
    protected bool Read_style_Node(XmlNode node)
    {
      var nl = node.ChildNodes;
      int i, count = nl.Count;
      if (0 >= count)
        return false;

      string full_style = nl[0].InnerText;
      char[] delimiters = { '\n', '\t' };
      // Newlines and tabs become spaces, and a newline follows each '}', so splitting gives one
      // rule per piece. "rect.a{fill:red} .b{stroke:blue}" splits into "rect.a{fill:red}" and "
      // .b{stroke:blue}".
      string[] styles = full_style.Replace('\n', ' ').Replace('\t', ' ').Replace("}", "}\n").Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
      count = styles.Length;
      for (i = 0; i < count; i++)
      {
        int open_idx = styles[i].IndexOf('{');
        int close_idx = styles[i].IndexOf('}');
        // Pieces without a brace pair, or with '}' before '{', are skipped.
        if (0 <= open_idx && 0 <= close_idx && open_idx <= close_idx)
        {
          // Each rule ends at its '}' as "selector { declarations }". A selector given again
          // replaces the earlier rule.
          m_style_list[styles[i].Substring(0, open_idx++).Trim()] = ReadSvgAttributesFromStyle(styles[i].Substring(open_idx, close_idx - open_idx).Trim());
        }
      }
      return true;

    }

    /// <summary>
    /// Handles an svg element. Its own attributes are read with unit checking on, so a width or
    /// height such as "210mm" can set Units. In import mode the content is scaled from those units
    /// into model units; otherwise the model unit system is switched to them. Then, like a g, it
    /// pushes its attributes and reads its children.
    /// </summary>
    protected List<SvgRhinoObject> Read_svg_Node(XmlNode node)
    {
      bCheckForUnits = true;
      var attribs = ReadSvgAttributes(node.Attributes);
      if (null == attribs)
        return null;

      // Units are None unless width or height carried a unit.
      if (UnitSystem.None != attribs.Units)
      {
        // reset doc units
        if (m_options.Options.ImportMode)
        {
          // Scale from SVG units to model units: millimetres into a centimetre model give 0.1.
          // This replaces any transform read from this element.
          var scale_xform = Rhino.Geometry.Transform.Scale(Rhino.Geometry.Point3d.Origin, RhinoMath.UnitScale(attribs.Units, m_rhino_doc.ModelUnitSystem));
          attribs.Xform = scale_xform;
        }
        else
        {
          m_rhino_doc.ModelUnitSystem = attribs.Units;
        }
      }

      // Cleared again so that width and height on inner elements never change units.
      bCheckForUnits = false;

      // Pushed like a g, so the unit scale reaches every descendant through stacking.
      m_attribs_stack.Add(attribs);

      var node_list = node.ChildNodes;
      int i, count = node_list.Count;
      var list = new List<SvgRhinoObject>();
      for (i = 0; i < count; i++)
      {
        m_display_order++;
        var list2 = ReadNode(node_list[i]);
        if (null != list2 && 0 < list2.Count)
          list.AddRange(list2);
      }
      m_attribs_stack.RemoveAt(m_attribs_stack.Count - 1);

      return list;
    }

    protected bool Read_switch_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_symbol_Node(XmlNode node)
    {
      return true;
    }

    /// <summary>
    /// The id cached for a generated style name, or Guid.Empty if no style with that name was made
    /// in this read.
    /// </summary>
    private Guid FindDimStyle(string name)
    {
      if (m_named_dim_styles.TryGetValue(name, out var id))
        return id;

      return Guid.Empty;
    }
    /// <summary>
    /// Returns a dimension style for the text's font, size, alignment and decorations, reusing one
    /// made earlier in this read when the generated name matches. Family Arial, size 12, anchor
    /// middle and bold give "Arial_12_middle_bold".
    /// </summary>
    private DimensionStyle FindOrCreateDimStyle(SvgAttributes attribs)
    {
      string style_name = !String.IsNullOrEmpty(attribs.FontFamily) ? String.Format("{0}_{1}", attribs.FontFamily, attribs.FontSize) : String.Format("Arial_{0}", attribs.FontSize);

      var align = TextHorizontalAlignment.Left;
      // An anchor that contains "left" keeps left alignment. SVG's "end" aligns right like "right";
      // "start" matches neither branch and falls back to left.
      if (!String.IsNullOrEmpty(attribs.TextAnchor) && 0 > attribs.TextAnchor.IndexOf("left", StringComparison.OrdinalIgnoreCase))
      {
        if (0 <= attribs.TextAnchor.IndexOf("middle", StringComparison.OrdinalIgnoreCase))
        {
          style_name = String.Format(style_name + "_middle");
          align = TextHorizontalAlignment.Center;
        }
        else if (0 <= attribs.TextAnchor.IndexOf("right", StringComparison.OrdinalIgnoreCase) || 0 <= attribs.TextAnchor.IndexOf("end", StringComparison.OrdinalIgnoreCase))
        {
          style_name = String.Format(style_name + "_right");
          align = TextHorizontalAlignment.Right;
        }
      }

      bool italic = false;
      if (0 <= attribs.FontStyle.IndexOf("italic", StringComparison.OrdinalIgnoreCase))
      {
        style_name = String.Format(style_name + "_italic");
        italic = true;
      }
      bool bold = false;
      if (0 <= attribs.FontWeight.IndexOf("bold", StringComparison.OrdinalIgnoreCase))
      {
        style_name = String.Format(style_name + "_bold");
        bold = true;
      }
      bool underlined = false;
      if (0 <= attribs.TextDecoration.IndexOf("underline", StringComparison.OrdinalIgnoreCase))
      {
        style_name = String.Format(style_name + "_underlined");
        underlined = true;
      }
      bool strikethrough = false;
      if (0 <= attribs.TextDecoration.IndexOf("line-through", StringComparison.OrdinalIgnoreCase))
      {
        style_name = String.Format(style_name + "_strikethrough");
        strikethrough = true;
      }

      // Searched by the cached id, so only styles made in this read are reused.
      var ds = m_rhino_doc.DimStyles.Find(FindDimStyle(style_name), true);
      if (null != ds)
        return ds;

      var font = new Rhino.DocObjects.Font(attribs.FontFamily,
        bold ? Rhino.DocObjects.Font.FontWeight.Bold : Rhino.DocObjects.Font.FontWeight.Normal,
        italic ? Rhino.DocObjects.Font.FontStyle.Italic : Rhino.DocObjects.Font.FontStyle.Upright, underlined, strikethrough);

      // The dimension scale takes the font size, and text is aligned to its bottom.
      ds = new DimensionStyle
      {
        Font = font,
        DimensionScale = attribs.FontSize,
        TextHorizontalAlignment = align,
        TextVerticalAlignment = TextVerticalAlignment.Bottom
      };
      // The style is added to the document and then fetched again by index, so the cached id is
      // the document's own.
      Int32 style_idx = m_rhino_doc.DimStyles.Add(ds, false);
      ds = m_rhino_doc.DimStyles[style_idx];
      m_named_dim_styles.Add(style_name, ds.Id);
      return ds;
    }

    /// <summary>
    /// Makes one text entity from the element's direct text and CDATA children, styled by
    /// FindOrCreateDimStyle. Child elements such as tspan add no text, since they are not read
    /// here.
    /// </summary>
    protected List<SvgRhinoObject> Read_text_Node(XmlNode node)
    {
      var attribs = GetStackedSvgAttributes(node.Attributes);
      if (null == attribs)
        return null;

      var text_nodes = node.ChildNodes;
      int i, count = text_nodes.Count;
      string text = "";
      for (i = 0; i < count; i++)
      {
        // "#text" and "#cdata-section" are the XmlNode names of text and CDATA children.
        if (0 == String.Compare("#text", text_nodes[i].Name, StringComparison.OrdinalIgnoreCase))
          text += text_nodes[i].Value;
        else if (0 == String.Compare("#cdata-section", text_nodes[i].Name, StringComparison.OrdinalIgnoreCase))
          text += text_nodes[i].Value;
      }
      // Every backslash is doubled before the string reaches the text entity, so a\b is passed as
      // a\\b.
      text = text.Replace("\\", "\\\\");

      // The plane sits at (x, -y) with world axes. The text is not wrapped and has rotation 0; any
      // rotation comes from the stacked transform.
      var te = Rhino.Geometry.TextEntity.Create(text, new Plane(new Point3d(attribs.X, -attribs.Y, 0), Vector3d.XAxis, Vector3d.YAxis), FindOrCreateDimStyle(attribs), false, 0, 0);

      if (te.IsValid)
      {
        if (attribs.Xform.IsValid && !attribs.Xform.IsIdentity)
          te.Transform(attribs.Xform);

        var obj = new SvgRhinoObject
        {
          Object = te,
          Attribs = CreateObjectAttributes(attribs)
        };
        return new List<SvgRhinoObject>() { obj };
      }
      return null;
    }

    protected bool Read_textPath_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_title_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_tspan_Node(XmlNode node)
    {
      return true;
    }

    protected bool Read_unknown_Node(XmlNode node)
    {
      return true;
    }

    /// <summary>
    /// Places an instance of a block from defs. The y offset is negated like every other y here.
    /// Only the use's own width or height scales it (not one stacked from the root svg); 0 means no
    /// scaling in that direction. The parents' transform applies after the use's offset and scale.
    /// </summary>
    protected List<SvgRhinoObject> Read_use_Node(XmlNode node)
    {
      var attribs = GetStackedSvgAttributes(node.Attributes);
      if (null == attribs)
        return null;

      // Only references of the form "#name" are followed.
      if (!String.IsNullOrEmpty(attribs.Xlink) && '#' == attribs.Xlink[0])
      {
        // Looked up by block name, which Read_defs_Node set from the defs child's id. A use read
        // before its defs finds nothing and returns null.
        var def = m_rhino_doc.InstanceDefinitions.Find(attribs.Xlink.Substring(1));
        if (null != def)
        {
          var translate_xform = Rhino.Geometry.Transform.Translation(attribs.X, -attribs.Y, 0);
          var own = ReadSvgAttributes(node.Attributes);
          var scale_xform =
            Rhino.Geometry.Transform.Scale(Rhino.Geometry.Plane.WorldXY,
              (0 == own.Width) ? 1.0 : own.Width, (0 == own.Height) ? 1 : own.Height, 1);

          var rc = new SvgRhinoObject
          {
            InstanceDefId = def.Id,
            InstanceRefXform = attribs.Xform * translate_xform * scale_xform,
            Attribs = CreateObjectAttributes(attribs)
          };
          return new List<SvgRhinoObject>() { rc };
        }
      }

      return null;
    }

    protected List<SvgRhinoObject> Read_video_Node(XmlNode node)
    {
      return null;
    }

    protected List<SvgRhinoObject> Read_view_Node(XmlNode node)
    {
      return null;
    }

    /// <summary>
    /// Sends an element to its reader by name, first switching on the first character and then
    /// comparing the whole name without case. Readers that make geometry feed the returned list.
    /// The others are called only for their effects on the document or the reader, and unknown
    /// names add nothing. Returns null only for a null node.
    /// </summary>
    protected List<SvgRhinoObject> ReadNode(XmlNode node)
    {
      if (null == node)
        return null;

      var list = new List<SvgRhinoObject>();

      // Text children of a container are named "#text", so their first character matches no case
      // and they add nothing.
      switch (node.Name[0])
      {
        case 'A':
        case 'a':
          if (0 == String.Compare("a", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_a_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          else if (0 == String.Compare("animate", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_animate_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          else if (0 == String.Compare("animateMotion", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_animateMotion_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          else if (0 == String.Compare("animateTransform", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_animateTransform_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          else if (0 == String.Compare("audio", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_audio_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          break;

        case 'C':
        case 'c':
          if (0 == String.Compare("canvas", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_canvas_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          else if (0 == String.Compare("circle", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_circle_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          else if (0 == String.Compare("clipPath", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_clipPath_Node(node);
          }
          else if (0 == String.Compare("cursor", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_cursor_Node(node);
          }
          break;

        case 'D':
        case 'd':
          if (0 == String.Compare("defs", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            // defs adds block definitions to the document but no items to the list.
            Read_defs_Node(node);
          }
          else if (0 == String.Compare("desc", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_desc_Node(node);
          }
          else if (0 == String.Compare("discard", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_discard_Node(node);
          }
          break;

        case 'E':
        case 'e':
          if (0 == String.Compare("ellipse", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_ellipse_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          break;

        case 'F':
        case 'f':
          // Prefix match: every name starting with "fe", such as feBlend or feGaussianBlur, goes
          // to Read_fe_Node.
          if (0 == String.Compare("fe", 0, node.Name, 0, 2, StringComparison.OrdinalIgnoreCase))
          {
            Read_fe_Node(node);
          }
          else if (0 == String.Compare("filter", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_filter_Node(node);
          }
          else if (0 == String.Compare("foreignObject", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_foreignObject_Node(node);
          }
          break;

        case 'G':
        case 'g':
          if (0 == String.Compare("g", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_g_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          break;

        case 'H':
        case 'h':
          if (0 == String.Compare("hatch", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_hatch_Node(node);
          }
          else if (0 == String.Compare("hatchpath", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_hatchpath_Node(node);
          }
          break;

        case 'I':
        case 'i':
          if (0 == String.Compare("iframe", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_iframe_Node(node);
          }
          else if (0 == String.Compare("image", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_image_Node(node);
          }
          break;

        case 'L':
        case 'l':
          if (0 == String.Compare("line", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_line_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          else if (0 == String.Compare("linearGradient", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_linearGradient_Node(node);
          }
          break;

        case 'M':
        case 'm':
          if (0 == String.Compare("marker", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_marker_Node(node);
          }
          else if (0 == String.Compare("mask", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_mask_Node(node);
          }
          else if (0 == String.Compare("mesh", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_mesh_Node(node);
          }
          else if (0 == String.Compare("meshgradient", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_meshgradient_Node(node);
          }
          else if (0 == String.Compare("meshpatch", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_meshpatch_Node(node);
          }
          else if (0 == String.Compare("meshrow", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_meshrow_Node(node);
          }
          else if (0 == String.Compare("metadata", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_metadata_Node(node);
          }
          else if (0 == String.Compare("mpath", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_mpath_Node(node);
          }
          break;

        case 'P':
        case 'p':
          if (0 == String.Compare("path", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_path_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          else if (0 == String.Compare("pattern", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_pattern_Node(node);
          }
          else if (0 == String.Compare("polygon", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_polygon_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          else if (0 == String.Compare("polyline", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_polyline_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          break;

        case 'R':
        case 'r':
          if (0 == String.Compare("radialGradient", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_radialGradient_Node(node);
          }
          else if (0 == String.Compare("rect", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_rect_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          break;

        case 'S':
        case 's':
          if (0 == String.Compare("script", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_script_Node(node);
          }
          else if (0 == String.Compare("set", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_set_Node(node);
          }
          else if (0 == String.Compare("solidcolor", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_solidcolor_Node(node);
          }
          else if (0 == String.Compare("stop", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_stop_Node(node);
          }
          else if (0 == String.Compare("style", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            // Style rules go into m_style_list and affect only elements read after this one.
            Read_style_Node(node);
          }
          else if (0 == String.Compare("svg", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_svg_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          else if (0 == String.Compare("switch", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_switch_Node(node);
          }
          else if (0 == String.Compare("symbol", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_symbol_Node(node);
          }
          break;

        case 'T':
        case 't':
          if (0 == String.Compare("text", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_text_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          else if (0 == String.Compare("textPath", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_textPath_Node(node);
          }
          else if (0 == String.Compare("title", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_title_Node(node);
          }
          else if (0 == String.Compare("tspan", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_tspan_Node(node);
          }
          break;

        case 'U':
        case 'u':
          if (0 == String.Compare("unknown", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            Read_unknown_Node(node);
          }
          else if (0 == String.Compare("use", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_use_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          break;

        case 'V':
        case 'v':
          if (0 == String.Compare("video", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_video_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          else if (0 == String.Compare("view", node.Name, StringComparison.OrdinalIgnoreCase))
          {
            var list2 = Read_view_Node(node);
            if (null != list2 && 0 < list2.Count)
              list.AddRange(list2);
          }
          break;

      }
      return list;
    }
  }
}
