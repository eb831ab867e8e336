using System.Linq;
using System.Text;
using MelroLia;
using Xunit;

namespace AZG.Tests.Validation;

public class ValidationServiceTests
{
    // A hand-written ZUGFeRD 2 / Factur-X EN 16931 invoice (CII): one line of 200.00 EUR plus 19 % VAT.
    private const string Invoice = """
        <?xml version="1.0" encoding="UTF-8"?>
        <rsm:CrossIndustryInvoice xmlns:rsm="urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100" xmlns:ram="urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100" xmlns:udt="urn:un:unece:uncefact:data:standard:UnqualifiedDataType:100">
          <rsm:ExchangedDocumentContext><ram:GuidelineSpecifiedDocumentContextParameter><ram:ID>urn:cen.eu:en16931:2017#compliant#urn:factur-x.eu:1p0:en16931</ram:ID></ram:GuidelineSpecifiedDocumentContextParameter></rsm:ExchangedDocumentContext>
          <rsm:ExchangedDocument><ram:ID>RE-2026-0042</ram:ID><ram:TypeCode>380</ram:TypeCode><ram:IssueDateTime><udt:DateTimeString format="102">20261201</udt:DateTimeString></ram:IssueDateTime></rsm:ExchangedDocument>
          <rsm:SupplyChainTradeTransaction>
            <ram:IncludedSupplyChainTradeLineItem><ram:SpecifiedLineTradeSettlement><ram:SpecifiedTradeSettlementLineMonetarySummation><ram:LineTotalAmount>200.00</ram:LineTotalAmount></ram:SpecifiedTradeSettlementLineMonetarySummation></ram:SpecifiedLineTradeSettlement></ram:IncludedSupplyChainTradeLineItem>
            <ram:ApplicableHeaderTradeAgreement>
              <ram:SellerTradeParty><ram:Name>Muster GmbH</ram:Name><ram:PostalTradeAddress><ram:CountryID>DE</ram:CountryID></ram:PostalTradeAddress></ram:SellerTradeParty>
              <ram:BuyerTradeParty><ram:Name>Kunde AG</ram:Name><ram:PostalTradeAddress><ram:CountryID>DE</ram:CountryID></ram:PostalTradeAddress></ram:BuyerTradeParty>
            </ram:ApplicableHeaderTradeAgreement>
            <ram:ApplicableHeaderTradeSettlement>
              <ram:InvoiceCurrencyCode>EUR</ram:InvoiceCurrencyCode>
              <ram:SpecifiedTradeSettlementHeaderMonetarySummation><ram:LineTotalAmount>200.00</ram:LineTotalAmount><ram:TaxBasisTotalAmount>200.00</ram:TaxBasisTotalAmount><ram:TaxTotalAmount currencyID="EUR">38.00</ram:TaxTotalAmount><ram:GrandTotalAmount>238.00</ram:GrandTotalAmount><ram:DuePayableAmount>238.00</ram:DuePayableAmount></ram:SpecifiedTradeSettlementHeaderMonetarySummation>
            </ram:ApplicableHeaderTradeSettlement>
          </rsm:SupplyChainTradeTransaction>
        </rsm:CrossIndustryInvoice>
        """;

    [Fact]
    public void ValidInvoicePasses_CopyWithoutNumberAndWrongTotalFailsWithItsRules_ReportsNameThem()
    {
        var options = new OptionsValidation();
        ValidationResult valid = ValidationService.Validate(Encoding.UTF8.GetBytes(Invoice), "rechnung.xml", options);
        Assert.Equal(ValidationStatus.Valid, valid.Status);

        string broken = Invoice.Replace("<ram:ID>RE-2026-0042</ram:ID>", string.Empty)
                               .Replace("<ram:GrandTotalAmount>238.00", "<ram:GrandTotalAmount>248.00");
        ValidationResult invalid = ValidationService.Validate(Encoding.UTF8.GetBytes(broken), "rechnung.xml", options);
        Assert.Equal(ValidationStatus.Invalid, invalid.Status);
        Assert.Contains("BR-02", invalid.Findings.Select(f => f.RuleId));
        Assert.Contains("BR-CO-15", invalid.Findings.Select(f => f.RuleId));

        foreach (string report in new[] { ValidationReportWriter.BuildHtml(null, invalid), ValidationReportWriter.BuildPlainText(null, invalid), ValidationReportWriter.BuildXml(null, invalid) })
        {
            Assert.Contains("BR-CO-15", report);
        }
        Assert.Contains("Gültig", ValidationReportWriter.BuildPlainText(null, valid));
    }
}
