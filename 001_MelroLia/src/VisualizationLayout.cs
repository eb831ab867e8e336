/*
 * Holds switches for laying out a visualization and decides whether an item's text counts as wide.
 * FromOptions copies four settings from Options.Instance.Other. When that is null or throws, it
 * falls back to the defaults: every switch on and a threshold of 100. IsWideItemText then compares
 * an estimated text length with the clamped threshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelroLia
{
    public sealed class VisualizationLayout
    {
        public const int cDefaultWideItemTextMinLength = 100;
        public const int cMinWideItemTextMinLength = 1;
        public const int cMaxWideItemTextMinLength = 10000;

        private bool _WideItemText = true;
        private int _WideItemTextMinLength = cDefaultWideItemTextMinLength;
        private bool _SmallFontInSeparateLines = true;
        private bool _RepeatFullHeader = true;

        public VisualizationLayout()
        {
        }

        public bool WideItemText
        {
            get { return _WideItemText; }
            set { _WideItemText = value; }
        }

        public int WideItemTextMinLength
        {
            get { return _WideItemTextMinLength; }
            set { _WideItemTextMinLength = value; }
        }

        public bool SmallFontInSeparateLines
        {
            get { return _SmallFontInSeparateLines; }
            set { _SmallFontInSeparateLines = value; }
        }

        public bool RepeatFullHeader
        {
            get { return _RepeatFullHeader; }
            set { _RepeatFullHeader = value; }
        }

        public static VisualizationLayout FromOptions()
        {
            // Any exception while reading the options is swallowed, and the defaults are returned
            // instead.
            try
            {
                var oOther = Options.Instance.Other;
                if (oOther != null)
                {
                    return new VisualizationLayout
                    {
                        WideItemText = oOther.VisualizationWideItemText,
                        WideItemTextMinLength = oOther.VisualizationWideItemTextMinLength,
                        SmallFontInSeparateLines = oOther.VisualizationSmallFontInSeparateLines,
                        RepeatFullHeader = oOther.VisualizationRepeatFullHeader
                    };
                }
            }
            catch
            {
            }

            return new VisualizationLayout();
        }

        public bool IsWideItemText(IReadOnlyCollection<string> paragraphs)
        {
            // When the switch is off or there are no paragraphs, the text is never wide.
            if (!WideItemText || paragraphs == null || paragraphs.Count == 0)
            {
                return false;
            }

            // Adds one per gap between paragraphs and counts null paragraphs as zero. For example,
            // paragraphs of 40 and 59 characters give 40 + 59 + 1 = 100, which meets the default
            // threshold.
            int iEstimatedLineBreaks = paragraphs.Sum(paragraph => (paragraph ?? string.Empty).Length) + paragraphs.Count - 1;
            // The setter accepts any int, so the threshold is clamped to 1..10000 here: 0 becomes
            // 1 and 20000 becomes 10000.
            int iMinLength = Math.Min(cMaxWideItemTextMinLength, Math.Max(cMinWideItemTextMinLength, WideItemTextMinLength));
            return iEstimatedLineBreaks >= iMinLength;
        }
    }
}
