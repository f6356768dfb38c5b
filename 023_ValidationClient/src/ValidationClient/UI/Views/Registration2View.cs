/*
 * Builds the second registration step: a profession drop-down and a scrollable list of
 * area-of-interest check boxes, both filled from reg.DbContext. Neither control keeps its own
 * selection state. Each binds to a Registration2 data context and reads from and writes into its
 * Registration, so the panel works only once that data context is set on it or on an ancestor.
 */
using System.Linq.Expressions;
using Eto.Drawing;
using Eto.Forms;
using EtoUI.Model;
using ValidationClient.UI.ViewModels;
using Rhino.UI;

namespace ValidationClient.UI.Views
{
  /// <summary>Second license validation step view.</summary>
  class Registration2View : Panel
  {
    private readonly Registration2 reg;

    public Registration2View(Registration2 reg)
    {
      this.reg = reg;

      Content = new TableLayout
      {
        Rows =
        {
          new TableRow(new TableRow(new TableCell
          {
            Control = new Label
            {
              Text = Localization.LocalizeString("Profession", 444),
              Style = "heading",
              TextAlignment = TextAlignment.Left
            }
          }, new TableCell(ProfessionDropDown())))
        , new Label
          {
            Text = Localization.LocalizeString("Areas of Interest:", 445),
            TextAlignment = TextAlignment.Left
          }
          , new Scrollable
          {
            Content = AreasOfInterestCheckBoxes(),
            Border = BorderType.Bezel
          }
        }
      };

    }

    /// <summary>
    /// Makes one check box per discipline and tags it with the discipline id. The binding getter
    /// shows a box as checked when its id is in DisciplineIds. The setter passes that id to
    /// SetDiscipline, and an unchecked or null state counts as false.
    /// </summary>
    private Control AreasOfInterestCheckBoxes()
    {
      var results = new TableLayout {Padding = new Padding(15, 0, 0, 0)};
      foreach (var disc in reg.DbContext.Disciplines)
      {
        // Create a checkbox and save the discipline id so we can retrieve it when the
        // checkbox value is changed.
        var checkBox = new CheckBox
        {
          Text = disc.Name,
          Tag = disc.Id
        };
        // Bind the data context to the checkbox.

        checkBox.CheckedBinding.BindDataContext<Registration2>(r => r.Registration.DisciplineIds.Contains((int) checkBox.Tag),
          (r, val) => r.Registration.SetDiscipline((int) checkBox.Tag, val == true));
        results.Rows.Add(checkBox);
      }

      return results;
    }

    private Control ProfessionDropDown()
    {
      var dropDown = new DropDown
      {
        ItemTextBinding = new DelegateBinding<Profession, string>(r => r.Name),
        ItemKeyBinding = new DelegateBinding<Profession, string>(r => r.Id.ToString()),
        DataStore = reg.DbContext.Professions
      };
      // Drop-down keys are the ids as text, so the key goes back through int.Parse. For example,
      // picking the profession with Id 12 gives key "12" and sets ProfessionId to 12.
      dropDown.SelectedKeyBinding.BindDataContext<Registration2>(r => r.Registration.ProfessionId.ToString(),
        (r, val) => r.Registration.ProfessionId = int.Parse(val));
      return dropDown;
    }
  }
}
