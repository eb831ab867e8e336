/*
 * Holds the settings of a DatevExport task: a direction, a target folder, Account and
 * ContraAccount strings and a UseAutomaticAccount flag. A new instance starts with direction
 * Incoming, empty strings for the folder and both accounts, and the flag set to true. Only
 * TargetFolder is rewritten by NormalizePathPatterns; the other values are stored as set.
 */
namespace MelroLia
{
    public class TaskSettingsDatevExport : TaskSettings
    {
        private Directions _Direction = Directions.Incoming;
        private string _TargetFolder = string.Empty;
        private string _Account = string.Empty;
        private string _ContraAccount = string.Empty;
        /// <summary>
        /// Defaults to true, so a new task has this flag on while Account and ContraAccount are
        /// still empty strings.
        /// </summary>
        private bool _UseAutomaticAccount = true;

        public TaskSettingsDatevExport()
        {
        }

        public Directions Direction
        {
            get
            {
                return _Direction;
            }
            set
            {
                _Direction = value;
            }
        }

        public string TargetFolder
        {
            get
            {
                return _TargetFolder;
            }
            set
            {
                _TargetFolder = value;
            }
        }

        public string Account
        {
            get
            {
                return _Account;
            }
            set
            {
                _Account = value;
            }
        }

        public string ContraAccount
        {
            get
            {
                return _ContraAccount;
            }
            set
            {
                _ContraAccount = value;
            }
        }

        public bool UseAutomaticAccount
        {
            get
            {
                return _UseAutomaticAccount;
            }
            set
            {
                _UseAutomaticAccount = value;
            }
        }

        public override TaskType GetTaskType()
        {
            return TaskType.DatevExport;
        }

        public override void NormalizePathPatterns()
        {
            // Replaces the folder with the result of StorageManager.NormalizePathPattern. This
            // class keeps its path as one string, not in a StorageManager property of its own, so
            // that single string is normalized in place.
            TargetFolder = StorageManager.NormalizePathPattern(TargetFolder);
        }

        /// <summary>
        /// Incoming is the first member and therefore the value 0, which is also the explicit
        /// default of the field above.
        /// </summary>
        public enum Directions
        {
            Incoming,
            Outgoing
        }
    }
}
