/*
 * Splits one filter text that holds AND/OR separators into several criteria, and also renders such
 * texts as short, readable summaries. TrySplit decides whether a text breaks into parts and which
 * connector joins them. ApplyToFilterSet then replaces one criterion in a set with those parts, in
 * the same position. FilterValueReading builds a quoted, length-capped description from the AND/OR
 * structure parsed by FilterTextMatcher.
 */
using System.Collections.Concurrent;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;

using System.Data.Common;

namespace MelroLia
{
	public static class FilterTextSplitter
	{
		/// <summary>
		/// These separators are used only for mixed AND/OR texts, where the raw text is split on
		/// them instead of on a single keyword.
		/// </summary>
		private static readonly string[] SplitSeparators = { "><", "<>", "AND" };
		private static readonly Regex CompoundTokenWithAtLeastTwoMatchesPattern = new Regex(
			@"AND\d+OR|OR\d+AND",
			RegexOptions.Compiled);


		#region Public API

		/// <summary>
		/// The probe uses Contains, so the connector rule for negated operators plays no part here;
		/// only whether a split exists matters.
		/// </summary>
		public static bool CanSplit(string text) => TrySplit(text, FilterOperator.Contains) != null;


		public static Result? TrySplit(
			string? text,
			FilterOperator op,
			bool evaluateLeadingAndTrailingSpaces = false)
		{
			if (string.IsNullOrEmpty(text))
				return null;

			if (CompoundTokenWithAtLeastTwoMatchesPattern.IsMatch(text)) //Vermeidet Überforderung des Nutzers
				return null;

			string normalized = FilterTextMatcher.NormalizeAndOrPlaceholders(text!);
			bool hasAnd = normalized.Contains("AND");
			bool hasOr = normalized.Contains("OR");

			if (!hasAnd && !hasOr)
				return null;

			bool mixed = hasAnd && hasOr;

			// Example: "A AND B AND" splits into "A", " B " and a trailing empty entry, which is
			// dropped, so trimming yields A and B. Parts that are blank after trimming are also
			// removed, so "A AND  " yields one part, and null is returned below.
			var parts = (mixed
					? text!.Split(SplitSeparators, StringSplitOptions.RemoveEmptyEntries)
					: normalized.Split(new[] { hasAnd ? "AND" : "OR" }, StringSplitOptions.RemoveEmptyEntries))
				.Select(m => evaluateLeadingAndTrailingSpaces ? m : m.Trim())
				.Where(m => !string.IsNullOrEmpty(m))
				.ToList();

			if (parts.Count < 2)
				return null;

			// Pure OR under a negated operator becomes And. For example, "A OR B" with
			// DoesNotContain matches only when the value contains neither, because each part is
			// tested on its own.
			FilterLogicConnector connector = hasAnd
			? FilterLogicConnector.And
			: (op is FilterOperator.DoesNotContain or FilterOperator.DoesNotEqual
				or FilterOperator.DoesNotStartWith or FilterOperator.DoesNotEndWith)
				? FilterLogicConnector.And
				: FilterLogicConnector.Or;

			return new Result { Parts = parts, Connector = connector, IsMixed = mixed };
		}


		public static bool ApplyToFilterSet(FilterSet? set, FilterCriteria? source)
		{
			if (set == null || source == null)
				return false;

			// The index is taken before splitting so that the parts can be inserted where the
			// source stood.
			int index = set.Criteria.IndexOf(source);
			if (index < 0)
				return false;

			Result? split = TrySplit(source.TextValue, source.Operator, source.EvaluateLeadingAndTrailingSpaces);
			if (split == null)
				return false;

			var originConnector = source.Connector;

			var newCriteria = split.Parts
				.Select((m, i) => new FilterCriteria
				{
					Active = source.Active,
					Property = source.Property,
					Operator = source.Operator,
					TextValue = m,
					EvaluateLeadingAndTrailingSpaces = source.EvaluateLeadingAndTrailingSpaces,
					Connector = (i == 0) ? originConnector : split.Connector
				})
				.ToList();

			// Removing first and then inserting at index+idx places the parts, in their split
			// order, in the source's slot.
			set.Criteria.RemoveAt(index);
			for (int idx = 0; idx < newCriteria.Count; idx++)
				set.Criteria.Insert(index + idx, newCriteria[idx]);
			return true;
		}


		#endregion



		#region Result

		public class Result
		{
			public List<string> Parts { get; set; } = new();
			public FilterLogicConnector Connector { get; set; }
			public bool IsMixed { get; set; }
		}

		#endregion


	}

	public static class FilterValueReading
	{

		#region Public API

		public const int MaxListValues = 4;
		public const int MaxValueLength = 40;


		public static string Describe(
			string raw,
			string andWord,
			string orWord,
			string moreFormat)
		{
			var parts = FilterTextMatcher.ParseAndOrStructure(raw);

			// With no parsed groups, the trimmed raw text is quoted as a whole. A single group is
			// shown as an OR list without parentheses.
			if (parts.Count == 0)
				return Quote(raw?.Trim() ?? string.Empty);

			if (parts.Count == 1)
				return FormatGroup(parts[0], orWord, moreFormat);

			// When there are several groups, OR groups get parentheses and single values are only
			// quoted. Example: with six groups, four are shown, then the more format with 2.
			var shown = parts
				.Take(MaxListValues)
				.Select(g => g.Count > 1 ? $"({FormatGroup(g, orWord, moreFormat)})" : Quote(g[0]))
				.ToList();

			return WithMore(string.Join(" " + andWord + " ", shown), parts.Count, moreFormat);
		}


		public static bool NeedsMixedSeparatorConfirmation(string? newText, string? existingText) =>
			FilterTextMatcher.ContainsMixedAndOr(newText) && !FilterTextMatcher.ContainsMixedAndOr(existingText);

		#endregion


		#region Helpers

		private static string FormatGroup(List<string> values, string orWord, string moreFormat)
		{
			string joined = string.Join(" " + orWord + " ", values.Take(MaxListValues).Select(Quote));
			return WithMore(joined, values.Count, moreFormat);
		}


		private static string WithMore(string description, int total, string moreFormat)
		{
			if (total <= MaxListValues)
				return description;

			// moreFormat receives the hidden count, and a closing parenthesis is always appended
			// after it.
			return description + " " + string.Format(moreFormat, total - MaxListValues) + ")";
		}


		private static string Quote(string value)
		{
			// Example: a 50-character value becomes its first 39 characters plus an ellipsis, 40
			// in all, before quoting.
			if (value.Length > MaxValueLength)
				value = value.Substring(0, MaxValueLength - 1) + "…";

			return "\"" + value + "\"";
		}

		#endregion

	}

}
