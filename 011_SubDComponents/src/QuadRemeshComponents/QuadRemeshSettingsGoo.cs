/*
 * Wraps a QuadRemeshParameters object so it can move through Grasshopper as data, with a null
 * Value standing for empty settings. Duplicate builds a fresh parameters object by copying seven
 * settings, and ScriptVariable uses it so scripts get a copy. CastFrom turns a positive integer
 * into settings with that target quad count, while CastTo hands out the wrapped instance itself.
 * IsValid rests on IsValidWhyNot's ordered checks. Write and Read persist the settings under short
 * keys, with a "null" flag written first and read first.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Rhino.Geometry;

namespace QuadRemeshComponents
{
    public sealed class QuadRemeshSettingsGoo : GH_Goo<QuadRemeshParameters>
    {
        /// <summary>
        /// Chains to a null Value, so a goo built this way is empty and reports itself invalid.
        /// </summary>
        public QuadRemeshSettingsGoo() : this(null) { }

        public QuadRemeshSettingsGoo(QuadRemeshParameters parameters)
        {
            Value = parameters;
        }

        /// <summary>
        /// Only the seven properties in the initializer are copied; any other property of the copy
        /// stays as a new QuadRemeshParameters sets it.
        /// </summary>
        public override IGH_Goo Duplicate()
        {
            var current = Value;
            // An empty goo duplicates to another empty goo instead of a default settings object.
            if (current is null)
                return new QuadRemeshSettingsGoo();

            return new QuadRemeshSettingsGoo(new QuadRemeshParameters()
            {
                AdaptiveQuadCount = current.AdaptiveQuadCount,
                AdaptiveSize = current.AdaptiveSize,
                DetectHardEdges = current.DetectHardEdges,
                GuideCurveInfluence = current.GuideCurveInfluence,
                PreserveMeshArrayEdgesMode = current.PreserveMeshArrayEdgesMode,
                SymmetryAxis = current.SymmetryAxis,
                TargetQuadCount = current.TargetQuadCount
            });
        }

        public override bool CastFrom(object source)
        {
            // Any source that GH_Convert can turn into an integer at secondary level is taken as a
            // target quad count. For example, 500 gives settings with TargetQuadCount 500 and all
            // other settings at their defaults.
            if (GH_Convert.ToInt32(source, out int count, GH_Conversion.Secondary))
            {
                // Zero and negative counts are refused, and Value is left as it was.
                if (count <= 0)
                    return false;
                Value = new QuadRemeshParameters() { TargetQuadCount = count };
                return true;
            }

            return false;
        }

        public override bool CastTo<Q>(ref Q target)
        {
            // The check passes when Q is QuadRemeshParameters or any type it can be assigned to,
            // such as object.
            if (typeof(Q).IsAssignableFrom(typeof(QuadRemeshParameters)))
            {
                if (Value is null)
                    return false;

                // The caller gets the wrapped instance, not a copy, so changes made through it
                // reach this goo.
                target = (Q) (object) Value;
                return true;
            }

            return false;
        }
        
        public override object ScriptVariable()
        {
            // Scripts receive the Value of a duplicate, so edits made in a script do not alter
            // this goo; an empty goo yields null.
            var dup = Duplicate() as QuadRemeshSettingsGoo;
            return dup.Value;
        }

        public override bool IsValid => string.IsNullOrWhiteSpace(IsValidWhyNot);

        public override string IsValidWhyNot
        {
            get
            {
                // An empty goo is not valid settings; the rules below need a non-null Value.
                if (Value == null)
                    return "No quad meshing settings.";
                // The checks run in order and only the first failure is reported. For example,
                // TargetQuadCount 0 together with AdaptiveSize 150 reports only the quad count
                // message.
                if (Value.TargetQuadCount <= 0)
                    return "Target quad count must be strictly positive";
                if (Value.AdaptiveSize < 0.0)
                    return "Adaptive size must be in the range [0, 100].";
                if (Value.AdaptiveSize > 100.0)
                    return "Adaptive size must be in the range [0, 100].";
                // Only the integers 0, 1 and 2 pass.
                if (Value.GuideCurveInfluence < 0 || Value.GuideCurveInfluence > 2)
                    return "Guide curve influence is not a valid state.";
                return null;
            }
        }

        public override string TypeName => "Quad meshing settings";
        public override string TypeDescription => "A collection of settings used for quad-remeshing";

        public override string ToString()
        {
            var current = Value;
            if (current is null)
                return "null quadmeshing settings.";

            // For example, target 2000, size 49.6 and adaptive true give "Target:2000, Size:50%,
            // Adaptive:Yes", because the {1:0} format rounds the size to a whole number.
            var adaptive = current.AdaptiveQuadCount ? "Yes" : "No";
            return string.Format(
                "Target:{0}, Size:{1:0}%, Adaptive:{2}",
                current.TargetQuadCount,
                current.AdaptiveSize,
                adaptive);
        }

        public override bool Write(GH_IWriter writer)
        {
            var current = Value;

            // The flag is always written, so Read can decide whether to expect the remaining keys.
            writer.SetBoolean("null", current is null);
            if (current is null)
                return true;

            writer.SetBoolean("aqc", current.AdaptiveQuadCount);
            writer.SetDouble("as", current.AdaptiveSize);
            writer.SetBoolean("dhe", current.DetectHardEdges);
            writer.SetInt32("gci", current.GuideCurveInfluence);
            writer.SetInt32("pme", current.PreserveMeshArrayEdgesMode);
            // The enum is stored as its integer value and cast back in Read.
            writer.SetInt32("sa", (int) current.SymmetryAxis);
            writer.SetInt32("tqc", current.TargetQuadCount);

            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            // Each key read here must match a key written in Write, because both methods use the
            // same short names.
            var isNull = reader.GetBoolean("null");
            if (isNull)
            {
                Value = null;
                return true;
            }

            var parameters = new QuadRemeshParameters
            {
                AdaptiveQuadCount = reader.GetBoolean("aqc"),
                AdaptiveSize = reader.GetDouble("as"),
                DetectHardEdges = reader.GetBoolean("dhe"),
                GuideCurveInfluence = reader.GetInt32("gci"),
                PreserveMeshArrayEdgesMode = reader.GetInt32("pme"),
                SymmetryAxis = (QuadRemeshSymmetryAxis) reader.GetInt32("sa"),
                TargetQuadCount = reader.GetInt32("tqc")
            };

            Value = parameters;
            return true;
        }
    }
}
