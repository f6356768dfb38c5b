/*
 * First wizard step, whose text depends on whether the license still needs online validation. If
 * it does, the step shows the days left before the deadline, measured against NTP time, and sets
 * the Next text. GetNextStep leads to EnterEmail. Otherwise the step reports the license as
 * already validated.
 */
using System;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;

namespace ValidationClient.UI.ViewModels
{
	internal class Welcome : BaseValidationStep
	{
		public Welcome(LicenseUiModel uiModel) : base(uiModel)
		{
			Title = Localization.LocalizeString("Welcome to License Validation", 22);
			if (uiModel.License.Data.RequiresOnlineValidation)
			{
                var remainingDays = (uiModel.License.Data.OnlineValidationRequiredBefore - ZooCommon.Time.NtpDateTimeNow()).TotalDays;
                // Negative values clamp to 0 and fractions are dropped: 2.7 days shows 2, while
                // 0.5 days or a past deadline shows the expired text.
                var daysLeft = (int)Math.Max(remainingDays, 0);
				Text = daysLeft == 0
					? string.Format(Localization.LocalizeString("Your license validation grace period has expired.\r\n\r\n{0} requires a valid license to run.", 23), UiModel.License.Product)
					: string.Format(Localization.LocalizeString("You have {0} days to validate your license.\r\n\r\n{1} requires a valid license to run.", 24), daysLeft, UiModel.License.Product);
				NextButtonText = DefaultNextButtonText;
			}
			else
			{
			    Text = Localization.LocalizeString("Your license is already validated.", 431);
			}
		}

		public override Control GetHelpContent()
		{
			return null;
		}

		public override void OnShown()
		{
			base.OnShown();
		}

		public override BaseValidationStep GetNextStep()
		{
			return new EnterEmail(UiModel);
		}
	}
}
