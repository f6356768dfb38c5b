/*
 * Keeps a notifications panel in step with the global notification list and gives a command to
 * show, hide or toggle that panel. The static constructor runs once and hooks the list's change
 * event. Each change recomputes the highest severity, swaps the panel icon to match and, for
 * warnings and worse, opens the panel if it is hidden. The instance constructor registers the
 * panel with an icon for the current severity and stores itself as Instance.
 */
using System;
using Rhino.Commands;
using System.Drawing;
using Rhino;
using Rhino.Input;
using Rhino.Runtime.Notifications;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.Input.Custom;

namespace Commands.Commands
{
  public class NotificationsCommand : Command
  {
    private static NotificationsCommand _instance;
    /// <summary>
    /// Built over the same notification list; the static field keeps it referenced for as long as
    /// the type is loaded.
    /// </summary>
    private static global::Commands.UI.ModalQueueWatcher _modalWatcher;

    static NotificationsCommand()
    {
      _modalWatcher = new global::Commands.UI.ModalQueueWatcher(NotificationCenter.Notifications);

      NotificationCenter.Notifications.CollectionChanged += (sender, e) =>
      {
        var severity = _GetMaxSeverity();
        Panels.ChangePanelIcon(typeof(global::Commands.UI.NotificationsPanel), _GetPanelIcon(severity));

        //Show the notifications tab if there is a warning or error and the panel isn't already open
        if ( severity > Notification.Severity.Info && !Panels.IsPanelVisible(global::Commands.UI.NotificationsPanel.PanelId, false)  )
        {
          var rh6usid = new Guid("{ 0xf8fb4f9,  0xc213, 0x4a6e, { 0x8e, 0x79, 0xb, 0xec, 0xe0, 0x2d, 0xf8, 0x2a  } }");
          var rh7usid = new Guid("{ 0x34ffb674, 0xc504, 0x49d9, { 0x9f, 0xcd, 0x99, 0xcc, 0x81, 0x1d, 0xcd, 0xa2 } }");

          var pluginid = new Guid("{ 0x3610bf83, 0x47d,  0x4f7f, { 0x93, 0xfd, 0x16, 0x3e, 0xa3, 0x5, 0xb4, 0x93  } }");

          // The panel opens in the dock bar found for the first of the three ids that has one; if
          // none has a dock bar, it opens in the default place.
          if( Panels.PanelDockBar(rh6usid) != Guid.Empty)
          {
            Panels.OpenPanel(Panels.PanelDockBar(rh6usid), global::Commands.UI.NotificationsPanel.PanelId, false);
          }
          else if (Panels.PanelDockBar(rh7usid) != Guid.Empty)
          {
            Panels.OpenPanel(Panels.PanelDockBar(rh7usid), global::Commands.UI.NotificationsPanel.PanelId, false);
          }
          else if (Panels.PanelDockBar(pluginid) != Guid.Empty)
          {
            Panels.OpenPanel(Panels.PanelDockBar(pluginid), global::Commands.UI.NotificationsPanel.PanelId, false);
          }
          else
          {
            Panels.OpenPanel(global::Commands.UI.NotificationsPanel.PanelId, false);
          }
        }
      };
    }

    public NotificationsCommand()
    {
      Panels.RegisterPanel(PlugIn, typeof(global::Commands.UI.NotificationsPanel), Localization.LocalizeString("Notifications", 1295), _GetPanelIcon(_GetMaxSeverity()));
      _instance = this;
    }

    /// <summary>
    /// Compares the levels as integers and keeps the highest; an empty list yields None.
    /// </summary>
    static Notification.Severity _GetMaxSeverity()
    {
      var severity = Notification.Severity.None;
      foreach ( var item in NotificationCenter.Notifications )
      {
        if ((int)item.SeverityLevel > (int)severity)
          severity = item.SeverityLevel;
      }
      return severity;
    }

    static System.Drawing.Icon _GetPanelIcon(Notification.Severity maxSeverity)
    {
      string img = "default";
      // Error and Critical share the serious icon, and unlisted values fall back to default; for
      // example, Warning loads notifications_warning_panel.ico.
      switch (maxSeverity)
      {
        case Notification.Severity.None:
          img = "default";
          break;
        case Notification.Severity.Info:
          img = "info";
          break;
        case Notification.Severity.Warning:
          img = "warning";
          break;
        case Notification.Severity.Error:
        case Notification.Severity.Critical:
          img = "serious";
          break;
        default:
          img = "default";
          break;
      }

      var icon = CommandsPlugIn.GetIcon("notifications_" + img + "_panel.ico");
      return icon;
    }

    public static NotificationsCommand Instance => _instance;

    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("Notifications"); }
    }

    /// <summary>
    /// Scripted runs skip the prompt and always open the panel.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var pannelid = global::Commands.UI.NotificationsPanel.PanelId;
      if (RunMode.Interactive == mode)
      {
        //Determine current visibility of panel
        var is_visible = Panels.IsPanelVisible(pannelid, true);

        //get the command prompt options so users can show/hide the panel via commands
        var go = new GetOption();
        go.SetCommandPrompt(Localization.LocalizeString("Choose notifications visibility", 1377));
        var hideIndex = go.AddOption("Hide");
        var showIndex = go.AddOption("Show");
        var toggleIndex = go.AddOption("Toggle");

        go.Get();
        if (go.CommandResult() != Result.Success)
          return go.CommandResult();

        var opt = go.Option();
        if (opt == null)
          return Result.Failure;

        var optionIndex = opt.Index;
        if( optionIndex == hideIndex )
        {
          if( is_visible ) ////is currently visible, so ok to hide it
          {
            Panels.ClosePanel(pannelid);
          }
        }
        else if( optionIndex == showIndex )
        {
          if( !is_visible ) //user wants to show panel and isn't currently visible,
          {
            Panels.OpenPanel(pannelid);
          }
        }
        else if (optionIndex == toggleIndex)
        {
          if (is_visible) ////is currently visible, so need to close
          {
            Panels.ClosePanel(pannelid);
          }
          else //user wants to show panel
          {
            Panels.OpenPanel(pannelid);
          }
        }
      }
      else
      {
        //Just open the panel
        Panels.OpenPanel(pannelid);
      }
      return Result.Success;
    }
  }
}
