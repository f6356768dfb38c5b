using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.UI.Views
{
	/// <summary>
	/// Table layout that builds label/textbox rows and checks required fields through registered
	/// validators.
	/// </summary>
	class ValidatingTableLayout : TableLayout
	{
		readonly List<ControlValidator> validators = new List<ControlValidator>();
		/// <summary>
		/// Background shown on a required textbox left empty; ValidColor restores it.
		/// </summary>
		static Color InvalidColor = Color.FromArgb(0xFF, 0x80, 0x80, 0xFF);
		static Color ValidColor = Colors.White;


		/// <summary>
		/// Creates a standard Rhino textbox
		/// </summary>
		/// <param name="getValue">Gets the value from the view model</param>
		/// <param name="setValue">Sets the value on the view model</param>
		/// <param name="required">Function defining whether the value is required. Returns if the value is valid.</param>
		/// <returns>Instance of a rhino UI textbox</returns>
		internal TextBox TextBox(Func<BaseValidationStep, String> getValue, Action<BaseValidationStep, String> setValue, Func<bool> required = null)
		{
			var textBox = new TextBox();
			textBox.TextBinding.BindDataContext(getValue, setValue);

      // Without a required function the textbox is never checked.
      if (required != null)
			{
        validators.Add(new ControlValidator
				{
					Target = textBox,
					Validate = () => !textBox.Visible || !required() || !string.IsNullOrWhiteSpace(textBox.Text),
					Valid = () => textBox.BackgroundColor = ValidColor,
					Invalid = () => textBox.BackgroundColor = InvalidColor
				});
			}

			return textBox;
		}
		
		/// <summary>
		/// Default style row - needed for line positioning
		/// </summary>
		internal TableRow AddTextRow(string label, Func<BaseValidationStep, string> getValue, Action<BaseValidationStep, string> setValue, Func<bool> required = null)
		{
			return AddRow(label, TextBox(getValue, setValue, required));
		}

		/// <summary>
		/// Default style row - needed for line positioning
		/// </summary>
		internal TableRow AddTextRow(Label label, Func<BaseValidationStep, string> getValue, Action<BaseValidationStep, string> setValue, Func<bool> required = null)
		{
			return AddRow(label, TextBox(getValue, setValue, required));
		}

		/// <summary>
		/// Adds the controls to the table with the style for a label
		/// </summary>
		/// <param name="label">label control, for accessibility</param>
		/// <param name="control">Control</param>
		internal TableRow AddRow(Label label, Control control)
		{
			// The label cell does not scale and the control cell does, so the textbox takes the
			// spare width.
			var row = new TableRow(new TableCell(label, false), new TableCell(control, true));
			Rows.Add(row);
			return row;
		}

		internal TableRow AddRow(string label, Control control)
		{
			// Plain strings get the "heading justified" style so every label row looks the same.
			var labelControl = new Label
			{
				Text = label,
				Style = "heading justified"
			};
			return AddRow(labelControl, control);
		}

		internal void AddValidator(ControlValidator validator)
		{
			validators.Add(validator);
		}
		
		internal bool Validate()
		{
			var isValid = true;
			// Runs every validator, not only up to the first failure, so each one can apply its
			// own state; focus goes only to the first invalid target.
			foreach (var validator in validators)
			{
				var valid = validator.IsValid;
				// isValid is still true only until the first failure, so this is true once at
				// most.
				if (!valid && isValid) // first invalid
					validator.Target.Focus();

				isValid &= valid;
			}

			// One warning covers all failures; an empty validator list returns true with no
			// message.
			if (!isValid)
				MessageBox.Show(this, Localization.LocalizeString("One or more required fields are missing.", 63), MessageBoxType.Warning);
			return isValid;
		}
	}
}
