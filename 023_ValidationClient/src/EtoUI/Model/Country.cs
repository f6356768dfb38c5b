using System.Collections.Generic;
using Rhino.UI;

namespace EtoUI.Model
{
  /// <summary>
  /// A country for the registration page, with the address fields it asks for. The chosen Id is saved and posted as
  /// "country"; Id 0 is the "choose one" placeholder.
  /// </summary>
  public class Country
  {
    public int Id { get; set; }
    public string Name { get; set; }
    public bool RequireState { get; set; }
    public bool ShowPhoneticName { get; set; }
    public bool ShowZip2 { get; set; }

    public static IEnumerable<Country> GetCountries()
    {
      yield return new Country() { Name = Localization.LocalizeString("- Choose One -", 19) };
      yield return new Country() { Id = 1, Name = "Canada", RequireState = true };
      yield return new Country() { Id = 2, Name = "France" };
      yield return new Country() { Id = 3, Name = "Germany" };
      yield return new Country() { Id = 4, Name = "Japan", ShowPhoneticName = true, ShowZip2 = true };
      yield return new Country() { Id = 5, Name = "Spain" };
      yield return new Country() { Id = 6, Name = "United Kingdom" };
      yield return new Country() { Id = 7, Name = "United States", RequireState = true };
      yield return new Country() { Id = 8, Name = "Other" };
    }
  }
}
