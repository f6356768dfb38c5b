/*
 * Shows a running script's local variables as an owner-drawn tree with Name, Value and Type
 * columns. SetTracebackFrame fills the top level from a traceback frame's locals. A complex value
 * gets a single placeholder child, and BeforeNodeExpand swaps that placeholder for real children
 * built by ValueNode.CreateNodeHelper, so a value's contents are read only when its node is
 * opened. The header bar reports its column rectangles through ColumnLayoutChangedEvent, and the
 * draw handler uses them to place each row's text. Value and type text come from DebuggerDisplay
 * and PythonType attributes, IronPython type names, or ToString.
 */
namespace ScriptEditor.Controls
{
  using System;
  using System.Collections;
  using System.Diagnostics;
  using System.Drawing;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using System.Windows.Forms;

  using IronPython.Runtime;
  using IronPython.Runtime.Exceptions;
  using IronPython.Runtime.Types;
  using Rhino.Runtime;
  using ScriptEditor.GUI;

  /// <summary>
  /// A control that contains a treeview where nodes represent
  /// variables that live in the namespace of a running script
  /// The nodes are generated on demand when they are expanded
  /// There is some specialized processing that is IronPython
  /// specific
  /// </summary>
  class DebugVariableList : UserControl
  {
    #region members
    /// <summary>
    /// Column rectangles copied from the header bar in ColumnLayoutChangedEvent. They stay empty
    /// until the bar first raises that event, and the draw handler positions every column's text
    /// from them.
    /// </summary>
    private Rectangle m_rect_column_name = Rectangle.Empty;
    private Rectangle m_rect_column_data = Rectangle.Empty;
    private Rectangle m_rect_column_type = Rectangle.Empty;

    /// <summary>
    /// Created on first use by TextBrush and DarkPen. The brush keeps the ForeColor that was in
    /// effect when it was first requested.
    /// </summary>
    private SolidBrush m_text_brush = null;
    private Pen m_dark_pen = null;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ImageList iconDataType;
    private System.Windows.Forms.ContextMenuStrip mnuTree;
    private System.Windows.Forms.ToolStripMenuItem mnuCollapseAll;
    private System.Windows.Forms.ToolStripMenuItem mnuExpandAll;
    private System.Windows.Forms.ToolStripMenuItem mnuExpandTopLevel;
    private System.Windows.Forms.Panel Panel1;
    private ColumnBar m_columnHeaderBar;
    private System.Windows.Forms.TreeView m_treeview_variables;

    /// <summary>
    /// Win32 uxtheme call that applies a visual theme to a window handle; the Load handler uses it
    /// to give the tree the Explorer look.
    /// </summary>
    [DllImport("uxtheme.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
    private static extern int SetWindowTheme(IntPtr hWnd, string pszSubAppName, string pszSubIdList);
    #endregion

    #region constructor
    public DebugVariableList()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Runs on Load: it turns off the tree lines and applies the Explorer theme. Outside the
    /// designer it also scales Indent and ItemHeight for the screen DPI through Rhino's scaler.
    /// </summary>
    private void DebugVariableList_Load(object sender, EventArgs e)
    {
      m_treeview_variables.ShowLines = false;
      // The discard drops the returned status code; reading Handle here makes sure the tree's
      // window exists before it is themed.
      _=SetWindowTheme(m_treeview_variables.Handle, "Explorer", null);

      if (!DesignMode)
      {
        m_treeview_variables.Indent = RhinoWindows.Forms.Dpi.ScaleInt(m_treeview_variables.Indent);
        m_treeview_variables.ItemHeight = RhinoWindows.Forms.Dpi.ScaleInt(m_treeview_variables.ItemHeight);
      }
    }

    /// <summary>
    /// Replaces the whole tree with one node per entry of the frame's f_locals. Because the clear
    /// runs first, a null frame or locals that are not a PythonDictionary leave the tree empty.
    /// </summary>
    public void SetTracebackFrame(TraceBackFrame frame)
    {
      m_treeview_variables.Nodes.Clear();
      if (frame == null) return;

      PythonDictionary d = frame.f_locals as PythonDictionary;
      if (d == null) return;

      // Keys and Values are copied into parallel lists and paired by index, which relies on both
      // enumerating the dictionary in the same order.
      System.Collections.Generic.List<object> lk = new System.Collections.Generic.List<object>(d.Keys);
      System.Collections.Generic.List<object> lv = new System.Collections.Generic.List<object>(d.Values);
      for (int i = 0; i < lk.Count; i++)
      {
        string key = lk[i].ToString();

        // Names starting with "$" or "__all" get no node; for example "$frame" and "__all__" are
        // both skipped.
        if (key.StartsWith("$") ||  key.StartsWith("__all")) continue;

        object val = lv[i];
        // Create may add nothing, for instance when the value's type is marked DebuggerBrowsable
        // Never.
        DebugVariableList.ValueNode.Create(key, val, m_treeview_variables.Nodes);
      }
    }
    #endregion

    #region properties
    private SolidBrush TextBrush
    {
      get
      {
        if (m_text_brush == null)
          m_text_brush = new SolidBrush(ForeColor);

        return m_text_brush;
      }
    }
    private Pen DarkPen
    {
      get
      {
        if (m_dark_pen == null)
          m_dark_pen = new Pen(SystemColors.ControlDark);

        return m_dark_pen;
      }
    }
    #endregion

    #region handlers
    /// <summary>
    /// Owner-draw handler (the tree uses OwnerDrawText): it draws the three column texts and the
    /// grid lines itself. Nodes that are not ValueNodes draw nothing.
    /// </summary>
    private void VariableListDrawNodeEvent(object sender, DrawTreeNodeEventArgs e)
    {
      // Skips rows wholly outside the tree's client height; for example, a row whose Bounds.Top is
      // 300 in a tree 200 pixels high returns here.
      if (e.Bounds.Bottom < 0 || e.Bounds.Top > m_treeview_variables.Height)
        return;

      ValueNode n = e.Node as ValueNode;
      if (n == null) return;

      Font font = m_treeview_variables.Font;
      StringFormat frmt = new StringFormat();
      frmt.Alignment = StringAlignment.Near;
      frmt.LineAlignment = StringAlignment.Center;
      frmt.Trimming = StringTrimming.EllipsisCharacter;
      frmt.FormatFlags = StringFormatFlags.NoWrap;

      // Gap between a column's left edge and its text, 2 pixels before DPI scaling; scaling is
      // skipped in the designer.
      int left_marker = 2;

      if (!DesignMode)
      {
        left_marker = RhinoWindows.Forms.Dpi.ScaleInt(left_marker);
      }

      // draw variable name
      RectangleF rectf = new RectangleF(e.Bounds.Left + left_marker, e.Bounds.Top,
        m_rect_column_name.Right - e.Bounds.Left - left_marker, e.Bounds.Height);
      // The name rectangle starts at the node's own left edge, which already includes the indent,
      // and ends at the Name column's right edge, so deeper nodes get less room for their name.
      e.Graphics.DrawString(n.Text, font, TextBrush, rectf, frmt);

      // draw data value
      rectf = new RectangleF(m_rect_column_data.Left + left_marker, e.Bounds.Top,
        m_rect_column_data.Width - left_marker, e.Bounds.Height);
      // ValueString and ValueTypeString are recomputed on every paint, including any reflection
      // calls they make, so the text follows the object's current state.
      string s = n.ValueString;
      e.Graphics.DrawString(s, font, TextBrush, rectf, frmt);

      // draw data type
      rectf = new RectangleF(m_rect_column_type.Left + left_marker, e.Bounds.Top,
        m_rect_column_type.Width - left_marker, e.Bounds.Height);
      s = n.ValueTypeString;
      e.Graphics.DrawString(s, font, TextBrush, rectf, frmt);

      // A horizontal rule under each row plus vertical separators at the Value and Type column
      // edges form the grid.
      Pen pen = DarkPen;
      e.Graphics.DrawLine(pen, 0, e.Bounds.Bottom - 1, m_treeview_variables.Width, e.Bounds.Bottom - 1);
      e.Graphics.DrawLine(pen, m_rect_column_data.Left, e.Bounds.Top, m_rect_column_data.Left, e.Bounds.Bottom);
      e.Graphics.DrawLine(pen, m_rect_column_type.Left, e.Bounds.Top, m_rect_column_type.Left, e.Bounds.Bottom);
    }

    private void CollapseAllMenuClickEvent(object sender, EventArgs e)
    {
      m_treeview_variables.CollapseAll();
    }

    private void ExpandAllMenuClickEvent(object sender, EventArgs e)
    {
      m_treeview_variables.ExpandAll();
    }

    /// <summary>
    /// Collapses everything and then expands only the root nodes; BeginUpdate and EndUpdate
    /// suppress repainting in between. Expanding a root raises BeforeExpand, which fills in its
    /// children.
    /// </summary>
    private void ExpandTopLevelMenuClickEvent(object sender, EventArgs e)
    {
      m_treeview_variables.BeginUpdate();
      m_treeview_variables.CollapseAll();
      foreach (TreeNode n in m_treeview_variables.Nodes)
        n.Expand();
      m_treeview_variables.EndUpdate();
    }

    /// <summary>
    /// Copies header blocks 0, 1 and 2 into the Name, Value and Type rectangles, then repaints so
    /// every row is redrawn at the new widths.
    /// </summary>
    private void ColumnLayoutChangedEvent(object sender, EventArgs e)
    {
      m_rect_column_name = m_columnHeaderBar.ColumnBlock(0);
      m_rect_column_data = m_columnHeaderBar.ColumnBlock(1);
      m_rect_column_type = m_columnHeaderBar.ColumnBlock(2);
      m_treeview_variables.Refresh();
    }

    /// <summary>
    /// A node whose first child is a ValueNodePlaceHolder has not been filled in yet. The
    /// placeholder's Tag holds the value. CreateNodeHelper, called with insert_placeholder false,
    /// builds a throwaway node, and that node's children then replace the placeholder. After that
    /// the first child is no longer a placeholder, so later expansions return early.
    /// </summary>
    private void BeforeNodeExpand(object sender, TreeViewCancelEventArgs e)
    {
      //node we are going to expand is the one with the placeholder
      //in it, if that node is not there we return
      ValueNodePlaceHolder p = e.Node.FirstNode as ValueNodePlaceHolder;
      if (p == null) return;
      ValueNode n = e.Node as ValueNode;
      if (n == null) return;

      string name = n.Text;
      object val = p.Tag;

      ValueNode nn = ValueNode.CreateNodeHelper(name, val, false);
      if (nn != null)
      {
        // Children are snapshotted into an array, then added with AddRange after the placeholder
        // is cleared. Only the throwaway node's children are kept, so a DebuggerDisplay Name
        // override on it does not rename n.
        ValueNode[] nodeArray = new ValueNode[nn.Nodes.Count];
        nn.Nodes.CopyTo(nodeArray, 0);
        n.Nodes.Clear();
        n.Nodes.AddRange(nodeArray);
      }
    }

    /// <summary>
    /// Returns the first DebuggerBrowsableAttribute declared directly on the value's runtime type
    /// (inherit is false), or null for a null value or a type without one.
    /// </summary>
    private static DebuggerBrowsableAttribute GetDebuggerBrowsableAttribute(object value)
    {
      DebuggerBrowsableAttribute b = null;
      if (value != null)
      {
        object[] attribs = value.GetType().GetCustomAttributes(typeof(DebuggerBrowsableAttribute), false);
        if (attribs != null && attribs.Length > 0)
        {
          b = attribs[0] as DebuggerBrowsableAttribute;
        }
      }
      return b;
    }
    /// <summary>
    /// Returns the first DebuggerDisplayAttribute declared directly on the value's runtime type, or
    /// null for a null value or a type without one.
    /// </summary>
    private static DebuggerDisplayAttribute GetDebuggerDisplayAttribute(object value)
    {
      DebuggerDisplayAttribute d = null;
      if (value != null)
      {
        object[] attribs = value.GetType().GetCustomAttributes(typeof(DebuggerDisplayAttribute), false);
        if (attribs != null && attribs.Length > 0)
        {
          d = attribs[0] as DebuggerDisplayAttribute;
        }
      }
      return d;
    }
    #endregion

    #region nested classes
    /// <summary>
    /// Tree node for one value. Its Text is the Name column, and ValueString and ValueTypeString
    /// compute the other two columns from the stored value.
    /// </summary>
    class ValueNode : TreeNode
    {
      object m_value = null;

      /// <summary>
      /// Adds a top-level node unless the value's type is marked DebuggerBrowsable Never. Top-level
      /// nodes get a placeholder rather than real children.
      /// </summary>
      public static void Create(string variableName, object value, TreeNodeCollection nodes)
      {
        DebuggerBrowsableAttribute b = GetDebuggerBrowsableAttribute(value);
        if (b != null)
        {
          if (b.State == DebuggerBrowsableState.Never) return;
        }
        ValueNode node = CreateNodeHelper(variableName, value, true);
        if (node != null) nodes.Add(node);
      }

      /// <summary>
      /// Builds a node for a value; it never returns null. With insert_placeholder true, a complex
      /// value gets only a placeholder child. With false, its children are built now, and each
      /// child gets its own placeholder. Dictionaries list their entries by key and other
      /// enumerables list items by index. Other .NET objects list their readable properties, and
      /// IronPython instances list their Dict entries.
      /// </summary>
      public static ValueNode CreateNodeHelper(string name, object value, bool insert_placeholder)
      {
        // Null and strings are leaves. Excluding strings here keeps them from being treated as
        // enumerable, property-bearing values that could be expanded.
        if (value == null || value is string)
          return new ValueNode(name, value);

        // does the data type have a debugger display attribute?
        DebuggerDisplayAttribute d = GetDebuggerDisplayAttribute(value);
        // A DebuggerDisplay Name on the type replaces the node's label, so the variable name is
        // not shown in that case.
        if (d != null)
        {
          // variable name override
          if (!String.IsNullOrEmpty(d.Name))
          {
            name = d.Name;
          }
        }

        ValueNode node = new ValueNode(name, value);

        // is the data type complex? - value needs an expansion indicator
        // adding the place holder node will trigger the expansion arrow
        // and we use it to pass meta-data about the value to be pasted later
        // 10/2012 - types that implement System.Collections.IEnumerable are
        // also considered complex
        PropertyInfo[] pinfos = value.GetType().GetProperties(
          BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // Precedence makes this read as "has properties, or is IEnumerable". A type with any
        // instance property, public or not, takes this branch; the IPythonObject branch below runs
        // only when neither holds.
        if (pinfos != null && pinfos.Length > 0 || value is IEnumerable)
        {
          if (insert_placeholder)
          {
            // The placeholder carries the value in its Tag so BeforeNodeExpand can build the
            // children later.
            node.Nodes.Add(new ValueNodePlaceHolder(name, value));
            return node;
          }

          IEnumerable e = value as IEnumerable;
          IDictionary d1 = value as IDictionary;

          // Dictionaries are tested before plain IEnumerable because IDictionary is also
          // enumerable. Entries are labeled by key.ToString(); for example, key 3 with value "a"
          // gives a child named "3".
          if (d1 != null)
          {
            // dictionary
            foreach (object key in d1.Keys)
            {
              ValueNode n1 = CreateNodeHelper(key.ToString(), d1[key], true);
              if (n1 != null) node.Nodes.Add(n1);
            }                              
          }
          else if (e != null)
          {
            // explicit use of IEnumerable interface
            // - useful for .NET objects that implement the IEnumerable interface
            // - not currently able to identify IronPython when implemented by python script
            int i = 0;
            // Items are labeled by position, so a list [10, 20] yields children "0" and "1".
            foreach (object j in e)
            {
              string s = i.ToString();
              i++;
              ValueNode n1 = CreateNodeHelper(s, j, true);
              if (n1 != null) node.Nodes.Add(n1);
            }
          }
          else
          {
            // all other objects
            for (int i = 0; i < pinfos.Length; i++)
            {
              // Write-only properties have no getter to call, so they are skipped.
              if (pinfos[i].CanRead == false)
                continue;

              // Each property is read inside its own try. A throwing getter is reported through
              // HostUtils.ExceptionReport, and the loop moves on to the next property.
              try
              {
                bool isRootHidden = false;
                object[] attribs = pinfos[i].GetCustomAttributes(typeof(DebuggerBrowsableAttribute), false);
                if (attribs != null && attribs.Length > 0)
                {
                  DebuggerBrowsableAttribute debugger_attrib = attribs[0] as DebuggerBrowsableAttribute;
                  if (debugger_attrib != null)
                  {
                    // Properties marked Never are hidden. For a RootHidden property whose value is
                    // enumerable, the items are added directly under this node instead of under a
                    // node of their own.
                    if (debugger_attrib.State == DebuggerBrowsableState.Never) continue;
                    isRootHidden = (debugger_attrib.State == DebuggerBrowsableState.RootHidden);
                  }
                }

                object obj = pinfos[i].GetValue(value, null);
                System.Collections.IEnumerable e1 = obj as System.Collections.IEnumerable;
                if (isRootHidden && e1 != null)
                {
                  // Each item is labeled with its ToString, or with its type's DebuggerDisplay
                  // Name when the type has one. These item nodes get no placeholder, so they
                  // cannot be expanded.
                  foreach (object o in e1)
                  {
                    Type t = o.GetType();
                    string s1 = o.ToString();
                    attribs = t.GetCustomAttributes(typeof(DebuggerDisplayAttribute), false);
                    if (attribs != null && attribs.Length > 0)
                      s1 = (attribs[0] as DebuggerDisplayAttribute).Name;
                    ValueNode n1 = new ValueNode(s1, o);
                    node.Nodes.Add(n1);
                  }
                }
                else
                {
                  // Otherwise the property gets a child named after it. That child gets a
                  // placeholder only if the property value's type has at least one readable
                  // instance property.
                  ValueNode n1 = new ValueNode(pinfos[i].Name, obj);
                  // a value with readable properties gets an expansion indicator
                  PropertyInfo[] pinfos1 = obj == null ? null : obj.GetType().GetProperties(
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                  if (pinfos1 != null)
                  {
                    for (int k = 0; k < pinfos1.Length; k++)
                    {
                      if (pinfos1[k].CanRead)
                      {
                        // The placeholder's text is the property name and its Tag is the property
                        // value, which BeforeNodeExpand reads when this child is opened.
                        n1.Nodes.Add(new ValueNodePlaceHolder(pinfos[i].Name, obj));
                        break;
                      }
                    }
                  }
                  node.Nodes.Add(n1);
                }
              }
              catch (Exception ex)
              {
                HostUtils.ExceptionReport(ex);
              }
            }
          }
        }
        else if (value is IPythonObject)
        {
          // inspection for python objects
          IPythonObject obj1 = value as IPythonObject;
          if (obj1 != null)
          {
            // Only instances that have a Dict get children. Their attributes are added through
            // recursive calls, each with its own placeholder.
            if (obj1.Dict != null)
            {
              if (insert_placeholder)
              {
                node.Nodes.Add(new ValueNodePlaceHolder(name, value));
              }
              else
              {
                // Each attribute becomes a child labeled by its key; for example, an attribute x
                // holding 5 gives a child "x".
                foreach (System.Collections.Generic.KeyValuePair<object, object> pair in obj1.Dict)
                {
                  ValueNode n1 = CreateNodeHelper(pair.Key.ToString(), pair.Value, true);
                  if (n1 != null) node.Nodes.Add(n1);
                }
              }
            }
          }
        }

        return node;
      }

      public ValueNode(string name, object value)
        : base(name)
      {
        m_value = value;
      }
      /// <summary>
      /// Text for the Value column. A DebuggerDisplay Value string on the type is expanded first.
      /// If that leaves nothing, the text falls back to the Python type name, the builtin's
      /// __name__, or ToString. Null, or text that is still empty, shows as "None".
      /// </summary>
      public string ValueString
      {
        get
        {
          string s = "";
          if (m_value != null)
          {
            DebuggerDisplayAttribute d = GetDebuggerDisplayAttribute(m_value);
            if (d != null && !String.IsNullOrEmpty(d.Value))
            {
              s = d.Value;

              try
              {
                // in the case of a python object (e.g. instance of line or plane)
                // get the pythontype and invoke the debuggerdisplay method we injected
                // into the new type - we need this for visual basic and f# objects
                IPythonObject obj = m_value as IPythonObject;
                // For IronPython instances whose display string mentions GetTypeDebuggerDisplay,
                // that non-public method is looked up on the PythonType's runtime class and
                // invoked on the PythonType.
                if (obj != null && s.Contains("GetTypeDebuggerDisplay"))
                {
                  PythonType type = obj.PythonType;
                  MethodInfo m = type.GetType().GetMethod("GetTypeDebuggerDisplay",
                    BindingFlags.Instance | BindingFlags.NonPublic);
                  if (m != null)
                  {
                    s = m.Invoke(type, null).ToString();
                  }
                }
                else
                {
                  // take the debuggerdisplay attribute value string and parse it using
                  // the curly braces for function or member names 
                  // 2/2010 - extended to do a recursive depth analysis of display strings 
                  // - required for enumeration of rhino compound datatypes (e.g. line, plane)
                  // 4/2012 - also expanded to parse nested curly braces
                  int idx = 0;
                  // Scans brace pairs from left to right. For "X={X}, Y={Y}" with X=1 and Y=2, the
                  // first pair gives "X=1, Y={Y}". The scan then resumes one character past the
                  // old '{', finds "{Y}", and gives "X=1, Y=2".
                  while (idx >= 0)
                  {
                    idx = s.IndexOf('{', idx);
                    if (idx < 0) break;
                    int idx1 = s.IndexOf('}', idx + 1);
                    if (idx1 > idx)
                    {
                      int count = idx1 - idx - 1;
                      string s1 = s.Substring(idx + 1, count).Trim();

                      if (!String.IsNullOrEmpty(s1))
                      {
                        object obj1 = null;

                        // A name ending in "()" is called as a parameterless instance method. Any
                        // other name is read as a property, or as a field if no such property
                        // exists.
                        if (s1.EndsWith("()"))
                        {
                          string s2 = s1.Substring(0, s1.Length - 2);
                          MethodInfo m1 = m_value.GetType().GetMethod(s2, BindingFlags.Instance |
                            BindingFlags.Public | BindingFlags.NonPublic);
                          if (m1 != null)
                          {
                            // returns ret type of function
                            // ** void (bool) functions won't work and throw and exception
                            obj1 = m1.Invoke(m_value, null);
                          }
                        }
                        else
                        {
                          // look for property
                          PropertyInfo prop = m_value.GetType().GetProperty(s1,
                            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                          if (prop != null)
                          {
                            obj1 = prop.GetValue(m_value, null);
                          }
                          else
                          {
                            // look for field
                            FieldInfo @field = m_value.GetType().GetField(s1,
                              BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                            if (@field != null)
                            {
                              obj1 = @field.GetValue(m_value);
                            }
                          }
                        }

                        // Replace substitutes every copy of the same token at once. A token that
                        // resolves to nothing or to null stays as written, and idx still advances,
                        // so the scan always moves forward.
                        if (obj1 != null)
                        {
                          string s3 = s.Substring(idx, idx1 - idx + 1);
                          s = s.Replace(s3, obj1.ToString());
                        }
                      }
                      idx++;
                    }
                    else
                      break;
                  }
                }
              }
              catch (Exception)
              {
                // Any exception during expansion empties s, so the fallbacks below take over.
                s = "";
              }
            }


            // This branch is also reached when the type has no DebuggerDisplay Value.
            if (String.IsNullOrEmpty(s)) // still empty
            {
              IPythonObject obj = m_value as IPythonObject;
              BuiltinFunction builtin = m_value as BuiltinFunction;
              if (obj != null)
              {
                s = PythonType.Get__name__(obj.PythonType);
              }
              else if (builtin != null)
              {
                s = builtin.__name__;
              }
              else
              {
                s = m_value.ToString();
              }
            }
          }

          // Null values and values whose text is empty, such as an empty string variable, display
          // as "None".
          if (String.IsNullOrEmpty(s)) s = "None";
          return s;
        }
      }
      /// <summary>
      /// Text for the Type column. A PythonTypeAttribute Name on the value's type is used first.
      /// Otherwise IronPython instances show their Python type name, and a few CLR primitives get
      /// Python-style names; for example, double shows as "float". Any other type shows its full
      /// CLR name, and null shows "None".
      /// </summary>
      public string ValueTypeString
      {
        get
        {
          string s = "None";
          if (m_value != null)
          {
            // does the type have a PythonType attribute?
            object[] attribs = m_value.GetType().GetCustomAttributes(typeof(PythonTypeAttribute), false);
            if (attribs != null && attribs.Length > 0)
            {
              PythonTypeAttribute a = attribs[0] as PythonTypeAttribute;
              if (a != null)
              {
                return a.Name;
              }
            }

            IPythonObject obj = m_value as IPythonObject;
            if (obj != null)
            {
              s = PythonType.Get__name__(obj.PythonType);
            }
            else if (m_value is int)
              s = "int";
            else if (m_value is bool)
              s = "bool";
            else if (m_value is long)
              s = "long";
            else if (m_value is double)
              s = "float";
            else if (m_value is string)
              s = "string";
            else
              s = m_value.GetType().ToString();
          }

          return s;
        }
      }
    }

    private class ValueNodePlaceHolder : TreeNode
    {
      public ValueNodePlaceHolder(string name, object value)
        : base(name)
      {
        Tag = value;
      }
    }
    #endregion

    #region framework

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // components owns the image list and the context menu, both of which InitializeComponent
      // creates with this container.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DebugVariableList));
      System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Node3");
      System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Node4");
      System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Node5");
      System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Node0", new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3});
      System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Node6");
      System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Node7");
      System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Node8");
      System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("Node1", new System.Windows.Forms.TreeNode[] {
            treeNode5,
            treeNode6,
            treeNode7});
      System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("Node11");
      System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode("Node12");
      System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode("Node13");
      System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode("Node9", new System.Windows.Forms.TreeNode[] {
            treeNode9,
            treeNode10,
            treeNode11});
      System.Windows.Forms.TreeNode treeNode13 = new System.Windows.Forms.TreeNode("Node14");
      System.Windows.Forms.TreeNode treeNode14 = new System.Windows.Forms.TreeNode("Node15");
      System.Windows.Forms.TreeNode treeNode15 = new System.Windows.Forms.TreeNode("Node16");
      System.Windows.Forms.TreeNode treeNode16 = new System.Windows.Forms.TreeNode("Node10", new System.Windows.Forms.TreeNode[] {
            treeNode13,
            treeNode14,
            treeNode15});
      System.Windows.Forms.TreeNode treeNode17 = new System.Windows.Forms.TreeNode("Node2", new System.Windows.Forms.TreeNode[] {
            treeNode12,
            treeNode16});
      ScriptEditor.GUI.MonkeyColumnBarBlock monkeyColumnBarBlock3 = new ScriptEditor.GUI.MonkeyColumnBarBlock();
      ScriptEditor.GUI.MonkeyColumnBarBlock monkeyColumnBarBlock1 = new ScriptEditor.GUI.MonkeyColumnBarBlock();
      ScriptEditor.GUI.MonkeyColumnBarBlock monkeyColumnBarBlock2 = new ScriptEditor.GUI.MonkeyColumnBarBlock();
      this.iconDataType = new System.Windows.Forms.ImageList(this.components);
      this.mnuTree = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.mnuCollapseAll = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuExpandAll = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuExpandTopLevel = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuTree.SuspendLayout();
      this.Panel1 = new System.Windows.Forms.Panel();
      this.m_columnHeaderBar = new ColumnBar();
      this.m_treeview_variables = new System.Windows.Forms.TreeView();
      this.Panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // iconDataType
      // 
      this.iconDataType.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("iconDataType.ImageStream")));
      this.iconDataType.Images.AddRange(global::RhinoDLR_Python.Properties.Resources.BlankImages(5)); // the icon art is missing: blank placeholders
      this.iconDataType.TransparentColor = System.Drawing.Color.Magenta;
      this.iconDataType.Images.SetKeyName(0, "LocalVariable.png");
      this.iconDataType.Images.SetKeyName(1, "UnknownVariable2.png");
      this.iconDataType.Images.SetKeyName(2, "GlobalVariable.png");
      this.iconDataType.Images.SetKeyName(3, "ParameterVariable.png");
      this.iconDataType.Images.SetKeyName(4, "MemberVariable.png");
      // 
      // mnuTree
      // 
      this.mnuTree.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuCollapseAll,
            this.mnuExpandAll,
            this.mnuExpandTopLevel});
      this.mnuTree.Name = "mnuTree";
      this.mnuTree.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      this.mnuTree.ShowImageMargin = false;
      this.mnuTree.ShowItemToolTips = false;
      this.mnuTree.Size = new System.Drawing.Size(136, 70);
      // 
      // mnuCollapseAll
      // 
      this.mnuCollapseAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.mnuCollapseAll.Name = "mnuCollapseAll";
      this.mnuCollapseAll.Size = new System.Drawing.Size(135, 22);
      this.mnuCollapseAll.Text = "Collapse all";
      this.mnuCollapseAll.Click += new System.EventHandler(this.CollapseAllMenuClickEvent);
      // 
      // mnuExpandAll
      // 
      this.mnuExpandAll.Name = "mnuExpandAll";
      this.mnuExpandAll.Size = new System.Drawing.Size(135, 22);
      this.mnuExpandAll.Text = "Expand all";
      this.mnuExpandAll.Click += new System.EventHandler(this.ExpandAllMenuClickEvent);
      // 
      // mnuExpandTopLevel
      // 
      this.mnuExpandTopLevel.Name = "mnuExpandTopLevel";
      this.mnuExpandTopLevel.Size = new System.Drawing.Size(135, 22);
      this.mnuExpandTopLevel.Text = "Expand top level";
      this.mnuExpandTopLevel.Click += new System.EventHandler(this.ExpandTopLevelMenuClickEvent);
      // 
      // Panel1
      // 
      this.Panel1.AutoScroll = true;
      this.Panel1.Controls.Add(this.m_treeview_variables);
      this.Panel1.Controls.Add(this.m_columnHeaderBar);
      this.Panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Panel1.Location = new System.Drawing.Point(0, 0);
      this.Panel1.Name = "Panel1";
      this.Panel1.Size = new System.Drawing.Size(462, 207);
      this.Panel1.TabIndex = 7;
      // 
      // m_columnHeaderBar
      // 
      monkeyColumnBarBlock3.Header = "Name";
      monkeyColumnBarBlock3.MinWidth = 100;
      monkeyColumnBarBlock3.Width = 30D;
      monkeyColumnBarBlock1.Header = "Value";
      monkeyColumnBarBlock1.MinWidth = 50;
      monkeyColumnBarBlock1.Width = 45D;
      monkeyColumnBarBlock2.Header = "Type";
      monkeyColumnBarBlock2.MinWidth = 2;
      monkeyColumnBarBlock2.Width = 25D;
      this.m_columnHeaderBar.ColumnCollection = new ScriptEditor.GUI.MonkeyColumnBarBlock[] {
        monkeyColumnBarBlock3,
        monkeyColumnBarBlock1,
        monkeyColumnBarBlock2};
      this.m_columnHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
      this.m_columnHeaderBar.Location = new System.Drawing.Point(0, 0);
      this.m_columnHeaderBar.Name = "m_columnHeaderBar";
      this.m_columnHeaderBar.Size = new System.Drawing.Size(462, 20);
      this.m_columnHeaderBar.TabIndex = 7;
      this.m_columnHeaderBar.ColumnLayoutChanged += new System.EventHandler(this.ColumnLayoutChangedEvent);
      // 
      // m_treeview_variables
      // 
      this.m_treeview_variables.BackColor = System.Drawing.SystemColors.Window;
      this.m_treeview_variables.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.m_treeview_variables.ContextMenuStrip = this.mnuTree;
      this.m_treeview_variables.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_treeview_variables.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
      this.m_treeview_variables.FullRowSelect = true;
      this.m_treeview_variables.HideSelection = false;
      this.m_treeview_variables.ItemHeight = 18;
      this.m_treeview_variables.Location = new System.Drawing.Point(0, 20);
      this.m_treeview_variables.Name = "m_treeview_variables";
      treeNode1.ImageIndex = 2;
      treeNode1.Name = "Node3";
      treeNode1.Text = "Node3";
      treeNode2.ImageIndex = 3;
      treeNode2.Name = "Node4";
      treeNode2.Text = "Node4";
      treeNode3.Name = "Node5";
      treeNode3.Text = "Node5";
      treeNode4.ImageIndex = 1;
      treeNode4.Name = "Node0";
      treeNode4.Text = "Node0";
      treeNode5.Name = "Node6";
      treeNode5.Text = "Node6";
      treeNode6.Name = "Node7";
      treeNode6.Text = "Node7";
      treeNode7.Name = "Node8";
      treeNode7.Text = "Node8";
      treeNode8.Name = "Node1";
      treeNode8.Text = "Node1";
      treeNode9.Name = "Node11";
      treeNode9.Text = "Node11";
      treeNode10.Name = "Node12";
      treeNode10.Text = "Node12";
      treeNode11.Name = "Node13";
      treeNode11.Text = "Node13";
      treeNode12.Name = "Node9";
      treeNode12.Text = "Node9";
      treeNode13.Name = "Node14";
      treeNode13.Text = "Node14";
      treeNode14.Name = "Node15";
      treeNode14.Text = "Node15";
      treeNode15.Name = "Node16";
      treeNode15.Text = "Node16";
      treeNode16.Name = "Node10";
      treeNode16.Text = "Node10";
      treeNode17.Name = "Node2";
      treeNode17.Text = "Node2";
      this.m_treeview_variables.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode4,
            treeNode8,
            treeNode17});
      this.m_treeview_variables.Size = new System.Drawing.Size(462, 187);
      this.m_treeview_variables.TabIndex = 8;
      this.m_treeview_variables.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.BeforeNodeExpand);
      this.m_treeview_variables.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.VariableListDrawNodeEvent);
      // 
      // DebugVariableList
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.Panel1);
      this.DoubleBuffered = true;
      this.Name = "DebugVariableList";
      this.Size = new System.Drawing.Size(462, 207);
      this.Load += new System.EventHandler(this.DebugVariableList_Load);
      this.mnuTree.ResumeLayout(false);
      this.Panel1.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
    #endregion
  }
}
