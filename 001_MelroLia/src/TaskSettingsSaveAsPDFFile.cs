/*
 * Holds the settings of a task that saves as a PDF file: a StorageManager tagged SaveAsPDFFile, a
 * DateManager, an ExecutionManager, and column texts of the type TaskSettingsPrint nests. The
 * constructor creates all four, so a new instance has none of them null. Path normalization covers
 * only the storage manager; the column texts are never rewritten.
 */
namespace MelroLia
{
    public class TaskSettingsSaveAsPDFFile : TaskSettings
    {
        private StorageManager _StorageManager;
        private DateManager _DateManager;
        private ExecutionManager _ExecutionManager;
        private TaskSettingsPrint.AdditionalXMLPrintSettings _AdditionalXMLSettings;

        public TaskSettingsSaveAsPDFFile()
        {
            // GetTaskType returns the constant SaveAsPDFFile, so the storage manager is tagged
            // correctly even though this runs inside the constructor.
            StorageManager = new StorageManager
            {
                TaskType = GetTaskType()
            };            
            DateManager = new DateManager();
            ExecutionManager = new ExecutionManager();
            // This reuses TaskSettingsPrint's nested type, so any change to that class also
            // changes what this task stores.
            AdditionalXMLSettings = new TaskSettingsPrint.AdditionalXMLPrintSettings();
        }

        public StorageManager StorageManager
        {
            get
            {
                return _StorageManager;
            }
            set
            {
                _StorageManager = value;
            }
        }

        public DateManager DateManager
        {
            get
            {
                return _DateManager;
            }
            set
            {
                _DateManager = value;
            }
        }

        public ExecutionManager ExecutionManager
        {
            get
            {
                return _ExecutionManager;
            }
            set
            {
                _ExecutionManager = value;
            }
        }

        public TaskSettingsPrint.AdditionalXMLPrintSettings AdditionalXMLSettings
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

        public override TaskType GetTaskType()
        {
            return TaskType.SaveAsPDFFile;
        }

        public override void NormalizePathPatterns()
        {
            // The null-conditional call skips a StorageManager that was set to null;
            // AdditionalXMLSettings is not touched here.
            StorageManager?.NormalizePathPatterns();
        }
    }
}
