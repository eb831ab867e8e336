/*
 * Resolves a page selection whose ends may each be counted from the start or the end of a document
 * into absolute 1-based page numbers for a given page count. EnsureRange turns a regex-matched
 * count from the end into an absolute page number string.
 */
using System.Text.RegularExpressions;

namespace MelroLia;

public class PageRange
{
	public enum Ranges
	{
		AllPages,
		SomePages
	}

	public enum Relations
	{
		RelativeToTheBeginning,
		RelativeToTheEnd
	}

	private Ranges _range;
	private Relations _fromRelation;
	private int _from = 1;
	private Relations _toRelation = Relations.RelativeToTheEnd;
	private int _to = 1;
	private int _minPages = 1;

	public Ranges Range
	{
		get => _range;
		set => _range = value;
	}

	public Relations FromPageRelation
	{
		get => _fromRelation;
		set => _fromRelation = value;
	}

	public int FromPage
	{
		get => _from;
		set => _from = value;
	}

	public Relations ToPageRelation
	{
		get => _toRelation;
		set => _toRelation = value;
	}

	public int ToPage
	{
		get => _to;
		set => _to = value;
	}

	public int MinNumberOfPages
	{
		get => _minPages;
		set => _minPages = value;
	}

	/// <summary>
	/// Returns false if the document has fewer than MinNumberOfPages pages or if a resolved end
	/// falls outside 1..pageCount. With the defaults and pageCount 10, the range resolves to 1 and
	/// 10. The Range field is not consulted.
	/// </summary>
	public bool GetPageRange(int pageCount, out int fromPageNumber, out int toPageNumber)
	{
		fromPageNumber = 0;
		toPageNumber = 0;
		if (pageCount < MinNumberOfPages)
		{
			return false;
		}
		fromPageNumber = GetPageNumber(FromPageRelation, FromPage, pageCount);
		toPageNumber = GetPageNumber(ToPageRelation, ToPage, pageCount);
		// Swaps the ends when they resolve reversed, so fromPageNumber is never greater than
		// toPageNumber. For example, From 2 counted from the end of 10 pages gives 9, and To 3
		// from the start gives 3, so the result is 3..9.
		if (toPageNumber < fromPageNumber)
		{
			int higherPageNumber = fromPageNumber;
			fromPageNumber = toPageNumber;
			toPageNumber = higherPageNumber;
		}
		if (fromPageNumber > 0 && fromPageNumber <= pageCount && toPageNumber > 0)
		{
			return toPageNumber <= pageCount;
		}
		return false;
	}

	private static int GetPageNumber(Relations rel, int pageNum, int pageCount)
	{
		// A value above the page count is clamped to the page count. From the start this gives the
		// last page; from the end it gives page 1.
		if (pageNum > pageCount)
		{
			pageNum = pageCount;
		}
		// Counting from the end, 1 is the last page. With pageCount 10, the value 3 gives 10 - 2 =
		// 8.
		return rel switch
		{
			Relations.RelativeToTheBeginning => pageNum,
			_ => pageCount - (pageNum - 1),
		};
	}

	public string EnsureRange(Match match, int pageCount)
	{
		// int.Parse throws if the matched text is not an integer. A count above pageCount is
		// clamped, so "12" with 10 pages gives "1", and "3" gives "8".
		int pageFromEnd = System.Math.Min(int.Parse(match.Value), pageCount);
		return (pageCount - pageFromEnd + 1).ToString();
	}
}
