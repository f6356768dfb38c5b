/*
 * Modal prompt warning that another copy of Rhino will open to edit a linked block, with a
 * checkbox to skip this question in future; ShowForm returns the dialog result and the checkbox
 * state.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.UI;
using Rhino.UI.Forms;

namespace BlockEdit.UI
{
    internal class PromptShellExecuteForm : CommandDialog
    {
        /// <summary>
        /// Shows the form as a modal dialog box with the correct Rhino owner.
        /// </summary>
        public static Result ShowForm(Window parent, out bool dontAskAgain)
        {
            using (var form = new PromptShellExecuteForm())
            {
                var result = form.ShowModal(parent ?? RhinoEtoApp.MainWindow);
                // The checkbox state is passed out whatever the dialog result, as captured by the
                // Closing handler.
                dontAskAgain = form.DontAskAgain;
                return result;
            }
        }

        PromptShellExecuteForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The null first cell in the second row places the checkbox under the message rather than
        /// under the image. The Checked == true test maps Eto's nullable checkbox state to false
        /// when it has no value.
        /// </summary>
        void InitializeComponent()
        {
            Title = Localization.LocalizeString("Edit Linked Block", this, 62);
            Resizable = false;
            QuestionImage = BlockEditPlugIn.GetImage("BlockEdit.resources.question.png");
            QuestionImageView = new ImageView {Image = QuestionImage};
            MessageLabel = new Label { Text = Localization.LocalizeString("Another copy of Rhino will be opened to edit this linked block.", this, 63), VerticalAlignment = VerticalAlignment.Center};
            DontAskCheckBox = new CheckBox { Text = Localization.LocalizeString("Don't ask this question again, just launch Rhino and edit the block", this, 64)};

            MainLayout = new TableLayout {Spacing = new Size(5, 5)};
            MainLayout.Rows.Add(new TableRow(QuestionImageView, MessageLabel));
            MainLayout.Rows.Add(new TableRow(null, DontAskCheckBox));
            ContentPanel = new Panel { Padding = new Padding(10), Content = MainLayout };
            Content = ContentPanel;
            Closing += (sender, args) =>
            {
                DontAskAgain = DontAskCheckBox.Checked == true;
            };
        }

        public bool DontAskAgain { get; private set; }
        public Panel ContentPanel { get; private set; }
        public TableLayout MainLayout { get; private set; }

        public Image QuestionImage { get; private set; }
        public ImageView QuestionImageView { get; private set; }
        public Label MessageLabel { get; private set; }
        public CheckBox DontAskCheckBox { get; private set; }
    }
}
