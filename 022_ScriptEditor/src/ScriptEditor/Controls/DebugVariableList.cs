#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GUI;
using Microsoft.VisualBasic;
using ScriptEditor.Utility;

#endregion

namespace ScriptEditor.Controls
{
    internal class DebugVariableList : UserControl
    {
        #region Private Fields

        /// <summary>
        ///     ContextMenuStrip control object
        /// </summary>
        private ContextMenuStrip mnuTree;

        private Panel Panel1;
        private ToolStripButton btnNextStatement;
        private ToolStripButton btnNextBreakPoint;
        private ToolStripButton btnRunToEnd;

        private ColumnBar colBar;
        private IContainer components;

        private Rectangle Column_Name;
        private Rectangle Column_Data;
        private Rectangle Column_Type;

        private ToolStripMenuItem mnuCollapseAll;
        private ToolStripMenuItem mnuExpandAll;
        private ToolStripMenuItem mnuExpandTopLevel;

        #endregion

        #region Public Properties
        /// <summary>
        ///     Toolbar control object
        /// </summary>
        protected ToolStrip DebugToolbar;
        /// <summary>
        ///     TreeView control object
        /// </summary>
        public TreeView tvwVariableList;
        /// <summary>
        ///     ImageList control object
        /// </summary>
        private ImageList iconDataType;

        #endregion
        #region Public Events

        public event ContinueDebuggingEventHandler ContinueDebugging;

        #endregion

        #region Construction / Destruction

        public DebugVariableList()
        {
            InitializeComponent();
            Load += LoadEvent;
        }

        #endregion

        /// <summary>
        ///     Method saves column layout for DebugVariableTreeView when user changes it.
        /// </summary>
        private void StoreColumnWidths()
        {
            // This assumes the column bar always has exactly three columns, in Name, Value, Type
            // order, as built in InitializeComponent.
            PersistentSettings.VariableListColumn1_Width = colBar.ColumnCollection[0].Width;
            PersistentSettings.VariableListColumn2_Width = colBar.ColumnCollection[1].Width;
            PersistentSettings.VariableListColumn3_Width = colBar.ColumnCollection[2].Width;
        }

        #region Public methods

        public void RegisterGlobals(List<string> names, List<object> values)
        {
            RegisterNameValueCollection(names, values, ValueNode.VariableScope.Global);
        }

        /// <summary>
        ///     Function adds list of local variable data to the DebugVariableTree view.
        /// </summary>
        /// <param name="names">
        ///     List of variable names aligned with the values parameter.
        /// </param>
        /// <param name="values">
        ///     List of variable values aligned with the names parameter.
        /// </param>
        public void RegisterLocals(List<string> names, List<object> values)
        {
            RegisterNameValueCollection(names, values, ValueNode.VariableScope.Local);
        }

        /// <summary>
        ///     Function adds list of parameter data to the DebugVariableTree view.
        /// </summary>
        /// <param name="names">
        ///     List of variable names aligned with the values parameter.
        /// </param>
        /// <param name="values">
        ///     List of variable values aligned with the names parameter.
        /// </param>
        /// <remarks>Limitation: Array parameters cannot be differentiated from locals.</remarks>
        public void RegisterParameters(List<string> names, List<object> values)
        {
            RegisterNameValueCollection(names, values, ValueNode.VariableScope.Parameter);
        }

        /// <summary>
        ///     Function adds list of class or module level member variable data to the DebugVariableTree view.
        /// </summary>
        /// <param name="names">
        ///     List of variable names aligned with the values parameter.
        /// </param>
        /// <param name="values">
        ///     List of variable values aligned with the names parameter.
        /// </param>
        public void RegisterMembers(List<string> names, List<object> values)
        {
            RegisterNameValueCollection(names, values, ValueNode.VariableScope.Member);
        }

        #endregion

        #region Private heleper methods

        private void RegisterNameValueCollection(List<string> names, List<object> values, ValueNode.VariableScope scope)
        {
            // Names and values are paired by position. Extra values beyond names.Count are
            // ignored, while fewer values than names, or no names, adds nothing at all rather than
            // part of the list.
            if (names == null || names.Count == 0 || values == null || values.Count < names.Count)
            {
                return;
            }

            for (int x = 0; x < names.Count; x++)
            {
                ValueNode n = new ValueNode(names[x], values[x], scope);

                // Nodes are appended to whatever the tree already holds, so the caller clears it
                // between stops if a fresh view is wanted.
                tvwVariableList.Nodes.Add(n);
            }
        }

        private void LoadEvent(object sender, EventArgs e)
        {
            // Skipped in design mode so the designer does not read or apply persisted settings.
            if (!DesignMode)
            {
                LoadHelper();
            }
        }

        private void LoadHelper()
        {
            // This overrides the designer widths with the saved ones on load. It runs only on
            // Load, not on later reuse.
            colBar.ColumnCollection[0].Width = PersistentSettings.VariableListColumn1_Width;
            colBar.ColumnCollection[1].Width = PersistentSettings.VariableListColumn2_Width;
            colBar.ColumnCollection[2].Width = PersistentSettings.VariableListColumn3_Width;
        }

        #endregion

        #region Event handlers

        /// <summary>
        ///     Event is called whenever the DebugVariableTree control draws a node to compose an unambiguous
        ///     visual representation of the line variable. Since the tree has only one <see langword="column" />,
        ///     this method creates a custom-drawn listview attached to the tree node.
        /// </summary>
        /// <param name="sender">
        ///     Object which sent the event.
        /// </param>
        /// <param name="e">
        ///     Event arguments including information on where to draw the item bounds and
        ///     node contents such as a reference to the Graphics object.
        /// </param>
        /// <exclude />
        private void VariableListDrawNodeEvent(object sender, DrawTreeNodeEventArgs e)
        {
            // Check to ensure it is worthwhile to update the item!
            if (e.Bounds.Bottom < 0)
            {
                return;
            }

            // Rows that lie entirely above or below the visible tree area are skipped, so nothing
            // is painted for off-screen nodes.
            if (e.Bounds.Top > tvwVariableList.Height)
            {
                return;
            }

            // Verify a line variable is being processed, otherwise this
            // handler is receiving drawing events meant for some other part
            // of the tree control.
            if (!(e.Node is ValueNode))
            {
                return;
            }

            ValueNode tNode = (ValueNode)e.Node;

            RectangleF RowCanvas;

            SolidBrush txtBrush = new SolidBrush(ForeColor);
            Font rowFont = tvwVariableList.Font;

            // Cobmpute the size of the bounding rectangle based on type of object being drawn.
            switch (tNode.Type)
            {
                case ValueNode.VariableType.Empty:
                    txtBrush = new SolidBrush(Color.Red);
                    rowFont = new Font(rowFont, FontStyle.Bold);
                    HatchBrush EmpHatch = new HatchBrush(HatchStyle.Percent20, Color.FromArgb(100, 0, 0, 0), BackColor);
                    // The hatch fills only the Value column, so Empty, Null and object rows stand
                    // out in that cell while the name and type text still draw on top.
                    RowCanvas = new RectangleF(Column_Data.Left, e.Bounds.Top, Column_Data.Width, e.Bounds.Height);
                    e.Graphics.FillRectangle(EmpHatch, RowCanvas);
                    break;
                case ValueNode.VariableType.Null:
                    txtBrush = new SolidBrush(Color.Red);
                    rowFont = new Font(rowFont, FontStyle.Bold);
                    HatchBrush NullHatch = new HatchBrush(HatchStyle.WideUpwardDiagonal, Color.White, Color.Red);
                    RowCanvas = new RectangleF(Column_Data.Left, e.Bounds.Top, Column_Data.Width, e.Bounds.Height);
                    e.Graphics.FillRectangle(NullHatch, RowCanvas);
                    break;
                case ValueNode.VariableType.Object:
                case ValueNode.VariableType.DataObject:
                    rowFont = new Font(rowFont, FontStyle.Bold);
                    HatchBrush pattern = new HatchBrush(HatchStyle.WideUpwardDiagonal, Color.DarkOrange, Color.Gold);
                    RowCanvas = new RectangleF(Column_Data.Left, e.Bounds.Top, Column_Data.Width, e.Bounds.Height);
                    e.Graphics.FillRectangle(pattern, RowCanvas);
                    break;
            }

            StringFormat p = new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.NoWrap
            };

            // The name cell starts at the node's own left edge, which already includes indent and
            // icon, and stops at the Name column's right edge. Deeper nodes therefore get a
            // narrower name cell.
            RowCanvas = new RectangleF(e.Bounds.Left + 3, e.Bounds.Top, Column_Name.Right - e.Bounds.Left - 3, e.Bounds.Height);
            e.Graphics.DrawString(tNode.Name, rowFont, txtBrush, RowCanvas, p);
            RowCanvas = new RectangleF(Column_Data.Left + 3, e.Bounds.Top, Column_Data.Width - 3, e.Bounds.Height);
            e.Graphics.DrawString(tNode.Data, rowFont, txtBrush, RowCanvas, p);
            RowCanvas = new RectangleF(Column_Type.Left + 3, e.Bounds.Top, Column_Type.Width - 3, e.Bounds.Height);
            e.Graphics.DrawString(tNode.TypeName, rowFont, txtBrush, RowCanvas, p);
            // Draw in the cell content dividers.
            e.Graphics.DrawLine(new Pen(SystemColors.ControlDark), 0, e.Bounds.Bottom - 1, tvwVariableList.Width, e.Bounds.Bottom - 1);
            e.Graphics.DrawLine(new Pen(SystemColors.ControlDark), Column_Data.Left, e.Bounds.Top, Column_Data.Left, e.Bounds.Bottom);
            e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight), Column_Data.Left + 1, e.Bounds.Top, Column_Data.Left + 1, e.Bounds.Bottom);
            e.Graphics.DrawLine(new Pen(SystemColors.ControlDark), Column_Type.Left, e.Bounds.Top, Column_Type.Left, e.Bounds.Bottom);
            e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight), Column_Type.Left + 1, e.Bounds.Top, Column_Type.Left + 1, e.Bounds.Bottom);
        }

        /// <summary>
        ///     Event is called whenever the NextStatement toolbar button is clicked.
        /// </summary>
        /// <param name="sender">
        ///     Object which sent the event.
        /// </param>
        /// <param name="e">
        ///     Event arguments.
        /// </param>
        /// <exclude />
        private void NextStatementButtonClickEvent(object sender, EventArgs e)
        {
            // Widths are saved before raising the event, because the host may tear down or rebuild
            // the panel once execution resumes.
            StoreColumnWidths();
            if (ContinueDebugging != null)
            {
                ContinueDebugging(DebuggingContinuationFlag.StepToNextStatement);
            }
        }

        /// <summary>
        ///     Event is called whenever the NextBreakPoint toolbar button is clicked.
        /// </summary>
        /// <param name="sender">
        ///     Object which sent the event.
        /// </param>
        /// <param name="e">
        ///     Event arguments.
        /// </param>
        /// <exclude />
        private void NextBreakPointButtonClickEvent(object sender, EventArgs e)
        {
            StoreColumnWidths();
            if (ContinueDebugging != null)
            {
                ContinueDebugging(DebuggingContinuationFlag.StepToNextBreakPoint);
            }
        }

        /// <summary>
        ///     Event is called whenever the RunToEnd toolbar button is clicked.
        /// </summary>
        /// <param name="sender">
        ///     Object which sent the event.
        /// </param>
        /// <param name="e">
        ///     Event arguments.
        /// </param>
        /// <exclude />
        private void RunToEndButtonClickEvent(object sender, EventArgs e)
        {
            StoreColumnWidths();
            if (ContinueDebugging != null)
            {
                ContinueDebugging(DebuggingContinuationFlag.RunToEndOfScript);
            }
        }

        /// <summary>
        ///     Event is called whenever the CollapseAll menu option is clicked.
        /// </summary>
        /// <param name="sender">
        ///     Object which sent the event.
        /// </param>
        /// <param name="e">
        ///     Event arguments.
        /// </param>
        /// <exclude />
        private void CollapseAllMenuClickEvent(object sender, EventArgs e)
        {
            tvwVariableList.CollapseAll();
        }

        /// <summary>
        ///     Event is called whenever the ExpandAll menu option is clicked.
        /// </summary>
        /// <param name="sender">
        ///     Object which sent the event.
        /// </param>
        /// <param name="e">
        ///     Event arguments.
        /// </param>
        /// <exclude />
        private void ExpandAllMenuClickEvent(object sender, EventArgs e)
        {
            tvwVariableList.ExpandAll();
        }

        /// <summary>
        ///     Event is called whenever the ExpandTopLevel menu option is clicked.
        /// </summary>
        /// <param name="sender">
        ///     Object which sent the event.
        /// </param>
        /// <param name="e">
        ///     Event arguments.
        /// </param>
        /// <exclude />
        private void ExpandTopLevelMenuClickEvent(object sender, EventArgs e)
        {
            // BeginUpdate/EndUpdate batch the collapse and re-expand into one repaint. Only roots
            // are expanded, so their children show collapsed.
            tvwVariableList.BeginUpdate();
            tvwVariableList.CollapseAll();
            foreach (TreeNode node in tvwVariableList.Nodes)
            {
                node.Expand();
            }

            tvwVariableList.EndUpdate();
        }

        /// <summary>
        ///     Event is called whenever the ColumnBar control changes or the user changes
        ///     its layout or size. In either case, the treeview is instructed to redraw.
        /// </summary>
        /// <param name="sender"></param>
        /// <exclude />
        private void ColumnLayoutChangedEvent(object sender)
        {
            // The cached column rectangles are used by every DrawNode call, so they must be
            // refreshed before the tree repaints.
            Column_Name = colBar.ColumnBlock(0);
            Column_Data = colBar.ColumnBlock(1);
            Column_Type = colBar.ColumnBlock(2);

            tvwVariableList.Refresh();
        }

        #endregion

        #region Disposal

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
        #region Class ValueNode -------------------------------------------------------------

        /// <summary>
        /// Tree node for one variable. The constructor classifies the value once, and Data, Type
        /// and TypeName stay fixed after that.
        /// </summary>
        private class ValueNode : TreeNode
        {
            #region Public types

            public enum VariableScope
            {
                Unknown,
                Local,
                Global,
                Parameter,
                Member
            }

            public enum VariableType
            {
                Unknown = -1,
                Empty = 0,
                Null = 1,
                Integer = 2,
                Long = 3,
                Single = 4,
                Double = 5,
                Currency = 6,
                Date = 7,
                String = 8,
                Object = 9,
                Error = 10,
                Boolean = 11,
                Variant = 12,
                DataObject = 13,
                Decimal = 14,
                Byte = 17,
                Array = 0x2000,
                VB_Constant = -2
            }

            #endregion

            #region Private fields

            private readonly VariableScope m_Scope = VariableScope.Unknown;
            private string m_Data = "";
            private VariableType m_Type = VariableType.Unknown;

            #endregion

            /// <summary>
            /// The scope's numeric value doubles as the image index and selected image index, so
            /// the VariableScope order must match the iconDataType image order (Unknown, Local,
            /// Global, Parameter, Member).
            /// </summary>
            public ValueNode(string iName, object iData, VariableScope iScope) : base(iName, (int)iScope, (int)iScope)
            {
                m_Scope = iScope;
                SetData(iData);
            }

            /// <summary>
            ///     Method performs the work of setting the node data.
            /// </summary>
            /// <param name="iData"></param>
            private void SetData(object iData)
            {
                // Order matters: null and DBNull are caught before anything else, because the COM
                // check later calls GetType on the value and would throw on null. The first parser
                // that returns true wins.
                if (ParseNullData(iData))
                    return;
                if (ParseArrayData(iData))
                    return;
                if (ParseNumericData(iData))
                    return;
                if (ParseLiteralData(iData))
                    return;
                if (ParseDateTimeData(iData))
                    return;
                if (ParseCOMObjectData(iData))
                    return;

                ParseUnknownData();
            }
            #region Data parsing methods
            /// <summary>
            ///     Method called to handle Empty and NULL values.
            /// </summary>
            /// <param name="data"></param>
            /// <returns></returns>
            private bool ParseNullData(object data)
            {
                if (data == null || data is DBNull)
                {
                    m_Data = "";
                    // A null reference is shown as Empty and DBNull as Null, and each gets its own
                    // hatch pattern when drawn.
                    m_Type = data == null ? VariableType.Empty : VariableType.Null;
                    return true;
                }

                return false;
            }

            private bool ParseArrayData(object iData)
            {
                Array v = iData as Array;
                if (v != null)
                {
                    m_Type = VariableType.Array;
                    int rank = v.Rank;
                    if (rank == 1)
                        switch (v.Length)
                        {
                            case 0:
                                m_Data = $"Array containing no elements";
                                break;
                            case 1:
                                m_Data = $"Array containing 1 element";
                                break;
                            default:
                                m_Data = $"Array containing {v.Length} elements";
                                break;
                        }
                    else
                        m_Data = $"{rank} dimensional array containing {v.Length} elements";

                    if (v.Rank == 1) // If it's a single dimension array.
                    {
                        for (int x = v.GetLowerBound(0); x <= v.GetUpperBound(0); x++)
                        {
                            object element = v.GetValue(x);
                            // Each element becomes a child node named like "arr(3)" with the
                            // parent's scope. Elements that are themselves arrays recurse through
                            // the same constructor.
                            ValueNode n = new ValueNode($"{Name}({x})", element, Scope);
                            Nodes.Add(n);
                        }
                    }
                    else // Otherwise it's multidimensional
                    {
                        MultiDimensionalArrayAccessor acc = new MultiDimensionalArrayAccessor(v);
                        // A do/while is used because the accessor starts on the first element, so
                        // the first read happens before the first Increment. An array with a
                        // zero-length dimension would fail that first read, since GetValue is
                        // given an index beyond the bound.
                        do
                        {
                            object element = acc.CurrentObject;
                            ValueNode n = new ValueNode($"{Name}({acc.IndexList})", element, Scope);
                            Nodes.Add(n);
                        } while (acc.Increment() != MultiDimensionalArrayAccessor.IncrementEvent.Failure);
                    }

                    return true;
                }

                return false;
            }

            private bool ParseNumericData(object iData)
            {
                // short, int and long are all reported as Integer. decimal below is reported as
                // Currency, not Decimal.
                if (iData is int || iData is long || iData is short)
                {
                    m_Data = $"{iData}";
                    m_Type = VariableType.Integer;
                    return true;
                }

                if (iData is byte)
                {
                    m_Data = $"{iData}";
                    m_Type = VariableType.Byte;
                    return true;
                }

                if (iData is float)
                {
                    m_Data = $"{iData}";
                    m_Type = VariableType.Single;
                    return true;
                }

                if (iData is double)
                {
                    m_Data = $"{iData}";
                    m_Type = VariableType.Double;
                    return true;
                }

                if (iData is decimal)
                {
                    m_Data = $"{iData}";
                    m_Type = VariableType.Currency;
                    return true;
                }

                if (iData is bool)
                {
                    m_Data = $"{iData}";
                    m_Type = VariableType.Boolean;
                    return true;
                }

                return false;
            }

            private bool ParseLiteralData(object iData)
            {
                if (iData is string || iData is char)
                {
                    m_Data = $"{iData}";
                    m_Type = VariableType.String;
                    return true;
                }

                return false;
            }

            private bool ParseDateTimeData(object iData)
            {
                if (iData is DateTime)
                {
                    DateTime dt = (DateTime)iData;
                    m_Data = $"{dt.ToLongDateString()} {dt.ToLongTimeString()}";
                    m_Type = VariableType.Date;
                    return true;
                }

                return false;
            }

            private bool ParseCOMObjectData(object iData)
            {
                // This matches on the runtime type name of a plain COM wrapper. Strongly typed
                // interop classes have other names and fall through to the unknown case.
                if (iData.GetType().Name == "__ComObject")
                {
                    // The VB runtime TypeName returns the COM class name for display, e.g. "Object
                    // (Recordset)".
                    string ClassName = Information.TypeName(iData);
                    m_Data = $"Object ({ClassName})";
                    m_Type = VariableType.Object;
                    return true;
                }

                return false;
            }

            private bool ParseUnknownData()
            {
                m_Data = $"Unrecognized variable class. Unable to parse values and properties.";
                m_Type = VariableType.Unknown;
                return true;
            }
            #endregion
            #region Properties

            public string Name => Text;

            public string Data => m_Data;

            public VariableScope Scope => m_Scope;

            public VariableType Type => m_Type;

            /// <summary>
            /// This is the enum member name, e.g. "Currency" for a decimal value, not the .NET type
            /// name.
            /// </summary>
            public string TypeName => $"{m_Type}";

            #endregion
            #region Nested types

            /// <summary>
            /// Walks every element of an array of rank two or more, keeping the current index per
            /// dimension.
            /// </summary>
            private class MultiDimensionalArrayAccessor
            {
                public enum IncrementEvent
                {
                    Failure = -1,
                    Success = 0
                }

                private readonly Array m_Array;
                private readonly int m_Rank;
                private readonly int[] m_Index;
                private readonly int[] m_Bound;

                public MultiDimensionalArrayAccessor(Array source)
                {
                    m_Array = source;
                    m_Rank = source.Rank;
                    m_Index = new int[m_Rank];
                    m_Bound = new int[m_Rank];
                    for (int x = 0; x < m_Rank; x++)
                    {
                        // Indices start at GetLowerBound and run to GetUpperBound, so arrays with
                        // non-zero lower bounds are walked from their real start.
                        m_Bound[x] = source.GetUpperBound(x);
                        m_Index[x] = source.GetLowerBound(x);
                    }
                }

                #region Methods

                public IncrementEvent Increment()
                {
                    return Increment(0);
                }

                private IncrementEvent Increment(int dimension)
                {
                    // Odometer-style carry: the first dimension varies fastest, and when it passes
                    // its upper bound it resets to its lower bound and the next dimension advances. For a [2,3]
                    // array the order is (0, 0), (1, 0), (0, 1), (1, 1), (0, 2), (1, 2).
                    m_Index[dimension]++;
                    if (m_Index[dimension] > m_Bound[dimension])
                    {
                        // Check and see if we're at the end of things
                        if (dimension >= Rank - 1)
                        {
                            return IncrementEvent.Failure;
                        }

                        // Advance the next underlying dimension
                        m_Index[dimension] = m_Array.GetLowerBound(dimension);
                        return Increment(dimension + 1);
                    }

                    return IncrementEvent.Success;
                }

                #endregion
                #region Properties

                public int Rank => m_Rank;

                public Array Array => m_Array;

                public int[] Indices => m_Index;

                public string IndexList
                {
                    get
                    {
                        string[] lst = new string[m_Index.Length];
                        for (int x = 0; x < m_Index.Length; x++)
                        {
                            lst[x] = m_Index[x].ToString();
                        }

                        return string.Join(", ", lst);
                    }
                }

                public object CurrentObject => m_Array.GetValue(m_Index);

                #endregion
            }
            #endregion
        }

        #endregion

        #region Public Types

        /// <summary>
        ///     Enumeration describes what to do once a line has been reached in debug mode.
        /// </summary>
        /// <remarks>
        ///     StepToNextStatement = resume running and look at the next line<br />
        ///     StepToNextBreakPoint = resume running and continue running until the next break point<br />
        ///     RunToEndOfScript = end debugging and run the rest of the script
        /// </remarks>
        public enum DebuggingContinuationFlag
        {
            StepToNextStatement = 0,
            StepToNextBreakPoint = 1,
            RunToEndOfScript = 2
        }

        //************************************************************************************
        //  Delegate:     ContinueDebuggingEventHandler [EVENT]
        /// <summary>
        ///     Event is raised to inform the host about the continuation flag selected
        ///     by the user. This event is sent in response to the three possible click
        ///     choices: <b>step into next</b>, <b>run to next</b>, and <b>run to end</b>
        ///     toolbar buttons.
        /// </summary>
        /// <param name="DebugMode">
        ///     Indicates choice selected by the user for debugging scrolling.
        /// </param>
        //************************************************************************************
        public delegate void ContinueDebuggingEventHandler(DebuggingContinuationFlag DebugMode);

        #endregion

        #region Component Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager r = new ComponentResourceManager(typeof(DebugVariableList));
            TreeNode m_tnRoot3 = new TreeNode("Node3");
            TreeNode m_tnRoot4 = new TreeNode("Node4");
            TreeNode m_tnRoot5 = new TreeNode("Node5");
            TreeNode m_tnRoot0 = new TreeNode("Node0",
                new[]
                    {m_tnRoot3, m_tnRoot4, m_tnRoot5});
            TreeNode m_tnRoot6 = new TreeNode("Node6");
            TreeNode m_tnRoot7 = new TreeNode("Node7");
            TreeNode m_tnRoot8 = new TreeNode("Node8");
            TreeNode m_tnRoot1 = new TreeNode("Node1",
                new[]
                    {m_tnRoot6, m_tnRoot7, m_tnRoot8});
            TreeNode m_tnRoot11 = new TreeNode("Node11");
            TreeNode m_tnRoot12 = new TreeNode("Node12");
            TreeNode m_tnRoot13 = new TreeNode("Node13");
            TreeNode m_tnRoot9 = new TreeNode("Node9",
                new[]
                    {m_tnRoot11, m_tnRoot12, m_tnRoot13});
            TreeNode m_tnRoot14 = new TreeNode("Node14");
            TreeNode m_tnRoot15 = new TreeNode("Node15");
            TreeNode m_tnRoot16 = new TreeNode("Node16");
            TreeNode m_tnRoot10 = new TreeNode("Node10",
                new[]
                    {m_tnRoot14, m_tnRoot15, m_tnRoot16});
            TreeNode m_tnRoot2 = new TreeNode("Node2",
                new[]
                    {m_tnRoot9, m_tnRoot10});
            ColumnBarBlock m_cbVariableNameColumn = new ColumnBarBlock();
            ColumnBarBlock m_cbVariableDataColumn = new ColumnBarBlock();
            ColumnBarBlock m_cbVariableTypeColumn = new ColumnBarBlock();
            iconDataType = new ImageList(components);
            mnuTree = new ContextMenuStrip(components);
            mnuCollapseAll = new ToolStripMenuItem();
            mnuExpandAll = new ToolStripMenuItem();
            mnuExpandTopLevel = new ToolStripMenuItem();
            DebugToolbar = new ToolStrip();
            btnNextStatement = new ToolStripButton();
            btnNextBreakPoint = new ToolStripButton();
            btnRunToEnd = new ToolStripButton();
            Panel1 = new Panel();
            tvwVariableList = new TreeView();
            colBar = new ColumnBar();
            mnuTree.SuspendLayout();
            DebugToolbar.SuspendLayout();
            Panel1.SuspendLayout();
            SuspendLayout();
            // 
            // iconDataType
            // 
            iconDataType.Images.AddRange(Properties.Resources.BlankImages(5));
            iconDataType.TransparentColor = Color.Magenta;
            iconDataType.Images.SetKeyName(0, "UnknownVariable2.png");
            iconDataType.Images.SetKeyName(1, "LocalVariable.png");
            iconDataType.Images.SetKeyName(2, "GlobalVariable.png");
            iconDataType.Images.SetKeyName(3, "ParameterVariable.png");
            iconDataType.Images.SetKeyName(4, "MemberVariable.png");
            // 
            // mnuTree
            // 
            mnuTree.Items.AddRange(new ToolStripItem[]
                {
                    mnuCollapseAll, mnuExpandAll, mnuExpandTopLevel
                });
            mnuTree.Name = "mnuTree";
            mnuTree.RenderMode = ToolStripRenderMode.System;
            mnuTree.ShowImageMargin = false;
            mnuTree.ShowItemToolTips = false;
            mnuTree.Size = new Size(136, 70);
            // 
            // mnuCollapseAll
            // 
            mnuCollapseAll.DisplayStyle = ToolStripItemDisplayStyle.Text;
            mnuCollapseAll.Name = "mnuCollapseAll";
            mnuCollapseAll.Size = new Size(135, 22);
            mnuCollapseAll.Text = @"Collapse all";
            mnuCollapseAll.Click += CollapseAllMenuClickEvent;
            // 
            // mnuExpandAll
            // 
            mnuExpandAll.Name = "mnuExpandAll";
            mnuExpandAll.Size = new Size(135, 22);
            mnuExpandAll.Text = @"Expand all";
            mnuExpandAll.Click += ExpandAllMenuClickEvent;
            // 
            // mnuExpandTopLevel
            // 
            mnuExpandTopLevel.Name = "mnuExpandTopLevel";
            mnuExpandTopLevel.Size = new Size(135, 22);
            mnuExpandTopLevel.Text = @"Expand top level";
            mnuExpandTopLevel.Click += ExpandTopLevelMenuClickEvent;
            // 
            // DebugToolbar
            // 
            DebugToolbar.GripStyle = ToolStripGripStyle.Hidden;
            DebugToolbar.ImageScalingSize = new Size(24, 24);
            DebugToolbar.Items.AddRange(new ToolStripItem[]
                {
                    btnNextStatement, btnNextBreakPoint, btnRunToEnd
                });
            DebugToolbar.Location = new Point(0, 0);
            DebugToolbar.Name = "DebugToolbar";
            DebugToolbar.RenderMode = ToolStripRenderMode.System;
            DebugToolbar.Size = new Size(462, 31);
            DebugToolbar.Stretch = true;
            DebugToolbar.TabIndex = 4;
            DebugToolbar.Text = @"DebugToolbar";
            // 
            // btnNextStatement
            // 
            btnNextStatement.Image = (Image)Properties.Resources.StepIntoNextStatement;
            btnNextStatement.ImageTransparentColor = Color.Magenta;
            btnNextStatement.Name = "btnNextStatement";
            btnNextStatement.Size = new Size(85, 28);
            btnNextStatement.Text = @"Step into ";
            btnNextStatement.ToolTipText = @"Step to next line";
            btnNextStatement.Click += NextStatementButtonClickEvent;
            // 
            // btnNextBreakPoint
            // 
            btnNextBreakPoint.Image = (Image)Properties.Resources.StepToNextBreakPoint;
            btnNextBreakPoint.ImageTransparentColor = Color.Magenta;
            btnNextBreakPoint.Name = "btnNextBreakPoint";
            btnNextBreakPoint.Size = new Size(59, 28);
            btnNextBreakPoint.Text = @"Run ";
            btnNextBreakPoint.ToolTipText = @"Step to next breakpoint";
            btnNextBreakPoint.Click += NextBreakPointButtonClickEvent;
            // 
            // btnRunToEnd
            // 
            btnRunToEnd.Image = (Image)Properties.Resources.RunToEndOfFile;
            btnRunToEnd.ImageTransparentColor = Color.Magenta;
            btnRunToEnd.Name = "btnRunToEnd";
            btnRunToEnd.Size = new Size(90, 28);
            btnRunToEnd.Text = @"Complete ";
            btnRunToEnd.ToolTipText = @"Run to end of file";
            btnRunToEnd.Click += RunToEndButtonClickEvent;
            // 
            // Panel1
            // 
            Panel1.AutoScroll = true;
            Panel1.BorderStyle = BorderStyle.Fixed3D;
            Panel1.Controls.Add(tvwVariableList);
            Panel1.Controls.Add(colBar);
            Panel1.Dock = DockStyle.Fill;
            Panel1.Location = new Point(0, 31);
            Panel1.Name = "Panel1";
            Panel1.Size = new Size(462, 176);
            Panel1.TabIndex = 7;
            // 
            // tvwVariableList
            // 
            tvwVariableList.BackColor = SystemColors.Window;
            tvwVariableList.BorderStyle = BorderStyle.None;
            tvwVariableList.ContextMenuStrip = mnuTree;
            tvwVariableList.Dock = DockStyle.Fill;
            tvwVariableList.DrawMode = TreeViewDrawMode.OwnerDrawText;
            tvwVariableList.FullRowSelect = true;
            tvwVariableList.HideSelection = false;
            tvwVariableList.ImageIndex = 0;
            tvwVariableList.ImageList = iconDataType;
            tvwVariableList.LabelEdit = true;
            tvwVariableList.Location = new Point(0, 20);
            tvwVariableList.Name = "tvwVariableList";
            m_tnRoot3.ImageIndex = 2;
            m_tnRoot3.Name = "Node3";
            m_tnRoot3.Text = @"Node3";
            m_tnRoot4.ImageIndex = 3;
            m_tnRoot4.Name = "Node4";
            m_tnRoot4.Text = @"Node4";
            m_tnRoot5.Name = "Node5";
            m_tnRoot5.Text = @"Node5";
            m_tnRoot0.ImageIndex = 1;
            m_tnRoot0.Name = "Node0";
            m_tnRoot0.Text = @"Node0";
            m_tnRoot6.Name = "Node6";
            m_tnRoot6.Text = @"Node6";
            m_tnRoot7.Name = "Node7";
            m_tnRoot7.Text = @"Node7";
            m_tnRoot8.Name = "Node8";
            m_tnRoot8.Text = @"Node8";
            m_tnRoot1.Name = "Node1";
            m_tnRoot1.Text = @"Node1";
            m_tnRoot11.Name = "Node11";
            m_tnRoot11.Text = @"Node11";
            m_tnRoot12.Name = "Node12";
            m_tnRoot12.Text = @"Node12";
            m_tnRoot13.Name = "Node13";
            m_tnRoot13.Text = @"Node13";
            m_tnRoot9.Name = "Node9";
            m_tnRoot9.Text = @"Node9";
            m_tnRoot14.Name = "Node14";
            m_tnRoot14.Text = @"Node14";
            m_tnRoot15.Name = "Node15";
            m_tnRoot15.Text = @"Node15";
            m_tnRoot16.Name = "Node16";
            m_tnRoot16.Text = @"Node16";
            m_tnRoot10.Name = "Node10";
            m_tnRoot10.Text = @"Node10";
            m_tnRoot2.Name = "Node2";
            m_tnRoot2.Text = @"Node2";
            tvwVariableList.Nodes.AddRange(new[] {m_tnRoot0, m_tnRoot1, m_tnRoot2});
            tvwVariableList.SelectedImageIndex = 0;
            tvwVariableList.Size = new Size(458, 152);
            tvwVariableList.TabIndex = 8;
            tvwVariableList.DrawNode += VariableListDrawNodeEvent;
            // 
            // colBar
            // 
            m_cbVariableNameColumn.Header = "Name";
            m_cbVariableNameColumn.MinWidth = 100;
            m_cbVariableNameColumn.Width = 30;
            m_cbVariableDataColumn.Header = "Value";
            m_cbVariableDataColumn.MinWidth = 50;
            m_cbVariableDataColumn.Width = 45;
            m_cbVariableTypeColumn.Header = "Type";
            m_cbVariableTypeColumn.MinWidth = 2;
            m_cbVariableTypeColumn.Width = 25;
            colBar.ColumnCollection = new[]
                {
                    m_cbVariableNameColumn,
                    m_cbVariableDataColumn,
                    m_cbVariableTypeColumn
                };
            colBar.Dock = DockStyle.Top;
            colBar.Location = new Point(0, 0);
            colBar.Name = "colBar";
            colBar.Size = new Size(458, 20);
            colBar.TabIndex = 7;
            colBar.ColumnLayoutChanged += ColumnLayoutChangedEvent;
            // 
            // DebugVariableList
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(Panel1);
            Controls.Add(DebugToolbar);
            DoubleBuffered = true;
            Name = "DebugVariableList";
            Size = new Size(462, 207);
            mnuTree.ResumeLayout(false);
            DebugToolbar.ResumeLayout(false);
            DebugToolbar.PerformLayout();
            Panel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

    }
}
