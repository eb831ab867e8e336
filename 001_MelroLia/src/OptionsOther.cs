/*
 * Holds miscellaneous options with their defaults: a simplified printer availability check, a
 * limit on how many log entries are displayed, and visualization switches for wide item text,
 * small font on separate lines and repeating the full header.
 */
namespace MelroLia
{
    public class OptionsOther
    {
        private bool simplifiedPrinterAvailabilityCheck = true;
        /// <summary>
        /// Defaults to 25000; the setter accepts any value without clamping it.
        /// </summary>
        private int maxNumberOfLogEntriesDisplayed = 25000;
        private bool visualizationWideItemText = true;
        /// <summary>
        /// Length threshold, default 100, that goes with the VisualizationWideItemText switch.
        /// </summary>
        private int visualizationWideItemTextMinLength = 100;
        private bool visualizationSmallFontInSeparateLines = true;
        private bool visualizationRepeatFullHeader = true;

        public bool SimplifiedPrinterAvailabilityCheck { get => simplifiedPrinterAvailabilityCheck; set => simplifiedPrinterAvailabilityCheck = value; }
        public int MaxNumberOfLogEntriesDisplayed { get => maxNumberOfLogEntriesDisplayed; set => maxNumberOfLogEntriesDisplayed = value; }
        public bool VisualizationWideItemText { get => visualizationWideItemText; set => visualizationWideItemText = value; }
        public int VisualizationWideItemTextMinLength { get => visualizationWideItemTextMinLength; set => visualizationWideItemTextMinLength = value; }
        public bool VisualizationSmallFontInSeparateLines { get => visualizationSmallFontInSeparateLines; set => visualizationSmallFontInSeparateLines = value; }
        public bool VisualizationRepeatFullHeader { get => visualizationRepeatFullHeader; set => visualizationRepeatFullHeader = value; }
    }
}
