using InvoiceRecognition.Services.Intelligence;
using PdfParserLibrary.DocumentModel;

internal sealed partial class ColumnAssigner
{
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

	private static IEnumerable<TextLine> EnumerateLines(ElementBase element)
	{
		foreach (TextLine item in new LineIterator(-2) { root = element })
		{
			yield return item;
		}
	}

	internal static bool IsMostlyMatched(IReadOnlyList<SensorReading> lines)
	{
		List<SensorReading> list = lines.Where((SensorReading line) => line.GetLabel().Length > 5).ToList();
		if (list.Count < 3)
		{
			return true;
		}
		return list.Count((SensorReading line) => line.WordCount >= 6) > list.Count / 2;
	}

	internal static double SumScaledWeights(IReadOnlyList<SensorReading> lines)
	{
		double total = lines.Sum((SensorReading line) => line.LeftMargin);
		if (!IsMostlyMatched(lines))
		{
			return total;
		}
		return total * 0.5;
	}

	internal static PageBitmap RotateBitmap(PageBitmap bitmap, int quarterTurns)
	{
		int i;
		int j;
		if (quarterTurns == 2)
		{
			i = bitmap.GetWidth();
			j = bitmap.GetHeight();
		}
		else
		{
			i = bitmap.GetHeight();
			j = bitmap.GetWidth();
		}
		int num = i * 4;
		byte[] pixels = new byte[num * j];
		for (int k = 0; k < bitmap.GetHeight(); k++)
		{
			int num2 = k * bitmap.GetStride();
			for (int l = 0; l < bitmap.GetWidth(); l++)
			{
				(int, int) target = quarterTurns switch
				{
					1 => (bitmap.GetHeight() - 1 - k, l), 
					2 => (bitmap.GetWidth() - 1 - l, bitmap.GetHeight() - 1 - k), 
					_ => (k, bitmap.GetWidth() - 1 - l), 
				};
				int item = target.Item1;
				int item2 = target.Item2;
				Array.Copy(bitmap.GetData(), num2 + l * 4, pixels, item2 * num + item * 4, 4);
			}
		}
		return new PageBitmap(i, j, num, pixels);
	}

	private void RepairSplitWords(PageTextData document, IInvoiceDocument pdf, HashSet<int> skippedPages, Dictionary<string, CaesarDecoder.FontShift> replacements)
	{
		if (replacements.Count == 0)
		{
			return;
		}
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
			if (node.GetRotation() != 0 || skippedPages.Contains(i))
			{
				continue;
			}
			List<(TextLine, int)> list = new List<(TextLine, int)>();
			foreach (TextLine line in EnumerateLines(node))
			{
				for (int j = 0; j < line.Items.Count; j++)
				{
					if (HasInnerPunctuation(line.Items[j].Label) && candidateIds.Contains(line.Items[j].PageIndex))
					{
						list.Add((line, j));
					}
				}
			}
			if (list.Count == 0)
			{
				continue;
			}
			using IInvoicePage pageContext = pdf.GetPage(i);
			double dpiX = options.GetRepairRenderScale();
			PageBitmap pageBitmap = pageContext.RenderBitmap(dpiX);
			foreach (var item3 in list)
			{
				TextLine item = item3.Item1;
				int item2 = item3.Item2;
				SearchHit searchHit = item.Items[item2];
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
				SensorReading item4 = results[0];
				if (item4.GetWeight() >= options.GetRepairMinReadingWeight() && item4.GetLabel().Length == searchHit.Label.Length && !(item4.GetLabel() == searchHit.Label) && item4.GetLabel().Any(char.IsLetter))
				{
					item.Items[item2] = new SearchHit
					{
						Label = item4.GetLabel(),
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
		if (word.Length < 3 || word.Contains("\ufffd") || word.StartsWith("(cid:", StringComparison.OrdinalIgnoreCase))
		{
			return false;
		}
		for (int i = 1; i < word.Length - 1; i++)
		{
			char c = word[i];
			if ((!char.IsLetter(c) && c != '’' && c != '\'' && c != ',' && c != '-' && c != '.' && c != '/' && c != ':' && c != '_') && char.IsLetter(word[i - 1]) && char.IsLetter(word[i + 1]))
			{
				return true;
			}
		}
		return false;
	}

	internal static PageBitmap CropRegion(PageBitmap bitmap, Rect area, double scale)
	{
		int num = Math.Max(0, (int)((area.X - 2.0) * scale));
		int num2 = Math.Max(0, (int)((area.Y - 2.0) * scale));
		int val = Math.Min(bitmap.GetWidth(), (int)Math.Ceiling((area.Right + 2.0) * scale));
		int val2 = Math.Min(bitmap.GetHeight(), (int)Math.Ceiling((area.Bottom + 2.0) * scale));
		int num3 = val - num;
		int num4 = val2 - num2;
		if (num3 < 4 || num4 < 4)
		{
			return null;
		}
		int num5 = num3 * 4;
		byte[] array = new byte[num5 * num4];
		for (int i = 0; i < num4; i++)
		{
			Array.Copy(bitmap.GetData(), (num2 + i) * bitmap.GetStride() + num * 4, array, i * num5, num5);
		}
		return new PageBitmap(num3, num4, num5, array);
	}
}
