/*
 * Holds the settings of a task that saves an extract: a StorageManager tagged SaveExtract, a
 * DateManager, an ExecutionManager and an ExtractManager, all created in the constructor.
 * NormalizePathPatterns passes the work on to the storage manager only, and does nothing if that
 * property was set to null.
 */
namespace MelroLia
{
    public class TaskSettingsSaveExtract : TaskSettings
    {
        private StorageManager _StorageManager;
        private DateManager _DateManager;
        private ExecutionManager _ExecutionManager;
        private ExtractManager _ExtractManager;

        public TaskSettingsSaveExtract()
        {
            // GetTaskType returns the constant SaveExtract, so the tag is correct even though it
            // is called from the constructor.
            StorageManager = new StorageManager
            {
                TaskType = GetTaskType()
            };            
            DateManager = new DateManager();
            ExecutionManager = new ExecutionManager();
            ExtractManager = new ExtractManager();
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

        public ExtractManager ExtractManager
        {
            get
            {
                return _ExtractManager;
            }
            set
            {
                _ExtractManager = value;
            }
        }

        public override TaskType GetTaskType()
        {
            return TaskType.SaveExtract;
        }

        public override void NormalizePathPatterns()
        {
            // ExtractManager is not normalized here; only StorageManager is, and only when it is
            // not null.
            StorageManager?.NormalizePathPatterns();
        }
    }
}
