/*
 * Decides whether a text value satisfies a filter string. The filter is first normalized so that
 * every AND or OR variant becomes a single AND_KEY or OR_KEY token. It is then split on AND_KEY
 * into terms that must all pass, and each term is split on OR_KEY into conditions of which one
 * must match, or none for negated operators. Conditions holding %, {{ or }} skip the operator and
 * go through a chain of pattern evaluators, some of which expand named lists from an
 * IFilterListProvider or compare digit runs against a range. An optional entry normalizer is kept
 * per thread and applies only during one IsMatch call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace MelroLia
{
    /// <summary>
    /// Provides enhanced text filtering functionality with AND/OR logic and wildcard support.
    /// </summary>
    public class FilterTextMatcher
    {
        public static readonly string[] FilterTextDelimiters = { TaskItem.sqlOR };
        private IFilterListProvider _filterListProvider;
        /// <summary>
        /// Per-thread rather than per-instance, so every FilterTextMatcher used on the same thread
        /// sees the normalizer set by the outer IsMatch overload, including nested IsMatch calls
        /// made while expanding lists.
        /// </summary>
        [ThreadStatic]
        private static Func<string, string> _listEntryNormalizer;

        public FilterTextMatcher()
        {
        }

        public IFilterListProvider FilterListProvider
        {
            get => _filterListProvider;
            set => _filterListProvider = value;
        }

        /// <summary>
        /// Normalizes HTML-escaped and/or placeholders so downstream logic can handle a single AND/OR token.
        /// </summary>
        public static string NormalizeAndOrPlaceholders(string filterText)
        {
            // The longer placeholder variants are rewritten before bare space runs, and the
            // four-space rule runs before the three-space rule below. A run of four spaces
            // therefore means AND, and a run of seven becomes AND_KEY followed by OR_KEY.
            filterText = filterText
                .Replace("AND_KEY_AND", "AND_KEY")
                .Replace("AND_KEY_&", "AND_KEY")
                .Replace("AND_KEY__AND", "AND_KEY")
                .Replace("AND_KEY__&", "AND_KEY")
                .Replace("    ", "AND_KEY");

            // Runs after the AND rewrite, so any spaces left over from a four-space run can still
            // form a three-space OR token.
            filterText = filterText
                .Replace("OR_KEY_OR", "OR_KEY")
                .Replace("OR_KEY_||", "OR_KEY")
                .Replace("OR_KEY__OR", "OR_KEY")
                .Replace("OR_KEY__||", "OR_KEY")
                .Replace("   ", "OR_KEY");

            return filterText;
        }

        /// <summary>
        /// Detects whether the provided filter text contains both AND and OR tokens in any supported punctuation variant.
        /// </summary>
        public static bool ContainsMixedAndOr(string filterText)
        {
            if (string.IsNullOrEmpty(filterText))
            {
                return false;
            }

            // Normalizing first lets any punctuation variant or space-run form count as an AND or
            // OR token.
            var normalized = NormalizeAndOrPlaceholders(filterText);
            return normalized.Contains("AND_KEY") &&
                   normalized.Contains("OR_KEY");
        }

        /// <summary>
        /// Parses mixed grammar into explicit AND/OR groups. OR binds tighter than AND.
        /// Returns AND-list of OR-groups; each OR-group is a list of filter fragments.
        /// </summary>
        public static List<List<string>> ParseAndOrStructure(string filterText)
        {
            var result = new List<List<string>>();
            // Null, empty or whitespace-only text yields an empty list rather than null.
            if (string.IsNullOrWhiteSpace(filterText))
            {
                return result;
            }

            var normalized = NormalizeAndOrPlaceholders(filterText.Trim());
            // Empty pieces from adjacent or leading AND_KEY tokens are dropped. For example,
            // "aOR_KEYbAND_KEYc" gives the terms "aOR_KEYb" and "c", and the result [[a, b], [c]].
            var andTerms = normalized.Split(new[] { "AND_KEY" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var andTerm in andTerms)
            {
                var orGroup = andTerm
                    .Split(new[] { "OR_KEY" }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => p.Trim())
                    .Where(p => p.Length > 0)
                    .ToList();

                // A term holding only OR_KEY tokens or whitespace produces no group instead of an
                // empty one.
                if (orGroup.Count > 0)
                {
                    result.Add(orGroup);
                }
            }

            return result;
        }

        /// <summary>
        /// Variant of IsMatch that applies a normalizer for list-token based matching.
        /// </summary>
        public bool IsMatch(
            string filterText,
            string propertyValue,
            FilterOperator filterOperator,
            bool evaluateLeadingAndTrailingSpaces,
            Func<string, string> listEntryNormalizer)
        {
            // The previous value is saved and restored in finally, so nested or throwing calls
            // never leave this call's normalizer in place for the thread.
            var previousNormalizer = _listEntryNormalizer;
            _listEntryNormalizer = listEntryNormalizer;

            try
            {
                return IsMatch(filterText, propertyValue, filterOperator, evaluateLeadingAndTrailingSpaces);
            }
            finally
            {
                _listEntryNormalizer = previousNormalizer;
            }
        }

        private static List<string> NormalizeEntries(List<string> entries)
        {
            // Read once into a local so the lambda below uses the same delegate for every entry.
            var normalizer = _listEntryNormalizer;
            if (normalizer == null || entries == null)
            {
                return entries;
            }

            // Null entries reach the normalizer as empty strings, and results that are null or
            // empty are dropped. Without a normalizer, the list is returned unchanged.
            return entries
                .Select(e => normalizer(e ?? string.Empty))
                .Where(e => e != null && e.Length > 0)
                .ToList();
        }

        /// <summary>
        /// Determines whether text matches the specified filter with AND/OR logic support and wildcards.
        /// </summary>
        /// <param name="filterText">The filter text to apply (supports AND_OR, AND_KEY, OR_KEY patterns and wildcards %)</param>
        /// <param name="propertyValue">The text being evaluated</param>
        /// <param name="filterOperator">The filter operator to apply</param>
        /// <param name="evaluateLeadingAndTrailingSpaces">Whether to preserve leading and trailing spaces in field values and filter terms</param>
        /// <returns>True if the propertyValue matches the filter; otherwise false</returns>
        public bool IsMatch(string filterText, string propertyValue, FilterOperator filterOperator, bool evaluateLeadingAndTrailingSpaces)
        {
            // Emptiness checks ignore the filter text entirely. A null or empty value counts as
            // empty.
            if (filterOperator is FilterOperator.IsEmpty or FilterOperator.IsNotEmpty)
                return string.IsNullOrEmpty(propertyValue) == (filterOperator == FilterOperator.IsEmpty);
            if (filterText == null)
                filterText = string.Empty;

            // When spaces are not significant, a whitespace-only filter becomes empty and so
            // matches everything.
            if (!evaluateLeadingAndTrailingSpaces)
                filterText = filterText.Trim();

            if (filterText == string.Empty) return true; // No criteria == everything matches
            // Any non-empty filter rejects a null value, including negated operators such as
            // DoesNotContain.
            if (propertyValue == null) return false;

            filterText = NormalizeAndOrPlaceholders(filterText);

            // Every AND term must pass, and the first failing term ends the loop with false.
            var terms = filterText.Split(new[] { "AND_KEY" }, StringSplitOptions.RemoveEmptyEntries).ToList();

            if (!evaluateLeadingAndTrailingSpaces)
            {
                terms = terms.Select(t => t.Trim()).ToList();
            }

            foreach (var term in terms)
            {
                if (!EvaluateTerm(term, propertyValue, filterOperator, evaluateLeadingAndTrailingSpaces))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Evaluates a single term that may contain OR conditions.
        /// </summary>
        private bool EvaluateTerm(string term, string propertyValue, FilterOperator filterOperator, bool evaluateLeadingAndTrailingSpaces)
        {
            // RemoveEmptyEntries drops empty pieces, so "aOR_KEYOR_KEYb" yields just "a" and "b".
            var orConditions = term.Split(new[] { "OR_KEY" }, StringSplitOptions.RemoveEmptyEntries).ToList();

            if (!evaluateLeadingAndTrailingSpaces)
            {
                orConditions = orConditions.Select(c => c.Trim()).ToList();
            }

            // Negated operators apply De Morgan here: the term passes only if no condition
            // matches. With DoesNotContain and conditions "x" and "y", the value "axb" fails and
            // "ab" passes.
            if (filterOperator == FilterOperator.DoesNotContain ||
                filterOperator == FilterOperator.DoesNotEqual ||
                filterOperator == FilterOperator.DoesNotStartWith ||
                filterOperator == FilterOperator.DoesNotEndWith)
            {
                foreach (var orCondition in orConditions)
                {
                    if (EvaluateSingleCondition(orCondition, propertyValue, filterOperator))
                    {
                        return false;
                    }
                }

                return true;
            }

            // Positive operators succeed on the first matching condition. A term whose conditions
            // list ends up empty therefore returns false.
            foreach (var orCondition in orConditions)
            {
                if (EvaluateSingleCondition(orCondition, propertyValue, filterOperator))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Evaluates a single condition with wildcard support.
        /// </summary>
        private bool EvaluateSingleCondition(string condition, string propertyValue, FilterOperator filterOperator)
        {
            // A wildcard condition ignores the operator, so for negated operators a wildcard match
            // still counts as a hit and fails the term.
            if (ContainsWildcards(condition))
            {
                return EvaluateWildcardPattern(condition, propertyValue);
            }

            // All plain comparisons use the current culture and ignore case.
            var comparison = StringComparison.CurrentCultureIgnoreCase;

            switch (filterOperator)
            {
                case FilterOperator.Contains:
                case FilterOperator.DoesNotContain:
                    return propertyValue.IndexOf(condition, comparison) >= 0;
                case FilterOperator.IsEqualTo:
                case FilterOperator.DoesNotEqual:
                    return string.Equals(propertyValue, condition, comparison);
                case FilterOperator.StartsWith:
                case FilterOperator.DoesNotStartWith:
                    return propertyValue.StartsWith(condition, comparison);
                case FilterOperator.EndsWith:
                case FilterOperator.DoesNotEndWith:
                    return propertyValue.EndsWith(condition, comparison);
                // Operators not listed here fall back to a substring test.
                default:
                    return propertyValue.IndexOf(condition, comparison) >= 0;
            }
        }

        /// <summary>
        /// Checks if a condition contains any wildcard or fuzzy list query characters.
        /// </summary>
        private static bool ContainsWildcards(string condition)
        {
            // A single brace pair or a lone closing pair also routes the condition into wildcard
            // handling.
            return condition.Contains('%') || condition.Contains("{{") || condition.Contains("}}");
        }

        /// <summary>
        /// Evaluates a wildcard pattern against a value.
        /// </summary>
        private bool EvaluateWildcardPattern(string pattern, string value)
        {
            // The checks run in order, so the first matching shape wins. For example, "%abc%"
            // never reaches the segment-based evaluation even if it holds a list token.
            if (pattern.StartsWith("{{") && pattern.EndsWith("}}"))
            {
                return EvaluateFuzzyListPattern(pattern, value);
            }

            // A leading % with a trailing "{{" is treated as a digit-range token.
            if (pattern.StartsWith("%") && pattern.EndsWith("{{"))
            {
                return EvaluateContainsFuzzyPattern(pattern, value);
            }

            // The % signs and opening braces are stripped and the remainder is matched as literal
            // text.
            if (pattern.StartsWith("%") && pattern.EndsWith("%"))
            {
                return EvaluateSuffixListPattern(pattern, value);
            }

            // Re-checked because recursive calls from list expansion can arrive with substituted
            // text that has no wildcards left.
            if (ContainsWildcards(pattern))
            {
                return EvaluateFuzzyListPatternWildcards(pattern, value);
            }

            return value.IndexOf(pattern, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Splits a pattern into its plain and {{wildcard}} segments.
        /// </summary>
        private static List<string> GetWildcardSegments(string pattern)
        {
            // The capturing group makes Regex.Split keep each {{...}} token as its own segment.
            // For example, "ab{{@x}}cd" gives "ab", "{{@x}}" and "cd", and empty pieces are
            // removed.
            return Regex.Split(pattern, @"(\{\{[^{}]+\}\})")
                .Where(s => !string.IsNullOrEmpty(s))
                .ToList();
        }

        private bool EvaluateFuzzyListPatternWildcards(string pattern, string value)
        {
            var segments = GetWildcardSegments(pattern);
            if (segments == null || segments.Count == 0)
            {
                return false;
            }

            // The first segment starting with "{{" sends the whole pattern to list expansion. The
            // regex-building path is used only when no segment starts with braces.
            for (int i = 0; i < segments.Count; i++)
            {
                if (segments[i].StartsWith("{{"))
                {
                    return EvaluateFuzzyListPatternLeadingWildcards(segments, i, value);
                }
            }

            return EvaluateFuzzyListPatternComplex(segments, value);
        }

        private bool EvaluateFuzzyListPatternLeadingWildcards(List<string> targetList, int listIndex, string value)
        {
            // Only tokens of the form {{@name}} are expanded, and the captured name keeps its
            // leading @ when passed to the provider.
            var match = Regex.Match(targetList[listIndex], @"\{\{(\@[^{}]+)\}\}");

            if (!match.Success || FilterListProvider == null)
            {
                return false;
            }

            var listName = match.Groups[1].Value;
            var listEntries = NormalizeEntries(FilterListProvider.GetListEntries(listName));

            if (listEntries == null || listEntries.Count == 0)
            {
                return false;
            }

            foreach (var item in listEntries)
            {
                // Rebuilds the pattern with this entry in place of the token and re-evaluates it.
                // For example, "x{{@c}}y" with entries red and blue tries "xredy" and then
                // "xbluey", stopping at the first match.
                var testPattern = string.Concat(targetList.Select((e, i) => i == listIndex ? item : e));
                if (EvaluateWildcardPattern(testPattern, value))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool EvaluateFuzzyListPatternComplex(List<string> targetList, string value)
        {
            try
            {
                var pattern = string.Empty;
                // Each tuple pairs a capture-group number, counted from 1 in order of appearance,
                // with the range bounds for that group.
                var listEntries = new List<(int count, string fromItem, string toItem)>();
                var listEntryCounter = 0;

                foreach (var item in targetList)
                {
                    // Fully braced items are added to the pattern with the braces removed, without
                    // regex escaping.
                    if (item.StartsWith("{{") && item.EndsWith("}}"))
                    {
                        var tempItem = item.Replace("{{", string.Empty).Replace("}}", string.Empty);
                        pattern += tempItem;
                        continue;
                    }

                    // An opening-brace item that does not parse as a range token adds nothing to
                    // the pattern.
                    if (item.StartsWith("{{"))
                    {
                        if (TryParseExactListToken(item, out var fromItem, out var toItem))
                        {
                            listEntryCounter++;
                            listEntries.Add((listEntryCounter, fromItem, toItem));
                            pattern += @"([a-zA-Z,\s\d\-\/\\()]+)"; // Group for list items
                        }

                        continue;
                    }

                    // Plain text is escaped, and then each % becomes ".*". Regex.Escape leaves %
                    // alone, so this replacement still finds it.
                    pattern += Regex.Escape(item).Replace("%", ".*");
                }

                var matched = UserRegex.Match(value, pattern, RegexOptions.IgnoreCase);

                if (!matched.Success)
                {
                    return false;
                }

                foreach (var (count, fromItem, toItem) in listEntries)
                {
                    // Groups beyond what the regex produced are skipped rather than treated as
                    // failures.
                    if (count >= matched.Groups.Count)
                    {
                        continue;
                    }

                    var subMatch = matched.Groups[count].Value;

                    // A captured value outside the range fails the whole pattern, with bounds
                    // compared by the zero-padded Compare.
                    if (Compare(subMatch, fromItem) < 0 || Compare(subMatch, toItem) > 0)
                    {
                        return false;
                    }
                }

                return true;
            }
            catch
            {
                // Any exception while building or running the regex is reported as no match.
                return false;
            }
        }

        private static bool EvaluateSuffixListPattern(string pattern, string value)
        {
            // Only % and "{{" are removed, so "%abc%" becomes a case-insensitive search for the
            // literal "abc".
            var cleanedSearch = pattern.Replace("%", string.Empty).Replace("{{", string.Empty);
            try
            {
                return UserRegex.IsMatch(value, Regex.Escape(cleanedSearch), RegexOptions.IgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        private static bool EvaluateContainsFuzzyPattern(string pattern, string value)
        {
            if (!TryParseExactListToken(pattern, out var fromItem, out var toItem))
            {
                return false;
            }

            // Succeeds when any run of digits in the value falls within the parsed bounds.
            return CheckFuzzyRange(value, fromItem, toItem);
        }

        private static bool TryParseExactListToken(string token, out string fromItem, out string toItem)
        {
            fromItem = string.Empty;
            toItem = string.Empty;

            // The token must be exactly {{@word}}, optionally with a single % on either side.
            var listOptionMatch = new Regex(@"^%?\{\{(\@\w+)\}\}%?$").Match(token);
            if (!listOptionMatch.Success)
            {
                return false;
            }

            // The captured values are ordered by Compare, so fromItem always holds the lower one
            // and toItem the higher.
            var compared = Compare(listOptionMatch.Groups[1].Value, listOptionMatch.Groups[2].Value);
            fromItem = compared <= 0 ? listOptionMatch.Groups[1].Value : listOptionMatch.Groups[2].Value;
            toItem = compared <= 0 ? listOptionMatch.Groups[2].Value : listOptionMatch.Groups[1].Value;

            return true;
        }

        private static bool CheckFuzzyRange(string value, string fromItem, string toItem)
        {
            // Splits the value into alternating runs of digits and non-digits. For example,
            // "ab12cd345" becomes "ab", "12", "cd" and "345". The list is seeded with an empty
            // string so the first character always appends.
            var listOfDigits = new List<string> { string.Empty };

            foreach (var c in value)
            {
                var isDigit = char.IsDigit(c);
                var last = listOfDigits.Last();
                var isLastDigit = !string.IsNullOrEmpty(last) && last.All(char.IsDigit);

                // A character joins the current run when its digit-ness matches that run, or when
                // the run is still empty.
                if (isDigit == isLastDigit || string.IsNullOrEmpty(listOfDigits.Last()))
                {
                    listOfDigits[^1] += c;
                }
                else
                {
                    listOfDigits.Add(c.ToString());
                }
            }

            // Only all-digit runs are tested, and the first one that lies inclusively between the
            // bounds returns true.
            foreach (var digit in listOfDigits.Where(e => !string.IsNullOrEmpty(e) && e.All(char.IsDigit)))
            {
                if (Compare(digit, fromItem) >= 0 && Compare(digit, toItem) <= 0)
                {
                    return true;
                }
            }

            return false;
        }

        private static int Compare(string str1, string str2)
        {
            // The shorter string is left-padded with '0' so that numeric strings compare by value.
            // For example, "9" and "10" become "09" and "10", and the result is -1.
            if (str1.Length > str2.Length)
            {
                str2 = str2.PadLeft(str1.Length, '0');
            }
            else if (str2.Length > str1.Length)
            {
                str1 = str1.PadLeft(str2.Length, '0');
            }

            // After padding, the characters are compared one by one by code unit; the first
            // difference decides, and equal strings return 0.
            for (int i = 0; i < str1.Length; i++)
            {
                if (str1[i] < str2[i])
                    return -1;
                if (str1[i] > str2[i])
                    return 1;
            }

            return 0;
        }

        private bool EvaluateFuzzyListPattern(string pattern, string value)
        {
            // Without a provider there is nothing to expand, so the pattern cannot match.
            if (FilterListProvider == null)
            {
                return false;
            }

            // The regex is not anchored, so the first {{@word}} inside the braces supplies the
            // list name.
            var listMatch = new Regex(@"\{\{(\@\w+)\}\}").Match(pattern);
            if (!listMatch.Success || listMatch.Groups.Count < 2)
            {
                return false;
            }

            var listName = listMatch.Groups[1].Value;
            var listEntries = NormalizeEntries(FilterListProvider.GetListEntries(listName));
            if (listEntries == null || listEntries.Count == 0)
            {
                return false;
            }

            // Each entry is treated as a full filter of its own, with Contains and with spaces
            // kept, so entries may carry AND/OR tokens or wildcards. The thread's normalizer stays
            // in effect for these nested calls.
            return listEntries.Any(listEntry => IsMatch(listEntry, value, FilterOperator.Contains, true));
        }

        /// <summary>
        /// Supplies the entries for a list name given with its leading @; a null or empty result
        /// makes the list pattern fail.
        /// </summary>
        public interface IFilterListProvider
        {
            List<string> GetListEntries(string listName);
        }
    }
}
