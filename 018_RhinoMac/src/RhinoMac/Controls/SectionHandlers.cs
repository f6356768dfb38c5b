using System;
using AppKit;
using Eto.Forms;
using Eto.Mac.Forms;
using Rhino.UI.Controls;

namespace RhinoMac.Controls
{
  /// <summary>
  /// The container of one collapsible section.
  /// </summary>
  class CollapsibleSectionContainerHandler : MacPanel<NSView, EtoCollapsibleSectionHolder.SectionContainer, Panel.ICallback>, EtoCollapsibleSectionHolder.SectionContainer.IHandler
  {
    public CollapsibleSectionContainerHandler()
    {
      Control = new NSView();
    }
  }

  /// <summary>
  /// An expander: a header and content that shows while expanded. A change of state is reported once.
  /// </summary>
  class EtoExpanderHandler : MacPanel<NSView, Expander, Expander.ICallback>, Expander.IHandler
  {
    bool m_expanded;

    public EtoExpanderHandler()
    {
      Control = new NSView();
    }

    public Control Header { get; set; }

    public bool Expanded
    {
      get { return m_expanded; }
      set
      {
        if (m_expanded == value)
          return;
        m_expanded = value;
        Callback.OnExpandedChanged(Widget, EventArgs.Empty);
      }
    }
  }
}
