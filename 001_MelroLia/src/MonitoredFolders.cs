/*
 * Keeps the folders to watch, each with its own subfolder flag, and upgrades older JSON that held
 * a flat path list with one shared subfolder flag. Newtonsoft reads the private legacy properties
 * through JsonProperty, the OnDeserialized callback turns them into Folders, and the
 * ShouldSerialize methods keep them out of saved output.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace MelroLia
{
    public class MonitoredFolders
    {
        public List<MonitoredFolder> Folders { get; set; } = new List<MonitoredFolder>();

        public MonitoredFolders()
        {
        }

        // legacy fields (for compatibility with previous versions)
        [JsonProperty]
        private List<string> Paths { get; set; }

        [JsonProperty]
        private bool IncludingSubFolders { get; set; }

        // Prevent serialization of legacy fields
        private bool ShouldSerializePaths() => false;

        private bool ShouldSerializeIncludingSubFolders() => false;

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // convert old data to new format
            if (Folders == null || Folders.Count == 0)
            {
                if (Paths != null && Paths.Count > 0)
                {
                    // Every legacy path takes the one shared IncludingSubFolders value; Folders
                    // that are already non-empty from newer data are left untouched.
                    Folders = Paths
                        .Select(p => new MonitoredFolder(p, IncludingSubFolders))
                        .ToList();
                }
            }

            // clear legacy fields to mark as converted
            Paths = null;
        }

        public void Add(string path, bool includeSubfolders = false)
        {
            if (Folders == null)
            {
                Folders = new List<MonitoredFolder>();
            }
            // Case is ignored, so adding "c:\in" beside an existing "C:\In" changes nothing and
            // keeps the first entry's flag.
            if (!Folders.Any(f => string.Equals(f.Path, path, System.StringComparison.OrdinalIgnoreCase)))
            {
                Folders.Add(new MonitoredFolder(path, includeSubfolders));
            }
        }

        public string GetMonitoredFoldersAsString()
        {
            var folders = Folders ?? new List<MonitoredFolder>();
            // A null list reports a count of 0 with nothing after the colon.
            return $"Monitored folders ({folders.Count}):" + string.Join(MelroLia.Options.Separator, folders.Select(f => f.Path));
        }

    }
}
