/*
 * Formats a Color as an RRGGBBAA hex string: (1, 0.2, 0, 1) scales to 255, 51, 0, 255 and gives
 * FF3300FF.
 */
using UnityEngine;

namespace Scripts.Utils
{
    public static class ColorExtensions
    {
        public static string ToHexString(this Color value)
        { 
            int r = Mathf.RoundToInt(value.r * 255);
            int g = Mathf.RoundToInt(value.g * 255);
            int b = Mathf.RoundToInt(value.b * 255);
            int a = Mathf.RoundToInt(value.a * 255);
            return $"{r:X2}{g:X2}{b:X2}{a:X2}";
        }
    }
}
