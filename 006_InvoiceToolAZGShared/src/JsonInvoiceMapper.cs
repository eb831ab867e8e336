/*
 * Decides whether a profile's filter criteria match the values taken from one invoice file, and
 * records which criteria failed. Explain keeps the active criteria, sorts them into groups in
 * order, and checks each criterion through EvaluateCriterion. EvaluateCriterion picks a check by
 * property: text, date, file size, amount or invoice type. All text checks share one
 * FilterTextMatcher whose list provider has no entries. The whole set matches when any group
 * reports a match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelroLia;
using InvoiceCore;
using System.Text.Json;

namespace PrisaRel
{
    public sealed class ProfileFilterEvaluator
    {
        /// <summary>
        /// This one matcher serves every text criterion. Its list provider returns a new empty list
        /// for any list name, so list operators are checked against no entries.
        /// </summary>
        private readonly FilterTextMatcher _text = new FilterTextMatcher
        {
            FilterListProvider = new NoLists()
        };

        // ---- public API ----------------------------------------------------

        public bool Evaluate(FilterSet set, FilterValues v) => Explain(set, v).Matched;

        // Evaluate() is a thin wrapper. Evaluates every active criterion (no short-circuit) and
        // builds the per-group report.
        public FilterEvaluationReport Explain(FilterSet set, FilterValues v)
        {
            var report = new FilterEvaluationReport();
            // A null set, a null criteria list, null entries and inactive criteria are all dropped
            // before grouping.
            var active = set?.Criteria?.Where(c => c != null && c.Active).ToList() ?? new List<FilterCriteria>();
            if (active.Count == 0) { report.Matched = true; return report; }   // empty set → pass

            // With And logic, criteria A, B (Connector = Or) and C form two groups: {A} and {B,
            // C}. With Or logic they form three single-criterion groups.
            bool orMode = set.Logic == FilterSet.LogicMode.Or;
            FilterGroupReport current = null;
            foreach (var c in active)
            {
                // A group boundary: first rule, or a criterion with Connector = Or.
                // In Or mode every rule starts its own group.
                if (current == null || orMode || c.Connector == FilterLogicConnector.Or)
                {
                    current = new FilterGroupReport { Index = report.Groups.Count + 1 };
                    report.Groups.Add(current);
                }
                current.Criteria.Add(c);
                // Evaluation continues after a failure, so Failed holds every unmet criterion in
                // the group for the report.
                if (!EvaluateCriterion(c, v)) current.Failed.Add(c);
            }
            // Groups are joined with OR: one matching group is enough for the set to match.
            report.Matched = report.Groups.Any(g => g.Matched);
            return report;
        }

        /// <summary>
        /// A criterion passes without any check when its settings object is null, when
        /// InvoiceTypeValue is -1, or when its property has no case here.
        /// </summary>
        public bool EvaluateCriterion(FilterCriteria c, FilterValues v)
        {
            switch (c.Property)
            {
                case FilterProperty.FilePath:      return T(c, v.FilePath);
                case FilterProperty.FileName:      return T(c, v.FileName);
                case FilterProperty.InvoiceBuyerId:       return T(c, v.BuyerId);
                case FilterProperty.InvoiceBuyerName:     return T(c, v.BuyerName);
                case FilterProperty.InvoiceBuyerCountry:  return T(c, v.BuyerCountry);
                case FilterProperty.InvoiceBuyerReference:return T(c, v.BuyerReference);
                case FilterProperty.InvoiceBuyerOrderReferenceId:       return T(c, v.OrderNo);
                case FilterProperty.InvoiceContractReferenceId:    return T(c, v.ContractNo);
                case FilterProperty.InvoiceSpecifiedProcuringProjectId:     return T(c, v.ProjectNo);
                case FilterProperty.DocumentText:  return T(c, v.DocumentText);
                case FilterProperty.FileDateCreated:   return c.DateSettings == null || c.DateSettings.GetIsValidDate(v.DateCreated);
                case FilterProperty.FileDateModified:  return c.DateSettings == null || c.DateSettings.GetIsValidDate(v.DateModified);
                case FilterProperty.InvoiceDate:   return c.DateSettings == null || c.DateSettings.GetIsValidDate(v.InvoiceDate);
                case FilterProperty.FileSize:      return Size(c, v.FileSize);
                case FilterProperty.InvoiceAmount:        return Num(c, v.Amount);
                case FilterProperty.InvoiceType:   return c.InvoiceTypeValue == -1 || v.InvoiceType == c.InvoiceTypeValue;
                default:                           return true;
            }
        }

        /// <summary>
        /// A null field value is matched as empty text rather than passed on as null.
        /// </summary>
        private bool T(FilterCriteria c, string value) =>
            _text.IsMatch(c.TextValue, value ?? string.Empty, c.Operator, c.EvaluateLeadingAndTrailingSpaces);

        /// <summary>
        /// Both bounds are converted to bytes first. LessThan and GreaterThan use only Value1.
        /// Between excludes both bounds, so with 1024 and 2048 a size of 1024 does not match.
        /// NotInRange keeps sizes outside the two bounds. Any other operator passes.
        /// </summary>
        private static bool Size(FilterCriteria c, long v)
        {
            if (c.SizeSettings == null) return true;
            long lo = c.SizeSettings.Value1.GetFileSizeInBytes();
            long hi = c.SizeSettings.Value2.GetFileSizeInBytes();
            return c.Operator switch
            {
                FilterOperator.LessThan => v < lo,
                FilterOperator.GreaterThan => v > lo,
                FilterOperator.Between => v > lo && v < hi,
                FilterOperator.NotInRange => v < lo || v > hi,
                _ => true,
            };
        }

        /// <summary>
        /// The range operators sort the two values first, so Value1 = 100 and Value2 = 50 with
        /// Between accepts 50 through 100, both ends included. The single-value operators compare
        /// against Value1 only.
        /// </summary>
        private static bool Num(FilterCriteria c, decimal v)
        {
            if (c.NumberSettings == null) return true;
            decimal a = c.NumberSettings.Value1, b = c.NumberSettings.Value2;
            decimal min = Math.Min(a, b), max = Math.Max(a, b);
            return c.Operator switch
            {
                FilterOperator.LessThan => v < a,
                FilterOperator.GreaterThan => v > a,
                FilterOperator.Equals => v == a,
                FilterOperator.NotEquals => v != a,
                FilterOperator.Between => v >= min && v <= max,
                FilterOperator.NotInRange => v < min || v > max,
                _ => true,
            };
        }

        private sealed class NoLists : FilterTextMatcher.IFilterListProvider
        {
            public List<string> GetListEntries(string listName) => new List<string>();
        }
    }
}
