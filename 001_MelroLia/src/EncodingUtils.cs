/*
 * Maps the EncodingTypes choices to .NET Encoding objects for reading and writing text. The static
 * constructor registers the code-pages provider before first use, so legacy single-byte and DOS
 * code pages can be resolved. ANSI is resolved from the Windows active code page through GetACP.
 * If that fails, it falls back to the installed UI culture's ANSI code page and finally to UTF-8
 * without a BOM.
 */
using System.Runtime.InteropServices;
using System.Globalization;
using System.Text;

namespace MelroLia
{
    public class EncodingUtils
    {
        static EncodingUtils()
        {
            // This method is needed to be able to convert from DOS 437 to US-ASCII
            // Without this a System.Text.EncoderFallbackException will be thrown in
            // Encoding.GetString()
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// A Win32 call that returns the number of the system's active ANSI code page.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int GetACP();
        /// <summary>
        /// codePage is only read for OTHER; an unknown number makes Encoding.GetEncoding throw, and
        /// that exception reaches the caller.
        /// </summary>
        public static Encoding GetEncoding(EncodingTypes encodingType, int codePage)
        {
            switch (encodingType)
            {
                case EncodingTypes.ANSI:
                    return GetAnsiEncoding();
                case EncodingTypes.ASCII:
                    return Encoding.ASCII;
                case EncodingTypes.UTF8WithBOM:
                    // true makes the encoding emit the UTF-8 byte order mark as its preamble.
                    return new UTF8Encoding(true);
                case EncodingTypes.UTF8:
                    return new UTF8Encoding(false);
                case EncodingTypes.UTF16LE:
                    return Encoding.GetEncoding(1200);
                case EncodingTypes.UTF16BE:
                    return Encoding.GetEncoding(1201);
                case EncodingTypes.UTF32LE:
                    return Encoding.GetEncoding(12000);
                case EncodingTypes.UTF32BE:
                    return Encoding.GetEncoding(12001);
                case EncodingTypes.UTF7:
                    return new UTF8Encoding(false);
                case EncodingTypes.OTHER:
                    return Encoding.GetEncoding(codePage);
                default:
                    return GetAnsiEncoding();
            }
        }

        private static Encoding GetAnsiEncoding()
        {
            try
            {
                // Where kernel32 or GetACP cannot be called, the failure is caught and the
                // culture-based lookup is tried next.
                return Encoding.GetEncoding(GetACP());
            }
            catch
            {
            }
            try
            {
                return Encoding.GetEncoding(CultureInfo.InstalledUICulture.TextInfo.ANSICodePage);
            }
            catch
            {
                // UTF-8 without a BOM is the last resort when neither code page can be resolved.
                return new UTF8Encoding(false);
            }
        }

        public enum EncodingTypes
        {
            ANSI,
            UTF8,
            UTF8WithBOM,
            UTF16LE,
            UTF16BE,
            UTF32LE,
            UTF32BE,
            UTF7,
            ASCII,
            OTHER
        }
    }
}
