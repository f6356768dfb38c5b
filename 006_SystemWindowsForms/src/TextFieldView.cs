/*
 * Links an AppKit text field to the Windows Forms Control in Host. Focus, frame size, layout,
 * first attachment to a windowed parent, painting, drag-and-drop and mouse input are each relayed
 * to the matching Host call. Host must be in place before AppKit calls in, as most overrides use
 * it. The field handleCreated ensures the handle-created notice fires at most once. The field
 * _isMouseDragging is set during a left drag and cleared by FireMouseLeaving at any button
 * release, which postpones enter and leave reports until the drag ends. Click, move and wheel
 * events go on to NSTextField only if the Host leaves Handled false.
 */
using System;
using System.Drawing;

namespace System.Windows.Forms
{
	class TextFieldView : AppKit.NSTextField, IViewHelper
	{
		/// <summary>
		/// Latches true after the handle-created notice so it is never raised twice.
		/// </summary>
		bool handleCreated;

		public Control Host { get; set; }

		public AppKit.NSCursor Cursor { get; set; }

		/// <summary>
		/// The field may take focus only when the Host is Selectable and visible.
		/// </summary>
		public override bool AcceptsFirstResponder()
		{
			return Host.GetStyle (ControlStyles.Selectable) && Host.Visible;
		}

		public override bool BecomeFirstResponder()
		{
			// The base runs first; a refused focus change sends nothing to the Host.
			var result = base.BecomeFirstResponder();
			if (result)
				Host.FireGotFocus (EventArgs.Empty);
			return result;
		}

		public override bool ResignFirstResponder()
		{
			// The Host learns of lost focus only if AppKit lets the field resign.
			var result = base.ResignFirstResponder ();
			if (result)
				Host.FireLostFocus (EventArgs.Empty);
			return result;
		}
		
		
		public override void SetFrameSize (CoreGraphics.CGSize newSize)
		{
			// Captured before the base call; setting the same size again raises no resize.
			var oldsize = Frame.Size;
			
			base.SetFrameSize (newSize);
			
			if (newSize != oldsize)
				Host.FireResize ();
		}

		public override void Layout ()
		{
			base.Layout ();

			// The Host's layout follows AppKit's, so it reads the new frames.
			Host.PerformNativeLayout ();
		}

		[Foundation.Export ("viewWillMoveToSuperview:")]
		public override void ViewWillMoveToSuperview (AppKit.NSView newSuperview)
		{
			// Fires only when a parentless field is added to a parent that already has a window;
			// adding it to a windowless parent leaves the notice pending.
			if (!handleCreated && Superview == null && newSuperview != null && newSuperview.Window != null) {
				Host.FireHandleCreated(EventArgs.Empty);
				handleCreated = true;
			}
			
			base.ViewWillMoveToSuperview(newSuperview);
		}

		public override void DrawRect(CoreGraphics.CGRect dirtyRect)
		{
			var continueDrawing = true;
			
			// Converts to top-down Y: with Bounds.Height 30, a rect at Y 4 with height 12 becomes
			// Y 14.
			if (!IsFlipped)
				dirtyRect.Y = Bounds.Height - dirtyRect.Y - dirtyRect.Height;
			
			var clipRect = RectangleF.FromLTRB((float) dirtyRect.Left, (float) dirtyRect.Top, (float) dirtyRect.Right, (float) dirtyRect.Bottom);
			// The negated origin is truncated by the int casts, so (1.9, 14) becomes (-1, -14).
			var translation = new Point((int) -dirtyRect.X, (int) -dirtyRect.Y);

			using (var g = Graphics.FromContext(AppKit.NSGraphicsContext.CurrentContext, translation, (float) Bounds.Height))
			{
				var e = new PaintEventArgs(g, Rectangle.Round(clipRect));
				Host.Draw(e);
				
				// If the Host marks the paint Handled, the text field's own drawing is skipped.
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
			// Always accepts, so AppKit continues to PerformDragOperation.
			return true;
		}

		/// <summary>
		/// Makes AppKit keep sending DraggingUpdated while the pointer is still.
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
			// Lets a selectable Host receive the click that activates its window.
			return base.AcceptsFirstMouse (theEvent) || Host.GetStyle (ControlStyles.Selectable);
		}

		public override void ResetCursorRects ()
		{
			base.ResetCursorRects ();
			// A cursor rect covering the bounds is added only when Cursor is set.
			if (Cursor != null)
				AddCursorRect (Bounds, Cursor);
		}
		
		public event EventHandler viewDidMoveToSuperview;

		public override void ViewDidMoveToSuperview ()
		{
			base.ViewDidMoveToSuperview ();
			if (viewDidMoveToSuperview != null) viewDidMoveToSuperview (this, new EventArgs ());
		}
		
		/// <summary>
		/// Set by a left drag and cleared by FireMouseLeaving on the next button release.
		/// </summary>
		bool _isMouseDragging = false;

		#region Mouse handling

		public override void MouseUp (AppKit.NSEvent theEvent)
		{
			var eventArgs = theEvent.ToMouseEventArgs (this, MouseButtons.Left);
			// The shared args let Handled from either click or up stop the base mouse-up.
			Host.FireMouseClick (Host, eventArgs);
			Host.FireMouseUp (Host, eventArgs);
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
			// Only the left button marks a drag; right drags leave enter and leave reporting
			// normal.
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
			if (theEvent == null)
				return;

			var eventArgs = theEvent.ToMouseEventArgs (this, MouseButtons.None);
			Host.FireMouseMove (Host, eventArgs);

			if (!eventArgs.Handled)
				base.MouseMoved (theEvent);
		}

		public override void OtherMouseUp (AppKit.NSEvent theEvent)
		{
			// Uses the overload without an explicit button; the button reported depends on
			// ToMouseEventArgs.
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
			// Updated regardless of dragging, so the deferred leave can check it later.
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
			// A leave during a left drag is held back for FireMouseLeaving.
			if (!_isMouseDragging) {
				Host.FireMouseLeave (EventArgs.Empty);
			}
		}

		/// <summary>
		/// Example: the drag leaves the field, MouseExited sets IsMouseOver false without raising a
		/// leave, and the release outside then raises that leave here exactly once.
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
