/*
 * Groups positioned text hits into words and scores text boxes by how they overlap vertically. One
 * method joins runs of mostly single-character hits whose gaps are small compared with the median
 * text height. Another builds one hit from a list of glyphs. A third gives each quad the height of
 * the smallest taller box it overlaps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfParserLibrary.DocumentModel;

internal sealed partial class ColumnDetector2
{

	/// <summary>
	/// The gap list is taken between neighbours in list order, so the hits should already be sorted
	/// left to right.
	/// </summary>
	private List<SearchHit> MergeCloseWords(List<SearchHit> words)
	{
		if (words.Count < 5) return words;
		// Merging only runs when at least 60% of hits are single characters; for example, 5 of 10
		// gives 50 < 60, so the list comes back unchanged.
		if (words.Count(DelegateCache.Instance.IsSingleCharacterText) * 10 < words.Count * 6)
		{
			return words;
		}

		int index;

		double[] gaps = new double[words.Count - 1];
		for (int gapIndex = 0; gapIndex < gaps.Length; gapIndex++)
		{
			gaps[gapIndex] = words[gapIndex + 1].Area.X - words[gapIndex].Area.Right;
		}

		// With an even count this picks the upper median; for example, 4 gaps gives element 2.
		double medianGap = gaps.OrderBy(DelegateCache.Instance.IdentityCoordinate).ElementAt(gaps.Length / 2);
		double medianHeight = Math.Max(words.Select(DelegateCache.Instance.GetHitHeight).OrderBy(DelegateCache.Instance.IdentityOffset).ElementAt(words.Count / 2), 1.0);

		// If the typical gap is wide compared with the text height, the hits are taken to be
		// spaced normally and are left alone.
		if (medianGap > medianHeight * options.GetMaxGapToHeightRatio())
		{
			return words;
		}

		double mergeThreshold = Math.Max(medianGap, 0.5) * options.GetMergeGapFactor();
		List<SearchHit> merged = new List<SearchHit>();

		SearchHit current = words[0];
		for (index = 1; index < words.Count; index++)
		{
			double gap = gaps[index - 1];
			var next = words[index];

			if (gap <= mergeThreshold)
			{
				// A merged hit keeps the first hit's page index and score.
				current = new SearchHit
				{
					Label = current.Label + next.Label,
					Area = Rect.Union(current.Area, next.Area),
					PageIndex = current.PageIndex,
					Score = current.Score
				};
			}
			else
			{
				merged.Add(current);
				current = next;
			}

		}
		merged.Add(current);

		return merged;
	}

	private SearchHit BuildWordFromGlyphs(List<Glyph> glyphs)
	{
		var glyphRects = glyphs.Select(DelegateCache.Instance.GetGlyphRect);
		var bounds = UnionAll(glyphRects);
		// An empty glyph list makes First throw. On a tie, the group whose key appeared first
		// wins.
		var dominantRotation = glyphs.GroupBy(DelegateCache.Instance.GetGlyphRotation).OrderByDescending(DelegateCache.Instance.CountGlyphsForIntGroup).First().Key;
		var dominantAdvance = glyphs.GroupBy(DelegateCache.Instance.GetGlyphAdvance).OrderByDescending(DelegateCache.Instance.CountGlyphsForDoubleGroup).First().Key;

		return new SearchHit
		{
			Label = new string(glyphs.Select(DelegateCache.Instance.GetGlyphChar).ToArray()),
			Area = bounds,
			PageIndex = dominantRotation,
			Score = dominantAdvance
		};
	}

	private static double[] ComputeOverlapScores(List<Quad> quads, List<bool> active)
	{
		double[] scores = new double[quads.Count];
		for (int quadIndex = 0; quadIndex < quads.Count; quadIndex++)
		{
			var quad = quads[quadIndex];
			double height = quad.GetHeight();
			double chosenHeight = height;

			for (int otherIndex = 0; otherIndex < quads.Count; otherIndex++)
			{
				if (otherIndex == quadIndex || !active[otherIndex])
					continue;

				var other = quads[otherIndex];
				double otherHeight = other.GetHeight();

				if (otherHeight < height)
					continue;

				// Once a taller overlapping box has been found, only shorter taller ones can
				// replace it, so the smallest taller overlapping height wins.
				if (chosenHeight > height && otherHeight >= chosenHeight)
					continue;

				double overlap = Math.Min(quad.GetBottom(), other.GetBottom()) - Math.Max(quad.GetY(), other.GetY());
				if (overlap >= 0.5 * Math.Min(height, otherHeight))
				{
					chosenHeight = otherHeight;
				}
			}
			scores[quadIndex] = chosenHeight;
		}

		return scores;
	}


}
