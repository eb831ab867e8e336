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
            // XMLPrintHelper: note lines that open an invoice (salutations, lower case)
            [1760412152] = "sehr geehrte",
            [1760411662] = "guten tag",
            [1760411682] = "hallo",
            [1760411697] = "dear ",
            [1760411718] = "vielen dank für ihren auftrag",
            [1760411736] = "wir erlauben uns",
            [1760411752] = "hiermit berechnen wir",
            [1760411770] = "wir berechnen ihnen",
            // XMLPrintHelper: separators and formats
            [1760332175] = ":$",
            [1760333214] = "",
            [1760333257] = ", ",
            [1760336735] = " ",
            [1760340667] = "  ",
            [1760343866] = " / ",
            [1760345804] = ": ",
            [1760345813] = "dd.MM.yyyy",
            [1760345840] = " (",
            [1760345849] = ")",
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
