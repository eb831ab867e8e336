using System;
using System.Collections.Generic;
using System.Linq;

namespace MelroLia
{
    /// <summary>
    /// Bausteinkasten-Basislogik für das Modul "aus anderem Profil übernehmen":
    /// Quellen-Katalog (Filter / Extract-Felder), Suchfilter, Nutzungsverlauf
    /// und Übernahme-Operationen – ohne UI-Abhängigkeit.
    /// </summary>
    public static class ProfileContentImport
    {
        /// <summary>Anzahl der gemerkten ok-Profile im Nutzungsverlauf je Dialog.</summary>
        public const int cMaxRecent = 3;
        /// <summary>Maximale Anzahl von Kurz-Inhaltszeilen im Kachel-Vorschaufenster.</summary>
        public const int cSummaryItems = 3;

        // ---------------------------------------------------------------------
        // Suche
        // ---------------------------------------------------------------------

        /// <summary>
        /// Filtert Kachelquellen per UND-verknüpfter, enthält-basierter Textsuche
        /// (case-insensitiv) über Titel, Kurzinhalt und Suchtext.
        /// Leere Query liefert alle Kacheln.
        /// </summary>
        public static List<ProfileContentSource> Filter(IEnumerable<ProfileContentSource> sources, string query)
        {
            List<ProfileContentSource> list = sources?.Where(s => s != null).ToList() ?? new List<ProfileContentSource>();
            // A null separator splits on whitespace, and RemoveEmptyEntries drops the gaps. A
            // query of only spaces therefore yields no tokens, and every tile is returned.
            string[] tokens = (query ?? string.Empty).Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 0) { return list; }
            // Every token must match at least one of the three fields. For example, "Müller 2023"
            // keeps only tiles where both words occur somewhere.
            return list.Where(s => tokens.All(t =>
                Contains(s.Title, t) || Contains(s.Summary, t) || Contains(s.SearchText, t))).ToList();
        }

        private static bool Contains(string haystack, string needle)
        {
            return (haystack ?? string.Empty).IndexOf(needle, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        // ---------------------------------------------------------------------
        // Nutzungsverlauf ("zuletzt ok")
        // ---------------------------------------------------------------------

        /// <summary>
        /// Löst bis zu <see cref="cMaxRecent"/> gemerkte Schlüssel gegen den aktuell
        /// vorhandenen Katalog auf (getrennte Verläufe pro Dialog = getrennte Schlüsselmengen).
        /// </summary>
        public static List<ProfileContentSource> ResolveRecent(
            IEnumerable<string> recentKeys, IEnumerable<ProfileContentSource> sources)
        {
            Dictionary<string, ProfileContentSource> lookup = new Dictionary<string, ProfileContentSource>(StringComparer.Ordinal);
            foreach (ProfileContentSource source in sources ?? Enumerable.Empty<ProfileContentSource>())
            {
                // The first source with a given key wins. Null or empty keys are never entered, so
                // they cannot be resolved.
                if (!string.IsNullOrEmpty(source?.Key) && !lookup.ContainsKey(source.Key)) { lookup[source.Key] = source; }
            }
            List<ProfileContentSource> resolved = new List<ProfileContentSource>();
            foreach (string key in recentKeys ?? Enumerable.Empty<string>())
            {
                if (resolved.Count >= cMaxRecent) { break; }
                // The same source may be reached through two stored keys, so the Contains check
                // keeps a tile from appearing twice. Unknown keys are skipped without using up one
                // of the cMaxRecent slots.
                if (key != null && lookup.TryGetValue(key, out ProfileContentSource found) && !resolved.Contains(found))
                {
                    resolved.Add(found);
                }
            }
            return resolved;
        }

        /// <summary>
        /// Registriert einen ok-Schlüssel an den Anfang des Verlaufs (case-SENSITIV, sonst
        /// getrennte Datensätze mit verschiedener Schreibweise), hält bis zu
        /// <see cref="cMaxRecent"/> Einträge und liefert die entstehende Verlaufsliste.
        /// </summary>
        public static List<string> RegisterRecent(IEnumerable<string> recentKeys, string key)
        {
            List<string> result = new List<string>();
            // An empty key is not stored, but the existing list is still deduplicated and cut to
            // cMaxRecent.
            if (!string.IsNullOrEmpty(key))
            {
                result.Add(key);
            }
            foreach (string existing in recentKeys ?? Enumerable.Empty<string>())
            {
                if (result.Count >= cMaxRecent) { break; }
                // List.Contains compares strings ordinally, so "Abc" and "abc" stay separate
                // entries. For example, [A, B, C] plus key B gives [B, A, C].
                if (!string.IsNullOrEmpty(existing) && !result.Contains(existing)) { result.Add(existing); }
            }
            return result;
        }

        // ---------------------------------------------------------------------
        // Kurzinhalt
        // ---------------------------------------------------------------------

        /// <summary>
        /// Baut den kompakten Freitext aus (sprachfertig gerenderten) Einzelzeilen,
        /// mit maximal <see cref="cSummaryItems"/> benannten Einträgen plus Zusatzhinweis.
        /// </summary>
        public static string BuildSummary(IReadOnlyList<string> items)
        {
            if (items == null || items.Count == 0) { return string.Empty; }
            string mark = "\u00A7";
            string text = string.Join(", ", items.Take(cSummaryItems));
            // With 5 items the text is "a, b, c" followed by the mark and "...". With exactly 3
            // items no mark is added.
            if (items.Count > cSummaryItems) { text += mark + "..."; }
            return text;
        }

        // ---------------------------------------------------------------------
        // Filter-Quellen
        // ---------------------------------------------------------------------

        /// <summary>
        /// Sammelt alle übernehmbaren Filter eigener Profile (aktuelles Profil
        /// ausgeschlossen, Profile ohne Kriterien ebenso).
        /// </summary>
        public static List<ProfileContentSource> CollectFilterSources(
            IEnumerable<Profile> profiles, int currentProfileId,
            Func<FilterSet, IReadOnlyList<string>> describe, Func<int, string> countText)
        {
            List<ProfileContentSource> sources = new List<ProfileContentSource>();
            if (profiles == null) { return sources; }
            foreach (Profile profile in profiles
                .Where(p => p?.General != null && p.General.Id != currentProfileId
                    && p.Filter?.Criteria != null && p.Filter.Criteria.Count > 0)
                .OrderBy(p => p.General.Name ?? string.Empty, StringComparer.CurrentCultureIgnoreCase))
            {
                int count = profile.Filter.Criteria.Count;
                // If describe is missing, Summary and SearchText are empty, but Count still comes
                // from the criteria.
                IReadOnlyList<string> items = describe != null
                    ? describe(profile.Filter)
                    : Array.Empty<string>();
                items = items ?? Array.Empty<string>();
                sources.Add(new ProfileContentSource
                {
                    Key = profile.General.Id.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    ProfileId = profile.General.Id,
                    ProfileName = profile.General.Name ?? string.Empty,
                    Count = count,
                    CountText = countText?.Invoke(count) ?? count.ToString(System.Globalization.CultureInfo.CurrentCulture),
                    Summary = BuildSummary(items),
                    SearchText = string.Join(", ", items),
                    Payload = profile.Filter
                });
            }
            return sources;
        }

        /// <summary>
        /// Hängt tief kopierte Kriterien der Quelle mit frischen Ids an das
        /// Zielfilter an, ohne das bestehende Filterset zu ersetzen.
        /// Liefert die Zahl angehängter Kriterien.
        /// </summary>
        public static int AppendFilter(FilterSet target, FilterSet source)
        {
            if (target == null || source?.Criteria == null || source.Criteria.Count == 0) { return 0; }
            // Work on a deep copy so that new ids and connectors never change the source profile's
            // filter.
            FilterSet copy = Serializer.GetObjectCopy(source);
            if (copy?.Criteria == null) { return 0; }
            copy.MigrateLogicMode();
            target.Criteria ??= new List<FilterCriteria>();
            target.MigrateLogicMode();
            int appended = 0;
            foreach (FilterCriteria criteria in copy.Criteria)
            {
                if (criteria == null) { continue; }
                // Fresh ids keep appended criteria from sharing ids with the source profile or
                // with existing target criteria.
                criteria.Id = Guid.NewGuid();
                // Only the first appended criterion is joined to the existing target criteria with
                // And. Later ones keep their copied connectors. Null entries do not count, so And
                // goes to the first non-null one.
                if (appended == 0) { criteria.Connector = FilterLogicConnector.And; }
                target.Criteria.Add(criteria);
                appended++;
            }
            return appended;
        }

        // ---------------------------------------------------------------------
        // Extract-Field-Quellen
        // ---------------------------------------------------------------------

        /// <summary>
        /// Sammelt alle aktivierten Extract-Felder von Suchmasken-Tasks eigener Profile
        /// (ohne den aktuell bearbeiteten Task).
        /// </summary>
        public static List<ProfileContentSource> CollectExtractFieldSources(
            IEnumerable<Profile> profiles, TaskSettingsSaveExtract currentTask,
            string taskLabel, Func<int, string> countText)
        {
            List<ProfileContentSource> sources = new List<ProfileContentSource>();
            if (profiles == null) { return sources; }
            foreach (Profile profile in profiles
                .Where(p => p?.General != null)
                .OrderBy(p => p.General.Name ?? string.Empty, StringComparer.CurrentCultureIgnoreCase))
            {
                var tasks = profile.Tasks?.List?.OfType<TaskSettingsSaveExtract>().ToList() ?? new List<TaskSettingsSaveExtract>();
                for (int index = 0; index < tasks.Count; index++)
                {
                    TaskSettingsSaveExtract task = tasks[index];
                    // The current task is excluded by reference, not by id.
                    if (task == null || task == currentTask) { continue; }
                    var ruleInfos = (task.ExtractManager?.CheckedRuleInfos)?
                        .Where(r => r != null).ToList();
                    if (ruleInfos == null || ruleInfos.Count == 0) { continue; }
                    var names = ruleInfos.Select(r => r.GetName() ?? string.Empty).ToList();
                    sources.Add(new ProfileContentSource
                    {
                        Key = profile.General.Id.ToString(System.Globalization.CultureInfo.InvariantCulture) + "#" + task.Id.ToString("N"),
                        ProfileId = profile.General.Id,
                        ProfileName = profile.General.Name ?? string.Empty,
                        Detail = (tasks.Count > 1) ? (taskLabel + " " + (index + 1)) : string.Empty,
                        Count = ruleInfos.Count,
                        CountText = countText?.Invoke(ruleInfos.Count) ?? ruleInfos.Count.ToString(System.Globalization.CultureInfo.CurrentCulture),
                        Summary = BuildSummary(names),
                        SearchText = string.Join(", ", names),
                        Payload = task
                    });
                }
            }
            return sources;
        }

        /// <summary>Modus der Extract-Felder-Übernahme.</summary>
        public enum ExtractFieldsMode
        {
            /// <summary>Vorhandene Felder des Ziels werden ersetzt.</summary>
            Replace,
            /// <summary>Nur noch nicht vorhandene Felder werden angehängt.</summary>
            AppendMissing
        }

        /// <summary>
        /// Überträgt Extract-Felder tief kopiert (Kopie je RuleInfo) in das Ziel.
        /// Liefert die Zahl effektiv übernommener Felder
        /// (bei AppendMissing: 0 wenn alle bereits vorhanden, 0 ist dann KEINE Fehlermeldung).
        /// </summary>
        public static int ApplyExtractFields(ExtractManager target, ExtractManager source, ExtractFieldsMode mode)
        {
            if (target == null || source?.CheckedRuleInfos == null) { return 0; }
            // A missing target list is created so both modes have a list to fill.
            target.CheckedRuleInfos ??= new List<RuleInfo>();
            // Each RuleInfo is copied on its own. Null entries and copies that return null are
            // dropped and not counted.
            var incoming = source.CheckedRuleInfos.Where(r => r != null)
                .Select(r => Serializer.GetObjectCopy(r)).Where(r => r != null).ToList();
            if (mode == ExtractFieldsMode.Replace)
            {
                // Replace empties the target even when the source has no usable fields. The result
                // is then 0.
                target.CheckedRuleInfos.Clear();
                target.CheckedRuleInfos.AddRange(incoming);
                return incoming.Count;
            }
            return ExtractFieldCatalog.AppendMissing(target.CheckedRuleInfos, incoming);
        }
    }
}
