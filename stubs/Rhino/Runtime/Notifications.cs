// Stand-in for the host's notification center (Rhino.Runtime.Notifications): notifications are kept in an observable
// list and a modal one is printed and given a new show-event id (a watcher in a plug-in may show it as a dialog); a
// test may press its buttons through ButtonClicked.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rhino.Runtime.Notifications
{
  public enum ButtonType { Primary, Secondary, Cancel, Default, Confirm = Primary, Alternate = Secondary }

  public partial class Notification : System.ComponentModel.INotifyPropertyChanged
  {
    public enum Severity { None, Debug, Information, Warning, Error, Critical, Info = Information, Serious = Error }

    readonly Dictionary<string, string> m_metadata = new Dictionary<string, string>();

    public Notification() : this(null) { }
    public Notification(HashSet<Assembly> allowedAssemblies) { AllowedAssemblies = allowedAssemblies ?? new HashSet<Assembly>(); }

    public HashSet<Assembly> AllowedAssemblies { get; }
    public string this[string key]
    {
      get => m_metadata.TryGetValue(key, out var v) ? v : null;
      set => m_metadata[key] = value;
    }
    public void RemoveMetadata(string key) => m_metadata.Remove(key);

    public string Title { get; set; }
    public string Description { get; set; }
    public string Message { get; set; }
    public string ConfirmButtonTitle { get; set; }
    public string CancelButtonTitle { get; set; }
    public Severity SeverityLevel { get; set; }
    public Action<ButtonType> ButtonClicked { get; set; }
    public bool IsModal { get; private set; }
    public DateTime DateUpdated { get; set; } = DateTime.UtcNow;
    /// <summary>Set anew each time the notification is to be shown modally, null once hidden.</summary>
    public Guid? ShowEventId { get; private set; }
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    public void ShowModal()
    {
      IsModal = true;
      RhinoApp.WriteLine("{0}: {1}", Title, Message);
      ShowEventId = Guid.NewGuid();
      PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(ShowEventId)));
    }

    public void HideModal()
    {
      IsModal = false;
      ShowEventId = null;
      PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(ShowEventId)));
    }

    public static void ExecuteAssemblyProtectedCode(Action code) => code();
    public static T ExecuteAssemblyProtectedCode<T>(Func<T> code) => code();
  }

  public static class NotificationCenter
  {
    public static TrulyObservableOrderedSet<Notification> Notifications { get; } = new TrulyObservableOrderedSet<Notification>();
  }
}
