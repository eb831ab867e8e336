/*
 * Holds the settings of a copy task: a StorageManager, settings for additional files, a
 * DateManager and an ExecutionManager. The constructor creates all four, so a new instance has
 * none of them null. The storage manager is tagged with the task type when it is created, and
 * NormalizePathPatterns passes the work on to it.
 */
namespace MelroLia
{
    public class TaskSettingsCopy : TaskSettings
    {
        private StorageManager _StorageManager;
        private CopyAdditionalFilesSettings _CopyAdditionalFilesSettings;
        private DateManager _DateManager;
        private ExecutionManager _ExecutionManager;

        public TaskSettingsCopy()
        {
            // GetTaskType is overridden below to return the constant TaskType.Copy, so even when
            // called from the constructor it tags this storage manager as Copy.
            StorageManager = new StorageManager
            {
                TaskType = GetTaskType()
            };            
            CopyAdditionalFilesSettings = new CopyAdditionalFilesSettings();
            DateManager = new DateManager();
            ExecutionManager = new ExecutionManager();
        }
        
        public StorageManager StorageManager
        {
            get
            {
                return _StorageManager;
            }
            set
            {
                // Any value is accepted, null included; NormalizePathPatterns below allows for
                // that.
                _StorageManager = value;
            }
        }

        public CopyAdditionalFilesSettings CopyAdditionalFilesSettings
        {
            get
            {
                return _CopyAdditionalFilesSettings;
            }
            set
            {
                _CopyAdditionalFilesSettings = value;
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

        public override TaskType GetTaskType()
        {
            return TaskType.Copy;
        }

        public override void NormalizePathPatterns()
        {
            // The null-conditional call makes this do nothing, instead of throwing, when
            // StorageManager has been set to null through its setter.
            StorageManager?.NormalizePathPatterns();
        }
	}
}
