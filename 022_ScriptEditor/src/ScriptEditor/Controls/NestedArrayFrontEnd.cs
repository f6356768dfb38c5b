using System;
using Syntax.Snippets;
namespace ScriptEditor.Controls
{
    //*********************************************************************************************
    /// <summary>
    /// A user control for building the front-end of a snippet
    /// </summary>
    //*********************************************************************************************
    partial class NestedArrayFrontEnd : BaseSnippetControl
    {
        /// <summary>
        /// The snippet context we want to control in this user control
        /// </summary>
        //*****************************************************************************************
        protected NestedArrayLoopSnippet m_Snippet = new NestedArrayLoopSnippet();

        public NestedArrayFrontEnd()
        {
            InitializeComponent();
        }

        //*****************************************************************************************
        /// <summary>
        /// Performs the face-back data exchange
        /// </summary>
        //*****************************************************************************************
        public override void TransposeBackEndData()
        {
            try {
                // Each Checked or Text assignment below fires ChangedEvent, which writes the
                // controls back into m_Snippet. With m_Snippet null that write throws and is
                // swallowed, so a half-loaded form never overwrites the snippet's remaining
                // fields.
                NestedArrayLoopSnippet tmpLocalSnippet = m_Snippet;
                m_Snippet = null;
                this.chkFullIteration.Checked = tmpLocalSnippet.m_FullIteration;
                this.chkPreventSimilar.Checked = tmpLocalSnippet.m_PreventSimilar;
                this.txtArrayVariable.Text = tmpLocalSnippet.m_ArrayName;
                this.txtVariableA.Text = tmpLocalSnippet.m_IterationVariableA;
                this.txtVariableB.Text = tmpLocalSnippet.m_IterationVariableB;
                // The snippet is reattached only once all five controls hold its values.
                m_Snippet = tmpLocalSnippet;
            } catch (Exception) {
            }
        }

        //*****************************************************************************************
        /// <summary>
        /// Performs the back-face data exchange
        /// </summary>
        //*****************************************************************************************
        public override void TransposeFrontEndData()
        {
            try {
                m_Snippet.m_FullIteration = this.chkFullIteration.Checked;
                m_Snippet.m_PreventSimilar = this.chkPreventSimilar.Checked;
                m_Snippet.m_ArrayName = this.txtArrayVariable.Text;
                m_Snippet.m_IterationVariableA = this.txtVariableA.Text;
                m_Snippet.m_IterationVariableB = this.txtVariableB.Text;
                // Raised only after all five fields are written, so listeners see a consistent
                // set.
                m_Snippet.OnSnippetSourceChanged();
            } catch (Exception) {
            }
        }

        //*****************************************************************************************
        /// <summary>
        /// Performs the visual update of the front-end controls
        /// </summary>
        //*****************************************************************************************
        public override void UpdateUI()
        {
            try {
                // Prevent similar applies only with complete comparison. Its checked state is kept
                // while it is disabled and is still copied to the snippet.
                this.chkPreventSimilar.Enabled = this.chkFullIteration.Checked;
                this.HighlightControl(this.txtArrayVariable);
                this.HighlightControl(this.txtVariableA);
                this.HighlightControl(this.txtVariableB);
            } catch (Exception) {
            }
        }

        //*****************************************************************************************
        /// <summary>
        /// Attaches the backend snippet context to the user control
        /// Exchanges data in the backend and subsequently front-end snippet and its controls
        /// </summary>
        /// <param name="iSnippet">The snippet to apply the user control</param>
        //*****************************************************************************************
        public void LoadSnippet(NestedArrayLoopSnippet iSnippet)
        {
            // Replaces the default snippet created with the control. The data is loaded before
            // UpdateUI, so the enabled state matches the loaded checkbox.
            m_Snippet = iSnippet;
            TransposeBackEndData();
            UpdateUI();
        }

        //*****************************************************************************************
        /// <summary>
        /// A simple clicked event to call the data exchange and update functions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //*****************************************************************************************
        private void ChangedEvent(object sender, EventArgs e)
        {
            // Every keystroke or check change copies all five values into the snippet, not just
            // the edited one.
            UpdateUI();
            TransposeFrontEndData();
        }
    }
}
