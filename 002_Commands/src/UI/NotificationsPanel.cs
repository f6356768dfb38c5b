/*
 * Hosts a Rhino panel whose only content is a grid view listing the notification center's
 * notifications; the show, hide and close callbacks do nothing.
 */
using Rhino.UI;
using System;
using Eto.Drawing;
using Eto.Forms;
using System.Runtime.InteropServices;
using Rhino.Runtime.Notifications;
using Rhino.Runtime;

namespace Commands.UI
{
  [Guid("9A0FA999-295D-4D77-B160-074FA2CD8E6D")]
  public class NotificationsPanel : Panel, IPanel
  {
    /// <summary>
    /// Read from the Guid attribute on the class, so editing that attribute changes this id.
    /// </summary>
    public static Guid PanelId => typeof(NotificationsPanel).GUID;
    public string Title => GetType().Name;

    public NotificationsPanel(uint documentSerialNumber)
    {
      Content = new NotificationsGridView(NotificationCenter.Notifications);
    }

    public void PanelClosing(uint documentSerialNumber, bool onCloseDocument) { }

    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason) { }

    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason) { }
  }
}
