using System.Xml.Linq;
using MelroLia;
using Xunit;

namespace AZG.Tests.MelroLia;

public class SepaCreditTransferFileTests
{
    [Fact]
    public void Payments_OfADay_ShareOneFile_WithSums_AndNoDuplicates()
    {
        string dir = Path.Combine(Path.GetTempPath(), "azg-sepa-" + Guid.NewGuid().ToString("N"));
        var debtor = new SepaDebtor { Name = "Muster GmbH", Iban = "DE89370400440532013000", Bic = "COBADEFFXXX" };
        SepaPayment Payment(string iban, decimal amount, string text) => new SepaPayment
        {
            Debtor = debtor, ExecutionDate = new DateTime(2025, 4, 2), CreditorName = "Lieferant", CreditorIban = iban, Amount = amount, RemittanceInformation = text
        };
        var day = new DateTime(2025, 4, 1);
        try
        {
            Assert.Equal(SepaCreditTransferFile.AddResult.Added, SepaCreditTransferFile.AddPayment(dir, day, Payment("AT611904300234573201", 100.5m, "RE-1"), DateTime.Now, out string path));
            Assert.Equal(SepaCreditTransferFile.AddResult.Added, SepaCreditTransferFile.AddPayment(dir, day, Payment("AT611904300234573201", 20m, "RE-2"), DateTime.Now, out _));
            Assert.Equal(SepaCreditTransferFile.AddResult.AlreadyInFile, SepaCreditTransferFile.AddPayment(dir, day, Payment("AT611904300234573201", 100.5m, "RE-1"), DateTime.Now, out _));

            XNamespace ns = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03";
            XElement grpHdr = XDocument.Load(path).Root!.Element(ns + "CstmrCdtTrfInitn")!.Element(ns + "GrpHdr")!;
            Assert.Equal("2", (string)grpHdr.Element(ns + "NbOfTxs"));
            Assert.Equal("120.50", (string)grpHdr.Element(ns + "CtrlSum"));
            Assert.Equal(Path.Combine(dir, SepaCreditTransferFile.GetFileName(day)), path);
        }
        finally
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void Texts_AreCleaned_AndThePurposeKeepsTo140Characters()
    {
        Assert.Equal("Muster GmbH", SepaText.CleanText("Muster \U0001F600 GmbH", 70, false));
        Assert.Equal("RE-1/2", SepaText.CleanReference("RE##1//2"));
        var invoice = new SepaInvoiceData { Currency = "EUR", InvoiceId = "RE-1", InvoiceDate = DateTime.Today, GrandTotalAmount = 100m, PayeeIban = "DE89370400440532013000", SellerName = "Lieferant",
            PaymentReference = new string('x', 200), CashDiscounts = new List<SepaCashDiscount> { new SepaCashDiscount { Days = 30, Percent = 2m } } };
        var settings = new SepaPlanSettings { Debtor = new SepaDebtor { Name = "Muster", Iban = "AT611904300234573201" }, UseCashDiscount = true, BusinessDaysBeforeDueDate = 0 };
        Assert.Equal(140, SepaPaymentPlanner.Plan(invoice, settings, DateTime.Today).Payment.RemittanceInformation.Length);
    }
}
