/*
 * Finds the menu item whose shortcut matches a key combination and clicks it. The search covers a
 * menu strip's items and their submenus depth first and stops at the first match.
 */
using System;
using System.Windows.Forms;

namespace GUI
{
  // This is a delicate balance between message filter causing a zillion 
  // shortcut checks with each message or these checks are centralized and
  // called manually.
  internal static class MenuShortcutManager
  {
    public static bool GenerateShortcutCommand(Keys iKeys, MenuStrip iBase)
    {
      foreach (Object oo in iBase.Items)
      {
        // Separators and other entries that are not menu items are skipped by the as cast.
        ToolStripMenuItem mi = oo as ToolStripMenuItem;
        if (mi != null)
        {
          if (GenerateShortcutCommand(iKeys, mi)) { return true; }
        }
      }
      return false;
    }

    private static bool GenerateShortcutCommand(Keys iKeys, ToolStripMenuItem iItem)
    {
      // The whole Keys value must match, modifiers included.
      if (iItem.ShortcutKeys == iKeys)
      {
        iItem.PerformClick();
        return true;
      }

      // Items whose Home, End, Page Up or Page Down key appears only as display text are matched
      // here. The text is compared without regard to case, so "PgUp" and "page up" both map to
      // Keys.PageUp.
      if (null != iItem.ShortcutKeyDisplayString)
      {
        switch (iItem.ShortcutKeyDisplayString.ToUpperInvariant())
        {
          case "HOME":
            if (iKeys == Keys.Home)
            {
              iItem.PerformClick();
              return true;
            }
            break;
          case "END":
            if (iKeys == Keys.End)
            {
              iItem.PerformClick();
              return true;
            }
            break;
          case "PGUP": case "PG UP": case "PAGE UP":
            if (iKeys == Keys.PageUp)
            {
              iItem.PerformClick();
              return true;
            }
            break;
          case "PGDN": case "PG DN": case "PAGE DOWN":
            if (iKeys == Keys.PageDown)
            {
              iItem.PerformClick();
              return true;
            }
            break;
        }
      }

      // An item's own shortcut is tested before any of its children.
      foreach (Object oo in iItem.DropDownItems)
      {
        ToolStripMenuItem mi = oo as ToolStripMenuItem;
        if (mi != null)
        {
          if (GenerateShortcutCommand(iKeys, mi)) { return true; }
        }
      }
      return false;
    }
  }
}
