// Stand-in for the editor component's VBScript parser (QWhale.Syntax.Parsers.VbScriptParser). It reads the text line by
// line and builds the tree the editor's users ask for: procedures, classes, declared variables, parameters and the
// blocks between their keywords; it also gives the block depth of each line for smart formatting. Node types:
// 0 file, 17 class, 18 procedure (Sub, Function, Property), 19 parameter, 20 variable or constant, and the blocks
// 76 If, 81 For, 82 Do, 84 While, 88 Select Case, 137 With.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

namespace QWhale.Syntax.Parsers
{
  public class VbScriptParser : Parser
  {
    public const int FileNode = 0;
    public const int ClassNode = 17;
    public const int ProcedureNode = 18;
    public const int ParameterNode = 19;
    public const int VariableNode = 20;
    public const int IfBlock = 76;
    public const int ForBlock = 81;
    public const int DoBlock = 82;
    public const int WhileBlock = 84;
    public const int SelectBlock = 88;
    public const int WithBlock = 137;

    enum Kind { Other, Open, Middle, Close, Declare }

    /// <summary>One statement of a line: its text without comment, its column and its line.</summary>
    struct Statement
    {
      public string Text;
      public int Column;
      public int Line;
    }

    static readonly Regex g_procedure = new Regex(@"^(?:(?:Public|Private)\s+)?(?:Default\s+)?(?:Sub|Function|Property\s+(?:Get|Let|Set))\s+(\w+)\s*(?:\((.*)\))?", RegexOptions.IgnoreCase);
    static readonly Regex g_class = new Regex(@"^Class\s+(\w+)", RegexOptions.IgnoreCase);
    static readonly Regex g_declare = new Regex(@"^(?:Dim|(?:Public|Private)(?:\s+Const)?|Const)\s+(.*)$", RegexOptions.IgnoreCase);
    static readonly Regex g_close = new Regex(@"^(?:End\s+(Sub|Function|Property|Class|If|Select|With)|(Next)|(Loop)|(Wend))\b", RegexOptions.IgnoreCase);
    static readonly Regex g_open = new Regex(@"^(?:(If)\b.*\bThen$|(For)\b|(Do)\b|(While)\b|(Select)\s+Case\b|(With)\b)", RegexOptions.IgnoreCase);
    static readonly Regex g_middle = new Regex(@"^(?:Else|ElseIf\b.*|Case\b.*)$", RegexOptions.IgnoreCase);

    protected override ISyntaxTree Parse(IList<string> lines)
    {
      var last = lines.Count - 1;
      var root = new SyntaxNode(null, FileNode, "", SyntaxNodeOptions.OutlineFigure, Point.Empty);
      root.Range.EndPoint = new Point(lines[last].Length, last);
      var open = new Stack<SyntaxNode>();
      open.Push(root);
      foreach (var s in Statements(lines))
      {
        var at = new Point(s.Column, s.Line);
        switch (Classify(s.Text, out var type))
        {
          case Kind.Open:
            var node = Open(open.Peek(), type, s.Text, at);
            open.Push(node);
            break;
          case Kind.Close:
            if (open.Any(n => n.NodeType == type))
            {
              while (open.Peek().NodeType != type)
                open.Pop().Range.EndPoint = new Point(lines[s.Line].Length, s.Line);
              open.Pop().Range.EndPoint = new Point(lines[s.Line].Length, s.Line);
            }
            break;
          case Kind.Declare:
            foreach (var name in DeclaredNames(g_declare.Match(s.Text).Groups[1].Value))
              new SyntaxNode(open.Peek(), VariableNode, name, SyntaxNodeOptions.OutlineFigure, at);
            break;
        }
      }
      while (open.Count > 1)
        open.Pop().Range.EndPoint = root.Range.EndPoint;
      return new SyntaxTree(root);
    }

    static SyntaxNode Open(SyntaxNode parent, int type, string text, Point at)
    {
      if (type == ProcedureNode)
      {
        var m = g_procedure.Match(text);
        var node = new SyntaxNode(parent, type, m.Groups[1].Value, SyntaxNodeOptions.OutlineFigure | SyntaxNodeOptions.Outlining, at);
        foreach (var name in DeclaredNames(m.Groups[2].Value))
          new SyntaxNode(node, ParameterNode, Regex.Replace(name, @"^(?:ByVal|ByRef)\s+", "", RegexOptions.IgnoreCase), SyntaxNodeOptions.OutlineFigure, at);
        return node;
      }
      if (type == ClassNode)
        return new SyntaxNode(parent, type, g_class.Match(text).Groups[1].Value, SyntaxNodeOptions.OutlineFigure | SyntaxNodeOptions.Outlining, at);
      return new SyntaxNode(parent, type, text.Split(' ')[0], SyntaxNodeOptions.Outlining, at);
    }

    /// <summary>"a, b(2), c = 3" gives a, b, c.</summary>
    static IEnumerable<string> DeclaredNames(string list) =>
      Regex.Replace(list, @"\([^)]*\)|=[^,]*", "").Split(',').Select(n => n.Trim()).Where(n => n.Length > 0);

    static Kind Classify(string text, out int type)
    {
      type = 0;
      Match m;
      if (g_procedure.IsMatch(text)) { type = ProcedureNode; return Kind.Open; }
      if (g_class.IsMatch(text)) { type = ClassNode; return Kind.Open; }
      if ((m = g_close.Match(text)).Success)
      {
        var word = m.Groups.Cast<Group>().Skip(1).First(g => g.Success).Value.ToLowerInvariant();
        type = word == "sub" || word == "function" || word == "property" ? ProcedureNode
          : word == "class" ? ClassNode : word == "if" ? IfBlock : word == "select" ? SelectBlock
          : word == "with" ? WithBlock : word == "next" ? ForBlock : word == "loop" ? DoBlock : WhileBlock;
        return Kind.Close;
      }
      if (g_declare.IsMatch(text)) return Kind.Declare;
      if ((m = g_open.Match(text)).Success)
      {
        var types = new[] { IfBlock, ForBlock, DoBlock, WhileBlock, SelectBlock, WithBlock };
        type = types[Enumerable.Range(1, 6).First(i => m.Groups[i].Success) - 1];
        return Kind.Open;
      }
      return g_middle.IsMatch(text) ? Kind.Middle : Kind.Other;
    }

    /// <summary>The statements of the text: comments dropped, ":" separated statements apart, continued lines joined.</summary>
    static IEnumerable<Statement> Statements(IList<string> lines)
    {
      for (var i = 0; i < lines.Count; i++)
      {
        var line = i;
        var code = CodeOf(lines[i]);
        while (code.EndsWith(" _") && i + 1 < lines.Count)
          code = code.Substring(0, code.Length - 1) + CodeOf(lines[++i]);
        var column = 0;
        foreach (var part in SplitStatements(code))
        {
          var text = part.Trim();
          if (text.Length > 0 && !text.StartsWith("Rem ", StringComparison.OrdinalIgnoreCase))
            yield return new Statement { Text = text, Column = column + part.Length - part.TrimStart().Length, Line = line };
          column += part.Length + 1;
        }
      }
    }

    /// <summary>The line without its comment; quotes are honoured.</summary>
    static string CodeOf(string line)
    {
      var quoted = false;
      for (var i = 0; i < line.Length; i++)
      {
        if (line[i] == '"') quoted = !quoted;
        else if (line[i] == '\'' && !quoted) return line.Substring(0, i).TrimEnd();
      }
      return line.TrimEnd();
    }

    static IEnumerable<string> SplitStatements(string code)
    {
      var quoted = false;
      var start = 0;
      for (var i = 0; i < code.Length; i++)
      {
        if (code[i] == '"') quoted = !quoted;
        else if (code[i] == ':' && !quoted)
        {
          yield return code.Substring(start, i - start);
          start = i + 1;
        }
      }
      yield return code.Substring(start);
    }

    internal override int[] IndentLevels(IList<string> lines)
    {
      var levels = new int[lines.Count];
      var depth = 0;
      var statements = Statements(lines).ToLookup(s => s.Line);
      for (var i = 0; i < lines.Count; i++)
      {
        levels[i] = depth;
        var first = true;
        foreach (var s in statements[i])
        {
          var kind = Classify(s.Text, out _);
          if (first && (kind == Kind.Close || kind == Kind.Middle))
            levels[i] = Math.Max(0, depth - 1);
          depth = Math.Max(0, depth + (kind == Kind.Open ? 1 : kind == Kind.Close ? -1 : 0));
          first = false;
        }
        // Lines continued from this one sit one level deeper.
        var start = i;
        while (CodeOf(lines[i]).EndsWith(" _") && i + 1 < lines.Count)
          levels[++i] = levels[start] + 1;
      }
      return levels;
    }
  }
}
