using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using RhinoDLR_Python;

namespace FindReplace
{
  /// <summary>
  /// Search machine that can be used with an
  /// <c><see cref="ICSharpCode.TextEditor.TextEditorControl"/></c>.
  /// </summary>
  internal class SearchProvider
  {
    #region Parent controlling

    private FindReplaceForm m_form;

    /// <summary>
    /// Offset of the current match, or -1 once a search has run past the end; the next search
    /// starts from here.
    /// </summary>
    private int m_found_start;
    private int m_found_length;

    /// <summary>
    /// Set while this class writes text via ActionSetText so the resulting TextChanged does not
    /// invalidate highlights.
    /// </summary>
    private bool m_is_text_change_reentrant;
    /// <summary>
    /// Set while this class moves the selection so OnSelectionChanged and OnCaretMoved ignore that
    /// change.
    /// </summary>
    private bool m_during_selection_change;

    /// <summary>
    /// Last selection used as pattern, so an unchanged selection does not re-highlight.
    /// </summary>
    private string m_last_selection;

    #endregion
    #region Involved Member Fields
    
    private bool m_replace_every_match;
    private SearchSettings m_last_find = new SearchSettings();

    #endregion
    #region Construction and Disposal
    /// <summary>
    /// Initializes a new instance of the <see cref="SearchProvider"/> class.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <param name="selectOffsetLength">Action to show the selection.</param>
    /// <param name="markOffsetLength">Action to show selection highlight.</param>
    /// <param name="clearAllHighlights">Action to clear all markers.</param>
    /// <param name="getCurrentSelection">Gets the current selection.</param>
    /// <param name="getCurrentSelectionStart">Gets the current selection start.</param>
    /// <param name="getCurrentSelectionLength">Gets the current selection length.</param>
    /// <param name="setText">Action to set the target's text.</param>
    /// <exception cref="ArgumentNullException">
    /// On setting <paramref name="target"/>, <paramref name="selectOffsetLength"/>,
    /// <paramref name="markOffsetLength"/>, <paramref name="clearAllHighlights"/>,
    /// <paramref name="getCurrentSelection"/>,
    /// <paramref name="getCurrentSelectionStart"/>,
    /// <paramref name="getCurrentSelectionLength"/>
    /// or <paramref name="setText"/>.
    /// </exception>
    public SearchProvider(Control target,
      Action<Control, int, int> selectOffsetLength,
      Action<Control, int, int, Color> markOffsetLength,
      Func<Control, int> clearAllHighlights,
      Func<Control, string> getCurrentSelection,
      Func<Control, int> getCurrentSelectionStart,
      Func<Control, int> getCurrentSelectionLength,
      Action<Control, string> setText)
    {
      if (target == null) { throw new ArgumentNullException("target"); }
      if (selectOffsetLength == null) { throw new ArgumentNullException("selectOffsetLength"); }
      if (markOffsetLength == null) { throw new ArgumentNullException("markOffsetLength"); }
      if (clearAllHighlights == null) { throw new ArgumentNullException("clearAllHighlights"); }
      if (getCurrentSelection == null) { throw new ArgumentNullException("getCurrentSelection"); }
      if (getCurrentSelectionStart == null) { throw new ArgumentNullException("getCurrentSelectionStart"); }
      if (getCurrentSelectionLength == null) { throw new ArgumentNullException("getCurrentSelectionLength"); }
      if (setText == null) { throw new ArgumentNullException("setText"); }

      Target = target;
      ActionSelect = selectOffsetLength;
      ActionMark = markOffsetLength;
      ActionClearAllMarks = clearAllHighlights;
      ActionGetCurrentSelection = getCurrentSelection;
      ActionGetCurrentSelectionStart = getCurrentSelectionStart;
      ActionGetCurrentSelectionLength = getCurrentSelectionLength;
      ActionSetText = setText;

      // Default color is yellow
      ColorHighlight = Color.FromArgb(255, 250, 150);
    }
    #endregion
    #region Find and Replace
    /// <summary>
    /// Shows the find and replace dialog, or focuses it if it is already visible.
    /// </summary>
    /// <param name="defaultSearch">The default search.</param>
    /// <param name="location">The position of the caret before starting the search.</param>
    public void Show(string defaultSearch, int? location)
    {
      var new_form = false;
      if (this.m_form == null)
      {
        #region Install new one
        new_form = true;
        this.m_form = new FindReplaceForm(this);
        this.m_form.FormClosed += this.FormClosed;

        var fr = this.m_form.findReplaceControl;
        SearchPerformed += fr.HideShowInform;

        this.HighlightExpired += fr.OnHighlightExpired;
        #endregion
        m_form.Disposed += DisposeControl;
      }

      // Settings are pushed every time, so an existing form also gets the current selection as
      // pattern.
      this.m_form.findReplaceControl.SetSettings(this.LastFind.WithNewTextualPattern(defaultSearch),
        this.ReplaceEveryMatch);

      if (location.HasValue)
      {
        m_found_start = location.Value;
        // Zero-length selection only moves the caret; the selection guard stops this from
        // resetting the search start.
        RaiseActionSelectNonReentrant(m_found_start, 0);
      }

      if (new_form)
      {
        // Only a new form takes focus on the find box, so an open form keeps the user's focus.
        m_form.findReplaceControl.findText.Select();
      }

      if (m_form.Visible)
      {
        m_form.Focus();
      }
      else
      {
        m_form.Show(ScriptForm.Instance);
      }

      if (new_form && this.FormOpened != null)
      {
        this.FormOpened(this.m_form, EventArgs.Empty);
      }
      HighlightInvalidate();
    }

    private void DisposeControl(object o, EventArgs e)
    {
      // Handlers are removed before m_form is nulled, because they are read through m_form.
      m_form.FormClosed -= FormClosed;
      SearchPerformed -= m_form.findReplaceControl.HideShowInform;
      
      HighlightExpired -= m_form.findReplaceControl.OnHighlightExpired;

      m_form.Disposed -= DisposeControl;
      m_form = null;

      // Clear highlights
      LastFind = LastFind.WithNewTextualPattern(string.Empty);
      MarkHighlight(LastFind, ColorHighlight);
    }

    /// <summary>
    /// Gets or sets the last search, which can be used to repeat a search via F3
    /// without activating the <see cref="FindReplaceForm"/>.
    /// </summary>
    /// <value>
    /// The last find.
    /// </value>
    private SearchSettings LastFind
    {
      get { return this.m_last_find; }
      set
      {
        // This checks the stored field, not the new value, so a null value is not rejected here.
        if (this.m_last_find == null) { throw new ArgumentNullException("value"); }
        
        this.m_last_find = value;

        this.SetForm();
      }
    }
    #region UpdateReplaceString
    /// <summary>
    /// Updates the replace string just before a search in which it is to be
    /// used takes place (such as the ReplaceAll or a subsequent Replace).
    /// </summary>
    /// <param name="value">The replacement string.</param>
    public void UpdateReplaceString(string value)
    {
      this.LastFind = this.LastFind.WithNewReplacePattern(value);
    }
    #endregion
    #region Find
    public void Find(SearchSettings settings, bool migrateToSelection = false)
    {
      // An empty pattern is reported but the search still runs; the empty regex then matches at
      // the search start.
      if ((string.IsNullOrEmpty(settings.Pattern)) && (SearchPerformed != null))
      { SearchPerformed(SearchJourney.NoPattern, -1); }

      var re = settings.GetRegex();

      if (migrateToSelection)
      {
        // Moving to the selection must come before FindRegex, which reads m_found_start.
        this.MigrateToSelection(settings, re);
      }

      this.FindRegex(re, settings.Direction);
      Target.Refresh();
      // Stored last so F3 repeats this search, and SetForm updates the open form.
      this.LastFind = settings;
    }

    public void FindNext(SearchDirection dir)
    {
      if (LastFind.IsPatternEmpty)
      {
        // With no pattern yet, F3 opens the dialog seeded with the selection instead of searching.
        Show(ActionGetCurrentSelection(Target), null);
      }
      else
      {
        Find(LastFind.WithNewDirection(dir), migrateToSelection: false);
      }
    }

    /// <summary>
    /// Searches the target text for the next match from the current position
    /// in the given direction and selects it.
    /// </summary>
    /// <param name="regex">The regex to use for searching.</param>
    /// <param name="dir">The direction.</param>
    private void FindRegex(Regex regex, SearchDirection dir)
    {
      var stackText = Target.Text;

      bool wasLast;
      if (dir == SearchDirection.Up)
      {
        // Out-of-range start, including -1 after a finished pass, wraps to the end of the text.
        if (m_found_start < 0 || m_found_start > stackText.Length)
        {
          m_found_start = stackText.Length;
        }

        // A miss that started at the end means the whole text was searched without a match.
        wasLast = m_found_start == stackText.Length;

        // The right-to-left regex built for Up searches back from the start offset; e.g. start 10
        // only sees characters 0..9.
        var match = regex.Match(stackText, 0, m_found_start);
        m_found_start = match.Success ? match.Index : -1;
        m_found_length = match.Length;
      }
      else
      {
        if (m_found_start != -1)
        {
          // Going down, skip past the current match so the same text is not found again.
          m_found_start += m_found_length;
          if (m_found_start > stackText.Length) { m_found_start = stackText.Length; }
        }
        else
        {
          // Only reached when m_found_start is -1, so a finished pass restarts at 0.
          if (m_found_start < 0 || m_found_start >= stackText.Length)
          {
            m_found_start = 0;
          }
        }

        // A miss that started at 0 means there is nothing in the whole text.
        wasLast = m_found_start == 0;

        var match = regex.Match(stackText, m_found_start);
        m_found_start = match.Success ? match.Index : -1;
        m_found_length = match.Success ? match.Length : 0;
      }

      if (m_found_start == -1)
      {
        if (wasLast)
        {
          if (SearchPerformed != null)
          { SearchPerformed(SearchJourney.NewAndNoAvail, -1); } //< alert caller: new journey started - and there is nothing to find
        }
        else //< wasn't last - hence the search marker must be reset
        {
          if (SearchPerformed != null)
          { SearchPerformed(SearchJourney.ConcludedAndIsReset, -1); } //< alert caller: current journey over - restarted
        }
        
        // On a miss the caret goes to 0 and m_found_start stays -1, so the next search wraps
        // around.
        RaiseActionSelectNonReentrant(0, 0);
      }
      else
      {
        if (SearchPerformed != null)
        { SearchPerformed(SearchJourney.Effective, -1); } //< alert caller: a match has been found
        
        RaiseActionSelectNonReentrant(m_found_start, m_found_length);
      }
    }
    #endregion
    #region MarkHighlight
    public void MarkHighlight(SearchSettings settings, Color color)
    { PrivateMarkHighlight(settings, color, countSelection: false); }

    public int CountHitsInSelection(SearchSettings settings)
    { return PrivateMarkHighlight(settings, Color.Empty, countSelection: true); }

    private int PrivateMarkHighlight(SearchSettings settings, Color color, bool countSelection)
    {
      // Setting LastFind also pushes the settings to the form.
      this.LastFind = settings;

      if (!countSelection)
      {
        // Counting hits in a selection leaves existing marks in place.
        this.ActionClearAllMarks(Target);
      }
      
      if (settings.IsPatternEmpty)
      {
        if (SearchPerformed != null)
        { SearchPerformed(SearchJourney.NoPattern, -1); } //< alert caller: there is no pattern

        Target.Refresh();

        // -1 means no pattern; RaiseSearchPerformed ignores it.
        return -1;
      }

      string text;
      if (countSelection)
      {
        text = this.ActionGetCurrentSelection(Target);
        // An empty selection counts over the whole text.
        if (string.IsNullOrEmpty(text)) { text = Target.Text; }
      }
      else
      {
        text = Target.Text;
      }
      
      int count;

      // Plain text without whole-word uses IndexOf, which avoids building a regex.
      if (settings.IsRegexAvoidable)
      {
        count = this.DetermineHighlightsAndCountText(text,
          settings.Pattern, settings.ComparisonRules, settings.Direction, color, mark: !countSelection);
      }
      else
      {
        var regex = settings.GetRegex();

        count = this.DetermineHighlightsAndCountRegex(text, regex, color, mark: !countSelection);
      }

      Target.Refresh();

      return count;
    }
    #endregion
    #region Support Functions
    internal void RaiseSearchPerformed(int count)
    {
      // -1 comes from an empty pattern and has already been reported.
      if (count == -1) { return; }

      if (count == 0)
      {
        if (SearchPerformed != null)
        { SearchPerformed(SearchJourney.NewAndNoAvail, 0); } //< alert caller: new journey has started - and there is nothing to find
        return;
      }

      if (SearchPerformed != null)
      { SearchPerformed(SearchJourney.Effective, count); } //< alert caller: matches have been found
    }
    #endregion
    #region HighlightInvalidate
    /// <summary>
    /// Renders the highlighted text no longer valid (i. e. should be erased).
    /// </summary>
    public void HighlightInvalidate()
    {
      if (HighlightExpired != null)
      { HighlightExpired(this, EventArgs.Empty); }
    }
    #endregion
    private int DetermineHighlightsAndCountRegex(string stackText, Regex regex, Color color, bool mark = true)
    {
      var match = regex.Match(stackText);
      int count = 0;

      while (match.Success)
      {
        if (mark)
        {
          this.ActionMark(Target, match.Index, match.Length, color);
        }
        
        // NextMatch after an empty match moves one character on, so this loop ends on empty
        // patterns.
        match = match.NextMatch();
        ++count;
      }

      return count;
    }

    private int DetermineHighlightsAndCountText(string stackText, string pattern, StringComparison comp, SearchDirection dir, Color color, bool mark = true)
    {
      var patternLength = pattern.Length;
      var count = 0;

      if (dir == SearchDirection.Down)
      {
        var end = 0;

        while ((end = stackText.IndexOf(pattern, end, comp)) != -1)
        {
          if (mark)
          {
            this.ActionMark(Target, end, patternLength, color);
          }
          
          // Next search starts after this match, so matches never overlap: "aaa" with "aa" counts
          // 1.
          end += patternLength;
          ++count;
        }
      }
      else
      {
        // Searching backward, the start index is the last character checked.
        var end = stackText.Length; //< RTL: = start

        while ((end = stackText.LastIndexOf(pattern, end, comp)) != -1)
        {
          if (mark)
          {
            this.ActionMark(Target, end, patternLength, color);
          }

          // Steps back one character, so overlapping matches are counted: "aaa" with "aa" counts
          // 2.
          --end;
          ++count;

          // LastIndexOf rejects -1 as a start index, so the loop must stop at 0.
          if (end == -1) { break; }
        }
      }

      return count;
    }
    #endregion
    #region Host Events
    public bool OnDialogKeyPressed(Keys keyData)
    {
      var ctrl = (keyData & Keys.Control) != 0;
      var shift = (keyData & Keys.Shift) != 0;

      // F3 repeats the last search, Shift+F3 searches up; Ctrl+F3 is left alone.
      if (((keyData & Keys.KeyCode) == Keys.F3) && !ctrl)
      {
        this.FindNext(shift ? SearchDirection.Up : SearchDirection.Down);
        return true;
      }
      
      if (((keyData & Keys.KeyCode) == Keys.F) && ctrl && !shift)
      {
        // Ctrl+F is not reported as handled, so the host still sees the key.
        this.Show(ActionGetCurrentSelection(Target), ActionGetCurrentSelectionStart(Target));
      }

      return false;
    }

    public void OnControlTextChanged(object sender, EventArgs e)
    {
      if (this.m_is_text_change_reentrant) { return; }
      // Skips invalidation when the pattern is empty; changing the pattern while the form lacks
      // focus would otherwise highlight twice.
      if (this.m_last_find.IsPatternEmpty) { return; } //< do not do highlighting checks and corrections after actively removing the highlights -
                                                       // this is a source of double highlighting if the highlights are removed by changing the patter (search form has no focus)

      this.HighlightInvalidate();
    }

    public void OnSelectionChanged(object sender, EventArgs e)
    {
      if (this.m_during_selection_change) { return; }

      // A user selection change becomes the new search start.
      m_found_start = ActionGetCurrentSelectionStart(Target);
      m_found_length = 0;

      var selected_text = ActionGetCurrentSelection(Target);
      // While the dialog is open, only the hit count in the selection is updated; the pattern is
      // left unchanged.
      if (m_form != null && !m_form.IsDisposed)
      {
        var count = this.CountHitsInSelection(this.LastFind);
        m_form.findReplaceControl.SetHitCount(count);
        return;
      }
      /* Handle search string on selection change */
      if (m_last_selection == selected_text)
        return;

      /* set highlighting */
      LastFind = LastFind.WithNewTextualPattern(selected_text);
      MarkHighlight(LastFind, ColorHighlight);
      // Make all strings be highlighted after selection changes
      HighlightInvalidate();

      m_last_selection = selected_text;
    }

    public void OnCaretMoved(object sender, EventArgs e)
    {
      if (this.m_during_selection_change) { return; }

      m_found_start = ActionGetCurrentSelectionStart(Target);
      m_found_length = 0;
    }
    #endregion
    #region Replace
    /// <summary>
    /// Replaces the specified string via the "Replace next" button, either the selection
    /// if there's one, or the next match.
    /// </summary>
    /// <param name="settings">The settings, which determine not only replacement details
    /// such as <see cref="SearchSettings.Replace"/> but also direction</param>
    /// <returns>Whether anything has been replaced.</returns>
    /// <exception cref="UnrecognizableRegexException">If it does not match the regular expressions
    /// pattern language.</exception>
    public bool Replace(SearchSettings settings)
    {
      bool changed = false;

      var text = ActionGetCurrentSelection(Target);

      var newRegex = settings.GetRegex();
      var moved = MigrateToSelection(settings, newRegex);

      // With nothing selected, search first so there is a match to replace.
      if (string.IsNullOrEmpty(text) && !moved && m_found_start != -1)
      {
        this.Find(settings, migrateToSelection: false);
        text = ActionGetCurrentSelection(Target);
      }

      // When the search start had to move, nothing is replaced; the Find below only selects the
      // next match.
      if ((m_found_start != -1) && !moved)
      { this.OneReplace(settings, text, newRegex, out changed); }

      // Repeat search - if search word is found again, markup is made
      this.Find(settings, migrateToSelection: false);

      return changed;
    }

    private bool MigrateToSelection(SearchSettings settings, Regex regex)
    {
      var ws = ActionGetCurrentSelection(Target);

      // Without a selection, searching restarts from the caret.
      if (string.IsNullOrEmpty(ws) && m_found_start != -1)
      {
        m_found_start = ActionGetCurrentSelectionStart(Target);
        m_found_length = 0;
        return true; //< had to move to start the search
      }

      if (m_found_start == -1)
      { return false; }

      if (!string.IsNullOrEmpty(ws) && regex.IsMatch(ws))
      {
        // Selection is exactly a match (nothing left after removing matches), so it is replaced in
        // place.
        if (string.IsNullOrEmpty(regex.Replace(ws, string.Empty)))
        {
          m_found_start = ActionGetCurrentSelectionStart(Target);
          m_found_length = ActionGetCurrentSelectionLength(Target);
          return false; //< selection has been found - no need to move
        }

        if (settings.Direction == SearchDirection.Up)
        {
          // Selection only contains a match: start searching from its end when going up, or its
          // start when going down.
          m_found_start = ActionGetCurrentSelectionStart(Target) + ActionGetCurrentSelectionLength(Target);
          m_found_length = 0;
        }
        else
        {
          m_found_start = ActionGetCurrentSelectionStart(Target);
          m_found_length = 0;
        }
        return true;
      }

      return false;
    }

    private void OneReplace(SearchSettings settings, string current, Regex newRegex, out bool changed)
    {
      // Only the first match in the selection is replaced.
      var result = newRegex.Replace(current, settings.GetReplacementStringForRegex(), count: 1);

      if (string.Equals(current, result, StringComparison.InvariantCulture))
      { changed = false; }
      else
      { changed = true; }

      // Replaces the selected text; the guard stops that edit from invalidating highlights.
      this.RaiseActionSetTextNonReentrant(result);

      if (settings.Direction == SearchDirection.Down)
      { m_found_length = result.Length; }
    }
    #endregion

    /// <summary>
    /// Replaces all the occurrences that satisfy the settings.
    /// </summary>
    /// <param name="settings">The find/replace settings</param>
    public void ReplaceAll(SearchSettings settings)
    {
      if (settings.IsPatternEmpty) { return; }

      var ws = ActionGetCurrentSelection(Target);
      // An empty selection replaces across the whole text.
      if (string.IsNullOrEmpty(ws)) { ws = Target.Text; }
      var result = settings.GetRegex().Replace(ws, settings.GetReplacementStringForRegex());

      // Recreate main document after all lines have been replaced
      this.RaiseActionSetTextNonReentrant(result);
    }

    /// <summary>
    /// Restarts a finished pass: 0 for down, text end for up.
    /// </summary>
    internal void NotAnyLongerAtEnd(SearchDirection dir)
    {
      if (dir == SearchDirection.Down)
      { m_found_start = 0; }
      else
      { m_found_start = Target.Text.Length; }
    }
    // Instance variables which have editor-specific types as types are grouped by editor
    #region ICSharpCode.TextEditor
    internal Control Target { get; set; }

    private Action<Control, int, int> ActionSelect { get; set; }

    internal void RaiseActionSelectNonReentrant(int offset, int length)
    {
      this.m_during_selection_change = true;
      try { this.ActionSelect(this.Target, offset, length); }
      finally { this.m_during_selection_change = false; }
    }

    internal Action<Control, int, int, Color> ActionMark { get; private set; }
    internal Func<Control, int> ActionClearAllMarks { get; private set; }
    internal Func<Control, string> ActionGetCurrentSelection { get; private set; }
    internal Func<Control, int> ActionGetCurrentSelectionStart { get; private set; }
    internal Func<Control, int> ActionGetCurrentSelectionLength { get; private set; }
    private Action<Control, string> ActionSetText { get; set; }

    internal void RaiseActionSetTextNonReentrant(string text)
    {
      this.m_is_text_change_reentrant = true;
      try { this.ActionSetText(this.Target, text); }
      finally { this.m_is_text_change_reentrant = false; }
    }
    #endregion

    // These are defined as events, as they are mutable as far as multiplicity is concerned
    #region Events
    /// <summary>
    /// Event that is passed to the search dialog on finding/replacing.
    /// </summary>
    internal event Action<SearchJourney, int> SearchPerformed;

    /// <summary>
    /// Event that is raised when the form has been opened (first time only).
    /// </summary>
    public event EventHandler FormOpened;

    public event FormClosedEventHandler FormClosed;

    public event EventHandler HighlightExpired;
    #endregion
    #region User-exposed properties
    /// <summary>
    /// Gets or sets the color of the highlighted text occurences.
    /// </summary>
    /// <value>
    /// The highlight.
    /// </value>
    public Color ColorHighlight { get; set; }
    
    #region Definitive properties
    public bool MatchCase
    {
      get { return this.m_last_find.ComparisonRules == StringComparison.Ordinal; }
      set
      {
        // Writes the field directly, skipping the null check in LastFind.
        this.m_last_find = this.m_last_find.WithNewCaseMatching(value);
        this.SetForm();
      }
    }

    public bool ReplaceEveryMatch
    {
      get { return this.m_replace_every_match; }
      set
      {
        this.m_replace_every_match = value;
        this.SetForm();
      }
    }
    #endregion
    #region Derived properties
    public bool IsAtSearchJourneyEnd
    { get { return m_found_start == -1; } }
    #endregion
    #endregion
    #region Helper Functions
    /// <summary>
    /// Copies the state of this instance to the find/replace form
    /// (likely after a directly user-invoked change to the Find/Replace behavior).
    /// </summary>
    private void SetForm()
    {
      if (this.m_form != null)
      { this.m_form.findReplaceControl.SetSettings(this.m_last_find, this.ReplaceEveryMatch); }
    }
    #endregion

    internal void Close(object o, EventArgs e)
    {
      if (this.m_form != null && !m_form.IsDisposed)
      { this.m_form.Close(); }
    }
  }
}
