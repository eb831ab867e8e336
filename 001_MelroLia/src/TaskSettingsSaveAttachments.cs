/*
 * Holds the settings of a task that saves attachments: a StorageManager tagged SaveAttachments, an
 * AttachmentManager, a DateManager and an ExecutionManager, all created in the constructor.
 * NormalizePathPatterns passes the work on to the storage manager only, and skips it if that
 * property was set to null.
 */
namespace MelroLia
{
    public class TaskSettingsSaveAttachments : TaskSettings
    {
        private StorageManager _StorageManager;
        private AttachmentManager _AttachmentManager;
        private DateManager _DateManager;
        private ExecutionManager _ExecutionManager;

        public TaskSettingsSaveAttachments()
        {
            // GetTaskType returns the constant SaveAttachments, so the storage manager gets that
            // tag even though it is called from the constructor.
            StorageManager = new StorageManager
            {
                TaskType = GetTaskType()
            };
            AttachmentManager = new AttachmentManager();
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

        public AttachmentManager AttachmentManager
        {
            get
            {
                return _AttachmentManager;
            }
            set
            {
                _AttachmentManager = value;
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
            return TaskType.SaveAttachments;
        }

        public override void NormalizePathPatterns()
        {
            // Only the storage manager is normalized; AttachmentManager is left as set, and a null
            // StorageManager makes this do nothing.
            StorageManager?.NormalizePathPatterns();
        }
    }
}
