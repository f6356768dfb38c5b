/*
 * Collects the email address twice and, once both entries match, stores it on the license and
 * saves the registration before moving on.
 */
using EtoUI.Model;
using ValidationClient.UI.Models;
using Eto.Forms;
using Eto.Drawing;

namespace ValidationClient.UI.ViewModels
{
	internal class EnterEmail : BaseValidationStep
	{
		public EnterEmail(LicenseUiModel uiModel, BaseValidationStep nextStep) : this(uiModel)
		{
			NextStep = nextStep;
		}

		public EnterEmail(LicenseUiModel uiModel) : base(uiModel)
		{
			Title = Rhino.UI.Localization.LocalizeString("Enter your email Address", 33);
			// The fields start blank unless the wizard was opened from Zoo, where the existing
			// address is kept.
			if (!uiModel.CalledFromZoo)
			{
				uiModel.Registration.EmailAddress = "";
				uiModel.Registration.ConfirmEmailAddress = "";
			}
			NextButtonText = DefaultNextButtonText;
		}

		public BaseValidationStep NextStep { get; set; }

		public override Control GetMainContent()
		{
			TextBox email = new TextBox();
			// The binding reads the data context as EnterEmail, so the hosting view must use this
			// step as its data context for the fields to fill and update the shared registration.
			email.TextBinding.BindDataContext<EnterEmail>(r => r.Registration.EmailAddress, (r, val) => r.Registration.EmailAddress = val);
			email.Focus();
			email.TextChanging += onEmailTextChanging;

			TextBox confirm = new TextBox();
			confirm.TextBinding.BindDataContext<EnterEmail>(r => r.Registration.ConfirmEmailAddress, (r, val) => r.Registration.ConfirmEmailAddress = val);
			confirm.TextChanging += onEmailTextChanging;

			var layout = new StackLayout {
				Spacing = 30,
				Orientation = Orientation.Vertical,
				HorizontalContentAlignment = HorizontalAlignment.Stretch,
				Items = { new Label { Text = UiModel.InitialErrorMessage } }

			};
			layout.Items.Add(new TableLayout
			{
				Padding = new Padding(40, 0),
				Rows =
				{
					new TableRow
					{
						Cells =
						{
							new TableCell(new Label { Text = Rhino.UI.Localization.LocalizeString("email:", 73), Style = "heading justified" }, false),
							new TableCell(email, true),
						}
					},
					new TableRow(new Panel { Size = new Size(10, 10) }),
					new TableRow
					{
						Cells =
						{
							new Label { Text = Rhino.UI.Localization.LocalizeString("Confirm email:", 98), Style = "heading justified" },
							confirm,
						}
					},
					null
				}
			});

			return layout;
		}

		void onEmailTextChanging(object sender, TextChangingEventArgs e)
		{
			// Eto passes the text about to be inserted, so single typed characters go through
			// while user pastes of two or more characters are refused, making the confirmation
			// field be typed out.
			if (e.FromUser && e.Text.Length > 1)
				e.Cancel = true;
		}

		public override bool OnNextButtonClicked()
		{
			string errorMsg;
			// On a mismatch or an empty address the message is shown and false keeps the wizard on
			// this page.
			if (!Registration.EmailAddressesMatchAndAreNotEmpty(out errorMsg))
			{
				MessageBox.Show(Application.Instance.MainForm, errorMsg);
				return false;
			}

			UiModel.License.Data.RegisteredEmail = UiModel.Registration.EmailAddress;
			UiModel.Registration.Save();
			return true;
		}

		public override BaseValidationStep GetNextStep()
		{
			// A step passed to the constructor takes precedence over the default of validating
			// with the server.
			if (NextStep != null)
			{
				return NextStep;
			}
			return new ValidateWithServer(UiModel);
		}
	}
}
