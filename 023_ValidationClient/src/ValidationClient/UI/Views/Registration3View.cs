/*
 * Builds the third registration step: a question, a hint, and a scrollable list with one check box
 * per external product from reg.DbContext. Each box binds to a Registration3 data context, so the
 * checked state lives in Registration.ProductIds and not in the controls.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Eto.Drawing;
using Eto.Forms;
using EtoUI.Model;
using Rhino.UI;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.UI.Views
{
  /// <summary>3rd license validation step view.</summary>
  class Registration3View : Panel
  {
    private readonly Registration3 reg;

    public Registration3View(Registration3 reg)
    {
      this.reg = reg;

      Content = new TableLayout
      {
        Rows =
        {
          new Label
          {
            Text = Localization.LocalizeString("What related software tools do you use?", 446),
            TextAlignment = TextAlignment.Left
          },
          new Label
          {
            Text = Localization.LocalizeString("Check all that apply:", 447),
            TextAlignment = TextAlignment.Left
          },
          new Scrollable
          {
            Content = RelatedTools(),
            Border = BorderType.Bezel
          }
        }
      };
    }

    private Control RelatedTools()
    {
      var results = new TableLayout {Padding = new Padding(15, 0, 0, 0)};
      foreach (var product in reg.DbContext.ExternalProducts)
      {
        var checkBox = new CheckBox
        {
          Text = product.Name,
          Tag = product.Id
        };

        // Tag carries the product id. A box shows as checked when that id is already in
        // ProductIds. Toggling it calls SetProduct with the id, and a null state is treated as
        // unchecked.
        checkBox.CheckedBinding.BindDataContext<Registration3>(r => r.Registration.ProductIds.Contains((int) checkBox.Tag),
          (r, val) => r.Registration.SetProduct((int) checkBox.Tag, val == true));
        results.Rows.Add(checkBox);
      }

      return results;
    }
  }
}
