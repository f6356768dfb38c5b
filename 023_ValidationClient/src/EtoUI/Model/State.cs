/*
 * Supplies a fixed list of region names with two-letter codes covering US states, the District of
 * Columbia, several US territories and Canadian provinces and territories. Unlike the other lookup
 * lists it has no integer Id, and Registration keeps its State field as a plain string; DbContext
 * enumerates this once and caches the result.
 */
using System.Collections.Generic;

namespace EtoUI.Model
{
  /// <summary>
  /// Code is the short form; Name is the English text, which is not passed through localization as
  /// the other lists' names are.
  /// </summary>
  public class State
  {
    public string Name { get; set; }
    public string Code { get; set; }

    /// <summary>
    /// An iterator: the 67 entries are created only when enumerated, and fresh objects are yielded
    /// on every pass.
    /// </summary>
    public static IEnumerable<State> GetStates()
    {
      // Entries are in alphabetical order by Name with spaces sorting first, so "New York"
      // precedes "Newfoundland" and "Virgin Islands" precedes "Virginia"; Canadian provinces such
      // as Alberta are interleaved with US states.
      yield return new State() { Name = "Alabama", Code = "AL" };
      yield return new State() { Name = "Alaska", Code = "AK" };
      yield return new State() { Name = "Alberta", Code = "AB" };
      yield return new State() { Name = "Arizona", Code = "AZ" };
      yield return new State() { Name = "Arkansas", Code = "AR" };
      yield return new State() { Name = "British Columbia", Code = "BC" };
      yield return new State() { Name = "California", Code = "CA" };
      yield return new State() { Name = "Colorado", Code = "CO" };
      yield return new State() { Name = "Connecticut", Code = "CT" };
      yield return new State() { Name = "Delaware", Code = "DE" };
      // Non-state regions such as this district and territories like Guam are listed as peers of
      // the states.
      yield return new State() { Name = "District of Columbia", Code = "DC" };
      yield return new State() { Name = "Florida", Code = "FL" };
      yield return new State() { Name = "Georgia", Code = "GA" };
      yield return new State() { Name = "Guam", Code = "GU" };
      yield return new State() { Name = "Hawaii", Code = "HI" };
      yield return new State() { Name = "Idaho", Code = "ID" };
      yield return new State() { Name = "Illinois", Code = "IL" };
      yield return new State() { Name = "Indiana", Code = "IN" };
      yield return new State() { Name = "Iowa", Code = "IA" };
      yield return new State() { Name = "Kansas", Code = "KS" };
      yield return new State() { Name = "Kentucky", Code = "KY" };
      // Labrador and Newfoundland are separate entries with codes LB and NF.
      yield return new State() { Name = "Labrador", Code = "LB" };
      yield return new State() { Name = "Louisiana", Code = "LA" };
      yield return new State() { Name = "Maine", Code = "ME" };
      yield return new State() { Name = "Manitoba", Code = "MB" };
      yield return new State() { Name = "Maryland", Code = "MD" };
      yield return new State() { Name = "Massachusetts", Code = "MA" };
      yield return new State() { Name = "Michigan", Code = "MI" };
      yield return new State() { Name = "Minnesota", Code = "MN" };
      yield return new State() { Name = "Mississippi", Code = "MS" };
      yield return new State() { Name = "Missouri", Code = "MO" };
      yield return new State() { Name = "Montana", Code = "MT" };
      yield return new State() { Name = "Nebraska", Code = "NE" };
      yield return new State() { Name = "Nevada", Code = "NV" };
      yield return new State() { Name = "New Brunswick", Code = "NB" };
      yield return new State() { Name = "New Hampshire", Code = "NH" };
      yield return new State() { Name = "New Jersey", Code = "NJ" };
      yield return new State() { Name = "New Mexico", Code = "NM" };
      yield return new State() { Name = "New York", Code = "NY" };
      yield return new State() { Name = "Newfoundland", Code = "NF" };
      yield return new State() { Name = "North Carolina", Code = "NC" };
      yield return new State() { Name = "North Dakota", Code = "ND" };
      // Codes are unique across all 67 entries, so Code can serve as a lookup key.
      yield return new State() { Name = "Northwest Territories", Code = "NT" };
      yield return new State() { Name = "Nova Scotia", Code = "NS" };
      yield return new State() { Name = "Ohio", Code = "OH" };
      yield return new State() { Name = "Oklahoma", Code = "OK" };
      yield return new State() { Name = "Ontario", Code = "ON" };
      yield return new State() { Name = "Oregon", Code = "OR" };
      yield return new State() { Name = "Pennsylvania", Code = "PA" };
      yield return new State() { Name = "Prince Edward Island", Code = "PE" };
      // Puerto Rico and the Virgin Islands are included alongside Guam, so the list is not limited
      // to states proper.
      yield return new State() { Name = "Puerto Rico", Code = "PR" };
      yield return new State() { Name = "Quebec", Code = "QC" };
      yield return new State() { Name = "Rhode Island", Code = "RI" };
      yield return new State() { Name = "Saskatchewan", Code = "SK" };
      yield return new State() { Name = "South Carolina", Code = "SC" };
      yield return new State() { Name = "South Dakota", Code = "SD" };
      yield return new State() { Name = "Tennessee", Code = "TN" };
      yield return new State() { Name = "Texas", Code = "TX" };
      yield return new State() { Name = "Utah", Code = "UT" };
      yield return new State() { Name = "Vermont", Code = "VT" };
      yield return new State() { Name = "Virgin Islands", Code = "VI" };
      yield return new State() { Name = "Virginia", Code = "VA" };
      yield return new State() { Name = "Washington", Code = "WA" };
      yield return new State() { Name = "West Virginia", Code = "WV" };
      yield return new State() { Name = "Wisconsin", Code = "WI" };
      yield return new State() { Name = "Wyoming", Code = "WY" };
      // The list ends here; no blank or placeholder entry exists, unlike Profession's "- Choose
      // One -".
      yield return new State() { Name = "Yukon Territory", Code = "YT" };

    }
  }
}
