using System.Collections.Generic;
using System.Linq;


namespace MelroLia
{
    /// <summary>
    /// Evaluates a <see cref="FilterSet"/> against <see cref="InvoiceFileInfo"/> instances.
    /// </summary>
    public class FilterEvaluator
    {
        #region Fields
        private readonly FilterTextMatcher _textMatcher;
        #endregion

        #region Constructor
        public FilterEvaluator() : 
            this(new OptionsFilterListProvider())
        { }

        public FilterEvaluator(FilterTextMatcher.IFilterListProvider filterListProvider)
        {
            _textMatcher = new FilterTextMatcher() { FilterListProvider = filterListProvider };
        }
        #endregion

        /// <summary>
        /// Determines whether the specified file matches the filter set.
        /// Active criteria combine with AND by default, and with OR when marked with
        /// <see cref="FilterLogicConnector.Or"/>.
        /// </summary>
        /// <param name="filterSet">The filter set to evaluate, or <c>null</c> to match all files.</param>
        /// <param name="info">The file information to test.</param>
        /// <returns>
        /// <c>true</c> if the file matches the active filters or no filters are active;
        /// otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="info"/> is <c>null</c>.</exception>
        public bool Evaluate(FilterSet filterSet, InvoiceFileInfo info) =>
            Evaluate(filterSet, info, out _);

        /// <summary>
        /// Determines whether the specified file matches the filter set and reports failed criteria on no match.
        /// Active criteria combine with AND by default, and with OR when marked with
        /// <see cref="FilterLogicConnector.Or"/>.
        /// </summary>
        /// <param name="filterSet">The filter set to evaluate, or <c>null</c> to match all files.</param>
        /// <param name="info">The file information to test.</param>
        /// <param name="failedCriteria">
        /// When the method returns <c>false</c>, receives the active criteria that did not match;
        /// otherwise an empty list.
        /// </param>
        /// <returns>
        /// <c>true</c> if the file matches the active filters or no filters are active;
        /// otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="info"/> is <c>null</c>.</exception>
        public bool Evaluate(FilterSet filterSet, InvoiceFileInfo info, out List<FilterCriteria> failedCriteria)
        {
            failedCriteria = new List<FilterCriteria>();
 
            if (filterSet?.Criteria == null)
                return true;

            List<FilterCriteria> activeCriteria = filterSet.Criteria
                .Where(c => c.Active)
                .ToList();

            if (activeCriteria.Count == 0)
                return true;

            List<List<FilterCriteria>> orGroups;
            if (filterSet.Logic == FilterSet.LogicMode.Or)
            {
                orGroups = activeCriteria
                    .Select(c => new List<FilterCriteria> { c })
                    .ToList();
            }
            else
                orGroups = SplitIntoAndGroups(activeCriteria);
            bool anyGroupMatched = false;

            foreach (List<FilterCriteria> orGroup in orGroups)
            {
                bool groupMatched = true;
                foreach (FilterCriteria c in orGroup)
                {
                    if (!EvaluateCriterion(c, info))
                        groupMatched = false;
                }
                if (groupMatched)
                    anyGroupMatched = true;
            }

            if (anyGroupMatched)
                return true;

            failedCriteria = activeCriteria
                .Where(c => !EvaluateCriterion(c, info))
                .ToList();
            return false;
        }

        /// <summary>
        /// Evaluates the filter set like <see cref="Evaluate(FilterSet, InvoiceFileInfo)"/> and describes
        /// how groups and individual criteria matched or failed.
        /// </summary>
        /// <param name="filterSet">The filter set to evaluate, or <c>null</c> to match all files.</param>
        /// <param name="info">The file information to test.</param>
        /// <returns>A report of the evaluation.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="info"/> is <c>null</c>.</exception>
        public FilterEvaluationReport Explain(FilterSet filterSet, InvoiceFileInfo info)
        {
            FilterEvaluationReport report = new FilterEvaluationReport();
            List<FilterCriteria> activeCriteria = filterSet?.Criteria?.Where(c => c != null && c.Active).ToList() ?? new List<FilterCriteria>();

            if (activeCriteria.Count == 0)
            {
                report.Matched = true;
                return report;
            }

            bool orWholeSet = filterSet.Logic == FilterSet.LogicMode.Or;
            FilterGroupReport currentGroup = null;

            foreach (FilterCriteria c in activeCriteria)
            {
                if (currentGroup == null || orWholeSet || c.Connector == FilterLogicConnector.Or)
                {
                    currentGroup = new FilterGroupReport { Index = report.Groups.Count + 1 };
                    report.Groups.Add(currentGroup);
                }

                currentGroup.Criteria.Add(c);
                if (!EvaluateCriterion(c, info))
                    currentGroup.Failed.Add(c);
            }

            report.Matched = report.Groups.Any(g => g.Matched);
            return report;
        }

        /// <summary>
        /// Evaluates one filter condition against a file.
        /// </summary>
        /// <param name="c">The filter condition.</param>
        /// <param name="info">The file information to test.</param>
        /// <returns><c>true</c> if the condition matches; otherwise, <c>false</c>.</returns>
        public bool EvaluateCriterion(FilterCriteria c, InvoiceFileInfo info)
        {
            switch (c.Property)
            {
                case FilterProperty.FilePath:
                    return EvaluateText(c, GetFolderPath(info));
                case FilterProperty.FileName:
                    return EvaluateText(c, GetFileName(info));
                case FilterProperty.InvoiceBuyerId:
                    return EvaluateText(c, info.InvoiceBuyerId ?? string.Empty);
                case FilterProperty.InvoiceBuyerName:
                    return EvaluateText(c, info.InvoiceBuyerName ?? string.Empty);
                case FilterProperty.InvoiceSellerId:
                    return EvaluateText(c, info.InvoiceSellerId ?? string.Empty);
                case FilterProperty.InvoiceSellerName:
                    return EvaluateText(c, info.InvoiceSellerName ?? string.Empty);
                case FilterProperty.InvoiceIssuer:
                    return EvaluateText(c, info.InvoiceIssuer ?? string.Empty);
                case FilterProperty.InvoiceBuyerReference:
                    return EvaluateText(c, info.InvoiceBuyerReference ?? string.Empty);
                case FilterProperty.InvoiceBuyerOrderReferenceId:
                    return EvaluateText(c, info.InvoiceBuyerOrderReferenceId ?? string.Empty);
                case FilterProperty.InvoiceAccountingAccount:
                    return EvaluateText(c, info.InvoiceAccountingAccount ?? string.Empty);
                case FilterProperty.InvoiceContractReferenceId:
                    return EvaluateText(c, info.InvoiceContractReferenceId ?? string.Empty);
                case FilterProperty.InvoiceSpecifiedProcuringProjectId:
                    return EvaluateText(c, info.InvoiceSpecifiedProcuringProjectId ?? string.Empty);
                case FilterProperty.InvoiceSellerVatId:
                    return EvaluateVatId(c, info.InvoiceSellerVatId);
                case FilterProperty.InvoiceBuyerVatId:
                    return EvaluateVatId(c, info.InvoiceBuyerVatId);
                case FilterProperty.InvoicePayeeIban:
                    return EvaluateVatId(c, info.InvoicePayeeIban);
                case FilterProperty.FileDateCreated:
                    return c.DateSettings == null || c.DateSettings.GetIsValidDate(info.DateCreated);
                case FilterProperty.FileDateModified:
                    return c.DateSettings == null || c.DateSettings.GetIsValidDate(info.DateModified);
                case FilterProperty.InvoiceDate:
                    return c.DateSettings == null || c.DateSettings.GetIsValidDate(info.InvoiceDate);
                case FilterProperty.FileSize:
                    return EvaluateSize(c, info.FileSize);
                case FilterProperty.InvoiceAmount:
                    return EvaluateNumber(c, info.InvoiceAmount);
                case FilterProperty.InvoiceType:
                    return c.InvoiceTypeValue == -1 || info.InvoiceType == c.InvoiceTypeValue;
                case FilterProperty.ValidationStatus:
                    if (!c.ValidationStatusValue.HasValue)
                        return true;
                    bool currentMatches = info.ValidationStatusOrNotChecked == c.ValidationStatusValue.Value;
                    return c.Operator is FilterOperator.IsNot ? !currentMatches : currentMatches;
                case FilterProperty.ValidationRule:
                    return EvaluateText(c, LogFilterItem.GetValidationRuleText(info));
                default:
                    return true;
            }
        }

        private bool EvaluateText(FilterCriteria c, string value) =>
            _textMatcher.IsMatch(c.TextValue, value ?? string.Empty, c.Operator, c.EvaluateLeadingAndTrailingSpaces);

        private bool EvaluateVatId(FilterCriteria c, string value) => _textMatcher.IsMatch(VatIdText.NormalizeFilterValue(c.TextValue), VatIdText.Normalize(value), c.Operator, c.EvaluateLeadingAndTrailingSpaces, VatIdText.NormalizeFilterValue);

        private static bool EvaluateSize(FilterCriteria c, long sizeInBytes)
        {
            if (c.SizeSettings == null)
                return true; // Fail safe 

            var val1 = c.SizeSettings.Value1.GetFileSizeInBytes();
            var val2 = c.SizeSettings.Value2.GetFileSizeInBytes();

            switch (c.Operator)
            {
                case FilterOperator.LessThan: return sizeInBytes < val1;
                case FilterOperator.GreaterThan: return sizeInBytes > val1;
                case FilterOperator.Between:
                    return sizeInBytes > val1 && sizeInBytes < val2;
                default: return true;
            }
        }

        private static bool EvaluateNumber(FilterCriteria c, decimal amount)
        {
            if (c.NumberSettings == null)
                return true;

            var value1 = c.NumberSettings.Value1;
            var value2 = c.NumberSettings.Value2;

            switch (c.Operator)
            {
                case FilterOperator.LessThan:
                    return amount < value1;
                case FilterOperator.GreaterThan:
                    return amount > value1;
                case FilterOperator.Equals:
                    return amount == value1;
                case FilterOperator.NotEquals:
                    return amount != value1;
                case FilterOperator.Between:
                    var min = value1 <= value2 ? value1 : value2;
                    var max = value1 <= value2 ? value2 : value1;
                    return amount >= min && amount <= max;
                default:
                    return true;
            }
        }

        private static string GetFolderPath(InvoiceFileInfo info)
        {
            if (info?.CurrentPath != null &&
                info.CurrentPath.TryGetValue(info.OriginalFileType, out var parts))
            {
                return parts?.FolderPath ?? string.Empty;
            }
            return string.Empty;
        }

        private static string GetFileName(InvoiceFileInfo info)
        {
            if (info?.CurrentPath != null &&
                info.CurrentPath.TryGetValue(info.OriginalFileType, out var parts))
            {
                return parts?.FileName ?? string.Empty;
            }
            return string.Empty;
        }

        public static List<List<FilterCriteria>> SplitIntoAndGroups(List<FilterCriteria> criteria)
        {
            List<List<FilterCriteria>> groups = new List<List<FilterCriteria>>();
            if (criteria == null || criteria.Count == 0)
                return groups;

            List<FilterCriteria> current = new List<FilterCriteria> { criteria[0] };
            for (int i = 1; i < criteria.Count; i++)
            {
                if (criteria[i].Connector == FilterLogicConnector.Or)
                {
                    groups.Add(current);
                    current = new List<FilterCriteria>();
                }
                current.Add(criteria[i]);
            }
            groups.Add(current);
            return groups;
        }

        #region Static methods
        /// <summary>
        /// Calculates group indices for a list of filter criteria based on their connectors.
        /// Criteria connected with AND (or <see cref="FilterLogicConnector.And"/>) share the same group index,
        /// while criteria connected with OR (or <see cref="FilterLogicConnector.Or"/>) start a new group.
        /// </summary>
        /// <param name="criteria">The list of filter criteria.</param>
        /// <returns>A list of group indices corresponding to each criterion.</returns>
        public static List<int> CalculateGroupIndices(List<FilterCriteria> criteria)
        {
            List<int> groupIndices = new List<int>();

            if (criteria == null || criteria.Count == 0)
                return groupIndices;

            int currentGroup = 0;
            groupIndices.Add(currentGroup); // First criterion always in group 0

            for (int i = 1; i < criteria.Count; i++)
            {
                // If connector is OR, start a new group
                if (criteria[i].Connector == FilterLogicConnector.Or)
                {
                    currentGroup++;
                }
                groupIndices.Add(currentGroup);
            }

            return groupIndices;
        }

        public static List<int> CalculateDisplayGroupIndices(List<FilterCriteria> criteria)
        {
            List<int> groupIndices = new List<int>();

            if (criteria == null)
                return groupIndices;

            int currentGroup = 0;
            bool hasEarlierActiveCriterion = false;

            foreach (FilterCriteria criterion in criteria)
            {
                if (criterion != null && criterion.Active)
                {
                    if (hasEarlierActiveCriterion && criterion.Connector == FilterLogicConnector.Or)
                        currentGroup++;

                    hasEarlierActiveCriterion = true;
                }

                groupIndices.Add(currentGroup);
            }

            return groupIndices;
        }

        /// <summary>
        /// Gets the total number of filter groups based on the criteria connectors.
        /// </summary>
        /// <param name="criteria">The list of filter criteria.</param>
        /// <returns>The number of distinct filter groups, or 0 if no criteria.</returns>
        public static int GetTotalGroupCount(List<FilterCriteria> criteria)
        {
            if (criteria == null || criteria.Count == 0)
                return 0;

            var indices = CalculateGroupIndices(criteria);
            return indices.Count > 0 ? indices[indices.Count - 1] + 1 : 0;
        }

        #endregion
    }
}
