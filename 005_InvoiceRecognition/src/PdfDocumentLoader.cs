using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Patagames.Pdf.Enums;
using PdfBitmap = Patagames.Pdf.Net.PdfBitmap;
using PdfCommon = Patagames.Pdf.Net.PdfCommon;
using UglyToad.PdfPig;
using UglyToad.PdfPig.AcroForms;
using UglyToad.PdfPig.AcroForms.Fields;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Outline;

/// <summary>
/// Opens PDFs for recognition: text, paths, images, bookmarks, attachments and form fields
/// through PdfPig, page bitmaps through PDFium (the Patagames stand-in).
/// </summary>
internal sealed class PdfDocumentLoader : PdfLoaderBase
{
    /// <summary>Starts the rendering engine (PDFium, through the Patagames stand-in).</summary>
    public static void InitializeLibrary(string licenseKey)
    {
        PdfCommon.Initialize(licenseKey, null, null);
    }

    public IInvoiceDocument Open(string fileName, string basePassword)
    {
        byte[] bytes = File.ReadAllBytes(fileName);
        var options = new ParsingOptions { UseLenientParsing = true };
        if (!string.IsNullOrEmpty(basePassword))
            options.Password = basePassword;
        return new LoadedDocument(fileName, bytes, PdfDocument.Open(bytes, options), basePassword);
    }

    private sealed class LoadedDocument(string fileName, byte[] bytes, PdfDocument document, string password) : IInvoiceDocument
    {
        public string SourceName => fileName;

        public int PageCount() => document.NumberOfPages;

        public DocumentInfo Info()
            => new(document.Information.Author, document.Information.Subject, document.Information.Keywords, document.Information.Creator);

        public IReadOnlyList<NamedIndex> Bookmarks()
        {
            if (!document.TryGetBookmarks(out Bookmarks bookmarks))
                return Array.Empty<NamedIndex>();
            return bookmarks.GetNodes().OfType<DocumentBookmarkNode>()
                .Select(node => new NamedIndex(node.Title, node.Level, node.PageNumber - 1))
                .ToList();
        }

        public IReadOnlyList<ResourceKey> Attachments()
        {
            if (!document.Advanced.TryGetEmbeddedFiles(out IReadOnlyList<EmbeddedFile> files))
                return Array.Empty<ResourceKey>();
            return files.Select(file => new ResourceKey(file.FileSpecification ?? file.Name, file.Memory.Length)
            {
                Loader = () => file.Memory.ToArray()
            }).ToList();
        }

        public IReadOnlyList<FormField2> GetFormFields()
        {
            if (!document.TryGetForm(out AcroForm form))
                return Array.Empty<FormField2>();
            var fields = new List<FormField2>();
            foreach (AcroFieldBase field in form.GetFields())
            {
                if (field.PageNumber is not int pageNumber || field.Bounds is not PdfRectangle bounds)
                    continue;
                Page page = document.GetPage(pageNumber);
                fields.Add(new FormField2(pageNumber - 1, field.Information.PartialName ?? string.Empty,
                    LoadedPage.Box(page, bounds), Kind(field.FieldType), FieldValue(field),
                    field.Information.AlternateName ?? string.Empty));
            }
            return fields;
        }

        private static string FieldValue(AcroFieldBase field) => field switch
        {
            AcroTextField text => text.Value ?? string.Empty,
            AcroCheckboxField checkbox => checkbox.IsChecked ? "On" : "Off",
            AcroComboBoxField combo => string.Join(", ", combo.SelectedOptions),
            _ => string.Empty
        };

        private static AnnotationKind Kind(AcroFieldType type) => type switch
        {
            AcroFieldType.Text => AnnotationKind.Text,
            AcroFieldType.Checkbox or AcroFieldType.Checkboxes => AnnotationKind.Checkbox,
            AcroFieldType.RadioButton or AcroFieldType.RadioButtons => AnnotationKind.RadioButton,
            AcroFieldType.ComboBox => AnnotationKind.ComboBox,
            AcroFieldType.ListBox => AnnotationKind.ListBox,
            AcroFieldType.PushButton => AnnotationKind.PushButton,
            AcroFieldType.Signature => AnnotationKind.Signature,
            _ => AnnotationKind.Unknown
        };

        public IInvoicePage GetPage(int pageIndex) => new LoadedPage(bytes, password, pageIndex, document.GetPage(pageIndex + 1));

        public void Dispose() => document.Dispose();
    }

    private sealed class LoadedPage(byte[] bytes, string password, int pageIndex, Page page) : IInvoicePage
    {
        public int PageIndex() => pageIndex;

        public double Width() => page.CropBox.Bounds.Width;

        public double Height() => page.CropBox.Bounds.Height;

        public int Rotation() => page.Rotation.Value;

        /// <summary>Box of a PDF rectangle in page coordinates from the top left.</summary>
        internal static Quad Box(Page page, PdfRectangle rect)
        {
            PdfRectangle crop = page.CropBox.Bounds;
            double[] xs = [rect.TopLeft.X, rect.TopRight.X, rect.BottomLeft.X, rect.BottomRight.X];
            double[] ys = [rect.TopLeft.Y, rect.TopRight.Y, rect.BottomLeft.Y, rect.BottomRight.Y];
            return new Quad(xs.Min() - crop.Left, crop.Top - ys.Max(), xs.Max() - xs.Min(), ys.Max() - ys.Min());
        }

        public IReadOnlyList<Annotation> GetTextChars()
        {
            var characters = new List<Annotation>();
            foreach (Letter letter in page.Letters)
            {
                Quad box = Box(page, letter.BoundingBox);
                string value = letter.Value ?? string.Empty;
                double width = value.Length == 0 ? 0 : box.Width / value.Length;
                for (int i = 0; i < value.Length; i++)
                    characters.Add(new Annotation(value[i], new Quad(box.X + i * width, box.Y, width, box.Height), letter.PointSize));
            }
            return characters;
        }

        /// <summary>Letters that follow each other in one font, size and direction on one baseline form a run.</summary>
        public IReadOnlyList<TextRun> GetTextRuns()
        {
            var runs = new List<TextRun>();
            var current = new List<Letter>();
            foreach (Letter letter in page.Letters)
            {
                if (current.Count > 0 && !Continues(current[^1], letter))
                {
                    runs.Add(CreateRun(current));
                    current.Clear();
                }
                current.Add(letter);
            }
            if (current.Count > 0)
                runs.Add(CreateRun(current));
            return runs;
        }

        private static bool Continues(Letter previous, Letter next)
            => previous.FontName == next.FontName
               && Math.Abs(previous.PointSize - next.PointSize) < 0.01
               && previous.TextOrientation == next.TextOrientation
               && Math.Abs(previous.EndBaseLine.X - next.StartBaseLine.X) + Math.Abs(previous.EndBaseLine.Y - next.StartBaseLine.Y)
                  <= Math.Max(previous.PointSize, 1) * 1.5;

        private TextRun CreateRun(List<Letter> letters)
        {
            List<Quad> boxes = letters.Select(letter => Box(page, letter.BoundingBox)).ToList();
            double left = boxes.Min(box => box.X), top = boxes.Min(box => box.Y);
            var bounds = new Quad(left, top, boxes.Max(box => box.Right) - left, boxes.Max(box => box.Bottom) - top);
            int rotation = letters[0].TextOrientation switch
            {
                TextOrientation.Rotate90 => 1,
                TextOrientation.Rotate180 => 2,
                TextOrientation.Rotate270 => 3,
                _ => 0
            };
            string font = letters[0].FontName ?? string.Empty;
            bool subset = font.Length > 7 && font[6] == '+' && font.Take(6).All(char.IsAsciiLetterUpper);
            return new TextRun(string.Concat(letters.Select(letter => letter.Value)), bounds, rotation, font, subset,
                letters[0].TextOrientation != TextOrientation.Horizontal);
        }

        public IReadOnlyList<Chunk> GetPaths()
            => page.Paths.Where(path => !path.IsClipping && (path.IsFilled || path.IsStroked))
                .Select(path => path.GetBoundingRectangle() is PdfRectangle rect
                    ? new Chunk(Box(page, rect), path.IsFilled, path.IsStroked, path.LineWidth, false,
                        path.Sum(subpath => subpath.Commands.Count(command => command is not PdfSubpath.Move)),
                        path.Any(subpath => subpath.Commands.Any(command => command is PdfSubpath.BezierCurve)))
                    : null)
                .Where(chunk => chunk != null)
                .ToList();

        /// <summary>Images with their box; row and column count are the image's samples.</summary>
        public IReadOnlyList<Placement> GetImages()
            => page.GetImages().Select(image => new Placement(Box(page, image.BoundingBox), image.HeightInSamples, image.WidthInSamples)).ToList();

        /// <summary>The region at the resolution of the image that covers it; null when no image covers it.</summary>
        public PageBitmap GetImageBitmap(Quad region)
        {
            Placement image = GetImages().FirstOrDefault(candidate =>
                candidate.GetOrigin().X <= region.X && candidate.GetOrigin().Y <= region.Y
                && candidate.GetOrigin().Right >= region.Right && candidate.GetOrigin().Bottom >= region.Bottom
                && candidate.GetOrigin().Width > 0);
            return image == null ? null : RenderRegion(region, Math.Min(image.GetColumn() / image.GetOrigin().Width, 8));
        }

        public PageBitmap RenderBitmap(double scale)
        {
            using var document = Patagames.Pdf.Net.PdfDocument.Load(bytes, null, string.IsNullOrEmpty(password) ? null : password);
            var page = document.Pages[pageIndex];
            int width = Math.Max(1, (int)Math.Round(page.Width * scale)), height = Math.Max(1, (int)Math.Round(page.Height * scale));
            using var bitmap = new PdfBitmap(width, height, true, true);
            page.RenderEx(bitmap, 0, 0, width, height, PageRotate.Normal, RenderFlags.FPDF_ANNOT);
            byte[] pixels = new byte[bitmap.Stride * height];
            Marshal.Copy(bitmap.Buffer, pixels, 0, pixels.Length);
            return new PageBitmap(width, height, bitmap.Stride, pixels);
        }

        public PageBitmap RenderRegion(Quad region, double scale)
        {
            PageBitmap page = RenderBitmap(scale);
            int left = Math.Clamp((int)(region.X * scale), 0, page.GetWidth());
            int top = Math.Clamp((int)(region.Y * scale), 0, page.GetHeight());
            int width = Math.Clamp((int)Math.Ceiling(region.Right * scale), left, page.GetWidth()) - left;
            int height = Math.Clamp((int)Math.Ceiling(region.Bottom * scale), top, page.GetHeight()) - top;
            if (width == 0 || height == 0)
                return null;
            byte[] pixels = new byte[width * 4 * height];
            for (int row = 0; row < height; row++)
                Array.Copy(page.GetData(), (top + row) * page.GetStride() + left * 4, pixels, row * width * 4, width * 4);
            return new PageBitmap(width, height, width * 4, pixels);
        }

        public void Dispose()
        {
        }
    }
}
