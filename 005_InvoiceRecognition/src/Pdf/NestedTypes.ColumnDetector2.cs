using InvoiceRecognition;
using System.Linq;
using System;
using System.Collections.Generic;
using PdfParserLibrary.DocumentModel;

internal sealed partial class ColumnDetector2
{
    /// <summary>Glyphs of one text row: their box and the tallest glyph, which sets the row's tolerance.</summary>
    private sealed class GlyphGroup(Glyph first)
    {
        private Rect _bounds = first.GetBounds();
        private Glyph _tallest = first;

        public List<Glyph> Glyphs { get; } = new();

        public Rect GetBounds() => _bounds;

        public Glyph GetTallestGlyph() => _tallest;

        public void Add2(Glyph glyph)
        {
            Glyphs.Add(glyph);
            _bounds = Rect.Union(_bounds, glyph.GetBounds());
            if (glyph.GetBounds().Height > _tallest.GetBounds().Height)
                _tallest = glyph;
        }
    }
}
