/*
 * Wraps a WebKit WKWebView so that the Windows Forms Control in Host is told of focus changes,
 * resizes, layout passes and the first attachment to a windowed parent. No painting, mouse or drag
 * overrides exist here, so WKWebView handles those itself.
 */
using System;
using WebKit;

namespace System.Windows.Forms
{
	class WebViewHelper : WKWebView, IViewHelper
	{
		/// <summary>
		/// Makes the handle-created notice one-shot.
		/// </summary>
		bool handleCreated;

		public Control Host { get; set; }
		public AppKit.NSCursor Cursor { get; set; }

		public override bool AcceptsFirstResponder()
		{
			return Host.GetStyle (ControlStyles.Selectable) && Host.Visible;
		}

		public override bool BecomeFirstResponder()
		{
			var result = base.BecomeFirstResponder();
			if (result)
				Host.FireGotFocus(EventArgs.Empty);
			return result;
		}

		public override bool ResignFirstResponder()
		{
			var result = base.ResignFirstResponder();
			if (result)
				Host.FireLostFocus (EventArgs.Empty);
			return result;
		}

		public override void SetFrameSize (CoreGraphics.CGSize newSize)
		{
			var oldsize = this.Frame.Size;
			
			base.SetFrameSize (newSize);
			
			if (newSize != oldsize)
				Host.FireResize ();
		}

		public override void Layout ()
		{
			base.Layout ();

			Host.PerformNativeLayout ();
		}

        #region Implementation of the NSView type.

		[Foundation.Export ("viewWillMoveToSuperview:")]
		public override void ViewWillMoveToSuperview (AppKit.NSView newSuperview)
		{
			// Fires only when a parentless view first enters a parent that is already in a window.
			if (!handleCreated && Superview == null && newSuperview != null && newSuperview.Window != null) {
				Host.FireHandleCreated(EventArgs.Empty);
				handleCreated = true;
			}
			
			base.ViewWillMoveToSuperview(newSuperview);
		}

        #endregion // Implementation of the NSView type.

        /// <summary>
        /// Passes frame and configuration straight to WKWebView; Host must be assigned before focus
        /// or layout callbacks arrive.
        /// </summary>
        public WebViewHelper (CoreGraphics.CGRect frame, WKWebViewConfiguration configuration) : 
                                    base(frame, configuration)
		{
		}
	}
}
