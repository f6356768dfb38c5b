/*
 * Lets the user choose between automatic Zoo server detection and a typed host name or IP address.
 * Both controls bind to UiModel through a BaseValidationStep data context. Typing in the address
 * box or giving it focus switches the detection method to Manual, so entering an address counts as
 * the manual choice.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidationClient.Views;

namespace ValidationClient.UI.Views
{
  /// <summary>Step for the user to set the Zoo server.</summary>
  class SetZooServerView : Panel
  {
    private readonly SetZooServer m_step;
    /// <summary>
    /// Passed to LocalizeString so the option texts are localized for this assembly.
    /// </summary>
    private readonly Assembly m_asm = typeof(SetZooServerView).Assembly;

    public SetZooServerView(SetZooServer step)
    {
      m_step = step;

      var layout = new StackLayout
      {
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Spacing = 10
      };

      // Shows one radio button per ZooDetectionMethod value, with each label coming from
      // GetZooServerDetectionText.
      var detectionList = new EnumRadioButtonList<ZooDetectionMethod>
      {
        Orientation = Orientation.Vertical,
        GetText = GetZooServerDetectionText
      };
      detectionList.SelectedValueBinding.BindDataContext<BaseValidationStep>(baseValidationStep => baseValidationStep.UiModel.ZooDetectionMethod);

      var zooAddress = new TextBox();
      // Delegate does not seem to work, complains about C++ reflected wrapper and no binder was registered
      zooAddress.TextBinding.BindDataContext<BaseValidationStep>(baseValidationStep => baseValidationStep.UiModel.ZooServerName);
      zooAddress.TextChanged += ZooServerAddress_TextChanged;
      // Focus alone switches to Manual, even before any text changes.
      zooAddress.GotFocus += (sender, args) =>
      {
        m_step.UiModel.ZooDetectionMethod = ZooDetectionMethod.Manual;
      };

      layout.Items.Add(detectionList);
      layout.Items.Add(zooAddress);
      Content = layout;
    }


    private void ZooServerAddress_TextChanged(object sender, EventArgs e)
    {
      m_step.UiModel.ZooDetectionMethod = ZooDetectionMethod.Manual;
    }

    private string GetZooServerDetectionText(ZooDetectionMethod zooDetection)
    {
      switch (zooDetection)
      {
        case ZooDetectionMethod.Automatic:
          return Localization.LocalizeString("Detect Zoo server automatically", m_asm, 471);
        case ZooDetectionMethod.Manual:
          return Localization.LocalizeString("Use the Zoo server with the following hostname or IP address:", m_asm, 472);
        // Any value other than Automatic or Manual throws, so a new enum member needs its own text
        // here before the list can show it.
        default:
          throw new ArgumentException($"Unexpected ZooDetectionMethod enum value: {zooDetection}");
      }
    }
  }
}
