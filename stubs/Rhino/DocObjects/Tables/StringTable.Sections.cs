// Stand-in for the host's document strings in sections (RhinoDoc.Strings.SetString/GetValue with a section): kept
// under the key "section\entry", as the host keeps them.
namespace Rhino.DocObjects.Tables
{
  public partial class StringTable
  {
    public string SetString(string section, string entry, string value) => SetString(section + "\\" + entry, value);
    public string GetValue(string section, string entry) => GetValue(section + "\\" + entry);
  }
}
