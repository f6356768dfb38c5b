/*
 * Bridges an AppKit button to a WinForms-style `Control` held in `Host`, which must be set before
 * AppKit calls any override. Focus, resize, layout, drawing, drag-and-drop and mouse callbacks are
 * turned into `Host` events. Mouse events become `MouseEventArgs` through `ToMouseEventArgs`, and
 * base AppKit behaviour runs only when no handler set `Handled`. `MouseDragged` sets
 * `_isMouseDragging`, which holds back enter/leave events until a release calls
 * `FireMouseLeaving`.
 */
using System;
using AppKit;
using CoreAnimation;
using Foundation;
using CoreGraphics;
using ObjCRuntime;
using System.Drawing;

namespace System.Windows.Forms
{
	class ButtonHelper : NSButton, IViewHelper
	{
		public Control Host { get; set; }
		public NSCursor Cursor { get; set; }
		bool handleCreated;
		bool _isMouseDragging;

		public override bool AcceptsFirstResponder ()
		{
			// The button takes focus only while `Host` is both selectable and visible.
			return Host.GetStyle (ControlStyles.Selectable) && Host.Visible;
		}

		public override bool BecomeFirstResponder ()
		{
			// GotFocus is raised only when AppKit actually granted first-responder status.
			var res = base.BecomeFirstResponder ();
			if(res)
				Host.FireGotFocus (EventArgs.Empty);
			return res;
		}

		public override bool ResignFirstResponder ()
		{
			var res = base.ResignFirstResponder ();
			if (res)
				Host.FireLostFocus (EventArgs.Empty);
			return res;
		}


		public override void SetFrameSize(CGSize newSize)
		{
			// The old size is read before the base call, so Resize fires only on a real change.
			// For example, setting 100x20 when the size is already 100x20 raises nothing.
			var sz = Frame.Size;
			base.SetFrameSize(newSize);
			if (newSize != sz)
				Host.FireResize ();
		}

		public override void Layout ()
		{
			base.Layout ();
			Host.PerformNativeLayout ();
		}

		[Export ("viewWillMoveToSuperview:")]
		public override void ViewWillMoveToSuperview (NSView newSuperview)
		{
			// HandleCreated fires once, when the view is first added to a parent already inside a
			// window. The flag stops later moves between parents from raising it again.
			if (!handleCreated && Superview == null && newSuperview != null && newSuperview.Window != null) {
				Host.FireHandleCreated (EventArgs.Empty);
				handleCreated = true;
			}
			base.ViewWillMoveToSuperview (newSuperview);
		}

		public override void DrawRect (CGRect dirtyRect)
		{
			var continueDrawing = true;
			// Converts to a top-left origin. With a bounds height of 100, a dirty Y of 10 and a
			// height of 20, Y becomes 100 - 10 - 20 = 70.
			if (!IsFlipped) {
				dirtyRect.Y = Bounds.Height - dirtyRect.Y - dirtyRect.Height;
			}
			var rect = System.Drawing.RectangleF.FromLTRB ((float)dirtyRect.Left, (float)dirtyRect.Top, (float)dirtyRect.Right, (float)dirtyRect.Bottom);
			var location = new System.Drawing.Point (-(int)dirtyRect.X, -(int)dirtyRect.Y);
			
			using (var gctx = Graphics.FromContext (NSGraphicsContext.CurrentContext, location, (float)Bounds.Height)) {
				var ea = new PaintEventArgs (gctx, System.Drawing.Rectangle.Round (rect));
				Host.Draw (ea);
				// If `Host.Draw` marks the event handled, the native button drawing is skipped.
				continueDrawing = !ea.Handled;
			}
			if (continueDrawing)
				base.DrawRect (dirtyRect);
		}
		
		public override void ConcludeDragOperation(NSDraggingInfo sender)
		{
			
		}

		public override bool PerformDragOperation(NSDraggingInfo sender)
		{
			return Host.FireDragDrop (sender);
		}

		public override bool PrepareForDragOperation(NSDraggingInfo sender)
		{
			// Every drop is prepared; whether it succeeds is decided by `FireDragDrop` in
			// `PerformDragOperation`.
			return true;
		}

		public override bool WantsPeriodicDraggingUpdates {
			get {
				// Keeps `DraggingUpdated`, and so DragOver, firing even while the pointer is
				// still.
				return true;
			}
		}
		
		public override void DraggingEnded (NSDraggingInfo sender)
		{
			
		}
		
		public override void DraggingExited(NSDraggingInfo sender)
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

		public override bool AcceptsFirstMouse(NSEvent theEvent)
		{
			// Selectable controls also take the click that activates an inactive window.
			return base.AcceptsFirstMouse (theEvent) || Host.GetStyle (ControlStyles.Selectable);
		}

		public override void ResetCursorRects ()
		{
			// We need to reset cursor rects even if this is null, so that the system knows we don't
			// have a custom one and doesn't use a previous set
			base.ResetCursorRects ();
			if (Cursor != null)
				AddCursorRect (Bounds, Cursor);
		}

		/// <summary>
		/// Raised after the base handling has finished.
		/// </summary>
		public event EventHandler viewDidMoveToSuperview;
		public override void ViewDidMoveToSuperview ()
		{
			base.ViewDidMoveToSuperview ();
			if (viewDidMoveToSuperview != null)
				viewDidMoveToSuperview (this, new EventArgs ());
		}

		#region Mouse events

		public override void MouseUp (NSEvent theEvent)
		{
			// Click and MouseUp share one args object, so `Handled` set by either handler
			// suppresses the base call.
			var args = theEvent.ToMouseEventArgs (this, MouseButtons.Left);
			Host.FireMouseClick (Host, args);
			Host.FireMouseUp (Host, args);
			FireMouseLeaving ();
			if (!args.Handled)
				base.MouseUp (theEvent);
		}

		public override void RightMouseUp (NSEvent theEvent)
		{
			var args = theEvent.ToMouseEventArgs (this, MouseButtons.Right);

			Host.FireMouseClick (Host, args);
			Host.FireMouseUp (Host, args);
			FireMouseLeaving ();
			if (!args.Handled)
				base.RightMouseUp (theEvent);
		}

		public override void MouseDragged (NSEvent theEvent)
		{
			// Only left-button drags set this flag; right-button drags leave enter/leave events
			// unaffected.
			_isMouseDragging = true;
			var args = theEvent.ToMouseEventArgs (this, MouseButtons.Left);
			Host.FireMouseMove (Host, args);
			if (!args.Handled)
				base.MouseDragged (theEvent);
			
		}
		
		public override void RightMouseDragged (NSEvent theEvent)
		{
			var args = theEvent.ToMouseEventArgs (this, MouseButtons.Right);
			Host.FireMouseMove (Host, args);
			if (!args.Handled)
				base.RightMouseDragged (theEvent);
		}
		
		public override void MouseMoved (NSEvent theEvent)
		{
			if (theEvent == null)
				return;

			var args = theEvent.ToMouseEventArgs (this, MouseButtons.None);
			Host.FireMouseMove (Host, args);
			if (!args.Handled)
				base.MouseMoved (theEvent);
		}
		
		public override void OtherMouseUp (NSEvent theEvent)
		{
			// No button is passed, so the args carry the default `MouseButtons.None`.
			var args = theEvent.ToMouseEventArgs (this);
			Host.FireMouseClick (Host, args);
			Host.FireMouseUp (Host, args);
			FireMouseLeaving ();
			if (!args.Handled)
				base.OtherMouseUp (theEvent);
		}

		public override void MouseEntered(NSEvent theEvent)
		{
			if (theEvent == null)
				return;
			
			base.MouseEntered (theEvent);
			Host.IsMouseOver = true;
			// `IsMouseOver` is updated even during a drag, so `FireMouseLeaving` can later tell
			// where the pointer ended up.
			if(!_isMouseDragging)
				Host.FireMouseEnter(EventArgs.Empty);
		}

		public override void ScrollWheel (NSEvent theEvent)
		{
			if (theEvent == null)
				return;
			
			var args = theEvent.ToMouseEventArgs (this, MouseButtons.None);
			Host.FireMouseWheel (args);
			if (!args.Handled)
				base.ScrollWheel (theEvent);
		}
		
		public override void MouseExited(NSEvent theEvent)
		{
			if (theEvent == null)
				return;
			
			base.MouseExited (theEvent);
			Host.IsMouseOver = false;
			if(!_isMouseDragging)
				Host.FireMouseLeave(EventArgs.Empty);
		}

		/// <summary>
		/// Called on every button release. It ends the drag state and raises the MouseLeave that
		/// was held back if the pointer left the view during the drag.
		/// </summary>
		void FireMouseLeaving()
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
