// Stand-in for s2industries.ZUGFeRD.PDF.InvoicePdfProcessor (ZUGFeRD-csharp PDF part): embeds the invoice
// XML into a PDF as a PDF/A-3 associated file (factur-x.xml / xrechnung.xml / ZUGFeRD-invoice.xml with
// /AF and /AFRelationship, XMP with the PDF/A and Factur-X extension schema) on PDFsharp, and reads the
// embedded invoice back with PdfPig.
using System.Globalization;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;

namespace s2industries.ZUGFeRD.PDF;

public static class InvoicePdfProcessor
{
    /// <summary>Names under which ZUGFeRD 1/2, Factur-X and XRechnung store the invoice in a PDF.</summary>
    private static readonly string[] InvoiceFileNames =
        { "factur-x.xml", "zugferd-invoice.xml", "ZUGFeRD-invoice.xml", "xrechnung.xml" };

    public static void SaveToPdf(string targetPath, ZUGFeRDVersion version, Profile profile,
        ZUGFeRDFormats format, string sourcePdfPath, InvoiceDescriptor descriptor)
    {
        using var xml = new MemoryStream();
        descriptor.Save(xml, version, profile, format);
        byte[] xmlBytes = xml.ToArray();

        string fileName = version == ZUGFeRDVersion.Version1 ? "ZUGFeRD-invoice.xml"
            : profile == Profile.XRechnung || profile == Profile.XRechnung1 ? "xrechnung.xml"
            : version == ZUGFeRDVersion.Version20 ? "zugferd-invoice.xml" : "factur-x.xml";
        // Minimum and BasicWL carry no full invoice: the XML is data beside the PDF, otherwise an alternative.
        string relationship = profile is Profile.Minimum or Profile.BasicWL ? "/Data" : "/Alternative";

        using var document = PdfReader.Open(sourcePdfPath, PdfDocumentOpenMode.Modify);
        var catalog = document.Internals.Catalog;

        var fileStream = new PdfDictionary(document);
        fileStream.Elements.SetName("/Type", "/EmbeddedFile");
        fileStream.Elements.SetName("/Subtype", "/text/xml");
        var parameters = new PdfDictionary(document);
        parameters.Elements.SetInteger("/Size", xmlBytes.Length);
        parameters.Elements.SetString("/ModDate", "D:" + DateTime.UtcNow.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + "Z");
        fileStream.Elements["/Params"] = parameters;
        fileStream.CreateStream(xmlBytes);
        document.Internals.AddObject(fileStream);

        var fileSpec = new PdfDictionary(document);
        fileSpec.Elements.SetName("/Type", "/Filespec");
        fileSpec.Elements.SetString("/F", fileName);
        fileSpec.Elements.SetString("/UF", fileName);
        fileSpec.Elements.SetString("/Desc", "Invoice data in " + (profile == Profile.XRechnung ? "XRechnung" : "ZUGFeRD/Factur-X") + " format");
        fileSpec.Elements.SetName("/AFRelationship", relationship);
        var ef = new PdfDictionary(document);
        ef.Elements.SetReference("/F", fileStream);
        ef.Elements.SetReference("/UF", fileStream);
        fileSpec.Elements["/EF"] = ef;
        document.Internals.AddObject(fileSpec);

        // Names → EmbeddedFiles name tree with the single invoice entry (other attachments are kept).
        var names = catalog.Elements.GetDictionary("/Names");
        if (names == null)
        {
            names = new PdfDictionary(document);
            catalog.Elements["/Names"] = names;
        }
        var embedded = names.Elements.GetDictionary("/EmbeddedFiles");
        if (embedded == null)
        {
            embedded = new PdfDictionary(document);
            names.Elements["/EmbeddedFiles"] = embedded;
        }
        var nameArray = embedded.Elements.GetArray("/Names");
        if (nameArray == null)
        {
            nameArray = new PdfArray(document);
            embedded.Elements["/Names"] = nameArray;
        }
        nameArray.Elements.Add(new PdfString(fileName));
        nameArray.Elements.Add(fileSpec.Reference!);

        var af = catalog.Elements.GetArray("/AF");
        if (af == null)
        {
            af = new PdfArray(document);
            catalog.Elements["/AF"] = af;
        }
        af.Elements.Add(fileSpec.Reference!);

        AddOutputIntent(document, catalog);
        if (document.Version < 17) document.Version = 17;
        document.Info.ModificationDate = DateTime.Now;
        var saved = new MemoryStream();
        document.Save(saved, false);
        // PDFsharp writes an XMP packet of its own on save; the PDF/A-3 packet replaces that object
        // in an incremental update.
        int metadataObject = (catalog.Elements["/Metadata"] as PdfReference)?.ObjectNumber ?? 0;
        File.WriteAllBytes(targetPath, ReplaceObject(saved.ToArray(), metadataObject,
            "<</Type/Metadata/Subtype/XML", Encoding.UTF8.GetBytes(Xmp(document, fileName, version, profile))));
    }

    /// <summary>Appends a new version of object <paramref name="number"/> (a stream) with its xref section and trailer.</summary>
    private static byte[] ReplaceObject(byte[] pdf, int number, string dictionaryStart, byte[] content)
    {
        string text = Encoding.Latin1.GetString(pdf);
        int startxref = text.LastIndexOf("startxref", StringComparison.Ordinal);
        int trailerAt = startxref < 0 ? -1 : text.LastIndexOf("trailer", startxref, StringComparison.Ordinal);
        if (number == 0 || trailerAt < 0)
            throw new InvalidOperationException("The PDF has no metadata object or no classic trailer to update.");
        string previous = text[(startxref + 9)..].Trim().Split('\r', '\n')[0].Trim();
        string trailer = text[(trailerAt + 7)..startxref].Trim();
        trailer = trailer[..trailer.LastIndexOf(">>", StringComparison.Ordinal)] + "/Prev " + previous + ">>";

        using var output = new MemoryStream();
        void Write(string s) => output.Write(Encoding.Latin1.GetBytes(s));
        output.Write(pdf);
        Write("\n");
        long offset = output.Length;
        Write($"{number} 0 obj\n{dictionaryStart}/Length {content.Length}>>\nstream\n");
        output.Write(content);
        Write("\nendstream\nendobj\n");
        long xref = output.Length;
        Write($"xref\n{number} 1\n{offset:D10} 00000 n \ntrailer\n{trailer}\nstartxref\n{xref}\n%%EOF\n");
        return output.ToArray();
    }

    /// <summary>sRGB output intent (PDF/A), with the ICC profile PDFsharp carries; kept when one exists.</summary>
    private static void AddOutputIntent(PdfDocument document, PdfDictionary catalog)
    {
        if (catalog.Elements.GetArray("/OutputIntents") is { Elements.Count: > 0 }) return;
        using var icc = typeof(PdfDocument).Assembly.GetManifestResourceStream("PdfSharp.Resources.sRGB2014.icc");
        if (icc == null) return;
        using var buffer = new MemoryStream();
        icc.CopyTo(buffer);
        var profile = new PdfDictionary(document);
        profile.Elements.SetInteger("/N", 3);
        profile.CreateStream(buffer.ToArray());
        document.Internals.AddObject(profile);
        var intent = new PdfDictionary(document);
        intent.Elements.SetName("/Type", "/OutputIntent");
        intent.Elements.SetName("/S", "/GTS_PDFA1");
        intent.Elements.SetString("/OutputConditionIdentifier", "sRGB IEC61966-2.1");
        intent.Elements.SetString("/Info", "sRGB IEC61966-2.1");
        intent.Elements.SetReference("/DestOutputProfile", profile);
        var intents = new PdfArray(document);
        intents.Elements.Add(intent);
        catalog.Elements["/OutputIntents"] = intents;
    }

    /// <summary>XMP packet: PDF/A-3B identification, document info and the Factur-X extension schema.</summary>
    private static string Xmp(PdfDocument document, string fileName, ZUGFeRDVersion version, Profile profile)
    {
        static string Esc(string? s) => System.Security.SecurityElement.Escape(s ?? string.Empty);
        // Dates as in the document information written on save, so that Info and XMP agree.
        static string XmpDate(DateTime date) => date.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);
        var info = document.Info;
        string conformance = profile switch
        {
            Profile.Minimum => "MINIMUM", Profile.BasicWL => "BASIC WL", Profile.Basic => "BASIC",
            Profile.Extended => "EXTENDED", Profile.XRechnung or Profile.XRechnung1 => "XRECHNUNG", _ => "EN 16931",
        };
        string prefix = version == ZUGFeRDVersion.Version1 ? "zf" : "fx";
        string ns = version == ZUGFeRDVersion.Version1
            ? "urn:ferd:pdfa:CrossIndustryDocument:invoice:1p0#"
            : "urn:factur-x:pdfa:CrossIndustryDocument:invoice:1p0#";
        string docVersion = version switch { ZUGFeRDVersion.Version1 => "1.0", ZUGFeRDVersion.Version20 => "2p0", _ => "1.0" };
        string schemaName = version == ZUGFeRDVersion.Version1 ? "ZUGFeRD PDFA Extension Schema" : "Factur-X PDFA Extension Schema";
        return $"""
<?xpacket begin="﻿" id="W5M0MpCehiHzreSzNTczkc9d"?>
<x:xmpmeta xmlns:x="adobe:ns:meta/">
 <rdf:RDF xmlns:rdf="http://www.w3.org/1999/02/22-rdf-syntax-ns#">
  <rdf:Description rdf:about="" xmlns:pdfaid="http://www.aiim.org/pdfa/ns/id/">
   <pdfaid:part>3</pdfaid:part>
   <pdfaid:conformance>B</pdfaid:conformance>
  </rdf:Description>
  <rdf:Description rdf:about="" xmlns:dc="http://purl.org/dc/elements/1.1/">
   <dc:format>application/pdf</dc:format>
   <dc:title><rdf:Alt><rdf:li xml:lang="x-default">{Esc(info.Title)}</rdf:li></rdf:Alt></dc:title>
   <dc:creator><rdf:Seq><rdf:li>{Esc(info.Author)}</rdf:li></rdf:Seq></dc:creator>
  </rdf:Description>
  <rdf:Description rdf:about="" xmlns:pdf="http://ns.adobe.com/pdf/1.3/">
   <pdf:Producer>{Esc(info.Producer)}</pdf:Producer>
  </rdf:Description>
  <rdf:Description rdf:about="" xmlns:xmp="http://ns.adobe.com/xap/1.0/">
   <xmp:CreatorTool>{Esc(info.Creator)}</xmp:CreatorTool>
   <xmp:CreateDate>{XmpDate(info.CreationDate)}</xmp:CreateDate>
   <xmp:ModifyDate>{XmpDate(info.ModificationDate)}</xmp:ModifyDate>
   <xmp:MetadataDate>{XmpDate(info.ModificationDate)}</xmp:MetadataDate>
  </rdf:Description>
  <rdf:Description rdf:about="" xmlns:{prefix}="{ns}">
   <{prefix}:DocumentType>INVOICE</{prefix}:DocumentType>
   <{prefix}:DocumentFileName>{fileName}</{prefix}:DocumentFileName>
   <{prefix}:Version>{docVersion}</{prefix}:Version>
   <{prefix}:ConformanceLevel>{conformance}</{prefix}:ConformanceLevel>
  </rdf:Description>
  <rdf:Description rdf:about="" xmlns:pdfaExtension="http://www.aiim.org/pdfa/ns/extension/" xmlns:pdfaSchema="http://www.aiim.org/pdfa/ns/schema#" xmlns:pdfaProperty="http://www.aiim.org/pdfa/ns/property#">
   <pdfaExtension:schemas>
    <rdf:Bag>
     <rdf:li rdf:parseType="Resource">
      <pdfaSchema:schema>{schemaName}</pdfaSchema:schema>
      <pdfaSchema:namespaceURI>{ns}</pdfaSchema:namespaceURI>
      <pdfaSchema:prefix>{prefix}</pdfaSchema:prefix>
      <pdfaSchema:property>
       <rdf:Seq>
        <rdf:li rdf:parseType="Resource"><pdfaProperty:name>DocumentFileName</pdfaProperty:name><pdfaProperty:valueType>Text</pdfaProperty:valueType><pdfaProperty:category>external</pdfaProperty:category><pdfaProperty:description>name of the embedded XML invoice file</pdfaProperty:description></rdf:li>
        <rdf:li rdf:parseType="Resource"><pdfaProperty:name>DocumentType</pdfaProperty:name><pdfaProperty:valueType>Text</pdfaProperty:valueType><pdfaProperty:category>external</pdfaProperty:category><pdfaProperty:description>INVOICE</pdfaProperty:description></rdf:li>
        <rdf:li rdf:parseType="Resource"><pdfaProperty:name>Version</pdfaProperty:name><pdfaProperty:valueType>Text</pdfaProperty:valueType><pdfaProperty:category>external</pdfaProperty:category><pdfaProperty:description>The actual version of the XML schema</pdfaProperty:description></rdf:li>
        <rdf:li rdf:parseType="Resource"><pdfaProperty:name>ConformanceLevel</pdfaProperty:name><pdfaProperty:valueType>Text</pdfaProperty:valueType><pdfaProperty:category>external</pdfaProperty:category><pdfaProperty:description>The conformance level of the embedded XML data</pdfaProperty:description></rdf:li>
       </rdf:Seq>
      </pdfaSchema:property>
     </rdf:li>
    </rdf:Bag>
   </pdfaExtension:schemas>
  </rdf:Description>
 </rdf:RDF>
</x:xmpmeta>
<?xpacket end="w"?>
""";
    }

    /// <summary>Reads the invoice XML embedded in a PDF (ZUGFeRD 1/2, Factur-X, XRechnung).</summary>
    public static InvoiceDescriptor LoadFromPdf(string pdfPath)
    {
        using var pdf = UglyToad.PdfPig.PdfDocument.Open(pdfPath);
        if (!pdf.Advanced.TryGetEmbeddedFiles(out var files) || files.Count == 0)
            throw new InvalidDataException($"'{Path.GetFileName(pdfPath)}' contains no embedded files.");
        var invoice = files.FirstOrDefault(f => InvoiceFileNames.Contains(f.Name, StringComparer.OrdinalIgnoreCase))
                      ?? files.FirstOrDefault(f => f.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                      ?? throw new InvalidDataException($"'{Path.GetFileName(pdfPath)}' contains no invoice XML.");
        using var ms = new MemoryStream(invoice.Bytes.ToArray());
        return InvoiceDescriptor.Load(ms);
    }
}
