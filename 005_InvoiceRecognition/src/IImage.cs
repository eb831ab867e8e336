using System;
using System.Collections.Generic;

/// <summary>
/// Abstraction over a page of an invoice document.
/// </summary>
internal interface IInvoicePage : IDisposable
{
	/// <summary>
	/// Each page is IDisposable in its own right, so it needs disposing separately from the
	/// document it came from.
	/// </summary>
	int PageIndex();
	double Width();
	double Height();
	int Rotation();

	IReadOnlyList<Annotation> GetTextChars();

	IReadOnlyList<TextRun> GetTextRuns();

	IReadOnlyList<Chunk> GetPaths();

	IReadOnlyList<Placement> GetImages();

	PageBitmap GetImageBitmap(Quad region);

	PageBitmap RenderBitmap(double scale);

	PageBitmap RenderRegion(Quad region, double scale);
}
