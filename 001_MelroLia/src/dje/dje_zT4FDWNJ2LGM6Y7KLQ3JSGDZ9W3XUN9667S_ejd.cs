using System.Collections.Generic;

namespace MelroLia
{
    /// <summary>
    /// String table of the obfuscated build: the code asks for its literals by number. The original table was
    /// not in the repository; the texts are written anew from the code that uses them (one entry per id).
    /// </summary>
    public static class dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd
    {
        private static readonly Dictionary<int, string> Texts = new Dictionary<int, string>
        {
            // shared
            [1760336735] = " ",
            [1760345804] = "\r\n",
            [1760345813] = "dd.MM.yyyy",
            [1760345821] = " % ",
            [1760345835] = "N2",
            [1760345840] = " (",
            [1760345849] = ")",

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
        };

        /// <summary>The text with the given number (empty for an unknown number).</summary>
        public static string dje_zUDCQ73NU_ejd(int id)
        {
            return Texts.TryGetValue(id, out string text) ? text : string.Empty;
        }
    }
}
