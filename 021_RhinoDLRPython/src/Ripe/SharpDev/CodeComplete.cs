/*
 * Chooses and runs Python code-completion providers for the script editor's text control. When
 * space or dot is typed, GetCompletionProvider looks at the word before the caret and returns the
 * editor's module-name, module-item or dot provider, or null when completion does not apply. Every
 * provider derives from CompletionProviderBase, which supplies the icon list, key handling and
 * insertion. If no Intellisense was passed to a provider, it falls back to a lazily created shared
 * instance. The providers read the caret line, and for dot completion the earlier import lines,
 * then ask Intellisense for module names, module members or evaluated symbols and wrap them as
 * DefaultCompletionData.
 */
using ICSharpCode.TextEditor.Gui.CompletionWindow;
using System;
using System.Collections.Generic;
using System.Text;
using ICSharpCode.TextEditor.Document;
using System.IO;
using RhinoDLR_Python;
using RhinoDLR_Python.Controls;

namespace Ripe.SharpDev
{
  static class CodeComplete
  {
    #region Code Completion Window and CompletionDataProviders
    /// <summary>
    /// Returns null unless the key is a space or a dot and the caret follows a plain Word token.
    /// </summary>
    public static ICompletionDataProvider GetCompletionProvider(EditorTabPage editor, char key)
    {
      switch (key)
      {
        case ' ':
        case '.':
          LineSegment line_segment = editor.Document.GetLineSegment(editor.ActiveTextAreaControl.Caret.Line);
          if (null == line_segment)
            return null;

          var words = line_segment.Words;
          if (null == words || words.Count < 1)
            return null;

          // Column - 1 addresses the character just left of the caret, which is the word the user
          // has just finished typing.
          var word = line_segment.GetWord(editor.ActiveTextAreaControl.Caret.Column - 1);
          if (word.Type != TextWordType.Word)
            return null;

          // Comments and strings are recognised only by the highlighter's green and red colors, so
          // a different color scheme changes where completion is suppressed.
          if (word.Color == System.Drawing.Color.Green || word.Color == System.Drawing.Color.Red)
            return null; // don't provide completion in comments and/or strings

          if (key == ' ')
          {
            var first_word = line_segment.GetWord(0);
            if (null != first_word )
            {
              int count = line_segment.Words.Count;
              // A line holding only "import" or "from" expects a module name next.
              if (count == 1 && (first_word.Word.Equals("import", StringComparison.Ordinal) || first_word.Word.Equals("from", StringComparison.Ordinal)))
                return editor.ModuleNameProvider;
              if (count > 1)
              {
                string this_word = word.Word;
                // After "import", a comma asks for another module name. After "from", the word
                // "import" or a comma asks for members of the named module.
                if (first_word.Word.Equals("import", StringComparison.Ordinal) && this_word.Equals(",", StringComparison.Ordinal))
                  return editor.ModuleNameProvider;
                if (first_word.Word.Equals("from", StringComparison.Ordinal) && (this_word.Equals("import", StringComparison.Ordinal) || this_word.Equals(",", StringComparison.Ordinal)))
                  return editor.ModuleItemProvider;
              }
            }
          }

          if (key == '.')
          {
            var first_word = line_segment.GetWord(0);
            if (null != first_word)
            {
              if (line_segment.Words.Count > 1)
              {
                // A dot on an import or from line with more than one word is part of a dotted
                // module path, so module items are offered instead of evaluated members.
                if (first_word.Word.Equals("import", StringComparison.Ordinal) || first_word.Word.Equals("from", StringComparison.Ordinal))
                  return editor.ModuleItemProvider;
              }
              // Only words starting with a letter trigger member completion, so a numeric literal
              // such as "3." gets no list.
              if (Char.IsLetter(word.Word[0]))
                return editor.DotProvider;
            }
          }
          break;
      }
      return null;
    }

    #endregion

    /// <summary>
    /// This instance is created on first access and is shared by every provider constructed without
    /// its own Intellisense.
    /// </summary>
    public static Intellisense Intellisense => m_intellisense ?? (m_intellisense = new Intellisense());

    static Intellisense m_intellisense;
  }  

  abstract class CompletionProviderBase : ICompletionDataProvider
  {
    protected CompletionProviderBase(Intellisense intellisense)
    {
      m_intellisense = intellisense;
    }

    /// <summary>
    /// The constructor's instance wins. Passing null ties the provider to the shared
    /// CodeComplete.Intellisense.
    /// </summary>
    protected Intellisense Intellisense
    {
      get
      {
        if (null != m_intellisense)
          return m_intellisense;
        return CodeComplete.Intellisense;
      }
    }

    private PythonImages m_images;

    /// <summary>
    /// PythonImages is created on first use. The image indices 0, 2 and 10 used by the providers
    /// below point into this icon list.
    /// </summary>
    public System.Windows.Forms.ImageList ImageList
    {
      get
      {
        if (null == m_images)
          m_images = new PythonImages();
        return m_images.m_images_icons;
      }
    }

    /// <summary>
    /// There is no preselected text and DefaultIndex is -1, so the completion window opens without
    /// a default choice.
    /// </summary>
    public string PreSelection => null;

    public int DefaultIndex => -1;

    private readonly RhinoDLR_Python.Intellisense m_intellisense;

    /// <summary>
    /// Letters, digits and underscore keep filtering the list. Any other key, such as '(', inserts
    /// the selected item.
    /// </summary>
    public CompletionDataProviderKeyResult ProcessKey(char key)
    {
      if (char.IsLetterOrDigit(key) || key == '_')
        return CompletionDataProviderKeyResult.NormalKey;

      return CompletionDataProviderKeyResult.InsertionKey;
    }

    public bool InsertAction(ICompletionData data, ICSharpCode.TextEditor.TextArea textArea, int insertionOffset, char key)
    {
      // The caret is moved to the insertion offset first, so the item's own InsertAction writes
      // where completion began.
      textArea.Caret.Position = textArea.Document.OffsetToPosition(insertionOffset);
      return data.InsertAction(textArea, key);
    }

    /// <summary>
    /// The base version offers no list. Each provider overrides this method.
    /// </summary>
    public virtual ICompletionData[] GenerateCompletionData(string fileName, ICSharpCode.TextEditor.TextArea textArea, char charTyped)
    {
      return null;
    }
  }

  class ModuleNameCompletionProvider : CompletionProviderBase
  {
    public ModuleNameCompletionProvider(Intellisense intellisense) : base(intellisense)
    {
    }

    public override ICompletionData[] GenerateCompletionData(string fileName, ICSharpCode.TextEditor.TextArea textArea, char charTyped)
    {
      // Module names from Intellisense come first. Names with an upper-case initial get icon 2 and
      // the rest get icon 10, so "System" gets 2 and "os" gets 10.
      var module_names = Intellisense.GetModuleList();
      if (null == module_names || module_names.Count < 1)
        return null;

      var data = new List<ICompletionData>(module_names.Count);
      for (int i = 0; i < module_names.Count; i++)
      {
        var module_name = module_names[i];
        var c = module_name[0];
        int image_index = 10;
        if (Char.IsUpper(c))
          image_index = 2;

        data.Add(new DefaultCompletionData(module_name, image_index));
      }

      // For .py files only, sibling scripts and subdirectories are appended as importable names
      // with icon 0. An empty or whitespace directory returns null, so no list is shown.
      if (fileName.EndsWith(".py", StringComparison.OrdinalIgnoreCase))
      {
        string dir = Path.GetDirectoryName(fileName);
        if (string.IsNullOrWhiteSpace(dir))
          return null;

        // add python files in the same directory as the file being edited
        string[] filenames = Directory.GetFiles(dir, "*.py");
        // A single match adds nothing. With two or more matches, every file except the edited one
        // is added without its extension, so util.py becomes util.
        if (null != filenames && filenames.Length > 1)
        {
          for (int i = 0; i < filenames.Length; i++)
          {
            if (!filenames[i].Equals(fileName,StringComparison.OrdinalIgnoreCase))
            {
              var name = Path.GetFileNameWithoutExtension(filenames[i]);
              data.Add(new DefaultCompletionData(name, 0));
            }
          }
        }

        // add directories in the working directory as packages
        var directories = Directory.GetDirectories(dir);
        if (null != directories)
        {
          for (int i = 0; i < directories.Length; i++)
          {
            // The package name is the text after the last separator. An offset of 0 or -1 is
            // skipped.
            var offset = directories[i].LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            if (offset > 0)
            {
              var name = directories[i].Substring(offset + 1);
              data.Add(new DefaultCompletionData(name, 0));
            }
          }
        }
      }

      return data.ToArray();
    }
  }

  class ModuleItemCompletionProvider : CompletionProviderBase
  {
    public ModuleItemCompletionProvider(Intellisense intellisense)
      : base(intellisense)
    {
    }

    /// <summary>
    /// Works out the module name from the caret line and lists its members from Intellisense, each
    /// with icon 10. It returns null when no name can be found or the module has no items.
    /// </summary>
    public override ICompletionData[] GenerateCompletionData(string fileName, ICSharpCode.TextEditor.TextArea textArea, char charTyped)
    {
      var line_segment = textArea.Document.GetLineSegment(textArea.Caret.Line);
      if (null == line_segment)
        return null;

      string module_name = null;

      var first_word = line_segment.GetWord(0);
      if (null == first_word || first_word.Type != TextWordType.Word)
        return null;

      bool get_full_module_name = (charTyped == ' ');

      // For a dot, Word tokens are prepended from the end of the line down to index 1, leaving out
      // the leading import/from word. The walk stops at the first non-Word token, so only the
      // contiguous name before the caret is kept.
      if (charTyped == '.')
      {
        module_name = "";
        for (int i = line_segment.Words.Count - 1; i > 0; i--)
        {
          if (line_segment.Words[i].Type != TextWordType.Word)
            break;
          module_name = module_name.Insert(0, line_segment.Words[i].Word);
        }
      }
      else if (get_full_module_name && first_word.Word.Equals("from", StringComparison.Ordinal))
      {
        for (int i = 1; i < line_segment.Words.Count; i++)
        {
          var word = line_segment.Words[i];
          if (word.Type != TextWordType.Word)
          {
            if (!string.IsNullOrEmpty(module_name))
              break;
            continue;
          }
          if (null == module_name)
            module_name = word.Word;
          else
            module_name += word.Word;
        }
      }

      // Any other key, or a space on an import line, leaves module_name null and produces no list.
      if (string.IsNullOrEmpty(module_name))
        return null;

      var module_items = Intellisense.GetModuleItems(module_name);
      if (null == module_items || module_items.Count < 1)
        return null;
      var data = new List<ICompletionData>(module_items.Count);
      for (int i = 0; i < module_items.Count; i++)
      {
        var module_item = module_items[i];
        int imageIndex = 10;
        data.Add(new DefaultCompletionData(module_item, imageIndex));
      }
      return data.ToArray();
    }
  }

  class DotCompletionProvider : CompletionProviderBase
  {
    public DotCompletionProvider(Intellisense intellisense) : base(intellisense)
    {
    }
    /// <summary>
    /// Collects earlier import context, pulls out the dotted expression that ends at the caret, and
    /// asks Intellisense.Evaluate for its members and icons.
    /// </summary>
    public override ICompletionData[] GenerateCompletionData(string fileName, ICSharpCode.TextEditor.TextArea textArea, char charTyped)
    {
      int cursor_line = textArea.Caret.Line;

      StringBuilder  import_statements = new StringBuilder();
      // Only lines above the caret count. A line is kept only if it has more than two words and
      // its first word is import, from or clr; its full text is then appended.
      for (int i = 0; i < cursor_line; i++)
      {
        var line_segment = textArea.Document.GetLineSegment(i);
        if (null == line_segment || line_segment.Words.Count <= 2)
          continue;

        string firstword = line_segment.Words[0].Word;
        if (firstword.Equals("import", StringComparison.Ordinal) || firstword.Equals("from") || firstword.Equals("clr"))
          import_statements.AppendLine(textArea.Document.GetText(line_segment));
      }

      var current_line_segment = textArea.Document.GetLineSegment(cursor_line);
      if (null == current_line_segment)
        return null;

      string expression = "";

      if (string.IsNullOrEmpty(expression))
      {
        // line_addr starts at the line length and drops by each word's length while walking right
        // to left. As long as the words cover the whole line, it equals the current word's start
        // column.
        int line_addr = current_line_segment.Length;
        for (int i = current_line_segment.Words.Count - 1; i >= 0; i--)
        {
          var word = current_line_segment.Words[i];
          line_addr -= word.Length;
          // guard against attempts to autocomplete in the middle of a line
          if (line_addr >= textArea.Caret.Column)
            continue;
          if (word.Type != TextWordType.Word)
            break;
          var first_letter = word.Word[0];
          // The walk ends at a non-Word token or at a word starting with neither a letter nor a
          // dot, so only the dotted chain before the caret goes into the expression.
          if (first_letter != '.' && !char.IsLetter(first_letter))
            break;

          string tw = word.Word;
          // A word that spans the caret is cut there. With a word starting at column 4 and the
          // caret at 6, its first two characters are kept.
          if (line_addr + tw.Length >= textArea.Caret.Column)
            tw = tw.Substring(0, textArea.Caret.Column - line_addr);
          expression = expression.Insert(0, tw);
        }
      }

      List<string> symbols;
      List<int> symbol_image_indices;
      if (!Intellisense.Evaluate(import_statements.ToString(), expression, out symbols, out symbol_image_indices))
        return null;
      // Symbols and icon indices must be parallel lists of equal, non-zero length; otherwise no
      // list is shown.
      if (symbols.Count > 0 && symbols.Count == symbol_image_indices.Count)
      {
        var data = new ICompletionData[symbols.Count];
        for (int i = 0; i < symbols.Count; i++)
          data[i] = new DefaultCompletionData(symbols[i], symbol_image_indices[i]);
        return data;
      }
      return null;
    }
  }
}
