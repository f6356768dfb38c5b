/*
 * Names the tabs, and carries the tab that TabPanel leaves or activates; None means no tab is
 * active.
 */
using System;

namespace RhinoSplash
{
  internal enum Tabs
  {
    None,
    New,
    Recent,
    License
  }

  internal class TabActivatedEventArgs : EventArgs
  {
    public TabActivatedEventArgs(Tabs activated) { tab = activated; }
    public readonly Tabs tab;
  }

  internal class TabDeactivatedEventArgs : EventArgs
  {
    public TabDeactivatedEventArgs(Tabs deactivated) { tab = deactivated; }
    public readonly Tabs tab;
  }
}
