// Stand-in for Patagames Pdfium.Net SDK: a loaded PDF document. Structure, attachments and
// saving hand on to PDFsharp; pages render through the PDFium native library.
using System.Reflection;
using System.Runtime.InteropServices;
using Patagames.Pdf.Enums;
using Patagames.Pdf.Net.BasicTypes;
using Patagames.Pdf.Net.Exceptions;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Patagames.Pdf.Net
{
    public sealed class PdfDocument : IDisposable
    {
        private readonly byte[] bytes;
        private GCHandle pinned;
        private IntPtr pdfium;

        private PdfDocument(byte[] bytes, string? password)
        {
            this.bytes = bytes;
            Native = Open(bytes, password);
            Pages = new PdfPageCollection(this);
            Attachments = new PdfAttachmentCollection(this);
        }

        internal PdfSharp.Pdf.PdfDocument Native { get; }

        public static PdfDocument Load(byte[] data) => new(data, null);

        public static PdfDocument Load(byte[] data, object? forms, string? password) => new(data, password);

        public static PdfDocument Load(string path) => new(File.ReadAllBytes(path), null);

        public static PdfDocument Load(string path, object? forms, string? password) => new(File.ReadAllBytes(path), password);

        private static PdfSharp.Pdf.PdfDocument Open(byte[] data, string? password)
        {
            try
            {
                return PdfReader.Open(new MemoryStream(data), password ?? string.Empty, PdfDocumentOpenMode.Modify);
            }
            catch (PdfReaderException e) when (e.Message.Contains("password", StringComparison.OrdinalIgnoreCase))
            {
                // Documents with an owner password only open for reading without it.
                try { return PdfReader.Open(new MemoryStream(data), password ?? string.Empty, PdfDocumentOpenMode.Import); }
                catch (Exception inner) { throw new InvalidPasswordException("The document is protected by a password.", inner); }
            }
        }

        public PdfPageCollection Pages { get; }

        public PdfAttachmentCollection Attachments { get; }

        /// <summary>PDF version as a number (17 for 1.7).</summary>
        public int Version => Native.Version;

        public PdfTypeDictionary Root => new(Native.Internals.Catalog);

        public PdfTypeDictionary Info => new(Native.Info);

        /// <summary>The trailer (its Root, Info, ID and, for an encrypted file, Encrypt entries).</summary>
        public PdfTypeDictionary Trailer
        {
            get
            {
                var trailer = typeof(PdfSharp.Pdf.PdfDocument)
                    .GetProperty("Trailer", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?
                    .GetValue(Native) as PdfDictionary;
                return new PdfTypeDictionary(trailer ?? new PdfDictionary());
            }
        }

        /// <summary>Revision of the standard security handler; 0 for a document without encryption.</summary>
        public int SecurityRevision
            => Trailer.ContainsKey("Encrypt") && Trailer["Encrypt"].As<PdfTypeDictionary>() is { } encrypt
               && encrypt.ContainsKey("R") ? encrypt["R"].As<PdfTypeNumber>()?.IntValue ?? 0 : 0;

        /// <summary>The document's XMP metadata packet, or null.</summary>
        public string? Metadata
        {
            get
            {
                var stream = Root.ContainsKey("Metadata") ? Root["Metadata"].As<PdfTypeStream>() : null;
                return stream == null ? null : System.Text.Encoding.UTF8.GetString(stream.DecodedData);
            }
        }

        public string Creator
        {
            get => Native.Info.Creator;
            set => Native.Info.Creator = value;
        }

        public string Producer => Native.Info.Elements.GetString("/Producer");

        public void Save(Stream stream, SaveFlags flags, int version)
        {
            if (version > 0) Native.SetRequiredVersion(version);
            Native.Save(stream, false);
            // PDFsharp saves a document once; a PDFium document stays editable and can be saved again.
            var state = typeof(PdfSharp.Pdf.PdfDocument).GetField("_state", BindingFlags.Instance | BindingFlags.NonPublic);
            if (state != null)
                state.SetValue(Native, Enum.ToObject(state.FieldType, Convert.ToInt32(state.GetValue(Native)) & ~SavedState(state.FieldType)));
        }

        private static int SavedState(Type type) => Enum.TryParse(type, "Saved", out var saved) ? Convert.ToInt32(saved) : 0;

        /// <summary>PDFium handle of the unchanged document bytes, opened on first use.</summary>
        internal IntPtr PdfiumHandle
        {
            get
            {
                if (pdfium != IntPtr.Zero) return pdfium;
                Pdfium.Init();
                pinned = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                pdfium = Pdfium.FPDF_LoadMemDocument(pinned.AddrOfPinnedObject(), bytes.Length, null);
                if (pdfium == IntPtr.Zero)
                    throw new InvalidOperationException("PDFium cannot open the document.");
                return pdfium;
            }
        }

        public void Dispose()
        {
            lock (Pdfium.Lock)
            {
                if (pdfium != IntPtr.Zero) Pdfium.FPDF_CloseDocument(pdfium);
                pdfium = IntPtr.Zero;
                if (pinned.IsAllocated) pinned.Free();
            }
            Native.Dispose();
        }
    }

    public sealed class PdfPageCollection : IEnumerable<PdfPage>
    {
        private readonly PdfDocument document;

        internal PdfPageCollection(PdfDocument document) { this.document = document; }

        public int Count => document.Native.PageCount;

        public PdfPage this[int index] => new(document, index);

        public IEnumerator<PdfPage> GetEnumerator()
        {
            for (var i = 0; i < Count; i++) yield return this[i];
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class PdfPage : IDisposable
    {
        private readonly PdfDocument document;
        private readonly int index;

        internal PdfPage(PdfDocument document, int index)
        {
            this.document = document;
            this.index = index;
            var page = document.Native.Pages[index];
            Dictionary = new PdfTypeDictionary(page);
            var box = Box(page, "/CropBox") ?? Box(page, "/MediaBox") ?? new[] { 0d, 0, 612, 792 };
            var w = Math.Abs(box[2] - box[0]);
            var h = Math.Abs(box[3] - box[1]);
            var turned = ((page.Elements.GetInteger("/Rotate") % 360) + 360) % 180 == 90;
            Width = (float)(turned ? h : w);
            Height = (float)(turned ? w : h);
        }

        // Boxes are inherited from the page tree.
        private static double[]? Box(PdfDictionary? node, string key)
        {
            for (var depth = 0; node != null && depth < 50; depth++)
            {
                var item = node.Elements[key] is PdfSharp.Pdf.Advanced.PdfReference r ? r.Value : node.Elements[key];
                if (item is PdfRectangle rect && !rect.IsZero)
                    return new[] { rect.X1, rect.Y1, rect.X2, rect.Y2 };
                if (item is PdfArray a && a.Elements.Count == 4)
                    return Enumerable.Range(0, 4).Select(i => a.Elements.GetReal(i)).ToArray();
                node = node.Elements.GetDictionary("/Parent");
            }
            return null;
        }

        public float Width { get; }

        public float Height { get; }

        public PdfTypeDictionary Dictionary { get; }

        /// <summary>Renders the page into the bitmap's rectangle (PDFium FPDF_RenderPageBitmap).</summary>
        public void RenderEx(PdfBitmap bitmap, int x, int y, int width, int height, PageRotate rotate, RenderFlags flags)
        {
            lock (Pdfium.Lock)
            {
                var page = Pdfium.FPDF_LoadPage(document.PdfiumHandle, index);
                if (page == IntPtr.Zero) throw new InvalidOperationException("PDFium cannot load page " + (index + 1) + ".");
                try { Pdfium.FPDF_RenderPageBitmap(bitmap.Handle, page, x, y, width, height, (int)rotate, (int)flags); }
                finally { Pdfium.FPDF_ClosePage(page); }
            }
        }

        public void Dispose() { }
    }

    /// <summary>A 32-bit BGRA bitmap in native memory that pages render into.</summary>
    public sealed class PdfBitmap : IDisposable
    {
        public PdfBitmap(int width, int height, bool useAlpha) : this(width, height, useAlpha, false) { }

        public PdfBitmap(int width, int height, bool useAlpha, bool fillWhite)
        {
            Width = width;
            Height = height;
            Stride = width * 4;
            Buffer = Marshal.AllocHGlobal(Stride * height);
            Pdfium.Init();
            Handle = Pdfium.FPDFBitmap_CreateEx(width, height, useAlpha ? 4 : 3 /* FPDFBitmap_BGRA / BGRx */, Buffer, Stride);
            FillRect(0, 0, width, height, fillWhite ? FS_COLOR.White : new FS_COLOR(useAlpha ? 0 : 255, 0, 0, 0));
        }

        internal IntPtr Handle { get; private set; }

        public int Width { get; }

        public int Height { get; }

        public int Stride { get; }

        public IntPtr Buffer { get; private set; }

        public unsafe void FillRect(int left, int top, int width, int height, FS_COLOR color)
        {
            var pixel = (uint)((color.A << 24) | (color.R << 16) | (color.G << 8) | color.B);
            for (var y = Math.Max(0, top); y < Math.Min(Height, top + height); y++)
            {
                var row = (uint*)(Buffer + y * Stride);
                for (var x = Math.Max(0, left); x < Math.Min(Width, left + width); x++) row[x] = pixel;
            }
        }

        public void Dispose()
        {
            if (Handle != IntPtr.Zero) Pdfium.FPDFBitmap_Destroy(Handle);
            if (Buffer != IntPtr.Zero) Marshal.FreeHGlobal(Buffer);
            Handle = IntPtr.Zero;
            Buffer = IntPtr.Zero;
        }
    }
}
