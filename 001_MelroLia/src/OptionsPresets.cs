/*
 * Stores preset print options and copies them onto a PagePrintSettings through ApplyTo, which
 * turns the two boolean switches into enum options.
 */
namespace MelroLia
{
    public class OptionsPresets
    {
        /// <summary>
        /// ApplyTo does not read this flag, so it is only stored here.
        /// </summary>
        private bool stopProcessingAfterApplying = false;
        private bool autoRotatePages = true;
        private bool autoCenterContent = false;
        /// <summary>
        /// With no initializer, this holds the enum's zero-valued member until it is set.
        /// </summary>
        private PagePrintSettings.PrintSizeModeOptions printSizeMode;
        private int scalingInPercent = 100;

        public bool StopProcessingAfterApplying { get => stopProcessingAfterApplying; set => stopProcessingAfterApplying = value; }
        public bool AutoRotatePages { get => autoRotatePages; set => autoRotatePages = value; }
        public bool AutoCenterContent { get => autoCenterContent; set => autoCenterContent = value; }
        public PagePrintSettings.PrintSizeModeOptions PrintSizeMode { get => printSizeMode; set => printSizeMode = value; }
        public int ScalingInPercent { get => scalingInPercent; set => scalingInPercent = value; }

        /// <summary>
        /// Overwrites four settings on ps and leaves its other settings unchanged; a null ps is
        /// ignored.
        /// </summary>
        public void ApplyTo(PagePrintSettings ps)
        {
            if (ps == null) return;
            // True becomes OnMatchingOrientation and false becomes Off; centering on the next line
            // uses the same mapping.
            ps.AutoRotateOption = AutoRotatePages ? PagePrintSettings.AutoRotateOptions.OnMatchingOrientation : PagePrintSettings.AutoRotateOptions.Off;
            ps.AutoCenterOption = AutoCenterContent ? PagePrintSettings.AutoCenterOptions.OnMatchingOrientation : PagePrintSettings.AutoCenterOptions.Off;
            ps.PrintSizeModeOption = PrintSizeMode;
            ps.ScalingInPercent = ScalingInPercent;
        }
    }
}
