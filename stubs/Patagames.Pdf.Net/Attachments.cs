// Stand-in for Patagames Pdfium.Net SDK: the document's embedded files (the Names/EmbeddedFiles
// name tree), read through the PDFsharp objects of the document.
using Patagames.Pdf.Net.BasicTypes;
using Patagames.Pdf.Net.Wrappers;

namespace Patagames.Pdf.Net
{
    public sealed class PdfAttachmentCollection : IEnumerable<PdfAttachment>
    {
        private readonly PdfDocument document;

        internal PdfAttachmentCollection(PdfDocument document) { this.document = document; }

        public int Count => Items().Count;

        public PdfAttachment this[int index] => Items()[index];

        private List<PdfAttachment> Items()
        {
            var list = new List<PdfAttachment>();
            var root = document.Root;
            var names = root.ContainsKey("Names") ? root["Names"].As<PdfTypeDictionary>() : null;
            var tree = names != null && names.ContainsKey("EmbeddedFiles") ? names["EmbeddedFiles"].As<PdfTypeDictionary>() : null;
            Walk(tree, list, 0);
            return list;
        }

        private static void Walk(PdfTypeDictionary? node, List<PdfAttachment> list, int depth)
        {
            if (node == null || depth > 32) return;
            if (node.ContainsKey("Names") && node["Names"].As<PdfTypeArray>() is { } pairs)
            {
                for (var i = 0; i + 1 < pairs.Count; i += 2)
                {
                    var spec = pairs[i + 1]?.As<PdfTypeDictionary>();
                    if (spec != null)
                        list.Add(new PdfAttachment(pairs[i]?.As<PdfTypeString>()?.UnicodeString, new PdfFileSpecification(spec)));
                }
            }
            if (node.ContainsKey("Kids") && node["Kids"].As<PdfTypeArray>() is { } kids)
                foreach (var kid in kids) Walk(kid?.As<PdfTypeDictionary>(), list, depth + 1);
        }

        public IEnumerator<PdfAttachment> GetEnumerator() => Items().GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class PdfAttachment
    {
        internal PdfAttachment(string? name, PdfFileSpecification specification)
        {
            Name = name;
            FileSpecification = specification;
        }

        /// <summary>The key of the file in the name tree (null when the tree holds none).</summary>
        public string? Name { get; }

        public PdfFileSpecification FileSpecification { get; }

        /// <summary>The embedded file's decoded bytes.</summary>
        public byte[] Content => FileSpecification.EmbeddedFile?.Stream.DecodedData ?? Array.Empty<byte>();
    }
}

namespace Patagames.Pdf.Net.Wrappers
{
    public sealed class PdfFileSpecification
    {
        internal PdfFileSpecification(PdfTypeDictionary dictionary) { Dictionary = dictionary; }

        public PdfTypeDictionary Dictionary { get; }

        /// <summary>The file name: UF, else F.</summary>
        public string FileName
            => Text("UF") is { Length: > 0 } uf ? uf : Text("F");

        private string Text(string key)
            => Dictionary.ContainsKey(key) ? Dictionary[key].As<PdfTypeString>()?.UnicodeString ?? string.Empty : string.Empty;

        public PdfEmbeddedFile? EmbeddedFile
        {
            get
            {
                var ef = Dictionary.ContainsKey("EF") ? Dictionary["EF"].As<PdfTypeDictionary>() : null;
                var stream = ef == null ? null
                    : (ef.ContainsKey("UF") ? ef["UF"].As<PdfTypeStream>() : null) ?? (ef.ContainsKey("F") ? ef["F"].As<PdfTypeStream>() : null);
                return stream == null ? null : new PdfEmbeddedFile(stream);
            }
        }
    }

    public sealed class PdfEmbeddedFile
    {
        internal PdfEmbeddedFile(PdfTypeStream stream) { Stream = stream; }

        internal PdfTypeStream Stream { get; }

        /// <summary>The MIME type from the stream's Subtype (e.g. text/xml).</summary>
        public string? FileType
        {
            get
            {
                var d = Stream.Dictionary;
                return d.ContainsKey("Subtype") ? d["Subtype"].As<PdfTypeName>()?.Value.Replace("#2F", "/").Replace("#2f", "/") : null;
            }
        }

        /// <summary>Size from the Params dictionary, else the decoded length.</summary>
        public int? FileSize
        {
            get
            {
                var d = Stream.Dictionary;
                var p = d.ContainsKey("Params") ? d["Params"].As<PdfTypeDictionary>() : null;
                var size = p != null && p.ContainsKey("Size") ? p["Size"].As<PdfTypeNumber>()?.IntValue : null;
                return size ?? Stream.DecodedData.Length;
            }
        }
    }
}
