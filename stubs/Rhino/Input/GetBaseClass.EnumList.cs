// Stand-in for the host's enum list options (Rhino.Input.Custom.GetBaseClass.AddOptionEnumList, GetSelectedEnumValue): a
// list option of the enum's value names.
using System;

namespace Rhino.Input.Custom
{
  public abstract partial class GetBaseClass
  {
    public int AddOptionEnumList<T>(string englishOptionName, T defaultValue) where T : struct, IConvertible =>
      AddOptionList(englishOptionName, Enum.GetNames(typeof(T)), Array.IndexOf(Enum.GetValues(typeof(T)), defaultValue));

    /// <summary>The value picked in the enum list option just chosen.</summary>
    public T GetSelectedEnumValue<T>() where T : struct, IConvertible =>
      (T)Enum.GetValues(typeof(T)).GetValue(Option().CurrentListOptionIndex);
  }
}
