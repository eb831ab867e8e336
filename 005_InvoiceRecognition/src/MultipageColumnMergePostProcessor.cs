/*
 * Links content across page breaks in a parsed document. AddFieldsToRows places form fields into
 * each page's element list in reading order. MergeRowFields joins the lowest block group on one
 * page to the topmost group on the next when their positions and columns agree, using the three
 * static helpers to check the columns and any repeated first line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class ColumnAssigner
{
	private static void AddFieldsToRows(PageTextData document, IReadOnlyList<FormField2> fields)
	{
		FormField field;
		// A field whose page key falls outside the page list is dropped rather than faulting on
		// the indexer.
		foreach (var pageGroup in fields.GroupBy(DelegateCache.Instance.GetElementSequence))
		{
			if (pageGroup.Key >= 0 && pageGroup.Key < document.Annotations.Count)
			{
				var page = document.Annotations[pageGroup.Key];
				// Sorting by top, then left, inserts each page's fields in reading order.
				foreach (var item in pageGroup.OrderBy(DelegateCache.Instance.GetElementTop).ThenBy(DelegateCache.Instance.GetElementLeft))
				{
					var matcher = new FieldMatcher();
					field = new FormField
					{
						Name = item.Name,
						Kind = item.GetAnnotationKind() switch
						{
							AnnotationKind.Text => FieldKind.Text,
							AnnotationKind.Checkbox => FieldKind.Checkbox,
							AnnotationKind.RadioButton => FieldKind.RadioButton,
							AnnotationKind.ComboBox => FieldKind.ComboBox,
							AnnotationKind.ListBox => FieldKind.ListBox,
							AnnotationKind.PushButton => FieldKind.PushButton,
							AnnotationKind.Signature => FieldKind.Signature,
							_ => FieldKind.Unknown
						}
					};
					field.Bounds2 = new PdfParserLibrary.DocumentModel.Rect(
						item.GetQuad().GetX(),
						item.GetQuad().GetY(),
						item.GetQuad().GetWidth(),
						item.GetQuad().GetHeight());
					field.SetValue(item.GetValue());
					field.SetCaption(item.GetCaption());
					matcher.reference = field;
					// The field goes before the first element the matcher's predicate accepts for
					// it; if no element qualifies, it is appended.
					var fieldIndex = page.GetElements().FindIndex(matcher.IsAboveReference);
					if (fieldIndex < 0)
					{
						page.GetElements().Add(matcher.reference);
					}
					else
					{
						page.GetElements().Insert(fieldIndex, matcher.reference);
					}
				}
			}
		}
	}

	private void MergeRowFields(PageTextData document)
	{
		// Each adjacent page pair is examined once, so a single page does nothing.
		for (var i = 0; i + 1 < document.Annotations.Count; i++)
		{
			var current = document.Annotations[i];
			var next = document.Annotations[i + 1];
			var currentBlocks = current.GetElements()
				.Where(DelegateCache.Instance.IsGenericBlock)
				.ToList();
			var nextBlocks = next.GetElements()
				.Where(DelegateCache.Instance.IsUnspecifiedBlock)
				.ToList();
			if (currentBlocks.Count == 0 || nextBlocks.Count == 0)
			{
				continue;
			}
			var bottomCandidate = currentBlocks.MaxBy(DelegateCache.Instance.GetBlockBottom);
			var topCandidate = nextBlocks.MinBy(DelegateCache.Instance.GetBlockY);
			// The join needs the lower group to reach far enough down its page, the upper group to
			// start high enough on the next page, equal pair counts, and column extents that meet.
			if (bottomCandidate is not TextBlockGroup bottomGroup ||
				topCandidate is not TextBlockGroup topGroup ||
				bottomGroup.Bounds2.Bottom < current.Height * options.GetRatio06() ||
				topGroup.Bounds2.Y > next.Height * options.GetRatio07() ||
				bottomGroup.Pairs.Count != topGroup.Pairs.Count ||
				!RangesDoNotOverlap(bottomGroup, topGroup))
			{
				continue;
			}
			bottomGroup.SetHyphenated(true);
			topGroup.SetCompacted(true);
			// A first line with two or more visible words is treated as a repeated header and
			// skipped on both pages when it matches the next page's first line but not its own
			// second line.
			if (bottomGroup.GetLeadingSkip() == 0 && topGroup.Lines.Count > 1 && bottomGroup.Lines.Count > 1)
			{
				if (bottomGroup.Lines[0].Items.Count(DelegateCache.Instance.IsVisibleWord) >= 2 &&
					HaveSameText(bottomGroup.Lines[0], topGroup.Lines[0]) &&
					!HaveSameText(bottomGroup.Lines[0], bottomGroup.Lines[1]))
				{
					bottomGroup.SetLeadingSkip(1);
					topGroup.SetLeadingSkip(1);
				}
			}
			topGroup.SetPageNumber(CountMatchingLines(bottomGroup, topGroup));
			// Without a skipped header, the upper group takes the lower group's joined row text.
			if (topGroup.GetLeadingSkip() == 0)
			{
				topGroup.Text = bottomGroup.JoinedRows;
			}
			if (topGroup.GetColumnCount() == 0)
			{
				topGroup.SetColumnCount(bottomGroup.GetColumnCount());
			}
		}
	}

	private static bool RangesDoNotOverlap(TextBlockGroup first, TextBlockGroup second)
	{
		for (var i = 0; i < first.Pairs.Count; i++)
		{
			var firstExtent = GetColumnExtent(first, i);
			var secondExtent = GetColumnExtent(second, i);
			// This returns false once a column present in both groups is disjoint: for 10–50 and
			// 60–90, the minimum end 50 is below the maximum start 60, so it fails, while touching
			// extents pass.
			if (firstExtent.HasValue && secondExtent.HasValue &&
				Math.Min(firstExtent.Value.Item2, secondExtent.Value.Item2) < Math.Max(firstExtent.Value.Item1, secondExtent.Value.Item1))
			{
				return false;
			}
		}
		return true;
	}

	private static bool HaveSameText(PageContent left, PageContent right)
	{
		// The two sides are compared through different text forms.
		if (left.Items.Count == right.Items.Count)
		{
			return left.Items.Select(DelegateCache.Instance.GetNormalizedWordText)
				.SequenceEqual(right.Items.Select(DelegateCache.Instance.GetFoldedWordText));
		}
		return false;
	}

	private static int CountMatchingLines(TextBlockGroup first, TextBlockGroup second)
	{
		// The result is the skip count only when every skipped line matches word for word, and 0
		// otherwise.
		if (first.GetLeadingSkip() == 0 || second.Lines.Count < first.GetLeadingSkip())
		{
			return 0;
		}
		for (var i = 0; i < first.GetLeadingSkip(); i++)
		{
			var firstWords = first.Lines[i].Items.Select(DelegateCache.Instance.GetSearchWordText);
			var secondWords = second.Lines[i].Items.Select(DelegateCache.Instance.GetCanonicalWordText);
			if (!firstWords.SequenceEqual(secondWords))
			{
				return 0;
			}
		}
		return first.GetLeadingSkip();
	}
}
