using UnityEngine;

// ReSharper disable once CheckNamespace
namespace IxsaTia
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Easier method of setting RGB values. Don't try to use Byte or red/rtype integers for R,G or B. CreateNewFromRGB(80,120,250)
        /// </summary>
        public static Color CreateNewFromRGB(this Color orig, int R, int G, int B)
        {
            // Alpha is kept from orig. An input of 80 becomes 80/255, about 0.314.
            orig.r = R / (float)255;
            orig.g = G / (float)255;
            orig.b = B / (float)255;
            return orig;
        }

        private static readonly ZenmevelSparseLookup<Color, string> _savedColorHexStrings = new ZenmevelSparseLookup<Color, string>();
        /// <summary>
        /// Gets the hex value as a string for the passed in color. Example RGB = C80240
        /// </summary>
        public static string GetHexCode(this Color color)
        {
            // Results are cached per exact color value, so repeat calls skip the conversion.
            if (!_savedColorHexStrings.GetHasKey(color))
            {
                // Alpha is ignored and each channel is floored: r = 0.5 gives 127, written "7F".
                int R = Mathf.FloorToInt(color.r * 255);
                int G = Mathf.FloorToInt(color.g * 255);
                int B = Mathf.FloorToInt(color.b * 255);
                _savedColorHexStrings[color] = GetHexStringForByte(R) + GetHexStringForByte(G) + GetHexStringForByte(B);
            }
            return _savedColorHexStrings[color];
        }

        private static string GetHexStringForByte(int thisByte)
        {
            string result;

            // Splits into the high and low four bits: 200 gives 12 and 8, written "C8".
            int nib1 = thisByte / 16;
            int nib0 = thisByte % 16;

            result = GetHexCharForNibble(nib1).ToString() + GetHexCharForNibble(nib0).ToString();

            return result;
        }

        private static char GetHexCharForNibble(int nibble)
        {
            switch (nibble)
            {
                case 10:
                    return 'A';
                case 11:
                    return 'B';
                case 12:
                    return 'C';
                case 13:
                    return 'D';
                case 14:
                    return 'E';
                case 15:
                    return 'F';
                default:
                    // Values 0 to 9 map to the characters '0' to '9'.
                    return (char)(48 + nibble);
            }
        }
    }
}
