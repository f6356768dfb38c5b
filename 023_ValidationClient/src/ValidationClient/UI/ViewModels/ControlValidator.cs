using System;
using Eto.Forms;

namespace ValidationClient.UI.ViewModels
{
	// Since Eto doesn't have IsValid properties, this is a quick way to add validators to your views
	internal class ControlValidator
	{
		public Control Target { get; set; }
		public Func<bool> Validate { get; set; }
		public Action Valid { get; set; }
		public Action Invalid { get; set; }

		/// <summary>
		/// Reading this property runs the validator and fires Valid or Invalid each time; a missing
		/// Validate counts as valid.
		/// </summary>
		public bool IsValid
		{
			get
			{
				if (Validate == null || Validate())
				{
					if (Valid != null)
						Valid();
					return true;
				}
				if (Invalid != null)
					Invalid();
				return false;
			}
		}
	}
}
