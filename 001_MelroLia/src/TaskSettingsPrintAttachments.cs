/*
 * Holds the settings of a task that prints attachments: page print settings of the same type
 * TaskSettingsPrint uses, plus XML attachment options in a nested class. Field initializers create
 * both objects. NormalizePathPatterns passes the work on to the page print settings only, and
 * skips them if that property was set to null. The nested options hold two attachment name
 * strings, a flag for printing xlsx files with Excel, and two image sizing flags.
 */
using MelroLia;

namespace MelroLia
{
    public class TaskSettingsPrintAttachments : TaskSettings
    {
        private PagePrintSettings _PrintSettings = new PagePrintSettings();
        private XMLAttachmentPrintSettings _XMLAttachmentSettings = new XMLAttachmentPrintSettings();

        public TaskSettingsPrintAttachments()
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

        public XMLAttachmentPrintSettings XMLAttachmentSettings
        {
            get
            {
                return _XMLAttachmentSettings;
            }
            set
            {
                _XMLAttachmentSettings = value;
            }
        }

        public override TaskType GetTaskType()
        {
            return TaskType.PrintAttachments;
        }

        public override void NormalizePathPatterns()
        {
            // Only PrintSettings is normalized; the attachment name strings and flags in
            // XMLAttachmentSettings are left as set.
            PrintSettings?.NormalizePathPatterns();
        }

        /// <summary>
        /// New instances start with PrintXlsxFilesWithExcel false, both attachment names empty, and
        /// PrintImagesInActualSize and ShrinkOversizedImages both true.
        /// </summary>
        public class XMLAttachmentPrintSettings
        {
            /// <summary>
            /// It has no initializer, so it starts false until it is set.
            /// </summary>
            private bool _PrintXlsxFilesWithExcel;
            private string _AttachmentNameC = string.Empty;
            private string _AttachmentNameDNC = string.Empty;
            /// <summary>
            /// Both image flags start true together; neither setter changes the other.
            /// </summary>
            private bool _PrintImagesInActualSize = true;
            private bool _ShrinkOversizedImages = true;

            public XMLAttachmentPrintSettings()
            {
            }

            public string AttachmentNameC
            {
                get
                {
                    return _AttachmentNameC;
                }
                set
                {
                    _AttachmentNameC = value;
                }
            }

            public string AttachmentNameDNC
            {
                get
                {
                    return _AttachmentNameDNC;
                }
                set
                {
                    _AttachmentNameDNC = value;
                }
            }

            public bool PrintXlsxFilesWithExcel
	        {
                get
                {
                    return _PrintXlsxFilesWithExcel;
                }
                set
                {
                    _PrintXlsxFilesWithExcel = value;
                }
            }

            public bool PrintImagesInActualSize
            {
                get
                {
                    return _PrintImagesInActualSize;
                }
                set
                {
                    _PrintImagesInActualSize = value;
                }
            }

            public bool ShrinkOversizedImages
            {
                get
                {
                    return _ShrinkOversizedImages;
                }
                set
                {
                    _ShrinkOversizedImages = value;
                }
            }
        }
    }
}
