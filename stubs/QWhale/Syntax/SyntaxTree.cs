// Stand-in for the editor component's syntax tree (QWhale.Syntax): nodes with a type number, a name, the text range
// they cover and their children, as a parser builds them from the text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace QWhale.Syntax
{
  [Flags]
  public enum SyntaxNodeOptions
  {
    None = 0,
    /// <summary>The node folds in the editor (blocks).</summary>
    Outlining = 1,
    /// <summary>The node is a figure of the outline: the file, procedures, classes, variables, parameters.</summary>
    OutlineFigure = 2
  }

  public class Range
  {
    public Range(Point start, Point end)
    {
      StartPoint = start;
      EndPoint = end;
    }

    public Point StartPoint { get; internal set; }
    public Point EndPoint { get; internal set; }
    public Size Size => new Size(EndPoint.X - StartPoint.X, EndPoint.Y - StartPoint.Y);
  }

  public interface ISyntaxNode
  {
    int NodeType { get; }
    string Name { get; }
    SyntaxNodeOptions Options { get; }
    /// <summary>Where the node's statement starts.</summary>
    Point Position { get; }
    Range Range { get; }
    ISyntaxNode Parent { get; }
    bool HasChildren { get; }
    int ChildCount { get; }
    IList<ISyntaxNode> Childs { get; }
    /// <summary>The children, or null when there are none.</summary>
    IList ChildList { get; }
  }

  public interface ISyntaxTree
  {
    ISyntaxNode Root { get; }
  }

  class SyntaxNode : ISyntaxNode
  {
    readonly List<ISyntaxNode> m_children = new List<ISyntaxNode>();

    public SyntaxNode(SyntaxNode parent, int type, string name, SyntaxNodeOptions options, Point start)
    {
      Parent = parent;
      NodeType = type;
      Name = name;
      Options = options;
      Position = start;
      Range = new Range(start, start);
      parent?.m_children.Add(this);
    }

    public int NodeType { get; }
    public string Name { get; }
    public SyntaxNodeOptions Options { get; }
    public Point Position { get; }
    public Range Range { get; }
    public ISyntaxNode Parent { get; }
    public bool HasChildren => m_children.Count > 0;
    public int ChildCount => m_children.Count;
    public IList<ISyntaxNode> Childs => m_children;
    public IList ChildList => m_children.Count > 0 ? m_children : null;
  }

  class SyntaxTree : ISyntaxTree
  {
    public SyntaxTree(ISyntaxNode root) { Root = root; }
    public ISyntaxNode Root { get; }
  }

  /// <summary>A parser attached to a text source (TextSource.Lexer); it reads the text again when it has changed.</summary>
  public abstract class Parser
  {
    Editor.TextSource.TextSource m_source;
    ISyntaxTree m_tree;
    int m_version = -1;

    internal Editor.TextSource.TextSource Source
    {
      get => m_source;
      set { m_source = value; m_tree = null; }
    }

    /// <summary>The tree of the attached text as it is now (an empty tree when no text is attached).</summary>
    public ISyntaxTree SyntaxTree
    {
      get
      {
        var version = m_source?.Version ?? 0;
        if (m_tree == null || version != m_version)
        {
          m_tree = Parse(m_source != null ? (IList<string>)new List<string>(m_source.Lines) : new[] { "" });
          m_version = version;
        }
        return m_tree;
      }
    }

    protected abstract ISyntaxTree Parse(IList<string> lines);

    /// <summary>The block depth of each line, for smart formatting.</summary>
    internal abstract int[] IndentLevels(IList<string> lines);
  }
}
