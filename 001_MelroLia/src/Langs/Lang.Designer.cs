using System.Globalization;
using System.Resources;

namespace MelroLia.Langs {
    /// <summary>
    ///   Texte der Support-Übersicht (SupportConfigSummary), in Lang.resx (Deutsch).
    /// </summary>
    internal static class Lang {

        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager =>
            resourceMan ??= new ResourceManager("MelroLia.Langs.Lang", typeof(Lang).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string CfgSectEnvironment => ResourceManager.GetString("CfgSectEnvironment", Culture);
        internal static string CfgSectService => ResourceManager.GetString("CfgSectService", Culture);
        internal static string CfgSectOptions => ResourceManager.GetString("CfgSectOptions", Culture);
        internal static string CfgSectRecentChanges => ResourceManager.GetString("CfgSectRecentChanges", Culture);
        internal static string CfgNone => ResourceManager.GetString("CfgNone", Culture);
        internal static string CfgUnknown => ResourceManager.GetString("CfgUnknown", Culture);
        internal static string CfgSupportNotInstalled => ResourceManager.GetString("CfgSupportNotInstalled", Culture);
        internal static string CfgSupportNotAvailable => ResourceManager.GetString("CfgSupportNotAvailable", Culture);
        internal static string CfgSupportActivationHistoryTitle => ResourceManager.GetString("CfgSupportActivationHistoryTitle", Culture);
        internal static string CfgSupportProfilesNotLoaded => ResourceManager.GetString("CfgSupportProfilesNotLoaded", Culture);
        internal static string CfgSupportActiveProfilesFmt => ResourceManager.GetString("CfgSupportActiveProfilesFmt", Culture);
        internal static string CfgSupportMoreProfilesFmt => ResourceManager.GetString("CfgSupportMoreProfilesFmt", Culture);
        internal static string CfgSupportDriveMappingTableAbsent => ResourceManager.GetString("CfgSupportDriveMappingTableAbsent", Culture);
        internal static string CfgDriveMappingsNoArgsMatch => ResourceManager.GetString("CfgDriveMappingsNoArgsMatch", Culture);
        internal static string CfgDriveMappingNoArgMatch => ResourceManager.GetString("CfgDriveMappingNoArgMatch", Culture);
        internal static string CfgDriveMappingNoArgMatches => ResourceManager.GetString("CfgDriveMappingNoArgMatches", Culture);
        internal static string CfgSupportDriveTableTitle => ResourceManager.GetString("CfgSupportDriveTableTitle", Culture);
        internal static string CfgDriveMappingSeparator => ResourceManager.GetString("CfgDriveMappingSeparator", Culture);
        internal static string CfgDriveMappingStoredLabelSeparator => ResourceManager.GetString("CfgDriveMappingStoredLabelSeparator", Culture);
        internal static string CfgSupportCurrentProcessReality => ResourceManager.GetString("CfgSupportCurrentProcessReality", Culture);
        internal static string CfgDriveMappingRightParen => ResourceManager.GetString("CfgDriveMappingRightParen", Culture);
        internal static string CfgDriveMappingReadError => ResourceManager.GetString("CfgDriveMappingReadError", Culture);
        internal static string CfgDriveMappingUnknown => ResourceManager.GetString("CfgDriveMappingUnknown", Culture);
        internal static string CfgSupportDriveTypeFixed => ResourceManager.GetString("CfgSupportDriveTypeFixed", Culture);
        internal static string CfgSupportDriveTypeNetwork => ResourceManager.GetString("CfgSupportDriveTypeNetwork", Culture);
        internal static string CfgSupportDriveTypeRemovable => ResourceManager.GetString("CfgSupportDriveTypeRemovable", Culture);
        internal static string CfgSupportDriveTypeCdromDvd => ResourceManager.GetString("CfgSupportDriveTypeCdromDvd", Culture);
        internal static string CfgSupportDriveTypeRamDisk => ResourceManager.GetString("CfgSupportDriveTypeRamDisk", Culture);
        internal static string CfgSupportDriveTypePathMissing => ResourceManager.GetString("CfgSupportDriveTypePathMissing", Culture);
        internal static string CfgSupportDriveNoUncGiven => ResourceManager.GetString("CfgSupportDriveNoUncGiven", Culture);
        internal static string CfgSupportRecipientsNone => ResourceManager.GetString("CfgSupportRecipientsNone", Culture);
        internal static string CfgSupportMutexByUs => ResourceManager.GetString("CfgSupportMutexByUs", Culture);
        internal static string CfgSupportMutexBySomeoneElse => ResourceManager.GetString("CfgSupportMutexBySomeoneElse", Culture);
        internal static string CfgSupportMutexNo => ResourceManager.GetString("CfgSupportMutexNo", Culture);
        internal static string CfgSupportDriveNonInteractiveSessionSuffix => ResourceManager.GetString("CfgSupportDriveNonInteractiveSessionSuffix", Culture);
        internal static string CfgElevationElevated => ResourceManager.GetString("CfgElevationElevated", Culture);
        internal static string CfgElevationStandard => ResourceManager.GetString("CfgElevationStandard", Culture);
        internal static string CfgSupportDriveContextInteractive => ResourceManager.GetString("CfgSupportDriveContextInteractive", Culture);
        internal static string CfgSupportDriveContextNonInteractive => ResourceManager.GetString("CfgSupportDriveContextNonInteractive", Culture);
        internal static string CfgSupportDriveIdentitySeparator => ResourceManager.GetString("CfgSupportDriveIdentitySeparator", Culture);
        internal static string CfgSupportDriveSessionIdMiddle => ResourceManager.GetString("CfgSupportDriveSessionIdMiddle", Culture);
        internal static string CfgSupportDriveSeparator => ResourceManager.GetString("CfgSupportDriveSeparator", Culture);
    }
}
