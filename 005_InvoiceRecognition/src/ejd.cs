using PdfParserLibrary.DocumentModel;
using System.Collections.Generic;
using System.Linq;

sealed class TextBlock
{
	public required Rect Bounds { get; init; }

	public required List<TextLine> Runs { get; init; }

	private int rowSpan = 1;

	public int GetRowSpan()
	{
		return rowSpan;
	}

	public void SetRowSpan(int value)
	{
		rowSpan = value;
	}

	private int columnSpan = 1;

	public int GetColumnSpan()
	{
		return columnSpan;
	}

	public void SetColumnSpan(int value)
	{
		columnSpan = value;
	}

	private bool isHeader;

	public bool GetIsHeader()
	{
		return isHeader;
	}

	public void SetIsHeader(bool value)
	{
		isHeader = value;
	}

	public bool IsEmpty()
	{
		return Runs.Count == 0;
	}

	public string JoinText()
	{
		return string.Join(StringTable.Decode(-430502782), Runs.Select(line => line.JoinedText()));
	}

	public string GetText() => JoinText();

	/// <summary>An empty cell carries no word of its column.</summary>
	public bool IsIgnored() => IsEmpty();

	public bool HasDigits() => JoinText().Any(char.IsDigit);

	/// <summary>The cell reads as an amount.</summary>
	public bool IsNumber() => InvoiceRecognition.PageText.ParseAmount(JoinText()).HasValue;

	/// <summary>The cell reads as a word (two letters or more).</summary>
	public bool MatchesWordPattern() => System.Text.RegularExpressions.Regex.IsMatch(JoinText(), StringTable.Decode(-430503935));
}
