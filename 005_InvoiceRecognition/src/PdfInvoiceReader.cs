using System.Globalization;
using System.Text.RegularExpressions;
using InvoiceCore;
using PdfParserLibrary.DocumentModel;

namespace InvoiceRecognition;

public sealed partial class PdfInvoiceReader
{
	private static readonly CultureInfo formatCulture = CultureInfo.GetCultureInfo("de-DE");
	private static readonly Regex headerPattern = new(@"^RG\s*\d+", RegexOptions.Compiled);
	private readonly ExtractionRules rules;
	private PageText pageText = null!;
	private InvoiceModel invoice = new();
	private PageTextData layout = null!;
	private string titleBlockText = string.Empty;
	private readonly Dictionary<string, List<string>> extraLabels = new();
	private decimal? pendingAmount;
	private int extractedCount, StartPage;
	public PdfInvoiceReader(ExtractionRules profile) => rules = profile;

	// reads the InvoicePages of the loaded document into an InvoiceModel
	public InvoiceModel Read(PdfDocument doc, string sourceFile, bool useTableBlocks = true)
		=> ExtractInvoice(doc.GetDocument(), sourceFile, useTableBlocks);

	// extraction for one parsed document; useTableBlocks keeps the parsed layout for the table blocks
	internal InvoiceModel ExtractInvoice(PageTextData document, string sourceFile, bool useTableBlocks)
	{
		layout = useTableBlocks ? document : null;
		// This is a static property, so every reader instance shares it. It holds the number
		// format of whichever profile last started reading.
		PageText.NumberFormat = rules.NumberFormat;
		invoice = new InvoiceModel { SourceFile = Path.GetFileName(sourceFile), AcceptVatFromGrossRounding = rules.VatFromGrossRounding };
		// Clears per-document state so a reused reader carries nothing over from the previous
		// file.
		extractedCount = StartPage = 0; titleBlockText = string.Empty; pendingAmount = null;
		pageText = PageText.BuildPages(document, rules.InvoicePages);
		// With no text, the invoice is still computed and returned, with all fields empty.
		if (pageText.Rows.Count == 0) { invoice.Warnings.Add("Kein Text in den Invoice-Seiten gefunden."); invoice.Compute(); return invoice; }

		invoice.InvoiceNo = ReadField("InvoiceNumber") ?? string.Empty;
		invoice.InvoiceDate = PageText.ParseDate(ReadField("InvoiceDate"));
		invoice.TitleText = ReadField("DocumentTitle") ?? string.Empty;

		// Must run after the DocumentTitle read above, since that read fills titleBlockText.
		// Precedence is the title block's full text, then the extracted title, then the first
		// page's text.
		var typeText = titleBlockText.Length > 0 ? titleBlockText : invoice.TitleText.Length > 0 ? invoice.TitleText : GetFirstPageText();
		invoice.Type = ClassifyDocumentType(typeText);
		if (IsProforma(typeText) || IsProforma(invoice.TitleText)) invoice.Warnings.Add("Belegart wirkt als Korrektur/Stornierung - Zahlungssinn prüfen.");

		invoice.OrderText = ReadField("OrderReference");
		invoice.ContractText = ReadField("ContractReference");
		invoice.ProjectText = ReadField("ProjectReference");
		invoice.PropertyText = ReadField("PropertyReference");
		invoice.LeitwegId = ReadField("LeitwegId");
		invoice.BuyerEmail = ReadField("BuyerEmail");
		invoice.BuyerCustomerNo = ReadField("BuyerCustomerNumber");
		invoice.BuyerVatId = ReadField("BuyerVatId");
		invoice.DeliveryDate = PageText.ParseDate(ReadField("DeliveryDate"));
		if (invoice.OrderText != null)
		{
			// split "<number> vom <date>" into order number and order date
			var orderMatch = Regex.Match(invoice.OrderText, @"^\s*(.+?)[\s,]+vom\s+(.+)$");
			// For example, "A-17, vom <date>" gives order number "A-17". If the tail is not a
			// parsable date, the whole text becomes the order number.
			if (orderMatch.Success && PageText.ParseDate(orderMatch.Groups[2].Value) is { } orderDate)
			{
				invoice.OrderNo = orderMatch.Groups[1].Value.Trim(); invoice.OrderDate = orderDate;
			}
			else invoice.OrderNo = invoice.OrderText;
		}

		ReadBuyer();
		ParsePeriod();
		ExtractTable();
		ExtractAmounts();
		ExtractTaxCategory();
		ExtractPaymentMeans();
		ReadPaymentTerms();
		if (CurrencyCheck.FindForeignCurrency(pageText) is { } currency)
			invoice.Warnings.Add("Fremdwährung im Beleg (" + currency + ") - alle Geldwerte sind Euro gleichzusetzen.");

		invoice.Compute();
		return invoice;
	}

	// records where a field's value was found, when its box is known
	private void AddValueSource(string field, int page, Rect? box, string text, string? label)
	{
		if (box == null)
		{
			return;
		}

		// Overwrites any source recorded earlier for the same field.
		invoice.Sources[field] = new ValueSource($"Seite {page}", page, box.Value.X, box.Value.Y, box.Value.Width, box.Value.Height, text) { Label = label };
	}

	private void AddValueSource(string field, int page, IEnumerable<PdfWord> words, string text, string? label)
		=> AddValueSource(field, page, PageText.BoxOf(words), text, label);

	private void AddValueSource(string field, VisualRow row, string? label)
		=> AddValueSource(field, row.Page, row.Box, row.Text, label);

	// the first of a rule's labels found in the hit's row - for the export screen
	private static string? FirstMatchingLabel(IEnumerable<string> labels, (VisualRow Row, int Page, int Col) match)
		=> labels.FirstOrDefault(label => match.Row.Text.IndexOf(label, StringComparison.OrdinalIgnoreCase) >= 0);

	private void AddRegionValue(string field, RegionRule region, string value)
		=> invoice.Sources[field] = new ValueSource($"Seite {ResolvePage(region)}", ResolvePage(region), region.X, region.Y, region.Width, region.Height, value) { UserDefined = true };

	// the page a region searches: its own page, or the first invoice page
	private int ResolvePage(RegionRule region) => region.Page > 0 ? region.Page : pageText.Pages.Count > 0 ? pageText.Pages[0] : 1;

	// the rows of the region's page that lie within the region
	private IEnumerable<VisualRow> RowsInRegion(RegionRule region)
	{
		var page = ResolvePage(region);
		// A non-positive X drops the left bound. The right bound needs both X and Width positive
		// and tests the row's left edge. A non-positive Height drops the vertical test, which uses
		// the row's centre line.
		return pageText.RowsOnPage(page).Where(row => (region.X <= 0 || row.Box.X >= region.X)
			&& (region.X <= 0 || region.Width <= 0 || row.Box.X <= region.X + region.Width)
			&& (region.Height <= 0 || (row.CenterY >= region.Y && row.CenterY <= region.Y + region.Height)));
	}

	// a region's value: the text of its rows without the field's label, cut to the
	// pattern's first capture group or whole match when a pattern is given
	private string? ExtractRegionText(string field, RegionRule region, string? pattern)
	{
		var rows = RowsInRegion(region).ToList();
		if (rows.Count == 0) { invoice.Infos.Add($"{field}: Bereich S.{ResolvePage(region)} enthält keinen Text"); return null; }
		var text = string.Join(" ", rows.Select(row => row.Text));
		// The title block keeps the region's full text, including the label, for classifying the
		// document type.
		if (field == "DocumentTitle") titleBlockText = string.Join(" ", rows.Select(row => row.Text));

		// The label is stripped only when the region has its own pattern-free rule; with a region
		// regex, the pattern sees the raw text including the label.
		var candidate = region.Regex == null ? StripFieldLabel(field, text) : text;
		if (!string.IsNullOrEmpty(pattern))
		{
			var match = Regex.Match(candidate, pattern);
			// A failed match leaves an empty candidate instead of falling back to the full text.
			candidate = match.Success ? match.Groups.Count > 1 ? match.Groups[1].Value : match.Value : string.Empty;
		}

		var value = NormalizeValue(candidate);
		if (value != null) AddRegionValue(field, region, value);
		else invoice.Infos.Add(field + ": kein Treffer im Bereich [" + Shorten(text) + "]");
		return value;
	}

	// strips a leading label of the field - the rule's own or the glossary's - from the text
	private string StripFieldLabel(string field, string text)
	{
		IEnumerable<string> labels = rules.Fields.TryGetValue(field, out var fieldRule) ? fieldRule.Labels : [];
		if (Vocabulary.FieldLabels.TryGetValue(field, out var glossaryLabels)) labels = labels.Concat(glossaryLabels);
		foreach (var lead in labels.OrderByDescending(label => label.Length))
		{
			// a label ending in a letter that is followed by another letter is the start of a longer word
			if (text.StartsWith(lead, StringComparison.OrdinalIgnoreCase) && (text.Length <= lead.Length
				|| !char.IsLetter(text[lead.Length]) || !char.IsLetter(lead[^1]))) return PageText.TrimLabelSeparator(text[lead.Length..]);
		}

		return text;
	}

	private string? ReadField(string field)
	{
		if (rules.Fields.TryGetValue(field, out var rule)) return ReadLabeledValue(rule, field);
		// A field with neither a label rule nor a region yields null. A region-only field uses the
		// glossary pattern, which may itself be absent.
		if (!rules.Regions.ContainsKey(field)) return null;
		// regions-only field: the glossary's pattern for the field
		return ReadLabeledValue(new LabelRule { Regex = Vocabulary.FieldRegex.GetValueOrDefault(field) }, field);
	}

	// the value of a field after its label rule; a region rule for the field takes precedence
	private string? ReadLabeledValue(LabelRule rule, string field)
	{
		// A region for the field wins over its label rule. The region's own pattern wins over the
		// rule's.
		if (rules.Regions.TryGetValue(field, out var region)) return ExtractRegionText(field, region, region.Regex ?? rule.Regex);
		var otherLabels = GetOtherLabels(field, rule.Labels);

		// prefix rule: the pattern itself marks the value, searched cluster by cluster
		if (rule.Where.Equals("prefix", StringComparison.OrdinalIgnoreCase))
		{
			// A prefix rule without a pattern yields nothing and does not fall back to label
			// search.
			if (string.IsNullOrEmpty(rule.Regex)) return null;
			var pattern = new Regex(rule.Regex);
			// the rule's and the glossary's labels, to recognise a hit claimed by another label
			var labels = rule.Labels.Concat(Vocabulary.FieldLabels.GetValueOrDefault(field) ?? []);
			string? hit = null; int hitPage = 0; IEnumerable<PdfWord> hitWords = [];
			foreach (var row in pageText.RowsOnPage(rule.Page))
            {
                // rows in the buyer's address box on the first page are skipped when the rule asks for it
                if (rule.SkipBuyerBox && row.Page == pageText.Pages[0] && HasWordsInBuyerBox(row)) continue;
				foreach (var cluster in PageText.Clusters(row))
				{
					if (pattern.Match(row.TextOf(cluster)) is not { Success: true } match) continue;
					var found = match.Groups.Count > 1 ? match.Groups[1].Value : match.Value;
					// a hit claimed by another label belongs to that label
					if (PageText.ClaimedByOtherLabel(row, cluster, NarrowToValue(cluster, found), labels, otherLabels)) continue;
					// The first unclaimed cluster in the first matching row wins; later rows are
					// not scanned.
					hit = found; hitPage = row.Page; hitWords = cluster; break;
				}
				if (hit != null) { if (field == "DocumentTitle") titleBlockText = row.Text; break; }
			}
			if (hit != null) invoice.Infos.Add($"{field}: Treffer \"{Shorten(hit)}\" (Prefix-Regex)");
			var value = NormalizeValue(hit);
			if (value != null) AddValueSource(field, hitPage, NarrowToValue(hitWords, value), value, null);
			return value;
		}

		// Label hits are tried in turn; a hit whose value reads as null moves on to the next one.
		foreach (var (row, start, column) in pageText.FirstHitPerLabel(rule.Labels, rule.Page, (candidate, candidateStart, candidateColumn) => IsLabelCandidate(rule, candidate, candidateStart, candidateColumn)))
        {
			var value = ReadLabelValue(rule, row, start, column, otherLabels, out var valueWords);
			if (value != null)
			{
				if (field == "DocumentTitle") titleBlockText = row.Text;
				AddValueSource(field, row.Page, NarrowToValue(valueWords, value), value, FirstMatchingLabel(rule.Labels, (row, start, column)));
				return value;
			}
		}

		return null;
	}
}
