/*
 * Modal dialog that lets the user choose between editing a block's linked source file and editing
 * its embedded definition. The constructor works out, from the definition's source archive,
 * whether the linked option is available, which message to show, and which file name to display.
 * The layout is then built. When the dialog closes, the linked radio button's state is copied into
 * EditLinkedFile. ShowForm reads that value.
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
    internal class EditLinkedAndEmbeddedForm : CommandDialog
    {
        readonly string m_linked_text;
        readonly string m_found_source_archive;
        readonly string m_label_file_name;
        readonly bool m_enable_linked;

        /// <summary>
        /// Shows the form as a modal dialog box with the correct Rhino owner.
        /// </summary>
        public static Result ShowForm(Window parent, RhinoDoc doc, InstanceDefinition definition, out bool editLinkedFile)
        {
            using (EditLinkedAndEmbeddedForm form = new EditLinkedAndEmbeddedForm(doc, definition))
            {
                Result dialog_result = form.ShowModal(parent ?? RhinoEtoApp.MainWindow);
                // Reports a linked edit only when the dialog returned Success and the linked radio
                // button was checked at close.
                editLinkedFile = (dialog_result == Result.Success && form.EditLinkedFile);
                return dialog_result;
            }
        }

        EditLinkedAndEmbeddedForm(RhinoDoc doc, InstanceDefinition definition)
        {
            // A null definition is treated as having no source file, which disables the linked
            // option.
            string source_archive = definition == null ? string.Empty : definition.SourceArchive.Trim();
            EditLinkedFile = !string.IsNullOrEmpty(source_archive);
            if(EditLinkedFile)
            {
                m_enable_linked = true;
                // Resolves the stored source name to a file path; if that fails, the label text
                // warns that the user will be asked to browse.
                m_found_source_archive = doc.FindFile(source_archive);

                if(!string.IsNullOrEmpty(m_found_source_archive))
                {
                    m_linked_text = Localization.LocalizeString("Edit linked file:", 56);
                }
                else
                {
                    m_linked_text = Localization.LocalizeString("The linked file cannot be found.  You will be prompted to browse for a file.", 55);
                }
            }
            else
            {
                m_linked_text = Localization.LocalizeString("Source file name is empty", this, 57);
                m_enable_linked = false;
            }

            // Shows the resolved path when one was found, otherwise the trimmed name as stored,
            // which is empty when the definition has no source.
            m_label_file_name = string.IsNullOrEmpty(m_found_source_archive)? source_archive : m_found_source_archive;
            InitializeComponent();
        }

        public bool EditLinkedFile { get; private set;}
        /// <summary>
        /// The embedded radio button shares the linked button's group and starts as its opposite.
        /// The 25-unit left padding indents each label set under its radio button. The Closing
        /// handler keeps the final choice.
        /// </summary>
        void InitializeComponent()
        {
            Title = Localization.LocalizeString("Edit Linked and Embedded Block", this, 58);
            MinimumSize = new Size(380, 180);

            RadioButtonLinked = new RadioButton
            {
                Text = Localization.LocalizeString("Launch another copy of Rhino to edit the linked file.", 59),
                Checked = EditLinkedFile,
                Enabled = m_enable_linked,
            };
            LableLinked = new Label { Text = m_linked_text ?? string.Empty };
            LableFileName = new Label { Text = m_label_file_name ?? string.Empty };

            RadioButtonEmbedded = new RadioButton(RadioButtonLinked)
            {
                Text = Localization.LocalizeString("Edit the embedded block definition.", 60),
                Checked = !RadioButtonLinked.Checked,
            };
            LableUnlink = new Label { Text = Localization.LocalizeString("This will permanently unlink the block definition from the linked file.", 61) };

            LinkedLabelsLayout = new TableLayout { Padding = new Padding(25, 0, 0, 0)};
            LinkedLabelsLayout.Rows.Add(new TableRow(LableLinked));
            LinkedLabelsLayout.Rows.Add(new TableRow(LableFileName));

            EmbeddedLabelsLayout = new TableLayout{Padding = new Padding(25, 0, 0, 0)};
            EmbeddedLabelsLayout.Rows.Add(new TableRow(LableUnlink));

            MainLayout = new TableLayout {Spacing = new Size(5, 5)};
            MainLayout.Rows.Add(new TableRow(RadioButtonLinked));
            MainLayout.Rows.Add(new TableRow(LinkedLabelsLayout));
            MainLayout.Rows.Add(new TableRow(RadioButtonEmbedded));
            MainLayout.Rows.Add(new TableRow(EmbeddedLabelsLayout));

            ContentPanel = new Panel { Content = MainLayout };
            Content = ContentPanel;

            Closing += (sender, args) =>
            {
                EditLinkedFile = RadioButtonLinked.Checked;
            };

        }

        public Panel ContentPanel { get; private set; }

        public TableLayout LinkedLabelsLayout { get; private set; }
        public TableLayout EmbeddedLabelsLayout { get; private set; }
        public TableLayout MainLayout { get; private set; }


        public RadioButton RadioButtonLinked { get; private set; }
        public Label LableLinked { get; private set; }
        public Label LableFileName { get; private set; }


        public RadioButton RadioButtonEmbedded { get; private set; }
        public Label LableUnlink { get; private set; }

    }
}
