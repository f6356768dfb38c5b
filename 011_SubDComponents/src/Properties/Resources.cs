// The folder's icons, which are missing: blank placeholders made in code.
using System.Drawing;

namespace XformComponents.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// Each call makes a new 24-by-24 bitmap. Every property read therefore returns a fresh
        /// image, which the caller owns.
        /// </summary>
        static Bitmap Blank() => new Bitmap(24, 24);

        internal static Bitmap MeshFromSubD_24x24 => Blank();
        internal static Bitmap SubDFromMesh_24x24 => Blank();
        internal static Bitmap SubDControlPolygon_24x24 => Blank();
        internal static Bitmap SubDEdges_24x24 => Blank();
        internal static Bitmap QuadRemeshPropertiesParameter_24x24 => Blank();
        internal static Bitmap TransformComponentsLibrary => Blank();
    }
}
