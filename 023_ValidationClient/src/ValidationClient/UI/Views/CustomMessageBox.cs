/*
 * Base dialog for simple message boxes: a white, padded body panel stacked above a horizontal row
 * of buttons. Subclasses put their message in through the Content property, which fills only the
 * body, and pass their buttons to SetButtons.
 */
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;

namespace ValidationClient.UI.Views
{
  class CustomMessageBox : Dialog
  {
    private readonly Panel m_body;
    private readonly StackLayout m_button_layout;

    /// <summary>
    /// Hides the dialog's own Content so callers fill only the body panel. The whole layout is set
    /// once through base.Content in the constructor.
    /// </summary>
    public Control Content
    {
      get { return m_body.Content; }
      set { m_body.Content = value; }
    }
    public List<TextControl> buttons {get;set;}

    /// <summary>
    /// Clears the button row first, so calling this again replaces the buttons rather than adding
    /// to them. A non-null default button also becomes the dialog's DefaultButton and takes focus.
    /// </summary>
    protected void SetButtons(List<TextControl> buttons, Button defaultButton)
    {
      m_button_layout.Items.Clear();
      foreach (var button in buttons)
      {
        m_button_layout.Items.Add(button);
      }

      if (defaultButton != null)
      {
        DefaultButton = defaultButton;
        defaultButton.Focus();
      }
    }

    public CustomMessageBox()
    {
      var layout = new StackLayout
      {
        Orientation = Orientation.Vertical,
        HorizontalContentAlignment = HorizontalAlignment.Center,
        Items =
        {
          // head/body
          new StackLayoutItem
          {
            Control = (m_body = new Panel
            {
              BackgroundColor = Color.FromArgb(255, 255, 255, 255),
              Padding = 40
            })
          },
          // buttons
          new StackLayoutItem
          {
            Control = (m_button_layout = new StackLayout
            {
              Orientation = Orientation.Horizontal,
              VerticalContentAlignment = VerticalAlignment.Center,
              Padding = 10,
              Spacing = 10
            })
          }
        }
      };
      base.Content = layout;
    }
  }
}
