/*
 * Holds the basic stitch record and a read-only 2D vector. A Stitch keeps its flags, coordinates,
 * color index and selection, and Point wraps its coordinates in an LfVector, whose helpers give
 * the angle in degrees, the length, the slope, a rotation and rounding to a Point2d.
 */
using System;
using Rhino.Geometry;

namespace Import_DST
{
    internal struct Stitch
    {
        internal StitchType Flags;
        internal double Xx, Yy;
        internal int Color;
        internal bool Selected;

        internal LfVector Point()
        {
            return new LfVector(Xx, Yy);
        }
    }

    internal struct PatternConfig
    {
        internal void Clear()
        {
        }
    }

    internal class LfVector
    {
        readonly double m_dx;
        readonly double m_dy;

        public LfVector(double x, double y)
        {
            m_dx = x;
            m_dy = y;
        }

        public double X
        {
            get { return m_dx; }
        }
        public double Y
        {
            get { return m_dy; }
        }

        double Angle()
        {
            // Atan2 gives radians in the range -π to π, so the result runs from -180 to 180
            // degrees.
            return Math.Atan2(m_dy, m_dx) * (180.0 / Math.PI);
        }

        double Length()
        {
            // length
            return Math.Sqrt(m_dx * m_dx + m_dy * m_dy);
        }

        double Slope()
        {
            // slope
            return m_dy / m_dx;
        }

        LfVector vector_rotate(double a)
        {
            var radians = a * (Math.PI / 180.0);
            var s = Math.Sin(radians);
            var c = Math.Cos(radians);

            // Standard 2D rotation, counterclockwise for positive angles; for example (1, 0)
            // rotated by 90 gives (0, 1), apart from rounding.
            return new LfVector(m_dx * c - m_dy * s, m_dy * c + m_dx * s);
        }

        Point2d round_vector()
        {
            return new Point2d(Math.Round(m_dx), Math.Round(m_dy));
        }
    }
}
