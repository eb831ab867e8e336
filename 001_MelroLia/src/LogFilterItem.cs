/*
 * Holds one condition used to filter log entries of processed invoice files, with operand values
 * kept as strings Value1 and Value2 and parsed only when an entry is tested. The criterion picks
 * the value under test from InvoiceFileInfo, ProcessedItem or the profile and task names.
 * GetComparisonType maps the criterion to a comparison kind, and that kind decides both which
 * operators GetOperators offers and which evaluator GetIsValid calls. In most cases an empty or
 * unparsable operand lets every entry pass, while missing entry data makes the entry fail. After
 * Criterion changes, call NormalizeOperator so Operator is one the new kind accepts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace MelroLia
{
  public class LogFilterItem
  {
    public LogFilterItem() { }

    /// <summary>
    /// Null arguments become empty strings, so an item built here starts with non-null values; the
    /// property setters do not coalesce null.
    /// </summary>
    public LogFilterItem(Criteria criterion, ComparisonOperators op, string value1 = "", string value2 = "")
    {
      Criterion = criterion;
      Operator = op;
      Value1 = value1 ?? string.Empty;
      Value2 = value2 ?? string.Empty;
    }

    public Criteria Criterion { get; set; } = Criteria.InvoiceSellerName;
    /// <summary>
    /// Left unset, Operator is Contains (value 0), which is a text operator and so fits the default
    /// InvoiceSellerName criterion.
    /// </summary>
    public ComparisonOperators Operator { get; set; }
    public string Value1 { get; set; } = string.Empty;
    public string Value2 { get; set; } = string.Empty;

    /// <summary>
    /// Only the first member has an explicit value; every later member is numbered by its position.
    /// </summary>
    public enum Criteria
    {
      // Processing
      DateProcessed = 0,
      ProfileName,
      TaskName,
      ProcessingStatus,

      // File paths
      OriginalPath,
      OriginalFileName,
      CurrentPath,
      CurrentFileName,

      // Invoice data
      InvoiceId,
      InvoiceDate,
      InvoiceDueDate,
      InvoiceAmount,
      InvoiceCurrency,
      InvoiceSellerId,
      InvoiceSellerName,
      InvoiceBuyerId,
      InvoiceBuyerName,
      InvoiceBuyerReference,
      InvoiceBuyerOrderReferenceId,
      InvoiceAccountingAccount,
      InvoiceContractReferenceId,
      InvoiceProjectId,
      InvoiceProjectName,

      // Validation
      ValidationStatus,
      ValidationRule,
      InvoiceSellerVatId,
      InvoiceBuyerVatId,
      InvoicePayeeIban
    }

    public enum ComparisonTypes
    {
      Text = 0,
      Date,
      Number,
      Status,
      ValidationStatus
    }

    /// <summary>
    /// Equals and DoesNotEqual serve both text criteria and the two status kinds.
    /// </summary>
    public enum ComparisonOperators
    {
      // Text
      Contains = 0,
      DoesNotContain,
      StartsWith,
      DoesNotStartWith,
      EndsWith,
      DoesNotEndWith,
      Equals,
      DoesNotEqual,

      // Date
      DateWithinLast,
      DateOlderThan,
      DateBetween,

      // Number
      NumberEquals,
      NumberGreaterThan,
      NumberLessThan,
      NumberBetween
    }

    /// <summary>
    /// Value2 holds one of these names when a relative date operator is used; see
    /// GetRelativeCutoff.
    /// </summary>
    public enum TimeUnits
    {
      Days = 0,
      Weeks,
      Months,
      Years
    }

    /// <summary>
    /// Any criterion not listed, including ValidationRule and the VAT ID and IBAN criteria, is
    /// compared as text.
    /// </summary>
    public static ComparisonTypes GetComparisonType(Criteria criterion)
    {
      switch (criterion)
      {
        case Criteria.DateProcessed:
        case Criteria.InvoiceDate:
        case Criteria.InvoiceDueDate:
          return ComparisonTypes.Date;

        case Criteria.InvoiceAmount:
          return ComparisonTypes.Number;

        case Criteria.ProcessingStatus:
          return ComparisonTypes.Status;

        case Criteria.ValidationStatus:
          return ComparisonTypes.ValidationStatus;

        default:
          return ComparisonTypes.Text;
      }
    }

    /// <summary>
    /// Builds a new array on each call. The first element is the fallback NormalizeOperator picks,
    /// e.g. InvoiceAmount maps to Number, so the fallback is NumberEquals.
    /// </summary>
    public static ComparisonOperators[] GetOperators(Criteria criterion)
    {
      switch (GetComparisonType(criterion))
      {
        case ComparisonTypes.Date:
          return new[]
          {
            ComparisonOperators.DateWithinLast,
            ComparisonOperators.DateOlderThan,
            ComparisonOperators.DateBetween
          };

        case ComparisonTypes.Number:
          return new[]
          {
            ComparisonOperators.NumberEquals,
            ComparisonOperators.NumberGreaterThan,
            ComparisonOperators.NumberLessThan,
            ComparisonOperators.NumberBetween
          };

        case ComparisonTypes.Status:
        case ComparisonTypes.ValidationStatus:
          return new[]
          {
            ComparisonOperators.Equals,
            ComparisonOperators.DoesNotEqual
          };

        default:
          return new[]
          {
            ComparisonOperators.Contains,
            ComparisonOperators.DoesNotContain,
            ComparisonOperators.StartsWith,
            ComparisonOperators.DoesNotStartWith,
            ComparisonOperators.EndsWith,
            ComparisonOperators.DoesNotEndWith,
            ComparisonOperators.Equals,
            ComparisonOperators.DoesNotEqual
          };
      }
    }

    /// <summary>
    /// Example: with Criterion changed from InvoiceSellerName to InvoiceDate, Contains is not among
    /// the date operators, so Operator becomes DateWithinLast.
    /// </summary>
    public void NormalizeOperator()
    {
      var operators = GetOperators(Criterion);
      if (Array.IndexOf(operators, Operator) < 0)
        Operator = operators[0];
    }

    /// <summary>
    /// Operator is not checked here. An operator from another kind reaches the default branch of
    /// the text, number and date evaluators and fails there.
    /// </summary>
    public bool GetIsValid(InvoiceFileInfo info, ProcessedItem processedItem, string profileName, string taskName)
    {
      switch (GetComparisonType(Criterion))
      {
        case ComparisonTypes.Date:
          return GetIsValidDate(info, processedItem);

        case ComparisonTypes.Number:
          return GetIsValidNumber(info);

        case ComparisonTypes.Status:
          return GetIsValidStatus(processedItem);

        case ComparisonTypes.ValidationStatus:
          return GetIsValidValidationStatus(info);

        default:
          return GetIsValidText(info, processedItem, profileName, taskName);
      }
    }

    public bool GetIsValidValidationStatus(InvoiceFileInfo info)
    {
      // An empty or unparsable Value1 lets every entry pass.
      if (!Enum.TryParse<ValidationStatus>(Value1, out var target))
        return true;

      // When info or its Validation is missing, the default enum value is compared as if it were
      // the status.
      bool match = (info?.Validation?.Status).GetValueOrDefault()
        == target;

      // Any operator other than DoesNotEqual acts as equality.
      return Operator == ComparisonOperators.DoesNotEqual ? !match : match;
    }

    /// <summary>
    /// Writes one line per finding, holding its Rule, RuleId, Text and display text separated by
    /// spaces. Text operators therefore search across all findings at once, so Contains matches if
    /// any single finding holds the needle.
    /// </summary>
    public static string GetValidationRuleText(InvoiceFileInfo info)
    {
      var validation = info?.Validation;
      if (validation == null || validation.Findings == null
        || validation.Findings.Count == 0)
        return string.Empty;

      var sb = new StringBuilder();
      foreach (var f in validation.Findings)
      {
        sb.Append(f.Rule).Append(' ')
          .Append(f.RuleId).Append(' ')
          .Append(f.Text).Append(' ')
          .Append(ValidationTexts.GetFindingText(f))
          .Append('\n');
      }
      return sb.ToString();
    }

    /// <summary>
    /// Returns an empty string for a missing info object or a missing field. VAT IDs and the IBAN
    /// go through VatIdText.Normalize, and GetIsValidText normalizes the needle the same way.
    /// </summary>
    private string GetCriterionTextValue(InvoiceFileInfo info,
      string profileName, string taskName)
    {
      switch (Criterion)
      {
        case Criteria.ProfileName: return profileName ?? string.Empty;
        case Criteria.TaskName: return taskName ?? string.Empty;
        case Criteria.OriginalPath: return GetPathPart(info, true, false);
        case Criteria.OriginalFileName: return GetPathPart(info, true, true);
        case Criteria.CurrentPath: return GetPathPart(info, false, false);
        case Criteria.CurrentFileName: return GetPathPart(info, false, true);
        case Criteria.InvoiceId: return info?.InvoiceId ?? string.Empty;
        case Criteria.InvoiceCurrency: return info?.InvoiceCurrency ?? string.Empty;
        case Criteria.InvoiceSellerId: return info?.InvoiceSellerId ?? string.Empty;
        case Criteria.InvoiceSellerName: return info?.InvoiceSellerName ?? string.Empty;
        case Criteria.InvoiceSellerVatId: return VatIdText.Normalize(info?.InvoiceSellerVatId);
        case Criteria.InvoiceBuyerVatId: return VatIdText.Normalize(info?.InvoiceBuyerVatId);
        case Criteria.InvoicePayeeIban: return VatIdText.Normalize(info?.InvoicePayeeIban);
        case Criteria.InvoiceBuyerId: return info?.InvoiceBuyerId ?? string.Empty;
        case Criteria.InvoiceBuyerName: return info?.InvoiceBuyerName ?? string.Empty;
        case Criteria.InvoiceBuyerReference: return info?.InvoiceBuyerReference ?? string.Empty;
        case Criteria.InvoiceBuyerOrderReferenceId: return info?.InvoiceBuyerOrderReferenceId ?? string.Empty;
        case Criteria.InvoiceAccountingAccount: return info?.InvoiceAccountingAccount ?? string.Empty;
        case Criteria.InvoiceContractReferenceId: return info?.InvoiceContractReferenceId ?? string.Empty;
        case Criteria.InvoiceProjectId: return info?.InvoiceSpecifiedProcuringProjectId ?? string.Empty;
        case Criteria.InvoiceProjectName: return info?.InvoiceSpecifiedProcuringProjectName ?? string.Empty;
        case Criteria.ValidationRule: return GetValidationRuleText(info);
        default: return string.Empty;
      }
    }

    /// <summary>
    /// Both the original and the current path dictionaries are looked up with info.OriginalFileType
    /// as the key. A missing dictionary, key or entry yields an empty string.
    /// </summary>
    private static string GetPathPart(InvoiceFileInfo info, bool original, bool fileNameOnly)
    {
      if (info == null)
        return string.Empty;

      var dict = original ? info.OriginalPath : info.CurrentPath;
      if (dict == null || !dict.TryGetValue(info.OriginalFileType, out var part)
        || part == null)
        return string.Empty;

      return fileNameOnly ? (part.FileName ?? string.Empty) : part.FolderPath ?? string.Empty;
    }

    /// <summary>
    /// All comparisons are ordinal and ignore case.
    /// </summary>
    public bool GetIsValidText(InvoiceFileInfo info, ProcessedItem processedItem, string profileName, string taskName)
    {
      var actualValue = GetCriterionTextValue(info, profileName, taskName) ?? string.Empty;
      var needle = Value1 ?? string.Empty;

      // Normalize needle as well (field values are normalized by
      // the getter above)
      if (Criterion == Criteria.InvoiceSellerVatId
        || Criterion == Criteria.InvoiceBuyerVatId
        || Criterion == Criteria.InvoicePayeeIban)
        needle = VatIdText.Normalize(needle);

      // An empty needle passes every entry, even under negated operators. Without this,
      // DoesNotContain with an empty needle would reject everything, because every string contains
      // the empty string.
      if (needle.Length == 0)
        return true;

      switch (Operator)
      {
        case ComparisonOperators.Contains:
          return actualValue.Contains(needle, StringComparison.OrdinalIgnoreCase);
        case ComparisonOperators.DoesNotContain:
          return !actualValue.Contains(needle, StringComparison.OrdinalIgnoreCase);
        case ComparisonOperators.StartsWith:
          return actualValue.StartsWith(needle, StringComparison.OrdinalIgnoreCase);
        case ComparisonOperators.DoesNotStartWith:
          return !actualValue.StartsWith(needle, StringComparison.OrdinalIgnoreCase);
        case ComparisonOperators.EndsWith:
          return actualValue.EndsWith(needle, StringComparison.OrdinalIgnoreCase);
        case ComparisonOperators.DoesNotEndWith:
          return !actualValue.EndsWith(needle, StringComparison.OrdinalIgnoreCase);
        case ComparisonOperators.Equals:
          return actualValue.Equals(needle, StringComparison.OrdinalIgnoreCase);
        case ComparisonOperators.DoesNotEqual:
          return !actualValue.Equals(needle, StringComparison.OrdinalIgnoreCase);
        // Reached only by a non-text operator that NormalizeOperator did not correct.
        default:
          return false;
      }
    }

    /// <summary>
    /// The null check comes before parsing, so an entry without a processed item fails even when
    /// Value1 is empty.
    /// </summary>
    public bool GetIsValidStatus(ProcessedItem processedItem)
    {
      if (processedItem == null)
        return false;

      if (!Enum.TryParse<ProcessedItem.ResultStatus>(Value1, out var target))
        return true;

      bool match = processedItem.Status == target;
      return Operator == ComparisonOperators.DoesNotEqual ? !match : match;
    }

    /// <summary>
    /// A missing info object fails. A Value1 that does not parse makes the entry pass.
    /// </summary>
    public bool GetIsValidNumber(InvoiceFileInfo info)
    {
      if (info == null)
        return false;

      decimal actual = info.InvoiceAmount;

      if (!TryParseDecimal(Value1, out var value1))
        return true;

      switch (Operator)
      {
        case ComparisonOperators.NumberEquals:
          return actual == value1;
        case ComparisonOperators.NumberGreaterThan:
          return actual > value1;
        case ComparisonOperators.NumberLessThan:
          return actual < value1;
        // The range is inclusive and its bounds may be given in either order, e.g. Value1 "500"
        // and Value2 "100" match amounts from 100 to 500. A bad Value2 makes the entry pass.
        case ComparisonOperators.NumberBetween:
          if (!TryParseDecimal(Value2, out var value2))
            return true;
          decimal min = Math.Min(value1, value2);
          decimal max = Math.Max(value1, value2);
          return actual >= min && actual <= max;
        default:
          return false;
      }
    }

    /// <summary>
    /// A date equal to DateTime.MinValue counts as absent and fails. A null info object yields that
    /// value for invoice dates.
    /// </summary>
    public bool GetIsValidDate(InvoiceFileInfo info, ProcessedItem processedItem)
    {
      DateTime actual;
      switch (Criterion)
      {
        case Criteria.DateProcessed:
          actual = TimeHelper.ToLocal(processedItem?.TimeStamp ?? DateTime.MinValue);
          break;
        case Criteria.InvoiceDate:
          actual = info?.InvoiceDate ?? DateTime.MinValue;
          break;
        case Criteria.InvoiceDueDate:
          actual = info?.InvoiceDueDate ?? DateTime.MinValue;
          break;
        default:
          return false;
      }

      if (actual == DateTime.MinValue)
        return false;

      switch (Operator)
      {
        // The range covers whole days: from 00:00:00 of the earlier day to 23:59:59 of the later
        // one, with the bounds swapped if they were given in reverse. DateTime.TryParse reads the
        // operands in the current culture, and if either fails to parse the entry passes.
        case ComparisonOperators.DateBetween:
          if (!DateTime.TryParse(Value1, out var fromDate)
            || !DateTime.TryParse(Value2, out var toDate))
            return true;

          var from = fromDate.Date;
          var toDay = toDate.Date;
          if (toDay < from)
          {
            var t = toDay;
            toDay = from;
            from = t;
          }
          var to = toDay.AddDays(1).AddSeconds(-1);
          return actual >= from && actual <= to;

        // WithinLast includes the cutoff instant and OlderThan is strictly before it, so the two
        // split dates without overlap.
        case ComparisonOperators.DateWithinLast:
          return actual >= GetRelativeCutoff();

        case ComparisonOperators.DateOlderThan:
          return actual < GetRelativeCutoff();

        default:
          return false;
      }
    }

    /// <summary>
    /// Value1 gives the amount as an absolute value, or 7 if it does not parse. Value2 names a
    /// TimeUnits member and defaults to Days. The cutoff counts back from midnight today, e.g. "2"
    /// with "Weeks" gives today minus 14 days at 00:00.
    /// </summary>
    public DateTime GetRelativeCutoff()
    {
      int amount = int.TryParse(Value1, out var a) ? Math.Abs(a) : 7;
      // Parsed values outside the defined members fall to the default branch below and are handled
      // as days.
      var unit = (TimeUnits)(Enum.TryParse<TimeUnits>(Value2, out var u) ? (int)u : 0);

      var today = DateTime.Today;
      switch (unit)
      {
        case TimeUnits.Weeks:
          return today.AddDays(-amount * 7);
        case TimeUnits.Months:
          return today.AddMonths(-amount);
        case TimeUnits.Years:
          return today.AddYears(-amount);
        case TimeUnits.Days:
        default:
          return today.AddDays(-amount);
      }
    }

    /// <summary>
    /// Tries the invariant culture first, with thousands separators disallowed, then the current
    /// culture. Example: "1.5" parses as 1.5 invariantly, while "1,5" fails there and, in a culture
    /// that uses a comma as decimal separator, parses as 1.5 on the second try. Whitespace-only
    /// input fails.
    /// </summary>
    private static bool TryParseDecimal(string s, out decimal value)
    {
      if (string.IsNullOrWhiteSpace(s))
      {
        value = 0m;
        return false;
      }
      return decimal.TryParse(s, NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value)
        || decimal.TryParse(s, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
    }

    /// <summary>
    /// True when Value1, and for DateBetween also Value2, parses as the kind requires. For relative
    /// date operators an integer is required, even though GetRelativeCutoff would fall back to 7.
    /// </summary>
    public bool GetIsEffective()
    {
      var type = GetComparisonType(Criterion);
      switch (type)
      {
        case ComparisonTypes.Date:
          if (Operator == ComparisonOperators.DateBetween)
            return DateTime.TryParse(Value1, out _) && DateTime.TryParse(Value2, out _);
          return int.TryParse(Value1, out _);
        case ComparisonTypes.Number:
          return TryParseDecimal(Value1, out _);
        case ComparisonTypes.Status:
          return Enum.TryParse<ProcessedItem.ResultStatus>(Value1, out _);
        case ComparisonTypes.ValidationStatus:
          return Enum.TryParse<ValidationStatus>(Value1, out _);
        default:
          return !string.IsNullOrEmpty(Value1);
      }
    }

    /// <summary>
    /// Enum names and raw values joined with '|', so items with equal fields give equal strings.
    /// </summary>
    public string GetHashValue()
    {
      return $"{Criterion}|{Operator}|{Value1}|{Value2}";
    }
  }
}
