/*
 * Connects an AppKit text view to the Windows Forms Control in Host by forwarding native focus,
 * resize, layout, first window attachment, painting, drag-and-drop and mouse callbacks to the
 * matching Host calls. Host has to be assigned before AppKit sends any of these, since most
 * overrides read it. The field handleCreated keeps the handle-created notice to one firing. The
 * field _isMouseDragging is raised by a left drag and lowered by FireMouseLeaving when any button
 * is released; in between, enter and leave notices are held back. Click, move and wheel events
 * reach NSTextView only when the Host leaves Handled false.
 */
using System;
using System.Drawing;

namespace System.Windows.Forms
{
	class TextBoxMouseView : AppKit.NSTextView, IViewHelper
	{
		/// <summary>
		/// Becomes true after the single handle-created notice and stays true.
		/// </summary>
		bool handleCreated;
		/// <summary>
		/// Marks a left drag in progress until the next button release.
		/// </summary>
		bool _isMouseDragging = false;

		public Control Host { get; set; }
		public AppKit.NSCursor Cursor { get; set; }
		
		/// <summary>
		/// Focus is offered only to a Host that is both Selectable and visible.
		/// </summary>
		public override bool AcceptsFirstResponder()
		{
			return Host.GetStyle (ControlStyles.Selectable) && Host.Visible;
		}

		public override bool BecomeFirstResponder()
		{
			// The Host is told of gained focus only after AppKit accepts first-responder status.
			var result = base.BecomeFirstResponder();
			if (result)
				Host.FireGotFocus (EventArgs.Empty);
			return result;
		}

		public override bool ResignFirstResponder()
		{
			// Lost focus is reported only once AppKit agrees to give it up.
			var result = base.ResignFirstResponder ();
			if (result)
				Host.FireLostFocus (EventArgs.Empty);
			return result;
		}
		
		
		public override void SetFrameSize (CoreGraphics.CGSize newSize)
		{
			// Read before the base call changes Frame, so an unchanged size raises no resize.
			var oldsize = Frame.Size;
			
			base.SetFrameSize (newSize);
			
			if (newSize != oldsize)
				Host.FireResize ();
		}

		public override void Layout ()
		{
			base.Layout ();

			// Runs after the base layout, so the Host works with settled native frames.
			Host.PerformNativeLayout ();
		}

		[Foundation.Export ("viewWillMoveToSuperview:")]
		public override void ViewWillMoveToSuperview (AppKit.NSView newSuperview)
		{
			// Raises the notice only on the first move from no parent into a parent that already
			// has a window; attaching to a windowless parent is ignored and can still fire later.
			if (!handleCreated && Superview == null && newSuperview != null && newSuperview.Window != null) {
				Host.FireHandleCreated(EventArgs.Empty);
				handleCreated = true;
			}
			
			base.ViewWillMoveToSuperview(newSuperview);
		}

		public override void DrawRect(CoreGraphics.CGRect dirtyRect)
		{
			var continueDrawing = true;
			
			// Flips the rect into top-down coordinates, e.g. Bounds.Height 50 with Y 5 and height
			// 10 gives Y 35.
			if (!IsFlipped)
				dirtyRect.Y = Bounds.Height - dirtyRect.Y - dirtyRect.Height;
			
			var clipRect = RectangleF.FromLTRB((float) dirtyRect.Left, (float) dirtyRect.Top, (float) dirtyRect.Right, (float) dirtyRect.Bottom);
			// The int casts truncate the negated origin toward zero, so (2.5, 35) gives (-2, -35).
			var translation = new Point((int) -dirtyRect.X, (int) -dirtyRect.Y);

			using (var g = Graphics.FromContext(AppKit.NSGraphicsContext.CurrentContext, translation, (float) Bounds.Height))
			{
				var e = new PaintEventArgs(g, Rectangle.Round(clipRect));
				Host.Draw(e);
				
				// Setting Handled in the Host paint handler skips NSTextView's own text drawing.
				continueDrawing = !e.Handled;
			}
			
			if (continueDrawing)
				base.DrawRect (dirtyRect);
		}

		#region Drag and drop
		
		public override void ConcludeDragOperation (AppKit.NSDraggingInfo sender)
		{
		}

		public override bool PerformDragOperation (AppKit.NSDraggingInfo sender)
		{
			return Host.FireDragDrop (sender);
		}

		public override bool PrepareForDragOperation (AppKit.NSDraggingInfo sender)
		{
			// Always accepts, so AppKit proceeds to PerformDragOperation.
			return true;
		}

		/// <summary>
		/// Requests repeated DraggingUpdated calls while the pointer is still, so drag-over keeps
		/// firing.
		/// </summary>
		public override bool WantsPeriodicDraggingUpdates {
			get {
				return true;
			}
		}
		
		public override void DraggingEnded (AppKit.NSDraggingInfo sender)
		{
		}

		public override void DraggingExited (AppKit.NSDraggingInfo sender)
		{
			Host.FireDragLeave (sender);
		}

		/// <summary>
		/// The operation returned by the Host is what AppKit reports to the drag source.
		/// </summary>
		public override AppKit.NSDragOperation DraggingEntered (AppKit.NSDraggingInfo sender)
		{
			return Host.FireDragEnter (sender);
		}

		public override AppKit.NSDragOperation DraggingUpdated (AppKit.NSDraggingInfo sender)
		{
			return Host.FireDragOver (sender);
		}
		
		#endregion
		
		public override bool AcceptsFirstMouse (AppKit.NSEvent theEvent)
		{
			// A selectable Host reacts to the first click in an inactive window.
			return base.AcceptsFirstMouse (theEvent) || Host.GetStyle (ControlStyles.Selectable);
		}

		public override void ResetCursorRects ()
		{
			base.ResetCursorRects ();
			// No cursor rect is added unless Cursor was set.
			if (Cursor != null)
				AddCursorRect (Bounds, Cursor);
		}
		
		public event EventHandler viewDidMoveToSuperview;

		public override void ViewDidMoveToSuperview ()
		{
			base.ViewDidMoveToSuperview ();
			if (viewDidMoveToSuperview != null) viewDidMoveToSuperview (this, new EventArgs ());
		}

		#region Mouse handling

		public override void MouseUp (AppKit.NSEvent theEvent)
		{
			var eventArgs = theEvent.ToMouseEventArgs (this, MouseButtons.Left);
			// One args object serves both events, so Handled from either handler blocks the base
			// mouse-up.
			Host.FireMouseClick (Host, eventArgs);
			Host.FireMouseUp (Host, eventArgs);
			// Clears the drag flag and raises any leave that was deferred during the drag.
			FireMouseLeaving ();
			
			if (!eventArgs.Handled)
				base.MouseUp (theEvent);
		}

		public override void RightMouseUp (AppKit.NSEvent theEvent)
		{
			var eventArgs = theEvent.ToMouseEventArgs (this, MouseButtons.Right);
			Host.FireMouseClick (Host, eventArgs);
			Host.FireMouseUp (Host, eventArgs);
			FireMouseLeaving ();

			if (!eventArgs.Handled)
				base.RightMouseUp (theEvent);
		}

		public override void MouseDragged (AppKit.NSEvent theEvent)
		{
			// Only left drags defer enter and leave; RightMouseDragged does not set this flag.
			_isMouseDragging = true;
			var eventArgs = theEvent.ToMouseEventArgs (this, MouseButtons.Left);
			Host.FireMouseMove (Host, eventArgs);

			if (!eventArgs.Handled)
				base.MouseDragged (theEvent);
		}

		public override void RightMouseDragged (AppKit.NSEvent theEvent)
		{
			var eventArgs = theEvent.ToMouseEventArgs (this, MouseButtons.Right);
			Host.FireMouseMove (Host, eventArgs);

			if (!eventArgs.Handled)
				base.RightMouseDragged (theEvent);
		}

		public override void MouseMoved (AppKit.NSEvent theEvent)
		{
			// A null event returns before Host is touched.
			if (theEvent == null)
				return;

			var eventArgs = theEvent.ToMouseEventArgs (this, MouseButtons.None);
			Host.FireMouseMove (Host, eventArgs);

			if (!eventArgs.Handled)
				base.MouseMoved (theEvent);
		}

		public override void OtherMouseUp (AppKit.NSEvent theEvent)
		{
			var eventArgs = theEvent.ToMouseEventArgs (this);
			Host.FireMouseClick (Host, eventArgs);
			Host.FireMouseUp (Host, eventArgs);
			FireMouseLeaving ();

			if (!eventArgs.Handled)
				base.OtherMouseUp (theEvent);
		}

		public override void MouseEntered (AppKit.NSEvent theEvent)
		{
			if (theEvent == null)
				return;

			base.MouseEntered (theEvent);
			// Tracked even during a drag, so FireMouseLeaving knows whether the pointer ended
			// outside.
			Host.IsMouseOver = true;
			if (!_isMouseDragging) {
				Host.FireMouseEnter (EventArgs.Empty);
			}
		}

		public override void ScrollWheel (AppKit.NSEvent theEvent)
		{
			if (theEvent == null)
				return;

			var eventArgs = theEvent.ToMouseEventArgs (this, MouseButtons.None);
			Host.FireMouseWheel (eventArgs);

			if (!eventArgs.Handled)
				base.ScrollWheel (theEvent);
		}

		public override void MouseExited (AppKit.NSEvent theEvent)
		{
			if (theEvent == null)
				return;

			base.MouseExited (theEvent);
			Host.IsMouseOver = false;
			// During a left drag the leave is deferred to FireMouseLeaving.
			if (!_isMouseDragging) {
				Host.FireMouseLeave (EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises the deferred leave only if a drag was active and the pointer is no longer over
		/// the Host; this runs once per drag because the flag is cleared first.
		/// </summary>
		void FireMouseLeaving ()
		{
			if (_isMouseDragging) {
				_isMouseDragging = false;
				if (!Host.IsMouseOver)
					Host.FireMouseLeave (EventArgs.Empty);
			}
		}

		#endregion
	}
}
