// Stand-in for DevExpress.Pdf: the PDF/A-3b work shared by the converter and the processor –
// embedded files with AFRelationship, fonts embedded, sRGB output intent, XMP metadata with
// pdfaid part 3 / conformance B and, for an invoice, the Factur-X (fx:) extension schema.
using System.Globalization;
using DevExpress.Pdf.Localization;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;

namespace DevExpress.Pdf
{
    internal static class PdfA
    {
        internal sealed record InvoiceFacts(string DocumentType, string FileName, string Version, string ConformanceLevel);

        /// <summary>Invoice values of documents that carry an attached invoice.</summary>
        internal static readonly ConditionalWeakTable<PdfSharp.Pdf.PdfDocument, InvoiceFacts> Invoice = new();

        /// <summary>Documents made PDF/A-3b in this process: their XMP is written anew on save.</summary>
        private static readonly ConditionalWeakTable<PdfSharp.Pdf.PdfDocument, object> Converted = new();

        private static PdfDictionary Catalog(PdfSharp.Pdf.PdfDocument doc) => doc.Internals.Catalog;

        private static PdfItem? Resolve(PdfItem? item) => item is PdfReference r ? r.Value : item;

        // ---- embedded files -------------------------------------------------------------------

        internal static List<(string Name, PdfDictionary Specification)> EmbeddedFiles(PdfSharp.Pdf.PdfDocument doc)
        {
            var list = new List<(string, PdfDictionary)>();
            var names = Catalog(doc).Elements.GetDictionary("/Names");
            Walk(names?.Elements.GetDictionary("/EmbeddedFiles"), list, 0);
            return list;
        }

        private static void Walk(PdfDictionary? node, List<(string, PdfDictionary)> list, int depth)
        {
            if (node == null || depth > 32) return;
            if (Resolve(node.Elements["/Names"]) is PdfArray pairs)
                for (var i = 0; i + 1 < pairs.Elements.Count; i += 2)
                    if (Resolve(pairs.Elements[i + 1]) is PdfDictionary spec)
                        list.Add((pairs.Elements.GetString(i), spec));
            if (Resolve(node.Elements["/Kids"]) is PdfArray kids)
                foreach (var kid in kids.Elements)
                    Walk(Resolve(kid) as PdfDictionary, list, depth + 1);
        }

        private static void WriteTree(PdfSharp.Pdf.PdfDocument doc, List<(string Name, PdfDictionary Specification)> files)
        {
            var catalog = Catalog(doc);
            var names = catalog.Elements.GetDictionary("/Names");
            if (files.Count == 0)
            {
                names?.Elements.Remove("/EmbeddedFiles");
                return;
            }
            if (names == null)
            {
                names = new PdfDictionary(doc);
                catalog.Elements["/Names"] = names;
            }
            var array = new PdfArray(doc);
            foreach (var (name, spec) in files.OrderBy(f => f.Name, StringComparer.Ordinal))
            {
                array.Elements.Add(new PdfString(name));
                array.Elements.Add(spec.Reference ?? (PdfItem)spec);
            }
            var tree = new PdfDictionary(doc);
            tree.Elements["/Names"] = array;
            names.Elements["/EmbeddedFiles"] = tree;
        }

        internal static void RemoveEmbeddedFile(PdfSharp.Pdf.PdfDocument doc, PdfDictionary specification)
        {
            WriteTree(doc, EmbeddedFiles(doc).Where(f => !ReferenceEquals(f.Specification, specification)).ToList());
            if (Resolve(Catalog(doc).Elements["/AF"]) is PdfArray af)
            {
                foreach (var item in af.Elements.ToList())
                    if (ReferenceEquals(Resolve(item), specification)) af.Elements.Remove(item);
                if (af.Elements.Count == 0) Catalog(doc).Elements.Remove("/AF");
            }
        }

        internal static void AddEmbeddedFile(PdfSharp.Pdf.PdfDocument doc, string fileName, byte[] content, string mime,
            string description, string relationship)
        {
            var files = EmbeddedFiles(doc);
            foreach (var old in files.Where(f => string.Equals(f.Name, fileName, StringComparison.OrdinalIgnoreCase)).ToList())
                RemoveEmbeddedFile(doc, old.Specification);
            files = EmbeddedFiles(doc);

            var stream = new PdfDictionary(doc);
            stream.Elements["/Type"] = new PdfName("/EmbeddedFile");
            stream.Elements["/Subtype"] = new PdfName("/" + mime);
            var parameters = new PdfDictionary(doc);
            parameters.Elements["/Size"] = new PdfInteger(content.Length);
            parameters.Elements["/ModDate"] = new PdfString(PdfDate(DateTime.Now));
            stream.Elements["/Params"] = parameters;
            stream.CreateStream(content);
            doc.Internals.AddObject(stream);

            var ef = new PdfDictionary(doc);
            ef.Elements["/F"] = stream.Reference;
            ef.Elements["/UF"] = stream.Reference;
            var spec = new PdfDictionary(doc);
            spec.Elements["/Type"] = new PdfName("/Filespec");
            spec.Elements["/F"] = new PdfString(fileName);
            spec.Elements["/UF"] = new PdfString(fileName, PdfStringEncoding.Unicode);
            spec.Elements["/Desc"] = new PdfString(description);
            spec.Elements["/AFRelationship"] = new PdfName("/" + relationship);
            spec.Elements["/EF"] = ef;
            doc.Internals.AddObject(spec);

            files.Add((fileName, spec));
            WriteTree(doc, files);
            if (Resolve(Catalog(doc).Elements["/AF"]) is not PdfArray af)
            {
                af = new PdfArray(doc);
                Catalog(doc).Elements["/AF"] = af;
            }
            af.Elements.Add(spec.Reference!);
        }

        // ---- PDF/A-3b -------------------------------------------------------------------------

        /// <summary>Brings the document to PDF/A-3b; what cannot be mended is added to <paramref name="issues"/>.</summary>
        internal static void MakePdfA3b(PdfSharp.Pdf.PdfDocument doc, List<PdfConversionIssue> issues)
        {
            var catalog = Catalog(doc);
            if (doc.Version < 17) doc.SetRequiredVersion(17);

            if (catalog.Elements.GetDictionary("/Names") is { } names && names.Elements.ContainsKey("/JavaScript"))
            {
                names.Elements.Remove("/JavaScript");
                issues.Add(new PdfConversionIssue(PdfConversionIssueSeverity.Warning, PdfCoreLocalizer.GetString(PdfCoreStringId.JavaScriptRemoved)));
            }
            if (catalog.Elements.ContainsKey("/AA") || Resolve(catalog.Elements["/OpenAction"]) is PdfDictionary { } open
                && open.Elements.GetName("/S") == "/JavaScript")
            {
                catalog.Elements.Remove("/AA");
                if (Resolve(catalog.Elements["/OpenAction"]) is PdfDictionary o && o.Elements.GetName("/S") == "/JavaScript")
                    catalog.Elements.Remove("/OpenAction");
                issues.Add(new PdfConversionIssue(PdfConversionIssueSeverity.Warning, PdfCoreLocalizer.GetString(PdfCoreStringId.JavaScriptRemoved)));
            }

            EmbedFonts(doc, issues);

            foreach (var page in doc.Pages)
                if (Resolve(page.Elements["/Annots"]) is PdfArray annots)
                    foreach (var item in annots.Elements)
                        if (Resolve(item) is PdfDictionary annot && annot.Elements.GetName("/Subtype") != "/Popup")
                            annot.Elements["/F"] = new PdfInteger((annot.Elements.GetInteger("/F") | 4) & ~(1 | 2 | 32));

            if (Resolve(catalog.Elements["/OutputIntents"]) is not PdfArray { Elements.Count: > 0 })
            {
                var profile = new PdfDictionary(doc);
                profile.Elements["/N"] = new PdfInteger(3);
                profile.CreateStream(SrgbProfile.Bytes);
                doc.Internals.AddObject(profile);
                var intent = new PdfDictionary(doc);
                intent.Elements["/Type"] = new PdfName("/OutputIntent");
                intent.Elements["/S"] = new PdfName("/GTS_PDFA1");
                intent.Elements["/OutputConditionIdentifier"] = new PdfString("sRGB IEC61966-2.1");
                intent.Elements["/RegistryName"] = new PdfString("http://www.color.org");
                intent.Elements["/Info"] = new PdfString("sRGB IEC61966-2.1");
                intent.Elements["/DestOutputProfile"] = profile.Reference;
                var intents = new PdfArray(doc);
                intents.Elements.Add(intent);
                catalog.Elements["/OutputIntents"] = intents;
            }

            Converted.AddOrUpdate(doc, new object());
        }

        /// <summary>Saves the document. PDFsharp writes XMP of its own on every save; for a PDF/A document the
        /// PDF/A XMP (from the document information as saved) replaces it in an incremental update.</summary>
        internal static void Save(PdfSharp.Pdf.PdfDocument doc, Stream target)
        {
            if (!Converted.TryGetValue(doc, out _))
            {
                doc.Save(target, false);
                return;
            }
            var now = DateTime.Now;
            if (!doc.Info.Elements.ContainsKey("/CreationDate")) doc.Info.Elements["/CreationDate"] = new PdfString(PdfDate(now));
            doc.Info.Elements["/ModDate"] = new PdfString(PdfDate(now));
            var saved = new MemoryStream();
            doc.Save(saved, false);
            var bytes = saved.ToArray();
            var text = Encoding.Latin1.GetString(bytes);
            var startXref = text.LastIndexOf("startxref", StringComparison.Ordinal);
            var trailerAt = text.LastIndexOf("trailer", startXref, StringComparison.Ordinal);
            var metadata = (Catalog(doc).Elements["/Metadata"] as PdfReference)?.ObjectNumber ?? 0;
            if (startXref < 0 || trailerAt < 0 || metadata == 0)
                throw new InvalidOperationException("The saved document has no classic trailer to update.");
            var prev = text[(startXref + 9)..].Trim().Split('\n', '\r')[0].Trim();
            var trailer = text[(trailerAt + 7)..startXref].Trim();
            trailer = trailer[..trailer.LastIndexOf(">>", StringComparison.Ordinal)] + "/Prev " + prev + ">>";

            var xmp = Encoding.UTF8.GetBytes(Xmp(doc));
            var update = new MemoryStream();
            update.Write(bytes);
            void W(string s) => update.Write(Encoding.Latin1.GetBytes(s));
            W("\n");
            var offset = update.Length;
            W($"{metadata} 0 obj\n<</Type/Metadata/Subtype/XML/Length {xmp.Length}>>\nstream\n");
            update.Write(xmp);
            W("\nendstream\nendobj\n");
            var xref = update.Length;
            W($"xref\n{metadata} 1\n{offset:D10} 00000 n \ntrailer\n{trailer}\nstartxref\n{xref}\n%%EOF\n");
            update.Position = 0;
            update.CopyTo(target);
        }

        private static string Xmp(PdfSharp.Pdf.PdfDocument doc)
        {
            var info = doc.Info;
            var now = DateTime.Now;
            var producer = info.Elements.GetString("/Producer");

            string X(string s) => SecurityElement.Escape(s) ?? string.Empty;
            var created = XmpDate(info.Elements.GetString("/CreationDate"), now);
            var modified = XmpDate(info.Elements.GetString("/ModDate"), now);
            var xmp = new StringBuilder();
            xmp.Append("<?xpacket begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>\n<x:xmpmeta xmlns:x=\"adobe:ns:meta/\">\n")
               .Append(" <rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">\n")
               .Append("  <rdf:Description rdf:about=\"\" xmlns:pdfaid=\"http://www.aiim.org/pdfa/ns/id/\">\n")
               .Append("   <pdfaid:part>3</pdfaid:part>\n   <pdfaid:conformance>B</pdfaid:conformance>\n  </rdf:Description>\n")
               .Append("  <rdf:Description rdf:about=\"\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\">\n   <dc:format>application/pdf</dc:format>\n");
            if (info.Title.Length > 0) xmp.Append($"   <dc:title><rdf:Alt><rdf:li xml:lang=\"x-default\">{X(info.Title)}</rdf:li></rdf:Alt></dc:title>\n");
            if (info.Author.Length > 0) xmp.Append($"   <dc:creator><rdf:Seq><rdf:li>{X(info.Author)}</rdf:li></rdf:Seq></dc:creator>\n");
            if (info.Subject.Length > 0) xmp.Append($"   <dc:description><rdf:Alt><rdf:li xml:lang=\"x-default\">{X(info.Subject)}</rdf:li></rdf:Alt></dc:description>\n");
            xmp.Append("  </rdf:Description>\n  <rdf:Description rdf:about=\"\" xmlns:pdf=\"http://ns.adobe.com/pdf/1.3/\">\n")
               .Append($"   <pdf:Producer>{X(producer)}</pdf:Producer>\n");
            if (info.Keywords.Length > 0) xmp.Append($"   <pdf:Keywords>{X(info.Keywords)}</pdf:Keywords>\n");
            xmp.Append("  </rdf:Description>\n  <rdf:Description rdf:about=\"\" xmlns:xmp=\"http://ns.adobe.com/xap/1.0/\">\n");
            if (info.Creator.Length > 0) xmp.Append($"   <xmp:CreatorTool>{X(info.Creator)}</xmp:CreatorTool>\n");
            xmp.Append($"   <xmp:CreateDate>{created}</xmp:CreateDate>\n   <xmp:ModifyDate>{modified}</xmp:ModifyDate>\n")
               .Append($"   <xmp:MetadataDate>{modified}</xmp:MetadataDate>\n  </rdf:Description>\n");
            if (Invoice.TryGetValue(doc, out var fx))
            {
                xmp.Append("  <rdf:Description rdf:about=\"\" xmlns:fx=\"urn:factur-x:pdfa:CrossIndustryDocument:invoice:1p0#\">\n")
                   .Append($"   <fx:DocumentType>{fx.DocumentType}</fx:DocumentType>\n   <fx:DocumentFileName>{fx.FileName}</fx:DocumentFileName>\n")
                   .Append($"   <fx:Version>{fx.Version}</fx:Version>\n   <fx:ConformanceLevel>{fx.ConformanceLevel}</fx:ConformanceLevel>\n  </rdf:Description>\n")
                   .Append("  <rdf:Description rdf:about=\"\" xmlns:pdfaExtension=\"http://www.aiim.org/pdfa/ns/extension/\"")
                   .Append(" xmlns:pdfaSchema=\"http://www.aiim.org/pdfa/ns/schema#\" xmlns:pdfaProperty=\"http://www.aiim.org/pdfa/ns/property#\">\n")
                   .Append("   <pdfaExtension:schemas><rdf:Bag><rdf:li rdf:parseType=\"Resource\">\n")
                   .Append("    <pdfaSchema:schema>Factur-X PDFA Extension Schema</pdfaSchema:schema>\n")
                   .Append("    <pdfaSchema:namespaceURI>urn:factur-x:pdfa:CrossIndustryDocument:invoice:1p0#</pdfaSchema:namespaceURI>\n")
                   .Append("    <pdfaSchema:prefix>fx</pdfaSchema:prefix>\n    <pdfaSchema:property><rdf:Seq>\n");
                foreach (var (name, text) in new[]
                         {
                             ("DocumentFileName", "The name of the embedded XML document"),
                             ("DocumentType", "The type of the hybrid document in capital letters, e.g. INVOICE or ORDER"),
                             ("Version", "The actual version of the standard applying to the embedded XML document"),
                             ("ConformanceLevel", "The conformance level of the embedded XML document"),
                         })
                    xmp.Append("     <rdf:li rdf:parseType=\"Resource\">")
                       .Append($"<pdfaProperty:name>{name}</pdfaProperty:name><pdfaProperty:valueType>Text</pdfaProperty:valueType>")
                       .Append($"<pdfaProperty:category>external</pdfaProperty:category><pdfaProperty:description>{text}</pdfaProperty:description></rdf:li>\n");
                xmp.Append("    </rdf:Seq></pdfaSchema:property>\n   </rdf:li></rdf:Bag></pdfaExtension:schemas>\n  </rdf:Description>\n");
            }
            xmp.Append(" </rdf:RDF>\n</x:xmpmeta>\n<?xpacket end=\"w\"?>");
            return xmp.ToString();
        }

        internal static string PdfDate(DateTime t)
        {
            var offset = TimeZoneInfo.Local.GetUtcOffset(t);
            var sign = offset < TimeSpan.Zero ? "-" : "+";
            return $"D:{t:yyyyMMddHHmmss}{sign}{Math.Abs(offset.Hours):00}'{Math.Abs(offset.Minutes):00}'";
        }

        // D:YYYYMMDDHHmmSS+HH'mm' → YYYY-MM-DDTHH:mm:SS+HH:mm
        private static string XmpDate(string pdfDate, DateTime fallback)
        {
            var s = pdfDate.StartsWith("D:") ? pdfDate[2..] : pdfDate;
            if (s.Length < 14 || !s[..14].All(char.IsDigit))
                return fallback.ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture);
            var zone = s.Length > 14 ? s[14..].Replace("'", "") : "";
            zone = zone.StartsWith('Z') ? "Z" : zone.Length >= 5 ? zone[..3] + ":" + zone[3..5] : "";
            return $"{s[..4]}-{s[4..6]}-{s[6..8]}T{s[8..10]}:{s[10..12]}:{s[12..14]}{zone}";
        }

        // ---- fonts ----------------------------------------------------------------------------

        private static void EmbedFonts(PdfSharp.Pdf.PdfDocument doc, List<PdfConversionIssue> issues)
        {
            foreach (var obj in doc.Internals.GetAllObjects())
            {
                if (obj is not PdfDictionary font || font.Stream != null || font.Elements.GetName("/Type") != "/Font") continue;
                var subtype = font.Elements.GetName("/Subtype");
                if (subtype == "/Type3" || subtype == "/Type0" && DescendantEmbedded(font)) continue;
                var descriptor = Resolve(font.Elements["/FontDescriptor"]) as PdfDictionary;
                if (descriptor != null && (descriptor.Elements.ContainsKey("/FontFile") || descriptor.Elements.ContainsKey("/FontFile2")
                                           || descriptor.Elements.ContainsKey("/FontFile3"))) continue;
                var baseFont = font.Elements.GetName("/BaseFont").TrimStart('/');
                var substitute = subtype is "/Type1" or "/TrueType" or "/MMType1" ? SubstituteFonts.Find(baseFont) : null;
                if (substitute == null)
                {
                    issues.Add(new PdfConversionIssue(PdfConversionIssueSeverity.Error, PdfCoreLocalizer.GetString(PdfCoreStringId.FontNotSubstitutable)));
                    continue;
                }
                Embed(doc, font, descriptor, substitute);
                issues.Add(new PdfConversionIssue(PdfConversionIssueSeverity.Warning,
                    string.Format(PdfCoreLocalizer.GetString(PdfCoreStringId.FontSubstituted), baseFont, substitute.Name)));
            }
        }

        private static bool DescendantEmbedded(PdfDictionary type0)
        {
            var descendant = Resolve(type0.Elements["/DescendantFonts"]) is PdfArray a && a.Elements.Count > 0 ? Resolve(a.Elements[0]) as PdfDictionary : null;
            var d = descendant == null ? null : Resolve(descendant.Elements["/FontDescriptor"]) as PdfDictionary;
            return d != null && (d.Elements.ContainsKey("/FontFile2") || d.Elements.ContainsKey("/FontFile3") || d.Elements.ContainsKey("/FontFile"));
        }

        private static void Embed(PdfSharp.Pdf.PdfDocument doc, PdfDictionary font, PdfDictionary? descriptor, SubstituteFonts.Font substitute)
        {
            var m = substitute.Metrics;
            var program = new PdfDictionary(doc);
            program.Elements["/Length1"] = new PdfInteger(m.Program.Length);
            program.CreateStream(m.Program);
            program.Stream!.Zip();
            program.Elements["/Filter"] = new PdfName("/FlateDecode");
            doc.Internals.AddObject(program);

            if (descriptor == null)
            {
                descriptor = new PdfDictionary(doc);
                doc.Internals.AddObject(descriptor);
                font.Elements["/FontDescriptor"] = descriptor.Reference;
            }
            descriptor.Elements["/Type"] = new PdfName("/FontDescriptor");
            descriptor.Elements["/FontName"] = new PdfName("/" + substitute.Name);
            descriptor.Elements["/Flags"] = new PdfInteger(32 | (substitute.Italic ? 64 : 0));
            var bbox = new PdfArray(doc);
            foreach (var v in new[] { m.XMin, m.YMin, m.XMax, m.YMax }) bbox.Elements.Add(new PdfInteger(m.Scale(v)));
            descriptor.Elements["/FontBBox"] = bbox;
            descriptor.Elements["/ItalicAngle"] = new PdfInteger(substitute.Italic ? -11 : 0);
            descriptor.Elements["/Ascent"] = new PdfInteger(m.Scale(m.Ascent));
            descriptor.Elements["/Descent"] = new PdfInteger(m.Scale(m.Descent));
            descriptor.Elements["/CapHeight"] = new PdfInteger(m.Scale(m.Ascent));
            descriptor.Elements["/StemV"] = new PdfInteger(substitute.Bold ? 120 : 80);
            descriptor.Elements["/FontFile2"] = program.Reference;

            font.Elements["/Subtype"] = new PdfName("/TrueType");
            font.Elements["/BaseFont"] = new PdfName("/" + substitute.Name);
            if (!font.Elements.ContainsKey("/Encoding")) font.Elements["/Encoding"] = new PdfName("/WinAnsiEncoding");
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var ansi = Encoding.GetEncoding(1252);
            var widths = new PdfArray(doc);
            for (var code = 32; code <= 255; code++)
                widths.Elements.Add(new PdfInteger(m.Width(ansi.GetString(new[] { (byte)code })[0])));
            font.Elements["/FirstChar"] = new PdfInteger(32);
            font.Elements["/LastChar"] = new PdfInteger(255);
            font.Elements["/Widths"] = widths;
        }
    }

    /// <summary>TrueType fonts of the machine that stand in for fonts a PDF names but does not embed.</summary>
    internal static class SubstituteFonts
    {
        internal sealed record Font(string Name, bool Bold, bool Italic, TrueTypeMetrics Metrics);

        private static readonly Dictionary<string, Font?> Cache = new();

        internal static Font? Find(string baseFont)
        {
            var name = baseFont.Contains('+') ? baseFont[(baseFont.IndexOf('+') + 1)..] : baseFont;
            var lower = name.ToLowerInvariant();
            var bold = lower.Contains("bold") || lower.Contains("black") || lower.Contains("heavy");
            var italic = lower.Contains("italic") || lower.Contains("oblique");
            var family = lower.Contains("courier") || lower.Contains("mono") ? "Mono"
                : lower.Contains("times") || lower.Contains("serif") && !lower.Contains("sans") || lower.Contains("georgia") ? "Serif" : "Sans";
            var key = family + bold + italic;
            lock (Cache)
            {
                if (Cache.TryGetValue(key, out var known)) return known;
                var style = (bold, italic) switch
                {
                    (true, true) => family == "Serif" ? "-BoldItalic" : "-BoldOblique",
                    (true, false) => "-Bold",
                    (false, true) => family == "Serif" ? "-Italic" : "-Oblique",
                    _ => "",
                };
                // Liberation fonts first: their widths are those of Helvetica, Times and Courier.
                var liberation = (bold, italic) switch { (true, true) => "-BoldItalic", (true, false) => "-Bold", (false, true) => "-Italic", _ => "" };
                var candidates = new List<(string Path, string Name)>();
                foreach (var folder in new[] { "liberation2", "liberation" })
                    candidates.Add(($"/usr/share/fonts/truetype/{folder}/Liberation{family}{(liberation.Length == 0 ? "-Regular" : liberation)}.ttf",
                        $"Liberation{family}{liberation}"));
                candidates.Add(($"/usr/share/fonts/truetype/dejavu/DejaVu{family}{style}.ttf", $"DejaVu{family}{style}"));
                candidates.Add(($"/usr/share/fonts/truetype/dejavu/DejaVu{family}.ttf", $"DejaVu{family}"));
                var windows = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                if (windows.Length > 0)
                {
                    var file = family switch { "Mono" => "cour", "Serif" => "times", _ => "arial" };
                    var suffix = (bold, italic) switch { (true, true) => family == "Sans" ? "bi" : "bi", (true, false) => "bd", (false, true) => "i", _ => "" };
                    candidates.Add((Path.Combine(windows, file + suffix + ".ttf"), file + suffix));
                    candidates.Add((Path.Combine(windows, file + ".ttf"), file));
                }
                Font? found = null;
                foreach (var (path, fontName) in candidates)
                    if (File.Exists(path) && TrueTypeMetrics.Read(path) is { } metrics)
                    {
                        found = new Font(fontName, bold, italic, metrics);
                        break;
                    }
                return Cache[key] = found;
            }
        }
    }
}
