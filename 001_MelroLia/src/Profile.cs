using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelroLia
{
    public class Profile
    {
        public const int cCurrentVersion = 2;
        /// <summary>
        /// Defaults to version 1, so a new profile or JSON without a Version field goes through
        /// UpgradeIfNeeded.
        /// </summary>
        public int Version { get; set; } = cCurrentVersion - 1;
        public General General { get; set; } = new General();
        public MonitoredFolders MonitoredFolders { get; set; } = new MonitoredFolders();
        public FilterSet Filter { get; set; } = new FilterSet();
        public List<string> ExampleFiles { get; set; } = new List<string>();
        public Tasks Tasks { get; set; } = new Tasks();
        public Notification Notification { get; set; } = new Notification();
        [JsonIgnore] public ProfileStatus Status { get; set; } = new ProfileStatus();

        public Profile() { }

        public string SerializeToJson()
        {
            string json = JsonConvert.SerializeObject(this, Serializer.JsonSettings);
            return json;
        }

        public void RestoreFromJson(string json)
        {
            Profile new_profile = JsonConvert.DeserializeObject<Profile>(json, Serializer.JsonSettings);
            // A JSON literal null deserializes to null and leaves this profile unchanged.
            if (new_profile == null) return;

            // Status is not copied because it is never serialized, so the runtime status survives
            // a restore.
            Version = new_profile.Version;
            this.General = new_profile.General;
            this.MonitoredFolders = new_profile.MonitoredFolders;
            this.Filter = new_profile.Filter;
            this.ExampleFiles = new_profile.ExampleFiles;
            this.Tasks = new_profile.Tasks;
            this.Notification = new_profile.Notification;
        }

        // AssignPresets copies the shared printer and stop-after-apply defaults
        // from Options.Instance.Presets into this profile's General and printer
        // task settings.
        public void AssignPresets()
        {
            OptionsPresets presets = Options.Instance.Presets;
            this.General.StopProcessingAfterApplying = presets.StopProcessingAfterApplying;

            foreach (TaskSettings task in this.Tasks.List)
            {
                switch (task)
                {
                    // Only the two print task types take presets; other tasks are left as they
                    // are.
                    case TaskSettingsPrint print_task:
                        presets.ApplyTo(print_task.PrintSettings);
                        break;
                    case TaskSettingsPrintAttachments attachments_task:
                        presets.ApplyTo(attachments_task.PrintSettings);
                        break;
                }
            }
        }

        // UpgradeIfNeeded brings a version 1 profile up to the current version.
        public void UpgradeIfNeeded()
        {
            // Any version other than 1 is left untouched.
            if (this.Version == 1) UpgradeToV2();
        }

        private void UpgradeToV2()
        {
            // V2 no longer keeps the legacy no-match notification fields on the profile.
            NoMatchNotificationMigration.ClearLegacyFields(this.Notification);
            this.Version = cCurrentVersion;
        }

        // OnDeserializedMigrateSaveExtractedXmlTask moves the legacy
        // Tasks.SaveExtractedXmlTask singleton into Tasks.List so every save task
        // is reachable through one code path. The singleton is always cleared;
        // the task is only kept when it would still do something.
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserializedMigrateSaveExtractedXmlTask(System.Runtime.Serialization.StreamingContext context)
        {
            TaskSettingsSaveFile legacySave = this.Tasks?.SaveExtractedXmlTask;
            if (legacySave == null) return;

            // Cleared before the mode checks so the singleton never survives deserialization, even
            // when the task is dropped.
            this.Tasks.SaveExtractedXmlTask = null;

            // Only keep the task in extracted-XML mode and when it has a fixed
            // path or a file name set.
            if (this.General?.ProcessingMode != ProcessingMode.PdfExtractedXml) return;
            bool hasSaveCondition = (string.IsNullOrWhiteSpace(legacySave.StorageManager?.FixedPath) == false) || (string.IsNullOrWhiteSpace(legacySave.StorageManager?.Filename) == false);
            if (hasSaveCondition == false) return;

            // Inserted at index 0, ahead of the tasks already in the list.
            this.Tasks.List.Insert(0, legacySave);
        }
    }
}
