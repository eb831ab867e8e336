/*
 * Holds the settings of a delete task: one DeleteSettings object, created with the instance, and
 * the task type Delete. The class does not override NormalizePathPatterns, so the TaskSettings
 * version applies.
 */
namespace MelroLia
{
    public class TaskSettingsDelete : TaskSettings
    {
        private DeleteSettings _DeleteSettings = new DeleteSettings();

        public TaskSettingsDelete()
        {           
        }

        public DeleteSettings DeleteSettings
        {
            get
            {
                return _DeleteSettings;
            }
            set
            {
                _DeleteSettings = value;
            }
        }

        public override TaskType GetTaskType()
        {
            return TaskType.Delete;
        }
    }
}
