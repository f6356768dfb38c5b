/*
 * Backs a Windows Forms Form with a native AppKit window and forwards window activity to the host
 * Form's events. Moving the window raises LocationChanged. Closing first asks the form's Closing
 * events, which can cancel it, then raises Closed and closes owned forms. Becoming key runs the
 * form's Load once, raises GotFocus and swaps in the form's MainMenuStrip as the application menu.
 * The previous application menu is saved and retained, and ResignKeyWindow puts it back.
 */
using System;
using System.Drawing;
using CoreGraphics;
using Foundation;
using AppKit;

namespace System.Windows.Forms {
    [Register("FormHelper")]
    internal partial class FormHelper : NSWindow {
        private Form m_parent;
        private bool m_load_called;
        /// <summary>
        /// Retained handle of the application menu that was active before this form's menu replaced
        /// it. Zero means nothing is saved.
        /// </summary>
        private IntPtr oldMenu = IntPtr.Zero;
        private FieldEditor editor;

        public Form Host { get { return m_parent; } }

        internal FormHelper (Form parent, CGRect r, NSWindowStyle ws, NSBackingStore back, bool deferCreation) : base (r, ws, back, deferCreation) {
            m_parent = parent;
            // Stops AppKit from releasing the native window on close, so this managed object still
            // refers to a live window after the form closes.
            ReleasedWhenClosed = false;
            this.WillClose += HandleHandleWillClose;
            this.DidMove += FormHelper_DidMoved;
            this.WindowShouldClose = HandleShouldClose;
        }

        void FormHelper_DidMoved (object sender, EventArgs e)
        {
            Host.FireLocationChanged ();
        }

        public FormHelper (IntPtr ptr) : base (ptr) {}
        
        #region Overrides
        static IntPtr selConstrainFrameRect_ToScreen_Handle = ObjCRuntime.Selector.GetHandle ("constrainFrameRect:toScreen:");
        /// <summary>
        /// Borderless forms keep the exact frame they ask for. Other styles get NSWindow's own
        /// constraint, called through objc_msgSendSuper with the struct-return variant.
        /// </summary>
        public override CoreGraphics.CGRect ConstrainFrameRect (CoreGraphics.CGRect frameRect, NSScreen screen) {
            if (Host.FormBorderStyle == FormBorderStyle.None)
                return frameRect;

            CGRect rect;
            Messaging.CGRect_objc_msgSendSuper_stret_CGRect_IntPtr (out rect, this.SuperHandle, selConstrainFrameRect_ToScreen_Handle, frameRect, screen == null ? IntPtr.Zero : screen.Handle);
            return rect;
        }

        /// <summary>
        /// Example: Sizable with MinimizeBox and MaximizeBox set gives
        /// Titled|Resizable|Closable|Miniaturizable. MaximizeBox adds Resizable even to fixed
        /// styles, so FixedSingle with MaximizeBox can also be resized.
        /// </summary>
        public static NSWindowStyle WindowStyleFromForm (Form form) {
            NSWindowStyle ws = NSWindowStyle.Borderless;

            switch (form.FormBorderStyle) {
            case FormBorderStyle.None:
                ws = NSWindowStyle.Borderless;
                break;
            case FormBorderStyle.FixedSingle:
            case FormBorderStyle.Fixed3D:
            case FormBorderStyle.FixedDialog:
            case FormBorderStyle.FixedToolWindow:
                ws = NSWindowStyle.Titled | NSWindowStyle.Closable;
                break;
            case FormBorderStyle.Sizable:
            case FormBorderStyle.SizableToolWindow:
                ws = NSWindowStyle.Titled | NSWindowStyle.Resizable | NSWindowStyle.Closable;
                break;
            }

            if (form.FormBorderStyle == FormBorderStyle.FixedToolWindow || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                ws |= NSWindowStyle.UtilityWindow;

            if (form.MinimizeBox)
                ws |= NSWindowStyle.Miniaturizable;

            if (form.MaximizeBox)
                ws |= NSWindowStyle.Resizable;

            return ws;
        }


        bool HandleShouldClose (NSObject sender) {
            // The window may close only when FireClosingEvents returns false.
            return !m_parent.FireClosingEvents (CloseReason.UserClosing, false);
        }

        /// <summary>
        /// Order: a modal window closes its form first, then Closed events fire, then every owned
        /// form is closed.
        /// </summary>
        void HandleHandleWillClose (object sender, EventArgs e) {
            // Close the form if we're the modal window
            if (NSApplication.SharedApplication.ModalWindow == this)
                m_parent.Close ();

            m_parent.FireClosedEvents (CloseReason.UserClosing);

            foreach (var f in this.Host.OwnedForms)
                f.Close ();
        }

        /// <summary>
        /// m_load_called makes the form's Load run only once for this window. GotFocus still fires
        /// on every call unless gotFocus is false.
        /// </summary>
        public void CallLoad (bool gotFocus = true) {
            if (!m_load_called) {
                m_parent.CallLoad ();
                m_load_called = true;
            }

            if (gotFocus)
                m_parent.FireGotFocus (EventArgs.Empty);
        }

        static IntPtr selMainMenu = ObjCRuntime.Selector.GetHandle ("mainMenu");
        static IntPtr selSetMainMenu = ObjCRuntime.Selector.GetHandle ("setMainMenu:");
        public override void BecomeKeyWindow () {
            base.BecomeKeyWindow ();

            CallLoad ();

            if (Host.MainMenuStrip != null) {
                // The previous menu is captured only when none is saved yet. Otherwise becoming
                // key twice would save this form's own menu as the one to restore.
                if (oldMenu == IntPtr.Zero) {
                    // This local shadows the field. The field is set only when the application
                    // actually had a menu.
                    var oldMenu = Messaging.IntPtr_objc_msgSend (NSApplication.SharedApplication.Handle, selMainMenu);
                    if (oldMenu != IntPtr.Zero) {
                        oldMenu.Retain ();
                        this.oldMenu = oldMenu;
                    }
                }
                NSApplication.SharedApplication.MainMenu = Host.MainMenuStrip;

                // Work around Apple's idiocy - they
                // don't refresh top menu title if it's
                // changed
                if (!String.IsNullOrEmpty (Host.MenuTitle)) {
                    var menu = NSApplication.SharedApplication.MainMenu;
                    var item = menu.ItemAt (0);
                    item.Submenu.Title = String.Empty;
                    item.Submenu.Title = Host.MenuTitle;
                }


                RemoveSuperfluousCloseAll ();
            }

            // After the form itself, the control that is first responder also gets GotFocus, if it
            // is backed by an IViewHelper.
            var vh = FirstResponder as IViewHelper;
            if (vh != null) {
                vh.Host.FireGotFocus (EventArgs.Empty);
            }
        }

        public override void ResignKeyWindow () {
            base.ResignKeyWindow ();

            // Restores the saved menu with a raw setMainMenu: message, drops the retain taken in
            // BecomeKeyWindow and clears the field so the menu is restored only once.
            if (oldMenu != IntPtr.Zero) {
                Messaging.void_objc_msgSend_IntPtr (NSApplication.SharedApplication.Handle, selSetMainMenu, oldMenu);
                oldMenu.Release ();
                oldMenu = IntPtr.Zero;
                RemoveSuperfluousCloseAll ();
            }

            m_parent.FireLostFocus (EventArgs.Empty);

            var vh = FirstResponder as IViewHelper;
            if (vh != null) {
                vh.Host.FireLostFocus (EventArgs.Empty);
            }
        }

        public override bool CanBecomeKeyWindow {
            get { 
                if (m_parent.IsDisposed)
                    return false;
                // Disposed forms, forms whose CreateParams include WS_EX_NOACTIVATE and forms
                // owned by a menu never take keyboard focus.
                return !m_parent.CreateParams.IsSet (WindowExStyles.WS_EX_NOACTIVATE) &&
                     !m_parent.ownerIsMenu;
            }
        }

        public override bool CanBecomeMainWindow {
            get {
                if (m_parent.IsDisposed)
                    return false;
                return !m_parent.ownerIsMenu;
            }
        }

        /*
         * Utility functions
         */
        public Rectangle GetClientRectangle () {
            // Rounds the float bounds of the content view to whole pixels.
            return Rectangle.Round (GetClientRectangleF ());
        }

        public RectangleF GetClientRectangleF () {
            return Util.CGRectToRectangleF (ContentView.Bounds);
        }
        #endregion

        public override NSText FieldEditor (bool createFlag, NSObject forObject)
        {
            // Creates one FieldEditor lazily and returns that same instance for every request,
            // whatever createFlag and forObject are.
            return editor ?? (editor = new FieldEditor ());
        }

    }

    /// <summary>
    /// Text view handed out as the window's shared field editor. Its key overrides pass events
    /// straight to NSTextView.
    /// </summary>
    class FieldEditor : NSTextView {
        public override void KeyDown (NSEvent theEvent)
        {
            base.KeyDown (theEvent);
        }

        public override void KeyUp (NSEvent theEvent)
        {
            base.KeyUp (theEvent);
        }
    }

}
