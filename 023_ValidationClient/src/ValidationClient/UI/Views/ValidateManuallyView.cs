/*
 * Builds the page for offline validation. It lists the steps to get a validation code on another
 * computer and shows what to enter there: the license key, the device name and a shortened device
 * ID. The values are read from the step's license data and from HostUtils once, when the view is
 * built, and are not refreshed afterwards.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime;
using Rhino.UI;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.UI.Views
{
  public class ValidateManuallyView : Panel
  {
    internal ValidateManuallyView(ValidateManually step)
    {
      // The default system font size is used for the bold monospaced font, so the three values sit
      // at the same size as the surrounding text.
      var controlHt = SystemFonts.Default().Size;

      // Make success monospace to minimize "oh the O's look like 0's"
      var monospacedFont = new Font("Consolas,monospace", controlHt, FontStyle.Bold);

      var licenseCodeLabel = new Label
      {
        Text = step.UiModel.License.Data.ProductLicense,
        TextAlignment = TextAlignment.Left,
        Font = monospacedFont
      };

      // Only the first eight characters of the device ID's string form are shown.
      var deviceIdLabel = new Label
      {
        Text = HostUtils.DeviceId.ToString().Substring(0 , 8),
        TextAlignment = TextAlignment.Left,
        Font = monospacedFont
      };

      var deviceNameLabel = new Label
      {
        Text = HostUtils.DeviceName,
        TextAlignment = TextAlignment.Left,
        Font = monospacedFont
      };

      // The small fixed-size empty panels act as vertical gaps. The nested layouts use 20 pixels
      // of left padding to indent the address and the value table under their numbered
      // instructions.
      Content = new StackLayout
      {
        Orientation = Orientation.Vertical,
        HorizontalContentAlignment = HorizontalAlignment.Left,
        Spacing = 5,
        Items =
        {
          Localization.LocalizeString("To get a validation code, follow these steps:", 18),
          // push the following lines down a bit
          new Panel { Size = new Size(10, 10) },
          new StackLayoutItem(Localization.LocalizeString("1. On a computer with Internet access, open:", 427), HorizontalAlignment.Left),
          new StackLayout
          {
            Orientation = Orientation.Vertical,
            HorizontalContentAlignment = HorizontalAlignment.Left,
            Padding = new Padding(20, 0, 0, 0),
            Items =
            {
              new Label
              {
                // This is plain Label text coloured blue, not a clickable link, so the user reads
                // the address and types it on the other computer.
                Text = "https://www.validation-portal.example/validate",
                TextColor = Colors.Blue
              }
            }
          },
          // push the following lines down a bit
          new Panel { Size = new Size(10, 10) },
          new StackLayoutItem(Localization.LocalizeString("2. Use this information to get a validation code:" , 428), HorizontalAlignment.Left),
          new TableLayout
          {
            Padding = new Padding(20, 0, 0, 0),
            Spacing = new Size(5, 5),
            Rows =
            {
              new TableRow("License Key:", licenseCodeLabel),
              new TableRow("Device Name:", deviceNameLabel),
              new TableRow("Device ID:", deviceIdLabel)
            }
          }
        }
      };
    }
  }
}
