namespace MelroLia
{
  /// <summary>
  /// Formate, Trennzeichen, Namensräume und Guideline-Fragmente, mit denen der InvoicePropertyReader
  /// die Werte einer Rechnung liest und aufbereitet.
  /// </summary>
  public static class DataAccess
  {
    // Leerwert für Eigenschaften einer nicht gelesenen Rechnung.
    public const string nixzu = "";

    // Datums- und Zahlenformate
    public const string dateFormat = "dd.MM.yyyy";
    public const string dayFormat = "dd";
    public const string monthFormat = "MM";
    public const string yearFormat = "yyyy";
    public const string CurrencyDecimalSeparator = "0.00";
    public const string StringSeparatorForXMLFiles = "0.00##";
    public const string dispDecSeperator_dot = ".";
    public const string dispDecSeperator_komma = ",";
    public const string energyTrailingZero = "0";
    public const string stringSeparator_energy = " kWh";

    // Trennzeichen für zusammengesetzte Werte und Bezeichnungen
    public const string delimiterAppfende = ", ";
    public const string delimiterAppfende2 = " ";
    public const string stringSeparatorAppfende = ", ";
    public const string stringSeparatorInvoiceProperties = "-";
    public const string stringSeparatorInvoiceHeaderNotes = "\n";
    public const string descriptionSeparator = " - ";
    public const string descriptionAlternativeSeparator = " / ";
    public const string suffixAddressLine1 = "AddressLine1";
    public const string suffixAddressLine2 = "AddressLine2";
    public const string suffixAddressLine3 = "AddressLine3";
    public const string suffixAddressLine4 = "AddressLine4";

    // Syntax der Rechnung
    public const string NamespacePrefixCii = "urn:un:unece:uncefact:data:standard:CrossIndustryInvoice";
    public const string NamespacePrefixZugferd = "urn:ferd:CrossIndustryDocument";
    public const string xmlFormatZUGFerD = "CII";
    public const string xmlFormatUbl = "UBL";

    // Fragmente der GuidelineSpecifiedDocumentContextParameter-ID (klein geschrieben, verglichen wird in Kleinschrift)
    public const string urnFragmentEigenerweiterung = "urn:ferd:crossindustrydocument:invoice:1p0";
    public const string urnFragmentStrictMinimum = "urn:zugferd.de:2p0";
    public const string urnFragmentFactur_x = "urn:factur-x.eu:1p0";
    public const string urnFragmentEN16931Basispfad = "urn:cen.eu:en16931:2017";
    public const string urnFragmentXrechnung = "xrechnung";
    public const string guidelineRegExZUGFeRD2_0 = @"urn:zugferd\.de:(\d+\.\d+)";
    public const string versionRegEx = @"^\d+(\.\d+)+$";

    // Formatversionen
    public const string invoiceFormatVersionZUGFeRD1_0 = "1.0";
    public const string invoiceFormatVersionZUGFeRD2_0 = "2.0";
    public const string invoiceFormatVersionEN16931 = "EN16931";
  }

  /// <summary>
  /// Bezeichnungen der Rechnungsarten nach UNTDID 1001 (Schlüssel und Anzeigenamen der Profilzuordnung im InvoicePropertyReader).
  /// </summary>
  public static class DKDescriptions
  {
    public const string AD1_Invoice = "Rechnung";
    public const string AD71_Zahlung_auf_Rechnung = "Zahlung auf Rechnung";
    public const string AD130_Zwischenrechnung = "Zwischenrechnung";
    public const string AD261_Gutschrift = "Gutschrift";
    public const string AD296_Rechnungsberichtigung = "Rechnungsberichtigung";
    public const string AD325_Proformarechnung = "Proformarechnung";
    public const string AB380_Handelsrechnung = "Handelsrechnung";
    public const string AD383_Rechnung_korrigiert = "Rechnung korrigiert";
    public const string AB384_Faktura = "Faktura";
    public const string AB385_Rechnung_ohne_Artikelbezug = "Rechnung ohne Artikelbezug";
    public const string AD385_Handelsrechnung = "Konsolidierte Handelsrechnung";
    public const string AD386_Anzahlung = "Anzahlung";
    public const string AD386_Anzahlungsrechnung = "Anzahlungsrechnung";
    public const string AB386_Vorauszahlungsrechnung = "Vorauszahlungsrechnung";
    public const string AB387_Rechnung = "Mietrechnung";
    public const string AD389_Anzahlungsanforderung = "Anzahlungsanforderung";
    public const string AB393_Saldorechnung = "Saldorechnung";
    public const string AD662_Ergaenzungsrechnung = "Ergänzungsrechnung";
    public const string AD724_interne_Gesellschafterrechnung = "Interne Gesellschafterrechnung";
  }

  /// <summary>
  /// Positionsarten (LineStatusReasonCode) der Rechnungspositionen.
  /// </summary>
  public static class LineKindCodes
  {
    // Eigenständige Rechnungsposition.
    public const string Standalone = "DETAIL";
  }
}
