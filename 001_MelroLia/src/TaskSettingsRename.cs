/*
 * Holds the settings of a rename task: a StorageManager tagged with TaskType.Rename, a DateManager
 * and an ExecutionManager, all created in the constructor. Unlike the copy and move settings it
 * has no additional-files settings object. NormalizePathPatterns passes the work on to the storage
 * manager, and does nothing if that property was set to null.
 */
namespace MelroLia
{
    public class TaskSettingsRename : TaskSettings
    {
        private StorageManager _StorageManager;
        private DateManager _DateManager;
        private ExecutionManager _ExecutionManager;

        public TaskSettingsRename()
        {
            // The GetTaskType override returns the constant Rename, so it gives that value even
            // while the constructor is still running.
            StorageManager = new StorageManager
            {
                TaskType = GetTaskType()
            };            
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

        public override TaskType GetTaskType()
        {
            return TaskType.Rename;
        }

        public override void NormalizePathPatterns()
        {
            // The null-conditional call skips a StorageManager that was set to null through its
            // setter.
            StorageManager?.NormalizePathPatterns();
        }
    }
}
