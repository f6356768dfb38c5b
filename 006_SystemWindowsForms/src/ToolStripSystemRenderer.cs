/*
 * Declares a tool strip renderer adding no members beyond its ToolStripRenderer base.
 */
namespace System.Windows.Forms
{
    public class ToolStripSystemRenderer : ToolStripRenderer
    {
        public ToolStripSystemRenderer()
        {
        }
    }
}
