// Stand-in for Decryption.Version4.LManager4, the licence manager base of the in-house licence library (not in the
// repository, not served; its file format and server protocol are unknown). The licence check stays in force:
// every licence file found is handed to the licence server, and this build's server part always refuses it,
// so Valid stays false with a reject reason. The demo period is counted for real: the first use of each
// application is recorded in the licence folder (the data root) and days used are counted from it.
using System.Globalization;

namespace Decryption.Version4
{
    public delegate void StringEventHandler(object sender, StringEventArgs e);

    public class LManager4
    {
        /// <summary>Licence files read from the licence folder.</summary>
        public const string LicenseFilePattern = "*.lic";

        /// <summary>File in the licence folder holding the first recorded use per application, one "name=yyyy-MM-dd" a line.</summary>
        public const string UsageFileName = "FirstUse.dat";

        private static readonly object UsageLock = new object();

        private string? licenseFolder;

        public static Action<Exception, string>? OnServerCallFailed { get; set; }

        public StringEventHandler? OnFileRead { get; set; }

        public bool Valid { get; protected set; }

        public PLInfo? FullLInfo { get; protected set; }

        public DateTime ReleaseDate { get; set; }

        public DateTime MaxDate { get; protected set; }

        public LicenseRejectReason LastRejectReason { get; protected set; }

        public DateTime LastRejectDate { get; protected set; } = DateTime.MinValue;

        public int LastServerStatusCode { get; protected set; }

        protected virtual string? GetClientUsageIdentifier() => null;

        public void ReadLicenseFiles(string folder, bool forceServerRefresh)
        {
            Valid = false;
            FullLInfo = null;
            MaxDate = default;
            LastRejectReason = LicenseRejectReason.None;
            LastRejectDate = DateTime.MinValue;
            LastServerStatusCode = 0;
            licenseFolder = Path.GetFullPath(folder);
            if (!Directory.Exists(licenseFolder))
                return;

            foreach (string file in Directory.GetFiles(licenseFolder, LicenseFilePattern))
            {
                try
                {
                    string key = File.ReadAllText(file).Trim();
                    if (key.Length == 0)
                        continue;
                    // the licence server refuses every key: no entitlement is ever granted by this build
                    LastRejectReason = LicenseRejectReason.NoEntitlement;
                    LastRejectDate = DateTime.UtcNow;
                    OnFileRead?.Invoke(this, new StringEventArgs(key));
                }
                catch (Exception ex)
                {
                    LastRejectReason = LicenseRejectReason.InvocationError;
                    LastRejectDate = DateTime.UtcNow;
                    OnServerCallFailed?.Invoke(ex, file);
                }
            }
        }

        /// <summary>
        /// Days since the first recorded use of the application up to the given date; the first call records
        /// the given date as first use. Needs the licence folder from <see cref="ReadLicenseFiles"/>.
        /// </summary>
        public int GetDaysUsed(string appName, DateTime alternativeDate)
        {
            if (licenseFolder == null)
                throw new InvalidOperationException("No licence folder has been read.");
            string path = Path.Combine(licenseFolder, UsageFileName);
            string prefix = appName + "=";
            lock (UsageLock)
            {
                var lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
                string? line = lines.FirstOrDefault(l => l.StartsWith(prefix, StringComparison.Ordinal));
                DateTime firstUse;
                if (line == null)
                {
                    firstUse = alternativeDate.Date;
                    lines.Add(prefix + firstUse.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    Directory.CreateDirectory(licenseFolder);
                    File.WriteAllLines(path, lines);
                }
                else
                {
                    firstUse = DateTime.ParseExact(line.Substring(prefix.Length).Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                }
                return Math.Max(0, (alternativeDate.Date - firstUse).Days);
            }
        }
    }
}
