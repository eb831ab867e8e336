using System.Net.Http;

namespace MelroLia
{
    /// <summary>
    /// Prüft, ob auf dem Update-Server eine neuere Version des Programms verfügbar ist.
    /// </summary>
    public class UpdateManager
    {
        /// <summary>Wird aufgerufen, wenn eine neuere Version verfügbar ist; Parameter ist die verfügbare Version als String.</summary>
        public event Action<string>? OnUpdateAvailable;

        /// <summary>Wiederverwendeter HttpClient mit 10 s Timeout für den Update-Check.</summary>
        private static readonly HttpClient _httpClient = CreateHttpClient();

        private static HttpClient CreateHttpClient()
        {
            var client = SecureHttpClientFactory.Create();
            client.Timeout = TimeSpan.FromSeconds(10);
            return client;
        }

        /// <summary>Umgebungsvariable, die die Update-Liste von einem anderen (z. B. lokalen) Server holen lässt.</summary>
        public const string UpdateListOverrideEnvVar = "AXP2_UPDATE_LIST_OVERRIDE";

        /// <summary>Ermittelt die Download-URL des Programm-Updates (öffentlicher Einstieg).</summary>
        public static string GetDownloadUrl() => Norvero.Smk.Senf("sxA8xM4dCFxoQU`vQAݝ̢ͱунכңককܪ۩ܨ޳աݝۡ");

        /// <summary>Liefert die aktuelle Programmversion (nur Major.Minor.Build).</summary>
        public static Version GetCurrentVersion()
        {
            var v = typeof(UpdateManager).Assembly.GetName().Version;
            return v is null ? new Version(2, 0, 0) : new Version(v.Major, v.Minor, v.Build);
        }

        /// <summary>Parst die CSV-Zeile für das angegebene Programm und liefert die Version (Major.Minor.Build).</summary>
        /// <param name="csv">Inhalt der Update-CSV (Format: Programmname;Version pro Zeile).</param>
        /// <param name="programName">Programmname, z. B. Automatic X-Invoice Processor 2.</param>
        /// <param name="available">Bei Erfolg die verfügbare Version (Major.Minor.Build).</param>
        /// <returns>True, wenn Programmname und Version geparst wurden; False bei ungültigem Format oder leerem String.</returns>
        public static bool TryGetAvailableVersion(string csv, string programName, out Version? available)
        {
            available = null;
            if (string.IsNullOrEmpty(csv) || string.IsNullOrEmpty(programName))
                return false;

            var lines = csv.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                var parts = line.Split(';');
                if (parts.Length < 2)
                    continue;
                if (!parts[0].Trim().Equals(programName, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (!Version.TryParse(parts[1].Trim(), out available))
                    return false;
                if (available.Build >= 0)
                    available = new Version(available.Major, available.Minor, available.Build);
                return true;
            }
            return false;
        }

        /// <summary>Prüft asynchron auf verfügbares Update; bei neuerer Version wird OnUpdateAvailable aufgerufen.</summary>
        public async Task CheckForUpdateAsync()
        {
            try
            {
                var content = await _httpClient.GetStringAsync(Environment.GetEnvironmentVariable(UpdateListOverrideEnvVar) is { Length: > 0 } url ? url : Norvero.Smk.Senf("sxA8xM4dCFxoQU`vQӏъӷҲכңঠঝতফѣकशԫझठࡠ"));
                if (TryGetAvailableVersion(content, AppData.AppNamePlusVersion, out var available))
                {
                    if (available > GetCurrentVersion())
                        OnUpdateAvailable?.Invoke(available.ToString());
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            }
        }
    }
}
