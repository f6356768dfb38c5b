// Stand-in for more of the host's notifications (Rhino.Runtime.Notifications.Notification): the third button.
namespace Rhino.Runtime.Notifications
{
  public partial class Notification
  {
    public string AlternateButtonTitle { get; set; }
  }
}
