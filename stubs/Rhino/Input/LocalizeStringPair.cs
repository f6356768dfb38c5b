// Stand-in for the host's English/local name pairs on the command line (Rhino.UI.LocalizeStringPair and the getters'
// overloads that take them): the English name is what the user types.
using System.Collections.Generic;
using System.Linq;
using Rhino.UI;

namespace Rhino.UI
{
  public class LocalizeStringPair
  {
    public LocalizeStringPair(string english, string local)
    {
      English = english;
      Local = local;
    }
    public string English { get; }
    public string Local { get; }
    public override string ToString() => English;
    public static implicit operator string(LocalizeStringPair pair) => pair?.English;
  }
}

namespace Rhino.Input.Custom
{
  public partial class OptionToggle
  {
    public OptionToggle(bool initialValue, LocalizeStringPair offValue, LocalizeStringPair onValue) : this(initialValue, offValue.English, onValue.English) { }
  }

  public abstract partial class GetBaseClass
  {
    public string PromptDefault { get; private set; }
    /// <summary>
    /// Here the default is only stored, unlike the host, which shows it in angle brackets after the
    /// prompt.
    /// </summary>
    public void SetCommandPromptDefault(string defaultValue) { PromptDefault = defaultValue; }

    public int AddOption(LocalizeStringPair option) => AddOption(option.English);
    /// <summary>
    /// The option value is dropped here, as is the hidden flag below, unlike the host, which shows
    /// the value after the name as Name=Value.
    /// </summary>
    public int AddOption(string englishOption, LocalizeStringPair optionValue) => AddOption(englishOption);
    public int AddOption(LocalizeStringPair option, LocalizeStringPair optionValue) => AddOption(option.English);
    public int AddOptionToggle(LocalizeStringPair optionName, ref OptionToggle toggleValue) => AddOptionToggle(optionName.English, ref toggleValue);
    public int AddOptionDouble(LocalizeStringPair optionName, ref OptionDouble numberValue) => AddOptionDouble(optionName.English, ref numberValue);
    public int AddOptionInteger(LocalizeStringPair optionName, ref OptionInteger intValue) => AddOptionInteger(optionName.English, ref intValue);
    public int AddOptionList(LocalizeStringPair optionName, IEnumerable<LocalizeStringPair> listValues, int listCurrentIndex) =>
      AddOptionList(optionName.English, listValues.Select(v => v.English), listCurrentIndex);
    public int AddOptionList(string optionName, IEnumerable<LocalizeStringPair> listValues, int listCurrentIndex) =>
      AddOptionList(optionName, listValues.Select(v => v.English), listCurrentIndex);
    public int AddOption(string englishOption, LocalizeStringPair optionValue, bool hiddenOption) => AddOption(englishOption);

  }
}
