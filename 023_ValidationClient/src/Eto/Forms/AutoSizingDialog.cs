/*
 * Sizes the dialog's window to fit its content until the user resizes it. Content and ClientSize
 * go to an inner panel inside a scrollable that does not stretch it, and each change in the
 * panel's size after loading is copied to the window's client size. After the window has been
 * shown, a resize of a resizable window that the code did not cause switches the scrollable to
 * stretch its content and stops the auto-sizing for good.
 */
using System;
using Eto.Drawing;

namespace Eto.Forms
{
	public class AutoSizingDialog<T> : Dialog<T>
	{
		Panel contentPanel;
		Scrollable scrollable;
		/// <summary>
		/// Set just before the code resizes the window, so OnSizeChanged does not count that resize
		/// as the user's; OnSizeChanged clears it after every size change.
		/// </summary>
		bool isResizing;
		bool hasCustomSize;
		bool hasShown;
		Size? lastContentSize;

		public AutoSizingDialog()
		{
			contentPanel = new Panel();
			contentPanel.SizeChanged += contentPanel_SizeChanged;
			scrollable = new Scrollable
			{
				Border = BorderType.None,
				ExpandContentWidth = false,
				ExpandContentHeight = false,
				Content = contentPanel
			};
			base.Content = scrollable;
		}

		public new Size ClientSize
		{
			get { return contentPanel.Size; }
			set { contentPanel.Size = value; }
		}

		public new Control Content
		{
			get { return contentPanel.Content; }
			set { contentPanel.Content = value; }
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			hasShown = true;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// once shown, a resize by the user keeps the user's size
			if (hasShown && !isResizing && Resizable)
			{
				hasCustomSize = true;
				scrollable.ExpandContentWidth = true;
				scrollable.ExpandContentHeight = true;
			}
			isResizing = false;
		}

		void contentPanel_SizeChanged(object sender, EventArgs e)
		{
			if (!Loaded || hasCustomSize)
				return;

			var contentSize = scrollable.Content.Size;
			if (contentSize != lastContentSize)
			{
				// The flag must be set before assigning ClientSize, because that assignment raises
				// OnSizeChanged.
				isResizing = true;
				base.ClientSize = contentSize;
				lastContentSize = contentSize;
			}
		}
	}
}
