/*
 * Caches the fixed lookup lists for the registration form: each property builds its list from the
 * matching static generator on the first read and returns that same list afterwards.
 */
using System.Collections.Generic;
using System.Linq;

namespace EtoUI.Model
{
  public class DbContext
  {
    private List<Country> countries;
    private List<State> states;
    private List<Profession> professions;
    private List<Discipline> disciplines;
    private List<ExternalProduct> externalProducts;

    /// <summary>
    /// The ?? assignment runs the generator once per instance, so localization happens on the first
    /// read only.
    /// </summary>
    public IEnumerable<Country> Countries { get { return countries ?? (countries = Country.GetCountries().ToList()); } }
    public IEnumerable<State> States { get { return states ?? (states = State.GetStates().ToList()); } }
    public IEnumerable<Profession> Professions { get { return professions ?? (professions = Profession.GetProfessions().ToList()); } }
    public IEnumerable<Discipline> Disciplines { get { return disciplines ?? (disciplines = Discipline.GetDisciplines().ToList()); } }
    public IEnumerable<ExternalProduct> ExternalProducts { get { return externalProducts ?? (externalProducts = ExternalProduct.GetExternalProducts().ToList()); } }
  }
}
