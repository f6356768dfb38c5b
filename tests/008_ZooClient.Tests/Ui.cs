using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Eto.Forms;
using Rhino.Runtime;

namespace ZooClient.Tests
{
  /// <summary>The user's hands on the stand-in Eto platform: find a control by its text, type, press, wait for a page.</summary>
  static class Ui
  {
    public static IEnumerable<Control> Controls(Window w) => w.Children;

    public static T Find<T>(Window w, string text) where T : Control =>
      Controls(w).OfType<T>().FirstOrDefault(c => (c as TextControl)?.Text == text || (c as Button)?.Text == text)
      ?? throw new InvalidOperationException("No " + typeof(T).Name + " \"" + text + "\" on " + Page(w));

    /// <summary>Presses a button, a link button or a link label by its text.</summary>
    public static void Click(Window w, string text)
    {
      var control = Soon(() => Controls(w).FirstOrDefault(c => c.Visible && ((c as TextControl)?.Text == text || (c as Button)?.Text == text)))
        ?? throw new InvalidOperationException("Nothing to press named \"" + text + "\" on " + Page(w));
      if (control is Button button)
        button.PerformClick();
      else if (control.GetType().GetProperty("Click")?.GetValue(control) is EventHandler<EventArgs> click)
        click(control, EventArgs.Empty);
      else
        control.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
    }

    /// <summary>Types into the n-th text box of the page, as the user does (the box says its text changed).</summary>
    public static void Type(Window w, int index, string text)
    {
      var box = Soon(() => Controls(w).OfType<TextControl>().Where(c => c is TextBox || c is TextArea).ElementAtOrDefault(index))
        ?? throw new InvalidOperationException("No text box " + index + " on " + Page(w));
      Type(box, text);
    }

    /// <summary>Types into a text box or password box: sets the text and raises its TextChanged, as typing does.</summary>
    public static void Type(Control box, string text)
    {
      box.GetType().GetProperty("Text").SetValue(box, text);
      box.GetType().GetMethod("OnTextChanged", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { EventArgs.Empty });
    }

    /// <summary>A page shown from another thread may still be building: look again for a few seconds.</summary>
    static T Soon<T>(Func<T> find) where T : class
    {
      var until = DateTime.Now.AddSeconds(5);
      T found;
      while ((found = find()) == null && DateTime.Now < until)
        Thread.Sleep(50);
      return found;
    }

    /// <summary>On the validation wizard: gives the e-mail address when it is asked for, skips registration, asks the
    /// validation server, and closes the error page that follows; returns the page the answer led to.</summary>
    public static string ValidateOnline(Window w)
    {
      GiveEmailIfAsked(w);
      WaitFor(w, "Registration1");
      Click(w, "Skip Registration");
      WaitFor(w, "ReadyToValidate");
      Next(w);
      WaitFor(w, "ErrorStep");
      Next(w);
      return "ErrorStep";
    }

    public static void GiveEmailIfAsked(Window w)
    {
      if (Page(w) != "EnterEmail")
        return;
      Type(w, 0, "user@example.com");
      Type(w, 1, "user@example.com");
      Next(w);
    }

    public static void Next(Window w) => ((Button)w.GetType().GetProperty("NextButton").GetValue(w)).PerformClick();

    public static string Title(Window w) => w.DataContext?.GetType().GetProperty("Title")?.GetValue(w.DataContext) as string;

    public static string Page(Window w) => w.DataContext?.GetType().Name ?? w.GetType().Name;

    public static void WaitFor(Window w, string page, int seconds = 30)
    {
      var until = DateTime.Now.AddSeconds(seconds);
      while (Page(w) != page)
      {
        if (DateTime.Now > until) throw new TimeoutException("Waited for " + page + ", still on " + Page(w));
        Thread.Sleep(50);
      }
    }

    /// <summary>While in the block, each modal window shown goes to <paramref name="user"/>; message boxes get <paramref name="answer"/>.</summary>
    public static IDisposable Driving(Action<Window> user, Func<string, DialogResult?> answer = null)
    {
      Action<Window> onModal = w => user(w);
      Func<string, MessageBoxButtons, DialogResult?> onMessage = (text, buttons) => answer?.Invoke(text);
      EtoPlatform.ModalShowing += onModal;
      EtoPlatform.MessageBoxShowing += onMessage;
      return new Undo(() => { EtoPlatform.ModalShowing -= onModal; EtoPlatform.MessageBoxShowing -= onMessage; });
    }

    class Undo : IDisposable
    {
      readonly Action m_undo;
      public Undo(Action undo) { m_undo = undo; }
      public void Dispose() => m_undo();
    }
  }
}
