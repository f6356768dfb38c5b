/*
 * Holds one find/replace request: the pattern, search mode, direction, whole-word flag, comparison
 * rules and replacement text, whose properties are only set by the constructor. Each With...
 * method returns this same instance when nothing would change, or else a new instance, so callers
 * must keep the returned value. GetRegex turns the settings into a pattern string plus
 * RegexOptions and obtains the Regex from RegexCache. IsRegexAvoidable tells callers when a plain
 * string search gives the same hits.
 */
using System;
using System.Text.RegularExpressions;

namespace FindReplace
{
  [Serializable]
  public class SearchSettings : IEquatable<SearchSettings>
  {
    /// <summary>
    /// Defaults to an empty pattern, text mode, downward search, no whole-word matching,
    /// case-sensitive (Ordinal) comparison and an empty replacement.
    /// </summary>
    internal SearchSettings() : this(string.Empty, SearchMode.Text, SearchDirection.Down, false,
      true, string.Empty) { }

    /// <summary>
    /// Maps the matchCase flag to Ordinal or OrdinalIgnoreCase through CasingToComparison.
    /// </summary>
    public SearchSettings(string pattern, SearchMode mode, SearchDirection dir, bool matchWord,
      bool matchCase, string replace) : this(pattern, mode, dir, matchWord,
      CasingToComparison(matchCase), replace) { }

    internal SearchSettings(string pattern, SearchMode mode, SearchDirection dir, bool matchWord,
      StringComparison comparison, string replace)
    {
      if (pattern == null) { throw new ArgumentNullException("pattern"); }
      // Enum.IsDefined rejects integers cast to these enums that name no member.
      if (!Enum.IsDefined(typeof(SearchMode), mode)) { throw new ArgumentOutOfRangeException("mode"); }
      if (!Enum.IsDefined(typeof(SearchDirection), dir)) { throw new ArgumentOutOfRangeException("dir"); }
      if (!Enum.IsDefined(typeof(StringComparison), comparison)) { throw new ArgumentOutOfRangeException("comparison"); }
      if (replace == null) { throw new ArgumentNullException("replace"); }

      Pattern = pattern;
      Mode = mode;
      Direction = dir;
      MatchWord = matchWord;
      ComparisonRules = comparison;
      Replace = replace;
    }

    public string Pattern { get; private set; }
    public SearchMode Mode { get; private set; }
    public SearchDirection Direction { get; private set; }
    public bool MatchWord { get; private set; }
    public StringComparison ComparisonRules { get; private set; }
    public string Replace { get; private set; }
    #region Helper methods
    /// <summary>
    /// The MatchCase property of SearchProvider reads this mapping back, treating Ordinal as
    /// case-sensitive.
    /// </summary>
    private static StringComparison CasingToComparison(bool matchCase)
    {
      return matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
    }

    public bool IsPatternEmpty
    { get { return string.IsNullOrEmpty(Pattern); } }

    public SearchSettings WithNewTextualPattern(string text)
    { return this.WithNewDirectionAndTexualPattern(this.Direction, text); }

    public SearchSettings WithNewReplacePattern(string value)
    {
      return new SearchSettings(this.Pattern, this.Mode, this.Direction,
        this.MatchWord, this.ComparisonRules, value);
    }

    public SearchSettings WithNewCaseMatching(bool match)
    {
      // Returns this when the current case sensitivity already equals match; otherwise the public
      // constructor converts the flag.
      if ((this.ComparisonRules == StringComparison.Ordinal) == match) { return this; }

      return new SearchSettings(this.Pattern, this.Mode, this.Direction,
        this.MatchWord, match, this.Replace);
    }

    public SearchSettings WithNewDirectionAndTexualPattern(SearchDirection dir, string text)
    {
      // In Regex mode the literal text is escaped first, so a selected "a.b" becomes "a\.b" and
      // matches only itself; the escaped form is what gets compared with Pattern.
      if (this.Mode == SearchMode.Regex)
      { text = Regex.Escape(text); }

      if (this.Direction == dir && text == this.Pattern) { return this; }

      return new SearchSettings(text, this.Mode, dir, this.MatchWord,
        this.ComparisonRules, this.Replace);
    }

    public SearchSettings WithNewDirection(SearchDirection dir)
    {
      if (this.Direction == dir) { return this; }

      return new SearchSettings(this.Pattern, this.Mode, dir, this.MatchWord,
        this.ComparisonRules, this.Replace);
    }
    #endregion
    #region Regex accesses
    /// <summary>
    /// An invalid Regex-mode pattern makes RegexCache throw UnrecognizableRegexException.
    /// </summary>
    internal Regex GetRegex()
    {
      string pattern = this.MakeRegexString();
      var options = RegexOptionsFromComparison(this.ComparisonRules, this.Direction);

      return RegexCache.InstantiateOrGetRegex(pattern, options);
    }

    private string MakeRegexString()
    {
      var text = this.Pattern;

      switch (this.Mode)
      {
        case SearchMode.Text:
          // Text mode escapes metacharacters. MatchWord wraps the result in \b anchors, so "foo"
          // becomes \bfoo\b, which matches "foo bar" but not "foobar".
          text = Regex.Escape(text);

          if (this.MatchWord)
          { text = string.Format(@"\b{0}\b", text); }

          break;
        case SearchMode.Regex:
          break;
      }

      return text;
    }

    private static RegexOptions RegexOptionsFromComparison(StringComparison comp, SearchDirection dir)
    {
      // Multiline lets ^ and $ match at each line break. RightToLeft for Up makes a match within a
      // range return the last hit, which is the one nearest before the caret. The options are part
      // of the cache key, so Up and Down searches get separate cached instances.
      var ro = RegexOptions.Multiline | RegexOptions.CultureInvariant;
      if (comp == StringComparison.OrdinalIgnoreCase)
      { ro |= RegexOptions.IgnoreCase; }
      if (dir == SearchDirection.Up)
      { ro |= RegexOptions.RightToLeft; }
      return ro;
    }

    internal string GetReplacementStringForRegex()
    {
      // Text mode doubles each '$', so "$1" typed as replacement text is inserted literally, while
      // Regex mode keeps it as a group reference.
      return (this.Mode == SearchMode.Regex)
        ? this.Replace
        : StringUtils.LiteralToReplacementString(this.Replace);
    }

    public bool IsRegexAvoidable
    {
      get
      {
        // Without whole-word matching, text mode can be searched with String.IndexOf under
        // ComparisonRules and finds the same spans as the escaped regex.
        return !this.MatchWord && this.Mode == SearchMode.Text;
      }
    }
    #endregion
    #region Overloaded Operators
    public override bool Equals(object obj)
    {
      return (obj is SearchSettings) ? this.Equals((SearchSettings)obj) : false;
    }

    public override int GetHashCode()
    {
      // Hashes only Pattern and Mode, a subset of the fields Equals compares, so equal instances
      // still hash alike.
      return Pattern.GetHashCode() ^ (int)Mode;
    }

    public bool Equals(SearchSettings other)
    {
      return (this.ComparisonRules == other.ComparisonRules && this.Direction == other.Direction &&
              this.MatchWord == other.MatchWord && this.Mode == other.Mode && this.Pattern == other.Pattern &&
              this.Replace == other.Replace);
    }
    #endregion
  }
}
