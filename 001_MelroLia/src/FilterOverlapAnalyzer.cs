/*
 * Checks whether two filter sets could ever accept the same file. Each set is split into its
 * active OR groups, and each group is reduced to per-property text patterns, kept only for
 * single-valued properties and a fixed set of text operators. CanShareFiles pairs every group of
 * one set with every group of the other. A pair is independent when, on some property, the merged
 * patterns of both groups leave no consistent combination. Positive patterns form a conjunction of
 * OR lists, which is expanded into every combination up to MaxCombinations. Anything the analysis
 * cannot model is dropped, which only removes constraints and so leans toward reporting overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelroLia
{
    /// <summary>
    /// Decides whether two filter sets could ever be satisfied by the same
    /// file.
    ///
    /// All entry points treat their input as immutable, allocate no
    /// persistent state, and do not touch the database.
    /// </summary>
    public static class FilterOverlapAnalyzer
    {
        /// <summary>
        /// Maximum number of cross-product terms evaluated per property.
        /// Beyond this the patterns are treated as overlapping
        /// without further analysis.
        /// </summary>
        public const int MaxCombinations = 256;

        /// <summary>
        /// Returns true when the supplied filter is meaningful for the
        /// AND / OR decomposition: a single non-null criterion on a
        /// property whose value is a single string. Multi-valued
        /// properties (Recipients, FileType, TaskType, ...) and
        /// non-text criteria are deliberately rejected because their
        /// per-criterion match semantics are not re-stated here.
        /// </summary>
        public static bool IsSingleValued(FilterProperty property)
        {
            // Fifteen properties pass this switch. BuildAlternative skips criteria on any other
            // property, so those criteria can never make two sets independent.
            switch (property)
            {
                case FilterProperty.FilePath:
                case FilterProperty.FileName:
                case FilterProperty.InvoiceBuyerId:
                case FilterProperty.InvoiceBuyerName:
                case FilterProperty.InvoiceSellerId:
                case FilterProperty.InvoiceSellerName:
                case FilterProperty.InvoiceIssuer:
                case FilterProperty.InvoiceBuyerReference:
                case FilterProperty.InvoiceBuyerOrderReferenceId:
                case FilterProperty.InvoiceAccountingAccount:
                case FilterProperty.InvoiceContractReferenceId:
                case FilterProperty.InvoiceSpecifiedProcuringProjectId:
                case FilterProperty.InvoiceSellerVatId:
                case FilterProperty.InvoiceBuyerVatId:
                case FilterProperty.InvoicePayeeIban:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Text fragments that make a pattern value unsuitable for
        /// the overlap check.</summary>
        private static readonly string[] OverlapCheckIndependentWildcards = new[]
        {
            TaskItem.ANDPattern,
            TaskItem.sqlOR,
            TaskItem.LEGACY_SQL_OR,
            TaskItem.NEW_LINE
        };

        /// <summary>
        /// Returns true unless every pair of OR alternatives of A and B
        /// contradicts itself on at least one single-valued property.
        /// </summary>
        public static bool CanShareFiles(FilterSet a, FilterSet b)
        {
            // Each set becomes one alternative per active OR group. A set with no groups yields a
            // single empty alternative that constrains nothing.
            List<OverlapCheckAlternative> alternativesA = BuildAlternatives(a);
            List<OverlapCheckAlternative> alternativesB = BuildAlternatives(b);

            foreach (OverlapCheckAlternative alternativeA in alternativesA)
            {
                foreach (OverlapCheckAlternative alternativeB in alternativesB)
                {
                    // A single pair that no property separates is enough for the sets to share a
                    // file, so the search stops at the first such pair.
                    if (!FilesAreIndependent(alternativeA, alternativeB))
                    {
                        return true;
                    }
                }
            }

            // Reached only when every pair is independent. BuildAlternatives returns at least one
            // entry, so neither loop can be empty.
            return false;
        }

        private static List<OverlapCheckAlternative> BuildAlternatives(FilterSet filterSet)
        {
            List<OverlapCheckAlternative> alternatives = new List<OverlapCheckAlternative>();
            // A null filter set skips the analyzer call and is handled like a set without groups.
            List<List<(int Index, FilterCriteria Criterion)>> groups =
                filterSet == null ? null : FilterSetAnalyzer.BuildActiveOrGroups(filterSet);
            if (groups == null || groups.Count == 0)
            {
                // The empty alternative has no properties, so when it is paired with another
                // alternative, only that side's own patterns can produce a contradiction.
                alternatives.Add(new OverlapCheckAlternative());
                return alternatives;
            }

            foreach (List<(int Index, FilterCriteria Criterion)> group in groups)
            {
                alternatives.Add(BuildAlternative(group.Select(entry => entry.Criterion)));
            }

            return alternatives;
        }

        private static OverlapCheckAlternative BuildAlternative(IEnumerable<FilterCriteria> criteria)
        {
            OverlapCheckAlternative alternative = new OverlapCheckAlternative();
            foreach (FilterCriteria criterion in criteria)
            {
                // Null criteria, other properties and operators outside CanContributeFilePattern
                // add no patterns at all.
                if (criterion == null || !IsSingleValued(criterion.Property)
                    || !CanContributeFilePattern(criterion.Operator))
                {
                    continue;
                }

                // A null TextValue becomes empty and is then skipped by the length check below.
                string value = criterion.TextValue ?? string.Empty;
                if (criterion.Property == FilterProperty.InvoiceSellerVatId
                    || criterion.Property == FilterProperty.InvoiceBuyerVatId
                    || criterion.Property == FilterProperty.InvoicePayeeIban)
                {
                    // VAT and IBAN values are rewritten by VatIdText.NormalizeFilterValue first,
                    // so both sets are compared in the same normalized form.
                    value = VatIdText.NormalizeFilterValue(value);
                }

                if (!criterion.EvaluateLeadingAndTrailingSpaces)
                {
                    value = value.Trim();
                }

                if (value.Length == 0)
                {
                    continue;
                }

                // The pattern set is created before splitting. A property can therefore keep an
                // empty set when every piece is filtered out; HasContradictoryDnfTerm then sees no
                // positives and does not separate on it.
                if (!alternative.Patterns().TryGetValue(criterion.Property, out OverlapCheckPatternSet patterns))
                {
                    patterns = new OverlapCheckPatternSet();
                    alternative.Patterns()[criterion.Property] = patterns;
                }

                // The value is cut at TaskItem.ANDPattern after placeholder normalization, and
                // each segment is handled on its own. For example, segments "x|y" and "z" (with |
                // as a delimiter) give disjunctions [x, y] and [z], which HasContradictoryDnfTerm
                // requires together.
                string[] orAlternatives = FilterTextMatcher.NormalizeAndOrPlaceholders(value)
                    .Split(new[] { TaskItem.ANDPattern }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string orAlternative in orAlternatives)
                {
                    // Pieces separated by FilterTextMatcher.FilterTextDelimiters are the
                    // alternatives within one segment. They are trimmed under the same flag as the
                    // whole value.
                    List<string> values = (criterion.EvaluateLeadingAndTrailingSpaces ? orAlternative : orAlternative.Trim())
                        .Split(
                        FilterTextMatcher.FilterTextDelimiters,
                        StringSplitOptions.RemoveEmptyEntries)
                        .Select(item => criterion.EvaluateLeadingAndTrailingSpaces ? item : item.Trim())
                        .ToList();
                    if (values.Count == 0)
                    {
                        continue;
                    }

                    // Negative pieces are stored one by one, and each of them is later checked
                    // against every chosen positive. Pieces carrying a wildcard fragment are
                    // dropped.
                    if (FilterSetAnalyzer.IsNegativeOperator(criterion.Operator))
                    {
                        foreach (string patternValue in values)
                        {
                            if (patternValue.Length > 0 && !ContainsWildcard(patternValue))
                            {
                                patterns.NegativePatterns().Add(
                                    new OverlapCheckPattern(criterion.Operator, patternValue));
                            }
                        }
                    }
                    else if (!values.Any(item => item.Length == 0 || ContainsWildcard(item)))
                    {
                        // A positive segment is kept only whole. If any piece is empty or carries
                        // a wildcard fragment, the disjunction is dropped, because keeping only
                        // the rest would narrow the options and could report a contradiction that
                        // the dropped piece would resolve.
                        patterns.PositiveDisjunctions().Add(
                            values.Select(item => new OverlapCheckPattern(criterion.Operator, item)).ToList());
                    }
                }
            }

            return alternative;
        }

        private static bool CanContributeFilePattern(FilterOperator op)
        {
            // The enum's zero value is accepted too. PositiveMatches handles it in its default
            // branch as a substring check.
            return op == default(FilterOperator)
                || op == FilterOperator.DoesNotContain
                || op == FilterOperator.IsEqualTo
                || op == FilterOperator.DoesNotEqual
                || op == FilterOperator.StartsWith
                || op == FilterOperator.DoesNotStartWith
                || op == FilterOperator.EndsWith
                || op == FilterOperator.DoesNotEndWith;
        }

        private static bool ContainsWildcard(string value)
        {
            foreach (string wildcard in OverlapCheckIndependentWildcards)
            {
                // The search is ordinal and case-sensitive, unlike the culture-aware comparisons
                // used for matching.
                if (value.IndexOf(wildcard, StringComparison.Ordinal) >= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An immutable pair of an operator and one piece of filter text. It is used both as a
        /// positive option and as a negative constraint.
        /// </summary>
        private readonly struct OverlapCheckPattern
        {
            private readonly FilterOperator _op;
            private readonly string _value;

            public OverlapCheckPattern(FilterOperator op, string value)
            {
                _op = op;
                _value = value;
            }

            public FilterOperator Op()
            {
                return _op;
            }

            public string Value()
            {
                return _value;
            }
        }

        /// <summary>
        /// One OR group reduced to pattern sets keyed by property. BuildAlternative fills it; later
        /// steps only read it.
        /// </summary>
        private sealed class OverlapCheckAlternative
        {
            private readonly Dictionary<FilterProperty, OverlapCheckPatternSet> _patterns =
                new Dictionary<FilterProperty, OverlapCheckPatternSet>();

            public Dictionary<FilterProperty, OverlapCheckPatternSet> Patterns()
            {
                return _patterns;
            }
        }

        /// <summary>
        /// The positive lists form a conjunction of disjunctions, and each negative pattern must
        /// hold on its own.
        /// </summary>
        private sealed class OverlapCheckPatternSet
        {
            private readonly List<List<OverlapCheckPattern>> _positiveDisjunctions =
                new List<List<OverlapCheckPattern>>();

            private readonly List<OverlapCheckPattern> _negativePatterns = new List<OverlapCheckPattern>();

            public List<List<OverlapCheckPattern>> PositiveDisjunctions()
            {
                return _positiveDisjunctions;
            }

            public List<OverlapCheckPattern> NegativePatterns()
            {
                return _negativePatterns;
            }
        }

        private static bool FilesAreIndependent(
            OverlapCheckAlternative alternativeA,
            OverlapCheckAlternative alternativeB)
        {
            // The union of keys is used because a property present on one side only can still
            // contradict itself within that group.
            foreach (FilterProperty property in alternativeA.Patterns().Keys
                .Union(alternativeB.Patterns().Keys))
            {
                alternativeA.Patterns().TryGetValue(property, out OverlapCheckPatternSet a);
                alternativeB.Patterns().TryGetValue(property, out OverlapCheckPatternSet b);
                // Fresh lists are built per property, so merging never modifies either
                // alternative's pattern sets.
                List<List<OverlapCheckPattern>> positive = new List<List<OverlapCheckPattern>>();
                List<OverlapCheckPattern> negative = new List<OverlapCheckPattern>();
                if (a != null)
                {
                    positive.AddRange(a.PositiveDisjunctions());
                    negative.AddRange(a.NegativePatterns());
                }

                if (b != null)
                {
                    positive.AddRange(b.PositiveDisjunctions());
                    negative.AddRange(b.NegativePatterns());
                }

                // One property with no consistent combination is enough to make the two groups
                // independent.
                if (HasContradictoryDnfTerm(positive, negative))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool HasContradictoryDnfTerm(
            List<List<OverlapCheckPattern>> positiveDisjunctions,
            List<OverlapCheckPattern> negativePatterns)
        {
            // Negatives alone never prove independence, since no positive pattern pins down the
            // value a file must have.
            if (positiveDisjunctions.Count == 0)
            {
                return false;
            }

            // For example, disjunctions of sizes 7, 7 and 7 give products of 7, 49 and 343. The
            // third product exceeds 256, so the check stops before any combination is evaluated.
            long termCount = 1;
            foreach (List<OverlapCheckPattern> disjunction in positiveDisjunctions)
            {
                termCount *= disjunction.Count;
                if (termCount > MaxCombinations)
                {
                    // Too many combinations count as "no contradiction", which means the property
                    // is treated as overlapping.
                    return false;
                }
            }

            // Serves as a shared stack holding one chosen option per disjunction along the current
            // recursion path.
            List<OverlapCheckPattern> selected = new List<OverlapCheckPattern>();
            return AnyCombinationIsContradictory(
                positiveDisjunctions, 0, selected, negativePatterns);
        }

        private static bool AnyCombinationIsContradictory(
            List<List<OverlapCheckPattern>> positiveDisjunctions,
            int index,
            List<OverlapCheckPattern> selected,
            List<OverlapCheckPattern> negativePatterns)
        {
            if (index == positiveDisjunctions.Count)
            {
                // A full combination has been chosen, with one option from every disjunction.
                return CombinationIsContradictory(selected, negativePatterns);
            }

            foreach (OverlapCheckPattern pattern in positiveDisjunctions[index])
            {
                selected.Add(pattern);
                bool found = AnyCombinationIsContradictory(
                    positiveDisjunctions, index + 1, selected, negativePatterns);
                // Popping the option restores the stack for the next option at this level.
                selected.RemoveAt(selected.Count - 1);
                if (!found)
                {
                    // A single consistent combination means some file could satisfy this property,
                    // so the search stops.
                    return false;
                }
            }

            // Every option at this level led only to contradictions. An empty disjunction also
            // ends up here and yields true.
            return true;
        }

        private static bool CombinationIsContradictory(
            List<OverlapCheckPattern> selected,
            List<OverlapCheckPattern> negativePatterns)
        {
            // Each unordered pair of chosen positives is tested once.
            for (int i = 0; i < selected.Count; i++)
            {
                for (int j = i + 1; j < selected.Count; j++)
                {
                    if (PositivePatternsAreContradictory(selected[i], selected[j]))
                    {
                        return true;
                    }
                }
            }

            // A negative pattern that excludes any chosen positive makes the whole combination
            // impossible.
            foreach (OverlapCheckPattern negative in negativePatterns)
            {
                foreach (OverlapCheckPattern positive in selected)
                {
                    if (NegativeExcludesPositive(negative, positive))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static bool PositivePatternsAreContradictory(
            OverlapCheckPattern left,
            OverlapCheckPattern right)
        {
            // An equality value is the only value a file can have, so it is tested directly
            // against the other pattern. For example, IsEqualTo "ABC" fits StartsWith "AB" but
            // contradicts StartsWith "X".
            if (left.Op() == FilterOperator.IsEqualTo)
            {
                return !PositiveMatches(left.Value(), right);
            }

            if (right.Op() == FilterOperator.IsEqualTo)
            {
                return !PositiveMatches(right.Value(), left);
            }

            if (left.Op() == FilterOperator.StartsWith && right.Op() == FilterOperator.StartsWith)
            {
                // Two prefixes fit together only when one extends the other. For example, "INV-1"
                // and "INV-2" contradict, while "INV" and "INV-2" do not.
                return !left.Value().StartsWith(right.Value(), StringComparison.CurrentCultureIgnoreCase)
                    && !right.Value().StartsWith(left.Value(), StringComparison.CurrentCultureIgnoreCase);
            }

            // Suffixes follow the same rule. Every other mix, such as StartsWith with EndsWith or
            // with a substring pattern, is never counted as a contradiction.
            return left.Op() == FilterOperator.EndsWith
                && right.Op() == FilterOperator.EndsWith
                && !left.Value().EndsWith(right.Value(), StringComparison.CurrentCultureIgnoreCase)
                && !right.Value().EndsWith(left.Value(), StringComparison.CurrentCultureIgnoreCase);
        }

        private static bool PositiveMatches(string fileValue, OverlapCheckPattern pattern)
        {
            // Every comparison uses the current culture and ignores case, so results can vary with
            // the culture in effect.
            switch (pattern.Op())
            {
                case FilterOperator.IsEqualTo:
                    return string.Equals(fileValue, pattern.Value(), StringComparison.CurrentCultureIgnoreCase);
                case FilterOperator.StartsWith:
                    return fileValue.StartsWith(pattern.Value(), StringComparison.CurrentCultureIgnoreCase);
                case FilterOperator.EndsWith:
                    return fileValue.EndsWith(pattern.Value(), StringComparison.CurrentCultureIgnoreCase);
                default:
                    // Any other operator, including the zero value, falls back to substring
                    // containment.
                    return fileValue.IndexOf(pattern.Value(), StringComparison.CurrentCultureIgnoreCase) >= 0;
            }
        }

        private static bool NegativeExcludesPositive(
            OverlapCheckPattern negative,
            OverlapCheckPattern positive)
        {
            switch (negative.Op())
            {
                case FilterOperator.DoesNotContain:
                    // Every file matching a positive pattern contains that pattern's text. So if
                    // "NORTH-01" is required in any form, DoesNotContain "NORTH" excludes it.
                    return positive.Value().IndexOf(negative.Value(), StringComparison.CurrentCultureIgnoreCase) >= 0;
                case FilterOperator.DoesNotEqual:
                    // Only an equality with the same text is excluded. A prefix or substring
                    // pattern still admits other values.
                    return positive.Op() == FilterOperator.IsEqualTo
                        && string.Equals(positive.Value(), negative.Value(), StringComparison.CurrentCultureIgnoreCase);
                case FilterOperator.DoesNotStartWith:
                    // For example, StartsWith "INV-2" or IsEqualTo "INV-2" is excluded by
                    // DoesNotStartWith "INV", while EndsWith patterns are never excluded by it.
                    return (positive.Op() == FilterOperator.IsEqualTo
                        || positive.Op() == FilterOperator.StartsWith)
                        && positive.Value().StartsWith(negative.Value(), StringComparison.CurrentCultureIgnoreCase);
                case FilterOperator.DoesNotEndWith:
                    return (positive.Op() == FilterOperator.IsEqualTo
                        || positive.Op() == FilterOperator.EndsWith)
                        && positive.Value().EndsWith(negative.Value(), StringComparison.CurrentCultureIgnoreCase);
                default:
                    // Any other negative operator never excludes a positive, so it cannot make a
                    // combination contradictory.
                    return false;
            }
        }
    }
}
