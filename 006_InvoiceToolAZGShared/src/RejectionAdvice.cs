/*
 * Maps free-text rejection reasons to Advice records by scanning an ordered table of regular
 * expressions and letting the first match build the result. Classify strips a dash-prefixed
 * header, tests each rule in array order and falls back to AdviceKind.Other. ClassifyAll runs
 * Classify over non-blank reasons, then drops TextCheckAmount advice when line-check or
 * total-mismatch advice is also present. The rule table is static and never reassigned after type
 * initialization, so calls share no mutable state.
 */
using System.Text.RegularExpressions;

namespace PrisaRel;

/// <summary>
/// Produz um conselho acionável a partir da razão de rejeição.
/// A ordem do array é semântica: o primeiro padrão que casa vence — TextCheck_Total
/// precede TextCheck e TotalFaturaVazio precede TotalFatura.
/// </summary>
public static class RejectionAdvice
{
    /// <summary>
    /// Each rule pairs an unanchored, case-sensitive regex with a factory that receives the
    /// already-stripped reason. Because matching is a substring search, a reason such as "X
    /// NumeroFatura Duplicate" hits the Duplicate rule, since that rule leads the array. The
    /// lookahead in IHubExecutionValidatorExit(?!3) makes "IHubExecutionValidatorExit3" skip that
    /// rule and go on to later rules.
    /// </summary>
    private static readonly (Regex Pattern, Func<string, Advice> Build)[] Rules =
    {
        (Pattern("Duplicate"),
            raw => new(raw, AdviceKind.Duplicate, Actions(AdviceAction.Reprocess))),
        (Pattern("IHubCancelledMixedVat"),
            raw => new(raw, AdviceKind.Filter, Actions(AdviceAction.ProfilePage), null, 3)),
        (Pattern("IHubExecutionValidatorExit(?!3)"),
            raw => new(raw, AdviceKind.Validator, Actions(AdviceAction.Report), null, null,
                "belravik-enterprise-integrations-ihub-execution-validator")),
        (Pattern("ValidadorPDFA"),
            raw => new(raw, AdviceKind.PdfA, Actions())),
        (Pattern("IHubSignatureExceedsEnforcement"),
            raw => new(raw, AdviceKind.Signed, Actions(AdviceAction.ProfilePage), null, 6)),
        (Pattern("ValidadorPassword"),
            raw => new(raw, AdviceKind.Password, Actions())),
        (Pattern("NumeroFatura"),
            raw => new(raw, AdviceKind.InvoiceNo, Actions(AdviceAction.Request),
                "erros-de-validacao-de-numero-de-fatura-fje007")),
        (Pattern("DataFatura"),
            raw => new(raw, AdviceKind.InvoiceDate, Actions(AdviceAction.Request),
                "erros-de-validacao-de-data-de-fatura-fje008")),
        (Pattern("TextCheck_Total"),
            raw => new(raw, AdviceKind.TextCheckAmount, Actions(AdviceAction.Request),
                "erros-de-validacao-de-textcheck-fje017")),
        (Pattern("TextCheck"),
            raw => new(raw, AdviceKind.TextCheck, Actions(AdviceAction.Request))),
        (Pattern("ScanSuspected"),
            raw => new(raw, AdviceKind.Scan, Actions(AdviceAction.Help), null, null,
                "ia-extracao-de-dados-de-faturas")),
        (Pattern("ValidadorProforma"),
            raw => new(raw, AdviceKind.Proforma, Actions())),
        (Pattern("ValidadorMoeda"),
            raw => new(raw, AdviceKind.Currency, Actions())),
        (Pattern(@"Gemini_CodCabecalho|CodCabecalho"),
            raw => new(raw, AdviceKind.TableHeader, Actions(AdviceAction.Request),
                "tabelas-por-fornecedor", null, "FJE011")),
        (Pattern("Gemini_CodProduto|CodProduto|Quantidade|PrecoUnitario"),
            raw => new(raw, AdviceKind.LineCheck, Actions(AdviceAction.Request),
                "tabelas-por-fornecedor", null, "FJE011")),
        (Pattern("CodigoFaturaSubstituida"),
            raw => new(raw, AdviceKind.InvoiceNo, Actions(AdviceAction.Request),
                "erros-de-validacao-de-numero-de-fatura-fje007")),
        (Pattern("DataFatSubstituida"),
            raw => new(raw, AdviceKind.InvoiceDate, Actions(AdviceAction.Request),
                "erros-de-validacao-de-data-de-fatura-fje008")),
        (Pattern("LinhaCortada_CompradorNoSeller|LinhaCortada_CompradorSemVATID|LinhaCortada_CompradorSemPais"),
            raw => new(raw, AdviceKind.BuyerLineCut, Actions(AdviceAction.Request),
                "erros-de-validacao-de-comprador-com-campo-no-rodape-fje014")),
        (Pattern("Comprador_No_Seller|Comprador_Sem_VATID|Comprador_Sem_Pais"),
            raw => new(raw, AdviceKind.Buyer, Actions(AdviceAction.Request),
                "erros-de-validacao-de-comprador-com-campo-no-rodape-fje014")),
        (Pattern("IHubDivergenciaRoundingIva"),
            raw => new(raw, AdviceKind.VatRounding, Actions(AdviceAction.ProfilePage), null, 6)),
        (Pattern("IHubTaxRateWithoutLine"),
            raw => new(raw, AdviceKind.TaxRateWithoutLine, Actions(AdviceAction.Request),
                "tabelas-por-fornecedor")),
        (Pattern("IHubZeroRatePlaceOfSupply"),
            raw => new(raw, AdviceKind.ZeroRate, Actions(AdviceAction.ProfilePage, AdviceAction.Help), null, 4,
                "erros-de-validacao-de-taxa-de-iva")),
        (Pattern("IHubTaxNoteConflict"),
            raw => new(raw, AdviceKind.TaxNoteConflict, Actions(AdviceAction.Help), null, null,
                "erros-de-validacao-de-taxa-de-iva")),
        (Pattern("IHubBuyerVatIdMismatch"),
            raw => new(raw, AdviceKind.BuyerVatIdMissing, Actions(AdviceAction.Request),
                "erros-de-validacao-de-comprador-com-campo-no-rodape-fje014")),
        (Pattern("IHubDocumentAllowanceNotR13"),
            raw => new(raw, AdviceKind.DocumentAllowance, Actions())),
        (Pattern("TotalFaturaVazio"),
            raw => new(raw, AdviceKind.TotalMissing, Actions(AdviceAction.Request),
                TotalNoteLink(raw))),
        (Pattern("TotalFatura"),
            raw => new(raw, AdviceKind.TotalMismatch, Actions(AdviceAction.Request),
                "erros-de-validacao-de-textcheck-fje017"))
    };

    /// <summary>Cria o padrão culture-invariant.</summary>
    private static Regex Pattern(string alternation) =>
        new(alternation, RegexOptions.CultureInvariant);

    /// <summary>
    /// Returns the params array itself, so Actions() yields an empty array and keeps the rule
    /// lambdas short.
    /// </summary>
    private static AdviceAction[] Actions(params AdviceAction[] actions) => actions;

    /// <summary>
    /// Ajuda do TotalFaturaVazio varia com o início da razão.
    /// </summary>
    private static string TotalNoteLink(string raw)
    {
        string noteLink;
        // Where prefixes overlap, the longer one is checked first: "- None [IHubTotalDivergence]"
        // must precede "- None", and both must precede the generic "- " case, or the more specific
        // links would never be chosen. StartsWith(string) here compares using the current culture.
        // For example, "TotalFaturaVazio - None" gives the fje-0_7 link, while a reason where
        // TotalFaturaVazio appears only mid-text reaches the final else.
        if (raw.StartsWith("TotalFaturaVazio - reference"))
            noteLink = "erros-de-validacao-de-textcheck-fje017";
        else if (raw.StartsWith("TotalFaturaVazio - number"))
            noteLink = "erros-de-validacao-de-textcheck-fje017";
        else if (raw.StartsWith("TotalFaturaVazio - None [IHubTotalDivergence]"))
            noteLink = "errostotalfatura";
        else if (raw.StartsWith("TotalFaturaVazio - None"))
            noteLink = "erros-de-textcheck-de-total-da-fatura-erp-fje-0_7-st";
        else if (raw.StartsWith("TotalFaturaVazio - "))
            noteLink = "errostotalfatura";
        else
            noteLink = "erros-de-validacao-de-textcheck-fje017";
        return noteLink;
    }

    public static Advice Classify(string reason)
    {
        // A reason beginning with "-" carries an 11-character prefix that is cut off before
        // matching. Such a reason must be at least 11 characters long, or the range slice throws
        // ArgumentOutOfRangeException. A null reason throws before any rule runs.
        var codigoCampo = reason.StartsWith("-", StringComparison.Ordinal)
            ? reason[11..]
            : reason;

        // The first matching rule wins, and the Advice it builds carries the stripped text, not
        // the original reason.
        foreach (var (pattern, build) in Rules)
        {
            if (pattern.IsMatch(codigoCampo))
                return build(codigoCampo);
        }

        // When no rule matched, the result keeps the stripped text with kind Other and no actions.
        return new Advice(codigoCampo, AdviceKind.Other, Array.Empty<AdviceAction>());
    }

    /// <summary>
    /// Classifica várias razões e evita poluição: quando há LineCheck ou TotalMismatch,
    /// os conselhos TextCheckAmount são descartados.
    /// </summary>
    public static List<Advice> ClassifyAll(IEnumerable<string> reasons)
    {
        // Null, empty and whitespace-only reasons are dropped before Classify, so they never
        // produce Other entries. The remaining reasons keep their input order.
        var advices = reasons.Where(r => !string.IsNullOrWhiteSpace(r)).Select(Classify).ToList();

        // For example, reasons classified as TextCheckAmount and TotalMismatch return only the
        // TotalMismatch advice. If neither trigger kind is present, every TextCheckAmount advice
        // is kept.
        if (advices.Any(a => a.Kind == AdviceKind.LineCheck || a.Kind == AdviceKind.TotalMismatch))
            return advices.Where(a => a.Kind != AdviceKind.TextCheckAmount).ToList();

        return advices;
    }
}
