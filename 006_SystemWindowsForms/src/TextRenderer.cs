/*
 * Measures text through internal Graphics helpers; whole-size measurement converts the floating
 * result to an integer Size.
 */
using System.Drawing;

namespace System.Windows.Forms
{
    public sealed class TextRenderer
    {
        private TextRenderer()
        {
        }
        public static Size MeasureText(string text, Font font)
        {
            var result = Graphics.MeasureStringInternal(text, font, RectangleF.Empty);

            // The int casts drop fractions, so a 12.7 by 15.2 result becomes 12 by 15.
            return new Size((int)result.Width, (int)result.Height);
        }

        internal static Region[] MeasureCharacterRanges(string text, Font font, RectangleF layoutRect, StringFormat stringFormat)
        {
            return Graphics.MeasureCharacterRangesInternal(text, font, layoutRect, stringFormat);
        }
    }
}
