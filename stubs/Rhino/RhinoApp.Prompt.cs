// Stand-in for the host's command prompt and Escape key (RhinoApp.CommandPrompt, SetCommandPrompt, EscapeKeyPressed):
// the prompt is kept and printed; the stand-in host has no keyboard, so Escape is never pressed.
using System;

namespace Rhino
{
  public static partial class RhinoApp
  {
    static string g_command_prompt = "";

    public static event EventHandler EscapeKeyPressed;

    public static string CommandPrompt
    {
      get => g_command_prompt;
      set => g_command_prompt = value ?? "";
    }

    public static void SetCommandPrompt(string prompt)
    {
      CommandPrompt = prompt;
      if (!string.IsNullOrEmpty(prompt)) WriteLine(prompt);
    }
  }
}
