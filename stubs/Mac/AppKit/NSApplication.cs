// Stand-in for the AppKit application and its event queue (AppKit.NSApplication, NSEvent): events are taken from a
// queue in order. When the queue is empty, UserTurn is raised (where the user, a test or the example, acts or posts
// events); if it is still empty, the user closes the key window, as pressing Escape on a panel does.
using System;
using System.Collections.Generic;
using Foundation;

namespace AppKit
{
  [Flags]
  public enum NSEventMask : ulong
  {
    AnyEvent = ulong.MaxValue
  }

  public class NSEvent : NSObject
  {
    readonly Action m_action;

    /// <summary>Stand-in only: an event aimed at a window that does what the user did when sent.</summary>
    public NSEvent(NSWindow window, Action action)
    {
      Window = window;
      m_action = action;
    }

    public NSWindow Window { get; }
    internal void Perform() => m_action?.Invoke();
  }

  public class NSApplication : NSObject
  {
    readonly Queue<NSEvent> m_events = new Queue<NSEvent>();

    public static NSApplication SharedApplication { get; } = new NSApplication();

    /// <summary>Stand-in only: raised when the application waits for an event and none is queued.</summary>
    public static event Action<NSApplication> UserTurn;

    public NSWindow KeyWindow { get; internal set; }
    public bool IsActive => true;

    public void PostEvent(NSEvent theEvent, bool atStart)
    {
      if (!atStart) { m_events.Enqueue(theEvent); return; }
      var rest = m_events.ToArray();
      m_events.Clear();
      m_events.Enqueue(theEvent);
      foreach (var e in rest) m_events.Enqueue(e);
    }

    public NSEvent NextEvent(NSEventMask mask, NSDate expiration, NSRunLoopMode mode, bool deqFlag)
    {
      if (m_events.Count == 0)
        UserTurn?.Invoke(this);
      if (m_events.Count == 0)
      {
        var window = KeyWindow ?? throw new InvalidOperationException("No event can come: no window is open.");
        return new NSEvent(window, window.Close);
      }
      return deqFlag ? m_events.Dequeue() : m_events.Peek();
    }

    public void SendEvent(NSEvent theEvent) => theEvent.Perform();

    public void StopModal() { }
  }
}
