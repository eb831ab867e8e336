/*
 * Decides whether a property string passes a filter expression typed by the user, and collects the
 * text that matched into the caller's list. Word and single-symbol and/or operators are first
 * rewritten to && and ||. The text is then split on && into parts that must all pass, and each
 * part is split on || into alternatives. An alternative can be a list placeholder, a number-range
 * placeholder, a regex placeholder or plain case-insensitive text, which can be limited to whole
 * words. With Contains, any matching alternative passes its part; with DoesNotContain, any
 * matching alternative fails it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace MelroLia
{
    public class Filter
    {
        public enum ComparisonOperators
        {
            Contains,
            DoesNotContain
        }

        public enum Placeholders
        {
            BeginOfRegex,
            EndOfRegex,
            NumberRange,
            EntryFromList
        }

        /// <summary>
        /// Convenience overload that turns whole-word search off and throws away the collected
        /// matches.
        /// </summary>
        public static bool IsValidProperty(string filterText, string propertyValue, Filter.ComparisonOperators comparisonOperator, bool evaluateLeadingAndTrailingSpaces)
        {
            FilterOptions filterOptions = new FilterOptions
            {
                ComparisonOperator = comparisonOperator,
                EvaluateLeadingAndTrailingSpaces = evaluateLeadingAndTrailingSpaces,
                SearchWholeWord = false
            };

            List<string> matches;
            return IsValidProperty(filterText, propertyValue, filterOptions, out matches);
        }

        /// <summary>
        /// The empty-filter check comes before the null check, so an empty or all-space filter
        /// accepts even a null property. The first &amp;&amp; part that fails returns false, and
        /// matches added by earlier parts stay in the list.
        /// </summary>
        public static bool IsValidProperty(string filterText, string propertyValue, FilterOptions filterOptions, out List<string> matches)
        {
            matches = new List<string>();

            if (!filterOptions.EvaluateLeadingAndTrailingSpaces)
            {
                filterText = filterText.Trim();
            }

            if (filterText == string.Empty)
            {
                return true;
            }

            if (propertyValue == null)
            {
                return false;
            }

            filterText = GetFilterTextWithProperAndOr(filterText);
            // Single & and | were doubled by GetFilterTextWithProperAndOr, so splitting on the
            // two-character operator sees every AND.
            List<string> filterTexts = filterText.Split(new string[] { "&&" }, StringSplitOptions.RemoveEmptyEntries).ToList();

            if (!filterOptions.EvaluateLeadingAndTrailingSpaces)
            {
                filterTexts = filterTexts.Select(x => x.Trim()).ToList();
            }

            foreach (string filterTextPart in filterTexts)
            {
                bool andResult = IsValidOrProperty(filterTextPart, propertyValue, filterOptions, matches);
                if (!andResult)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Evaluates one &amp;&amp; part. An empty part yields no conditions, so Contains returns
        /// false and DoesNotContain returns true.
        /// </summary>
        private static bool IsValidOrProperty(string filterText, string propertyValue, FilterOptions filterOptions, List<string> matches)
        {
            // Placeholders are detected only by prefix and suffix built from the enum names, for
            // example "NumberRange(10-20)" or "BeginOfRegex//\d+EndOfRegex//".
            bool GetContainsRegexPlaceHolder(string x) => x.StartsWith($"{Placeholders.BeginOfRegex}//") && x.EndsWith($"{Placeholders.EndOfRegex}//");
            bool GetContainsNumberRangePlaceHolder(string x) => x.StartsWith($"{Placeholders.NumberRange}(") && x.EndsWith(")");
            bool GetContainsListPlaceHolder(string x) => x.StartsWith($"{Placeholders.EntryFromList}(") && x.EndsWith(")");

            bool ProcessRegexPartialResult(string x)
            {
                try
                {
                    // Despite its name, this holds the property text to search; the pattern is the
                    // text between the markers.
                    string regExPattern = propertyValue;
                    // Replace removes the markers wherever they occur in the condition, not only
                    // at its ends.
                    string dynamicRegexPattern = x.Replace($"{Placeholders.BeginOfRegex}//", String.Empty).Replace($"{Placeholders.EndOfRegex}//", String.Empty);
                    Match match = UserRegex.Match(regExPattern, dynamicRegexPattern, RegexOptions.None);
                    if (match.Success)
                    {
                        matches.Add(match.Value);
                    }
                    // Any exception thrown while matching is caught below and counts as no match.
                    return match.Success;
                }
                catch
                {
                    return false;
                }
            }

            // Splits the property into alternating runs of digits and non-digits. For example
            // "ab12cd345" gives "ab", "12", "cd", "345". The seed empty string lets the first
            // non-digit character append without a separate empty-stack check.
            bool ProcessNumberRange(string? x, string? minValue, string? maxValue)
            {
                List<string> stack = new List<string>{string.Empty};
                int index;

                foreach (char c in x)
                {
                    if (Char.IsDigit(c))
                    {
                        if (IsNumeric(stack.Last()))
                        {
                            index = stack.Count - 1;
                            stack[index] += c;
                        }
                        else
                        {
                            stack.Add(c.ToString());
                        }
                    }
                    else if (IsNumeric(stack.Last()))
                    {
                        stack.Add(c.ToString());
                    }
                    else
                    {
                        index = stack.Count - 1;
                        stack[index] += c;
                    }
                }

                // Runs are compared as digit strings through Compare, so "007" equals "7" and long
                // numbers cannot overflow. Only the first numeric run inside the range is
                // recorded.
                foreach (string s in stack.Where(IsNumeric))
                {
                    if (MelroLia.Filter.Compare(s, minValue) >= 0 && MelroLia.Filter.Compare(s, maxValue) <= 0)
                    {
                        matches.Add(s);
                        return true;
                    }
                }

                return false;
            }

            // Looks up a named list from Options. A name that is not \w+ returns false. An unknown
            // name throws, and nothing here catches it, so the exception reaches the caller of
            // IsValidProperty.
            bool ProcessPlaceHolderValue(string x)
            {
                Regex regEx = new Regex($"^{Placeholders.EntryFromList}" + @"\((\w+)\)$");
                Match match = regEx.Match(x);

                if (match.Success && match.Groups.Count >= 2)
                {
                    string listName = match.Groups[1].Value;

                    var dynamicQueryList = Options.Instance?.DynamicQueryLists?.Items?.FirstOrDefault(x => x.Name == listName);

                    if (dynamicQueryList != null)
                    {
                        // Entries keep their spaces and always use Contains, and they go back
                        // through IsValidProperty, so an entry can itself hold operators and
                        // placeholders.
                        FilterOptions listFilterOptions = new FilterOptions
                        {
                            ComparisonOperator = ComparisonOperators.Contains,
                            EvaluateLeadingAndTrailingSpaces = true,
                            SearchWholeWord = filterOptions.SearchWholeWord
                        };

                        List<string> listEntries = ListReader.GetListEntriesWithSearchTermFieldOnly(dynamicQueryList);
                        List<string> listMatches = new List<string>();

                        if (listEntries.Any(x => Filter.IsValidProperty(x, propertyValue, listFilterOptions, out var _)))
                        {
                            // First re-evaluates the same predicate, and each call overwrites
                            // listMatches, so it ends holding the matches of the first passing
                            // entry only.
                            listEntries.First(x => Filter.IsValidProperty(x, propertyValue, listFilterOptions, out listMatches));
                            matches.AddRange(listMatches);
                            return true;
                        }
                    }
                    else
                    {
                        // The message comes from a format string filled with the list name.
                        throw new Exception(string.Format(
                            SharedGlobalStrings.NoValidListFoundDisplay(), listName));
                    }
                }

                return false;
            }

            List<string> conditions = filterText.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries).ToList();

            if (!filterOptions.EvaluateLeadingAndTrailingSpaces)
            {
                conditions = conditions.Select(x => x.Trim()).ToList();
            }

            // Contains mode: the first alternative that matches returns true, and false comes only
            // after all of them miss.
            if (filterOptions.ComparisonOperator == ComparisonOperators.Contains)
            {
                foreach (var condition in conditions)
                {
                    if (GetContainsListPlaceHolder(condition))
                    {
                        bool result = ProcessPlaceHolderValue(condition);
                        if (result)
                        {
                            return true;
                        }
                    }
                    else if (GetContainsNumberRangePlaceHolder(condition))
                    {
                        // The qualified call parses the bounds from the placeholder; the
                        // unqualified call is the local scanner above. A malformed range such as
                        // "NumberRange(5-x)" fails here and is not retried as plain text.
                        bool result = Filter.ProcessNumberRange(condition, out string minValue, out string maxValue) && ProcessNumberRange(propertyValue, minValue, maxValue);

                        if (result)
                        {
                            return true;
                        }
                    }
                    else if (GetContainsRegexPlaceHolder(condition))
                    {

                        bool result = ProcessRegexPartialResult(condition);
                        if (result)
                        {
                            return true;
                        }
                    }
                    else if (propertyValue.IndexOf(condition, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        if (filterOptions.SearchWholeWord)
                        {
                            // Build pattern: word boundaries around the search term
                            // \b works with letters, digits, underscore
                            string pattern = @"\b" + Regex.Escape(condition) + @"\b";

                            // For example "cat" inside "concatenate" passes IndexOf but fails the
                            // \b check, so the next alternative is tried.
                            if (!Regex.Match(propertyValue, pattern, RegexOptions.IgnoreCase).Success)
                            {
                                continue;
                            }

                            matches.Add(condition);
                            return true;
                        }

                        // The condition text is recorded, not the slice of the property, so letter
                        // case may differ from the property.
                        matches.Add(condition);
                        return true;
                    }
                }

                return false;
            }

            // DoesNotContain mode mirrors the branch above with inverted results. Placeholder
            // helpers still add to matches, but plain text hits add nothing.
            foreach (string condition in conditions)
            {
                if (GetContainsListPlaceHolder(condition))
                {
                    bool result = ProcessPlaceHolderValue(condition);
                    if (result)
                    {
                        return false;
                    }
                }
                else if (GetContainsNumberRangePlaceHolder(condition))
                {
                    bool result = Filter.ProcessNumberRange(condition, out string minValue, out string maxValue) && ProcessNumberRange(propertyValue, minValue, maxValue);
                    if (result)
                    {
                        return false;
                    }
                }
                else if (GetContainsRegexPlaceHolder(condition))
                {
                    bool result = ProcessRegexPartialResult(condition);
                    if (result)
                    {
                        return false;
                    }
                }
                else if (propertyValue.IndexOf(condition, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    if (filterOptions.SearchWholeWord)
                    {
                        // Build pattern: word boundaries around the search term
                        // \b works with letters, digits, underscore
                        string pattern = @"\b" + Regex.Escape(condition) + @"\b";

                        if (!Regex.Match(propertyValue, pattern, RegexOptions.IgnoreCase).Success)
                        {
                            continue;
                        }
                        return false;
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// "a and b" turns into "a &amp;&amp; b", then Replace("&amp;","&amp;&amp;") gives "a
        /// &amp;&amp;&amp;&amp; b", which collapses back to "a &amp;&amp; b". A lone "a &amp; b"
        /// ends as "a &amp;&amp; b". Only the three listed letter cases are recognised, and because
        /// \b is required, "sand" is left alone.
        /// </summary>
        private static string GetFilterTextWithProperAndOr(string filterText)
        {
            filterText = Regex.Replace(filterText, @"\b(and|And|AND)\b", "&&").Replace("&", "&&").Replace("&&&&", "&&");
            filterText = Regex.Replace(filterText, @"\b(or|Or|OR)\b", "||").Replace("|", "||").Replace("||||", "||");
            return filterText;
        }

        /// <summary>
        /// Left-pads the shorter string with '0' and compares character by character, so digit
        /// strings sort numerically. For example "9" against "10" becomes "09" against "10" and
        /// returns -1. Both arguments must be non-null.
        /// </summary>
        internal static int Compare(string left, string right)
        {
            // Pad both strings to the same length
            if (left.Length > right.Length)
            {
                right = right.PadLeft(left.Length, '0');
            }
            else if (right.Length > left.Length)
            {
                left = left.PadLeft(right.Length, '0');
            }

            // Compare each character
            for (int i = 0; i < left.Length; i++)
            {
                if (left[i] < right[i])
                    return -1; // left < right
                if (left[i] > right[i])
                    return 1;  // left > right
            }

            return 0; // equal
        }

        internal static bool IsNumeric(string s)
        {
            // char.IsDigit also accepts non-ASCII decimal digits; null or empty strings return
            // false.
            return !string.IsNullOrEmpty(s) && s.All(char.IsDigit);
        }

        /// <summary>
        /// Parses "NumberRange(a-b)" with digit-only bounds and swaps them if needed, so
        /// "NumberRange(20-5)" gives min "5" and max "20". On failure both outputs stay empty and
        /// false is returned.
        /// </summary>
        internal static bool ProcessNumberRange(string partialFilterValue, out string? minValue, out string? maxValue)
        {
            minValue = string.Empty;
            maxValue = string.Empty;

            Regex regex = new Regex($"^{Filter.Placeholders.NumberRange.ToString()}" + @"\((\d+)-(\d+)\)$");
            Match match = regex.Match(partialFilterValue);

            if (match.Success)
            {
                int result = Filter.Compare(match.Groups[1].Value, match.Groups[2].Value);
                minValue = result <= 0 ? match.Groups[1].Value : match.Groups[2].Value;
                maxValue = result <= 0 ? match.Groups[2].Value : match.Groups[1].Value;

                return true;
            }

            return false;
        }
    }
}
