namespace MelroLia
{
    /// <summary>
    /// Vollständiger Spalten‐Katalog der Daten‐Extraktion: alle Rechnungsfelder und Dateieigenschaften,
    /// aus denen per „Regeln bearbeiten“ eine Regel erstellt werden kann. Genutzt vom Spaltenauswahl‐Dialog,
    /// von „Regeln bearbeiten“ und als Kopfzeile für den leeren Extract‐Datensatz.
    /// </summary>
    public static class ExtractFieldCatalog
    {
        /// <summary>
        /// Alle Rechnungsfelder und Dateieigenschaften, die für die Regelerstellung verfügbar sind.
        /// </summary>
        public static List<RuleInfo> GetSelectableFields()
        {
            List<RuleInfo> result = new();

            // Invoice properties come before file properties. Within each group, the order is
            // ascending enum value.
            foreach (InvoiceProperties idn in System.Enum.GetValues(typeof(InvoiceProperties)))
            {
                RuleInfo ri = new RuleInfo
                {
                    PropertyType = RuleInfo.PropertyTypes.InvoiceProperty,
                    InvoiceProperty = idn
                };
                AddIfNamed(result, ri);
            }

            foreach (FileProperties fdn in System.Enum.GetValues(typeof(FileProperties)))
            {
                RuleInfo ri = new RuleInfo
                {
                    PropertyType = RuleInfo.PropertyTypes.FileProperty,
                    FileProperty = fdn
                };
                AddIfNamed(result, ri);
            }

            return result;
        }

        /// <summary>Fügt nur Konstanten mit vorzeigbarem Namen hinzu (Grid-/Dialog-Nutzung).</summary>
        private static void AddIfNamed(List<RuleInfo> list, RuleInfo field)
        {
            string name = field.GetName();
            // Constants with an empty or whitespace name never reach the dialogs or the
            // empty-dataset header.
            if (!String.IsNullOrWhiteSpace(name))
                list.Add(field);
        }

        /// <summary>
        /// Ergänzt <paramref name="target"/> um alle Felder aus <paramref name="fields"/>, die dort noch
        /// nicht enthalten sind. Gibt die Anzahl ergänzter Felder zurück.
        /// </summary>
        public static int AppendMissing(List<RuleInfo> target, IEnumerable<RuleInfo> fields)
        {
            // A null list or null source counts as nothing appended. Null entries in fields are
            // skipped.
            if (target == null || fields == null)
                return 0;

            int appended = 0;
            foreach (RuleInfo field in fields)
            {
                if (field == null)
                    continue;
                // Matching uses IsEqualTo, not reference identity. Fields appended earlier in the
                // same call are checked too, so duplicates within fields are added once. The scan
                // is linear per field.
                if (!target.Any(existing => existing != null && existing.IsEqualTo(field)))
                {
                    target.Add(field);
                    appended++;
                }
            }
            return appended;
        }
    }
}
