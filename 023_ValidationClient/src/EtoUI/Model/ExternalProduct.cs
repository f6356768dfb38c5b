/*
 * Supplies the fixed list of other programs a user can say they use, each a localized name with an
 * integer Id. The chosen Ids end up in Registration.ProductIds, which Save writes as a comma list
 * and GetPostData sends under the key s. DbContext enumerates this once and keeps the list.
 */
using System.Collections.Generic;
using Rhino.UI;

namespace EtoUI.Model
{
  /// <summary>
  /// Plain data holder; Name is what the form shows and Id is what is stored and sent, so Ids must
  /// stay stable once users have saved selections.
  /// </summary>
  public class ExternalProduct
  {
    public string Name { get; set; }
    public int Id { get; set; }

    /// <summary>
    /// Each call walks the iterator anew, building new objects and localizing every name again;
    /// DbContext.ExternalProducts turns it into a list on first read so this happens once per
    /// DbContext.
    /// </summary>
    public static IEnumerable<ExternalProduct> GetExternalProducts()
    {
      // Entries are ordered alphabetically by English name, ignoring case, while Ids follow no
      // order: the first entry has Id 15.
      yield return new ExternalProduct() { Name = Localization.LocalizeString("3D Studio Max", 100), Id = 15};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("AeroHydro", 101), Id = 46};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Alias Studio", 102), Id = 3};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Alibre", 103), Id = 30};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("ALPHACAM", 104), Id = 42};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("ArchiCAD", 105), Id = 32};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("ArtCAM", 106), Id = 44};
      // The 48 Ids are unique and span 1 to 52 with 10, 11, 23 and 24 absent, so an Id cannot be
      // used as an index into this list.
      yield return new ExternalProduct() { Name = Localization.LocalizeString("AutoCAD or Clone", 107), Id = 1 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Autodesk Inventor", 108), Id = 2};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Autoship", 109), Id = 47 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Blender", 110), Id = 35};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("BobCAD", 111), Id = 43};
      // Plain names such as this one still pass through localization, so a translation table may
      // supply a different display name while the Id stays the same.
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Brazil", 112), Id = 52};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Bryce", 113), Id = 21};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("CADKEY", 114), Id = 31};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("CATIA", 115), Id = 6};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Cimatron", 116), Id = 39};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Cinema 4D", 117), Id = 36 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("DelCAM", 118), Id = 40 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("EdgeCAM", 119), Id = 41 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("FastShip/FastYacht", 120), Id = 50};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Form-Z", 121), Id = 17};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Infini-3D", 122), Id = 19};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("IntelliCad", 123), Id = 29};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("JewelCAD", 124), Id = 45};
      // The second argument to LocalizeString runs 100 to 147 in list order here, one per entry,
      // separate from the Id field.
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Lightwave", 125), Id = 16};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Mastercam", 126), Id = 12};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Maxsurf", 127), Id = 48};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Maya", 128), Id = 14 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Mechanical Desktop", 129), Id = 25};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Microstation", 130), Id = 26};
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Poser", 131), Id = 37 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Pro/E", 132), Id = 8 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Revit", 133), Id = 34 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("RhinoCAM", 134), Id = 38 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("SDRC IDEAS", 135), Id = 9 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("ShipConstructor", 136), Id = 49 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Sketchup", 137), Id = 33 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Softimage", 138), Id = 18 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Solid Edge", 139), Id = 4 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("SolidWorks", 140), Id = 5 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("SurfCAM", 141), Id = 13 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("TrueSpace", 142), Id = 20 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("TurboCAD", 143), Id = 27 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Unigraphics", 144), Id = 7 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("VectorWorks", 145), Id = 28 };
      yield return new ExternalProduct() { Name = Localization.LocalizeString("Vellum", 146), Id = 22 };
      // The iterator ends after this entry, so adding a product means adding a yield line with an
      // unused Id and a new localization number.
      yield return new ExternalProduct() { Name = Localization.LocalizeString("VRay", 147), Id = 51};
    }
  }
}
