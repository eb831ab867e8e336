namespace MelroLia
{
    /// <summary>
    /// String table of the obfuscated build: the texts behind the numbers, written anew from the code
    /// that uses them (the original table is not in the repository). Header/footer codes are Excel's.
    /// </summary>
    public static class dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd
    {
        private static readonly Dictionary<int, string> Texts = new()
        {
            // separators and formats (XMLPrintHelper, Discount, Processor, LicenseDisplay)
            [1760333257] = ", ",
            [1760336735] = " ",
            [1760345804] = ": ",
            [1760345813] = "dd.MM.yyyy",
            [1760345840] = " (",
            [1760345849] = ")",
            // shared
            [1760345821] = " % ",
            [1760345835] = "N2",

            // Processor (Texts.Instance.I18n)
            [1760304740] = "Die Datei konnte seit ",
            [1760304767] = " Minuten nicht gelesen werden",
            [1760304813] = " (noch gesperrt oder unvollständig): ",
            [1760345858] = ".",
            [1760304856] = "Die Datei wird noch kopiert oder ist gesperrt; sie wird in einem späteren Durchlauf verarbeitet: ",
            [1760301340] = "Der gleiche Rechnungsinhalt wurde bereits aus einer anderen Datei verarbeitet: ",
            [1760301370] = " (als bereits bekannte Rechnung abgelegt).",
            [1760301482] = " Sekunden ohne Fortschritt).",

            // OptionsGeneral: language codes, older language values, terminal-server session check
            [1760341050] = "de",
            [1760341037] = "en",
            [1760354513] = "German",
            [1760354531] = "English",
            [1760354541] = "SESSIONNAME",
            [1760355075] = "RDP",
            [1760355081] = "ICA",

            // LicenseDisplay
            [1760361937] = "https://www.beldanex.de/index.php/customer/product/bestellformular-invoice-expert/",
            [1760361844] = "https://www.beldanex.com/ordering-form/",
            [1760361521] = "License rejected: ",
            [1760333232] = "yyyy-MM-dd",
            [1760361563] = " - ServerStatus ",

            // ProcessorServiceLocator: Windows service registry
            [1760301258] = @"SYSTEM\CurrentControlSet\Services\",
            [1760302460] = @"SYSTEM\CurrentControlSet\Services",
            [1760302533] = "ObjectName",
            [1760302554] = "DelayedAutostart",
            [1760302573] = ".exe",
            [1760302500] = "Type",
            [1760302517] = "ImagePath",
            [1760301299] = "Start",

            // DiagnosticsLogExcerpt, DiagnosticsLogRetention (error report section, English like the other sections)
            [1760345909] = "Diagnose.log",
            [1760345942] = "----- ",
            [1760345977] = " -----",
            [1760346002] = "Entries since ",
            [1760346017] = "yyyy-MM-dd HH:mm:ss",
            [1760346047] = " (last ",
            [1760346063] = " hours, at most ",
            [1760346085] = " lines per file)",
            [1760346103] = "(file not found)",
            [1760345617] = "(no entries in this period)",
            [1760345659] = "(file could not be read: ",
            [1760345690] = "----- end of ",
            [1760345727] = ".bak",
            [1760345738] = "... ",
            [1760345750] = " older lines left out ...",

            // SEPA, payment terms, log search
            [1760311365] = "EUR",
            [1760345799] = "EUR",
            [1760311753] = "NOTPROVIDED",
            [1760362093] = ".*",

            // resource keys of SharedGlobalStrings pieces whose members are called
            [1760402623] = "Phone",
            [1760395444] = "ProfilTeilExtrahierteXML",
            [1760395479] = "ProfilTeilPDFDatei",
            [1760395500] = "ProfilTeilXMLDatei",

            // KositScenarioCatalog: KoSIT validator scenarios.xml
            [1760361470] = "http://www.xoev.de/de/validator/framework/1/scenarios",
            [1760361018] = "scenario",
            [1760342904] = "name",
            [1760361029] = "match",
            [1760361041] = "namespace",
            [1760361427] = "prefix",
            [1760361057] = "validateWithXmlSchema",
            [1760361085] = "validateWithSchematron",
            [1760361436] = "resource",
            [1760361455] = "location",
            [1760361118] = "customLevel",
            [1760361132] = "level",
            [1760361144] = "'([^']*)'",
            [1760361160] = "error",
            [1760361172] = "fatal",
            [1760361184] = "warning",
            [1760361202] = "warn",
            [1760361209] = "information",
            [1760361743] = "info",
            [1760361754] = ":Invoice",
            [1760361773] = ":CreditNote",
            [1760349438] = ":CrossIndustryInvoice",
            [1760361806] = "extension",
            [1760361822] = "cvd",
            [1760361828] = "xrechnung",
            // XMLPrintHelper: note lines that open an invoice (salutations, lower case)
            [1760412152] = "sehr geehrte",
            [1760411662] = "guten tag",
            [1760411682] = "hallo",
            [1760411697] = "dear ",
            [1760411718] = "vielen dank für ihren auftrag",
            [1760411736] = "wir erlauben uns",
            [1760411752] = "hiermit berechnen wir",
            [1760411770] = "wir berechnen ihnen",
            // XMLPrintHelper: print titles range, separators, resource key of the preceding-invoices label
            [1760332175] = ":",
            [1760333214] = "",
            [1760340667] = "  ",
            [1760343866] = " / ",
            [1760359839] = " - ",
            [1760412589] = ": ",
            [1760412557] = "PrecedingInvoices",
            // XMLPrintHelper: page header and footer (Excel header/footer codes)
            [1760411849] = "&L",
            [1760411866] = "&C",
            [1760411879] = "&R",
            [1760412419] = "&G",
            [1760412425] = "&L",
            [1760412436] = "&R&9",
            [1760412455] = " &P / &N",
            [1760412464] = "&C&8",
            [1760412473] = ": ",
            [1760412495] = "&R&9",
            [1760412506] = " &P / &N",
            [1760412529] = "&9",
            [1760412543] = "&L",
            [1760412548] = "&R",
        };

        public static string dje_zUDCQ73NU_ejd(int id)
            => Texts.TryGetValue(id, out var text) ? text : throw new KeyNotFoundException("No text for string id " + id + ".");
    }
}
