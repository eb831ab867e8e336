namespace Langs
{
    /// <summary>
    /// Texts of the configuration overview in the support package (SupportConfigSummary), written anew in German
    /// like the literals around them.
    /// </summary>
    public static class Lang
    {
        public const string CfgSectEnvironment = "Umgebung";
        public const string CfgSectService = "Verarbeitungsdienst";
        public const string CfgSectOptions = "Optionen";
        public const string CfgSectRecentChanges = "Profile und letzte Änderungen";
        public const string CfgNone = "(keine)";
        public const string CfgUnknown = "(unbekannt)";
        public const string CfgSupportNotInstalled = "Dienst nicht installiert";
        public const string CfgSupportNotAvailable = "(nicht verfügbar: ";
        public const string CfgSupportProfilesNotLoaded = "Profile nicht geladen";
        public const string CfgSupportActiveProfilesFmt = "Aktive Profile: {0} von {1}";
        public const string CfgSupportMoreProfilesFmt = "… und {0} weitere aktive Profile";
        public const string CfgSupportActivationHistoryTitle = "Aktivierungen/Deaktivierungen der letzten 30 Tage:\r\n";
        public const string CfgSupportRecipientsNone = "(keine Empfänger)";
        public const string CfgSupportMutexByUs = "ja (dieser Prozess)";
        public const string CfgSupportMutexBySomeoneElse = "ja (anderer Prozess)";
        public const string CfgSupportMutexNo = "nein";
        public const string CfgSupportDriveMappingTableAbsent = "Gespeicherte Laufwerkszuordnungen: keine";
        public const string CfgSupportDriveTableTitle = "Gespeicherte Laufwerkszuordnungen ";
        public const string CfgDriveMappingSeparator = ", ";
        public const string CfgDriveMappingsNoArgsMatch = "keine Zuordnung";
        public const string CfgDriveMappingNoArgMatch = "1 Zuordnung";
        public const string CfgDriveMappingNoArgMatches = " Zuordnungen";
        public const string CfgDriveMappingStoredLabelSeparator = " -> ";
        public const string CfgSupportCurrentProcessReality = "Laufwerke aus Sicht dieses Prozesses (";
        public const string CfgDriveMappingRightParen = ")";
        public const string CfgDriveMappingReadError = "  Laufwerke konnten nicht gelesen werden";
        public const string CfgDriveMappingUnknown = "unbekannt";
        public const string CfgSupportDriveTypeFixed = "lokal";
        public const string CfgSupportDriveTypeNetwork = "Netzlaufwerk";
        public const string CfgSupportDriveTypeRemovable = "Wechseldatenträger";
        public const string CfgSupportDriveTypeCdromDvd = "CD/DVD";
        public const string CfgSupportDriveTypeRamDisk = "RAM-Disk";
        public const string CfgSupportDriveTypePathMissing = "Pfad fehlt";
        public const string CfgSupportDriveNoUncGiven = " (kein UNC-Pfad)";
        public const string CfgSupportDriveIdentitySeparator = " als ";
        public const string CfgSupportDriveSessionIdMiddle = ", Sitzung ";
        public const string CfgSupportDriveNonInteractiveSessionSuffix = "0 (Dienst)";
        public const string CfgSupportDriveSeparator = ", ";
        public const string CfgElevationElevated = "mit Administratorrechten";
        public const string CfgElevationStandard = "ohne Administratorrechte";
        public const string CfgSupportDriveContextInteractive = "interaktiv";
        public const string CfgSupportDriveContextNonInteractive = "nicht interaktiv";
    }
}
