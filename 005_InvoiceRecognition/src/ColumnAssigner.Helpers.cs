/*
 * Re-reads suspicious words from page images and flags text spans that mostly lie inside given
 * regions, with small helpers that score reading lists and rotate or crop 4-byte-per-pixel
 * bitmaps. RepairSplitWords drives the re-reading path. It picks items with HasInnerPunctuation,
 * renders each page once, cuts each item out with CropRegion and may replace the item's label with
 * a recognized reading.
 */
using InvoiceRecognition.Services.Intelligence;
using PdfParserLibrary.DocumentModel;

internal sealed partial class ColumnAssigner
{
	/// <summary>
	/// An item counts as covered when its centre lies inside a region; only the first such region
	/// adds its Height. A span is set to Footer when at least half its items are covered, e.g. 2 of
	/// 3 gives 4 &gt;= 3. Its opacity then drops to the mean covering Height if that is lower.
	/// </summary>
	private static void MarkCoveredElements(LayoutNode node, List<(Rect Box, double Height)> regions)
	{
		if (regions.Count == 0)
		{
			return;
		}
		foreach (ElementBase element in node.Spans())
		{
			int hitCount = 0;
			int coveredCount = 0;
			double weightSum = 0.0;
			foreach (TextLine line in EnumerateLines(element))
			{
				foreach (SearchHit item in line.Items)
				{
					hitCount++;
					double centerX = item.Area.X + item.Area.Width / 2.0;
					double centerY = item.Area.Y + item.Area.Height / 2.0;
					foreach (var region in regions)
					{
						if (centerX >= region.Box.X && centerX <= region.Box.Right && centerY >= region.Box.Y && centerY <= region.Box.Bottom)
						{
							coveredCount++;
							weightSum += region.Height;
							break;
						}
					}
				}
			}
			if (hitCount != 0 && coveredCount * 2 >= hitCount)
			{
				element.SetStyle(ElementStyle.Footer);
				element.SetOpacity(Math.Min(element.GetOpacity(), weightSum / coveredCount));
			}
		}
	}

	/// <summary>
	/// Lazily yields the text lines under one span or a whole page node, so both callers can run
	/// foreach over lines.
	/// </summary>
	private static IEnumerable<TextLine> EnumerateLines(ElementBase element)
	{
		foreach (TextLine item in new LineIterator(-2) { root = element })
		{
			yield return item;
		}
	}

	internal static bool IsMostlyMatched(IReadOnlyList<SensorReading> lines)
	{
		// Only labels longer than five characters count. With fewer than three such lines the
		// result is true.
		List<SensorReading> list = lines.Where((SensorReading line) => line.GetLabel().Length > 5).ToList();
		if (list.Count < 3)
		{
			return true;
		}
		// True when more than half the long lines have six or more words, e.g. 3 of 5 gives 3 > 2.
		return list.Count((SensorReading line) => line.WordCount >= 6) > list.Count / 2;
	}

	internal static double SumScaledWeights(IReadOnlyList<SensorReading> lines)
	{
		double total = lines.Sum((SensorReading line) => line.LeftMargin);
		if (!IsMostlyMatched(lines))
		{
			return total;
		}
		// The LeftMargin total is halved when the lines are mostly matched and returned unchanged
		// otherwise.
		return total * 0.5;
	}

	internal static PageBitmap RotateBitmap(PageBitmap bitmap, int quarterTurns)
	{
		int newWidth;
		int newHeight;
		// Odd turns swap width and height. Any value other than 1 or 2, including 0, takes the
		// third mapping below.
		if (quarterTurns == 2)
		{
			newWidth = bitmap.GetWidth();
			newHeight = bitmap.GetHeight();
		}
		else
		{
			newWidth = bitmap.GetHeight();
			newHeight = bitmap.GetWidth();
		}
		int newStride = newWidth * 4;
		byte[] pixels = new byte[newStride * newHeight];
		// The source is read using its own stride, but the output is packed at width*4. With one
		// turn on a 10x4 image, the pixel at column 0, row 0 goes to x=3, y=0.
		for (int k = 0; k < bitmap.GetHeight(); k++)
		{
			int rowOffset = k * bitmap.GetStride();
			for (int l = 0; l < bitmap.GetWidth(); l++)
			{
				(int, int) target = quarterTurns switch
				{
					1 => (bitmap.GetHeight() - 1 - k, l), 
					2 => (bitmap.GetWidth() - 1 - l, bitmap.GetHeight() - 1 - k), 
					_ => (k, bitmap.GetWidth() - 1 - l), 
				};
				int targetX = target.Item1;
				int targetY = target.Item2;
				Array.Copy(bitmap.GetData(), rowOffset + l * 4, pixels, targetY * newStride + targetX * 4, 4);
			}
		}
		return new PageBitmap(newWidth, newHeight, newStride, pixels);
	}

	private void RepairSplitWords(PageTextData document, IInvoiceDocument pdf, HashSet<int> skippedPages, Dictionary<string, CaesarDecoder.FontShift> replacements)
	{
		if (replacements.Count == 0)
		{
			return;
		}
		// An item is a candidate only if its PageIndex equals the Index of a destination whose
		// Name is a key in replacements.
		HashSet<int> candidateIds = new HashSet<int>(from descriptor in document.Destinations.AsReadOnly()
			where replacements.ContainsKey(descriptor.Name)
			select descriptor.Index);
		if (candidateIds.Count == 0)
		{
			return;
		}
		for (int i = 0; i < document.Annotations.Count; i++)
		{
			LayoutNode node = document.Annotations[i];
			// Rotated pages and pages listed in skippedPages are left untouched.
			if (node.GetRotation() != 0 || skippedPages.Contains(i))
			{
				continue;
			}
			List<(TextLine, int)> candidates = new List<(TextLine, int)>();
			foreach (TextLine line in EnumerateLines(node))
			{
				for (int j = 0; j < line.Items.Count; j++)
				{
					if (HasInnerPunctuation(line.Items[j].Label) && candidateIds.Contains(line.Items[j].PageIndex))
					{
						candidates.Add((line, j));
					}
				}
			}
			if (candidates.Count == 0)
			{
				continue;
			}
			using IInvoicePage pageContext = pdf.GetPage(i);
			double dpiX = options.GetRepairRenderScale();
			PageBitmap pageBitmap = pageContext.RenderBitmap(dpiX);
			foreach (var candidate in candidates)
			{
				TextLine hitLine = candidate.Item1;
				int hitIndex = candidate.Item2;
				SearchHit searchHit = hitLine.Items[hitIndex];
				PageBitmap crop = CropRegion(pageBitmap, searchHit.Area, dpiX);
				if (crop == null)
				{
					continue;
				}
				IReadOnlyList<SensorReading> results = options.GetOptions().Recognize(crop);
				if (results.Count != 1)
				{
					continue;
				}
				SensorReading reading = results[0];
				// The reading is taken only if it meets the weight threshold, has the same length
				// as the old label, differs from it and holds a letter. The new hit keeps the old
				// Area, PageIndex and Score.
				if (reading.GetWeight() >= options.GetRepairMinReadingWeight() && reading.GetLabel().Length == searchHit.Label.Length && !(reading.GetLabel() == searchHit.Label) && reading.GetLabel().Any(char.IsLetter))
				{
					hitLine.Items[hitIndex] = new SearchHit
					{
						Label = reading.GetLabel(),
						Area = searchHit.Area,
						PageIndex = searchHit.PageIndex,
						Score = searchHit.Score
					};
				}
			}
		}
	}

	internal static bool HasInnerPunctuation(string word)
	{
		// Words shorter than three characters, words with U+FFFD and words starting with "(cid:"
		// never qualify.
		if (word.Length < 3 || word.Contains("\ufffd") || word.StartsWith("(cid:", StringComparison.OrdinalIgnoreCase))
		{
			return false;
		}
		for (int i = 1; i < word.Length - 1; i++)
		{
			char c = word[i];
			// A non-letter outside the allowed set that sits between two letters qualifies, e.g.
			// '$' in "in$o". "co-op" does not qualify.
			if ((!char.IsLetter(c) && c != '’' && c != '\'' && c != ',' && c != '-' && c != '.' && c != '/' && c != ':' && c != '_') && char.IsLetter(word[i - 1]) && char.IsLetter(word[i + 1]))
			{
				return true;
			}
		}
		return false;
	}

	internal static PageBitmap CropRegion(PageBitmap bitmap, Rect area, double scale)
	{
		// The area is grown by 2 units on each side, scaled, and clamped to the bitmap. At scale
		// 2, X=10 gives left=16.
		int left = Math.Max(0, (int)((area.X - 2.0) * scale));
		int top = Math.Max(0, (int)((area.Y - 2.0) * scale));
		int right = Math.Min(bitmap.GetWidth(), (int)Math.Ceiling((area.Right + 2.0) * scale));
		int bottom = Math.Min(bitmap.GetHeight(), (int)Math.Ceiling((area.Bottom + 2.0) * scale));
		int width = right - left;
		int height = bottom - top;
		// Crops narrower or shorter than four pixels return null, and the caller skips them.
		if (width < 4 || height < 4)
		{
			return null;
		}
		int stride = width * 4;
		byte[] pixels = new byte[stride * height];
		for (int i = 0; i < height; i++)
		{
			Array.Copy(bitmap.GetData(), (top + i) * bitmap.GetStride() + left * 4, pixels, i * stride, stride);
		}
		return new PageBitmap(width, height, stride, pixels);
	}
}
