/*
 * Holds the settings of a task that saves a file: a StorageManager tagged SaveFile, a DateManager
 * and an ExecutionManager, all created in the constructor. Of the task settings classes shown,
 * this is the only one whose constructor sets Active, so every new instance starts active.
 */
namespace MelroLia
{
    public class TaskSettingsSaveFile : TaskSettings
    {
        private StorageManager _StorageManager;
        private DateManager _DateManager;
        private ExecutionManager _ExecutionManager;

        public TaskSettingsSaveFile()
        {
            StorageManager = new StorageManager
            {
                TaskType = GetTaskType()
            };
            DateManager = new DateManager();
            ExecutionManager = new ExecutionManager();
            // Active belongs to TaskSettings. Setting it here, after the managers are built,
            // replaces the base default for this task type.
            Active = true;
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
            return TaskType.SaveFile;
        }

        public override void NormalizePathPatterns()
        {
            // The null-conditional call skips a StorageManager that was set to null through its
            // setter.
            StorageManager?.NormalizePathPatterns();
        }
    }
}
