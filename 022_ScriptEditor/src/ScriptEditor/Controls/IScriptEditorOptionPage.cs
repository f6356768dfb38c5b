#region

using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace ScriptEditor.Controls
{
    /// <summary>
    ///     Empty options page, override in child classes
    ///     to display your own options on the tools, options menu.
    /// </summary>
    internal abstract class IScriptEditorOptionPage
    {
        #region Public Methods and Properties
        public abstract string Name { get; }

        public abstract string Description { get; }

        /// <summary>
        /// The control shown for this page in the options dialog.
        /// </summary>
        public abstract Control Page { get; }
        #endregion
        
        /// <summary>
        /// Does nothing by default. Pages that hold editable state override it to persist their
        /// changes.
        /// </summary>
        public virtual void SaveSettings()
        {
        }

        public PropertyGrid CreateStandardPropertyGrid()
        {
            return new PropertyGrid
            {
                ToolbarVisible = false
            };
        }
    }
}
