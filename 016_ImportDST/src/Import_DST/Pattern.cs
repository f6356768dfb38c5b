using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Rhino;
using Rhino.Geometry;

namespace Import_DST
{
    /// <summary>
    /// What a stitch record asks of the machine; a plain stitch has no flag.
    /// </summary>
    [Flags]
    internal enum StitchType
    {
        Normal = 0,
        Jump = 1,
        Trim = 2,
        Stop = 4,
        End = 8
    }

    /// <summary>
    /// An embroidery pattern read from a Tajima DST or Melco EXP file. Both formats store each
    /// needle move relative to the previous one in units of 0.1 mm; the stitches here hold the
    /// absolute positions in millimetres and the thread (colour) they belong to.
    /// </summary>
    internal class Pattern
    {
        readonly List<Stitch> m_stitches = new List<Stitch>();
        PatternConfig m_config;
        double m_x, m_y;
        int m_color;

        void Clear()
        {
            m_stitches.Clear();
            m_config.Clear();
            m_x = m_y = 0;
            m_color = 0;
        }

        void AddStitch(int dx, int dy, StitchType flags)
        {
            // A colour change starts the next thread.
            if ((flags & StitchType.Stop) != 0)
                m_color++;
            m_x += dx / 10.0;
            m_y += dy / 10.0;
            m_stitches.Add(new Stitch { Flags = flags, Xx = m_x, Yy = m_y, Color = m_color });
        }

        static int Bit(byte b, int mask, int value)
        {
            return (b & mask) != 0 ? value : 0;
        }

        /// <summary>
        /// DST: a 512-byte text header that starts with "LA:" (the design's label), then 3-byte
        /// records. Each record spreads dx and dy over the bits of its bytes as sums of ±1, ±3, ±9,
        /// ±27 and ±81; the third byte's top bits mark a jump (0x80), a colour change (0xC3) or the
        /// end of the design (0xF3).
        /// </summary>
        internal bool read_dst(string filename)
        {
            Clear();
            var data = File.ReadAllBytes(filename);
            if (data.Length < 512 || Encoding.ASCII.GetString(data, 0, 3) != "LA:")
            {
                RhinoApp.WriteLine("{0} has no DST header.", Path.GetFileName(filename));
                return false;
            }

            for (var i = 512; i + 3 <= data.Length; i += 3)
            {
                byte b0 = data[i], b1 = data[i + 1], b2 = data[i + 2];
                if ((b2 & 0xF3) == 0xF3)
                {
                    m_stitches.Add(new Stitch { Flags = StitchType.End, Xx = m_x, Yy = m_y, Color = m_color });
                    break;
                }

                var dx = Bit(b0, 0x01, 1) + Bit(b0, 0x02, -1) + Bit(b0, 0x04, 9) + Bit(b0, 0x08, -9)
                       + Bit(b1, 0x01, 3) + Bit(b1, 0x02, -3) + Bit(b1, 0x04, 27) + Bit(b1, 0x08, -27)
                       + Bit(b2, 0x04, 81) + Bit(b2, 0x08, -81);
                var dy = Bit(b0, 0x80, 1) + Bit(b0, 0x40, -1) + Bit(b0, 0x20, 9) + Bit(b0, 0x10, -9)
                       + Bit(b1, 0x80, 3) + Bit(b1, 0x40, -3) + Bit(b1, 0x20, 27) + Bit(b1, 0x10, -27)
                       + Bit(b2, 0x20, 81) + Bit(b2, 0x10, -81);

                var flags = StitchType.Normal;
                if ((b2 & 0xC3) == 0xC3)
                    flags = StitchType.Stop;
                else if ((b2 & 0x80) != 0)
                    flags = StitchType.Jump;
                AddStitch(dx, dy, flags);
            }
            return true;
        }

        /// <summary>
        /// EXP: no header; each record is two signed bytes dx, dy. A record starting with 0x80 is an
        /// escape whose second byte says what the next two-byte move is: 0x01 a colour change, 0x02
        /// a stitch, 0x04 a jump, 0x80 a trim (the move is then ignored). Any other escape ends the
        /// design.
        /// </summary>
        internal bool read_exp(string filename)
        {
            Clear();
            var data = File.ReadAllBytes(filename);
            for (var i = 0; i + 1 < data.Length; i += 2)
            {
                if (data[i] != 0x80)
                {
                    AddStitch((sbyte)data[i], (sbyte)data[i + 1], StitchType.Normal);
                    continue;
                }

                var control = data[i + 1];
                i += 2;
                if (i + 1 >= data.Length)
                    break;
                int dx = (sbyte)data[i], dy = (sbyte)data[i + 1];
                if (control == 0x80)
                    AddStitch(0, 0, StitchType.Trim);
                else if (control == 0x02)
                    AddStitch(dx, dy, StitchType.Normal);
                else if (control == 0x04)
                    AddStitch(dx, dy, StitchType.Jump);
                else if (control == 0x01)
                    AddStitch(dx, dy, StitchType.Stop);
                else
                    break;
            }
            m_stitches.Add(new Stitch { Flags = StitchType.End, Xx = m_x, Yy = m_y, Color = m_color });
            return true;
        }

        /// <summary>
        /// Adds the stitches to the document as polylines in the model's units. The needle starts at
        /// the design's origin; each run of plain stitches becomes one polyline from the point the
        /// needle last stood on. Jumps, colour changes and trims break the runs; with importJumps
        /// each run of them becomes a polyline too. Runs that do not move are left out. Returns
        /// whether anything was added.
        /// </summary>
        internal bool AddToDoc(RhinoDoc doc, bool importJumps)
        {
            var scale = RhinoMath.UnitScale(UnitSystem.Millimeters, doc.ModelUnitSystem);
            var run = new Polyline { Point3d.Origin };
            var jumping = false;
            var added = 0;

            void Flush()
            {
                if (run.IsValid && (!jumping || importJumps))
                {
                    doc.Objects.AddPolyline(run);
                    added++;
                }
                run = new Polyline { run[run.Count - 1] };
            }

            foreach (var stitch in m_stitches)
            {
                if ((stitch.Flags & StitchType.End) != 0)
                    break;
                var jump = stitch.Flags != StitchType.Normal;
                if (jump != jumping)
                {
                    Flush();
                    jumping = jump;
                }
                var point = stitch.Point();
                run.Add(point.X * scale, point.Y * scale, 0);
            }
            Flush();
            return added > 0;
        }
    }
}
