/*
 * Turns a hex colour string into a WPF Color, filling in full opacity when no alpha byte is given.
 */
using System;
using System.Globalization;
using System.Windows.Media;

namespace FenmeTor
{
    internal static class ColorExtensions
    {
        /// <summary>
        /// Reads "#RRGGBB" (opaque) or "#AARRGGBB"; any other value throws.
        /// </summary>
        public static Color GetColorFromHexValue(string hexValue)
        {
            if (!hexValue.StartsWith("#") || (hexValue.Length != 7 && hexValue.Length != 9))
                throw new FormatException("Invalid hex color: " + hexValue);
            // For "#336699" the text becomes "FF336699".
            string argb = hexValue.Length == 7 ? "FF" + hexValue.Substring(1) : hexValue.Substring(1);
            uint value = uint.Parse(argb, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
            // Shifting splits 0xFF336699 into A=0xFF, R=0x33, G=0x66 and B=0x99, and each byte
            // cast keeps only the low eight bits.
            return Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }
    }
}
