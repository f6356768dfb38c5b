using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RhinoSplash
{
  /// <summary>
  /// The row of tabs above the splash body: New, Recent and License. Setting ActiveTab (or clicking a tab) raises
  /// TabDeactivated for the tab left, unless none was active, then TabActivated for the new one.
  /// </summary>
  internal class TabPanel : UserControl
  {
    static readonly Tabs[] m_tabs = { Tabs.New, Tabs.Recent, Tabs.License };
    readonly Label[] m_labels = new Label[m_tabs.Length];
    Tabs m_active_tab = Tabs.None;

    public event EventHandler<TabActivatedEventArgs> TabActivated;
    public event EventHandler<TabDeactivatedEventArgs> TabDeactivated;

    public TabPanel()
    {
      // Docked from the right in reverse, so the tabs read New, Recent, License from the left.
      for (int i = m_tabs.Length - 1; i >= 0; i--)
      {
        var tab = m_tabs[i];
        m_labels[i] = new Label
        {
          Text = tab.ToString(),
          Dock = DockStyle.Left,
          Width = 90,
          TextAlign = ContentAlignment.MiddleCenter,
          Cursor = Cursors.Hand
        };
        m_labels[i].Click += (sender, e) => ActiveTab = tab;
        Controls.Add(m_labels[i]);
      }
    }

    [DefaultValue(Tabs.None)]
    public Tabs ActiveTab
    {
      get { return m_active_tab; }
      set
      {
        if (value == m_active_tab)
          return;
        var previous = m_active_tab;
        m_active_tab = value;
        for (int i = 0; i < m_tabs.Length; i++)
        {
          var active = m_tabs[i] == value;
          m_labels[i].BackColor = active ? Color.White : Color.Transparent;
          m_labels[i].Font = new Font(Font, active ? FontStyle.Bold : FontStyle.Regular);
        }
        if (previous != Tabs.None)
          TabDeactivated?.Invoke(this, new TabDeactivatedEventArgs(previous));
        if (value != Tabs.None)
          TabActivated?.Invoke(this, new TabActivatedEventArgs(value));
      }
    }
  }
}
