/*
 * Shows a modal Eto color picker for Rhino's dialog service and copies the chosen color back
 * through the ref parameter only when the user confirms with OK. While the dialog is open, each
 * color change is forwarded to the caller's callback, which is held in a field for the length of
 * the call. The two window-handle methods return null and IntPtr.Zero.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Display;
using Rhino.UI;
using static Rhino.UI.Dialogs;
using Color = Eto.Drawing.Color;

namespace RhinoMac
{
	/// <summary>
	/// Internal class only, provides implementations of various dialog services to RhinoWindows 
	/// </summary>
	class DialogServices : IDialogService
	{
		OnColorChangedEvent _colorCallback;

		public object WrapAsIWin32Window(IntPtr handle)
		{
			return null;
		}

		public IntPtr ObjectToWindowHandle(object value, bool useMainRhinoWindowWhenNull)
		{
			return IntPtr.Zero;
		}

		public bool ShowColorDialog(object parent, ref Color4f color, bool allowAlpha, OnColorChangedEvent colorCallback)
		{
			_colorCallback = colorCallback;
			using (var dialog = new Controls.ModalColorDialog
			{
				AllowAlpha = allowAlpha,
				Color = color.ToEto()
			})
			{
				dialog.ColorChanged += OnColorChanged;
				var result = dialog.ShowDialog(parent as Control);
				// The handler is detached and the field is cleared before returning, so a later
				// call starts without the previous callback.
				dialog.ColorChanged -= OnColorChanged;

				if (result == DialogResult.Ok)
				{
					color = ToColor4F(dialog.Color);
				}
				_colorCallback = null;
				return result == DialogResult.Ok;
			}
		}

		void OnColorChanged(object sender, EventArgs e)
		{
			var dialog = sender as Controls.ModalColorDialog;
			if (dialog != null)
			{
				_colorCallback?.Invoke(ToColor4F(dialog.Color));
			}
		}

		Color4f ToColor4F(Color color)
		{
			return new Color4f(color.R, color.G, color.B, color.A);
		}
	}
}
