// Stand-in for Patagames Pdfium.Net SDK (Patagames.Pdf.Net): engine initialisation.
// The key is not checked; rendering hands on to the PDFium native library, objects to PDFsharp.
namespace Patagames.Pdf.Net
{
    public static class PdfCommon
    {
        private static readonly object Gate = new();

        /// <summary>True once <see cref="Initialize"/> has run.</summary>
        public static bool IsInitialize { get; private set; }

        public static void Initialize(string? licenseKey, string? specificPath, string? iccPath)
        {
            lock (Gate)
            {
                if (IsInitialize) return;
                Pdfium.Init();
                IsInitialize = true;
            }
        }
    }
}
