/*
 * Holds editable phrase lists for recognising invoice item-table columns, totals lines and
 * document kinds, plus taught column-to-role assignments looked up by a normalised header key.
 * VisualRow gathers the words of one line on a page. Callers Add words first, then call Finish
 * once, which orders them, merges hyphenated pieces and derives the row's box, centre and text;
 * the text helpers read the finished word list.
 */
using System.Text.Json.Serialization;
using PdfParserLibrary.DocumentModel;

namespace InvoiceRecognition;

// ============================================================================
//  ITEM-TABLE RULES: how a recognised table header becomes an invoice item.
// ============================================================================

/// <summary>
/// Editable phrase lists plus saved column→field assignments.
/// </summary>
public sealed class TableRules
{
    public const string IgnoreRole = "Ignore";
    /// <summary>
    /// SetColumnRole accepts any non-empty role string and does not check it against this array.
    /// </summary>
    public static readonly string[] Roles = { ItemField.Position, ItemField.Number, ItemField.Description, ItemField.Quantity, ItemField.Unit, ItemField.UnitPrice, ItemField.LineTotal, ItemField.TaxCategory, ItemField.TaxRate, IgnoreRole };

    public List<string> Pos { get; set; } = new() { "pos", "pos." };
    public List<string> Name { get; set; } = new() { "dienstleistung", "beschreibung", "pos. beschreibung", "artikel", "leistung" };
    public List<string> Quantity { get; set; } = new() { "anzahl", "menge" };
    public List<string> Unit { get; set; } = new() { "me", "me.", "unit", "einheit" };
    public List<string> UnitPrice { get; set; } = new() { "einzelpreis", "preis/einheit", "stückpreis" };
    public List<string> LineTotal { get; set; } = new() { "netto", "gesamtpreis", "total", "summe" };
    public List<string> VatLabels { get; set; } = new() { "steuersatz", "ust", "ust.", "ustsatz", "mwst", "mwst." };
    public List<string> Discount { get; set; } = new() { "rabatt", "discount", "abzug" };
    public List<string> PriceUnit { get; set; } = new() { "preis/me", "pro einheit", "per unit", "preiseinheit" };
    public List<ColumnAssignment> Columns { get; set; } = new();
    public List<string> SkipPatterns { get; set; } = new() { "zwischensumme", "gesamtbetrag" };
    /// <summary>
    /// "summe" also appears in LineTotal, so the same word can serve as a column header and as a
    /// table end label.
    /// </summary>
    public List<string> EndLabels { get; set; } = new() { "zahlbetrag", "bruttobetrag", "summe", "iban" };

    /// <summary>
    /// Null becomes empty, and any trailing colons are dropped after PageText.Squash, so "Menge:"
    /// and "Menge" are compared by the same squashed text.
    /// </summary>
    private static string ColumnKey(string header) => PageText.Squash(header ?? string.Empty).TrimEnd(':');

    /// <summary>The taught role for a column header, if one was assigned.</summary>
    public string? RoleOf(string header)
    {
        var key = ColumnKey(header);
        // An empty key returns null instead of matching stored entries. If the list holds several
        // entries with the same key, the first one wins.
        return key.Length == 0 ? null : Columns.FirstOrDefault(c => ColumnKey(c.Header) == key)?.Role;
    }

    /// <summary>
    /// Teach a column; any earlier assignment for the same header is replaced.
    /// </summary>
    public void SetColumnRole(string header, string role)
    {
        var key = ColumnKey(header);
        // Removal runs before the validity check, so passing a null or empty role just deletes the
        // assignment for that header.
        Columns.RemoveAll(c => ColumnKey(c.Header) == key);
        // The trimmed original header is stored, not the key; header cannot be null here because a
        // null header yields an empty key.
        if (key.Length > 0 && !string.IsNullOrEmpty(role))
            Columns.Add(new ColumnAssignment { Header = header.Trim(), Role = role });
    }
}

/// <summary>Phrase lists for the invoice totals.</summary>
public sealed class TotalsRules
{
    /// <summary>
    /// LineSum, Allowance, Charge and Prepaid start empty, so no phrase matches them until some are
    /// added.
    /// </summary>
    public List<string> LineSum { get; set; } = new();
    public List<string> Allowance { get; set; } = new();
    public List<string> Charge { get; set; } = new();
    public List<string> Net { get; set; } = new() { "nettobetrag", "summe netto", "gesamt netto", "netto" };
    public List<string> VatLabels { get; set; } = new() { "gesamtsteuer", "mwst-betrag", "mehrwertsteuer", "ust." };
    public List<string> Gross { get; set; } = new() { "rechnungsbetrag", "gesamtbetrag", "total", "betrag" };
    public List<string> Prepaid { get; set; } = new();
    public List<string> DueLabels { get; set; } = new() { "zu zahlen", "offener betrag", "to pay" };
}

/// <summary>Phrase lists for deciding what kind of document an invoice is.</summary>
public sealed class TypeRules
{
    public List<string> PartialInvoice { get; set; } = new() { "abschlagsrechnung", "teilrechnung" };
    public List<string> CreditNote { get; set; } = new() { "gutschrift" };
    public List<string> Correction { get; set; } = new() { "stornorechnung", "korrekturrechnung", "korrekturrechnung zur rechnung" };
    public List<string> Proforma { get; set; } = new() { "proforma", "vorläufig", "kostenvoranschlag" };
}

/// <summary>A row of words on one page.</summary>
public sealed class VisualRow
{
    public VisualRow(int page) { Page = page; }
    public int Page { get; }
    public List<PdfWord> Words { get; } = new();
    public double CenterY { get; private set; }
    public Rect Box { get; private set; }
    public string Text { get; private set; } = string.Empty;
    public int Index { get; set; }
    public void Add(PdfWord w)
    {
        // This is only a provisional centre taken from the first word; Finish replaces it with the
        // average.
        if (Words.Count == 0) CenterY = w.CenterY;
        Words.Add(w);
    }
    public void Finish()
    {
        // Sorting by X first puts hyphen halves next to each other and makes Text read left to
        // right.
        Words.Sort((a, b) => a.Box.X.CompareTo(b.Box.X));
        PageText.JoinHyphenatedWords(Words);
        // Words[0] means Finish needs at least one word; an empty row throws.
        var box = Words[0].Box;
        foreach (var w in Words.Skip(1)) box = Rect.Union(box, w.Box);
        Box = box;
        // For example, word centres 100 and 102 give a row centre of 101.
        CenterY = Words.Average(w => w.CenterY);
        Text = string.Join(" ", Words.Select(w => w.Text));
    }

    /// <summary>
    /// The index counts words after Finish's sorting and joining; index 1 on "Pos Menge 3" yields
    /// "Menge 3".
    /// </summary>
    public string TextFrom(int wordIndex) => string.Join(" ", Words.Skip(wordIndex).Select(w => w.Text));
    public string TextOf(IEnumerable<PdfWord> words) => string.Join(" ", words.Select(w => w.Text));
    // whether the row carries the label (word-aligned, as label searches match it)
    public bool Contains(string label) => PageText.TryMatchLabel(this, label, out _, out _);
    /// <summary>
    /// This is a plain case-insensitive prefix test on Text, not the word-aligned match that
    /// Contains uses.
    /// </summary>
    public bool StartsWithCI(string label) => Text.StartsWith(label, StringComparison.OrdinalIgnoreCase);
}
