/*
 * Asks the user, one style at a time, whether to delete each annotation style: first the
 * referenced ones, then the unreferenced ones. Each accepted style is collected in stylesToDelete,
 * and referenced styles get a warning that their objects go too. The loop ends early on a "to all"
 * answer or on Cancel. The result is true only when something is to be deleted, and Cancel always
 * returns false.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Rhino;
using Rhino.UI;

namespace Commands.UI.AnnotationStyles
{
  internal static class ConfirmDeleteDialog
  {
    public static bool Show(Eto.Forms.Control parent, List<StyleViewModel> referenced,
      List<StyleViewModel> unreferenced, out List<StyleViewModel> stylesToDelete)
    {
      stylesToDelete = new List<StyleViewModel>();
      int count = referenced.Count + unreferenced.Count;
      Assembly asm = typeof(ConfirmDeleteDialog).Assembly;

      for (int i = 0; i < count; i++)
      {
        // One index walks both lists: with 2 referenced and 3 unreferenced styles, i = 3 picks
        // unreferenced[1].
        var svm = i < referenced.Count ? referenced[i] : unreferenced[i - referenced.Count];
        bool isReferenced = i < referenced.Count;
        // The "to all" choices are only offered while more than one style is left; with count 3
        // they show for i = 0 and 1 but not for i = 2.
        bool canDoToAll = count - i > 1;

        string styleName = svm.Name;
        if (string.IsNullOrWhiteSpace(styleName))
        {
          styleName = Localization.LocalizeString("Unknown style name", asm, 1104);
        }
        string eol = Environment.NewLine;
        var line1 = isReferenced
          ? string.Format(Localization.LocalizeString("There are annotation objects referencing style \"{0}\".{1}Do you want to delete the objects and annotation style?{1}{1}To delete the objects and annotation style, click Yes.{1}To cancel the request, click No.", asm, 1105), styleName, eol)
          : string.Format(Localization.LocalizeString("Are you sure you want to delete the annotation{1}style {0}?", asm, 1106), styleName, eol);
        var title = isReferenced
          ? Localization.LocalizeString("Objects Referencing Annotation Style", asm, 1107)
          : Localization.LocalizeString("Confirm Delete", asm, 1109);
        using (var dlg =
          new YesNoDialog(line1, title, canDoToAll, false))
        {
          dlg.ShowModal(parent);

          var result = dlg.Result;
          switch (result)
          {
              case YesNoResult.Yes:
                stylesToDelete.Add(svm);
                break;
              case YesNoResult.YesToAll:
                // Adds the current style and every later one, referenced or not, without asking
                // again.
                while (i < count)
                {
                  var svm2 = i < referenced.Count ? referenced[i] : unreferenced[i - referenced.Count];
                  stylesToDelete.Add(svm2);
                  i++;
                }
                return true;
              case YesNoResult.No:
                  continue;
              case YesNoResult.NoToAll:
                  return stylesToDelete.Count > 0;
              case YesNoResult.Cancel:
                  return false;
          }
        }
      }
      return stylesToDelete.Count > 0;
    }
  }
}
