using System;
using System.Collections.Generic;
using System.Linq;
using QWhale.Editor.TextSource;
using QWhale.Syntax;
using QWhale.Syntax.Parsers;
using ScriptEditor.Controls;

namespace Syntax
{
  /// <summary>
  /// Walks the parser's tree of a script for one line at a time: which variables are in scope there, and whether a
  /// breakpoint call can be put in front of the line.
  /// </summary>
  class SyntaxTreeSwinger
  {
    /// <summary>
    /// Why a line cannot take a breakpoint call; NewLinePermits when it can.
    /// </summary>
    public enum BreakPointObjection
    {
      NewLinePermits,
      EmptyLine,
      CommentLine,
      ContinuedLine,
      Declaration,
      BlockClause,
      ClassBody
    }

    private static readonly string[] DeclarationKeywords =
    {
      "Option", "Dim", "Const", "Private", "Public", "Class", "Sub", "Function", "Property", "End Sub",
      "End Function", "End Property", "End Class"
    };

    private static readonly string[] BlockClauseKeywords =
    {
      "Else", "ElseIf", "Case", "End If", "End Select", "End With", "Loop", "Next", "Wend"
    };

    private readonly ISyntaxTree m_tree;
    private int m_line;

    public SyntaxTreeSwinger(ISyntaxTree tree, TextSource source)
    {
      m_tree = tree;
      Source = source;
    }

    public TextSource Source { get; private set; }

    /// <summary>
    /// The script declares Option Explicit before any other statement.
    /// </summary>
    public bool IsOptionExplicitDefined
    {
      get
      {
        foreach (string line in Source.Lines)
        {
          string code = line.Trim();
          if (code.Length == 0 || code.StartsWith("'")) continue;
          return FileServer.CodeStringStartsWith(code, "Option Explicit");
        }
        return false;
      }
    }

    public void SetCurrentLine(int line)
    {
      m_line = line;
    }

    /// <summary>
    /// Variables declared outside every procedure and class.
    /// </summary>
    public List<string> FindGlobalVariables()
    {
      return Names(m_tree.Root, VbScriptParser.VariableNode);
    }

    /// <summary>
    /// Variables declared in the procedure around the current line.
    /// </summary>
    public List<string> FindLocalVariables()
    {
      ISyntaxNode procedure = Around(VbScriptParser.ProcedureNode);
      return procedure == null ? new List<string>() : Names(procedure, VbScriptParser.VariableNode);
    }

    public List<string> FindParameterVariables()
    {
      ISyntaxNode procedure = Around(VbScriptParser.ProcedureNode);
      return procedure == null ? new List<string>() : Names(procedure, VbScriptParser.ParameterNode);
    }

    /// <summary>
    /// Variables of the class around the current line.
    /// </summary>
    public List<string> FindMemberVariables()
    {
      ISyntaxNode cls = Around(VbScriptParser.ClassNode);
      return cls == null ? new List<string>() : Names(cls, VbScriptParser.VariableNode);
    }

    private static List<string> Names(ISyntaxNode node, int type)
    {
      return Declared(node, type).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
    }

    /// <summary>
    /// Names of the given type declared in the node or its blocks, but not in procedures or classes inside it.
    /// </summary>
    private static IEnumerable<string> Declared(ISyntaxNode node, int type)
    {
      foreach (ISyntaxNode child in node.Childs)
      {
        if (child.NodeType == type)
          yield return child.Name;
        else if (child.NodeType != VbScriptParser.ProcedureNode && child.NodeType != VbScriptParser.ClassNode)
          foreach (string name in Declared(child, type))
            yield return name;
      }
    }

    private ISyntaxNode Around(int type)
    {
      return Enclosing(m_tree.Root, m_line).LastOrDefault(n => n.NodeType == type);
    }

    /// <summary>
    /// The nodes whose lines hold the line, outermost first.
    /// </summary>
    private static IEnumerable<ISyntaxNode> Enclosing(ISyntaxNode node, int line)
    {
      foreach (ISyntaxNode child in node.Childs)
      {
        if (child.Range.StartPoint.Y > line || child.Range.EndPoint.Y < line || !child.HasChildren && child.Range.Size.Height == 0)
          continue;
        yield return child;
        foreach (ISyntaxNode inner in Enclosing(child, line))
          yield return inner;
      }
    }

    /// <summary>
    /// A breakpoint call is put in front of a line with ":" after it, so the line must start a plain statement inside
    /// a procedure or the main script.
    /// </summary>
    public static BreakPointObjection IsValidBreakPointLine(ISyntaxTree tree, ITextStrings lines, int line)
    {
      if (line < 0 || line >= lines.Count) return BreakPointObjection.EmptyLine;
      string code = lines[line].Trim();
      if (code.Length == 0) return BreakPointObjection.EmptyLine;
      if (code.StartsWith("'") || FileServer.CodeStringStartsWith(code, "Rem")) return BreakPointObjection.CommentLine;
      if (line > 0 && lines[line - 1].TrimEnd().EndsWith(" _")) return BreakPointObjection.ContinuedLine;
      if (FileServer.CodeStringStartsWith(code, DeclarationKeywords)) return BreakPointObjection.Declaration;
      if (FileServer.CodeStringStartsWith(code, BlockClauseKeywords)) return BreakPointObjection.BlockClause;

      List<ISyntaxNode> around = Enclosing(tree.Root, line).ToList();
      bool inClass = around.Any(n => n.NodeType == VbScriptParser.ClassNode);
      bool inProcedure = around.Any(n => n.NodeType == VbScriptParser.ProcedureNode);
      if (inClass && !inProcedure) return BreakPointObjection.ClassBody;
      return BreakPointObjection.NewLinePermits;
    }
  }
}
