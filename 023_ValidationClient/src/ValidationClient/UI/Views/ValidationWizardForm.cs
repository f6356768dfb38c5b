/*
 * Wizard dialog that shows one validation step at a time and keeps earlier steps on a stack so the
 * user can go back. The current step is the dialog's DataContext. Bindings read the step's title,
 * help content, main content, and button texts and visibility from it, so changing DataContext
 * redraws the page. The form registers itself as the UI model's controller, which lets steps call
 * Push, Pop and Hide. Closing while validation is still required may show a warning or be
 * cancelled, depending on the current step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.UI.Views
{
	class ValidationWizardForm : Dialog, IValidationWizardController
	{
		readonly Stack<BaseValidationStep> steps = new Stack<BaseValidationStep>();
		public Button NextButton { get; private set; }
		public LicenseUiModel UiModel { get; private set; }
		public Control MainContent { get; private set; }

		public ValidationWizardForm(LicenseUiModel uiModel)
		{
			UiModel = uiModel;
			Title = Localization.LocalizeString("Licensing", 429);
			Icon = Eto.Drawing.Icon.FromResource("ValidationClient.wizard.ico");
			ClientSize = new Eto.Drawing.Size(380, 450);
			MinimumSize = ClientSize;
			Resizable = true;
			Minimizable = false;
			Maximizable = false;
			Topmost = true;
			BackgroundColor = Eto.Drawing.Colors.White;

			Menu = new MenuBar();

			var helpContent = new Panel();
			helpContent.BindDataContext(
				new DelegateBinding<Panel, Control>(null, (c, val) => c.Content = val),
				new DelegateBinding<BaseValidationStep, Control>(step => step.GetHelpContent()),
				DualBindingMode.TwoWay);
			

			// lastStep remembers which step's content is showing, so rebinding the same step does
			// not rebuild its content or call OnShown again. A different step, including one
			// restored by Pop, gets GetMainContent and OnShown afresh.
			BaseValidationStep lastStep = null;
			var mainContent = new Panel();
			mainContent.BindDataContext(
				new DelegateBinding<Panel, BaseValidationStep>(null, (c, step) =>
				{
					if (step != null && step != lastStep)
					{
						c.Content = MainContent = step.GetMainContent();
						step.OnShown();
					}
					lastStep = step;
				}),
				new DelegateBinding<BaseValidationStep, BaseValidationStep>(step => step),
				DualBindingMode.TwoWay);

			var titleText = new Label
			{
				Font = Eto.Drawing.SystemFonts.Bold(18),
				TextAlignment = TextAlignment.Center
			};
			titleText.BindDataContext(l => l.Text, (BaseValidationStep step) => step.Title, DualBindingMode.TwoWay);

			var backButton = new Button();
			// Back is visible only when the step allows it and the stack holds an earlier step, so
			// the Back button never pops an empty stack.
			backButton.BindDataContext(
				new DelegateBinding<Button, bool>(null, (c, val) => c.Visible = val),
				new DelegateBinding<BaseValidationStep, bool>(step => step.CanGoBack && steps.Count > 0),
				DualBindingMode.TwoWay);
			backButton.BindDataContext(b => b.Text, (BaseValidationStep step) => step.BackButtonText, DualBindingMode.TwoWay);
			backButton.Click += BackClicked;

			var nextButton = NextButton = new Button();
			nextButton.BindDataContext(b => b.Visible, (BaseValidationStep step) => step.CanGoNext, DualBindingMode.TwoWay);
			nextButton.BindDataContext(b => b.Text, (BaseValidationStep step) => step.NextButtonText, DualBindingMode.TwoWay);
			nextButton.Click += NextClicked;

			// A placeholder at least 100 pixels wide, shown when the step has no Next button, so
			// the button columns keep their width.
			var defaultButton = new Panel
			{
				MinimumSize = new Eto.Drawing.Size(100, 0)
			};
			defaultButton.BindDataContext(
				new DelegateBinding<Panel, bool>(null, (c, val) => c.Visible = val),
				new DelegateBinding<BaseValidationStep, bool>(step => !step.CanGoNext),
				DualBindingMode.TwoWay);

			var mainContentOnly = new TableLayout(titleText, mainContent)
			{
				Padding = new Eto.Drawing.Padding(20, 10, 20, 0),
				Spacing = new Eto.Drawing.Size(0, 5),
			};

			var buttonArea = new TableLayout
			{
				Spacing = new Eto.Drawing.Size(5, 0),
				Padding = new Eto.Drawing.Padding(10),
				Rows =
				{
					new TableRow(
						helpContent, null, // work-around for an Eto layout problem
						new TableLayout(backButton, defaultButton),
						new TableLayout(nextButton, defaultButton)
						)
				}
			};

			Content = new TableLayout(new TableRow(mainContentOnly) { ScaleHeight = true }, buttonArea);
			DefaultButton = nextButton;

			// The controller is registered before the first Push, so the initial step can already
			// call back into the form.
			uiModel.Controller = this;
			Push(uiModel.GetInitialStep());
		}

		void BackClicked(object sender, EventArgs e)
		{
			// The wizard moves back only if the current step's OnBackButtonClicked returns true.
			// The previous step is then restored from the stack.
			var step = DataContext as BaseValidationStep;
			if (step != null)
			if (step.OnBackButtonClicked())
				Pop();
		}

		void NextClicked(object sender, EventArgs e)
		{
			var step = DataContext as BaseValidationStep;
			if (step != null)
				if (step.OnNextButtonClicked())
				{
					// A step may return null here, and the wizard then stays on the current step.
					var nextStep = step.GetNextStep();
					if (nextStep != null)
									Push(nextStep);
				}
		}

		public void Pop()
		{
			DataContext = steps.Pop();
		}

		public void Hide()
		{
			Visible = false;
		}

		public void Push(BaseValidationStep step)
		{
			if (step == null)
				throw new ArgumentNullException("step");

			// The swap runs through Application.Instance.Invoke. The current step is pushed before
			// it is replaced, so Pop can return to it. The first Push finds no DataContext and
			// stacks nothing.
			Application.Instance.Invoke(() =>
				{
					var current = DataContext as BaseValidationStep;
					if (current != null)
						steps.Push(current);
					DataContext = step;
				});
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Validate only if the license isn't valid
			// either trial or we're in the grace period
			// AND we need to have validation code
			if (UiModel.License.Data.RequiresOnlineValidation && string.IsNullOrEmpty(UiModel.License.Data.ValidationCode))
			{
				// Steps that indicate that the user has not tried to validate.
				var uncompletedSteps = new List<Type>();
				uncompletedSteps.Add(typeof(Registration1));
				uncompletedSteps.Add(typeof(Registration2));
				uncompletedSteps.Add(typeof(Registration3));
				uncompletedSteps.Add(typeof(EnterValidationCode));
        uncompletedSteps.Add(typeof(ValidateManually));
        uncompletedSteps.Add(typeof(ServerNotFoundStep));
				uncompletedSteps.Add(typeof(ReadyToValidate));
				uncompletedSteps.Add(typeof(EnterEmail));
        uncompletedSteps.Add(typeof(EnterUpgradeKey));

				// Steps after the validation code generated
				// Don't force the user to back up and validate
				// because it's probably temporarily offline
				var validatedSteps = new List<Type>();
				validatedSteps.Add(typeof(ConnectToServer));
				validatedSteps.Add(typeof(ValidateWithServer));

				// Set when the current step is one that comes before any validation attempt.
				var showWarning = false;
				foreach (var step in uncompletedSteps)
				{
				  // we have done nothing
				  if (DataContext.GetType() == step)
				  {
				    showWarning = true;
				  }
				}
        // while connecting to the server, the window stays open
        if (DataContext.GetType() == typeof(ConnectToServer))
				{
				  // This loop is reached only on ConnectToServer, which matches, so closing is
				  // cancelled while that step is showing.
				  foreach (var step in validatedSteps)
				  {
				    if (DataContext.GetType() == step)
				    {
				      {
				        // the server is currently validating - do not show the dialog
				        e.Cancel = true;
				      }
				    }
				  }
				}

				if (showWarning)
				{
				  var warning = new ValidationIncompleteWarning(UiModel);
				  warning.ShowModal(this);
				  // "Validate Now", or dismissing the warning without a button, leaves Result at
				  // Ok and keeps the wizard open. "Ask me later" lets the close go ahead.
				  if (warning.Result == DialogResult.Ok)
				    e.Cancel = true;
				}
			}

			base.OnClosing(e);
		}
	}
}
