/*
 * Inserts a chosen block at a picked point and fills its attribute user strings from prompts.
 * Definitions are listed by index and optional name, and the chosen entry's index is recovered by
 * matching the returned string. Text objects in the definition are scanned for UserText fields
 * that name Block, and their arguments give each key and an optional default. Each key is then
 * prompted for before the attributes are committed.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestTitleBlock : Command
  {
    public override string EnglishName => "TestTitleBlock";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      int count = doc.InstanceDefinitions.Count;
      if (count < 1)
      {
        RhinoApp.WriteLine("No instances");
        return Result.Failure;
      }

      List<string> items = new List<string>(count);
      for (int i=0; i<count; i++)
      {
        string n = doc.InstanceDefinitions[i].Name;
        string item = $"{i}";
        if (!string.IsNullOrWhiteSpace(n))
          item = $"{item} {n}";
        items.Add(item);
      }

      // ShowListBox returns null when the user cancels.
      var select_item = Dialogs.ShowListBox("Block", "Select block", items) as string;
      if (select_item == null)
        return Result.Cancel;

      int selected_index = -1;
      for(int i=0; i<items.Count; i++)
      {
        if(items[i]==select_item)
        {
          selected_index = i;
          break;
        }
      }
      if (selected_index < 0)
        return Result.Failure;

      Dictionary<string, string> user_strings = new Dictionary<string, string>();
      var definition = doc.InstanceDefinitions[selected_index];
      var objs = definition.GetObjects();
      foreach (var obj in objs)
      {
        Rhino.DocObjects.TextObject text_object = obj as Rhino.DocObjects.TextObject;
        if (text_object != null)
        {
          var text_entity = text_object.TextGeometry;
          var text = text_entity.RichText;
          int index = 0; 
          while (true)
          {
            // Each pass handles one field that ends at the first ')' after UserText. For
            // UserText(Block, Title, Untitled), the text after the first comma past Block is
            // Title, Untitled, which gives key Title with default Untitled. A single entry gives a
            // key with no default, three or more entries are ignored, and a repeated key keeps its
            // last value.
            int ix = text.IndexOf("UserText", index, System.StringComparison.OrdinalIgnoreCase);
            if (ix < 0)
              break;

            int block_index = text.IndexOf("Block", ix, System.StringComparison.OrdinalIgnoreCase);
            int paren_index = text.IndexOf(')', ix);
            if (block_index < 0 || paren_index < 0)
              break;

            // Searching resumes at the closing parenthesis. A Block found only after that
            // parenthesis leaves this field unparsed.
            index = paren_index;
            if (block_index < paren_index)
            {
              int comma_index = text.IndexOf(',', block_index);
              if (comma_index > block_index)
              {
                if (comma_index < paren_index)
                {
                  string us = text.Substring(comma_index + 1, paren_index - comma_index - 1).Trim();
                  if(!string.IsNullOrWhiteSpace(us))
                  {
                    string[] us_segments = us.Split(',');
                    if (us_segments.Length == 1)
                      user_strings[us.Trim()] = null;
                    if (us_segments.Length == 2)
                      user_strings[us_segments[0].Trim()] = us_segments[1].Trim();
                  }
                }
              }
            }


          }
        }
      }

      Point3d tbpt;
      var rc = RhinoGet.GetPoint("Insertion point", false, out tbpt);
      if (rc != Rhino.Commands.Result.Success)
        return rc;
      var instance_transform = Transform.Translation(tbpt.X, tbpt.Y, tbpt.Z);
      // The list was built in definition order, so the selected list index is also the definition
      // index.
      var tb_id = doc.Objects.AddInstanceObject(selected_index, instance_transform);
      var tb = doc.Objects.FindId(tb_id);

      GetString gs = new GetString();
      foreach (var key in user_strings.Keys)
      {
        gs.SetCommandPrompt(key);
        if (user_strings[key] != null)
          gs.SetDefaultString(user_strings[key]);
        else
          gs.SetDefaultString("");
        // If the prompt does not return a string, a single space is stored for the key.
        string s = " ";
        if (gs.GetLiteralString() == GetResult.String)
          s = gs.StringResult();

        tb.Attributes.SetUserString(key, s);
      }

      // CommitChanges writes the changed attributes back to the document object.
      tb.CommitChanges();
      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
