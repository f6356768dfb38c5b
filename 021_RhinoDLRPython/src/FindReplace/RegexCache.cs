using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace FindReplace
{
  /// <summary>
  /// A simple cache for <c><see cref="Regex"/></c> instances that reattach to the same
  /// pattern and options.
  /// </summary>
  internal static class RegexCache
  {
    #region Caching members
    /// <summary>
    /// The minimum size of the cache. If <see cref="_regexCache"/> ever exceeds the size, the whole
    /// cache is dropped. By default, the limit is set to 16 cached regular expressions.
    /// </summary>   
    /// <value>
    /// The minumum size.
    /// </value>
    /// <exception cref="ArgumentOutOfRangeException">If <paramref name="value"/> is less than one.</exception>
    public static int MinumumSize {
      get { return m_minimum_size; }
      set
      {
        if (value < 1) { throw new ArgumentOutOfRangeException("value"); }
        m_minimum_size = value;   
      }
    }

    private static int m_minimum_size = 16;

    /// <summary>
    /// The internal cache which is a simple dictionary, dropped as a whole when it
    /// grows beyond <see cref="MinumumSize"/>.
    /// </summary>
    private static readonly Dictionary<RegexCharacteristics, Regex> _regexCache =
      new Dictionary<RegexCharacteristics, Regex>();

    public static Regex InstantiateOrGetRegex(string text, RegexOptions commonOpt)
    {
      var rc = new RegexCharacteristics(text, commonOpt);

      if (_regexCache.ContainsKey(rc)) { return _regexCache[rc]; }

      // Cache is cleared whole when it grows past the limit, so at most MinumumSize+1 entries are
      // held.
      if (_regexCache.Count > MinumumSize) { _regexCache.Clear(); }

      Regex re;
      try
      { re = new Regex(text, commonOpt); }
      catch (ArgumentException ae)
      { throw new UnrecognizableRegexException(ae); }

      _regexCache.Add(rc, re);

      return re;
    }
    #endregion
    #region internal struct RegexCharacteristics
    /// <summary>
    /// Characteristics of a regular expression instance, which are managed as a
    /// member of the internal dictionary that keeps track of generated regular
    /// expressions.
    /// </summary>
    private struct RegexCharacteristics
      : IEquatable<RegexCharacteristics>, IComparable<RegexCharacteristics>
    {
      private readonly string m_text;
      private readonly int m_options;

      public RegexCharacteristics(string text, RegexOptions options)
      {
        this.m_text = text;
        this.m_options = (int)options;
      }

      public override int GetHashCode()
      {
        return this.m_text.GetHashCode() ^ this.m_options;
      }

      public override bool Equals(object obj)
      {
        return (obj is RegexCharacteristics) ? this.Equals((RegexCharacteristics)obj) : false;
      }

      public bool Equals(RegexCharacteristics other)
      {
        return (this.m_text == other.m_text) && (this.m_options == other.m_options);
      }

      public int CompareTo(RegexCharacteristics other)
      {
        var compare = this.m_text.CompareTo(other.m_text);
        if (compare == 0) { compare = this.m_options.CompareTo(other.m_options); }
        return compare;
      }
    }
    #endregion
  }
}
