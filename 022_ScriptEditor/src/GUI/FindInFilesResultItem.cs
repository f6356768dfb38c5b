using System;
using System.Drawing;
using System.Windows.Forms;

using ScriptEditor.Model;
using ScriptEditor.Controls;

using QWhale.Editor;
using QWhale.Common;

namespace GUI
{
  class FindInFilesResultItem
  {
    protected ScriptDocument m_File;
    protected Point m_Position;
    protected int m_CharIndex, m_Length;
    protected String m_Line;
    
    /// <summary>
    /// Character index of this result item
    /// </summary>
    public int CharIndex { get { return m_CharIndex; } }
    
    /// <summary>
    /// Find the next item in the document
    /// </summary>
    /// <param name="iSource">The source document that holds the searchable text</param>
    /// <param name="iStart">At which character to start the search</param>
    /// <param name="iSearch">The string to find</param>
    /// <param name="bIgnoreCase">True to ignore casing</param>
    /// <returns>True if an item is found and the item is valid, False when no item could be found</returns>
    public bool FindNext(ScriptDocument iSource, int iStart, String iSearch, bool bIgnoreCase)
    {
      StringComparison comparisonType = StringComparison.CurrentCulture;
      if (bIgnoreCase)
      {
        comparisonType = StringComparison.CurrentCultureIgnoreCase;
      }
      // Uses culture-aware comparison; iStart must lie within the text or IndexOf throws.
      int foundPoint = iSource.m_source.Text.IndexOf(iSearch, iStart, comparisonType);
      if (foundPoint < 0)
      {
        return false;
      }

      m_CharIndex = foundPoint;
      m_Length = iSearch.Length;
      // The text point's Y is the zero-based line index, used both to fetch the line text and,
      // plus one, for display.
      m_Position = iSource.m_source.AbsolutePositionToTextPoint(m_CharIndex);
      m_Line = iSource.m_source.Lines[m_Position.Y];
      m_File = iSource;

      return true;
    }
    
    public void AppendToList(ListView list)
    {
      String header = "untitled";
      String pathString = m_File.FullPath;
      if (!String.IsNullOrEmpty(pathString))
      {
        header = System.IO.Path.GetFileNameWithoutExtension(pathString);
      }
      // The first column shows the file name with a one-based line number, such as "main (12):";
      // unsaved files show "untitled".
      ListViewItem item = new ListViewItem(new String[] {
        String.Format("{0} ({1}):", header, m_Position.Y + 1),
        String.Format("{0}", m_Line) });
      item.Tag = this;
      list.Items.Add(item);
    }

    /// <summary>
    /// Any failure, such as a closed document, returns false rather than throwing to the list
    /// handler.
    /// </summary>
    public bool RestoreResult()
    {
      try
      {
        Documents.SetActiveDoc(m_File.Id);
        SyntaxEdit editor = FileServer.ScriptServer.TextEditor;
        editor.Selection.SelectionStart = m_CharIndex;
        editor.Selection.SelectionLength = m_Length;
        editor.MakeVisible(editor.Lines.AbsolutePositionToTextPoint(m_CharIndex));
        editor.Refresh();

        return true;
      }
      catch (Exception) { return false; }
    }
  }
}
