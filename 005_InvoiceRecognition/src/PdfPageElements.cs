using System.Collections.Generic;

// Page content as IInvoicePage hands it on: text runs, vector paths, page bitmaps, form fields, document information.
// Coordinates are in points, origin top left.

/// <summary>A run of text in one font, size and direction.</summary>
internal sealed class TextRun(string text, Quad bounds, int rotation, string fontName, bool recodedFont, bool turned)
{
    public string GetText() => text;

    /// <summary>Bounds of the run.</summary>
    public Quad GetBounds() => bounds;

    /// <summary>Direction of the text in quarter turns (0 upright, 1 = 90°, 2 = 180°, 3 = 270°).</summary>
    public int GetRotation() => rotation;

    /// <summary>Font name.</summary>
    public string GetFontName() => fontName;

    /// <summary>The font is an embedded subset whose codes may be shifted against the text.</summary>
    public bool IsRecodedFont() => recodedFont;

    /// <summary>The run does not run left to right.</summary>
    public bool IsTurned() => turned;
}

/// <summary>A vector path of the page (lines, frames, filled areas).</summary>
internal sealed class Chunk(Quad bounds, bool filled, bool stroked, double lineWidth, bool text = false, int segments = 0, bool curved = false)
{
    public Quad GetBounds() => bounds;

    public bool IsFilled() => filled;

    public bool IsStroked() => stroked;

    public double GetLineWidth() => lineWidth;

    /// <summary>The path outlines glyphs.</summary>
    public bool IsText() => text;

    /// <summary>Drawing commands of the path (lines, curves, closes; moves not counted).</summary>
    public int GetSegmentCount() => segments;

    /// <summary>The path holds a Bézier curve.</summary>
    public bool IsCurved() => curved;
}

/// <summary>32-bit pixels (B, G, R, A), rows of <c>stride</c> bytes.</summary>
internal sealed class PageBitmap(int width, int height, int stride, byte[] pixels)
{
    public int GetWidth() => width;

    public int GetHeight() => height;

    public int GetStride() => stride;

    public byte[] GetData() => pixels;
}

/// <summary>An AcroForm field on a page.</summary>
internal sealed class FormField2(int page, string name, Quad bounds, AnnotationKind kind, string value, string caption)
{
    public string Name { get; } = name;

    public int GetPage() => page;

    public Quad GetQuad() => bounds;

    public AnnotationKind GetAnnotationKind() => kind;

    public string GetValue() => value;

    public string GetCaption() => caption;
}

/// <summary>Document information dictionary.</summary>
internal sealed class DocumentInfo(string? author, string? subject, string? keywords, string? creator)
{
    public string? GetAuthor() => author;

    public string? GetSubject() => subject;

    public string? GetKeywords() => keywords;

    public string? GetCreator() => creator;
}
