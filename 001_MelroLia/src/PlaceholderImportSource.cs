using System;

namespace MelroLia
{
    /// <summary>
    /// One resolved Placeholder import source: the fixed path or filename value of a storage,
    /// together with the profile and task it stems from.
    /// </summary>
    public sealed class PlaceholderImportSource
    {
        #region Properties

        public int ProfileId { get; set; }
        public string ProfileName { get; set; } = string.Empty;
        public Guid TaskId { get; set; }
        public string TaskLabel { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;

        #endregion //Properties

        #region Functions

        /// <summary>Stable key identifying the source (ProfileId + TaskId) for the recent list.</summary>
        public string Key
        {
            get { return BuildKey(ProfileId, TaskId); }
        }

        /// <summary>Display title of the source, made of profile name and task label.</summary>
        public string Title
        {
            get { return $"{ProfileName} / {TaskLabel}"; }
        }

        public static string BuildKey(int profileId, Guid taskId)
        {
            return $"{profileId}:{taskId:N}";
        }

        #endregion //Functions
    }
}
