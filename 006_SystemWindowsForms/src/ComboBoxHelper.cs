/*
 * Wraps the native AppKit combo box so that a Windows Forms `Control` (`Host`) sees focus, resize,
 * layout, paint, mouse and wheel activity as its own events. Each override lets AppKit act, or
 * asks `Host` first. For painting and most mouse input, the native base behaviour runs only when
 * `Host`'s handler leaves the event unhandled. `_isMouseDragging` links drag, enter/exit and
 * button-release handling, so a leave that happens during a left drag is reported only when the
 * button is released. `Host` is dereferenced without checks, so it must be assigned before AppKit
 * delivers any event.
 */
using System;
using CoreGraphics;
using AppKit;
using Foundation;
using System.Drawing;

namespace System.Windows.Forms
{
    internal class ComboBoxHelper : NSComboBox, IViewHelper
    {
        static IntPtr selViewWillMoveToSuperview_Handle = ObjCRuntime.Selector.GetHandle ("viewWillMoveToSuperview:");

        /// <summary>
        /// A value of -1 means no length limit; `KeyUp` trims the text only when this is above -1.
        /// </summary>
        private int maxLength = -1;
        public int MaxLength
        {
            get {return  maxLength; }
            set { maxLength = value; }
        }

        /// <summary>
        /// The whole `StringValue` stands in for the selection, so `SelectionLength` reads back as
        /// the full text length.
        /// </summary>
        public string SelectedText
        {
            get{return StringValue;}
            set{StringValue = value;}
        }

        public int SelectionLength
        {
            get
            {
                return SelectedText.Length;
            }
            set
            {
                if(SelectedText.Length == value)
                {
                }
            }
        }
        public System.Drawing.Font Font
        {
            get {return FontExtender.ToFont (base.Font);} 
            set {base.Font = FontExtender.ToNsFont (value);}
        }

        public int SelectionStart{ get; set;}

        private AutoCompleteMode autoCompleteMode;
        public AutoCompleteMode AutoCompleteMode
        {
            get {return autoCompleteMode;}
            set {autoCompleteMode = value;}
        }

        public override void KeyUp (NSEvent theEvent)
        {
            // Trimming runs on key release. With `maxLength` 5, typing "abcdefg" leaves "abcde",
            // but the text can be longer than the limit until the key is released.
            if(maxLength > -1 && StringValue.Length > maxLength)
                StringValue = StringValue.Substring(0, maxLength);
         
            base.KeyUp (theEvent);
        }


        public Control Host { get; set; }
        public NSCursor Cursor { get; set; }
		private bool handleCreated;
        private bool _isMouseDragging;

        /// <summary>
        /// The box takes keyboard focus only while `Host` is both selectable and visible.
        /// </summary>
        public override bool AcceptsFirstResponder ()
        {
            return Host.GetStyle (ControlStyles.Selectable) && Host.Visible;
        }

        public override bool BecomeFirstResponder ()
        {
            // `GotFocus` is raised only when AppKit actually grants first-responder status.
            var result = base.BecomeFirstResponder ();

            if (result)
                Host.FireGotFocus (EventArgs.Empty);

            return result;
        }

        public override bool ResignFirstResponder ()
        {
            var result = base.ResignFirstResponder ();
            if (result)
                Host.FireLostFocus (EventArgs.Empty);
            return result;
        }

        public override void SetFrameSize (CGSize newSize)
        {
            // The old size is captured before `base` changes `Frame`, so `Resize` fires only on a
            // real change and not on a same-size call.
            var currentSize = Frame.Size;
            
            base.SetFrameSize (newSize);
            if (newSize != currentSize)
                Host.FireResize ();
        }

        public override void Layout ()
        {
            base.Layout ();
            // `Host` lays out its children after the native layout pass has settled the frame.
            Host.PerformNativeLayout ();
        }
        public override void ViewWillMoveToSuperview (NSView newSuperview)
        {
			// `HandleCreated` fires once, the first time the view is attached to a superview that
			// already belongs to a window. The flag stops later reparenting from firing it again.
			if (!handleCreated && Superview == null && newSuperview != null && newSuperview.Window != null)
			{
				Host.FireHandleCreated (EventArgs.Empty);
				handleCreated = true;
			}
			base.ViewWillMoveToSuperview (newSuperview);
		}

        public override void DrawRect (CGRect dirtyRect)
        {
			bool drawn = true;
            // AppKit's unflipped coordinates start at the bottom left. This converts Y to a
            // top-left origin: with bounds height 30, dirty Y 5 and height 10, Y becomes
            // 30-5-10=15.
            if (!IsFlipped)
                dirtyRect.Y = Bounds.Height - dirtyRect.Y - dirtyRect.Height;

            RectangleF rdirtyRect = RectangleF.FromLTRB ((float)dirtyRect.Left, (float)dirtyRect.Top, (float)dirtyRect.Right, (float)dirtyRect.Bottom);
            var offset = new Point (-(int)dirtyRect.X, -(int)dirtyRect.Y);

            using (var g = System.Drawing.Graphics.FromContext (NSGraphicsContext.CurrentContext, offset:offset, height:(float)Bounds.Height))
            {
                var pea = new PaintEventArgs (g, System.Drawing.Rectangle.Round (rdirtyRect));
                Host.Draw (pea);

                // If `Host`'s paint handler sets `Handled`, the native combo box drawing is
                // skipped.
                drawn = !pea.Handled;
            }

            if (drawn)
                base.DrawRect (dirtyRect);
        }

        public override bool AcceptsFirstMouse (NSEvent theEvent)
        {
            // A click on an inactive window is also passed through when `Host` is selectable.
            return base.AcceptsFirstMouse (theEvent) || Host.GetStyle (ControlStyles.Selectable);
        }

        public override void ResetCursorRects ()
        {
            base.ResetCursorRects ();
            if (Cursor != null)
                AddCursorRect (Bounds, Cursor);
        }

        public event EventHandler viewDidMoveToSuperview;

        public override void ViewDidMoveToSuperview ()
        {
            base.ViewDidMoveToSuperview ();

            if (viewDidMoveToSuperview != null)
                viewDidMoveToSuperview (this, new EventArgs ());
        }

        public override void MouseUp (NSEvent theEvent)
        {
            // The click and mouse-up events share one args object, so `Handled` set by either
            // handler suppresses the native mouse-up.
            var e = theEvent.ToMouseEventArgs (this, MouseButtons.Left);
            Host.FireMouseClick (Host, e);
            Host.FireMouseUp (Host, e);
            // Ends drag tracking and raises any leave event that was held back during the drag.
            FireMouseLeaving ();

            if (!e.Handled)
                base.MouseUp (theEvent);
        }
        
        public override void RightMouseUp (NSEvent theEvent)
        {
            var e = theEvent.ToMouseEventArgs (this, MouseButtons.Right);
            Host.FireMouseClick (Host, e);
            Host.FireMouseUp (Host, e);
            FireMouseLeaving ();

            if (!e.Handled)
                base.RightMouseUp (theEvent);
        }
        
        public override void MouseDragged (NSEvent theEvent)
        {
            // Only left-button drags set this flag, which holds back enter and leave events until
            // release.
            _isMouseDragging = true;
            var e = theEvent.ToMouseEventArgs (this, MouseButtons.Left);
            Host.FireMouseMove (Host, e);

            if (!e.Handled)
                base.MouseDragged (theEvent);
        }
        
        public override void RightMouseDragged (NSEvent theEvent)
        {
            var e = theEvent.ToMouseEventArgs (this, MouseButtons.Right);
            Host.FireMouseMove (Host, e);

            if (!e.Handled)
                base.RightMouseDragged (theEvent);
        }

        public override void MouseMoved (NSEvent theEvent)
        {
            if (theEvent == null)
                return;
            var e = theEvent.ToMouseEventArgs (this, MouseButtons.None);
            Host.FireMouseMove (Host, e);

            if (!e.Handled)
                base.MouseMoved (theEvent);
        }

        public override void OtherMouseUp (NSEvent theEvent)
        {
            // No button is passed here, so the overload's default is used.
            var e = theEvent.ToMouseEventArgs (this);
            Host.FireMouseClick (Host, e);
            Host.FireMouseUp (Host, e);
            FireMouseLeaving ();

            if (!e.Handled)
                base.OtherMouseUp (theEvent);
        }
        
        public override void MouseEntered (NSEvent theEvent)
        {
            if (theEvent == null)
                return;

            base.MouseEntered (theEvent);
            Host.IsMouseOver = true;
            // Enter is held back during a drag, but `IsMouseOver` is still updated above.
            if (!_isMouseDragging)
                Host.FireMouseEnter (EventArgs.Empty);
        }
        
        public override void ScrollWheel (NSEvent theEvent)
        {
            if (theEvent == null)
                return;
            var e = theEvent.ToMouseEventArgs (this, MouseButtons.None);
            Host.FireMouseWheel (e);

            if (!e.Handled)
                base.ScrollWheel (theEvent);
        }

        public override void MouseExited (NSEvent theEvent)
        {
            if (theEvent == null)
                return;

            base.MouseExited (theEvent);
            // This is updated even while dragging, so `FireMouseLeaving` can tell after release
            // whether the pointer ended outside.
            Host.IsMouseOver = false;
            if (!_isMouseDragging)
                Host.FireMouseLeave (EventArgs.Empty);
        }

        /// <summary>
        /// Raises the leave event that was held back, if the drag ended with the pointer outside
        /// the control.
        /// </summary>
        private void FireMouseLeaving ()
        {
            if (_isMouseDragging)
            {
                _isMouseDragging = false;
                if (!Host.IsMouseOver)
                    Host.FireMouseLeave (EventArgs.Empty);
            }
        }
    }
}
