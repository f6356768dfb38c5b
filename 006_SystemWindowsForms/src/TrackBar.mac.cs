/*
 * An AppKit slider subclass that stands in for a TrackBar's native view and forwards AppKit
 * callbacks to the host control's Fire* methods. These callbacks cover focus, resize, layout,
 * first attachment to a windowed superview, painting, drag-and-drop and mouse input. Each mouse
 * handler builds MouseEventArgs from the NSEvent, raises the host events, and passes the event on
 * to the NSSlider base only when no handler set Handled. The _isMouseDragging flag holds back
 * enter and leave events during a left drag. A pending leave is then raised on the next button
 * release if the pointer ended outside.
 */
using System;
using System.Drawing;

using CoreGraphics;
using Foundation;
using AppKit;
using ObjCRuntime;

namespace System.Windows.Forms
{
	internal class TrackBarMouseView : NSSlider, IViewHelper {
		private bool handleCreated;
		/// <summary>
		/// Set only by left-button drags and cleared only in FireMouseLeaving.
		/// </summary>
		private bool _isMouseDragging; // This is to prevent mouse leave event not being raised

		private static IntPtr selViewWillMoveToSuperview_Handle = Selector.GetHandle ("viewWillMoveToSuperview:");

		/// <summary>
		/// A hard cast, so a Host that is not a TrackBar throws on access; a null Host gives null,
		/// which IsVertical turns into 0.
		/// </summary>
		private TrackBar TrackBar { get { return (TrackBar)Host; } }

		
		#region Public Properties
		/// <summary>
		/// Returns 1 only for a vertical TrackBar; horizontal or no host gives 0.
		/// </summary>
		public override nint IsVertical { get { return TrackBar?.Orientation == Orientation.Vertical ? 1 : 0; } }
		#endregion Properties
		#region IViewHelper
		public Control Host { get; set; }
		public NSCursor Cursor { get; set; }
		#endregion

		#region fake responder
		public override bool AcceptsFirstResponder() {
			return this.Host.GetStyle(ControlStyles.Selectable) && this.Host.Visible;
		}

		public override bool BecomeFirstResponder() {
			var accepts = base.BecomeFirstResponder();
			// The host's focus events fire only when AppKit actually accepted the change, so a
			// refused switch raises nothing.
			if (accepts)
				this.Host.FireGotFocus(EventArgs.Empty);
			return accepts;
		}

		public override bool ResignFirstResponder() {
			var accepts = base.ResignFirstResponder();
			if (accepts)
				this.Host.FireLostFocus(EventArgs.Empty);
			return accepts;
		}
		#endregion

		public override void SetFrameSize(CGSize newSize)
		{
			var oldSize = this.Frame.Size;
			base.SetFrameSize(newSize);
			// Comparing against the size read before the base call means setting the same size
			// again raises no Resize.
			if (newSize != oldSize)
				Host.FireResize();
		}

		public override void Layout()
		{
			base.Layout();
			// Native layout runs first so the host lays out against the already updated frame.
			Host.PerformNativeLayout();
		}

		public override void ViewWillMoveToSuperview (NSView newSuperview)
		{
			// Raised once, on the first move from no superview into one that is already in a
			// window; moves into windowless views don't set the flag, so a later windowed move can
			// still fire it.
			if (!this.handleCreated && this.Superview == null && newSuperview != null && newSuperview.Window != null) {
				Host.FireHandleCreated (EventArgs.Empty);
				this.handleCreated = true;
			}

			base.ViewWillMoveToSuperview (newSuperview);
		}

		#region Drawing
		public override void DrawRect (CGRect dirtyRect)
		{
			bool paintViaBase = true;

			// Converts to a top-left origin when the view is not flipped: with height 100, a dirty
			// rect at y 10 with height 20 becomes y 70.
			if (!IsFlipped)
				dirtyRect.Y = Bounds.Height - (dirtyRect.Y + dirtyRect.Height);
			RectangleF affectedRect = RectangleF.FromLTRB ((float)dirtyRect.Left, (float)dirtyRect.Top, (float)dirtyRect.Right, (float)dirtyRect.Bottom);
			// The negated dirty origin, truncated to int, e.g. (-5, -70) for a rect at (5.7, 70).
			Point drawingOffset = new Point (-(int)dirtyRect.X, -(int)dirtyRect.Y);
			using (Graphics g = Graphics.FromContext (NSGraphicsContext.CurrentContext, drawingOffset, (float)Bounds.Height)) {
				PaintEventArgs args = new PaintEventArgs (g, Rectangle.Round (affectedRect));
				Host.Draw (args);
				paintViaBase = !args.Handled;
			}

			// The slider's own painting runs only if the host's paint handler left Handled false.
			if (paintViaBase)
				base.DrawRect (dirtyRect);
		}
		#endregion

		#region Fake View

		#region Drag And Drop support methods
		public override void ConcludeDragOperation (NSDraggingInfo sender)
		{
		}

		public override bool PerformDragOperation (NSDraggingInfo sender)
		{
			return Host.FireDragDrop (sender);
		}

		public override bool PrepareForDragOperation (NSDraggingInfo sender)
		{
			// Always accepts; whether the drop succeeds is decided by the host in
			// PerformDragOperation.
			return true;
		}

		public override bool WantsPeriodicDraggingUpdates {
			get {
				// Keeps DraggingUpdated, and so FireDragOver, coming while the pointer rests over
				// the view.
				return true;
			}
		}

		public override void DraggingEnded (NSDraggingInfo sender)
		{
		}
		
		public override void DraggingExited (NSDraggingInfo sender)
		{
			Host.FireDragLeave (sender);
		}

		public override NSDragOperation DraggingEntered (NSDraggingInfo sender)
		{
			return Host.FireDragEnter (sender);
		}

		public override NSDragOperation DraggingUpdated (NSDraggingInfo sender)
		{
			return Host.FireDragOver (sender);
		}
		#endregion

		public override bool AcceptsFirstMouse (NSEvent theEvent)
		{
			// Selectable controls also take the click that activates an inactive window.
			return base.AcceptsFirstMouse (theEvent) || Host.GetStyle (ControlStyles.Selectable);
		}

		public override void ResetCursorRects ()
		{
			base.ResetCursorRects ();
			if (Cursor != null)
				AddCursorRect (Bounds, Cursor);
		}
		#endregion

		#region Mouse handling
		public event EventHandler viewDidMoveToSuperview;

		public override void ViewDidMoveToSuperview ()
		{
			base.ViewDidMoveToSuperview ();
			if (viewDidMoveToSuperview != null)
				viewDidMoveToSuperview (this, new EventArgs ());
		}

		public override void MouseUp (NSEvent theEvent)
		{
			var me = theEvent.ToMouseEventArgs(this, MouseButtons.Left);
			// Click fires before MouseUp with the same args, so Handled set by either handler also
			// skips base MouseUp.
			Host.FireMouseClick(Host, me);
			Host.FireMouseUp(Host, me);
			FireMouseLeaving();
			if (!me.Handled)
				base.MouseUp (theEvent);
		}

		public override void RightMouseUp (NSEvent theEvent)
		{
			var me = theEvent.ToMouseEventArgs(this, MouseButtons.Right);
			Host.FireMouseClick(Host, me);
			Host.FireMouseUp(Host, me);
			FireMouseLeaving();
			if (!me.Handled)
				base.RightMouseUp (theEvent);
		}

		public override void MouseDragged (NSEvent theEvent)
		{
			_isMouseDragging = true;
			var me = theEvent.ToMouseEventArgs(this, MouseButtons.Left);
			Host.FireMouseMove(Host, me);
			if (!me.Handled)
				base.MouseDragged (theEvent);
		}

		public override void RightMouseDragged (NSEvent theEvent)
		{
			var me = theEvent.ToMouseEventArgs(this, MouseButtons.Right);
			Host.FireMouseMove(Host, me);
			if (!me.Handled)
				base.RightMouseDragged (theEvent);
		}

		public override void MouseMoved (NSEvent theEvent)
		{
			if (theEvent == null)
				return;

			var me = theEvent.ToMouseEventArgs(this, MouseButtons.None);
			Host.FireMouseMove(Host, me);
			if (!me.Handled)
				base.MouseMoved (theEvent);
		}
		
		public override void OtherMouseUp (NSEvent theEvent)
		{
			var me = theEvent.ToMouseEventArgs(this);
			Host.FireMouseClick(Host, me);
			Host.FireMouseUp(Host, me);
			FireMouseLeaving();
			if (!me.Handled)
				base.OtherMouseUp (theEvent);
		}

		public override void MouseEntered (NSEvent theEvent)
		{
			if (theEvent == null)
				return;

			base.MouseEntered(theEvent);
			// IsMouseOver is updated even during a drag so FireMouseLeaving can decide later
			// whether the pointer is still inside.
			Host.IsMouseOver = true;
			if(!_isMouseDragging)
				Host.FireMouseEnter(EventArgs.Empty);
		}
		
		public override void ScrollWheel (NSEvent theEvent)
		{
			if (theEvent == null)
				return;
			
			var me = theEvent.ToMouseEventArgs(this, MouseButtons.None);
			Host.FireMouseWheel(me);
			if (!me.Handled)
				base.ScrollWheel (theEvent);
		}
		
		public override void MouseExited (NSEvent theEvent)
		{
			if (theEvent == null)
				return;

			base.MouseExited(theEvent);
			Host.IsMouseOver = false;
			if(!_isMouseDragging)
				Host.FireMouseLeave(EventArgs.Empty);
		}

		void FireMouseLeaving()
		{
			// A left drag that leaves the view gets no Leave from MouseExited; on release the flag
			// is cleared and Leave fires only if the pointer is still outside.
			if(_isMouseDragging) {
				_isMouseDragging = false;
				if(!Host.IsMouseOver)  Host.FireMouseLeave(EventArgs.Empty);
			}
		}
		#endregion
	}
}
