/*
 * Defines the common shape of a wizard step: title, text, button labels, sidebar image and an
 * optional help link, plus hooks the wizard calls when a step is shown or its buttons are clicked.
 * Each step reaches the shared license model, and through it the controller, registration and
 * database context, so every step in one wizard works on the same data.
 */
using Eto.Drawing;
using Eto.Forms;
using EtoUI.Model;
using ValidationClient.UI.Models;
using ValidationClient.Views;

namespace ValidationClient.UI.ViewModels
{
	internal abstract class BaseValidationStep
	{
		public static string DefaultNextButtonText = Rhino.UI.Localization.LocalizeString("Continue", 34);
		public static string DefaultBackButtonText = Rhino.UI.Localization.LocalizeString("Back", 37);

		public LicenseUiModel UiModel { get; set; }
		public DbContext DbContext { get { return UiModel.DbContext; } }
		public Registration Registration { get { return UiModel.Registration; } }
		public IValidationWizardController Controller { get { return UiModel.Controller; } }
		public string Title { get; set; }
		public string Text { get; set; }
		public string NextButtonText { get; set; }
		/// <summary>
		/// Next is offered only when a label is set, so a step hides it by leaving NextButtonText
		/// null or empty; CanGoBack follows the same rule for BackButtonText.
		/// </summary>
		public virtual bool CanGoNext { get { return !string.IsNullOrEmpty(NextButtonText); } }
		public string BackButtonText { get; set; }
		public virtual bool CanGoBack { get { return !string.IsNullOrEmpty(BackButtonText); } }
		public Image PanelSidebarImage { get; set; }
		public string LinkText { get; set; }

		protected BaseValidationStep(LicenseUiModel uiModel)
		{
			UiModel = uiModel;
		}

		public virtual bool OnNextButtonClicked()
		{
			// return true if wizard should continue with new current step
			return true;
		}

		public virtual bool OnBackButtonClicked()
		{
			// return true if wizard should continue with new current step
			return true;
		}

		public virtual void OnShown()
		{
			Util.Log("Panel {0} shown", GetType().FullName);
		}

		/// <summary>
		/// The default null means no step follows; subclasses return the step to advance to, or
		/// push one on the controller themselves.
		/// </summary>
		public virtual BaseValidationStep GetNextStep()
		{
			return null;
		}

		public virtual Control GetMainContent()
		{
			return new TableRow(new TableCell(new Label { Text = Text, TextAlignment = Eto.Forms.TextAlignment.Center }));
		}

		public virtual Control GetHelpContent()
		{
			if (!string.IsNullOrEmpty(LinkText))
			{
				var link = new WrappingLinkLabel { Text = LinkText };
				link.Click += (sender, e) => OnLinkClicked();
				return link;
			}
			return null;
		}

		public virtual void OnLinkClicked()
		{
		}
	}
}
