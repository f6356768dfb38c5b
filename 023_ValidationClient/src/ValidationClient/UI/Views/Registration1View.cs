/*
 * Lays out the registration form, whose fields read and write the view model's Registration record
 * and reshape themselves for the selected country. The constructor builds every row in a
 * ValidatingTableLayout, keeps references to the phonetic-name row, the zip2 layout and four
 * address labels, then calls UpdateContent once. After that, UpdateContent runs again each time
 * the country drop-down writes a new CountryId. It toggles those rows and relabels the address
 * fields from the country's ShowPhoneticName and ShowZip2 flags. Validate hands the whole check to
 * the table, which also holds the country validator.
 */
using Eto.Drawing;
using Eto.Forms;
using Newtonsoft.Json.Linq;
using Rhino.UI;
using System.Dynamic;
using System.Linq;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.UI.Views
{
  class Registration1View : Panel
  {
    // Local instance of the view model
    readonly Registration1 reg;

    // Only shown for countries that require a phonetic name
    TableRow phoneticName;
    // Holds the zip2 controls
    TableLayout zip2Row;
    // These rows change values depending on the country that is selected
    Label address1_label = new Label();
    Label address2_label = new Label();
    Label city_label = new Label();
    Label state_label = new Label();

    // Convenience for figuring out details about the selected country
    EtoUI.Model.Country SelectedCountry => reg.DbContext.Countries.FirstOrDefault(r => r.Id == reg.Registration.CountryId);

    // Error color
    static Color InvalidColor = Color.FromArgb(255, 128, 128, 255);
    static Color ValidColor = Colors.White;

    // Manage table of validatable controls
    ValidatingTableLayout m_table;

    /// <summary>
    /// These label texts are kept as fields so UpdateContent can swap them on each country change
    /// without localizing them again.
    /// </summary>
    static string str_address = Localization.LocalizeString("Address*:", 26);
    static string str_address1 = Localization.LocalizeString("Address 1:", 43);
    static string str_address2 = Localization.LocalizeString("Address 2:", 47);
    static string str_city = Localization.LocalizeString("City*:", 56);
    static string str_state = Localization.LocalizeString("State:", 438);
    static string str_municipality = Localization.LocalizeString("Municipality:", 439);
    static string str_prefecture = Localization.LocalizeString("Prefecture:", 440);
    static string str_phonetic_name = Localization.LocalizeString("Phonetic Name:", 449);

    public Registration1View(Registration1 reg)
    {
      this.reg = reg;

      address1_label.Style = "heading justified";
      address2_label.Style = "heading justified";
      city_label.Style = "heading justified";
      state_label.Style = "heading justified";

      // layout with all of the rows in it
      m_table = new ValidatingTableLayout
      {
        Padding = new Eto.Drawing.Padding(5),
        Spacing = new Size(5, 5),
      };

      var stackLayout = new StackLayout
      {
        Orientation = Orientation.Vertical,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Spacing = 10
      };
      stackLayout.Items.Add(m_table);
      stackLayout.Items.Add(Localization.LocalizeString("* Indicates required field", 7));

      // top level layout
      Content = new Scrollable
      {
        Border = BorderType.None,
        Content = stackLayout,
      };

      // The row is kept so UpdateContent can show its cells only for countries with
      // ShowPhoneticName.
      phoneticName = m_table.AddTextRow(
        str_phonetic_name,
        r => r.Registration.PhoneticName,
        (r, val) => r.Registration.PhoneticName = val);
      // The Name, Address, City and Phone rows pass a fourth delegate that always returns true,
      // matching their asterisked labels; Organization and Address 2 pass none.
      m_table.AddTextRow(
        Localization.LocalizeString("Name*:", 436),
        r => r.Registration.Name,
        (r, val) => r.Registration.Name = val,
        () => true);

      m_table.AddTextRow(
        Localization.LocalizeString("Organization:", 437),
        r => r.Registration.Organization,
        (r, val) => r.Registration.Organization = val);

      m_table.AddTextRow(
        address1_label,
        r => r.Registration.Address1,
        (r, val) => r.Registration.Address1 = val,
        () => true);

      m_table.AddTextRow(
        address2_label,
        r => r.Registration.Address2,
        (r, val) => r.Registration.Address2 = val);

      m_table.AddTextRow(
        city_label,
        r => r.Registration.City,
        (r, val) => r.Registration.City = val,
        () => true);

      // This is evaluated through SelectedCountry each time the table calls it. It is true only
      // when a country matches the current CountryId and that country has RequireState; with no
      // match it is false.
      m_table.AddTextRow(
        state_label,
        r => r.Registration.State,
        (r, val) => r.Registration.State = val,
        () => SelectedCountry != null && SelectedCountry.RequireState);

      // Both cells scale. The second is a nested layout holding the dash and the Zip2 box, so when
      // UpdateContent hides its controls, the dash disappears with the box.
      m_table.AddRow(
        Localization.LocalizeString("Zip/Postal Code:", 441),
        new TableRow(
          new TableCell(m_table.TextBox(
            r => r.Registration.Zip,
            (r, val) => r.Registration.Zip = val), true),
          new TableCell(zip2Row = new TableLayout(new TableRow(
            new Label { Text = "-" },
            m_table.TextBox(
              r => r.Registration.Zip2,
              (r, val) => r.Registration.Zip2 = val)
          ))
          {
            Spacing = new Size(5, 5),
            Padding = new Padding(5, 0, 0, 0),
          }, true)));

      // Country Row
      AddCountryRow();

      m_table.AddTextRow(
        Localization.LocalizeString("Phone*:", 442),
        r => r.Registration.Phone,
        (r, val) => r.Registration.Phone = val,
        () => true);

      // A null row added last acts as a spacer after the fields.
      m_table.Rows.Add(null);

      // This must run after phoneticName and zip2Row are assigned, because UpdateContent reads
      // both.
      UpdateContent();
    }

    void UpdateContent()
    {
      // The country is looked up once per call so every toggle below uses the same one. A
      // CountryId with no match gives null, which hides both the phonetic name and zip2 and
      // selects the plain address labels.
      var country = SelectedCountry;

      // Only show this for countries that require it in the DB.
      phoneticName.Cells.Select(r => r.Control).ToList().ForEach(r =>
        r.Visible = country != null && country.ShowPhoneticName);

      if (country != null && country.ShowPhoneticName)
      {
        address1_label.Text = str_address1;
        address2_label.Text = str_address2;
        city_label.Text = str_municipality;
        state_label.Text = str_prefecture;
      }
      else
      {
        address1_label.Text = str_address;
        // Without the phonetic layout the second address line has a blank label, so the two lines
        // read as one Address field.
        address2_label.Text = "";
        city_label.Text = str_city;
        state_label.Text = str_state;
      }

      // Only show the zip2 row for some countries.
      zip2Row.Rows.SelectMany(r => r.Cells).Select(r => r.Control).ToList().ForEach(r =>
        r.Visible = country != null && country.ShowZip2);
    }

    public bool Validate()
    {
      return m_table.Validate();
    }

    TableRow AddCountryRow()
    {
      var countryDropDown = new DropDown { Size = new Size(10, -1) };
      countryDropDown.ItemTextBinding = new DelegateBinding<EtoUI.Model.Country, string>(c => c.Name);
      countryDropDown.ItemKeyBinding = new DelegateBinding<EtoUI.Model.Country, string>(c => c.Id.ToString());
      countryDropDown.DataStore = reg.DbContext.Countries;
      // Keys are the country Id as text, so int.Parse turns the selection back into CountryId, and
      // every change reruns UpdateContent. For example, picking a country with Id 5 stores 5 and
      // then relabels the form for that country.
      countryDropDown.SelectedKeyBinding.BindDataContext<Registration1>(r => r.Registration.CountryId.ToString(), (r, val) =>
      {
        r.Registration.CountryId = int.Parse(val);
        UpdateContent();
      });
      m_table.AddValidator(new ControlValidator
      {
        Target = countryDropDown,
        Validate = () => countryDropDown.SelectedKey != "0",
        Valid = () => countryDropDown.BackgroundColor = ValidColor,
        Invalid = () => countryDropDown.BackgroundColor = InvalidColor
      });
      return m_table.AddRow(
        Localization.LocalizeString("Country*:", 448),
        countryDropDown);
    }
  }
}
