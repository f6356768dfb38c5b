/*
 * Supplies the profession choices for the registration form as localized names with integer Ids;
 * Registration.ProfessionId holds the chosen Id.
 */
using System.Collections.Generic;
using Rhino.UI;

namespace EtoUI.Model
{
  public class Profession
  {
    public string Name { get; set; }
    public int Id { get; set; }

    public static IEnumerable<Profession> GetProfessions()
    {
      // The placeholder leaves Id at its default 0, the same value ProfessionId keeps when nothing
      // valid is stored, so an unset profession maps to this entry.
      yield return new Profession() { Name = Localization.LocalizeString("- Choose One -", 19)};
      // Real choices use Ids 1 to 8 in list order.
      yield return new Profession() { Name = Localization.LocalizeString("Commercial", 64), Id = 1};
      yield return new Profession() { Name = Localization.LocalizeString("Educator", 65), Id = 2 };
      yield return new Profession() { Name = Localization.LocalizeString("Student", 66), Id = 3 };
      yield return new Profession() { Name = Localization.LocalizeString("Reseller", 67), Id = 4 };
      yield return new Profession() { Name = Localization.LocalizeString("Software Developer", 68), Id = 5 };
      yield return new Profession() { Name = Localization.LocalizeString("Hobbyist", 69), Id = 6 };
      yield return new Profession() { Name = Localization.LocalizeString("Government/Military", 70), Id = 7 };
      yield return new Profession() { Name = Localization.LocalizeString("Other", 71), Id = 8 };
    }
  }
}
