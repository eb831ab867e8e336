using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using InvoiceCore;
using PdfParserLibrary;
using PdfParserLibrary.DocumentModel;
using s2industries.ZUGFeRD;

namespace InvoiceRecognition;

public sealed partial class PdfInvoiceReader
{
  /// <summary>Row tests bounded by a lower and an upper row index, reading the owning reader's labels.</summary>
  private sealed partial class ReaderState
  {
    /// <summary>
    /// VAT row: inside the bounds, carries a VAT rate and an amount, is not a pattern row, does not mention cash
    /// discount terms, and carries one of the VAT labels.
    /// </summary>
    internal bool MatchesVatRow(VisualRow row)
    {
      var context = new VisualRowLabelTest { row = row };
      if (context.row.Index > LowerRowIndex && context.row.Index < UpperRowIndex && Reader.ParseVatRate(context.row).HasValue && PageText.RightmostAmount(context.row, 0).HasValue && !IsPatternRow(context.row) && !CashDiscountTerms.Mentions(context.row.Text))
        return Reader.rules.Totals.VatLabels.Any(context.MatchesVisualRowLabel) || Regex.IsMatch(context.row.Text, StringTable.Decode(-430503872));
      return false;
    }

    /// <summary>A row that carries neither an allowance label nor a charge label.</summary>
    internal bool IsNotAllowanceOrChargeRow(VisualRow row)
    {
      var context = new AllowanceRowContext { row = row };
      if (!Reader.rules.Totals.Allowance.Any(context.MatchesLabel))
        return !Reader.rules.Totals.Charge.Any(context.MatchesAlternateLabel);
      return false;
    }

    /// <summary>Amount row for VAT: inside the bounds, not a bare percentage, not a pattern row, carrying a VAT label and an amount.</summary>
    internal bool MatchesAmountVatRow(VisualRow row)
    {
      var context = new RowCandidate { row = row };
      if (context.row.Index > LowerRowIndex && context.row.Index < UpperRowIndex && !PageText.ParsePercent(context.row.Text).HasValue && !IsPatternRow(context.row) && Reader.rules.Totals.VatLabels.Any(context.MatchesLabel))
        return PageText.RightmostAmount(context.row, 0).HasValue;
      return false;
    }
  }

  /// <summary>Tests whether a row holds a word whose center lies in a region.</summary>
  private sealed class RegionCapture
  {
    public RegionRule Region = null!;
    public Func<PdfWord, bool>? WordPredicate;

    internal bool ContainsWordInRegion(VisualRow row)
    {
      return row.Words.Any(WordPredicate ??= new Func<PdfWord, bool>(IsWordInRegion));
    }

    internal bool IsWordInRegion(PdfWord word)
    {
      return Region.Contains(word.CenterX, word.CenterY);
    }
  }

  [StructLayout(LayoutKind.Auto)]
  private struct LabelLookupState
  {
    public Dictionary<string, int> PositionByLabel;
    public IReadOnlyList<string> OrderedLabels;
    public HashSet<int> PageNumbers;
  }

  private static class PostcodeFunctions
  {
    public static Func<string, bool>? LabelPredicate;
    public static Func<char, bool>? SymbolPredicate;
    public static Func<VisualRow, int, int, bool>? RowRangePredicate;
  }

  [StructLayout(LayoutKind.Auto)]
  private struct FieldGroups
  {
    public Dictionary<string, List<string>> AliasesByLabel;
  }

  [StructLayout(LayoutKind.Auto)]
  private struct ScanStateHolder
  {
    public PageContent State;
  }
}
