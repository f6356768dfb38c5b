/*
 * Supplies the fixed list of disciplines a user can pick, each pairing a localized display name
 * with the integer Id that Registration stores and posts; DbContext reads it once and caches the
 * result.
 */
using System.Collections.Generic;
using Rhino.UI;

namespace EtoUI.Model
{
  /// <summary>
  /// Name is for display only; Id is the value kept in Registration.DisciplineIds, saved as a comma
  /// list and sent in the post data.
  /// </summary>
  public class Discipline
  {
    public string Name { get; set; }
    public int Id { get; set; }

    /// <summary>
    /// An iterator, so nothing is built or localized until the sequence is enumerated, and every
    /// enumeration creates fresh objects and calls the localization lookup again.
    /// </summary>
    public static IEnumerable<Discipline> GetDisciplines()
    {
      // Entries run in alphabetical order of the English names, not by Id; after translation the
      // displayed order may no longer be alphabetical.
      yield return new Discipline() { Name = Localization.LocalizeString("Aircraft/Aerospace", 74), Id=23};
      yield return new Discipline() { Name = Localization.LocalizeString("Architectural Design", 75), Id=12 };
      yield return new Discipline() { Name = Localization.LocalizeString("Art/Sculpture", 76), Id=22 };
      yield return new Discipline() { Name = Localization.LocalizeString("Automotive/Transportation Design", 77), Id=21 };
      yield return new Discipline() { Name = Localization.LocalizeString("CAM/Manufacturing", 78), Id=11 };
      yield return new Discipline() { Name = Localization.LocalizeString("Civil Engineering", 79), Id=24 };
      yield return new Discipline() { Name = Localization.LocalizeString("Dental", 80), Id=25 };
      yield return new Discipline() { Name = Localization.LocalizeString("Exhibit/Display Design", 81), Id=14 };
      yield return new Discipline() { Name = Localization.LocalizeString("FEA, CFD, Analysis", 82), Id=8 };
      yield return new Discipline() { Name = Localization.LocalizeString("Footwear Design", 83), Id=4 };
      // The 24 Ids cover 1 to 25 with 19 absent, so an Id is a lookup key, not a position in this
      // list.
      yield return new Discipline() { Name = Localization.LocalizeString("Furniture Design", 84), Id = 20 };
      yield return new Discipline() { Name = Localization.LocalizeString("Games Design", 85), Id=18 };
      yield return new Discipline() { Name = Localization.LocalizeString("Graphics/Web Design", 86), Id=17 };
      yield return new Discipline() { Name = Localization.LocalizeString("Industrial Design", 87), Id=1 };
      yield return new Discipline() { Name = Localization.LocalizeString("Jewelry Design", 88), Id=3 };
      yield return new Discipline() { Name = Localization.LocalizeString("Marine Design", 89), Id=2 };
      yield return new Discipline() { Name = Localization.LocalizeString("Mechanical Design", 90), Id=7 };
      yield return new Discipline() { Name = Localization.LocalizeString("Mold Design", 91), Id=9 };
      yield return new Discipline() { Name = Localization.LocalizeString("Multimedia", 92), Id=15 };
      yield return new Discipline() { Name = Localization.LocalizeString("Rapid Prototyping", 93), Id=5 };
      yield return new Discipline() { Name = Localization.LocalizeString("Rendering/Animation", 94), Id=16 };
      yield return new Discipline() { Name = Localization.LocalizeString("Reverse Engineering", 95), Id=6 };
      yield return new Discipline() { Name = Localization.LocalizeString("Theater/Set Design", 96), Id=13 };
      yield return new Discipline() { Name = Localization.LocalizeString("Tool and Die Design", 97), Id=10 };
    }
  }
}
