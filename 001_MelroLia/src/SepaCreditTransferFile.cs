using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace MelroLia
{
    /// <summary>
    /// Collects the credit transfers of one processing day in a SEPA file (ISO 20022 pain.001.001.03):
    /// one payment information block per debtor account and execution date, one transaction per invoice.
    /// </summary>
    public static class SepaCreditTransferFile
    {
        public enum AddResult
        {
            Added,
            AlreadyInFile
        }

        private static readonly XNamespace Ns = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03";

        /// <summary>File name of the SEPA file of a processing date.</summary>
        public static string GetFileName(DateTime processedDate)
        {
            return $"SEPA-Ueberweisungen_{processedDate:yyyy-MM-dd}.xml";
        }

        /// <summary>
        /// Adds the payment to the SEPA file of the processing date in the folder (created if new). A transaction with the same
        /// debtor, creditor account, amount, execution date and remittance information is not added twice (AlreadyInFile).
        /// Throws XmlException / InvalidDataException if an existing file is not a SEPA credit transfer file.
        /// </summary>
        public static AddResult AddPayment(string folder, DateTime processedDate, SepaPayment payment, DateTime now, out string filePath)
        {
            Directory.CreateDirectory(folder);
            filePath = Path.Combine(folder, GetFileName(processedDate));

            XDocument doc;
            XElement cstmrCdtTrfInitn;
            if (File.Exists(filePath))
            {
                doc = XDocument.Load(filePath);
                cstmrCdtTrfInitn = doc.Root?.Element(Ns + "CstmrCdtTrfInitn") ?? throw new InvalidDataException(filePath);
            }
            else
            {
                cstmrCdtTrfInitn = new XElement(Ns + "CstmrCdtTrfInitn",
                    new XElement(Ns + "GrpHdr",
                        new XElement(Ns + "MsgId", "AZG-" + now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture)),
                        new XElement(Ns + "CreDtTm", now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)),
                        new XElement(Ns + "NbOfTxs", "0"),
                        new XElement(Ns + "CtrlSum", "0.00"),
                        new XElement(Ns + "InitgPty", new XElement(Ns + "Nm", payment.Debtor.Name))));
                doc = new XDocument(new XDeclaration("1.0", "UTF-8", null), new XElement(Ns + "Document", cstmrCdtTrfInitn));
            }

            string executionDate = payment.ExecutionDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            string amount = payment.Amount.ToString("0.00", CultureInfo.InvariantCulture);
            XElement pmtInf = cstmrCdtTrfInitn.Elements(Ns + "PmtInf").FirstOrDefault(p =>
                (string)p.Element(Ns + "ReqdExctnDt") == executionDate
                && (string)p.Element(Ns + "DbtrAcct")?.Element(Ns + "Id")?.Element(Ns + "IBAN") == payment.Debtor.Iban);

            if (pmtInf != null && pmtInf.Elements(Ns + "CdtTrfTxInf").Any(tx =>
                    (string)tx.Element(Ns + "CdtrAcct")?.Element(Ns + "Id")?.Element(Ns + "IBAN") == payment.CreditorIban
                    && (string)tx.Element(Ns + "Amt")?.Element(Ns + "InstdAmt") == amount
                    && (string)tx.Element(Ns + "RmtInf")?.Element(Ns + "Ustrd") == (payment.RemittanceInformation ?? string.Empty)))
            {
                return AddResult.AlreadyInFile;
            }

            if (pmtInf == null)
            {
                int number = cstmrCdtTrfInitn.Elements(Ns + "PmtInf").Count() + 1;
                pmtInf = new XElement(Ns + "PmtInf",
                    new XElement(Ns + "PmtInfId", $"PMT-{processedDate:yyyyMMdd}-{number}"),
                    new XElement(Ns + "PmtMtd", "TRF"),
                    new XElement(Ns + "NbOfTxs", "0"),
                    new XElement(Ns + "CtrlSum", "0.00"),
                    new XElement(Ns + "PmtTpInf", new XElement(Ns + "SvcLvl", new XElement(Ns + "Cd", "SEPA"))),
                    new XElement(Ns + "ReqdExctnDt", executionDate),
                    new XElement(Ns + "Dbtr", new XElement(Ns + "Nm", payment.Debtor.Name)),
                    new XElement(Ns + "DbtrAcct", new XElement(Ns + "Id", new XElement(Ns + "IBAN", payment.Debtor.Iban))),
                    new XElement(Ns + "DbtrAgt", new XElement(Ns + "FinInstnId", string.IsNullOrEmpty(payment.Debtor.Bic)
                        ? new XElement(Ns + "Othr", new XElement(Ns + "Id", "NOTPROVIDED"))
                        : new XElement(Ns + "BIC", payment.Debtor.Bic))),
                    new XElement(Ns + "ChrgBr", "SLEV"));
                cstmrCdtTrfInitn.Add(pmtInf);
            }

            XElement cdtr = new XElement(Ns + "Cdtr", new XElement(Ns + "Nm", payment.CreditorName));
            if (!string.IsNullOrEmpty(payment.CreditorCountry))
            {
                XElement address = new XElement(Ns + "PstlAdr");
                if (!string.IsNullOrEmpty(payment.CreditorStreet)) address.Add(new XElement(Ns + "StrtNm", payment.CreditorStreet));
                if (!string.IsNullOrEmpty(payment.CreditorPostCode)) address.Add(new XElement(Ns + "PstCd", payment.CreditorPostCode));
                if (!string.IsNullOrEmpty(payment.CreditorTown)) address.Add(new XElement(Ns + "TwnNm", payment.CreditorTown));
                address.Add(new XElement(Ns + "Ctry", payment.CreditorCountry));
                cdtr.Add(address);
            }

            XElement tx = new XElement(Ns + "CdtTrfTxInf",
                new XElement(Ns + "PmtId", new XElement(Ns + "EndToEndId", string.IsNullOrEmpty(payment.EndToEndId) ? "NOTPROVIDED" : payment.EndToEndId)),
                new XElement(Ns + "Amt", new XElement(Ns + "InstdAmt", new XAttribute("Ccy", "EUR"), amount)));
            if (!string.IsNullOrEmpty(payment.CreditorBic))
                tx.Add(new XElement(Ns + "CdtrAgt", new XElement(Ns + "FinInstnId", new XElement(Ns + "BIC", payment.CreditorBic))));
            tx.Add(cdtr,
                new XElement(Ns + "CdtrAcct", new XElement(Ns + "Id", new XElement(Ns + "IBAN", payment.CreditorIban))),
                new XElement(Ns + "RmtInf", new XElement(Ns + "Ustrd", payment.RemittanceInformation ?? string.Empty)));
            pmtInf.Add(tx);

            UpdateSums(pmtInf, pmtInf.Elements(Ns + "CdtTrfTxInf"));
            UpdateSums(cstmrCdtTrfInitn.Element(Ns + "GrpHdr"), cstmrCdtTrfInitn.Elements(Ns + "PmtInf").SelectMany(p => p.Elements(Ns + "CdtTrfTxInf")));

            StringBuilder xml = new StringBuilder();
            using (StringWriter writer = new Utf8StringWriter(xml)) doc.Save(writer);
            FileHelper.WriteAllTextViaTemp(filePath, xml.ToString(), new UTF8Encoding(false), true);
            return AddResult.Added;
        }

        private static void UpdateSums(XElement parent, IEnumerable<XElement> transactions)
        {
            List<XElement> list = transactions.ToList();
            decimal sum = list.Sum(t => decimal.Parse((string)t.Element(Ns + "Amt").Element(Ns + "InstdAmt"), CultureInfo.InvariantCulture));
            parent.Element(Ns + "NbOfTxs").Value = list.Count.ToString(CultureInfo.InvariantCulture);
            parent.Element(Ns + "CtrlSum").Value = sum.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private sealed class Utf8StringWriter : StringWriter
        {
            public Utf8StringWriter(StringBuilder sb) : base(sb, CultureInfo.InvariantCulture) { }
            public override Encoding Encoding => Encoding.UTF8;
        }
    }
}
