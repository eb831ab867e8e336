/*
 * Checks an expected ZUGFeRD invoice against an actual one and returns one FieldResult per checked
 * field, holding both values as text and whether they match. Compare goes through the fields in
 * the same sequence as FieldOrder. It turns each pair into strings with the private helpers and
 * passes them to Add with a comparison rule for that field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using s2industries.ZUGFeRD;

namespace InvoiceCore
{
	/// <summary>
	/// Compares two InvoiceDescriptors field by field. Amounts are rounded to 2 decimals and
	/// compared as formatted text. Line items compare by position through their line totals.
	/// </summary>
	public static class InvoiceComparer
	{
		/// <summary>
		/// Fixed culture so amounts render with a decimal comma on any machine, e.g. 12.345 rounds
		/// away from zero to 12.35 and prints "12,35".
		/// </summary>
		private static readonly CultureInfo DecimalCulture = CultureInfo.GetCultureInfo("de-DE");

		/// <summary>
		/// Holds the same names in the same sequence as the results Compare produces, so it must be
		/// kept in step when a field is added.
		/// </summary>
		public static readonly string[] FieldOrder = {
			"Rechnungsnummer", "Belegdatum", "Rechnungsart",
			"Käufer-Name", "Käufer-PLZ", "Käufer-Stadt",
			"Positionsanzahl",
			"Liniensatz-Prüfsumme",
			"Summe Nettobeträge",
			"Rabattsumme", "Steuerbasis", "Steuersumme", "Rechnungsbetrag",
			"Vorauszahlung", "Fälliger Betrag",
			"Steuerkombinationen"
		};

		public static List<FieldResult> Compare(InvoiceDescriptor exp, InvoiceDescriptor act)
		{
			var results = new List<FieldResult>();

			Add(results, "Rechnungsnummer", exp.InvoiceNo, act.InvoiceNo,
				(x, y) => CaseInsensitiveTrim(x) == CaseInsensitiveTrim(y));

			Add(results, "Belegdatum", Fmt(exp.InvoiceDate), Fmt(act.InvoiceDate),
				(x, y) => x == y);

			Add(results, "Rechnungsart", InvoiceTypeCodes.Describe(exp.Type), InvoiceTypeCodes.Describe(act.Type),
				(x, y) => x == y);

			// A buyer name with the contact name appended also counts as equal.
			string attention = act.BuyerContact?.Name ?? string.Empty;
			// The contact name comes only from the actual invoice: expected "Muster GmbH - Max"
			// matches actual "Muster GmbH" with contact "Max".
			Add(results, "Käufer-Name", exp.Buyer?.Name ?? "", act.Buyer?.Name ?? "",
				(x, y) => CaseInsensitiveTrim(x) == CaseInsensitiveTrim(y)
					|| (attention.Length > 0 && CaseInsensitiveTrim(x) == CaseInsensitiveTrim(y + " - " + attention)));

			Add(results, "Käufer-PLZ", exp.Buyer?.Postcode ?? "", act.Buyer?.Postcode ?? "",
				(x, y) => CompactCode(x) == CompactCode(y));

			Add(results, "Käufer-Stadt", exp.Buyer?.City ?? "", act.Buyer?.City ?? "",
				(x, y) => CaseInsensitiveTrim(x) == CaseInsensitiveTrim(y));

			Add(results, "Positionsanzahl", exp.TradeLineItems.Count.ToString(), act.TradeLineItems.Count.ToString(),
				(x, y) => x == y);

			// Line totals are joined in position order, so swapped lines fail even when the sum is
			// equal.
			string expSum = string.Join(";", exp.TradeLineItems.Select(li => Dec(li.LineTotalAmount)));
			string actSum = string.Join(";", act.TradeLineItems.Select(li => Dec(li.LineTotalAmount)));
			Add(results, "Liniensatz-Prüfsumme", expSum, actSum,
				(x, y) => x == y);

			Add(results, "Summe Nettobeträge", Dec(exp.LineTotalAmount), Dec(act.LineTotalAmount),
				(x, y) => x == y);
			// A missing allowance or prepaid amount counts as 0, so absent and zero compare equal.
			Add(results, "Rabattsumme", Dec(exp.AllowanceTotalAmount ?? 0), Dec(act.AllowanceTotalAmount ?? 0),
				(x, y) => x == y);
			Add(results, "Steuerbasis", Dec(exp.TaxBasisAmount), Dec(act.TaxBasisAmount),
				(x, y) => x == y);
			Add(results, "Steuersumme", Dec(exp.TaxTotalAmount), Dec(act.TaxTotalAmount),
				(x, y) => x == y);
			Add(results, "Rechnungsbetrag", Dec(exp.GrandTotalAmount), Dec(act.GrandTotalAmount),
				(x, y) => x == y);
			Add(results, "Vorauszahlung", Dec(exp.TotalPrepaidAmount ?? 0), Dec(act.TotalPrepaidAmount ?? 0),
				(x, y) => x == y);

			// An expected due amount that is absent or zero passes whatever the actual value is.
			bool expHadDue = (exp.DuePayableAmount ?? 0) != 0;
			Add(results, "Fälliger Betrag", expHadDue ? Dec(exp.DuePayableAmount) : "(nicht vorhanden)", Dec(act.DuePayableAmount),
				(x, y) => !expHadDue || x == y);

			// Distinct and Order make the tax set independent of entry order and remove
			// duplicates.
			string expTax = string.Join(";", exp.Taxes.Select(TaxComboKey).Distinct().Order());
			string actTax = string.Join(";", act.Taxes.Select(TaxComboKey).Distinct().Order());
			Add(results, "Steuerkombinationen", expTax, actTax,
				(x, y) => x == y);

			return results;
		}

		private static void Add(List<FieldResult> results, string name, string expected, string actual, Func<string, string, bool> compare)
		{
			results.Add(new FieldResult(name, expected, actual, compare(expected, actual)));
		}

		private static string CaseInsensitiveTrim(string raw)
		{
			// "  Max   Muster " becomes "max muster".
			return Regex.Replace(raw ?? "", "\\s+", " ").Trim().ToLowerInvariant();
		}

		private static string CompactCode(string raw)
		{
			// "D-12 345" becomes "d12345".
			return Regex.Replace(raw ?? "", "[^A-Za-z0-9]+", "").ToLowerInvariant();
		}

		private static string Fmt(DateTime? dt)
		{
			// Only the date part is kept, so times of day are ignored.
			return dt.HasValue ? dt.Value.ToString("yyyyMMdd") : "(nicht vorhanden)";
		}

		private static string Dec(decimal? d)
		{
			return d.HasValue ? Math.Round(d.Value, 2, MidpointRounding.AwayFromZero).ToString("F2", DecimalCulture) : "(nicht vorhanden)";
		}

		private static string TaxComboKey(Tax t)
		{
			// Percent uses the current culture with up to two decimals, so 19.00 prints as "19".
			return $"{t.CategoryCode?.ToString() ?? "?"} {t.Percent:0.##}% base={Dec(t.BasisAmount)} tax={Dec(t.TaxAmount)}";
		}
	}
}
