namespace MelroLia
{
    /// <summary>
    /// Prepares the content of an invoice XML file for reading: anything before the XML declaration or root
    /// element (blanks, NUL bytes, a doubled byte order mark) is removed; a single UTF-8 byte order mark stays.
    /// </summary>
    public static class InvoiceOptimizer
    {
        private static readonly byte[] Utf8Bom = { 0xEF, 0xBB, 0xBF };

        public static byte[] UpdateFileContent(byte[] content)
        {
            if (content == null || content.Length == 0) return content;

            bool hasBom = content.AsSpan().StartsWith(Utf8Bom);
            int start = 0;
            while (start < content.Length && content[start] != (byte)'<')
            {
                bool isBom = content.AsSpan(start).StartsWith(Utf8Bom);
                if (!isBom && content[start] > (byte)' ') return content; // not XML (e.g. UTF-16): keep as it is
                start += isBom ? Utf8Bom.Length : 1;
            }

            if (start >= content.Length || start == (hasBom ? Utf8Bom.Length : 0)) return content;

            byte[] result = new byte[(hasBom ? Utf8Bom.Length : 0) + content.Length - start];
            if (hasBom) Utf8Bom.CopyTo(result, 0);
            Array.Copy(content, start, result, hasBom ? Utf8Bom.Length : 0, content.Length - start);
            return result;
        }
    }
}
