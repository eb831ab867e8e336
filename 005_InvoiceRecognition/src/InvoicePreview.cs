/*
 * Draws colored annotation boxes over a raster page image and can encode the result as PNG.
 * DrawAnnotations works on a copy of the canvas bytes and goes through the layout result's
 * elements one by one. For each element it scales the bounds to pixels, clamps them, tints the box
 * with an alpha blend, then stamps a solid border inside it. It then writes the copy back into the
 * same canvas. Colors come from each element's runtime type, and pixels are four bytes with blue
 * first.
 */
using InvoiceRecognition.Services.Intelligence;
using System;
using PdfParserLibrary.DocumentModel;

internal sealed class AnnotationRenderer
{
    /// <summary>
    /// Used as the border thickness in pixels. Each unit draws one more ring inward, and zero or
    /// less draws no border.
    /// </summary>
    private int _pickupSquareSizePx = 2;
    /// <summary>
    /// Weight of the fill color in the blend. Zero or less skips the fill.
    /// </summary>
    private double _highlightOpacity = 0.12;

    public int GetBorderWidth() => _pickupSquareSizePx;

    public void SetBorderWidth(int val) => _pickupSquareSizePx = val;

    public double GetOpacity() => _highlightOpacity;

    public void SetOpacity(double val) => _highlightOpacity = val;

    /// <summary>
    /// Draws a semi-transparent highlight (filled overlay)
    /// and a colored border on the INNER EDGE of the overlay box.
    /// </summary>
    public Segment DrawAnnotations(
        Segment canvas,
        LayoutNode result,
        double scale)
    {
        // Edits go to a clone that replaces the canvas data at the end, so the passed canvas
        // itself is changed and returned.
        var clone = (byte[])canvas.GetData().Clone();

        foreach (var hl in result.GetElements())
        {
            var (r, g, b) = GetAnnotationColor(hl);

            var bx = hl.Bounds2;
            // Example: X=10.4 at scale 2 gives 20.8, rounded to 21. Math.Round's default turns 2.5
            // into 2.
            int left = (int)Math.Round(bx.X * scale);
            int top = (int)Math.Round(bx.Y * scale);
            int right = (int)Math.Round(bx.Right * scale);
            int bottom = (int)Math.Round(bx.Bottom * scale);

            // Clamping keeps indices inside the buffer. A box lying fully off the page is
            // collapsed onto an edge row or column instead of being skipped.
            left = Math.Clamp(left, 0, canvas.GetWidth() - 1);
            top = Math.Clamp(top, 0, canvas.GetHeight() - 1);
            right = Math.Clamp(right, 0, canvas.GetWidth() - 1);
            bottom = Math.Clamp(bottom, 0, canvas.GetHeight() - 1);

            // =========================
            // 1. Semi-transparent fill
            // =========================
            if (GetOpacity() > 0)
            {
                for (int y = top; y <= bottom; y++)
                {
                    for (int x = left; x <= right; x++)
                    {
                        BlendPixel(
                            clone,
                            canvas.GetStride(),
                            x, y,
                            r, g, b,
                            GetOpacity());
                    }
                }
            }

            // =========================
            // 2. Inner border (outline)
            // =========================
            for (int t = 0; t < GetBorderWidth(); t++)
            {
                for (int x = left; x <= right; x++)
                {
                    // Min and Max keep thick borders inside small boxes. With top 10, bottom 12
                    // and t=2, both rows stop at 12 and 10 rather than crossing.
                    SetPixel(clone,
                        canvas.GetStride(),
                        x, Math.Min(top + t, bottom),
                        r, g, b);

                    SetPixel(clone,
                        canvas.GetStride(),
                        x, Math.Max(bottom - t, top),
                        r, g, b);
                }

                for (int y = top; y <= bottom; y++)
                {
                    SetPixel(clone,
                        canvas.GetStride(),
                        Math.Min(left + t, right), y,
                        r, g, b);

                    SetPixel(clone,
                        canvas.GetStride(),
                        Math.Max(right - t, left), y,
                        r, g, b);
                }
            }
        }

        canvas.SetData(clone);
        return canvas;
    }

    public byte[] RenderToBytes(
        Segment canvas,
        LayoutNode result,
        double scale)
    {
        var img = DrawAnnotations(canvas, result, scale);
        // The canvas argument is also left holding the annotated pixels.
        return PngChunks.Encode(img);
    }

    // ----------------------------------------------------
    // Color by element type
    // ----------------------------------------------------
    public static (byte R, byte G, byte B) GetAnnotationColor(ElementBase r)
    {
        // Arms are tested top to bottom, so a CaptureState that is both flagged and locked gets
        // the flagged color.
        return r switch
        {
            Heading => (220, 40, 40),
            TextBlockGroup => (30, 160, 80),
            LabeledList => (0, 170, 170),
            TextBlock2 => (150, 100, 50),
            CaptureState s when s.IsFlagged() => (200, 90, 0),
            CaptureState s when s.IsLocked() => (240, 200, 150),
            CaptureState => (240, 150, 30),
            FormField => (150, 60, 200),
            RequiredFlagHolder => (130, 130, 130),
            ElementGroup => (60, 100, 220),
            _ => (180, 180, 40),
        };
    }

    // ------------------------------
    // BLEND FUNCTION (semi-transparent overlay)
    // ------------------------------
    private static void BlendPixel(
        byte[] buffer,
        int stride,
        int x,
        int y,
        byte br,
        byte bg,
        byte bb,
        double alpha)
    {
        // Example: y=3, stride 400, x=5 gives byte index 1220.
        int idx = y * stride + x * 4;

        // The byte cast truncates. An existing 200 blended with 40 at 0.12 gives 180.8, stored as
        // 180.
        buffer[idx] = (byte)(buffer[idx] * (1 - alpha) + bb * alpha);
        buffer[idx + 1] = (byte)(buffer[idx + 1] * (1 - alpha) + bg * alpha);
        buffer[idx + 2] = (byte)(buffer[idx + 2] * (1 - alpha) + br * alpha);
    }

    private static void SetPixel(
        byte[] buffer,
        int stride,
        int x,
        int y,
        byte br,
        byte bg,
        byte bb)
    {
        int idx = y * stride + x * 4;
        // Overwrites without blending, and the fourth byte is left as it was.
        buffer[idx] = bb;
        buffer[idx + 1] = bg;
        buffer[idx + 2] = br;
    }
}
