/*
 * Holds the settings of a print task: page print settings, three column texts for XML printing and
 * a PrintVisualization flag. Field initializers create both nested settings objects, so a new
 * instance has neither of them null. NormalizePathPatterns passes the work on to the page print
 * settings only. The nested AdditionalXMLPrintSettings class is also the type
 * TaskSettingsSaveAsPDFFile uses for its own column texts.
 */
namespace MelroLia
{
    public class TaskSettingsPrint : TaskSettings
    {
        /// <summary>
        /// It has no initializer, so a new task starts with this flag false.
        /// </summary>
        private bool _PrintVisualization;
        private PagePrintSettings _PrintSettings = new PagePrintSettings();
        private AdditionalXMLPrintSettings _AdditionalXMLSettings = new AdditionalXMLPrintSettings();

        public TaskSettingsPrint()
        {
        }

        public PagePrintSettings PrintSettings
        {
            get
            {
                return _PrintSettings;
            }
            set
            {
                _PrintSettings = value;
            }
        }

        public AdditionalXMLPrintSettings AdditionalXMLSettings
        {
            get
            {
                return _AdditionalXMLSettings;
            }
            set
            {
                _AdditionalXMLSettings = value;
            }
        }

        public bool PrintVisualization
        {
            get
            {
                return _PrintVisualization;
            }
            set
            {
                _PrintVisualization = value;
            }
        }

        public override TaskType GetTaskType()
        {
            return TaskType.Print;
        }

        public override void NormalizePathPatterns()
        {
            // The null-conditional call skips a PrintSettings that was set to null. The column
            // texts in AdditionalXMLSettings are not touched by normalization.
            PrintSettings?.NormalizePathPatterns();
        }

        /// <summary>
        /// Three free-text strings for the left, center and right columns, each starting as an
        /// empty string, not null. The class is public and nested, so TaskSettingsSaveAsPDFFile can
        /// hold the same type.
        /// </summary>
        public class AdditionalXMLPrintSettings
        {
            private string _LeftColumnText = string.Empty;
            private string _CenterColumnText = string.Empty;
            private string _RightColumnText = string.Empty;

            public AdditionalXMLPrintSettings()
            {
            }
            
            public string LeftColumnText
            {
	            get
                {
		            return _LeftColumnText;
	            }
	            set
                {
		            _LeftColumnText = value;
	            }
            }

            public string CenterColumnText
            {
                get
                {
                    return _CenterColumnText;
                }
                set
                {
                    _CenterColumnText = value;
                }
            }

            public string RightColumnText
            {
                get
                {
                    return _RightColumnText;
                }
                set
                {
                    _RightColumnText = value;
                }
            }
        }
    }
}
