namespace PrisaRel;

/// <summary>Numbered texts of the malfunction alarm (<see cref="MalfunctionNotifier"/>,
/// <see cref="MalfunctionChannelPolicy"/>) and the id format of <see cref="OpenJob"/>.</summary>
internal static class dje_zF6WVRA2GHLTAYALT5TFVV7HF45W8WV6JDS_ejd
{
    private static readonly Dictionary<int, string> Table = new()
    {
        [523411301] = "Die Hintergrundverarbeitung läuft und meldet die Störung selbst.",
        [523410970] = "Die Hintergrundverarbeitung läuft nicht; die Störung wird über alle Kanäle gemeldet.",
        [523411202] = "Störung: Seit ",
        [523411408] = "dd.MM.yyyy HH:mm",
        [523411416] = " wurde keine Datei mehr verarbeitet, obwohl Rechnungen warten.",
        [523407468] = "Die Verarbeitung läuft wieder.",
        [523407573] = "Störungsmeldung nicht gesendet: kein Postausgang eingerichtet.",
        [523407679] = "Datenordner: ",
        [523407659] = "Rechner: ",
        [523407643] = AppInfo.AppName + " – Störung der Verarbeitung",
        [523407808] = "Störungsmeldung nicht gesendet: ",
        [523407791] = "Störungsmeldung",
        [523405313] = "N",
    };

    public static string dje_zJK9UT8HK_ejd(int id) => Table.TryGetValue(id, out var text) ? text : string.Empty;
}
