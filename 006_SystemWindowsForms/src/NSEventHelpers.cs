/*
 * Extension methods that convert AppKit events and rectangles into System.Drawing and WinForms
 * values. Mouse positions become view-relative with a top-left origin.
 */
using System;
using System.Drawing;
using AppKit;
using CoreGraphics;
using Foundation;

namespace System.Windows.Forms
{
	public static class NSEventExtenders
	{
		/// <summary>
		/// Converts the NSEvent to a <see cref="MouseEventArgs"/> instance according to the view and mouse buttons pressed
		/// </summary>
		public static MouseEventArgs ToMouseEventArgs (this NSEvent theEvent, NSView view, MouseButtons buttons = MouseButtons.None)
		{
			// A null view converts from window coordinates. An unflipped view is then flipped:
			// with a frame height of 50, a Y of 10 becomes 40.
			var locationInView = view.ConvertPointFromView(theEvent.LocationInWindow, null);
			if(!view.IsFlipped)
				locationInView.Y = view.Frame.Height - locationInView.Y;
			
			// Only press and release events read `ClickCount`; moves, drags and wheel events
			// report 0.
			int clicks = 0;
			switch (theEvent.Type) {
			case NSEventType.LeftMouseDown:
			case NSEventType.RightMouseDown:
			case NSEventType.OtherMouseDown:
			case NSEventType.LeftMouseUp:
			case NSEventType.RightMouseUp:
			case NSEventType.OtherMouseUp:
				clicks = (int)theEvent.ClickCount;
				break;
				
			}
			// Adding 0.5 before truncating rounds non-negative coordinates, so 12.6 becomes 13.
			// The wheel delta is `DeltaY` times 60, so a `DeltaY` of 1 gives 60.
			return new MouseEventArgs(buttons, clickCount: clicks, x: (int)((double)locationInView.X + 0.5), y: (int)((double)locationInView.Y + 0.5), delta: (int)(theEvent.DeltaY * 120 / 2));
		}
	}

	public static class RectangleExtenders
	{
		/// <summary>
		/// Copies the origin as-is; unlike `ToMouseEventArgs`, no Y flip is applied.
		/// </summary>
		public static RectangleF ToRectangle (this CGRect rect)
		{
			return new RectangleF ((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);
		}
	}
}
