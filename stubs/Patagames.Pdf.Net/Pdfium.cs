// Stand-in for Patagames Pdfium.Net SDK: the few PDFium C calls the rendering needs
// (native library from the bblanchon.PDFium packages, the same PDFium PDFtoImage renders with).
using System.Runtime.InteropServices;

namespace Patagames.Pdf.Net
{
    internal static class Pdfium
    {
        private const string Lib = "pdfium";
        private static bool loaded;
        internal static readonly object Lock = new();

        /// <summary>Loads the library once; throws DllNotFoundException when the native part is missing.</summary>
        internal static void Init()
        {
            lock (Lock)
            {
                if (loaded) return;
                FPDF_InitLibrary();
                loaded = true;
            }
        }

        [DllImport(Lib)] internal static extern void FPDF_InitLibrary();
        [DllImport(Lib)] internal static extern IntPtr FPDF_LoadMemDocument(IntPtr data, int size, string? password);
        [DllImport(Lib)] internal static extern void FPDF_CloseDocument(IntPtr document);
        [DllImport(Lib)] internal static extern IntPtr FPDF_LoadPage(IntPtr document, int index);
        [DllImport(Lib)] internal static extern void FPDF_ClosePage(IntPtr page);
        [DllImport(Lib)] internal static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr buffer, int stride);
        [DllImport(Lib)] internal static extern void FPDFBitmap_Destroy(IntPtr bitmap);
        [DllImport(Lib)] internal static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);
        [DllImport(Lib)] internal static extern IntPtr FPDFDOC_InitFormFillEnvironment(IntPtr document, IntPtr formInfo);
    }
}
