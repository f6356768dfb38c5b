/*
 * Defines the Grasshopper parameter that carries QuadRemeshSettingsGoo items. The parameter is
 * hidden from the toolbar, and its persistent values are saved and loaded through the goo's Write
 * and Read. A raw QuadRemeshParameters is wrapped directly, while other incoming data is left to
 * the base class. Both prompt overrides cancel, so there is no interactive way to set a value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

using XformComponents.Properties;

namespace QuadRemeshComponents
{
    public sealed class QuadRemeshSettingsParameter : GH_PersistentParam<QuadRemeshSettingsGoo>
    {
        /// <inheritdoc />
        public QuadRemeshSettingsParameter()
            : base("Quadmesh Settings", "QMS", "A collection of Quad-Remeshing settings", "Mesh", "Triangulation")
        { }

        public override Guid ComponentGuid => new Guid("{B7CBE6EB-0608-4038-88E0-50495A559A41}");

        public override GH_Exposure Exposure => GH_Exposure.hidden | GH_Exposure.obscure;

        protected override Bitmap Icon => Resources.QuadRemeshPropertiesParameter_24x24;

        protected override QuadRemeshSettingsGoo PreferredCast(object data)
        {
            if (data is QuadRemeshParameters parameters)
                return new QuadRemeshSettingsGoo(parameters);

            return base.PreferredCast(data);
        }

        protected override QuadRemeshSettingsGoo InstantiateT()
        {
            // Supplies an empty goo with a null Value.
            return new QuadRemeshSettingsGoo();
        }

        /// <summary>
        /// Returning cancel means the plural prompt never produces values.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<QuadRemeshSettingsGoo> values)
        {
            return GH_GetterResult.cancel;
        }

        protected override GH_GetterResult Prompt_Singular(ref QuadRemeshSettingsGoo value)
        {
            return GH_GetterResult.cancel;
        }
    }
}
