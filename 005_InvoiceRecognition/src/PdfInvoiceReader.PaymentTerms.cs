/*
 * Turns the payment terms on an invoice page into cash discount stages, a net payment period and a
 * due date. It also records notes for the user. Recognized terms text is extended with wrapped
 * rows below its stored source position; if that text does not mention cash discount, page rows
 * that do are searched instead. All results go into the shared invoice object, and only text that
 * parses into at least one stage changes PaymentDays or DueDate. The remaining helpers pick, merge
 * and check field values and rows.
 */
using System.Text.RegularExpressions;
using InvoiceCore;

namespace InvoiceRecognition;

public sealed partial class PdfInvoiceReader
{
    // Zahlungsbedingungen auswerten: erkannten Text um Folgezeilen ergänzen, sonst eine Zeile mit Skontoangabe suchen.
    private void ReadPaymentTerms()
    {
        var terms = invoice.PaymentTermsText;
        string? termsText = null;
        // Only terms that already mention cash discount are extended; otherwise the page rows are
        // searched for discount terms.
        if (CashDiscountTerms.Mentions(terms))
        {
            termsText = terms;
            var sourceRow = FindSourceRow("PaymentTermsText");
            if (sourceRow != null)
            {
                // Passing the stored source restricts the continuation to words in the column of
                // the recognized value.
                var continuation = ReadWrappedText(
                    sourceRow, invoice.Sources.GetValueOrDefault("PaymentTermsText"));
                if (continuation is { Length: > 0 })
                {
                    // Joined with ". " so that parts stay apart in the same way ReadWrappedText
                    // separates its rows.
                    termsText = terms + ". " + continuation;
                    invoice.PaymentTermsText = termsText;
                }
            }
        }
        else
        {
            // Rows are tried in page order, and the first whose text plus continuation yields at
            // least one discount stage wins.
            foreach (var row in pageText.Rows.Where(candidateRow =>
                         CashDiscountTerms.Mentions(candidateRow.Text)))
            {
                var candidate = (row.Text + ". " + ReadWrappedText(row, null)).Trim();
                if (CashDiscountTerms.Parse(candidate, invoice.InvoiceDate).Stages.Count == 0)
                {
                    continue;
                }
                termsText = candidate;
                AddValueSource("PaymentTermsText", row, null);
                // Text that was already recognized is kept in front of the text found on the page.
                invoice.PaymentTermsText = terms == null
                    ? termsText
                    : terms.TrimEnd() + ". " + termsText;
                break;
            }

            if (termsText == null)
            {
                // Fallback: the first discount row that contains '%' is appended unparsed with a
                // note, and the method returns without stages or a due date.
                if (pageText.Rows.FirstOrDefault(candidateRow =>
                        CashDiscountTerms.Mentions(candidateRow.Text) && candidateRow.Text.Contains('%')) is { } sectionRow)
                {
                    invoice.Infos.Add($"Zahlungsbedingungen (aus Abschnitt): \"{Shorten(sectionRow.Text)}\"");
                    invoice.PaymentTermsText = terms == null
                        ? sectionRow.Text
                        : terms.TrimEnd() + ". " + sectionRow.Text;
                }

                return;
            }
        }

        var result = CashDiscountTerms.Parse(termsText, invoice.InvoiceDate);
        invoice.CashDiscounts.AddRange(result.Stages);
        // The note is added even when some stages were parsed.
        if (result.Unparsed)
        {
            invoice.Infos.Add(
                $"Zahlungsbedingungen: \"{Shorten(termsText)}\" – nicht als Skonto- oder Zahlungsbedingungen erkannt (bitte prüfen).");
        }

        if (result.Stages.Count == 0)
        {
            return;
        }

        invoice.Infos.Add("Zahlungsbedingungen: " +
                          string.Join(", ", result.Stages.Select(stage => "Skonto " + DelegateCache.Instance.FormatCashDiscount(stage))) + ".");
        // Precedence: net days with an invoice date, then a fixed net date, then a check of the
        // existing values. Example: invoice date 1 March and 30 net days give a due date of 31
        // March.
        if (result.NetDays is { } netDays && invoice.InvoiceDate is { } invoiceDate)
        {
            // Netto-Zahlungsziel: Tage übernehmen und die Fälligkeit ab dem Rechnungsdatum berechnen.
            invoice.PaymentDays = netDays;
            invoice.DueDate = invoiceDate.AddDays(netDays);
        }
        else if (result.NetDate is { } netDate)
        {
            invoice.PaymentDays = null;
            invoice.DueDate = netDate;
        }
        else if (invoice.PaymentDays is { } paymentDays && result.Stages.Any(stage => stage.Days == paymentDays) ||
                 invoice.DueDate is { } dueDate && invoice.InvoiceDate is { } baseDate &&
                 result.Stages.Any(stage => baseDate.AddDays(stage.Days) == dueDate))
        {
            // Zahlungsziel oder Fälligkeit entsprechen einer Skontofrist – das ist kein Netto-Zahlungsziel.
            invoice.PaymentDays = null;
            invoice.DueDate = null;
            invoice.Infos.Add(
                "Die Skonto-Fristen weisen auf eine Netto-Gesamtzahlung hin – es liegt kein einfaches Zahlungsziel vor.");
        }
    }

    // Zeile zur gespeicherten Fundstelle eines Feldes, auf Höhe der Mitte der Fundstelle.
    private VisualRow? FindSourceRow(string field)
    {
        // Without a stored source that has a box, there is no position to match a row against.
        if (!invoice.Sources.TryGetValue(field, out var source) || !source.HasBox)
        {
            return null;
        }

        // Rows whose center lies within 11 units of the source center match. The row must also
        // reach at least 1 unit past the source's right edge. Example: Y 100 and height 10 give
        // center 105, so CenterY 94 to 116 is accepted.
        var centerY = source.Y + source.Height / 2;
        return pageText.Rows.FirstOrDefault(row =>
            row.Page == source.Page &&
            row.Text.Length > 0 &&
            row.CenterY >= centerY - 11 && row.CenterY <= centerY + 11 &&
            row.Box.Right >= source.X + source.Width + 1);
    }

    // Bis zu zwei Folgezeilen unter einem Wert anhängen, solange der Text nicht mit einem Punkt endet
    // und die Folgezeile in derselben Spalte weiterläuft. Zeilen mit einem Betrag beenden die Fortsetzung.
    private string ReadWrappedText(VisualRow row, ValueSource? source)
    {
        var current = row;
        var parts = new List<string>();
        // Column filtering applies only when the source has a box on the same page as the row.
        var hasColumn = source is { HasBox: true } && source.Page == row.Page;
        // Nur Text in der Spalte des Werts berücksichtigen: im Layout stehen oft mehrere Werte nebeneinander.
        var columnLeft = hasColumn ? source!.X : 0;
        var columnRight = hasColumn ? source!.X + source.Width : 0;
        // Words count as in the column when they overlap it with 2 units of tolerance on each
        // side.
        var lastText = hasColumn
            ? row.TextOf(row.Words.Where(word =>
                word.Box.Right > columnLeft - 2 &&
                word.Box.X < columnRight + 2))
            : row.Text;
        // At most two rows are appended, and a text ending with a period counts as complete.
        for (var step = 0; step < 2 && !lastText.TrimEnd().EndsWith('.'); step++)
        {
            // Relies on each row's Index being its position in pageText.Rows.
            if (pageText.Rows.Count <= current.Index + 1)
            {
                break;
            }

            var next = pageText.Rows[current.Index + 1];
            if (next == null || next.Page != current.Page)
            {
                break;
            }

            // The tallest word sets the line height, with a minimum of 6. Example: a height of 10
            // allows a gap between centers of at most 18.
            var lineHeight = Math.Max(6, current.Words.Max(word =>
                word.Box.Height));
            if (next.CenterY - current.CenterY > 1.8 * lineHeight)
            {
                break;
            }

            if (hasColumn)
            {
                // Von der Folgezeile nur die Wortgruppen übernehmen, die in der Spalte des Werts liegen;
                // sie müssen links oder rechts bündig an den Wert anschließen.
                var columnWords = PageText.ClustersOf(next.Words)
                    .Where(cluster =>
                        cluster[^1].Box.Right > columnLeft - 2 &&
                        cluster[0].Box.X < columnRight + 2)
                    .SelectMany(cluster => cluster).ToList();
                // Stops when no column words exist, or when the left edge is off by more than two
                // line heights and the right edge is also off by more than 2 units.
                if (columnWords.Count == 0 ||
                    Math.Abs(columnWords[0].Box.X - columnLeft) > 2 * lineHeight &&
                    Math.Abs(columnWords[^1].Box.Right - columnRight) > 2)
                {
                    break;
                }

                // A word with zero or negative height ends the continuation.
                if (columnWords.Any(word =>
                        word.Box.Height <= 0))
                {
                    break;
                }

                var columnText = next.TextOf(columnWords);
                parts.Add(columnText);
                current = next;
                lastText = columnText;
                continue;
            }

            // Without a column, a left indent of more than two line heights or an amount in the
            // row ends the text.
            if (Math.Abs(next.Box.X - current.Box.X) > 2 * lineHeight ||
                PageText.RightmostAmount(next) != null)
            {
                break;
            }

            var text = next.Text;
            parts.Add(text);
            current = next;
            lastText = text;
        }

        // Returns an empty string when no row was appended.
        return string.Join(". ", parts);
    }

    /// <summary>
    /// Texts longer than 70 characters become 69 characters plus an ellipsis.
    /// </summary>
    private static string Shorten(string text) =>
        text.Length > 70 ? text[..69] + "…" : text;

    /// <summary>
    /// A position stored for the label is preferred; otherwise the column index is computed from
    /// the ordered labels.
    /// </summary>
    private int? ResolveIndexedValue(string label, List<string> labels, ref LabelLookupState state)
    {
        if (!state.PositionByLabel.TryGetValue(label, out var position))
        {
            return FindColumnIndex(state.OrderedLabels, labels, state.PageNumbers);
        }

        return position;
    }

    private static string GetWordText(int? index, ref ScanStateHolder holder)
    {
        // A null or out-of-range index yields an empty string.
        if (index == null || index.Value >= holder.State.Items.Count)
        {
            return string.Empty;
        }

        // Text is normalized with PageText.Nfc, and line breaks become spaces so the value fits on
        // one line.
        return PageText.Nfc(holder.State.Items[index.Value].GetText()).Replace('\n', ' ').Trim();
    }

    private static string JoinGroupValues(string field, ref FieldGroups groups)
    {
        // A field without aliases yields an empty string.
        if (!groups.AliasesByLabel.TryGetValue(field, out var values))
        {
            return string.Empty;
        }

        return string.Join(". ", values);
    }

    internal static void AddValue(
        Dictionary<string, List<string>> values, string text)
    {
        // Every value goes into the "PreTaxRoundingAmount" list, which is created on first use.
        if (!values.TryGetValue("PreTaxRoundingAmount", out var list))
        {
            values["PreTaxRoundingAmount"] = list = new List<string>();
        }

        list.Add(text);
    }

    /// <summary>Der letzte nicht-leere Wert eines Feldes gewinnt; die übrigen Werte werden gesondert gesammelt.</summary>
    internal static string? TakeLastValue(
        Dictionary<string, List<string>> values, string field)
    {
        if (!values.TryGetValue(field, out var list))
        {
            return null;
        }

        // Values other than the chosen one are moved to the separate list, except "-" and copies
        // of the chosen value.
        var last = list.LastOrDefault(text => text.Length > 0);
        foreach (var text in list)
        {
            if (text != last && text != "-")
            {
                AddValue(values, text);
            }
        }

        // A "-" among the values turns the result into a percentage. Example: ["-", "3"] gives
        // "3%".
        if (last != null && list.Contains("-") && !last.Contains('%'))
        {
            last += "%";
        }

        // Removing the field prevents the same values from being taken twice.
        values.Remove(field);
        return last;
    }

    private bool IsValidTotalRow(InvoiceFields fields)
    {
        // Requires an amount, plus a number or a date text containing %, Pos or Artikel. The
        // reference must contain no skip pattern and must not start with an end label.
        return PageText.ParseAmount(fields.GetCustomer()) != null && (fields.GetNumber() != null ||
                                                            (fields.GetDate() != null && Regex.IsMatch(fields.GetDate(), @"%|Pos|Artikel"))) &&
                                                           !rules.Table.SkipPatterns.Any(pattern => fields.Reference.Contains(pattern, StringComparison.OrdinalIgnoreCase)) &&
                                                           !rules.Table.EndLabels.Any(label => PageText.StartsWithLabel(fields.Reference, label));
    }

    /// <summary>
    /// A row is inner when its Index is greater than StartPage and it is not the last row.
    /// </summary>
    private bool IsInnerRow(VisualRow row) => row.Index > StartPage && row.Index + 1 < pageText.Rows.Count;
}
