// Stand-in for the host's appearance settings (Rhino.ApplicationSettings.AppearanceSettings): whether prompts are
// echoed to the command history, kept for the session.
namespace Rhino.ApplicationSettings
{
  public static partial class AppearanceSettings
  {
    public static bool EchoPromptsToHistoryWindow { get; set; } = true;
  }
}
