using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Globalization;

namespace MelroLia
{

    /// <summary>
    /// One error log entry. Message and stack trace pass through LogRedactor before they are
    /// stored, so only redacted text is held or serialized.
    /// </summary>
    public class ErrorLogItem
    {
        [JsonConverter(typeof(ErrorLogTimeLocalConverter))]
        public DateTime OccurrenceTime { get; set; } =  DateTime.UtcNow;

        public string ExceptionMessage { get; set; } = string.Empty;
        public string StackTrace { get; set; } = string.Empty;

        /// <summary>
        /// With DefaultValue("") and DefaultValueHandling.Ignore, an empty version is left out of
        /// the JSON. When the field is missing on read, the string.Empty initializer stays.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue("")]
        public string ApplicationVersion { get; set; } = string.Empty;

        /// <summary>
        /// No DefaultValue attribute, so the default Newtonsoft compares against is 0. A count of 1
        /// is still written; only 0 is omitted.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int OccurrenceCount { get; set; } = 1;

        /// <summary>
        /// MinValue equals default(DateTime), so an entry that was never repeated is written
        /// without this field. On read it comes back as MinValue.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [JsonConverter(typeof(ErrorLogTimeLocalConverter))]
        public DateTime LastOccurrenceTime { get; set; } = DateTime.MinValue;

        public ErrorLogItem()                       // required for the Serializer
        {
        }

        /// <summary>
        /// Create a new item entry for the Error Log
        /// </summary>
        /// <param name="exception">A caught exception</param>
        /// <param name="additionalInfo">Up to caller to add coherent text: has not been internationalized</param>
        public ErrorLogItem(Exception exception, string additionalInfo = "")
        {
            // A null exception gives an entry with empty message and stack trace, but
            // OccurrenceTime is still set.
            if (exception is null)
                return;

            if (!string.IsNullOrEmpty(additionalInfo))
                additionalInfo = "\r\n\r\n" + additionalInfo + "\r\n";
            // Only the first inner exception is used, and the outer message is dropped. Deeper
            // inner exceptions are not examined.
            if (exception.InnerException != null)
            {
                // XyzException thrown with InnerException set.
                ExceptionMessage = LogRedactor.Redact(exception.InnerException.Message + additionalInfo);
                StackTrace = LogRedactor.Redact(exception.InnerException.StackTrace);
            }
            else
            {
                ExceptionMessage = LogRedactor.Redact(exception.Message + additionalInfo);
                StackTrace = LogRedactor.Redact(exception.StackTrace);
            }
        }

        /// <summary>
        /// What application this entry originates from
        /// </summary>
        public ErrorLog.ApplicationNames ApplicationName { get; set; }


        /// <summary>
        /// Key used to detect repeated identical log entries during a run.
        /// Built from the entry without the timestamp so repeats of the same
        /// error can be collapsed into one entry.
        /// </summary>
        [JsonIgnore]
        public string ThrottleSignature
        {
            // The signature is built once and cached. Changing ExceptionMessage or StackTrace
            // after the first read does not update it.
            get { return _throttleSignature ??= ErrorLog.BuildThrottleSignature(ExceptionMessage, StackTrace); }
        }
        private string? _throttleSignature;

    }




    /// <summary>
    /// Persist the time as local time with offset.
    /// </summary>
    public class ErrorLogTimeLocalConverter : JsonConverter<DateTime>
    {
        /// <summary>
        /// Unspecified values are taken as already local. Example: 12:00 UTC at offset +02:00 is
        /// written as "...T14:00:00.0000000+02:00".
        /// </summary>
        public override void WriteJson(JsonWriter writer, DateTime value, JsonSerializer serializer)
        {
            // Convert to local wall-clock time (user-friendly)
            var local = value.Kind switch
            {
                DateTimeKind.Unspecified => DateTime.SpecifyKind(value, DateTimeKind.Local),
                DateTimeKind.Utc => value.ToLocalTime(),
                _ => value
            };

            writer.WriteValue(local.ToString("o", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The result is always UTC. A null or unexpected token yields the current time, not
        /// MinValue.
        /// </summary>
        public override DateTime ReadJson(JsonReader reader, Type objectType, DateTime existingValue,
                                          bool hasExistingValue, JsonSerializer serializer)
        {
            // Handle null → default to now
            if (reader.TokenType == JsonToken.Null)
                return DateTime.UtcNow;

            switch (reader.Value)
            {
                case DateTime dt:
                    // ToUniversalTime treats Unspecified as local time.
                    return dt.Kind == DateTimeKind.Utc ? dt : dt.ToUniversalTime();

                case string str:
                    var parsed = DateTime.Parse(str, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    // Convert from local → UTC anyway
                    return parsed.Kind == DateTimeKind.Utc ? parsed : parsed.ToUniversalTime();
            }

            return DateTime.UtcNow;
        }
    }
}
