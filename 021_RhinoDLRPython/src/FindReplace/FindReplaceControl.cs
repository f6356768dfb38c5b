/*
 * A Windows Forms find-and-replace panel that reads its text boxes and option controls into a
 * SearchSettings value and hands every search, highlight and replace request to the SearchProvider
 * passed to the constructor. The provider calls back in through OnHighlightExpired, SetHitCount
 * and HideShowInform to report results, and SetSettings pushes saved settings back into the
 * controls. Most option changes only call HighlightInvalidate, leaving the provider to recompute
 * highlights later. A regex that the provider cannot parse shows up as a tinted find box plus an
 * error icon on the Find button, and the next successful search clears it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace FindReplace
{
  internal partial class FindReplaceControl : UserControl
	{
    /// <summary>
    /// Shared search state owned by the caller. It is set before InitializeComponent because the
    /// designer-wired event handlers use it.
    /// </summary>
    private readonly SearchProvider m_state;

	  public FindReplaceControl(SearchProvider state)
		{
		  m_state = state;
		  InitializeComponent();
		}

    /// <summary>
    /// Re-applies highlighting with the current settings and reports how many hits lie in the
    /// selection. A pattern that fails as a regex shows the same error marking as the Find button
    /// instead of propagating.
    /// </summary>
    internal void OnHighlightExpired(object sender, EventArgs e)
    {
      try
      {
        SearchSettings settings = GetCurrentSearchSettings();
        m_state.MarkHighlight(settings, m_state.ColorHighlight);
        int matches = m_state.CountHitsInSelection(settings);
        SetHitCount(matches);
      }
      catch (UnrecognizableRegexException ex)
      {
        findText.BackColor = Color.FromArgb(0xFF, 0xC8, 0xC8);
        errorProvider.SetError(findButton, ex.Message);
      }
    }

    /// <summary>
    /// Clears any earlier regex error marking, repaints the target together with its child
    /// controls, and then passes the count on to the provider's event.
    /// </summary>
    internal void SetHitCount(int count)
    {
      findText.BackColor = SystemColors.Window;
      errorProvider.Clear();
      m_state.Target.Invalidate(true);
      m_state.RaiseSearchPerformed(count);
    }

  	/// <summary>
  	/// Shows at most one of the end, not-found and info labels for the given outcome.
  	/// NothingPerformed and NoPattern both hide all three.
  	/// </summary>
  	internal void HideShowInform(SearchJourney movements, int found)
  	{
  		switch (movements)
  		{
  			case SearchJourney.ConcludedAndIsReset:
  				endLabel.Show();
  				notFoundLabel.Hide();
          infoLabel.Hide();
  				infoProvider.SetError(endLabel, "Search will start from beginning again.");
  				break;
  			case SearchJourney.NewAndNoAvail:
  				endLabel.Hide();
  				notFoundLabel.Show();
  				infoLabel.Hide();
  				warningProvider.SetError(notFoundLabel, "No matching text was found.");
  				break;
  			case SearchJourney.Effective:
  				infoLabel.Show();
  				endLabel.Hide();
  				// The hit text changes only for a positive count; adding "Restarting" signals that
  				// the provider is at the end of its search journey.
  				if (found > 0)
  				{
  					if (m_state.IsAtSearchJourneyEnd)
  					{
  						infoLabel.Text = found == 1 ? "One hit. Restarting" : $"{found} hits. Restarting";
  					}
  					else
  					{
  						infoLabel.Text = found == 1 ? "One hit" : $"{found} hits";
  					}
  				}
  				notFoundLabel.Hide();
  				break;
  			case SearchJourney.NothingPerformed:
  				endLabel.Hide();
  				notFoundLabel.Hide();
  				infoLabel.Hide();
  				break;
  			case SearchJourney.NoPattern:
  				endLabel.Hide();
  				notFoundLabel.Hide();   
  				infoLabel.Hide();
  				break;
  		}
  	}

  	private void findButton_Click(object sender, EventArgs e)
    {
		try
        {
		  // The error marking is cleared only after Find returns, so a bad regex keeps the marking
		  // that the catch block sets.
		  m_state.Find(GetCurrentSearchSettings(), true);
      findText.BackColor = SystemColors.Window;
      errorProvider.Clear();
		}
        catch (UnrecognizableRegexException ex)
        {
          findText.BackColor = Color.FromArgb(0xFF, 0xC8, 0xC8);
          errorProvider.SetError(findButton, ex.Message);
        }
    }

    /// <summary>
    /// Builds a new settings value on each call from the live control states. The direction is Up
    /// only while dirUp is checked; otherwise it is Down.
    /// </summary>
    private SearchSettings GetCurrentSearchSettings()
    {
      return new SearchSettings(findText.Text,
            useText.Checked ? SearchMode.Text : SearchMode.Regex,
            dirUp.Checked ? SearchDirection.Up : SearchDirection.Down,
            matchWord.Checked, matchCase.Checked,
            replaceText.Text);
    }

    private void findText_TextChanged(object sender, EventArgs e)
    {
      // Editing the pattern invalidates the highlight and tells the provider it is no longer at
      // the end for the current direction, so the next search does not start with the restart
      // notice.
      m_state.HighlightInvalidate();
      m_state.NotAnyLongerAtEnd(dirUp.Checked ? SearchDirection.Up : SearchDirection.Down);
    }

    private static void AddScrollbarIfContainsNewLine(TextBox findText)
    {
      findText.ScrollBars = findText.Text.Contains("\n")
                              ? ScrollBars.Vertical
                              : ScrollBars.None;
    }

    private void matchCase_CheckedChanged(object sender, EventArgs e)
    {
      m_state.HighlightInvalidate();
    }

    private void useRegex_CheckedChanged(object sender, EventArgs e)
    {
      // Whole-word matching is unchecked and disabled while regex mode is on, and it is enabled
      // again when regex mode is off.
      if (useRegex.Checked)
      {
        matchWord.Checked = false;
        matchWord.Enabled = false;
      }
      else
      {
        matchWord.Enabled = true;
      }
      m_state.HighlightInvalidate();
    }

    private void useRegex_HelpRequested(object sender, HelpEventArgs hlpevent)
    {
      // Shift+F1 opens the external regex help page. Start failures are ignored, and the Process
      // handle is disposed at once. Plain F1 is left unhandled, so the help provider's tooltip
      // text shows instead.
      if ((Control.ModifierKeys & Keys.Shift) != 0)
      {
        try
        {
          using (System.Diagnostics.Process.Start("http://msdn.microsoft.com/en-us/library/az24scfc.aspx"))
          {
          }
        }
        catch
        {}
        hlpevent.Handled = true;
      }
    }

  	private void useExpand_CheckedChanged(object sender, EventArgs e)
  	{
  		m_state.HighlightInvalidate();
  	}

  	private void useText_CheckedChanged(object sender, EventArgs e)
  	{
  		m_state.HighlightInvalidate();
  	}

  	private void matchWord_CheckedChanged(object sender, EventArgs e)
  	{
  		m_state.HighlightInvalidate();
  	}

    protected override bool ProcessDialogKey(Keys keyData)
    {
      // The provider gets first chance at dialog keys; anything it declines goes through normal
      // dialog handling.
      if (m_state.OnDialogKeyPressed(keyData))
        return true;
      else
        return base.ProcessDialogKey(keyData);
    }

  	private void replaceButton_Click(object sender, EventArgs e)
    {
      SearchSettings settings = GetCurrentSearchSettings();
      // ReplaceAll always leads to a highlight refresh, while a single Replace returns whether a
      // refresh is needed.
      bool needsHighlightInvalidate = true;

      if (m_state.ReplaceEveryMatch)
      {
        m_state.ReplaceAll(settings);
      }
      else
      {
        needsHighlightInvalidate = m_state.Replace(settings);
      }

      if (needsHighlightInvalidate)
      {
        m_state.HighlightInvalidate();
      }
	}

    internal void SetSettings(SearchSettings settings, bool replaceEveryMatch)
    {
      // An empty pattern leaves the current find text untouched.
      if (!settings.IsPatternEmpty)
      {
        findText.Text = settings.Pattern;
      }

      // A pattern containing CRLF switches on multiline mode. This runs after the find text is
      // set, and the expansion only happens when the box was not already checked.
      if (settings.Pattern.IndexOf("\r\n") != -1)
      {
          multiline.Checked = true;
      }

      replaceText.Text = settings.Replace;
      useText.Checked = settings.Mode == SearchMode.Text;
      useRegex.Checked = settings.Mode == SearchMode.Regex;
      dirUp.Checked = settings.Direction == SearchDirection.Up;
      dirDown.Checked = settings.Direction == SearchDirection.Down;
      matchWord.Checked = settings.MatchWord;
      // Match Case is checked only for ordinal comparison; any other comparison rule unchecks it.
      matchCase.Checked = settings.ComparisonRules == System.StringComparison.Ordinal;
      replaceAll.Checked = replaceEveryMatch;
    }

    private void replaceAll_CheckedChanged(object sender, EventArgs e)
    {
      m_state.ReplaceEveryMatch = replaceAll.Checked;
      // Direction choices are disabled while Replace All is on and enabled again when it is off.
      dirUp.Enabled = dirDown.Enabled = !replaceAll.Checked;
    }

    private void replaceText_HelpRequested(object sender, HelpEventArgs hlpevent)
    {
      if ((Control.ModifierKeys & Keys.Shift) != 0)
      {
        try
        {
          using (System.Diagnostics.Process.Start("http://msdn.microsoft.com/en-us/library/ewy2t5e0.aspx"))
          {
          }
        }
        catch
        { }

        hlpevent.Handled = true;
      }
    }

    private void replaceLabel_Click(object sender, EventArgs e)
    {
      replaceText.Select();
    }

    private void findLabel_Click(object sender, EventArgs e)
    {
      findText.Select();
    }

    private void dirUp_CheckedChanged(object sender, EventArgs e)
    {
      m_state.HighlightInvalidate();
    }

  	private void dirDown_CheckedChanged(object sender, EventArgs e)
    {
  		m_state.HighlightInvalidate();
    }

    private void multiline_CheckedChanged(object sender, EventArgs e)
    {
        // Resizing needs a hosting Form; without one the text boxes keep their current mode.
        Form form = this.TopLevelControl as Form;
        if (form != null)
        {
            if (this.multiline.Checked)
            {
                form.Height += 40;
                this.findText.Multiline = this.replaceText.Multiline = true;
                this.findText.AcceptsReturn = this.replaceText.AcceptsReturn = true;
                this.findText.AcceptsTab = this.replaceText.AcceptsTab = true;
                this.findText.ScrollBars = this.replaceText.ScrollBars = ScrollBars.Vertical;
            }
            else
            {
                // Leaving multiline mode shrinks the form by the same 40 pixels it grew, then cuts
                // each box to its first line, so "a\r\nb" becomes "a".
                form.Height -= 40;
                this.findText.Multiline = this.replaceText.Multiline = false;
                this.findText.AcceptsReturn = this.replaceText.AcceptsReturn = false;
                this.findText.AcceptsTab = this.replaceText.AcceptsTab = false;
                this.findText.ScrollBars = this.replaceText.ScrollBars = ScrollBars.None;
                if (this.findText.Text != null)
                {
                    this.findText.Text = this.findText.Text.Split(new string[]
                    {
                        "\r\n",
                        "\r",
                        "\n"
                    }, StringSplitOptions.None)[0];
                }
                if (this.replaceText.Text != null)
                {
                    this.replaceText.Text = this.replaceText.Text.Split(new string[]
                    {
                        "\r\n",
                        "\r",
                        "\n"
                    }, StringSplitOptions.None)[0];
                }
            }
        }
    }

    private void replaceText_TextChanged(object sender, EventArgs e)
    {
        m_state.UpdateReplaceString(replaceText.Text);
    }

    private void findText_KeyDown(object sender, KeyEventArgs e)
    {
        // In single-line mode Enter runs Find; suppressing the key press stops the character from
        // reaching the box. In multiline mode Enter falls through and inserts a line break because
        // AcceptsReturn is on.
        if (e.KeyValue == (int)ConsoleKey.Enter && !multiline.Checked)
        {
            findButton.PerformClick();
            e.Handled = true;
            e.SuppressKeyPress = true;
        }
    }
  }
}
