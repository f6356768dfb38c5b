// Stand-in for the host's notification center (Rhino.Runtime.Notifications): notifications are kept in a list and a
// modal one is printed; a test may press its buttons through ButtonClicked.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Rhino.Runtime.Notifications
{
  public enum ButtonType { Primary, Secondary, Cancel, Default, Confirm = Primary, Alternate = Secondary }

  public partial class Notification
  {
    public enum Severity { Information, Warning, Error, Critical }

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

    public void ShowModal()
    {
      IsModal = true;
      RhinoApp.WriteLine("{0}: {1}", Title, Message);
    }

    public void HideModal() { IsModal = false; }

    public static void ExecuteAssemblyProtectedCode(Action code) => code();
    public static T ExecuteAssemblyProtectedCode<T>(Func<T> code) => code();
  }

  public static class NotificationCenter
  {
    public static Collection<Notification> Notifications { get; } = new Collection<Notification>();
  }
}
