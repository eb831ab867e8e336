namespace MelroLia.Localization;

/// <summary>Numbered texts of the log report (<see cref="PrisaRel.LogReportLabels"/>).</summary>
public static class LocalizationService
{
    private static readonly Dictionary<int, string> Table = new()
    {
        [523413028] = "Ausgegeben",
        [523410090] = "Versendet",
        [523410424] = "Zur Prüfung",
        [523410396] = "Abgelehnt",
        [523410380] = "Nicht im Filter",
        [523410336] = "Fehler",
        [523410333] = "Übersprungen",
        [523410547] = "Übersicht",
        [523410531] = "Verarbeitungsprotokoll",
        [523410485] = "Zeitraum",
        [523410468] = "Dateien mit Status",
        [523410461] = "Prüfung",
        [523410434] = "Sonstige",
        [523410673] = "Profil",
        [523410662] = "Verarbeitet",
        [523410640] = "Datei",
        [523410628] = "Ergebnis",
        [523410635] = "Rechnungsnummer",
        [523410593] = "Brutto",
        [523410588] = "Ausgabe",
        [523410562] = "Verschoben nach",
        [523410807] = "Aufgaben",
        [523410790] = "Meldungen",
        [523410774] = "Umbenannt",
        [523410767] = "Kopiert",
        [523410726] = "Verschoben",
        [523410712] = "Gesendet",
        [523410929] = "Entwürfe",
        [523410903] = "Nicht ausgeführte Aufgaben",
    };

    public static string Text(int id) => Table.TryGetValue(id, out var text) ? text : string.Empty;
}
