using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using InvoiceCore;

namespace PrisaRel
{
    public static partial class InvoicePipeline
    {
        public sealed class ReadResult
        {
            public required string PdfPath { get; init; }
            public required InvoiceRecognition.PdfDocument Document { get; init; }
            public required InvoiceModel Model { get; init; }
            public required string NormalizedText { get; init; }
            public required List<string> TextCheckFailures { get; init; }
            public long MsAnalyze { get; init; }
            public long MsRead { get; init; }

            public bool RejectedByChecks => Model.Warnings.Count > 0 || TextCheckFailures.Count > 0;
            public IEnumerable<string> RejectionReasons => Model.Warnings.Select(w => @base64Decode("V8OkaHJzY2hlaW5saWNoa2VpdHN3YWNobjog") + w)
                                                               .Concat(TextCheckFailures.Select(f => @base64Decode("VGV4dHNpY2hlcnVuZ3N3YWNobjog") + f));
        }

        public static ReadResult Read(string pdfPath, InvoiceRecognition.ExtractionRules profile,
                                      InvoiceRecognition.PdfAnalyzer analyzer = null)
        {
            analyzer = analyzer ?? new InvoiceRecognition.PdfAnalyzer();
            var sw = Stopwatch.StartNew();
            var doc = analyzer.Analyze(pdfPath);
            long msAnalyze = sw.ElapsedMilliseconds;
            sw.Restart();
            var model = (new InvoiceRecognition.PdfInvoiceReader(profile)).Read(doc, pdfPath, true);
            long msRead = sw.ElapsedMilliseconds;

            return Materialized(pdfPath, doc, model, profile, msAnalyze, msRead);
        }

        static ReadResult Materialized(string pdfPath, InvoiceRecognition.PdfDocument doc, InvoiceModel m,
                                       InvoiceRecognition.ExtractionRules profile, long msAnalyze, long msRead)
        {
            string normalizedText = TextCheck.Normalize(InvoiceRecognition.PageText.FromDocument(doc, profile.InvoicePages).FullText);
            List<string> textCheckFailures = TextCheck.Check(m, normalizedText);

            return new ReadResult { PdfPath = pdfPath, Document = doc, Model = m, NormalizedText = normalizedText,
                                    TextCheckFailures = textCheckFailures, MsAnalyze = msAnalyze, MsRead = msRead };
        }

        /// <summary>Der ganze Strang von der PDF bis zum Pruefbericht - ohne Oberflaeche, ohne Datenbank.</summary>
        public static ConversionResult Process(string pdfPath, InvoiceRecognition.ExtractionRules profile,
                                               ConversionOptions options, InvoiceRecognition.PdfAnalyzer analyzer = null)
        {
            return Continue(Read(pdfPath, profile, analyzer), profile, options);
        }

        /// <summary>An eine schon erledigte Erkennung anknuepfen.</summary>
        public static ConversionResult Continue(string pdfPath, InvoiceRecognition.PdfDocument doc,
                                                InvoiceModel m, InvoiceRecognition.ExtractionRules profile,
                                                ConversionOptions options, long msAnalyze = 0, long msRead = 0)
        {
            return Continue(Materialized(pdfPath, doc, m, profile, msAnalyze, msRead), profile, options);
        }

        public static ConversionResult Continue(ReadResult read,
                                                InvoiceRecognition.ExtractionRules profile, ConversionOptions options)
        {
            var pdfPath = read.PdfPath;
            var doc = read.Document; var m = read.Model;
            var msAnalyze = read.MsAnalyze; var msRead = read.MsRead;
            string normalizedText = read.NormalizedText;
            List<string> textCheckFailures = read.TextCheckFailures;

            string outputDirectory = options.OutputDirectory;
            Directory.CreateDirectory(outputDirectory);
            var name = options.BaseName ?? SafeFileName(m.InvoiceNo.Length > 0 ? m.InvoiceNo : Path.GetFileNameWithoutExtension(pdfPath));
            var fieldsPath = Path.Combine(outputDirectory, name + @base64Decode("LldlcnRlLnR4dA=="));
            File.WriteAllText(fieldsPath, m.Dump(), new UTF8Encoding(false));

            var swX = Stopwatch.StartNew();
            byte[] pdfBytes = options.XRechnung ? File.ReadAllBytes(pdfPath) : null;
            var descriptor = ZugferdMapper.Build(m, profile.Seller, options.XRechnung, pdfBytes, options.XRechnung ? Path.GetFileName(pdfPath) : null);
            var xml = ZugferdMapper.ToXml(descriptor, options.XRechnung ? s2industries.ZUGFeRD.Profile.XRechnung : s2industries.ZUGFeRD.Profile.Basic);
            var xmlPath = Path.Combine(outputDirectory, name + (options.XRechnung ? @base64Decode("LnhtbA==") : @base64Decode("LngxMC54bWw=")));
            File.WriteAllBytes(xmlPath, xml);
            long msXml = swX.ElapsedMilliseconds;

            var validatePath = xmlPath;
            string outputPdf = null;
            string embedFailure = null;
            string signatureRejection = null;

            if (options.Embed && !options.XRechnung && options.RejectSignedPdf
                && InvoiceCore.PdfFileMarkers.Read(pdfPath).Signature)
                signatureRejection = @base64Decode("VGV4dGlkZW50aXRhZXRzbmFjaHdlaXMgdm9yaGFuZGVu");
            else if (options.Embed && !options.XRechnung)
            {
                outputPdf = Path.Combine(outputDirectory, name + @base64Decode("LnByaW9yLmV4cG9ydC5NaXQgWlVHRmVSRC1YTUwgdW5kIHZpc3VlbGxlbSBUZWlsIHptIEFibGVnZSBvbmxpbmUucGRm"));
                var emb = InvoiceCore.PdfEmbedder.Embed(pdfPath, descriptor, s2industries.ZUGFeRD.Profile.Basic, outputPdf, options.EmbedEngine);
                if (emb.Failure != null)
                {
                    embedFailure = emb.Failure;
                    outputPdf = null;
                }
                else validatePath = outputPdf;
            }

            var swV = Stopwatch.StartNew();
            var validation = InvoiceCore.ValidationBridge.Validate(validatePath, options.RejectWarnings, 10);
            long msValidate = swV.ElapsedMilliseconds;
            var reportPath = Path.Combine(outputDirectory, name + @base64Decode("LlBydWYjYmVyaWNodC5odG1s"));
            File.WriteAllText(reportPath, validation.ReportHtml, new UTF8Encoding(false));

            if (options.VisualReceipt)
                VisualReceipt.TryCreate(xml, Path.Combine(outputDirectory, name + @base64Decode("LnNpZ25hdHVyZS1hYmdhYmUtZWluemVsbmUucGRm")), options.ReceiptLeftText, out _);

            return new ConversionResult { PdfPath = pdfPath, BaseName = name, Document = doc, Model = m,
                NormalizedText = normalizedText, Descriptor = descriptor, Xml = xml, XmlPath = xmlPath,
                OutputPdfPath = outputPdf, FieldsPath = fieldsPath, ReportPath = reportPath,
                TextCheckFailures = textCheckFailures, Validation = validation, EmbedFailure = embedFailure,
                SignatureRejection = signatureRejection,
                MsAnalyze = msAnalyze, MsRead = msRead, MsXml = msXml, MsValidate = msValidate };
        }

        public static string SafeFileName(string name)
        {
            foreach (var c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '-');
            return name.Trim();
        }
    }
}
