/*
 * Adds an annotation properties page that appears only while a test setting is on, supplies a
 * resource icon and title, and forwards each page update to one panel created on first use.
 */
using System.Drawing;
using Commands.Commands.Developer;
using Rhino.UI;

namespace Commands.UI
{
  class TestTextEditPropertiesPage : ObjectPropertiesPage
  {
    TestTextObjectPropertiesPanel m_edit_panel;

    public override string PageIconEmbeddedResourceString => "Commands.Resources.test-resolution.ico";

    public override Icon PageIcon(Size sizeInPixels) => DrawingUtilities.IconFromResource(PageIconEmbeddedResourceString, sizeInPixels, GetType().Assembly);


    public override string EnglishPageTitle => "Test Annotation edit";

    public override object PageControl => Panel;

    /// <summary>
    /// Created on first access and reused for every later control request and update.
    /// </summary>
    TestTextObjectPropertiesPanel Panel => m_edit_panel ?? (m_edit_panel = new TestTextObjectPropertiesPanel(this));

    /// <summary>
    /// Both must hold: the static test setting enabled and the selection including an annotation.
    /// </summary>
    public override bool ShouldDisplay(ObjectPropertiesPageEventArgs e) => TestShowTestAnnotationPropertiesPanel.Instance.Use && e.IncludesObjectsType(Rhino.DocObjects.ObjectType.Annotation);

    public override void UpdatePage(Rhino.UI.ObjectPropertiesPageEventArgs e) => Panel.UpdatePage(e);

    public override Rhino.DocObjects.ObjectType SupportedTypes => Rhino.DocObjects.ObjectType.Annotation;
  }
}
