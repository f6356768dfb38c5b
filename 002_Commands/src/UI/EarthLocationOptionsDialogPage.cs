/*
 * Shows and edits the latitude, longitude and elevation of the document's earth anchor point as a
 * document properties page. Each time the page becomes active the steppers are reloaded from the
 * document. On apply the anchor is read, its three fields are set from the steppers and it is
 * assigned back to the document. The controls are built once, on first request, and then reused.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;

namespace Commands.UI
{
  /// <summary>
  /// The "Location" page of the document properties: the latitude, longitude and elevation of the
  /// model's base point on the earth, written to the document on Apply.
  /// </summary>
  class EarthLocationOptionsDialogPage : OptionsDialogPage
  {
    readonly RhinoDoc m_doc;
    /// <summary>
    /// Latitude is held to -90..90 and longitude to -180..180, both to six decimals; elevation has
    /// no range set here.
    /// </summary>
    readonly NumericStepper m_latitude = new NumericStepper { MinValue = -90, MaxValue = 90, DecimalPlaces = 6 };
    readonly NumericStepper m_longitude = new NumericStepper { MinValue = -180, MaxValue = 180, DecimalPlaces = 6 };
    readonly NumericStepper m_elevation = new NumericStepper { DecimalPlaces = 3 };
    Control m_control;

    EarthLocationOptionsDialogPage(RhinoDoc doc) : base(Localization.LocalizeString("Location", 1330))
    {
      m_doc = doc;
    }

    public static void DocumentPropertiesDialogPages(RhinoDoc doc, System.Collections.Generic.List<OptionsDialogPage> pages)
    {
      // With no document no page is added and the list is left as it was.
      if (doc != null)
        pages.Add(new EarthLocationOptionsDialogPage(doc));
    }

    /// <summary>
    /// The trailing null row takes up spare height, so the three rows stay at the top.
    /// </summary>
    public override object PageControl => m_control ?? (m_control = new TableLayout
    {
      Padding = new Padding(8),
      Spacing = new Size(6, 6),
      Rows =
      {
        new TableRow(new Label { Text = Localization.LocalizeString("Latitude:", 1331) }, m_latitude),
        new TableRow(new Label { Text = Localization.LocalizeString("Longitude:", 1332) }, m_longitude),
        new TableRow(new Label { Text = Localization.LocalizeString("Elevation:", 1336) }, m_elevation),
        null
      }
    });

    /// <summary>
    /// Reloading on each activation shows changes made to the anchor elsewhere; deactivation leaves
    /// the stepper values as they are.
    /// </summary>
    public override bool OnActivate(bool active)
    {
      if (active)
      {
        var anchor = m_doc.EarthAnchorPoint;
        m_latitude.Value = anchor.EarthBasepointLatitude;
        m_longitude.Value = anchor.EarthBasepointLongitude;
        m_elevation.Value = anchor.EarthBasepointElevation;
      }
      return true;
    }

    public override bool OnApply()
    {
      var anchor = m_doc.EarthAnchorPoint;
      anchor.EarthBasepointLatitude = m_latitude.Value;
      anchor.EarthBasepointLongitude = m_longitude.Value;
      anchor.EarthBasepointElevation = m_elevation.Value;
      m_doc.EarthAnchorPoint = anchor;
      return true;
    }
  }
}
