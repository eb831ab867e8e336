// Stand-in for the code lists of the ZUGFeRD-csharp library (s2industries.ZUGFeRD): each enum carries
// the official code values (UNTDID, UN/ECE Rec. 20, ISO 3166/4217, VATEX) so that the callers can parse
// free text with Enum.TryParse, cast to the numeric code or read the code through EnumStringValueAttribute.
using System.Reflection;

namespace s2industries.ZUGFeRD;

/// <summary>Code value of an enum member as written in the XML.</summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class EnumStringValueAttribute : Attribute
{
    public EnumStringValueAttribute(string value) { Value = value; }
    public string Value { get; }
}

public enum ZUGFeRDVersion { Version1 = 100, Version20 = 200, Version23 = 230 }

public enum ZUGFeRDFormats { CII, UBL }

public enum Profile
{
    Minimum = 1, BasicWL = 2, Basic = 4, EN16931 = 8, Extended = 16, XRechnung1 = 32, XRechnung = 64,
    /// <summary>Guideline not recognised; the caller then names the profile from the guideline ID.</summary>
    Unknown = 65536
}

/// <summary>Document type, UNTDID 1001.</summary>
public enum InvoiceType
{
    [EnumStringValue("71")] RequestForPayment = 71,
    [EnumStringValue("84")] DebitNoteFinancialAdjustment = 84,
    [EnumStringValue("204")] PaymentValuationInvoice = 204,
    [EnumStringValue("261")] SelfBilledCreditNote = 261,
    [EnumStringValue("325")] ProformaInvoice = 325,
    [EnumStringValue("326")] PartialInvoice = 326,
    [EnumStringValue("380")] Invoice = 380,
    [EnumStringValue("381")] CreditNote = 381,
    [EnumStringValue("383")] DebitNote = 383,
    [EnumStringValue("384")] Correction = 384,
    [EnumStringValue("384")] CorrectedInvoice = 384,
    [EnumStringValue("385")] ConsolidatedInvoice = 385,
    [EnumStringValue("386")] PrepaymentInvoice = 386,
    [EnumStringValue("387")] HireInvoice = 387,
    [EnumStringValue("388")] TaxInvoice = 388,
    [EnumStringValue("389")] SelfBilledInvoice = 389,
    [EnumStringValue("393")] FactoredInvoice = 393,
    [EnumStringValue("457")] LeaseInvoice = 457,
    [EnumStringValue("575")] InsurersInvoice = 575,
    [EnumStringValue("623")] ForwardersInvoice = 623,
    [EnumStringValue("751")] InvoiceInformation = 751,
    [EnumStringValue("780")] FreightInvoice = 780,
    [EnumStringValue("875")] PartialConstructionInvoice = 875,
    [EnumStringValue("876")] PartialFinalConstructionInvoice = 876,
    [EnumStringValue("877")] FinalConstructionInvoice = 877,
    [EnumStringValue("935")] CustomsInvoice = 935,
}

/// <summary>Payment means, UNTDID 4461 (the value is the code).</summary>
public enum PaymentMeansTypeCodes
{
    NotDefined = 1, AutomatedClearingHouseDebit = 3, InCash = 10, Cheque = 20, CreditTransfer = 30,
    DebitTransfer = 31, PaymentToBankAccount = 42, BankCard = 48, DirectDebit = 49, StandingAgreement = 57,
    SEPACreditTransfer = 58, SEPADirectDebit = 59, OnlinePaymentService = 68, ClearingBetweenPartners = 97,
}

/// <summary>Duty/tax/fee category, UNTDID 5305.</summary>
public enum TaxCategoryCodes { A, AA, AB, AC, AD, AE, B, C, D, E, F, G, H, I, J, K, L, M, O, S, Z }

/// <summary>Duty/tax/fee type, UNTDID 5153 (subset used in invoices).</summary>
public enum TaxTypes { VAT, GST, LOC, OTH }

public enum TaxRegistrationSchemeID { VA, FC }

/// <summary>VAT exemption reason codes (CEF VATEX list); '-' written as '_'.</summary>
public enum TaxExemptionReasonCodes
{
    VATEX_EU_79_C, VATEX_EU_132, VATEX_EU_132_1A, VATEX_EU_132_1B, VATEX_EU_132_1C, VATEX_EU_132_1D,
    VATEX_EU_132_1E, VATEX_EU_132_1F, VATEX_EU_132_1G, VATEX_EU_132_1H, VATEX_EU_132_1I, VATEX_EU_132_1J,
    VATEX_EU_132_1K, VATEX_EU_132_1L, VATEX_EU_132_1M, VATEX_EU_132_1N, VATEX_EU_132_1O, VATEX_EU_132_1P,
    VATEX_EU_132_1Q, VATEX_EU_143, VATEX_EU_143_1A, VATEX_EU_143_1B, VATEX_EU_143_1C, VATEX_EU_143_1D,
    VATEX_EU_143_1E, VATEX_EU_143_1F, VATEX_EU_143_1FA, VATEX_EU_143_1G, VATEX_EU_143_1H, VATEX_EU_143_1I,
    VATEX_EU_143_1J, VATEX_EU_143_1K, VATEX_EU_143_1L, VATEX_EU_144, VATEX_EU_146_1E, VATEX_EU_148,
    VATEX_EU_148_A, VATEX_EU_148_B, VATEX_EU_148_C, VATEX_EU_148_D, VATEX_EU_148_E, VATEX_EU_148_F,
    VATEX_EU_148_G, VATEX_EU_151, VATEX_EU_151_1A, VATEX_EU_151_1AA, VATEX_EU_151_1B, VATEX_EU_151_1C,
    VATEX_EU_151_1D, VATEX_EU_151_1E, VATEX_EU_159, VATEX_EU_309, VATEX_EU_AE, VATEX_EU_D, VATEX_EU_F,
    VATEX_EU_G, VATEX_EU_I, VATEX_EU_IC, VATEX_EU_O, VATEX_EU_J, VATEX_FR_FRANCHISE, VATEX_FR_CNWVAT,
}

/// <summary>Allowance reason, UNTDID 5189 (the value is the code).</summary>
public enum AllowanceReasonCodes
{
    BonusForWorksAheadOfSchedule = 41, OtherBonus = 42, ManufacturersConsumerDiscount = 60,
    DueToMilitaryStatus = 62, DueToWorkAccident = 63, SpecialAgreement = 64, ProductionErrorDiscount = 65,
    NewOutletDiscount = 66, SampleDiscount = 67, EndOfRangeDiscount = 68, IncotermDiscount = 70,
    PointOfSalesThresholdAllowance = 71, MaterialSurchargeDeduction = 88, Discount = 95, SpecialRebate = 100,
    FixedLongTerm = 102, Temporary = 103, Standard = 104, YearlyTurnover = 105,
}

/// <summary>Charge reason, UNTDID 7161.</summary>
public enum ChargeReasonCodes
{
    AA, AAA, AAC, AAD, AAF, AAH, AAI, AAS, AAT, AAV, AAY, AAZ, ABA, ABB, ABC, ABD, ABF, ABK, ABL, ABN, ABR,
    ABS, ABT, ABU, ACF, ACG, ACH, ACI, ACJ, ACK, ACL, ACM, ACS, ADC, ADE, ADJ, ADK, ADL, ADM, ADN, ADO, ADP,
    ADQ, ADR, ADT, ADW, ADY, ADZ, AEA, AEB, AEC, AED, AEF, AEH, AEI, AEJ, AEK, AEL, AEM, AEN, AEO, AEP, AES,
    AET, AEU, AEV, AEW, AEX, AEY, AEZ, AJ, AU, CA, CAB, CAD, CAE, CAF, CAI, CAJ, CAK, CAL, CAM, CAN, CAO,
    CAP, CAQ, CAR, CAS, CAT, CAU, CAV, CAW, CAX, CAY, CAZ, CD, CG, CS, CT, DAB, DAC, DAD, DAF, DAG, DAH,
    DAI, DAJ, DAK, DAL, DAM, DAN, DAO, DAP, DAQ, DL, EG, EP, ER, FAA, FAB, FAC, FC, FH, FI, GAA, HAA, HD,
    HH, IAA, IAB, ID, IF, IR, IS, KO, L1, LA, LAA, LAB, LF, MAE, MI, ML, NAA, OA, PA, PAA, PC, PL, RAB, RAC,
    RAD, RAF, RE, RF, RH, RV, SA, SAA, SAD, SAE, SAI, SG, SH, SM, SU, TAB, TAC, TT, TV, V1, V2, WH, XAA,
    YY, ZZZ,
}

/// <summary>Reference type qualifier, UNTDID 1153.</summary>
public enum ReferenceTypeCodes
{
    AAA, AAB, AAJ, AAK, AAL, AAM, ABO, ACE, ACW, AGO, ALO, API, AVV, AWR, BO, CAE, CR, CT, DL, DQ, FF, FI,
    GN, ICO, IV, LAN, LS, MA, MG, OI, ON, PID, PK, POR, PP, PQ, PW, QYR, RN, UC, UCN, VN, VR, WT, XA, YC,
    ZZZ,
}

/// <summary>Type of an additional referenced document, UNTDID 1001 subset.</summary>
public enum AdditionalReferencedDocumentTypeCode
{
    [EnumStringValue("50")] PriceSalesCatalogueResponse = 50,
    [EnumStringValue("130")] InvoiceDataSheet = 130,
    [EnumStringValue("916")] ReferenceDocument = 916,
}

/// <summary>Line status reason (sub-invoice lines, ZUGFeRD Extended).</summary>
public enum LineStatusReasonCodes { Unknown = 0, DETAIL, GROUP, INFORMATION }

/// <summary>Electronic address scheme (EAS).</summary>
public enum ElectronicAddressSchemeIdentifiers
{
    [EnumStringValue("EM")] EM,
    [EnumStringValue("0060")] DUNS,
    [EnumStringValue("0088")] GLN,
    [EnumStringValue("0204")] LeitwegID,
    [EnumStringValue("9930")] GermanyVatNumber,
}

/// <summary>Identification scheme of a global id (ISO 6523 ICD).</summary>
public enum GlobalIDSchemeIdentifiers
{
    [EnumStringValue("")] Unknown,
    [EnumStringValue("0021")] Swift,
    [EnumStringValue("0060")] DUNS,
    [EnumStringValue("0088")] GLN,
    [EnumStringValue("0160")] GTIN,
    [EnumStringValue("0204")] LeitwegID,
}

/// <summary>Units of measure, UN/ECE Recommendation 20 (and 21 for packages).</summary>
public enum QuantityCodes
{
    ANN, C62, CMK, CMQ, CMT, CT, DAY, DZN, E48, GRM, H87, HAR, HLT, HUR, KGM, KMT, KWH, KWT, LS, LTR, MGM,
    MIN, MLT, MMK, MMT, MON, MTK, MTQ, MTR, MWH, NAR, NPR, P1, PR, QAN, SEC, SET, TNE, WEE, XBE, XBG, XBO,
    XBX, XCT, XPA, XPK, XPX, XRO, XSA, XST, XTU, ZZ,
}

/// <summary>Currencies, ISO 4217.</summary>
public enum CurrencyCodes
{
    AED, AFN, ALL, AMD, ANG, AOA, ARS, AUD, AWG, AZN, BAM, BBD, BDT, BGN, BHD, BIF, BMD, BND, BOB, BRL, BSD,
    BTN, BWP, BYN, BZD, CAD, CDF, CHF, CLP, CNY, COP, CRC, CUP, CVE, CZK, DJF, DKK, DOP, DZD, EGP, ERN, ETB,
    EUR, FJD, FKP, GBP, GEL, GHS, GIP, GMD, GNF, GTQ, GYD, HKD, HNL, HTG, HUF, IDR, ILS, INR, IQD, IRR, ISK,
    JMD, JOD, JPY, KES, KGS, KHR, KMF, KPW, KRW, KWD, KYD, KZT, LAK, LBP, LKR, LRD, LSL, LYD, MAD, MDL, MGA,
    MKD, MMK, MNT, MOP, MRU, MUR, MVR, MWK, MXN, MYR, MZN, NAD, NGN, NIO, NOK, NPR, NZD, OMR, PAB, PEN, PGK,
    PHP, PKR, PLN, PYG, QAR, RON, RSD, RUB, RWF, SAR, SBD, SCR, SDG, SEK, SGD, SHP, SLE, SOS, SRD, SSP, STN,
    SVC, SYP, SZL, THB, TJS, TMT, TND, TOP, TRY, TTD, TWD, TZS, UAH, UGX, USD, UYU, UZS, VES, VND, VUV, WST,
    XAF, XCD, XOF, XPF, YER, ZAR, ZMW, ZWL,
}

/// <summary>Countries, ISO 3166-1 alpha-2.</summary>
public enum CountryCodes
{
    AD, AE, AF, AG, AI, AL, AM, AO, AQ, AR, AS, AT, AU, AW, AX, AZ, BA, BB, BD, BE, BF, BG, BH, BI, BJ, BL,
    BM, BN, BO, BQ, BR, BS, BT, BV, BW, BY, BZ, CA, CC, CD, CF, CG, CH, CI, CK, CL, CM, CN, CO, CR, CU, CV,
    CW, CX, CY, CZ, DE, DJ, DK, DM, DO, DZ, EC, EE, EG, EH, ER, ES, ET, FI, FJ, FK, FM, FO, FR, GA, GB, GD,
    GE, GF, GG, GH, GI, GL, GM, GN, GP, GQ, GR, GS, GT, GU, GW, GY, HK, HM, HN, HR, HT, HU, ID, IE, IL, IM,
    IN, IO, IQ, IR, IS, IT, JE, JM, JO, JP, KE, KG, KH, KI, KM, KN, KP, KR, KW, KY, KZ, LA, LB, LC, LI, LK,
    LR, LS, LT, LU, LV, LY, MA, MC, MD, ME, MF, MG, MH, MK, ML, MM, MN, MO, MP, MQ, MR, MS, MT, MU, MV, MW,
    MX, MY, MZ, NA, NC, NE, NF, NG, NI, NL, NO, NP, NR, NU, NZ, OM, PA, PE, PF, PG, PH, PK, PL, PM, PN, PR,
    PS, PT, PW, PY, QA, RE, RO, RS, RU, RW, SA, SB, SC, SD, SE, SG, SH, SI, SJ, SK, SL, SM, SN, SO, SR, SS,
    ST, SV, SX, SY, SZ, TC, TD, TF, TG, TH, TJ, TK, TL, TM, TN, TO, TR, TT, TV, TW, TZ, UA, UG, UM, US, UY,
    UZ, VA, VC, VE, VG, VI, VN, VU, WF, WS, XI, YE, YT, ZA, ZM, ZW,
}

/// <summary>Conversion between enum members and their code values.</summary>
internal static class Codes
{
    /// <summary>The code of a member: its EnumStringValue, else the number for numeric code lists, else the name.</summary>
    public static string Code<T>(T value) where T : struct, Enum
    {
        var field = typeof(T).GetField(value.ToString());
        var attr = field?.GetCustomAttribute<EnumStringValueAttribute>();
        if (attr != null) return attr.Value;
        if (typeof(T) == typeof(PaymentMeansTypeCodes) || typeof(T) == typeof(AllowanceReasonCodes))
            return Convert.ToInt32(value).ToString();
        if (typeof(T) == typeof(TaxExemptionReasonCodes))
            return value.ToString().Replace('_', '-');
        return value.ToString();
    }

    /// <summary>The member for a code, or null when the list has no such code.</summary>
    public static T? Parse<T>(string? code) where T : struct, Enum
    {
        code = code?.Trim();
        if (string.IsNullOrEmpty(code)) return null;
        foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            var attr = field.GetCustomAttribute<EnumStringValueAttribute>();
            if (attr != null && attr.Value == code) return (T)field.GetValue(null)!;
        }
        if (int.TryParse(code, out int number))
            return (typeof(T) == typeof(PaymentMeansTypeCodes) || typeof(T) == typeof(AllowanceReasonCodes))
                   && Enum.IsDefined(typeof(T), number) ? (T)Enum.ToObject(typeof(T), number) : null;
        return char.IsLetter(code[0]) && Enum.TryParse<T>(code.Replace('-', '_'), true, out var parsed)
               && Enum.IsDefined(parsed) ? parsed : null;
    }
}
