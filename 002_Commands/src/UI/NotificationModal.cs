/*
 * Shows a Rhino notification as a dialog and reports the user's choice through the notification's
 * ButtonClicked callback. The constructor builds the buttons and then calls _refreshView, which
 * fills in titles, visibility, message and severity icon. It calls _refreshView again whenever the
 * notification raises PropertyChanged. The confirm and alternate buttons report their choice
 * directly. Any other close, including Cancel or Escape, goes through Modal_Closing and reports
 * Default. The exception is SilentClose, which suppresses that report for one close through the
 * shared _silentClose flag.
 */
using System;
using System.ComponentModel;
using Rhino;
using Rhino.Runtime.Notifications;
using Rhino.UI;
using Eto.Forms;
using Eto.Drawing;
using Notification = Rhino.Runtime.Notifications.Notification;

namespace Commands.UI
{
    class NotificationModal : AutoSizingDialogCommands<bool>
    {
        Button _cancelButton;
        Button _confirmButton;
        Button _alternateButton;
        ImageView _imageView;
        Label _messageLabel;
        /// <summary>
        /// Set only by SilentClose and cleared after each close, so it affects exactly one close.
        /// </summary>
        bool _silentClose = false;

        public Notification Notification { get; private set; }
        
        public NotificationModal(Notification notification, bool centerOnScreen = true)
        {
            if (centerOnScreen)
            {
                RectangleF bounds = Screen.Bounds;
                // Places the dialog so that its client size, as known at construction, is centred
                // on the screen's middle point.
                Location = new Point((int)bounds.MiddleX - ClientSize.Width / 2, (int)bounds.MiddleY - ClientSize.Height / 2);
            }
            
            this.Notification = notification;
            
            // Every close, whether from Cancel, Escape, the window frame or Close(), passes
            // through Modal_Closing.
            Closing += Modal_Closing;

            if (Rhino.Runtime.HostUtils.RunningOnWindows)
            {
                // On Windows the command window caret is reactivated after the dialog closes, so
                // typing returns to the command line.
                this.Closed += (sender, args) =>
                {
                    UnsafeNativeMethods.CRhinoApp_ActivateCommandWindowCaret();
                };
            }
            
            _cancelButton = new Button();
            // Cancel does not call ButtonClicked itself; closing triggers Modal_Closing, which
            // reports Default.
            _cancelButton.Click += (sender, e) => this.Close();
            // Making Cancel the abort button lets Escape take the same close-and-report-Default
            // path.
            this.AbortButton = _cancelButton;
            
            _confirmButton = new Button();
            // Invoked without a null check; _refreshView hides this button whenever ButtonClicked
            // is null, so it cannot be clicked then.
            _confirmButton.Click += (sender, e) => Notification.ButtonClicked(ButtonType.Confirm);
            
            _alternateButton = new Button();
            _alternateButton.Click += (sender, e) => Notification.ButtonClicked(ButtonType.Alternate);
            
            _messageLabel = new Label();
            _imageView = new ImageView() { Height = 64, Width = 64 };

            // Must run after all controls exist, because it sets their text and visibility, and
            // before the layout is built.
            _refreshView();

            // Keeps titles, buttons, message and icon in step with later changes to the
            // notification while the dialog is open.
            notification.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
            {
                _refreshView();
            };

            Button a;
            Button b;
            // On macOS Cancel comes before Confirm; on other platforms Confirm comes first. In
            // both cases the pair sits after the null entry, away from the alternate button.
            if (Application.Instance.Platform.IsMac)
            {
                a = _cancelButton;
                b = _confirmButton;
            }
            else
            {
                a = _confirmButton;
                b = _cancelButton;
            }
            
            Content = new StackLayout
            {
                Orientation = Orientation.Vertical,
                Padding = 10,
                Spacing = 10,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                
                Items =
                {
                    new StackLayout
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 10,
                        Items =
                        {
                            new StackLayoutItem(_imageView, VerticalAlignment.Center),
                            
                            new StackLayout
                            {
                                Orientation = Orientation.Vertical,
                                Padding = 10,
                                Spacing = 10,
                                ClientSize = new Size(360, -1),
                                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                                
                                Items =
                                {
                                    _messageLabel
                                }
                            }
                        }
                    },
                    
                    new StackLayout
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 10,
                        Items =
                        {
                            _alternateButton,
                            null,
                            a,
                            b
                        }
                    }
                }
            };
        }
        
        public void SilentClose()
        {
            // Marks this close as programmatic so Modal_Closing skips the Default callback.
            _silentClose = true;
            try
            {
                Close();
            }
            catch (InvalidOperationException)
            {
                // we can ignore this if we can't close window
            }
        }
        
        void Modal_Closing(object modal, CancelEventArgs eventArgs)
        {
            // If the dialog is closed without a selection being made we treat it as the default button being pressed.

            if (!_silentClose)
            {
                // Uses ?.Invoke because ButtonClicked may be null; the notification then receives
                // no result.
                Notification.ButtonClicked?.Invoke(ButtonType.Default);
            }

            // Reset here so that a later user close of a reused dialog reports Default again.
            _silentClose = false;
        }

        void _refreshView()
        {
            // Only a null title falls back to the localized "Cancel"; an empty title leaves the
            // button blank.
            _cancelButton.Text = Notification.CancelButtonTitle ?? Localization.LocalizeString("Cancel", 1296);
            
            if (string.IsNullOrEmpty(Notification.ConfirmButtonTitle) || Notification.ButtonClicked == null)
            {
                _confirmButton.Visible = false;
                // Clearing DefaultButton stops Enter from triggering a hidden confirm button.
                DefaultButton = null;
            }
            else
            {
                _confirmButton.Visible = true;
                DefaultButton = _confirmButton;
                _confirmButton.Text = Notification.ConfirmButtonTitle;
            }
            
            if (string.IsNullOrEmpty(Notification.AlternateButtonTitle) || Notification.ButtonClicked == null)
            {
                _alternateButton.Visible = false;
            }
            else
            {
                _alternateButton.Visible = true;
                _alternateButton.Text = Notification.AlternateButtonTitle;
            }

            Title = Notification.Title;
            _messageLabel.Text = Notification.Message;
            // Maps the severity to a resource name, e.g. Warning gives
            // "Commands.Resources.warning128_128.png". Unlisted values fall back to the info icon.
            string severity = string.Empty;
            switch (Notification.SeverityLevel)
            {
                case Notification.Severity.Debug:
                    severity = "debug";
                    break;
                case Notification.Severity.Information:
                    severity = "info";
                    break;
                case Notification.Severity.Warning:
                    severity = "warning";
                    break;
                case Notification.Severity.Serious:
                    severity = "serious";
                    break;
                case Notification.Severity.Critical:
                    severity = "critical";
                    break;
                default:
                    severity = "info";
                    break;
            }
            _imageView.Image = Icon.FromResource($"Commands.Resources.{severity}128_128.png", this.GetType().Assembly);
        }
    }

}
