using UnityEngine;

namespace Welridor
{
    /// <summary>
    /// Colour helpers for the hair sliders: a hue slider value to a colour, then darkened.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// A hue from 0 to 1 gives the fully saturated, full brightness colour of that hue.
        /// </summary>
        public static Color ColorFromFloat(float hue)
        {
            return Color.HSVToRGB(hue, 1f, 1f);
        }

        /// <summary>
        /// Darkness 0 keeps the colour, 1 gives black; the alpha is kept.
        /// </summary>
        public static Color SetColorDarkness(this Color color, float darkness)
        {
            var brightness = 1f - darkness;
            return new Color(color.r * brightness, color.g * brightness, color.b * brightness, color.a);
        }
    }
}
