/*
 * Loads one electronic invoice from raw XML bytes and serves its contents as display strings,
 * printable line items, tax summaries and attachments for a single shared reader object.
 * TrySetCurrentInvoice must run first. It keeps the bytes, parses them into the library's
 * InvoiceDescriptor and into a CustomInvoiceDescriptor, and sets the successfullyRead flag that
 * most getters check before touching either descriptor. GetPropertyValue and
 * GetLineItemPropertyValue turn an InvoiceProperties value into text through two large switches,
 * while GetDescription and GetFullDescription supply the matching localized labels. Format, format
 * version and profile are decided again from the raw bytes on every request, not taken from the
 * parsed descriptor alone.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.XPath;
using s2industries.ZUGFeRD;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Linq;
using System.Text;

namespace MelroLia
{
  /// <summary>
  /// Stellt die Properties, welche angezeigt bzw. in einer Liste verfügbar sein sollen bequem in einer Klasse zur Verfügung.
  /// </summary>
  public partial class InvoicePropertyReader
  {
    /// <summary>
    /// Holds the custom parse result of the current file; TrySetCurrentInvoice replaces it with a
    /// fresh object on every call, before the library parse runs.
    /// </summary>
    private CustomInvoiceDescriptor customInvoiceDescriptor;
    /// <summary>
    /// Holds the library's parse result. It is only reassigned after the custom read succeeds, so
    /// the public getters decide validity by successfullyRead and not by whether this is null.
    /// </summary>
    private InvoiceDescriptor invoiceDescriptor;
    /// <summary>
    /// Keeps the raw bytes of the current file so that the guideline ID, the syntax and the library
    /// version can be read again from the original XML on demand.
    /// </summary>
    private byte[] xmlFileContent;
    // Gibt an ob es sich um ein cII / CrossIndustryInvoice handelt.
    private bool isCII;
    // Gibt an ob das XML sich lesen läßt. 
    private bool successfullyRead = false;

    /// <summary>
    /// Aktuelles Validierungsergebnis, falls eine Validierung erfolgt ist.
    /// Wird durch TrySetCurrentInvoice() zurückgesetzt.
    /// </summary>
    private ValidationResult currentValidation = null;

    /// <summary>
    /// The constructor is private, so Instance is the only object of this class, and all callers
    /// share its per-file state.
    /// </summary>
    private InvoicePropertyReader()
    {
    }

    /// <summary>
    /// Das statische Objekt zugriff auf alle Eigenschaften der gelesenen XML Datei bietet.
    /// </summary>
    public static readonly InvoicePropertyReader Instance = new InvoicePropertyReader();

    /// <summary>
    /// Objekt für die Synchronisierung von Threads
    /// </summary>
    public static readonly object SyncRoot = new object();

    /// <summary>
    /// Ordnet den von der Bibliothek unterstützten InvoiceTypes ihren UNTDID Code zu.
    /// </summary>
    private static readonly Dictionary<InvoiceType, int> invoiceTypesUNTDIDDict = GetInvoiceTypesUNTDIDs();

    /// <summary>
    /// Ordnet bekannten IDs aus GuidelineSpecifiedDocumentContextParameter den anzuzeigenden Profilnamen zu.
    /// </summary>
    private static readonly Dictionary<string, string> invoiceProfilesForUriCheck = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
      { DKDescriptions.AD130_Zwischenrechnung, DKDescriptions.AD1_Invoice },
      { DKDescriptions.AD325_Proformarechnung, DKDescriptions.AD1_Invoice },
      { DKDescriptions.AD296_Rechnungsberichtigung, DKDescriptions.AD261_Gutschrift },
      { DKDescriptions.AB380_Handelsrechnung, DKDescriptions.AD1_Invoice },
      { DKDescriptions.AD383_Rechnung_korrigiert, DKDescriptions.AD1_Invoice },
      { DKDescriptions.AB384_Faktura, DKDescriptions.AD1_Invoice },
      { DKDescriptions.AB385_Rechnung_ohne_Artikelbezug, DKDescriptions.AD1_Invoice },
      { DKDescriptions.AD386_Anzahlungsrechnung, DKDescriptions.AD386_Anzahlung },
      { DKDescriptions.AD389_Anzahlungsanforderung, DKDescriptions.AD386_Anzahlung },
      { DKDescriptions.AD662_Ergaenzungsrechnung, DKDescriptions.AD386_Anzahlung },
      { DKDescriptions.AD724_interne_Gesellschafterrechnung, DKDescriptions.AD386_Anzahlung },
      { DKDescriptions.AD385_Handelsrechnung, DKDescriptions.AD1_Invoice },
      { DKDescriptions.AB386_Vorauszahlungsrechnung, DKDescriptions.AD1_Invoice },
      { DKDescriptions.AB387_Rechnung, DKDescriptions.AD1_Invoice },
      { DKDescriptions.AD71_Zahlung_auf_Rechnung, DKDescriptions.AD1_Invoice },
      { DKDescriptions.AB393_Saldorechnung, DKDescriptions.AD1_Invoice },
    };

    /// <summary>
    /// Liest die ID des GuidelineSpecifiedDocumentContextParameter direkt aus der XML Datei.
    /// </summary>
    /// <returns>Die ID oder ein Leerstring, falls sie nicht gelesen werden konnte.</returns>
    private string GetRawGuidelineSpecifiedDocumentContextParameterID()
    {
      // With no file loaded there is nothing to parse, so the empty string stands for an unknown
      // ID.
      if (xmlFileContent == null)
        return string.Empty;
      // Any failure while loading or querying the XML, such as malformed content, is turned into
      // the empty string by the catch below, so callers never see an exception from here.
      try
      {
        // The whole document is parsed again on each call. Nothing is cached, so repeated property
        // requests each pay for a full parse.
        XmlDocument xDoc = new XmlDocument();
        // Setting XmlResolver to null keeps the parser from resolving external resources that the
        // document references while it loads.
        xDoc.XmlResolver = null;
        using (var ms = new System.IO.MemoryStream(xmlFileContent))
          xDoc.Load(ms);
        // XPath needs every prefix it uses to be bound, so "ram" is bound to whatever namespace
        // the root element declares for that prefix.
        XmlNamespaceManager namespaces = new XmlNamespaceManager(xDoc.NameTable);
        // If the root element does not declare "ram", the prefix is bound to the empty namespace,
        // and the prefixed query then only matches unqualified elements.
        namespaces.AddNamespace("ram", xDoc.DocumentElement?.GetNamespaceOfPrefix("ram") ?? string.Empty);
        // The first query uses the "ram" prefix. The second one, without prefixes, is only tried
        // when the first finds nothing, which covers documents whose elements carry no namespace.
        XmlNode guidelineIDNode = xDoc.SelectSingleNode("//ram:GuidelineSpecifiedDocumentContextParameter/ram:ID", namespaces)
                                  ?? xDoc.SelectSingleNode("//GuidelineSpecifiedDocumentContextParameter/ID");
        // The ID is trimmed. A missing node or missing text gives the empty string, never null.
        return guidelineIDNode?.InnerText?.Trim() ?? string.Empty;
      }
      catch
      {
        // A parse or XPath error counts the same as a missing ID.
        return string.Empty;
      }
    }

    /// <summary>
    /// Liefert den Profilnamen zur ID des GuidelineSpecifiedDocumentContextParameter oder null, falls die ID unbekannt ist.
    /// </summary>
    private string GetProfileFromUri()
    {
      // The lookup in invoiceProfilesForUriCheck ignores case, because that dictionary was built
      // with StringComparer.OrdinalIgnoreCase.
      string guidelineSpecifiedDocumentContextParameterID = GetRawGuidelineSpecifiedDocumentContextParameterID();
      // An empty ID and an unknown ID both return null. The caller takes null as the signal to
      // fall back to the library's own profile name.
      if (string.IsNullOrEmpty(guidelineSpecifiedDocumentContextParameterID)
          || !invoiceProfilesForUriCheck.TryGetValue(guidelineSpecifiedDocumentContextParameterID, out string profileFromUri))
        return null;

      // This is the display profile name stored as the value for the matched ID key.
      return profileFromUri;
    }

    /// <summary>
    /// Decides the syntax by a plain text search over the whole file rather than by parsing it.
    /// </summary>
    private string GetFormat()
    {
      // The bytes are decoded as UTF-8. A null buffer becomes an empty string, which contains
      // neither prefix and so gives the UBL result.
      string invoiceSpecificationType = System.Text.Encoding.UTF8.GetString(xmlFileContent ?? Array.Empty<byte>());
      // If either namespace prefix constant appears anywhere in the text, even in a comment or
      // attribute value, the file counts as ZUGFeRD/CII.
      if (invoiceSpecificationType.Contains(DataAccess.NamespacePrefixCii) ||
          invoiceSpecificationType.Contains(DataAccess.NamespacePrefixZugferd))
      {
        // One result value covers both the CII and the ZUGFeRD namespace matches.
        return DataAccess.xmlFormatZUGFerD;
      }
      else
      {
        // Everything without one of those prefixes is reported as UBL, including empty or
        // unreadable content.
        return DataAccess.xmlFormatUbl;
      }
    }

    /// <summary>
    /// Liefert die von der Bibliothek erkannte ZUGFeRD-Version oder null, falls sie nicht bestimmt werden konnte.
    /// </summary>
    private ZUGFeRDVersion? GetVersion()
    {
      // A null buffer makes the MemoryStream constructor throw, and the catch turns that, like any
      // detection failure, into null.
      try
      {
        // The library reads the version from its own stream. The stream is disposed after the
        // call, and the stored bytes are left unchanged.
        using (var ms = new System.IO.MemoryStream(xmlFileContent))
          return InvoiceDescriptor.GetVersion(ms);
      }
      catch
      {
        // Null tells GetFormatVersion that no library version is available.
        return null;
      }
    }

    /// <summary>
    /// Bestimmt die Formatversion anhand der ID des GuidelineSpecifiedDocumentContextParameter.
    /// Fehlt die ID, wird über die Syntax entschieden; zuletzt über die von der Bibliothek erkannte Version.
    /// </summary>
    public static string GetFormatVersion(string guidelineUri, string syntax, ZUGFeRDVersion? libraryVersion)
    {
      // The ID is normalized once: null becomes empty, then it is trimmed and lowercased, so the
      // fragment checks below match regardless of case or surrounding spaces.
      string guideline = (guidelineUri ?? string.Empty).Trim().ToLowerInvariant();

      // The checks run in a fixed order and the first match wins. An ID that contains several of
      // the fragments is decided by the earliest check.
      if (guideline.Contains(DataAccess.urnFragmentEigenerweiterung))
        return DataAccess.invoiceFormatVersionZUGFeRD1_0;
      // The strict-minimum fragment is checked before the EN16931 group, so an ID that contains
      // both reports the ZUGFeRD 2.0 version.
      if (guideline.Contains(DataAccess.urnFragmentStrictMinimum))
        return DataAccess.invoiceFormatVersionZUGFeRD2_0;
      // Any one of these three fragments maps to the same EN16931 result.
      if (guideline.Contains(DataAccess.urnFragmentFactur_x) || guideline.Contains(DataAccess.urnFragmentEN16931Basispfad) || guideline.Contains(DataAccess.urnFragmentXrechnung))
        return DataAccess.invoiceFormatVersionEN16931;
      // The regex's first capture group becomes the version text itself, so whatever that group
      // captures is returned unchanged.
      Match m = Regex.Match(guideline, DataAccess.guidelineRegExZUGFeRD2_0);
      // If the regex does not match, control continues to the empty-ID and last-token fallbacks.
      if (m.Success)
        return m.Groups[1].Value;

      // GuidelineSpecifiedDocumentContextParameter fehlt / ist leer: Fallback über Syntax.
      if (guideline == string.Empty)
      {
        // With no guideline ID at all, only UBL input gets a version. Any other syntax gives the
        // empty string.
        if (syntax == DataAccess.xmlFormatUbl)
          return DataAccess.invoiceFormatVersionEN16931;
        // An empty ID with a non-UBL syntax returns here, before the library version is looked at.
        return string.Empty;
      }

      // Letztes Token nach dem letzten '#' bzw. ':'
      if (guideline.Length > 0)
      {
        // LastIndexOf returns -1 when '#' is missing, so adding 1 keeps the whole string. For
        // example, "urn:a:b#conformant:2.1" becomes "conformant:2.1".
        string tail = guideline.Substring(guideline.LastIndexOf('#') + 1);
        // The same trick is used after the last ':'. Continuing the example, "conformant:2.1"
        // becomes "2.1", and an ID with no ':' is kept whole.
        tail = tail.Substring(tail.LastIndexOf(':') + 1);
        // A last token that does not look like a version according to versionRegEx gives the empty
        // string, so free text from the ID never leaks into the version column.
        if (!Regex.IsMatch(tail, DataAccess.versionRegEx))
          return string.Empty;
        // The token is returned in lowercase, because the whole ID was lowercased at the start.
        return tail;
      }

      // Letzter Fall über die ZUGFeRDVersion
      if (libraryVersion.HasValue)
      {
        // Only the two library versions listed here are mapped. Any other enum value falls through
        // to the empty string.
        switch (libraryVersion.Value)
        {
          case ZUGFeRDVersion.Version1: return DataAccess.invoiceFormatVersionZUGFeRD1_0;
          case ZUGFeRDVersion.Version20: return DataAccess.invoiceFormatVersionZUGFeRD2_0;
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Liefert für alle InvoiceTypes der Bibliothek den zugehörigen UNTDID Code.
    /// </summary>
    private static Dictionary<InvoiceType, int> GetInvoiceTypesUNTDIDs()
    {
      // The table is filled once, when the static field that holds it is initialized, and
      // read-only lookups follow.
      Dictionary<InvoiceType, int> result = new Dictionary<InvoiceType, int>();
      // Every enum member is visited. Members with the same numeric value share one key, and the
      // last one written wins.
      foreach (InvoiceType itT in (InvoiceType[])Enum.GetValues(typeof(InvoiceType)))
      {
        // The field is looked up by the member's name so that its attributes can be read. A name
        // with no matching field leaves attribute null.
        System.Reflection.FieldInfo fi = typeof(InvoiceType).GetField(itT.ToString());
        // Only the first EnumStringValueAttribute is used. Its text is expected to hold the
        // numeric UNTDID code.
        EnumStringValueAttribute attribute = fi?.GetCustomAttributes(typeof(EnumStringValueAttribute), false).FirstOrDefault() as EnumStringValueAttribute;
        int code;
        // When the attribute is missing or its text is not an integer, the enum's own numeric
        // value is used, so every member gets some code.
        if (attribute != null && int.TryParse(attribute.Value, out code))
          result[itT] = code;
        else
          result[itT] = (int)itT;
      }

      // Every InvoiceType member present when the class initializes has an entry.
      return result;
    }

    /// <summary>
    /// Liefert den UNTDID Code für einen InvoiceType
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static int GetInvoiceTypeUNTDIDCode(InvoiceType type)
    {
      // A value missing from the table, such as an integer cast to InvoiceType that names no
      // member, falls back to its numeric value, the same rule the table used.
      if (!invoiceTypesUNTDIDDict.TryGetValue(type, out int result))
        return (int)type;

      return result;
    }

    /// <summary>
    /// Liefert die Properties, welche in der Tabelle für die Exportfähigkeit nach Excel eingeblendet werden sollen.
    /// </summary>
    /// <returns>Liste der InvoiceProperties ohne die aus Datumswerten abgeleiteten Teilwerte.</returns>
    public static IEnumerable<InvoiceProperties> GetInvoicePropertiesForExtraction()
    {
      // Except works with set semantics, so besides dropping the derived date parts it also
      // returns each remaining enum value only once, in its first order.
      return Enum.GetValues(typeof(InvoiceProperties)).Cast<InvoiceProperties>()
        .Except(new[] {
          InvoiceProperties.InvoiceDateComplete,
          InvoiceProperties.InvoiceYear,
          InvoiceProperties.InvoiceMonth,
          InvoiceProperties.InvoiceDay,
          InvoiceProperties.BillingSpecifiedPeriodStartYear,
          InvoiceProperties.BillingSpecifiedPeriodStartMonth,
          InvoiceProperties.BillingSpecifiedPeriodStartDay,
          InvoiceProperties.BillingSpecifiedPeriodEndYear,
          InvoiceProperties.BillingSpecifiedPeriodEndMonth,
          InvoiceProperties.BillingSpecifiedPeriodEndDay,
          InvoiceProperties.DueDateComplete,
          InvoiceProperties.DueYear,
          InvoiceProperties.DueMonth,
          InvoiceProperties.DueDay,
        });
    }

    /// <summary>
    /// Liefert das InvoiceDescriptor Objekt, welches die Properties der ZUGFeRD Bibliothek bereit hält.
    /// </summary>
    /// <returns>Rechnungsobjekt der Bibliothek</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public InvoiceDescriptor GetInvoiceDescriptor()
    {
      // Returns the live descriptor object, not a copy. Changes made through it, as
      // SetTestPropertyValues does, are visible to all later property reads.
      return invoiceDescriptor;
    }

    /// <summary>
    /// Liefert die Referenzen auf Vorrechnungen, welche in der aktuellen xml Datei referenziert werden.
    /// </summary>
    /// <returns>Liste aus Rechnungsnummer und Rechnungsdatum</returns>
    public List<KeyValuePair<string, DateTime?>> GetPrecedingInvoices()
    {
      // A new list is built on each call. The caller owns it and may change it freely.
      List<KeyValuePair<string, DateTime?>> result = new List<KeyValuePair<string, DateTime?>>();

      // Unlike most getters this one checks the descriptor rather than successfullyRead, so after
      // a failed load it can still return references from an earlier file.
      if (invoiceDescriptor == null)
        return result;

      var referenced = invoiceDescriptor.GetInvoiceReferencedDocuments();
      // A null collection from the library counts as empty, so the loop needs no separate null
      // branch.
      foreach (InvoiceReferencedDocument doc in referenced ?? Enumerable.Empty<InvoiceReferencedDocument>())
      {
        // Null entries and blank IDs are skipped. IDs are trimmed, and the date may stay null,
        // which the PrecedingInvoiceDate case relies on.
        if (doc != null && !string.IsNullOrWhiteSpace(doc.ID))
          result.Add(new KeyValuePair<string, DateTime?>(doc.ID.Trim(), doc.IssueDateTime));
      }

      // The list keeps the document order. The PrecedingInvoiceId and PrecedingInvoiceDate cases
      // join it separately and rely on that shared order.
      return result;
    }

    /// <summary>
    /// Liefert das CustomInvoiceDescriptor Objekt, welches die Custom Properties der xml Datei beinhaltet.
    /// </summary>
    /// <returns>Custom Rechnungsobjekt</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public CustomInvoiceDescriptor GetCustomInvoiceDescriptor()
    {
      // Returns the object created by the last TrySetCurrentInvoice call, even when that call
      // failed after the custom read.
      return customInvoiceDescriptor;
    }

    /// <summary>
    /// Aktuelles Validierungsergebnis, falls eine Validierung erfolgt ist.
    /// Wird durch TrySetCurrentInvoice() zurückgesetzt.
    /// </summary>
    public ValidationResult CurrentValidation
    {
      // The setter lets the validation step attach its result to the current invoice.
      // TrySetCurrentInvoice clears it again, so a result never carries over to the next file.
      get { return currentValidation; }
      set { currentValidation = value; }
    }

    /// <summary>
    /// Steuert, ob die Liste der Validierungsbefunde als HTML-Fragment ausgegeben wird.
    /// </summary>
    public bool MultilineAsHtml
    {
      // The flag is read when ValidationFindings is formatted and is passed straight to the
      // findings formatter.
      get { return multilineAsHtml; }
      set { multilineAsHtml = value; }
    }
    /// <summary>
    /// By default the findings list is formatted without HTML.
    /// </summary>
    private bool multilineAsHtml = false;

    /// <summary>
    /// Liefert die E-Mail-Adresse des Verkäufers als Fallback.
    /// Zuerst wird die E-Mail-Adresse des Verkäuferkontakts verwendet, sonst die elektronische Adresse des Verkäufers, falls diese eine E-Mail-Adresse ist.
    /// </summary>
    /// <returns>E-Mail-Adresse oder Leerstring.</returns>
    public string GetSellerFallbackEmailAddress()
    {
      // Any exception while reading the descriptor ends in the empty string after the catch.
      try
      {
        // Without a successful load no address is returned, even if an older descriptor is still
        // assigned.
        if (!successfullyRead || invoiceDescriptor == null)
          return string.Empty;
        // The seller contact's e-mail takes priority. It is trimmed, and a missing contact or
        // address counts as empty.
        string sellerMail = invoiceDescriptor.SellerContact?.EmailAddress?.Trim() ?? string.Empty;
        // Only a non-empty trimmed contact address wins. A contact that holds only whitespace
        // falls through to the electronic address.
        if (sellerMail.Length > 0)
          return sellerMail;
        // The electronic address is used only when its scheme is the e-mail scheme EM. Other
        // schemes would hold identifiers that are not mail addresses.
        var sellerEA = invoiceDescriptor.SellerElectronicAddress;
        if (sellerEA != null && sellerEA.ElectronicAddressSchemeID == ElectronicAddressSchemeIdentifiers.EM)
          return sellerEA.Address?.Trim() ?? string.Empty;
      }
      catch
      {
        // Fehler beim Lesen führen zum Leerstring.
      }
      // Reached when no source gave an address or when an exception was swallowed.
      return string.Empty;
    }

    /// <summary>
    /// Versucht die Daten der übergebenen Datei in die Properties zu übertragen.
    /// </summary>
    /// <param name="xmlFileContent">XML-Datei mit Rechnungsdaten</param>
    /// <param name="errorMsg">Fehlermeldung falls die übergebene XML nicht gelesen werden konnte.</param>
    /// <returns>true, falls die Datei erfolgreich gelesen werden konnte, sonst false.</returns>
    public bool TrySetCurrentInvoice(byte[] xmlFileContent, out string errorMsg)
    {
      // All per-file state is reset before any parsing, so an early return leaves the reader
      // marked as unread and with no stale validation result.
      successfullyRead = false;
      // The bytes are stored before the parse results are known, so the raw-XML helpers see the
      // new file even if the load fails.
      this.xmlFileContent = xmlFileContent;
      // Clearing the validation result here means a result for an earlier file can never be shown
      // next to the new invoice's data.
      currentValidation = null; // Pro invoice reset of validation.
      // Set ZUGFeRD Custom XPATH Data
      customInvoiceDescriptor = new CustomInvoiceDescriptor();
      // The custom read runs first. If it fails, its own error message is passed out and the
      // library parse is skipped, so the library descriptor from the previous file stays assigned.
      if (!customInvoiceDescriptor.TryReadInvoiceData(xmlFileContent, out errorMsg))
        return false;

      // Versuche die Datei auszulesen.
      try
      {
        // The library reads from a private stream over the same bytes, which is disposed right
        // after loading.
        using (MemoryStream xmlStream = new MemoryStream(xmlFileContent))
        {
          // The library's loader picks the parser. A null result or any exception is handled in
          // the lines below.
          invoiceDescriptor = InvoiceDescriptor.Load(xmlStream);
        }
        // A descriptor without a seller is treated as a failed read, so every later getter can
        // dereference Seller without a null check.
        if (invoiceDescriptor?.Seller == null)
        {
          // This fixed user message replaces any library detail, because no exception occurred in
          // this case.
          errorMsg = "Die Datei enthält keine gültigen Rechnungsdaten, der Format Represident der Datei konnte nicht bestimmt werden.";
          return false;
        }
        // This is the only place the flag becomes true, and only after both the custom and the
        // library read succeeded.
        successfullyRead = true;
        return true;
      }
      catch (Exception theException)
      {
        // The inner exception's message is preferred because it usually names the real parse
        // problem. Without one, the outer message is used.
        errorMsg = (theException.InnerException ?? theException).Message;
        return false;
      }
    }

    /// <summary>
    /// Liefert die Rechnungspositionen der aktuellen xml Datei (Level, Position, Artikel, Einheit, Menge, Nettopreis, Steuersatz etc.).
    /// </summary>
    /// <returns>Liste der PrintableLineItem Objekte</returns>
    public List<PrintableLineItem> GetPrintableLineItems()
    {
      // An unread file gives an empty list rather than null.
      List<PrintableLineItem> items = new List<PrintableLineItem>();
      if (!successfullyRead)
        return items;

      // The line items are turned into flat printable records in document order. Level is left for
      // the second pass below, because a parent may appear after its child.
      foreach (var lineItem in invoiceDescriptor.TradeLineItems)
      {
        // Text fields are copied as they are, so they may be null. LineID and ParentLineID are
        // turned into empty strings so that the level pass can test them with IsNullOrEmpty.
        var printableLineItem = new PrintableLineItem
        {
          LineID = lineItem.AssociatedDocument?.LineID ?? string.Empty,
          SellerAssignedID = lineItem.SellerAssignedID,
          Name = lineItem.Name,
          Description = lineItem.Description,
          BilledQuantity = lineItem.BilledQuantity,
          UnitCode = UnitCodeHelper.GetUnitCodeAsString(lineItem.UnitCode),
          TaxPercent = lineItem.TaxPercent,
          // Explizite Tax-Rate vorhanden = Kategorie gesetzt
          TaxRateIsExplicit = lineItem.TaxCategoryCode.HasValue,
          NetUnitPrice = GetNettoPreis(lineItem),
          LineTotalAmount = lineItem.LineTotalAmount,
          ParentLineID = lineItem.AssociatedDocument?.ParentLineID ?? string.Empty,
          LineKind = GetLineKindCode(lineItem),
          BillingPeriodStart = lineItem.BillingPeriodStart,
          BillingPeriodEnd = lineItem.BillingPeriodEnd,
        };

        // Characteristics are copied as (description, value) pairs, with nulls turned into empty
        // strings. When the library gives no collection, the printable property keeps its default.
        if (lineItem.ApplicableProductCharacteristics != null)
          printableLineItem.ProductCharacteristics = lineItem.ApplicableProductCharacteristics
            .Select(c => (c.Description ?? string.Empty, c.Value ?? string.Empty)).ToList();

        // Only the reference type code is turned into text. The document ID is copied unchanged.
        var additionalDocs = lineItem.GetAdditionalReferencedDocuments();
        if (additionalDocs != null)
          printableLineItem.AdditionalReferencedDocuments = additionalDocs.Select(doc => new PrintableReferencedDocument
          {
            ReferenceTypeCode = ReferenceTypeCodeHelper.GetReferenceTypeCodeAsString(doc.ReferenceTypeCode),
            ID = doc.ID
          }).ToList();

        // The delivery note is copied only when one exists, so its printable property stays at its
        // default otherwise.
        if (lineItem.DeliveryNoteReferencedDocument != null)
          printableLineItem.DeliveryNoteReferencedDocument = new PrintableDeliveryNote()
          {
            ID = lineItem.DeliveryNoteReferencedDocument.ID,
            IssueDateTime = lineItem.DeliveryNoteReferencedDocument.IssueDateTime
          };

        // Items keep the document order, which the level pass below does not change.
        items.Add(printableLineItem);
      }

      // Compute Level per item: count the chain of ParentLineID ancestors among the item-list; termination hedge against cycles/broken chains.
      var lineByID = items.Where(i => !string.IsNullOrEmpty(i.LineID)).GroupBy(i => i.LineID).ToDictionary(g => g.Key, g => g.First());
      // The lookup table above holds the first line for each non-empty LineID, so duplicate IDs
      // resolve to that first occurrence when parents are searched.
      foreach (var line in items)
      {
        // A line's level is the number of parent links that can be followed. For example, "1" with
        // no parent gets 0, "1.1" with parent "1" gets 1, and "1.1.1" with parent "1.1" gets 2.
        int level = 0;
        string parentID = line.ParentLineID;
        // The walk stops when there is no parent ID, when the parent is not in the list, or after
        // 10 steps. The cap also ends cycles: two lines naming each other as parent stop at level
        // 10.
        while (!string.IsNullOrEmpty(parentID) && level < 10 && lineByID.TryGetValue(parentID, out PrintableLineItem parent))
        {
          level++;
          parentID = parent.ParentLineID;
        }
        // A parent ID that points outside the list would otherwise give level 0 and look like a
        // top-level line, so such lines are forced to level 1.
        if (level == 0 && !string.IsNullOrEmpty(line.ParentLineID))
          level = 1; // explicit parent edge unresolved (parent line not in invoice): mark as child rather than folding into header level
        line.Level = level;
      }

      // The same list objects now carry their levels. Each call builds new objects, so callers may
      // change them freely.
      return items;
    }

    /// <summary>
    /// Liefert die Art der Position (LineStatusReasonCode) als Text.
    /// </summary>
    /// <param name="lineItem">Rechnungsposition</param>
    /// <returns>Kennung der Positionsart oder Leerstring, falls keine gesetzt ist.</returns>
    private static string GetLineKindCode(TradeLineItem lineItem)
    {
      // A missing associated document and a missing code both give a null nullable.
      LineStatusReasonCodes? line = lineItem.AssociatedDocument?.LineStatusReasonCode;
      // The enum's default value is treated like no code at all, so both give the empty string.
      if (!line.HasValue || line.Value == default(LineStatusReasonCodes))
        return string.Empty;
      // The code is returned as the enum member name, which LineIsRealLineItem compares against
      // LineKindCodes.Standalone.
      return line.Value.ToString();
    }

    /// <summary>
    /// True, wenn die Position eine echte Rechnungsposition ist (keine oder die eigenständige Positionsart).
    /// </summary>
    /// <param name="lineItem">Rechnungsposition</param>
    private static bool LineIsRealLineItem(TradeLineItem lineItem)
    {
      // The kind is reused as text, so the rule depends on GetLineKindCode's empty-string result
      // for missing or default codes.
      string kind = GetLineKindCode(lineItem);
      // Lines with no kind or the standalone kind count as real positions. Every other kind is
      // left out of the kWh total in Special_EnergyAmount.
      return kind == string.Empty || kind == LineKindCodes.Standalone;
    }

    /// <summary>
    /// Liefert den Umsatzsteuersatz auf Rechnungsebene (z. B. 19) aus dem ersten Steuereintrag vom Typ VAT.
    /// </summary>
    public decimal GetGlobalVATTaxPercent()
    {
      // An unread file reports 0, which cannot be told apart from a VAT entry whose rate is 0.
      if (!successfullyRead)
        return 0;

      // Only the first VAT entry counts. With entries for 19 and 7 in that order, the result is
      // 19, and with no VAT entry it is 0.
      return invoiceDescriptor.GetApplicableTradeTaxes().FirstOrDefault(t => t.TypeCode == TaxTypes.VAT)?.Percent ?? 0;
    }

    /// <summary>
    /// Liefert alle Steuereinträge vom Typ VAT auf Rechnungsebene mit Basisbetrag, Steuersatz und Steuerbetrag.
    /// </summary>
    public List<(decimal NetAmount, decimal TaxPercent, decimal TaxAmount)> GetApplicableTradeTaxSummary()
    {
      // An unread file gives an empty list rather than null.
      if (!successfullyRead)
        return new List<(decimal NetAmount, decimal TaxPercent, decimal TaxAmount)>();

      // Each VAT entry becomes one tuple in document order, so an invoice with two rates gives two
      // rows. Entries of other tax types are dropped.
      return invoiceDescriptor.GetApplicableTradeTaxes()
        .Where(t => t.TypeCode == TaxTypes.VAT)
        .Select(t => (t.BasisAmount, t.Percent, t.TaxAmount))
        .ToList();
    }

    /// <summary>
    /// Liefert die lokalisierte Bezeichnung der Rechnungsart
    /// </summary>
    /// <returns>Bezeichnung der Rechnungsart oder Leerstring falls die xml-Datei nicht gelesen werden konnte.</returns>
    public string GetLocalizedInvoiceTypeDescription()
    {
      // An unread file gives the empty string.
      if (!successfullyRead)
        return string.Empty;

      // The library type is first mapped to its UNTDID code, and the description is looked up by
      // that code. The Custom-Daten name that the InvoiceType property prefers is not used here.
      return CustomInvoiceDescriptor.GetInvoiceTypeDescription(GetInvoiceTypeUNTDIDCode(invoiceDescriptor.Type));
    }

    /// <summary>
    /// Liefert das Rechnungsdatum aus der Datei oder null, falls das Datum nicht gelesen werden konnte.
    /// </summary>
    /// <returns>Rechnungsdatum aus der xml Datei</returns>
    public DateTime? GetInvoiceDate()
    {
      // Null stands for both an unread file and an invoice without a date.
      if (!successfullyRead)
        return null;

      // The date comes from the library descriptor and is not formatted.
      return invoiceDescriptor.InvoiceDate;
    }

    /// <summary>
    /// Liefert den Fälligkeitsdatum der Rechnung oder null, falls das Datum nicht gelesen werden konnte.
    /// </summary>
    /// <returns>Fälligkeitsdatum aus der xml datei</returns>
    public DateTime? GetDueDate()
    {
      // Null covers both an unread file and payment terms that carry no due date.
      if (!successfullyRead)
        return null;

      // Only the first payment term that has a due date counts. Later terms with other dates are
      // ignored.
      return invoiceDescriptor.GetTradePaymentTerms().FirstOrDefault(p => p.DueDate.HasValue)?.DueDate;
    }

    /// <summary>
    /// Liefert den fälligen Zahlbetrag der Rechnung oder null, falls der Betrag nicht gelesen werden konnte.
    /// </summary>
    /// <returns>Fälliger Zahlbetrag</returns>
    public decimal? GetDuePayableAmount()
    {
      // Null covers both an unread file and a missing amount.
      if (!successfullyRead)
        return null;

      // This returns the raw decimal. The DuePayableAmount property case formats the same value as
      // text.
      return invoiceDescriptor.DuePayableAmount;
    }

    /// <summary>
    /// Liefert die in der xml-Datei enthaltenen Attachments.
    /// </summary>
    /// <returns>Tupel-Liste (Dateiname, Inhalt) der in der xml Datei eingebetteten Attachments, leer falls die Datei nicht gelesen werden konnte.</returns>
    public List<(string Name, byte[] Data)> GetAttachments()
    {
      // An unread file gives an empty list rather than null.
      List<(string Name, byte[] Data)> result = new List<(string Name, byte[] Data)>();
      if (!successfullyRead)
        return result;

      // Each additional referenced document becomes one entry, with name and data taken as they
      // are and without filtering.
      foreach (var doc in invoiceDescriptor.AdditionalReferencedDocuments)
      {
        string attachmentFilename = doc.Filename;
        byte[] attachment = doc.AttachmentBinaryObject;
        result.Add((attachmentFilename, attachment));
      }

      // The list keeps the document order of the referenced documents.
      return result;
    }

    /// <summary>
    /// Liefert die Anzahl der Rechnungspositionen der aktuellen xml Datei
    /// </summary>
    /// <returns>Anzahl der Rechnungsposten</returns>
    public int GetNumberOfLineItems()
    {
      // Unlike the other getters there is no successfullyRead check here, so this needs a library
      // descriptor to be loaded and reads whichever one is assigned.
      return invoiceDescriptor.TradeLineItems.Count;
    }

    /// <summary>
    /// Übergibt festgelegte Strings an einige Felder für das Testen.
    /// </summary>
    public void SetTestPropertyValues()
    {
      // The fixed values are written straight into the live descriptor, so every later property
      // read for this invoice returns them until the next TrySetCurrentInvoice.
      invoiceDescriptor.Seller.ID.ID = "14356789";
      invoiceDescriptor.Seller.ContactName = "SellerContactName";
      // A new Contact object is created before its fields are set, so any contact data read from
      // the file is replaced, not merged.
      invoiceDescriptor.SellerContact = new Contact();
      invoiceDescriptor.SellerContact.EmailAddress = "SellerContactEmailAddress";
      invoiceDescriptor.SellerContact.PhoneNo = "123456789";
      invoiceDescriptor.Buyer.ContactName = "BuyerContactName";
      // The buyer contact is replaced the same way as the seller contact.
      invoiceDescriptor.BuyerContact = new Contact();
      invoiceDescriptor.BuyerContact.EmailAddress = "BuyerContactEmailAddress";
      invoiceDescriptor.BuyerContact.PhoneNo = "00000000";
      // ReferenceOrderNo is what the BuyerReference property returns, so that column also shows
      // the test value.
      invoiceDescriptor.ReferenceOrderNo = "00000";
    }

    /// <summary>
    /// Liefert den Wert eines Properties für die Rechnungsposition mit dem angegebenen Index.
    /// </summary>
    /// <param name="invoiceProperty">Angefragtes Properties.</param>
    /// <param name="lineItemIndex">1 basierter Index des Detailpostens.</param>
    /// <returns>Wert aus dem Detailposten.</returns>
    public string GetLineItemPropertyValue(InvoiceProperties invoiceProperty, int lineItemIndex)
    {
      // An unread file gives the DataAccess.nixzu marker instead of a value.
      if (!successfullyRead)
        return DataAccess.nixzu;
      // The index is 1-based. Index 0 or one past the last item gives the same marker, with no
      // exception.
      if (lineItemIndex < 1 || lineItemIndex > invoiceDescriptor.TradeLineItems.Count)
        return DataAccess.nixzu;

      // The index is turned into a 0-based list index, so lineItemIndex 1 reads TradeLineItems[0].
      TradeLineItem lineItem = invoiceDescriptor.TradeLineItems[lineItemIndex - 1];
      // The 1-based index is passed along so that PositionNo can fall back to it when a line has
      // no LineID.
      string value = GetLineItemProperty(invoiceProperty, lineItem, lineItemIndex);
      // When isCII is false, a null from the switch, for a property it does not handle, is turned
      // into the empty string. Otherwise null reaches the caller.
      if (!isCII)
        value ??= string.Empty;

      // The result is either a formatted value, the empty string, or null when isCII is true and
      // the property is not a line-item property.
      return value;
    }

    /// <summary>
    /// Liefert den Netto-Stückpreis einer Rechnungsposition.
    /// </summary>
    /// <param name="lineItem">Rechnungsposition</param>
    /// <returns>Netto-Stückpreis, aus Zu- und Abschlägen, Bruttopreis oder Positionsbetrag ermittelt.</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static decimal GetNettoPreis(TradeLineItem lineItem)
    {
      // The price is 0 when no branch below can find one, for example when there is no net price,
      // no gross price and no line total.
      decimal result = 0.0M;
      // Allowance and charge totals come from both allowance and charge collections on the line,
      // including percentage-based fallbacks.
      decimal allowanceTotalAmount = GetAllowanceTotalAmount(lineItem);
      decimal chargeTotalAmount = GetChargeTotalAmount(lineItem);
      // Charges add and allowances subtract. For example, an allowance of 4 and a charge of 0 give
      // -4.
      decimal tradeAllowanceChargesAmount = -allowanceTotalAmount + chargeTotalAmount;

      // Versuche aus den Trade-Charges- bzw. Allowance-Werten den Nettopreis zu bestimmen.
      if (lineItem.NetUnitPrice > 0 && tradeAllowanceChargesAmount != 0 && lineItem.LineTotalAmount != null && lineItem.BilledQuantity > 0)
      {
        // The net price implied by the line total. For example, a line total of 36 over 4 units
        // gives 9.
        decimal check = lineItem.LineTotalAmount.Value / lineItem.BilledQuantity;
        // The listed net price adjusted by the allowances and charges. For example, (10 × 4 − 4) /
        // 4 = 9.
        decimal newCalcValue = (lineItem.NetUnitPrice * lineItem.BilledQuantity + tradeAllowanceChargesAmount) / lineItem.BilledQuantity;
        // Only an exact match with the line-total price replaces the listed price. With a line
        // total of 40, check would be 10, differ from 9, and the listed price 10 would be kept.
        if (newCalcValue == check)
          result = check;
        else
          result = lineItem.NetUnitPrice;
      }
      else if (lineItem.NetUnitPrice > 0)
      {
        // With no allowances or charges, or no usable line total or quantity, the listed net price
        // is used as it is.
        result = lineItem.NetUnitPrice;
      }
      else
      {
        // The gross price is used only when the net price is missing or not positive.
        if (lineItem.GrossUnitPrice != null && lineItem.GrossUnitPrice > 0)
        {
          // Berechnung aus dem Bruttopreis
          result = GetNetUnitPriceByCalculation(lineItem);
        }
        else if (lineItem.LineTotalAmount != null && lineItem.BilledQuantity > 0)
        {
          // As the last resort, the net price is the line total divided by the quantity, for
          // example 50 over 5 units gives 10. A non-positive quantity skips this and leaves 0.
          result = lineItem.LineTotalAmount.Value / lineItem.BilledQuantity;
        }
      }

      return result;
    }

    /// <summary>
    /// Totals a line's charges from both the specified and the plain charge collections, for use as
    /// the charge term in GetNettoPreis and the ChargeAmount column.
    /// </summary>
    private static decimal GetChargeTotalAmount(TradeLineItem lineItem)
    {
      // The three values sum the amounts, sum the percentages, and hold the first non-zero basis
      // amount found.
      decimal chargeAmount = 0.0M;
      decimal chargePercentage = 0.0M;
      decimal chargeBasisAmount = 0.0M;
      List<TradeCharge> tradeCharges = new List<TradeCharge>();
      // Entries of both collections are combined into one list, so an entry present in both is
      // counted twice.
      tradeCharges.AddRange(lineItem.GetSpecifiedTradeCharges());
      tradeCharges.AddRange(lineItem.GetTradeCharges());
      // Each charge adds its actual amount, and each adds its percentage when it has one.
      foreach (TradeCharge tradeCharge in tradeCharges)
      {
        chargeAmount += tradeCharge.ActualAmount;
        if (tradeCharge.ChargePercentage != null)
          chargePercentage += tradeCharge.ChargePercentage.Value;
        // The basis amount is only taken while none has been kept yet, so the first non-zero basis
        // wins and later bases are ignored.
        if (tradeCharge.BasisAmount != null && chargeBasisAmount == 0.0M)
          chargeBasisAmount = tradeCharge.BasisAmount.Value;
      }
      // The percentage is used only when no actual amounts were found. For example, a basis of 200
      // at 5 percent gives 200 × 0.05 = 10.
      if (chargeAmount == 0.0M && chargePercentage > 0 && chargeBasisAmount > 0)
      {
        chargeAmount = chargeBasisAmount * (chargePercentage / 100);
      }

      // The total is 0 when there are no charges or when neither amounts nor a usable percentage
      // and basis exist.
      return chargeAmount;
    }

    /// <summary>
    /// Works the same way as GetChargeTotalAmount but for allowances. The result is a positive
    /// total that GetNettoPreis subtracts.
    /// </summary>
    private static decimal GetAllowanceTotalAmount(TradeLineItem lineItem)
    {
      // As in the charge version, these sum the amounts, sum the percentages, and hold the first
      // non-zero basis.
      decimal allowanceAmount = 0.0M;
      decimal allowancePercentage = 0.0M;
      decimal allowanceBasisAmount = 0.0M;
      List<TradeAllowance> tradeAllownaces = new List<TradeAllowance>();
      // Both allowance collections are combined, so an allowance listed in both is counted twice.
      tradeAllownaces.AddRange(lineItem.GetSpecifiedTradeAllowances());
      tradeAllownaces.AddRange(lineItem.GetTradeAllowances());
      // Every allowance adds its actual amount, and its percentage when it has one.
      foreach (TradeAllowance tradeAllowance in tradeAllownaces)
      {
        allowanceAmount += tradeAllowance.ActualAmount;
        if (tradeAllowance.ChargePercentage != null)
          allowancePercentage += tradeAllowance.ChargePercentage.Value;
        // Only the first non-zero basis amount is kept.
        if (tradeAllowance.BasisAmount != null && allowanceBasisAmount == 0.0M)
          allowanceBasisAmount = tradeAllowance.BasisAmount.Value;
      }
      // Percentages count only when no actual amounts exist. For example, a basis of 80 at 10
      // percent gives an allowance of 8.
      if (allowanceAmount == 0.0M && allowancePercentage > 0 && allowanceBasisAmount > 0)
      {
        allowanceAmount = allowanceBasisAmount * (allowancePercentage / 100);
      }

      // The total is 0 when nothing applies.
      return allowanceAmount;
    }

    /// <summary>
    /// Derives the net unit price from the gross price by applying each allowance and charge of the
    /// line once.
    /// </summary>
    private static decimal GetNetUnitPriceByCalculation(TradeLineItem lineItem)
    {
      // Without a gross price there is nothing to start from, so the result is 0.
      if (!lineItem.GrossUnitPrice.HasValue)
        return 0.0M;
      // The calculation starts from the gross price. For example, a gross price of 12 with an
      // allowance of 2 and a charge of 0.5 gives 10.5.
      decimal result = lineItem.GrossUnitPrice.Value;
      List<AbstractTradeAllowanceCharge> charges = new List<AbstractTradeAllowanceCharge>();
      // Unlike the total helpers, this uses the combined allowance/charge collections, where the
      // indicator tells allowances and charges apart.
      charges.AddRange(lineItem.TradeAllowanceCharges);
      charges.AddRange(lineItem.SpecifiedTradeAllowanceCharges);
      if (charges != null)
      {
        // Each entry is applied once, using its actual amount only. Percentages and basis amounts
        // are not looked at here.
        foreach (AbstractTradeAllowanceCharge tradeCharge in charges)
        {
          // An indicator of false marks an allowance, which lowers the price.
          if (tradeCharge.ChargeIndicator == false)
          {
            result -= tradeCharge.ActualAmount;
          }
          else if (tradeCharge.ChargeIndicator == true)
          {
            // An indicator of true marks a charge, which raises the price.
            result += tradeCharge.ActualAmount;
          }
        }
      }

      // The result can be 0 or negative when allowances exceed the gross price. Nothing is
      // clamped.
      return result;
    }

    /// <summary>
    /// Liefert den Wert des angegebenen Properties der aktuellen Rechnung.
    /// </summary>
    /// <param name="invoiceProperty">Angefragtes Properties.</param>
    /// <returns>Wert des Properties.</returns>
    public string GetPropertyValue(InvoiceProperties invoiceProperty)
    {
      // An unread file gives DataAccess.nixzu instead of a value.
      if (!successfullyRead)
        return DataAccess.nixzu;

      // Invoice-level values come from the frame switch, which returns null for properties it does
      // not handle, including the line-item ones.
      string value = GetFrameStringProperty(invoiceProperty);
      // When isCII is false, null becomes the empty string, so callers only see null when isCII is
      // true.
      if (!isCII)
        value ??= string.Empty;

      return value;
    }

    /// <summary>
    /// Liefert den Anzeigenamen eines Landes zum ISO-Code.
    /// </summary>
    /// <param name="country">ISO-Code</param>
    /// <returns>Anzeigename des Landes oder der ISO-Code, falls dieser nicht bekannt ist.</returns>
    private string ChangeNationIso2NameForReport(string country)
    {
      // RegionInfo accepts two-letter ISO codes and culture names. It throws for anything it does
      // not know, which the catch handles.
      try
      {
        // The display name follows the current UI culture of the running process.
        return new System.Globalization.RegionInfo(country).DisplayName;
      }
      catch (Exception)
      {
        // An unknown or invalid code is returned unchanged, so the report shows the raw code
        // instead of failing.
        return country;
      }
    }

    /// <summary>
    /// Liefert die Bezeichnung zum Zahlungsmittel-Code.
    /// </summary>
    /// <param name="paymentTypeCode">Zahlungsmittel-Code in der xml Datei.</param>
    /// <returns>Bezeichnung des Zahlungsmittels oder Leerstring.</returns>
    private string PaymentMeansEncoded(PaymentMeansTypeCodes? paymentTypeCode)
    {
      // A missing payment means code gives the empty string.
      if (!paymentTypeCode.HasValue)
        return string.Empty;

      // Each known code maps to its localized label.
      switch (paymentTypeCode)
      {
        case PaymentMeansTypeCodes.NotDefined: return SharedGlobalStrings.InvoiceproeprtiesPanePaymentMeansNotDefined();
        case PaymentMeansTypeCodes.AutomatedClearingHouseDebit: return SharedGlobalStrings.InvoiceproeprtiesPanePaymentMeansAutomatedClearingHouseDebit();
        case PaymentMeansTypeCodes.InCash: return SharedGlobalStrings.InvoiceproeprtiesPanePaymentMeansCash();
        case PaymentMeansTypeCodes.Cheque: return SharedGlobalStrings.InvoiceproeprtiesPanePaymentMeansCheque();
        case PaymentMeansTypeCodes.CreditTransfer: return SharedGlobalStrings.InvoiceproeprtiesPanePaymentMeansTransfer();
        case PaymentMeansTypeCodes.DebitTransfer: return SharedGlobalStrings.InvoiceproeprtiesPanePaymentMeansDebitTransfer();
        case PaymentMeansTypeCodes.PaymentToBankAccount: return SharedGlobalStrings.InvoiceproeprtiesPanePaymentMeansPaymentToBankAccount();
        case PaymentMeansTypeCodes.BankCard: return SharedGlobalStrings.InvoiceproeprtiesPanePaymentMeansBankcard();
        case PaymentMeansTypeCodes.DirectDebit: return SharedGlobalStrings.InvoiceproeprtiesPanePaymentMeansDirectDebit();
        case PaymentMeansTypeCodes.StandingAgreement: return SharedGlobalStrings.InvoiceproeprtiesPanePaymentMeansStandingAgreement();
        case PaymentMeansTypeCodes.SEPACreditTransfer: return SharedGlobalStrings.InvoiceproeprtiesPanePaymentMeansSepa();
        case PaymentMeansTypeCodes.SEPADirectDebit: return SharedGlobalStrings.InvoiceproeprtiesPanePaymentMeansSepaDirectDebit();
        case PaymentMeansTypeCodes.ClearingBetweenPartners: return SharedGlobalStrings.InvoiceproeprtiesPanePaymentMeansClearingBetweenPartners();
      }

      // Codes with no case above also give the empty string, so new library codes show up as blank
      // until they are added here.
      return string.Empty;
    }

    /// <summary>
    /// Liefert die Bezeichnung für einen InvoiceProperties-Wert.
    /// </summary>
    /// <param name="invoiceProperty">Enum InvoiceProperties zur Festsetzung des Properties.</param>
    /// <returns>Bezeichnung des Properties.</returns>
    public static string GetDescription(InvoiceProperties invoiceProperty)
    {
      // Seller and buyer properties share generic labels such as street or city.
      // GetFullDescription adds the party name in front of them.
      switch (invoiceProperty)
      {
        case InvoiceProperties.ValidationStatus:
          return SharedGlobalStrings.InvoicePropertySiblingValidationStatusName();
        case InvoiceProperties.ValidationErrorCount:
          return SharedGlobalStrings.InvoicePropertySiblingValidationErrorCountName();
        case InvoiceProperties.ValidationWarningCount:
          return SharedGlobalStrings.InvoicePropertySiblingValidationWarningCountName();
        case InvoiceProperties.ValidationRuleSet:
          return SharedGlobalStrings.InvoicePropertySiblingValidationRuleSetName();
        case InvoiceProperties.ValidationFindings:
          return SharedGlobalStrings.InvoicePropertySiblingValidationFindingsName();
        case InvoiceProperties.ValidationSummary:
          return SharedGlobalStrings.InvoicePropertySiblingValidationSummaryName();
        case InvoiceProperties.InvoiceId:
          return SharedGlobalStrings.InvoicepropertiesPaneInvoiceId();
        case InvoiceProperties.InvoiceType:
          return SharedGlobalStrings.InvoicePropertySiblingInvoiceTypeName();
        case InvoiceProperties.InvoiceProfile:
          return SharedGlobalStrings.InvoicepropertiesPaneGuidelineSpecifiedDocumentContextParameterID();
        case InvoiceProperties.InvoiceFormatVersion:
          return SharedGlobalStrings.InvoiceppropertiesPaneInvoiceFormatVersion();
        case InvoiceProperties.InvoiceFormat:
          return SharedGlobalStrings.InvoicepropertiesPaneFormat();
        case InvoiceProperties.InvoiceDate:
          return SharedGlobalStrings.InvoicepropertiesPaneTRRechDate();
        case InvoiceProperties.HeaderNotes:
          return SharedGlobalStrings.InvoicePropertiesReaderInvoiceHeaderNotes();
        case InvoiceProperties.SellerId:
          return SharedGlobalStrings.InvoicepropertiesPaneTRID();
        case InvoiceProperties.SellerGlobalIdScheme:
          return SharedGlobalStrings.InvoicepropertiesPaneTRGlobalIdScheme();
        case InvoiceProperties.SellerGlobalId:
          return SharedGlobalStrings.InvoicepropertiesPaneTRGlobalId();
        case InvoiceProperties.SellerName:
          return SharedGlobalStrings.InvoicepropertiesPaneTRName();
        case InvoiceProperties.SellerPostcode:
          return SharedGlobalStrings.InvoicepropertiesPanePostcode();
        case InvoiceProperties.SellerContactName:
          return SharedGlobalStrings.InvoicepropertiesPaneTRContactName();
        case InvoiceProperties.SellerContactEmailAddress:
          return SharedGlobalStrings.InvoicepropertiesPaneTREmail();
        case InvoiceProperties.SellerContactTelephone:
          return SharedGlobalStrings.InvoicepropertiesPaneTRContactPhoneNo();
        case InvoiceProperties.SellerStreet:
          return SharedGlobalStrings.InvoicepropertiesPaneTRStreet();
        case InvoiceProperties.SellerCity:
          return SharedGlobalStrings.InvoicepropertiesPaneCity();
        case InvoiceProperties.SellerCountryID:
          return SharedGlobalStrings.InvoicepropertiesPaneCountry();
        case InvoiceProperties.SellerCountrySubDivisionName:
          return SharedGlobalStrings.InvoicepropertiesPaneTRCountrySubdivisionName();
        case InvoiceProperties.SellerFCTaxRegistration:
          return SharedGlobalStrings.InvoicepropertiesPaneTRFCTaxRegistration();
        case InvoiceProperties.SellerVATaxRegistration:
          return SharedGlobalStrings.InvoicepropertiesPaneVATaxRegistration();
        // Seller and buyer electronic addresses share one label.
        case InvoiceProperties.SellerElectronicAddress:
        case InvoiceProperties.BuyerElectronicAddress:
          return SharedGlobalStrings.InvoicepropertiesPaneElectronicAddress();
        case InvoiceProperties.SalesOrderReferenceId:
          return SharedGlobalStrings.InvoicepropertiesPaneTRSalesOrderReferene();
        case InvoiceProperties.BuyerId:
          return SharedGlobalStrings.InvoicepropertiesPaneBuyerId();
        case InvoiceProperties.BuyerGlobalIdScheme:
          return SharedGlobalStrings.InvoicepropertiesPaneTRGlobalIdScheme();
        case InvoiceProperties.BuyerGlobalId:
          return SharedGlobalStrings.InvoicepropertiesPaneTRGlobalId();
        case InvoiceProperties.BuyerName:
          return SharedGlobalStrings.InvoicepropertiesPaneTRName();
        case InvoiceProperties.BuyerPostcode:
          return SharedGlobalStrings.InvoicepropertiesPanePostcode();
        case InvoiceProperties.BuyerContactName:
          return SharedGlobalStrings.InvoicepropertiesPaneTRContactName();
        case InvoiceProperties.BuyerContactEmailAddress:
          return SharedGlobalStrings.InvoicepropertiesPaneTREmail();
        case InvoiceProperties.BuyerContactTelephone:
          return SharedGlobalStrings.InvoicepropertiesPaneTRContactPhoneNo();
        case InvoiceProperties.BuyerStreet:
          return SharedGlobalStrings.InvoicepropertiesPaneTRStreet();
        case InvoiceProperties.BuyerCity:
          return SharedGlobalStrings.InvoicepropertiesPaneCity();
        case InvoiceProperties.BuyerCountryID:
          return SharedGlobalStrings.InvoicepropertiesPaneCountry();
        case InvoiceProperties.BuyerCountrySubDivision:
          return SharedGlobalStrings.InvoicepropertiesPaneTRCountrySubdivisionName();
        case InvoiceProperties.BuyerFCTaxRegistration:
          return SharedGlobalStrings.InvoicepropertiesPaneTRFCTaxRegistration();
        case InvoiceProperties.BuyerVATaxRegistration:
          return SharedGlobalStrings.InvoicepropertiesPaneVATaxRegistration();
        // This label joins two localized texts with the alternative separator, because the value
        // may hold either of the two kinds of reference.
        case InvoiceProperties.BuyerReference:
          return SharedGlobalStrings.InvoicepropertiesPaneTrRechID()
            + DataAccess.descriptionAlternativeSeparator + SharedGlobalStrings.InvoicepropertiesPaneTrRechSachbearbeiter();
        case InvoiceProperties.BuyerOrderReferenceId:
          return SharedGlobalStrings.InvoicepropertiesPaneTrRechAkz();
        case InvoiceProperties.ContractReferenceId:
          return SharedGlobalStrings.InvoicepropertiesPaneRechRahmennumber();
        case InvoiceProperties.PrecedingInvoiceId:
          return SharedGlobalStrings.InvoiceproeprtiesPanePrecedingInvoiceId();
        case InvoiceProperties.PrecedingInvoiceDate:
          return SharedGlobalStrings.InvoiceproeprtiesPanePrecedingInvoiceIssueDateTime();
        case InvoiceProperties.SpecifiedProcuringProjectIdAndOrName:
          return SharedGlobalStrings.InvoiceproeprtiesPaneSpecifiedProcuringProjectIdAndOrName();
        case InvoiceProperties.SpecifiedProcuringProjectName:
          return SharedGlobalStrings.InvoiceproeprtiesPaneSpecifiedProcuringProjectName();
        case InvoiceProperties.SpecifiedProcuringProjectId:
          return SharedGlobalStrings.InvoiceproeprtiesPaneSpecifiedProcuringProjectId();
        case InvoiceProperties.ShipToAddress:
          return SharedGlobalStrings.InvoiceproeprtiesPaneShipToAddress();
        case InvoiceProperties.ShipToPartyName:
          return SharedGlobalStrings.InvoiceproeprtiesPaneShipToPartyName();
        case InvoiceProperties.BillingAddress:
          return SharedGlobalStrings.InvoiceproeprtiesPaneBillingAddress();
        case InvoiceProperties.PaymentReference:
          return SharedGlobalStrings.InvoiceproeprtiesPanePaymentReference();
        case InvoiceProperties.InvoiceCurrency:
          return SharedGlobalStrings.InvoiceproeprtiesPaneInvoiceCurrency();
        case InvoiceProperties.PayeeName:
          return SharedGlobalStrings.InvoicepropertiesPanePayeeOrSeller();
        case InvoiceProperties.PaymentType:
          return SharedGlobalStrings.InvoiceproeprtiesPanePaymentType();
        case InvoiceProperties.PaymentTypeInformation:
          return SharedGlobalStrings.InvoiceproeprtiesPanePaymentTypeInformation();
        case InvoiceProperties.PayeeIBAN:
          return SharedGlobalStrings.InvoicepropertiesPanePayeeIBAN();
        case InvoiceProperties.PayeeAccountName:
          return SharedGlobalStrings.InvoiceproeprtiesPanePayeeAccountName();
        case InvoiceProperties.PayeeBIC:
          return SharedGlobalStrings.InvoicepropertiesPanePayeeBIC();
        case InvoiceProperties.PayeeBLZ:
          return SharedGlobalStrings.InvoicepropertiesPanePayeeBLZ();
        case InvoiceProperties.PayeeBankName:
          return SharedGlobalStrings.InvoicepropertiesPanePayeeBankName();
        case InvoiceProperties.SepaMandateReference:
          return SharedGlobalStrings.InvoiceproeprtiesPaneSepaMandateReference();
        case InvoiceProperties.SepaCreditorIdentifier:
          return SharedGlobalStrings.InvoiceproeprtiesPaneSepaCreditorIdentifier();
        case InvoiceProperties.DebitedIBAN:
          return SharedGlobalStrings.InvoiceproeprtiesPaneDebitedIBAN();
        case InvoiceProperties.ActualDeliveryDate:
          return SharedGlobalStrings.InvoicepropertiesPaneTRRechDelDate();
        case InvoiceProperties.BillingSpecifiedPeriodStartDate:
          return SharedGlobalStrings.InvoicePropertySiblingBillingSpecifiedPeriodStartDateName();
        case InvoiceProperties.BillingSpecifiedPeriodEndDate:
          return SharedGlobalStrings.InvoicePropertySiblingBillingSpecifiedPeriodEndDateName();
        case InvoiceProperties.PaymentTermsDescription:
          return SharedGlobalStrings.InvoicepropertiesPaneRechInfo();
        case InvoiceProperties.DueDate:
          return SharedGlobalStrings.InvoicepropertiesPaneBezahlFrist();
        case InvoiceProperties.VATExemptionReason:
          return SharedGlobalStrings.InvoiceproeprtiesPaneVATExemptionReason();
        case InvoiceProperties.LineTotalAmount:
          return SharedGlobalStrings.InvoiceproeprtiesPaneLineTotalAmount();
        case InvoiceProperties.ChargeTotalAmount:
          return SharedGlobalStrings.InvoiceproeprtiesPaneChargeTotalAmount();
        case InvoiceProperties.AllowanceTotalAmount:
          return SharedGlobalStrings.InvoiceproeprtiesPaneAllowanceTotalAmount();
        case InvoiceProperties.TaxBasisTotalAmount:
          return SharedGlobalStrings.InvoiceproeprtiesPaneTaxBasisTotalAmount();
        case InvoiceProperties.TaxTotalAmount:
          return SharedGlobalStrings.InvoicepropertiesPaneTaxTotalAmount();
        case InvoiceProperties.GrandTotalAmount:
          return SharedGlobalStrings.InvoicepropertiesPaneGrandTotalAmount();
        case InvoiceProperties.TotalPrepaidAmount:
          return SharedGlobalStrings.InvoiceproeprtiesPaneTotalPrepaidAmount();
        case InvoiceProperties.RoundingAmount:
          return SharedGlobalStrings.InvoiceproeprtiesPaneRoundingAmount();
        case InvoiceProperties.DuePayableAmount:
          return SharedGlobalStrings.InvoicepropertiesPaneDuePayableAmount();
        case InvoiceProperties.AccountingAccount:
          return SharedGlobalStrings.InvoiceproeprtiesPaneAccountingAccount();
        case InvoiceProperties.Special_EnergyAmount:
          return SharedGlobalStrings.InvoiceproeprtiesPaneSpecial_EnergyAmount();
        case InvoiceProperties.PositionNo:
          return SharedGlobalStrings.InvoiceproeprtiesPanePositionNoAbr();
        case InvoiceProperties.Item:
          return SharedGlobalStrings.InvoicepropertiesPaneItem();
        case InvoiceProperties.ItemSellerAssignedId:
          return SharedGlobalStrings.InvoicepropertiesPaneTRArticleId();
        case InvoiceProperties.ItemDescription:
          return SharedGlobalStrings.InvoicepropertiesPaneTRSpec();
        case InvoiceProperties.Quantity:
          return SharedGlobalStrings.InvoicepropertiesPaneQuantity();
        case InvoiceProperties.ItemUnit:
          return SharedGlobalStrings.InvoicepropertiesPaneItemUnit();
        case InvoiceProperties.NetPrice:
          return SharedGlobalStrings.InvoicepropertiesPaneNetPriceAbr();
        case InvoiceProperties.GrossPrice:
          return SharedGlobalStrings.InvoicepropertiesPaneGrossPriceAbr();
        case InvoiceProperties.NetAmount:
          return SharedGlobalStrings.InvoicepropertiesPaneNetAmountAbr();
        case InvoiceProperties.GrossAmount:
          return SharedGlobalStrings.InvoicepropertiesPaneGrossAmountAbr();
        case InvoiceProperties.DiscountInPercent:
          return SharedGlobalStrings.InvoicepropertiesPaneDiscountInPercent();
        case InvoiceProperties.DiscountAmount:
          return SharedGlobalStrings.InvoicepropertiesPaneDiscountAmount();
        case InvoiceProperties.DiscountReason:
          return SharedGlobalStrings.InvoicepropertiesPaneDiscountReason();
        case InvoiceProperties.ChargeInPercent:
          return SharedGlobalStrings.InvoicepropertiesPaneChargeInPercent();
        case InvoiceProperties.ChargeAmount:
          return SharedGlobalStrings.InvoicepropertiesPaneChargeAmount();
        case InvoiceProperties.ChargeReason:
          return SharedGlobalStrings.InvoicepropertiesPaneChargeReason();
        case InvoiceProperties.TaxRate:
          return SharedGlobalStrings.InvoicepropertiesPaneTaxRate();
        case InvoiceProperties.TaxType:
          return SharedGlobalStrings.InvoicepropertiesPaneTaxType();
        case InvoiceProperties.TaxCategory:
          return SharedGlobalStrings.InvoicepropertiesPaneTaxCategory();
        case InvoiceProperties.PositionParentNo:
          return SharedGlobalStrings.InvoicepropertiesPanePositionParentNo();
        case InvoiceProperties.PositionKind:
          return SharedGlobalStrings.InvoicepropertiesPanePositionKind();
        // Properties without their own case are matched by the suffix of their enum name, so every
        // ...AddressLine1 member, for seller or buyer, gets the same label.
        default:
          if (invoiceProperty.ToString().EndsWith(DataAccess.suffixAddressLine1))
            return SharedGlobalStrings.InvoicepropertiesPaneAddressLine1();
          if (invoiceProperty.ToString().EndsWith(DataAccess.suffixAddressLine2))
            return SharedGlobalStrings.InvoicepropertiesPaneAddressLine2();
          if (invoiceProperty.ToString().EndsWith(DataAccess.suffixAddressLine3))
            return SharedGlobalStrings.InvoicepropertiesPaneAddressLine3();
          if (invoiceProperty.ToString().EndsWith(DataAccess.suffixAddressLine4))
            return SharedGlobalStrings.InvoicepropertiesPaneAddressLine4();
          // An enum value with no case and no matching suffix falls through to the empty string.
          break;

      }

      // The empty string means the property has no label. Derived date parts such as InvoiceYear
      // also land here unless they carry an address suffix.
      return string.Empty;
    }

    /// <summary>
    /// Liefert die vollständige Bezeichnung für einen InvoiceProperties-Wert.
    /// </summary>
    /// <param name="invoiceProperty">Enum InvoiceProperties zur Festsetzung des Properties.</param>
    /// <returns>Vollständige Bezeichnung des Properties.</returns>
    public static string GetFullDescription(InvoiceProperties invoiceProperty)
    {
      // The group label, a separator and the short label are combined. For example, SellerName
      // gives the seller pane label, DataAccess.descriptionSeparator, then the name label.
      switch (invoiceProperty)
      {
        case InvoiceProperties.SellerId:
        case InvoiceProperties.SellerGlobalIdScheme:
        case InvoiceProperties.SellerGlobalId:
        case InvoiceProperties.SellerName:
        case InvoiceProperties.SellerContactName:
        case InvoiceProperties.SellerContactEmailAddress:
        case InvoiceProperties.SellerContactTelephone:
        case InvoiceProperties.SellerStreet:
        case InvoiceProperties.SellerPostcode:
        case InvoiceProperties.SellerCity:
        case InvoiceProperties.SellerCountryID:
        case InvoiceProperties.SellerCountrySubDivisionName:
        case InvoiceProperties.SellerFCTaxRegistration:
        case InvoiceProperties.SellerVATaxRegistration:
        case InvoiceProperties.SellerElectronicAddress:
          // Every seller property in this group, including the electronic address, is prefixed
          // with the seller pane label.
          return SharedGlobalStrings.InvoicepropertiesPaneSellerPane()
            + DataAccess.descriptionSeparator + GetDescription(invoiceProperty);

        case InvoiceProperties.BuyerId:
        case InvoiceProperties.BuyerGlobalIdScheme:
        case InvoiceProperties.BuyerGlobalId:
        case InvoiceProperties.BuyerName:
        case InvoiceProperties.BuyerContactName:
        case InvoiceProperties.BuyerContactEmailAddress:
        case InvoiceProperties.BuyerContactTelephone:
        case InvoiceProperties.BuyerStreet:
        case InvoiceProperties.BuyerPostcode:
        case InvoiceProperties.BuyerCity:
        case InvoiceProperties.BuyerCountryID:
        case InvoiceProperties.BuyerCountrySubDivision:
        case InvoiceProperties.BuyerFCTaxRegistration:
        case InvoiceProperties.BuyerVATaxRegistration:
        case InvoiceProperties.BuyerElectronicAddress:
        case InvoiceProperties.BuyerReference:
        case InvoiceProperties.BuyerOrderReferenceId:
          // BuyerReference and BuyerOrderReferenceId count as buyer properties here, so they get
          // the buyer prefix.
          return SharedGlobalStrings.InvoicepropertiesPaneBuyerPane()
            + DataAccess.descriptionSeparator + GetDescription(invoiceProperty);

        case InvoiceProperties.PositionNo:
        case InvoiceProperties.Item:
        case InvoiceProperties.ItemSellerAssignedId:
        case InvoiceProperties.ItemDescription:
        case InvoiceProperties.Quantity:
        case InvoiceProperties.ItemUnit:
        case InvoiceProperties.NetPrice:
        case InvoiceProperties.GrossPrice:
        case InvoiceProperties.NetAmount:
        case InvoiceProperties.GrossAmount:
        case InvoiceProperties.DiscountInPercent:
        case InvoiceProperties.DiscountAmount:
        case InvoiceProperties.DiscountReason:
        case InvoiceProperties.ChargeInPercent:
        case InvoiceProperties.ChargeAmount:
        case InvoiceProperties.ChargeReason:
        case InvoiceProperties.TaxRate:
        case InvoiceProperties.TaxType:
        case InvoiceProperties.TaxCategory:
        case InvoiceProperties.PositionParentNo:
        case InvoiceProperties.PositionKind:
          // All line-item columns get the line-item pane label as prefix.
          return SharedGlobalStrings.InvoicepropertiesPaneLineItemsPane()
            + DataAccess.descriptionSeparator + GetDescription(invoiceProperty);

        case InvoiceProperties.InvoiceDateComplete:
        case InvoiceProperties.InvoiceYear:
        case InvoiceProperties.InvoiceMonth:
        case InvoiceProperties.InvoiceDay:
          // Date parts are prefixed with the InvoiceDate label. The part's own label comes from
          // GetDescription, which may be empty for these values.
          return GetDescription(InvoiceProperties.InvoiceDate)
            + DataAccess.descriptionSeparator + GetDescription(invoiceProperty);

        case InvoiceProperties.DueDateComplete:
        case InvoiceProperties.DueYear:
        case InvoiceProperties.DueMonth:
        case InvoiceProperties.DueDay:
          // Due date parts are prefixed with the DueDate label in the same way.
          return GetDescription(InvoiceProperties.DueDate)
            + DataAccess.descriptionSeparator + GetDescription(invoiceProperty);

        case InvoiceProperties.BillingSpecifiedPeriodStartYear:
        case InvoiceProperties.BillingSpecifiedPeriodStartMonth:
        case InvoiceProperties.BillingSpecifiedPeriodStartDay:
          // Billing period start parts use the start-date label as prefix.
          return SharedGlobalStrings.InvoicePropertySiblingBillingSpecifiedPeriodStartDateName()
            + DataAccess.descriptionSeparator + GetDescription(invoiceProperty);

        case InvoiceProperties.BillingSpecifiedPeriodEndYear:
        case InvoiceProperties.BillingSpecifiedPeriodEndMonth:
        case InvoiceProperties.BillingSpecifiedPeriodEndDay:
          // Billing period end parts use the end-date label as prefix.
          return SharedGlobalStrings.InvoicePropertySiblingBillingSpecifiedPeriodEndDateName()
            + DataAccess.descriptionSeparator + GetDescription(invoiceProperty);

        default:
          // All other properties use their short label unchanged.
          return GetDescription(invoiceProperty);
      }
    }

    /// <summary>
    /// Turns one line-item property into text. It returns null for properties it does not handle,
    /// which GetLineItemPropertyValue may turn into an empty string.
    /// </summary>
    private static string GetLineItemProperty(InvoiceProperties invoiceProperty, TradeLineItem lineItem, int lineItemIndex)
    {
      switch (invoiceProperty)
      {
        case InvoiceProperties.PositionNo:
          // LineID is the stable number; fall back to order index only if absent.
          return lineItem.AssociatedDocument?.LineID ?? lineItemIndex.ToString();
        case InvoiceProperties.PositionParentNo:
          // An item without a parent gives the empty string, never null.
          return lineItem.AssociatedDocument?.ParentLineID ?? string.Empty;
        case InvoiceProperties.PositionKind:
          // This uses the same kind text as the printable line items, empty for none or the
          // default code.
          return GetLineKindCode(lineItem);
        case InvoiceProperties.Item:
          return lineItem.Name ?? string.Empty;
        case InvoiceProperties.ItemSellerAssignedId:
          return lineItem.SellerAssignedID ?? string.Empty;
        case InvoiceProperties.ItemDescription:
          return lineItem.Description ?? string.Empty;
        case InvoiceProperties.Quantity:
          // The quantity uses decimal's default ToString, which follows the current culture and
          // keeps the stored scale, for example "4.000".
          return lineItem.BilledQuantity.ToString();
        case InvoiceProperties.ItemUnit:
          return UnitCodeHelper.GetUnitCodeAsString(lineItem.UnitCode);
        case InvoiceProperties.NetPrice:
          // The net price comes from GetNettoPreis, with all its fallbacks, and is formatted by
          // CurrencyString.
          return CurrencyString(GetNettoPreis(lineItem));
        case InvoiceProperties.GrossPrice:
          // The gross unit price is computed from the net price and not rounded. For example, 10
          // at 19 percent gives 10 × 1.19 = 11.9.
          return CurrencyString(GetNettoPreis(lineItem) * (1 + lineItem.TaxPercent / 100));
        case InvoiceProperties.NetAmount:
          return CurrencyString(lineItem.LineTotalAmount ?? 0.0M);
        case InvoiceProperties.GrossAmount:
          // The gross line amount is rounded to 2 places with midpoint away from zero. For
          // example, 28.0125 at 19 percent is 33.334875, which rounds to 33.33. A missing line
          // total counts as 0.
          return CurrencyString(Math.Round((lineItem.LineTotalAmount ?? 0.0M) * (1 + lineItem.TaxPercent / 100), 2, MidpointRounding.AwayFromZero));
        case InvoiceProperties.DiscountInPercent:
          // The loop below sums the explicit allowance percentages, the amounts, and the first
          // non-zero basis amount.
          decimal allowancePercentage = 0.0M;
          decimal allowanceAmount = 0.0M;
          decimal allowanceBasisAmount = 0.0M;
          List<TradeAllowance> tradeAllowances = new List<TradeAllowance>();
          // Both allowance collections are combined, the same way as in GetAllowanceTotalAmount.
          tradeAllowances.AddRange(lineItem.GetSpecifiedTradeAllowances());
          tradeAllowances.AddRange(lineItem.GetTradeAllowances());
          foreach (TradeAllowance tradeAllowance in tradeAllowances)
          {
            if (tradeAllowance.ChargePercentage != null)
              allowancePercentage += tradeAllowance.ChargePercentage.Value;
            allowanceAmount += tradeAllowance.ActualAmount;
            if (tradeAllowance.BasisAmount != null && allowanceBasisAmount == 0.0M)
              allowanceBasisAmount = tradeAllowance.BasisAmount.Value;
          }
          // When no percentage is given, it is derived from amount and basis. For example, 5 off a
          // basis of 200 gives (5 / 200) × 100 = 2.5.
          if (allowancePercentage == 0 && allowanceAmount > 0 && allowanceBasisAmount > 0)
          {
            allowancePercentage = (allowanceAmount / allowanceBasisAmount) * 100;
          }
          // The percentage is formatted with the currency format, not as a percent string. It is 0
          // when nothing applies.
          return CurrencyString(allowancePercentage);
        case InvoiceProperties.DiscountAmount:
          // The amount includes the percentage-based fallback from GetAllowanceTotalAmount.
          return CurrencyString(GetAllowanceTotalAmount(lineItem));
        case InvoiceProperties.DiscountReason:
          List<TradeAllowance> tradeAllownaces = new List<TradeAllowance>();
          tradeAllownaces.AddRange(lineItem.GetSpecifiedTradeAllowances());
          tradeAllownaces.AddRange(lineItem.GetTradeAllowances());
          // Each allowance gives its text reason if it has one, otherwise its reason code as text.
          // Entries with neither are dropped.
          var allowanceReasons = tradeAllownaces.Select(x =>
                  !string.IsNullOrWhiteSpace(x.Reason) ? x.Reason : (x.ReasonCode.HasValue ? AllowanceReasonCodeHelper.GetAllowanceReasonCodeAsString(x.ReasonCode) : null)
                ).Where(x => (x != null)).ToList();
          // The reasons are joined with the delimiter, and leading or trailing spaces and commas
          // are trimmed, so a single reason has no stray separator.
          return (allowanceReasons.Count > 0 ? string.Join(DataAccess.delimiterAppfende, allowanceReasons) : string.Empty).Trim(new[] { ' ', ',' });
        case InvoiceProperties.ChargeInPercent:
          // This mirrors DiscountInPercent for charges: sum of explicit percentages, amount total
          // and first non-zero basis.
          decimal chargePercentage = 0.0M;
          decimal chargeAmount = 0.0M;
          decimal chargeBasisAmount = 0.0M;
          List<TradeCharge> tradeCharges = new List<TradeCharge>();
          tradeCharges.AddRange(lineItem.GetSpecifiedTradeCharges());
          tradeCharges.AddRange(lineItem.GetTradeCharges());
          foreach (TradeCharge tradeCharge in tradeCharges)
          {
            if (tradeCharge.ChargePercentage != null)
              chargePercentage += tradeCharge.ChargePercentage.Value;
            chargeAmount += tradeCharge.ActualAmount;
            if (tradeCharge.BasisAmount != null && chargeBasisAmount == 0.0M)
              chargeBasisAmount = tradeCharge.BasisAmount.Value;
          }
          // When no percentage is given, it is derived. For example, a charge of 3 on a basis of
          // 60 gives 5.
          if (chargePercentage == 0 && chargeAmount > 0 && chargeBasisAmount > 0)
          {
            chargePercentage = (chargeAmount / chargeBasisAmount) * 100;
          }
          return CurrencyString(chargePercentage);
        case InvoiceProperties.ChargeAmount:
          // The amount includes the percentage-based fallback from GetChargeTotalAmount.
          return CurrencyString(GetChargeTotalAmount(lineItem));
        case InvoiceProperties.ChargeReason:
          List<TradeCharge> charges = new List<TradeCharge>();
          charges.AddRange(lineItem.GetSpecifiedTradeCharges());
          charges.AddRange(lineItem.GetTradeCharges());
          // Charge reason codes are turned into text by the enum's ToString, not by a helper as
          // for allowances.
          var chargeReasons = charges.Select(x =>
                  !string.IsNullOrWhiteSpace(x.Reason) ? x.Reason : (x.ReasonCode.HasValue ? x.ReasonCode.ToString() : null)
                ).Where(x => (x != null)).ToList();
          // The reasons are joined and their ends trimmed in the same way as the discount reasons.
          return (chargeReasons.Count > 0 ? string.Join(DataAccess.delimiterAppfende, chargeReasons) : string.Empty).Trim(new[] { ' ', ',' });
        case InvoiceProperties.TaxRate:
          // The tax rate uses decimal's default formatting, without the currency format string.
          return lineItem.TaxPercent.ToString();
        case InvoiceProperties.TaxType:
          return lineItem.TaxType.ToString();
        case InvoiceProperties.TaxCategory:
          // ToString of a missing category gives the empty string, since a nullable without a
          // value formats as empty.
          return lineItem.TaxCategoryCode.ToString();
        // Null marks a property that is not a line-item property.
        default: return null;
      }
    }

    /// <summary>
    /// Formatiert einen Betrag der Rechnungsposition in der aktuellen Kultur.
    /// </summary>
    internal static string CurrencyString(decimal value)
    {
      // The format string comes from DataAccess, while decimal and group separators follow the
      // current culture, so the same amount reads differently on machines with different regional
      // settings.
      return value.ToString(DataAccess.StringSeparatorForXMLFiles, System.Globalization.CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Turns one invoice-level property into text. It returns null for unknown properties and for
    /// missing values in many cases, and relies on successfullyRead having been checked by
    /// GetPropertyValue.
    /// </summary>
    private string GetFrameStringProperty(InvoiceProperties invoiceProperty)
    {
      switch (invoiceProperty)
      {
        case InvoiceProperties.ValidationStatus:
          // Without a validation result, the status text for NotChecked is shown.
          return ValidationTexts.GetStatusText(currentValidation?.Status ?? ValidationStatus.NotChecked);
        case InvoiceProperties.ValidationErrorCount:
          // Counts are formatted with the invariant culture, and a missing validation result shows
          // 0.
          return (currentValidation?.ErrorCount ?? 0).ToString(System.Globalization.CultureInfo.InvariantCulture);
        case InvoiceProperties.ValidationWarningCount:
          return (currentValidation?.WarningCount ?? 0).ToString(System.Globalization.CultureInfo.InvariantCulture);
        case InvoiceProperties.ValidationRuleSet:
          // Without a validation result, the rule set column is empty.
          return currentValidation?.Scenario ?? string.Empty;
        case InvoiceProperties.ValidationFindings:
          // The HTML flag set through MultilineAsHtml decides how the findings list is formatted.
          return ValidationTexts.FormatFindingsList(currentValidation, 50, multilineAsHtml);
        case InvoiceProperties.ValidationSummary:
          // The summary formatter also receives the possibly null validation result and decides
          // itself what to show for it.
          return ValidationTexts.GetPlaceholderSummary(currentValidation);
        case InvoiceProperties.InvoiceId:
          return invoiceDescriptor.InvoiceNo;
        case InvoiceProperties.InvoiceType:
          // Vorrang hat die Bezeichnung aus den Custom-Daten, sonst die der Bibliothek.
          if (customInvoiceDescriptor.HasSuccessfullyRead && !string.IsNullOrWhiteSpace(customInvoiceDescriptor.Name))
            return customInvoiceDescriptor.Name;
          // Without a usable custom name, the library type is mapped through its UNTDID code to a
          // description, as in GetLocalizedInvoiceTypeDescription.
          return CustomInvoiceDescriptor.GetInvoiceTypeDescription(GetInvoiceTypeUNTDIDCode(invoiceDescriptor.Type));
        case InvoiceProperties.InvoiceTypeAsInt:
          // The numeric UNTDID code as text, for example "380" for a type whose attribute carries
          // that code.
          return GetInvoiceTypeUNTDIDCode(invoiceDescriptor.Type).ToString() ?? string.Empty;
        case InvoiceProperties.InvoiceProfile:
          // Für dieses Profil wird der Profilname bevorzugt aus der Guideline-ID bestimmt.
          if ((int)invoiceDescriptor.Profile == 65536)
          {
            // This reparses the raw XML. Null means the ID is missing or unknown.
            string profile = GetProfileFromUri();
            if (profile != null)
              return profile;
          }
          // All other profiles, and unknown IDs, show the library's enum member name.
          return invoiceDescriptor.Profile.ToString();
        case InvoiceProperties.InvoiceFormatVersion:
          // All three inputs are computed again from the raw bytes on each call, which means one
          // XML parse plus one library version detection per request.
          return GetFormatVersion(GetRawGuidelineSpecifiedDocumentContextParameterID(), GetFormat(), GetVersion());
        case InvoiceProperties.InvoiceFormat:
          // This reports ZUGFeRD or UBL based only on a text search for namespace prefixes.
          return GetFormat();
        case InvoiceProperties.InvoiceDate:
        case InvoiceProperties.InvoiceDateComplete:
          // Invoice date and complete invoice date give the same text. A missing date gives null.
          if (invoiceDescriptor.InvoiceDate == null)
            return null;
          else
            return ((DateTime)invoiceDescriptor.InvoiceDate).ToString(DataAccess.dateFormat);
        case InvoiceProperties.HeaderNotes:
          // All header notes are joined in document order. A null note list gives null.
          if (invoiceDescriptor.Notes != null)
            return string.Join(DataAccess.stringSeparatorInvoiceHeaderNotes, invoiceDescriptor.Notes.Select(x => x.Content));
          else return null;
        case InvoiceProperties.LineItemNotes:
          // Only lines that have at least one non-blank note are collected, and each keeps its
          // LineID together with its joined note text.
          List<LineItemNote> lineItemNotes = new List<LineItemNote>();
          if (invoiceDescriptor.TradeLineItems != null)
          {
            foreach (TradeLineItem lineItem in invoiceDescriptor.TradeLineItems)
            {
              if (lineItem.AssociatedDocument?.Notes != null && lineItem.AssociatedDocument.Notes.Any(x => !string.IsNullOrWhiteSpace(x.Content)))
              {
                // Blank notes are dropped before joining, so a line with notes "A", " " and "B"
                // gets "A" and "B" joined by the separator.
                var noteContents = lineItem.AssociatedDocument.Notes.Where(x => !string.IsNullOrWhiteSpace(x.Content)).Select(x => x.Content).ToList();
                lineItemNotes.Add(new LineItemNote
                {
                  LineId = lineItem.AssociatedDocument.LineID,
                  Note = string.Join(DataAccess.stringSeparatorInvoiceHeaderNotes, noteContents)
                });
              }
            }
          }
          // No notes at all gives the empty string instead of an empty JSON list.
          if (!lineItemNotes.Any())
            return string.Empty;
          // The notes are returned as JSON, so a consumer can match each note to its line ID.
          return Serializer.GetAsJSON(lineItemNotes);
        case InvoiceProperties.SellerId:
          // This relies on Seller.ID being present. TrySetCurrentInvoice only checks that Seller
          // itself is not null.
          return invoiceDescriptor.Seller.ID.ID;
        case InvoiceProperties.SellerGlobalIdScheme:
          // A missing global ID gives null rather than an empty string.
          return invoiceDescriptor.Seller.GlobalID?.SchemeID.ToString();
        case InvoiceProperties.SellerGlobalId:
          return invoiceDescriptor.Seller.GlobalID?.ID;
        case InvoiceProperties.SellerName:
          return invoiceDescriptor.Seller.Name;
        case InvoiceProperties.SellerContactName:
          // The contact name on the seller party wins. The contact object's name is only used when
          // the party's own field is null or empty.
          if (string.IsNullOrEmpty(invoiceDescriptor.Seller.ContactName))
            return invoiceDescriptor.SellerContact?.Name;
          else
            return invoiceDescriptor.Seller.ContactName;
        case InvoiceProperties.SellerContactEmailAddress:
          return invoiceDescriptor.SellerContact?.EmailAddress;
        case InvoiceProperties.SellerContactTelephone:
          return invoiceDescriptor.SellerContact?.PhoneNo;
        case InvoiceProperties.SellerPostcode:
          return invoiceDescriptor.Seller.Postcode;
        case InvoiceProperties.SellerStreet:
          return invoiceDescriptor.Seller.Street;
        case InvoiceProperties.SellerCity:
          return invoiceDescriptor.Seller.City;
        case InvoiceProperties.SellerCountryID:
          // The country is shown as the library's enum text, not turned into a display name.
          return invoiceDescriptor.Seller.Country.ToString();
        case InvoiceProperties.SellerCountrySubDivisionName:
          return invoiceDescriptor.Seller.CountrySubdivisionName;
        case InvoiceProperties.SellerFCTaxRegistration:
          // Only the first registration with the FC scheme is shown. None gives the empty string.
          return invoiceDescriptor.SellerTaxRegistration.FirstOrDefault(x => x.SchemeID == TaxRegistrationSchemeID.FC)?.No ?? string.Empty;
        case InvoiceProperties.SellerVATaxRegistration:
          // Only the first registration with the VA scheme is shown. None gives the empty string.
          return invoiceDescriptor.SellerTaxRegistration.FirstOrDefault(x => x.SchemeID == TaxRegistrationSchemeID.VA)?.No ?? string.Empty;
        case InvoiceProperties.SellerElectronicAddress:
          return invoiceDescriptor.SellerElectronicAddress?.Address ?? string.Empty;
        case InvoiceProperties.ShipToAddress:
          // Street, country, postcode and city are joined with fixed separators into one line. A
          // missing ship-to party gives the empty string.
          string shipToAddress = (invoiceDescriptor.ShipTo != null)
            ? $"{invoiceDescriptor.ShipTo.Street}{DataAccess.delimiterAppfende}{invoiceDescriptor.ShipTo.Country}{DataAccess.stringSeparatorInvoiceProperties}{invoiceDescriptor.ShipTo.Postcode}{DataAccess.delimiterAppfende2}{invoiceDescriptor.ShipTo.City}" 
            : string.Empty;
          // A result without any letter, such as one made only of separators and digits, is
          // treated as no address and becomes empty.
          return shipToAddress.Any(c => char.IsLetter(c)) ? shipToAddress : string.Empty;
        case InvoiceProperties.ShipToPartyName:
          return invoiceDescriptor.ShipTo?.Name ?? string.Empty;
        case InvoiceProperties.BillingAddress:
          // The billing address is built from the buyer fields in the same layout as the ship-to
          // address.
          string buyerAddress = $"{invoiceDescriptor.Buyer.Street}{DataAccess.delimiterAppfende}{invoiceDescriptor.Buyer.Country}{DataAccess.stringSeparatorInvoiceProperties}{invoiceDescriptor.Buyer.Postcode}{DataAccess.delimiterAppfende2}{invoiceDescriptor.Buyer.City}";
          // Without a letter the billing address counts as empty, just like the ship-to address.
          if (!buyerAddress.Any(c => char.IsLetter(c))) return string.Empty;
          return buyerAddress;
        case InvoiceProperties.SalesOrderReferenceId:
          return invoiceDescriptor.SellerOrderReferencedDocument?.ID ?? string.Empty;
        case InvoiceProperties.BuyerId:
          // Unlike SellerId, a missing buyer ID object gives null here.
          return invoiceDescriptor.Buyer.ID?.ID;
        case InvoiceProperties.BuyerGlobalIdScheme:
          return invoiceDescriptor.Buyer.GlobalID?.SchemeID.ToString();
        case InvoiceProperties.BuyerGlobalId:
          return invoiceDescriptor.Buyer.GlobalID?.ID;
        case InvoiceProperties.BuyerName:
          return invoiceDescriptor.Buyer.Name;
        case InvoiceProperties.BuyerContactName:
          // The buyer contact name follows the same priority as the seller's: party field first,
          // then the contact object.
          if (string.IsNullOrEmpty(invoiceDescriptor.Buyer.ContactName))
            return invoiceDescriptor.BuyerContact?.Name;
          else
            return invoiceDescriptor.Buyer.ContactName;
        case InvoiceProperties.BuyerContactEmailAddress:
          return invoiceDescriptor.BuyerContact?.EmailAddress;
        case InvoiceProperties.BuyerContactTelephone:
          return invoiceDescriptor.BuyerContact?.PhoneNo;
        case InvoiceProperties.BuyerPostcode:
          return invoiceDescriptor.Buyer.Postcode;
        case InvoiceProperties.BuyerStreet:
          return invoiceDescriptor.Buyer.Street;
        case InvoiceProperties.BuyerCity:
          return invoiceDescriptor.Buyer.City;
        case InvoiceProperties.BuyerCountryID:
          // The buyer country is the library's enum text, the same as for the seller.
          return invoiceDescriptor.Buyer.Country.ToString();
        case InvoiceProperties.BuyerCountrySubDivision:
          return invoiceDescriptor.Buyer.CountrySubdivisionName;
        case InvoiceProperties.BuyerFCTaxRegistration:
          // The first FC registration of the buyer, or the empty string.
          return invoiceDescriptor.BuyerTaxRegistration.FirstOrDefault(x => x.SchemeID == TaxRegistrationSchemeID.FC)?.No ?? string.Empty;
        case InvoiceProperties.BuyerVATaxRegistration:
          // The first VA registration of the buyer, or the empty string.
          return invoiceDescriptor.BuyerTaxRegistration.FirstOrDefault(x => x.SchemeID == TaxRegistrationSchemeID.VA)?.No ?? string.Empty;
        case InvoiceProperties.BuyerElectronicAddress:
          return invoiceDescriptor.BuyerElectronicAddress?.Address ?? string.Empty;
        case InvoiceProperties.BuyerReference:
          return invoiceDescriptor.ReferenceOrderNo;
        case InvoiceProperties.BuyerOrderReferenceId:
          return invoiceDescriptor.OrderNo;
        case InvoiceProperties.ContractReferenceId:
          return invoiceDescriptor.ContractReferencedDocument?.ID ?? string.Empty;
        case InvoiceProperties.PrecedingInvoiceId:
          // All preceding invoice numbers are joined in document order. No references give the
          // empty string.
          return string.Join(DataAccess.stringSeparatorAppfende, GetPrecedingInvoices().Select(x => x.Key));
        case InvoiceProperties.PrecedingInvoiceDate:
          // Invoice numbers and dates are joined from the same list, so the n-th date belongs to
          // the n-th number.
          var precedingInvoices = GetPrecedingInvoices();
          // When none of the references has a date, the whole column is empty instead of holding
          // only separators.
          if (!precedingInvoices.Any(x => x.Value.HasValue))
            return string.Empty;
          // Rechnungen ohne Datum bleiben als leerer Eintrag erhalten, damit Nummern und Daten positionsgleich bleiben.
          return string.Join(DataAccess.stringSeparatorAppfende, precedingInvoices.Select(x =>
            x.Value.HasValue ? x.Value.Value.ToString(DataAccess.dateFormat) : string.Empty));
        case InvoiceProperties.SpecifiedProcuringProjectIdAndOrName:
          // Sind ID und Name gleich, wird nur der Name geliefert.
          if (!string.IsNullOrWhiteSpace(invoiceDescriptor.SpecifiedProcuringProject?.ID) &&
              !string.IsNullOrWhiteSpace(invoiceDescriptor.SpecifiedProcuringProject?.Name) &&
              string.Equals(invoiceDescriptor.SpecifiedProcuringProject.ID.Trim(), invoiceDescriptor.SpecifiedProcuringProject.Name.Trim(), StringComparison.OrdinalIgnoreCase))
            return invoiceDescriptor.SpecifiedProcuringProject.Name.Trim();
          // Different ID and name are both shown, ID first, joined by the properties separator.
          if (!string.IsNullOrWhiteSpace(invoiceDescriptor.SpecifiedProcuringProject?.ID) && !string.IsNullOrWhiteSpace(invoiceDescriptor.SpecifiedProcuringProject?.Name))
            return invoiceDescriptor.SpecifiedProcuringProject?.ID + DataAccess.stringSeparatorInvoiceProperties + invoiceDescriptor.SpecifiedProcuringProject?.Name;
          // Without a name, the ID is shown. With neither, the result is the empty string.
          if (string.IsNullOrWhiteSpace(invoiceDescriptor.SpecifiedProcuringProject?.Name))
            return string.IsNullOrWhiteSpace(invoiceDescriptor.SpecifiedProcuringProject?.ID) ? string.Empty : invoiceDescriptor.SpecifiedProcuringProject?.ID;
          // Only a name remains at this point, since all cases with an ID were handled above.
          return invoiceDescriptor.SpecifiedProcuringProject?.Name;
        case InvoiceProperties.SpecifiedProcuringProjectName:
          return invoiceDescriptor.SpecifiedProcuringProject?.Name ?? string.Empty;
        case InvoiceProperties.SpecifiedProcuringProjectId:
          return invoiceDescriptor.SpecifiedProcuringProject?.ID ?? string.Empty;
        case InvoiceProperties.PaymentReference:
          return invoiceDescriptor.PaymentReference;
        case InvoiceProperties.InvoiceCurrency:
          // The currency is shown as the library's enum text.
          return invoiceDescriptor.Currency.ToString();
        case InvoiceProperties.PayeeName:
          // Without a separate payee, the seller's name is shown as the payee.
          return invoiceDescriptor.Payee?.Name ?? invoiceDescriptor.Seller.Name;
        case InvoiceProperties.PaymentType:
          // The payment means code is turned into a localized label. An unknown or missing code
          // gives the empty string.
          return PaymentMeansEncoded(invoiceDescriptor.PaymentMeans.TypeCode);
        case InvoiceProperties.PaymentTypeInformation:
          return invoiceDescriptor.PaymentMeans.Information;
        case InvoiceProperties.PayeeIBAN:
          // Only the first creditor account is shown, and the same holds for the following bank
          // fields, so all of them describe the same account.
          return invoiceDescriptor.CreditorBankAccounts.FirstOrDefault()?.IBAN ?? string.Empty;
        case InvoiceProperties.PayeeAccountName:
          return invoiceDescriptor.CreditorBankAccounts.FirstOrDefault()?.Name ?? string.Empty;
        case InvoiceProperties.PayeeBIC:
          return invoiceDescriptor.CreditorBankAccounts.FirstOrDefault()?.BIC ?? string.Empty;
        case InvoiceProperties.PayeeBLZ:
          return invoiceDescriptor.CreditorBankAccounts.FirstOrDefault()?.Bankleitzahl ?? string.Empty;
        case InvoiceProperties.PayeeBankName:
          return invoiceDescriptor.CreditorBankAccounts.FirstOrDefault()?.BankName ?? string.Empty;
        case InvoiceProperties.SepaMandateReference:
          return invoiceDescriptor.PaymentMeans?.SEPAMandateReference ?? string.Empty;
        case InvoiceProperties.SepaCreditorIdentifier:
          return invoiceDescriptor.PaymentMeans?.SEPACreditorIdentifier ?? string.Empty;
        case InvoiceProperties.DebitedIBAN:
          // Only the first debitor account's IBAN is shown, or the empty string.
          return invoiceDescriptor.GetDebitorFinancialAccounts().FirstOrDefault()?.IBAN ?? string.Empty;
        case InvoiceProperties.ActualDeliveryDate:
          // A missing delivery date gives null. Otherwise it is formatted with the shared date
          // format.
          if (invoiceDescriptor.ActualDeliveryDate == null)
            return null;
          else
            return ((DateTime)invoiceDescriptor.ActualDeliveryDate).ToString(DataAccess.dateFormat);

        case InvoiceProperties.BillingSpecifiedPeriodStartDate:
          // The billing period start date is formatted, or null when missing.
          if (invoiceDescriptor.BillingPeriodStart == null)
            return null;
          else
            return ((DateTime)invoiceDescriptor.BillingPeriodStart).ToString(DataAccess.dateFormat);

        case InvoiceProperties.BillingSpecifiedPeriodEndDate:
          // The billing period end date is formatted, or null when missing.
          if (invoiceDescriptor.BillingPeriodEnd == null)
            return null;
          else
            return ((DateTime)invoiceDescriptor.BillingPeriodEnd).ToString(DataAccess.dateFormat);

        case InvoiceProperties.PaymentTermsDescription:
          // A term that has both a due date and a description is preferred, so the text matches
          // the due date shown in the DueDate column.
          PaymentTerms paymentTerm = invoiceDescriptor.GetTradePaymentTerms().FirstOrDefault(p => p.DueDate.HasValue && p.Description != null);
          if (paymentTerm == null)
            paymentTerm = invoiceDescriptor.GetTradePaymentTerms().FirstOrDefault(p => p.Description != null);
          // No description at all gives the empty string.
          return paymentTerm?.Description ?? string.Empty;
        case InvoiceProperties.DueDate:
        case InvoiceProperties.DueDateComplete:
          // The same first term with a due date is used as in GetDueDate, so both report the same
          // date.
          PaymentTerms dueDateterm = invoiceDescriptor.GetTradePaymentTerms().FirstOrDefault(p => p.DueDate.HasValue);
          if (dueDateterm == null)
            return null;
          else
            return ((DateTime)dueDateterm.DueDate).ToString(DataAccess.dateFormat);
        case InvoiceProperties.VATExemptionReason:
          // The first tax entry with a non-blank exemption reason supplies the text. A null Taxes
          // collection gives the empty string as well.
          Tax tax = invoiceDescriptor.Taxes?.FirstOrDefault(t => !string.IsNullOrWhiteSpace(t.ExemptionReason));
          if (tax != null)
            return tax.ExemptionReason;
          else
            return string.Empty;
        case InvoiceProperties.DiscountPaymentTermsPrintable:
          // The printable discount terms come from the custom descriptor, not from the library.
          return customInvoiceDescriptor.DiscountProvider.GetDiscountsPrintable();
        case InvoiceProperties.PenaltyPaymentTermsPrintable:
          // The printable penalty terms also come from the custom descriptor.
          return customInvoiceDescriptor.PenaltyProvider.GetPenaltiesPrintable();
        case InvoiceProperties.LineTotalAmount:
          // Each total is null when missing and is otherwise formatted with the shared currency
          // format. Decimal and group separators follow the current culture, because no culture is
          // passed.
          if (invoiceDescriptor.LineTotalAmount == null)
            return null;
          else
            return ((decimal)invoiceDescriptor.LineTotalAmount).ToString(DataAccess.CurrencyDecimalSeparator);
        case InvoiceProperties.ChargeTotalAmount:
          // The charge total is formatted the same way, or null.
          if (invoiceDescriptor.ChargeTotalAmount == null)
            return null;
          else
            return ((decimal)invoiceDescriptor.ChargeTotalAmount).ToString(DataAccess.CurrencyDecimalSeparator);
        case InvoiceProperties.AllowanceTotalAmount:
          // The allowance total is formatted the same way, or null.
          if (invoiceDescriptor.AllowanceTotalAmount == null)
            return null;
          else
            return ((decimal)invoiceDescriptor.AllowanceTotalAmount).ToString(DataAccess.CurrencyDecimalSeparator);
        case InvoiceProperties.TaxBasisTotalAmount:
          // This uses the descriptor's TaxBasisAmount for the tax basis total column.
          if (invoiceDescriptor.TaxBasisAmount == null)
            return null;
          else
            return ((decimal)invoiceDescriptor.TaxBasisAmount).ToString(DataAccess.CurrencyDecimalSeparator);
        case InvoiceProperties.TaxTotalAmount:
          // The tax total is formatted the same way, or null.
          if (invoiceDescriptor.TaxTotalAmount == null)
            return null;
          else
            return ((decimal)invoiceDescriptor.TaxTotalAmount).ToString(DataAccess.CurrencyDecimalSeparator);
        case InvoiceProperties.GrandTotalAmount:
          // The grand total is formatted the same way, or null.
          if (invoiceDescriptor.GrandTotalAmount == null)
            return null;
          else
            return ((decimal)invoiceDescriptor.GrandTotalAmount).ToString(DataAccess.CurrencyDecimalSeparator);
        case InvoiceProperties.TotalPrepaidAmount:
          // The prepaid amount is formatted the same way, or null.
          if (invoiceDescriptor.TotalPrepaidAmount == null)
            return null;
          else
            return ((decimal)invoiceDescriptor.TotalPrepaidAmount).ToString(DataAccess.CurrencyDecimalSeparator);
        case InvoiceProperties.RoundingAmount:
          // The rounding amount is formatted the same way, or null.
          if (invoiceDescriptor.RoundingAmount == null)
            return null;
          else
            return ((decimal)invoiceDescriptor.RoundingAmount).ToString(DataAccess.CurrencyDecimalSeparator);
        case InvoiceProperties.DuePayableAmount:
          // The same amount GetDuePayableAmount returns, here as formatted text or null.
          if (invoiceDescriptor.DuePayableAmount == null)
            return null;
          else
            return ((decimal)invoiceDescriptor.DuePayableAmount).ToString(DataAccess.CurrencyDecimalSeparator);
        case InvoiceProperties.AccountingAccount:
          // The first receivable accounting account's ID, or null when there is none.
          return invoiceDescriptor.GetReceivableSpecifiedTradeAccountingAccounts().FirstOrDefault()?.TradeAccountID;
        case InvoiceProperties.InvoiceYear:
          // The date parts use separate year, month and day format strings, so a spreadsheet can
          // get them as separate columns. Each part is null when the date is missing.
          if (invoiceDescriptor.InvoiceDate == null)
            return null;
          else
            return ((DateTime)invoiceDescriptor.InvoiceDate).ToString(DataAccess.yearFormat);
        case InvoiceProperties.InvoiceMonth:
          if (invoiceDescriptor.InvoiceDate == null)
            return null;
          else
            return ((DateTime)invoiceDescriptor.InvoiceDate).ToString(DataAccess.monthFormat);
        case InvoiceProperties.InvoiceDay:
          if (invoiceDescriptor.InvoiceDate == null)
            return null;
          else
            return ((DateTime)invoiceDescriptor.InvoiceDate).ToString(DataAccess.dayFormat);

        case InvoiceProperties.BillingSpecifiedPeriodStartYear:
          // The billing period start parts use the same three formats.
          if (invoiceDescriptor.BillingPeriodStart == null)
            return null;
          else
            return ((DateTime)invoiceDescriptor.BillingPeriodStart).ToString(DataAccess.yearFormat);
        case InvoiceProperties.BillingSpecifiedPeriodStartMonth:
          if (invoiceDescriptor.BillingPeriodStart == null)
            return null;
          else
            return ((DateTime)invoiceDescriptor.BillingPeriodStart).ToString(DataAccess.monthFormat);
        case InvoiceProperties.BillingSpecifiedPeriodStartDay:
          if (invoiceDescriptor.BillingPeriodStart == null)
            return null;
          else
            return ((DateTime)invoiceDescriptor.BillingPeriodStart).ToString(DataAccess.dayFormat);

        case InvoiceProperties.BillingSpecifiedPeriodEndYear:
          // The billing period end parts use the same three formats.
          if (invoiceDescriptor.BillingPeriodEnd == null)
            return null;
          else
            return ((DateTime)invoiceDescriptor.BillingPeriodEnd).ToString(DataAccess.yearFormat);
        case InvoiceProperties.BillingSpecifiedPeriodEndMonth:
          if (invoiceDescriptor.BillingPeriodEnd == null)
            return null;
          else
            return ((DateTime)invoiceDescriptor.BillingPeriodEnd).ToString(DataAccess.monthFormat);
        case InvoiceProperties.BillingSpecifiedPeriodEndDay:
          if (invoiceDescriptor.BillingPeriodEnd == null)
            return null;
          else
            return ((DateTime)invoiceDescriptor.BillingPeriodEnd).ToString(DataAccess.dayFormat);

        case InvoiceProperties.DueYear:
          // Each due-date part looks up the first term with a due date again, so year, month and
          // day always come from the same term.
          PaymentTerms dueYearTerm = invoiceDescriptor.GetTradePaymentTerms().FirstOrDefault(p => p.DueDate.HasValue);
          if (dueYearTerm == null)
            return null;
          else
            return ((DateTime)dueYearTerm.DueDate).ToString(DataAccess.yearFormat);
        case InvoiceProperties.DueMonth:
          PaymentTerms dueMonthTerm = invoiceDescriptor.GetTradePaymentTerms().FirstOrDefault(p => p.DueDate.HasValue);
          if (dueMonthTerm == null)
            return null;
          else
            return ((DateTime)dueMonthTerm.DueDate).ToString(DataAccess.monthFormat);
        case InvoiceProperties.DueDay:
          PaymentTerms dueDayTerm = invoiceDescriptor.GetTradePaymentTerms().FirstOrDefault(p => p.DueDate.HasValue);
          if (dueDayTerm == null)
            return null;
          else
            return ((DateTime)dueDayTerm.DueDate).ToString(DataAccess.dayFormat);
        case InvoiceProperties.Special_EnergyAmount:
          // Nur wenn Positionen in kWh vorhanden sind.
          if (!invoiceDescriptor.TradeLineItems.Any(x => x.UnitCode == QuantityCodes.KWH))
            return null;
          // Quantities of real positions in kWh with a positive quantity are summed. Lines with
          // another line kind, zero or negative quantities, and other units are left out.
          decimal energyQuantity = invoiceDescriptor.TradeLineItems.Where(x => x.UnitCode == QuantityCodes.KWH && x.BilledQuantity > 0 && LineIsRealLineItem(x))
                                      .Sum(x => x.BilledQuantity);
          // The sum uses decimal's default ToString, so its separator depends on the current
          // culture.
          string energyString = energyQuantity.ToString();
          if (string.IsNullOrEmpty(energyString))
            return null;
          // Trailing zeros are only trimmed when the separator is present, so whole numbers such
          // as "1500" keep their zeros.
          if (energyString.Contains(DataAccess.dispDecSeperator_dot))
          {
            // With a point separator, for example, "12.500" becomes "12.5".
            energyString = energyString.TrimEnd('0');
            // If trimming removed every decimal digit, as "12.000" becoming "12.", the
            // trailing-zero constant is appended so the text does not end in a bare separator.
            if (energyString.EndsWith(DataAccess.dispDecSeperator_dot))
              energyString += DataAccess.energyTrailingZero;
          }
          else if (energyString.Contains(DataAccess.dispDecSeperator_komma))
          {
            // The same trimming applies when the culture writes the decimal separator as a comma.
            energyString = energyString.TrimEnd('0');
            if (energyString.EndsWith(DataAccess.dispDecSeperator_komma))
              energyString += DataAccess.energyTrailingZero;
          }
          // The unit suffix from DataAccess is appended to the number.
          return energyString + DataAccess.stringSeparator_energy;
        default:
          // Properties not handled here give null, which GetPropertyValue may turn into the empty
          // string.
          return null;
      }
    }
  }
}
#pragma warning restore 1591
