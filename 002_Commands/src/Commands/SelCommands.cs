using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;


namespace Commands.Commands
{
  /// <summary>
  /// Example command that select objects by user text key.
  /// </summary>
  public class SelKey : SelCommand
  {
    static SelKey g_instance;
    private string Key { get; set; }
    
    public SelKey()
    {
      g_instance = this;
    }

    ///<summary>The only instance of the SelKey command.</summary>
    public static SelKey Instance
    {
      get { return g_instance; }
    }

    public override string EnglishName
    {
      get { return "SelKey"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Cleared first so a cancelled prompt leaves no key from an earlier run.
      Key = null;

      var gs = new GetString();
      gs.SetCommandPrompt(Localization.LocalizeString("Enter Text Key", 1313));
      gs.Get();
      if (gs.CommandResult() != Result.Success)
        return gs.CommandResult();

      Key = gs.StringResult();
      // An empty key would match nothing useful, so the command stops before any selection.
      if (String.IsNullOrEmpty(Key))
        return Result.Nothing;

      return base.RunCommand(doc, mode);
    }

    protected override bool SelFilter(RhinoObject rhObj)
    {
      var rc = false;
      if (rhObj != null)
      {
        var val = rhObj.Attributes.GetUserString(Key);
        // An object matches when it carries the key with any non-empty value.
        rc = !String.IsNullOrEmpty(val);
      }
      return rc;
    }
  }

  /// <summary>
  /// Example command that select objects based on a key and value pair.
  /// </summary>
  public class SelKeyValue : SelCommand
  {
    static SelKeyValue _instance;
    private string Key { get; set; }
    private string Value { get; set; }
    
    public SelKeyValue()
    {
      _instance = this;
    }

    /// <summary>The only instance of the SelKeyValue command.</summary>
    public static SelKeyValue Instance
    {
      get { return _instance; }
    }

    public override string EnglishName
    {
      get { return "SelKeyValue"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Key = null;

      var gs = new GetString();
      gs.SetCommandPrompt(Localization.LocalizeString("Enter Text Key", 1324));
      gs.Get();
      if (gs.CommandResult() != Result.Success)
        return gs.CommandResult();

      Key = gs.StringResult();
      if (String.IsNullOrEmpty(Key))
        return Result.Nothing;

      Value = null;
      gs.SetCommandPrompt(Localization.LocalizeString("Enter Text Value", 1343));
      gs.Get();
      if (gs.CommandResult() != Result.Success)
        return gs.CommandResult();

      Value = gs.StringResult();
      // An empty value is allowed here and matches objects whose value for the key is empty.
      if (String.IsNullOrEmpty(Value))
        Value = string.Empty;


      return base.RunCommand(doc, mode);
    }

    protected override bool SelFilter(RhinoObject rhObj)
    {
      if (rhObj == null)
        return false;

      var val = rhObj.Attributes.GetUserString(Key);
      // A direct match wins first; a missing key then returns false before any formula test.
      if (val == Value)
        return true;
      if (val == null)
        return false;

      //Only text field formulas are processed further
      const string strPrefix = "%<";
      const string strPostfix = ">%";
      // Only values wrapped in "%<" and ">%" are evaluated, and the evaluated text must equal the
      // search value.
      if (!val.StartsWith(strPrefix) || !val.EndsWith(strPostfix))
        return false;

      //Process the text field formula (ie %<Name>%) and store the result in pv
      var pv = RhinoApp.ParseTextField(val, rhObj, null);

      //Now see if the processed value is also a match here
      return Value == pv;
    }

  }
  

  /// <summary>
  /// Example command that select objects based on a user text key's value.
  /// </summary>
  public class SelValue : SelCommand
  {
    static SelValue g_instance;
    private string Value { get; set; }
    
    public SelValue()
    {
      g_instance = this;
    }

    /// <summary>The only instance of the SelValue command.</summary>
    public static SelValue Instance
    {
      get { return g_instance; }
    }

    public override string EnglishName
    {
      get { return "SelValue"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Value = null;

      var gs = new GetString();
      gs.SetCommandPrompt(Localization.LocalizeString("Enter Text Value", 1356));
      gs.Get();
      if (gs.CommandResult() != Result.Success)
        return gs.CommandResult();

      Value = gs.StringResult();
      // An empty search value matches any key whose stored value is empty.
      if (string.IsNullOrEmpty(Value))
        Value = string.Empty;
      
      return base.RunCommand(doc, mode);
    }

    private bool IsFormula(string str)
    {
      //can not parse a value that is not a string
      if (str == null)
        return false;
      return (str.StartsWith("%<") && str.EndsWith(">%"));
    }

    protected override bool SelFilter(RhinoObject rhObj)
    {
      if (rhObj == null)
        return false;

      // ToDictionary is the helper below, converting every user string key to a dictionary entry.
      var values = rhObj.Attributes.GetUserStrings().ToDictionary();
      var directmatch = values.ContainsValue(Value);
      if (directmatch)
        return true;

      var vals = from kv in values
                 where kv.Value.StartsWith("%<")
                 where IsFormula(kv.Value)
                 select RhinoApp.ParseTextField(kv.Value, rhObj, null);    //parse individual keys that have dot field formulas and store the actual result
                                 
      return vals.Any(processedvalue => processedvalue == Value); //only pick keys whose actual values match the search string
    }
  }

  public static class NameValueCollectionHelper
  {
    public static Dictionary<string, string> ToDictionary(this NameValueCollection nvc)
    {
      // Takes the value nvc[k] for each key, so a key with several values yields them joined into
      // one string.
      return nvc.AllKeys.ToDictionary(k => k, k => nvc[k]);
    }
  }
}
