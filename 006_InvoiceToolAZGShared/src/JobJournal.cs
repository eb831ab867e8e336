using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

using AZG.Database;

using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrisaRel
{
    public sealed partial class JobJournal
    {
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions
            { WriteIndented = true, Converters = { new JsonStringEnumConverter() } };

        readonly string _root;

        public JobJournal(string root)
        {
            _root = root;
        }

        public static TimeSpan ForeignMachineAge = TimeSpan.FromHours(1);

        public string Folder => Path.Combine(_root, WireNames.System, WireNames.Folder_Journal);

        string PathOf(OpenJob job) => Path.Combine(Folder, job.Id + ".json");

        public void Write(OpenJob job)
        {
            try
            {
                Directory.CreateDirectory(Folder);
                var target = PathOf(job);
                var temp = target + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(job, Json), new UTF8Encoding(false));
                File.Move(temp, target, true);
            }
            catch (Exception ex) { ErrorLog.Write(@base64Decode("Sm91cm5hbA=="), ex); }
        }

        public void Complete(OpenJob job)
        {
            try
            {
                var path = PathOf(job);
                if (File.Exists(path)) File.Delete(path);
            }
            catch (Exception ex) { ErrorLog.Write(@base64Decode("Sm91cm5hbA=="), ex); }
        }

        public List<OpenJob> Abandoned(string profileId)
        {
            var result = new List<OpenJob>();
            if (!Directory.Exists(Folder)) return result;
            foreach (var file in Directory.GetFiles(Folder, @base64Decode("Ki5qc29u") ))
                try
                {
                    var job = JsonSerializer.Deserialize<OpenJob>(File.ReadAllText(file), Json);
                    if (job != null && string.Equals(job.ProfileId, profileId, StringComparison.OrdinalIgnoreCase)
                        && !OwnerAlive(job)) result.Add(job);
                }
                catch { }
            return result.OrderBy(job => job.StartedUtc).ToList();
        }

        public static bool OwnerAlive(OpenJob job)
        {
            if (!string.Equals(job.Machine, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                return DateTime.UtcNow - job.StartedUtc < ForeignMachineAge;
            if (job.Pid == Environment.ProcessId) return true;
            try
            {
                using (var p = Process.GetProcessById(job.Pid))
                    return !p.HasExited && p.StartTime.ToUniversalTime() <= job.StartedUtc.AddSeconds(5);
            }
            catch (ArgumentException) { return false; }
            catch { return true; }
        }
    }
}
