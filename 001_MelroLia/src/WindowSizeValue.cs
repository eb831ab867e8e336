using System;
using System.Globalization;

namespace MelroLia
{
    /// <summary>
    /// Serializes/parses the window size options "&lt;width&gt;;&lt;height&gt;" or, while maximized,
    /// "&lt;width&gt;;&lt;height&gt;;maximized". Save and restore must use the same format.
    /// </summary>
    public static class WindowSizeValue
    {
        /// <summary>
        /// Builds the value to store. <paramref name="isNormal"/> selects the current width/height,
        /// otherwise the size from <paramref name="previous"/> is kept.
        /// Returns null when there is nothing to store.
        /// </summary>
        public static string Build(bool isNormal, bool isMaximized, double width, double height, string previous)
        {
            int iWidth = 0;
            int iHeight = 0;
            if (isNormal)
            {
                iWidth = ToPixel(width);
                iHeight = ToPixel(height);
            }
            else if (TryParse(previous, out int iPrevWidth, out int iPrevHeight, out _))
            {
                iWidth = iPrevWidth;
                iHeight = iPrevHeight;
            }

            // Without a usable size, only the maximized marker is stored, or nothing at all.
            if (iWidth <= 0 || iHeight <= 0)
            {
                return isMaximized ? Constants.sMAXIMIZED : null;
            }
            // The two-place format ignores the third argument; InvariantCulture keeps the digits
            // locale-independent.
            return string.Format(CultureInfo.InvariantCulture, isMaximized ? "{0};{1};{2}" : "{0};{1}", iWidth, iHeight, Constants.sMAXIMIZED);
        }

        /// <summary>
        /// Parses the stored value "&lt;width&gt;;&lt;height&gt;" or "&lt;width&gt;;&lt;height&gt;;maximized".
        /// </summary>
        public static bool TryParse(string value, out int width, out int height, out bool maximized)
        {
            width = 0;
            height = 0;
            maximized = false;
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            string[] asValues = value.Split(';');
            if (asValues.Length < 2 || asValues.Length > 3)
            {
                return false;
            }
            // The marker is matched case-sensitively; any other third part still parses, just as
            // not maximized.
            maximized = asValues.Length == 3 && asValues[2] == Constants.sMAXIMIZED;
            if (double.TryParse(asValues[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double dWidth)
                && double.TryParse(asValues[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double dHeight)
                && dWidth > 0 && dHeight > 0)
            {
                // Fractions are truncated, e.g. "800.7" gives 800.
                width = (int)dWidth;
                height = (int)dHeight;
            }
            // True even for unparsable or non-positive numbers; width and height then stay 0.
            return true;
        }

        /// <summary>Truncates a (possibly unmeasured NaN/Infinity) size to pixels.</summary>
        private static int ToPixel(double value)
        {
            return double.IsNaN(value) || double.IsInfinity(value) ? 0 : (int)value;
        }
    }
}
