using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace MelroLia
{
    public class General
    {
        /// <summary>
        /// Each new instance gets a fresh value, which a deserialized one replaces.
        /// </summary>
        public Guid SecondaryId { get; set; } = Guid.NewGuid();

        /// <summary>
        /// True only while the JSON serializer fills this object, so that restoring Active does not
        /// stamp new times.
        /// </summary>
        private bool _suppressActivationStamp;
        private bool _active = true;
        public DateTime LastActivationTime { get; set; } = DateTime.MinValue;
        public DateTime LastDeactivationTime { get; set; } = DateTime.MinValue;
        public DateTime CreationTime { get; set; } = DateTime.MinValue;

        public string Name { get; set; } = SharedGlobalStrings.GetDefaultName();
        public string Color { get; set; } = "#FF6C7CC7";

        /// <summary>
        /// Which PDF parsing engine to use for file groups in this profile.
        /// </summary>
        public ProcessingMode ProcessingMode { get; set; } = ProcessingMode.Pdf;

        public int Id { get; set; }

        public bool Active
        {
            get => _active;
            set
            {
                // Times are stamped only on a real change, so setting the same value twice keeps
                // the earlier timestamp.
                if (_active == value)
                {
                    return;
                }

                _active = value;

                if (_suppressActivationStamp)
                {
                    // Without this, loading a profile saved as inactive would overwrite
                    // LastDeactivationTime with the load time, since the field starts as true.
                    return; // loaded from settings — keep the recorded history
                }

                if (value)
                {
                    LastActivationTime = DateTime.UtcNow;
                }
                else
                {
                    LastDeactivationTime = DateTime.UtcNow;
                }
            }
        }

        [OnDeserializing]
        private void OnDeserializingMethod(StreamingContext context)
        {
            // Must be set before any property is assigned, which the serializer's OnDeserializing
            // callback ensures.
            _suppressActivationStamp = true;
        }

        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            _suppressActivationStamp = false;
        }

        public string? Comment { get; set; }
        public bool ShowColor { get; set; }

        public bool StopProcessingAfterApplying { get; set; }

        /// <summary>
        /// IDs of profiles (by <see cref="Id"/>) the user has already acknowledged as
        /// also set to "stop processing" for the same files. Lets the stop-processing
        /// check prompt once per distinct set instead of on every apply.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<int>? AcknowledgedEarlierStopProfileIds { get; set; }

        /// <summary>
        /// Canonical signatures of filter groups the user has already acknowledged
        /// cannot fire together. Stored the same resilient way as
        /// <see cref="AcknowledgedEarlierStopProfileIds"/>.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<string>? AcknowledgedFilterGroupWarnings { get; set; }

        public ProfileInactivityMode InactivityMode { get; set; }

        /// <summary>
        /// How many days of inactivity before a profile is considered inactive when
        /// <see cref="InactivityMode"/> is <see cref="ProfileInactivityMode.LastActivityPlusDays"/>.
        /// Ignored for <see cref="ProfileInactivityMode.SetByCode"/>.
        /// </summary>
        private int _inactivityDays = 45;

        public int InactivityDays
        {
            get => _inactivityDays;
            // Out-of-range values are clamped rather than rejected, so 0 becomes 1 and 5000
            // becomes 3650.
            set => _inactivityDays = Math.Clamp(value, 1, 3650);
        }
    }
}
