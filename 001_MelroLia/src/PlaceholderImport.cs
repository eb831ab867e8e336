using System;
using System.Collections.Generic;
using System.Linq;

namespace MelroLia
{
    /// <summary>
    /// Collects placeholder import sources (the fixed path or filename of a task's storage) across profiles
    /// and provides the recent list and the search filter for them.
    /// </summary>
    public static class PlaceholderImport
    {
        #region Constants

        public const int MaxRecent = 10;

        #endregion //Constants

        #region Methods

        /// <summary>Returns the fixed path or filename of the storage of the given task.</summary>
        public static string GetValue(TaskSettings task, PlaceholderImportField field)
        {
            StorageManager storage = ServiceDriveLetters.GetStorageManager(task);
            if (storage == null)
                return null;

            return field switch
            {
                PlaceholderImportField.Folder => storage.FixedPath,
                _ => storage.Filename
            };
        }

        /// <summary>
        /// Collect resolved source values across all profiles, optionally excluding one storage
        /// (the storage currently being edited in the placeholder editor).
        /// Sources are ordered by profile name, tasks of the same type are numbered.
        /// </summary>
        public static List<PlaceholderImportSource> CollectSources(IEnumerable<Profile> profiles,
            PlaceholderImportField field,
            Func<TaskType, ProcessingMode, string> taskTypeName,
            StorageManager excludeStorage = null)
        {
            List<PlaceholderImportSource> sources = new List<PlaceholderImportSource>();

            if (profiles == null)
                return sources;

            foreach (Profile profile in profiles.Where(p => p?.General != null && p.Tasks?.List != null).OrderBy(p => p.General.Name ?? string.Empty, StringComparer.CurrentCultureIgnoreCase))
            {
                List<TaskSettings> tasks = profile.Tasks.List.Where(t => t != null).ToList();

                Dictionary<TaskType, int> taskTypeCounts = tasks.GroupBy(t => t.GetTaskType()).ToDictionary(g => g.Key, g => g.Count());
                Dictionary<TaskType, int> taskTypeOrdinals = new Dictionary<TaskType, int>();

                foreach (TaskSettings task in tasks)
                {
                    TaskType taskType = task.GetTaskType();

                    //Track ordinal for numbering tasks of the same type within the profile
                    taskTypeOrdinals[taskType] = taskTypeOrdinals.TryGetValue(taskType, out int ordinal) ? ordinal + 1 : 1;

                    if (excludeStorage != null && ServiceDriveLetters.GetStorageManager(task) == excludeStorage)
                        continue;

                    string value = GetValue(task, field);
                    if (string.IsNullOrWhiteSpace(value))
                        continue;

                    string label = taskTypeName?.Invoke(taskType, profile.General.ProcessingMode) ?? taskType.ToString();
                    if (taskTypeCounts[taskType] > 1)
                        label += $" #{taskTypeOrdinals[taskType]}";

                    sources.Add(new PlaceholderImportSource
                    {
                        ProfileId = profile.General.Id,
                        ProfileName = profile.General.Name ?? string.Empty,
                        TaskId = task.Id,
                        TaskLabel = label,
                        Value = value
                    });
                }
            }

            return sources;
        }

        /// <summary>Resolve the stored recent source keys back to their currently still present sources.</summary>
        public static List<PlaceholderImportSource> ResolveRecent(IEnumerable<string> recentKeys, IEnumerable<PlaceholderImportSource> sources)
        {
            Dictionary<string, PlaceholderImportSource> lookup = new Dictionary<string, PlaceholderImportSource>(StringComparer.Ordinal);
            foreach (PlaceholderImportSource source in sources ?? Enumerable.Empty<PlaceholderImportSource>())
                lookup.TryAdd(source.Key, source);

            List<PlaceholderImportSource> result = new List<PlaceholderImportSource>();
            foreach (string key in recentKeys ?? Enumerable.Empty<string>())
            {
                if (lookup.TryGetValue(key ?? string.Empty, out PlaceholderImportSource source) && !result.Contains(source))
                    result.Add(source);

                if (result.Count >= MaxRecent)
                    break;
            }

            return result;
        }

        /// <summary>Returns the recent key list with the given clicked key placed at top (LRU, capped).</summary>
        public static List<string> RegisterRecent(IEnumerable<string> recentKeys, string key)
        {
            List<string> result = new List<string> { key };

            foreach (string existing in recentKeys ?? Enumerable.Empty<string>())
            {
                if (string.IsNullOrEmpty(existing) || result.Contains(existing))
                    continue;

                result.Add(existing);

                if (result.Count >= MaxRecent)
                    break;
            }

            return result;
        }

        /// <summary>Case-insensitive AND search on profile name, task label and resolved value.</summary>
        public static List<PlaceholderImportSource> Filter(IEnumerable<PlaceholderImportSource> sources, string query)
        {
            List<PlaceholderImportSource> all = sources?.ToList() ?? new List<PlaceholderImportSource>();

            string[] terms = (query ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (terms.Length == 0)
                return all;

            return all.Where(source => terms.All(term =>
                (source.ProfileName ?? string.Empty).Contains(term, StringComparison.CurrentCultureIgnoreCase) ||
                (source.TaskLabel ?? string.Empty).Contains(term, StringComparison.CurrentCultureIgnoreCase) ||
                (source.Value ?? string.Empty).Contains(term, StringComparison.CurrentCultureIgnoreCase))).ToList();
        }

        #endregion //Methods
    }
}
