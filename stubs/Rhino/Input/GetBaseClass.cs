// Stand-in for the host's command-line getters (Rhino.Input and Rhino.Input.Custom): each Get reads the next typed
// word (CommandLine.NextWord) and answers from it: "!" cancels, "Enter" or an empty line is nothing, an option name
// (or Name=Value) picks an option, anything else is offered to the getter's own parser.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Runtime;

namespace Rhino.Input
{
  public enum GetResult
  {
    NoResult = 0,
    Cancel = 1,
    Nothing = 2,
    Option = 3,
    Number = 4,
    Color = 5,
    Undo = 6,
    Miss = 7,
    Point = 8,
    Point2d = 9,
    Line2d = 10,
    Rectangle2d = 11,
    Object = 12,
    String = 13,
    CustomMessage = 14,
    Timeout = 15,
    Circle = 16,
    Plane = 17,
    Cylinder = 18,
    Sphere = 19,
    Angle = 20,
    Distance = 21,
    Direction = 22,
    Frame = 23,
    User1 = 0xFFFFFFF,
    ExitRhino = 0x0FFFFFFF
  }
}

namespace Rhino.Input.Custom
{
  public partial class OptionToggle
  {
    public OptionToggle(bool initialValue, string offValue, string onValue)
    {
      CurrentValue = initialValue;
      OffValue = offValue;
      OnValue = onValue;
    }
    public bool CurrentValue { get; set; }
    internal string OffValue { get; }
    internal string OnValue { get; }
  }

  public class OptionDouble
  {
    public OptionDouble(double initialValue) { CurrentValue = initialValue; }
    public OptionDouble(double initialValue, double lowerLimit, double upperLimit) : this(initialValue) { m_lower = lowerLimit; m_upper = upperLimit; }
    public OptionDouble(double initialValue, bool setLowerLimit, double limit) : this(initialValue) { if (setLowerLimit) m_lower = limit; }
    readonly double m_lower = double.MinValue, m_upper = double.MaxValue;
    public double CurrentValue { get; set; }
    internal bool TrySet(double value) { if (value < m_lower || value > m_upper) return false; CurrentValue = value; return true; }
  }

  public class OptionInteger
  {
    public OptionInteger(int initialValue) { CurrentValue = initialValue; }
    public OptionInteger(int initialValue, int lowerLimit, int upperLimit) : this(initialValue) { m_lower = lowerLimit; m_upper = upperLimit; }
    public OptionInteger(int initialValue, bool setLowerLimit, int limit) : this(initialValue) { if (setLowerLimit) m_lower = limit; }
    readonly int m_lower = int.MinValue, m_upper = int.MaxValue;
    public int CurrentValue { get; set; }
    internal bool TrySet(int value) { if (value < m_lower || value > m_upper) return false; CurrentValue = value; return true; }
  }

  public class CommandLineOption
  {
    internal CommandLineOption(int index, string englishName) { Index = index; EnglishName = englishName; }
    public int Index { get; }
    public string EnglishName { get; }
    public string LocalName => EnglishName;
    public int CurrentListOptionIndex { get; internal set; } = -1;
    public string StringOptionValue { get; internal set; }
    internal OptionToggle Toggle;
    internal OptionDouble Double;
    internal OptionInteger Integer;
    internal string[] List;
  }

  public abstract partial class GetBaseClass : IDisposable
  {
    readonly List<CommandLineOption> m_options = new List<CommandLineOption>();
    CommandLineOption m_option;
    GetResult m_result = GetResult.NoResult;
    bool m_accept_nothing, m_accept_number;
    protected double m_number = RhinoMath.UnsetValue;
    protected string m_string;

    public string Prompt { get; private set; } = "";
    public void SetCommandPrompt(string prompt) { Prompt = prompt; }
    public void AcceptNothing(bool enable) { m_accept_nothing = enable; }
    /// <summary>
    /// In this stub acceptZero is ignored, so a typed 0 is still answered as a number, whereas
    /// RhinoCommon refuses zero when acceptZero is false.
    /// </summary>
    public void AcceptNumber(bool enable, bool acceptZero) { m_accept_number = enable; }

    int Add(string englishName, Action<CommandLineOption> set = null)
    {
      var option = new CommandLineOption(m_options.Count + 1, englishName);
      set?.Invoke(option);
      m_options.Add(option);
      return option.Index;
    }
    public int AddOption(string englishOption) => Add(englishOption);
    /// <summary>
    /// In this stub the option's value is dropped, so the prompt shows only the bare name, whereas
    /// RhinoCommon shows it as Name=Value.
    /// </summary>
    public int AddOption(string englishOption, string englishOptionValue) => Add(englishOption);
    public int AddOptionToggle(string englishName, ref OptionToggle toggleValue) { var t = toggleValue; return Add(englishName, o => o.Toggle = t); }
    public int AddOptionDouble(string englishName, ref OptionDouble numberValue) { var d = numberValue; return Add(englishName, o => o.Double = d); }
    public int AddOptionInteger(string englishName, ref OptionInteger intValue) { var i = intValue; return Add(englishName, o => o.Integer = i); }
    public int AddOptionList(string englishOptionName, IEnumerable<string> listValues, int listCurrentIndex) =>
      Add(englishOptionName, o => { o.List = listValues.ToArray(); o.CurrentListOptionIndex = listCurrentIndex; });
    public void ClearCommandOptions() { m_options.Clear(); }

    public CommandLineOption Option() => m_option;
    public int OptionIndex() => m_option?.Index ?? -1;
    public GetResult Result() => m_result;
    public double Number() => m_number;
    public string StringResult() => m_string;
    public Commands.Result CommandResult()
    {
      switch (m_result)
      {
        case GetResult.Cancel: return Commands.Result.Cancel;
        case GetResult.NoResult: return Commands.Result.Failure;
        default: return Commands.Result.Success;
      }
    }
    public void Dispose() { Dispose(true); }

    /// <summary>
    /// Reads typed words until one answers the prompt. <paramref name="parse"/> is the getter's own reading of a
    /// word (a point, an object …) and gives null where the word is not for it.
    /// </summary>
    protected GetResult GetInput(Func<string, GetResult?> parse)
    {
      m_option = null;
      while (true)
      {
        var word = CommandLine.NextWord(PromptWithOptions());
        if (word == null || word == "!")
          return m_result = GetResult.Cancel;
        var bare = word.TrimStart('_');
        if (bare.Length == 0 || bare.Equals("Enter", StringComparison.OrdinalIgnoreCase))
        {
          if (m_accept_nothing)
            return m_result = GetResult.Nothing;
          continue;
        }
        if (TryOption(bare))
          return m_result = GetResult.Option;
        if (m_accept_undo && bare.Equals("Undo", StringComparison.OrdinalIgnoreCase))
          return m_result = GetResult.Undo;
        if (word.StartsWith("'") && RunTransparentCommand(word))
          continue;
        var rc = parse?.Invoke(word);
        if (rc.HasValue)
          return m_result = rc.Value;
        if (m_accept_number && double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
        {
          m_number = number;
          return m_result = GetResult.Number;
        }
        if (RunTransparentCommand(word))
          continue;
        RhinoApp.WriteLine("Unknown answer: {0}", word);
      }
    }

    string PromptWithOptions()
    {
      if (m_options.Count == 0) return Prompt;
      return Prompt + " ( " + string.Join(" ", m_options.Select(o =>
        o.Toggle != null ? o.EnglishName + "=" + (o.Toggle.CurrentValue ? o.Toggle.OnValue : o.Toggle.OffValue) :
        o.Double != null ? o.EnglishName + "=" + o.Double.CurrentValue.ToString(CultureInfo.InvariantCulture) :
        o.Integer != null ? o.EnglishName + "=" + o.Integer.CurrentValue :
        o.List != null && o.CurrentListOptionIndex >= 0 ? o.EnglishName + "=" + o.List[o.CurrentListOptionIndex] : o.EnglishName)) + " )";
    }

    bool TryOption(string word)
    {
      var eq = word.IndexOf('=');
      var name = eq < 0 ? word : word.Substring(0, eq);
      var value = eq < 0 ? null : word.Substring(eq + 1);
      var option = m_options.FirstOrDefault(o => string.Equals(o.EnglishName, name, StringComparison.OrdinalIgnoreCase));
      if (option == null)
        return false;
      if (option.Toggle != null)
      {
        var t = option.Toggle;
        t.CurrentValue = value == null ? !t.CurrentValue : string.Equals(value, t.OnValue, StringComparison.OrdinalIgnoreCase);
      }
      else if (option.Double != null || option.Integer != null || option.List != null)
      {
        value = value ?? CommandLine.NextWord(option.EnglishName);
        if (value == null)
          return false;
        if (option.Double != null && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
          option.Double.TrySet(d);
        else if (option.Integer != null && int.TryParse(value, out var i))
          option.Integer.TrySet(i);
        else if (option.List != null)
        {
          var index = Array.FindIndex(option.List, s => string.Equals(s, value, StringComparison.OrdinalIgnoreCase));
          if (index >= 0) option.CurrentListOptionIndex = index;
        }
      }
      option.StringOptionValue = value;
      m_option = option;
      return true;
    }
  }

  public class GetOption : GetBaseClass
  {
    public GetResult Get() => GetInput(null);
  }
}
