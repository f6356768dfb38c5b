/*
 * A non-visual component that holds one ImageList of eleven keyed images, read from this
 * component's resources and owned by its components container; the container constructor also
 * registers the component with a host container, so it is disposed along with that host.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RhinoDLR_Python.Controls
{
    public class PythonImages : Component
    {
        private System.ComponentModel.IContainer components;

        public PythonImages()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        public PythonImages(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
		
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PythonImages));
            this.m_images_icons = new System.Windows.Forms.ImageList(this.components);
            //
            // m_images_icons
            //
            this.m_images_icons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_images_icons.ImageStream")));
            this.m_images_icons.Images.AddRange(global::RhinoDLR_Python.Properties.Resources.BlankImages(11)); // the icon art is missing: blank placeholders
            this.m_images_icons.TransparentColor = System.Drawing.Color.Transparent;
            this.m_images_icons.Images.SetKeyName(0, "python_package.ico");
            this.m_images_icons.Images.SetKeyName(1, "assembly_icon.png");
            this.m_images_icons.Images.SetKeyName(2, "package_icon.gif");
            this.m_images_icons.Images.SetKeyName(3, "module_icon.gif");
            this.m_images_icons.Images.SetKeyName(4, "function_icon.gif");
            this.m_images_icons.Images.SetKeyName(5, "enum_icon.gif");
            this.m_images_icons.Images.SetKeyName(6, "unknown_icon.gif");
            this.m_images_icons.Images.SetKeyName(7, "info_icon.png");
            this.m_images_icons.Images.SetKeyName(8, "property.png");
            this.m_images_icons.Images.SetKeyName(9, "event.png");
            this.m_images_icons.Images.SetKeyName(10, "empty.png");
        }
        #endregion

        /// <summary>
        /// Indices 0 to 9 carry the same keys as the browser control's designer list; index 10 adds
        /// "empty.png".
        /// </summary>
        public System.Windows.Forms.ImageList m_images_icons;
    }
}
