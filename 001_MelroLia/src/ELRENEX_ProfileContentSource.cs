namespace MelroLia
{
    /// <summary>
    /// Eine Kachel einer Übernahme-Auswahl (Filter eines fremden Profils,
    /// Extract-Felder fremder Suchmaske, ...). Reiner Datenträger, keine UI-Abhängigkeit.
    /// </summary>
    public sealed class ProfileContentSource
    {
        /// <summary>
        /// Filter tiles use the profile id as key, and extract tiles use "id#taskGuid".
        /// ResolveRecent matches both ordinally.
        /// </summary>
        public string Key { get; init; } = string.Empty;         // stabiler Schlüssel für den ok-Rückkanal / Nutzungsverlauf
        public int ProfileId { get; init; }                      // Herkunftsprofil
        public string ProfileName { get; init; } = string.Empty; // Herkunftsprofil, lesbar
        /// <summary>
        /// When this is empty, Title is just the profile name. Otherwise the two parts are joined
        /// with "§".
        /// </summary>
        public string Detail { get; init; } = string.Empty;      // z.B. Task-Hinweis für mehrere Tasks desselben Profils
        public int Count { get; init; }                          // Anzahl übernehmbarer Elemente
        public string CountText { get; init; } = string.Empty;   // gerenderter, sprachfertiger Zähler
        public string Summary { get; init; } = string.Empty;     // kompakter Freitext: max 3 Inhaltszeilen + "§..." wenn mehr
        public string SearchText { get; init; } = string.Empty;  // durchsuchbares Sammelfeld (Filterkriterien-Texte, Feldnamen, ...)
        /// <summary>
        /// This holds the profile's FilterSet or the TaskSettingsSaveExtract object itself, not a
        /// copy.
        /// </summary>
        public object? Payload { get; init; }                    // fachliche Nutzlast: Filter-Quelle / Tasks-Quelle

        /// <summary>Vollständiger Titel: Profilname plus Task-Hinweis.</summary>
        public string Title => string.IsNullOrEmpty(Detail) ? (ProfileName ?? string.Empty) : ((ProfileName ?? string.Empty) + "§" + Detail);
    }
}
