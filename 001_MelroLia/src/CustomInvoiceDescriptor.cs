/*
 * Reads payment discount and penalty terms, a name and a copy flag from an electronic invoice XML
 * given as bytes, and fills the DiscountProvider and PenaltyProvider collections on the instance.
 * TryReadInvoiceData loads the bytes twice. The ZUGFeRD InvoiceDescriptor load supplies currency,
 * invoice date and due payable amount. The XmlDocument load supplies the root's namespace
 * declarations, which are kept in the namespaces field and registered with an XmlNamespaceManager.
 * Whether an rsm prefix is declared decides which ReadSpreadPaymentData overload runs, and both
 * end in ReadDiscountAndPenaltyData, which parses '#'-separated tagged text. The private lookup
 * helpers read the namespaces field, so they need TryReadInvoiceData to have set it first.
 */
using FlexCel.Core;
using s2industries.ZUGFeRD;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelroLia
{
    /// <summary>
    /// Holds the results of reads; repeated calls to TryReadInvoiceData overwrite Name and
    /// CopyIndicator but keep adding to the same providers, which are never cleared here.
    /// </summary>
    public class CustomInvoiceDescriptor
    {
        #region fields

        /// <summary>
        /// Set to true only on the success paths of TryReadInvoiceData; a failed read leaves it as
        /// it was rather than resetting it.
        /// </summary>
        private bool hasSuccessfullyRead;
        /// <summary>
        /// Maps each prefix declared on the root element to its namespace, with a default
        /// declaration under the empty key; null until TryReadInvoiceData sets it, and
        /// SelectNodeList and SelectSingleNode (for relative paths) dereference it.
        /// </summary>
        private Dictionary<string, XNamespace>? namespaces;

        #endregion fields

        #region static methods

        /// <summary>
        /// Liefert die Beschreibung des InvoiceType.
        /// </summary>
        /// <param name="invoiceType">Numerischer Typencode.</param>
        /// <returns>Textbeschreibung.</returns>
        public static string GetInvoiceTypeDescription(int invoiceType)
            => invoiceType switch
            {
                384 => SharedGlobalStrings.InvoiceType_384_Corrected,
                385 => SharedGlobalStrings.InvoiceType_385_Consolidated,
                326 => SharedGlobalStrings.InvoiceType_326_Partial,
                380 => SharedGlobalStrings.InvoiceType_380_Commercial,
                381 => SharedGlobalStrings.InvoiceType_381_CreditNote,
                383 => SharedGlobalStrings.InvoiceType_383_Debit,
                386 => SharedGlobalStrings.InvoiceType_386_Prepayment,
                387 => SharedGlobalStrings.InvoiceType_387_HirePeriod,
                388 => SharedGlobalStrings.InvoiceType_388_Simplified,
                389 => SharedGlobalStrings.InvoiceType_389_SelfBilled,
                -1 => SharedGlobalStrings.InvoiceType_InvalidNumber,
                84 => SharedGlobalStrings.InvoiceType_ForeignTradeChanges,
                204 => SharedGlobalStrings.InvoiceType_204_Payment,
                325 => SharedGlobalStrings.InvoiceType_325_Proforma,
                261 => SharedGlobalStrings.InvoiceType_261_SelfBilledCN,
                457 => SharedGlobalStrings.InvoiceType_457_Lease,
                575 => SharedGlobalStrings.InvoiceType_575_Insur,
                623 => SharedGlobalStrings.InvoiceType_623_Forward,
                780 => SharedGlobalStrings.InvoiceType_780_Bids,
                935 => SharedGlobalStrings.InvoiceType_935_Claim,
                751 => SharedGlobalStrings.InvoiceType_751_Commission,
                _ => SharedGlobalStrings.InvoiceType_380_Commercial
            };

        #endregion static methods

        #region structors

        /// <summary>
        /// Name starts empty so it is not null before a read.
        /// </summary>
        public CustomInvoiceDescriptor()
        {
            Name = string.Empty;
        }

        #endregion structors

        #region properties

        /// <summary>
        /// Becomes true or false from the first ram:CopyIndicator element whose text starts with
        /// true or false; a missing element or any other text gives false.
        /// </summary>
        public bool CopyIndicator { get; set; }

        /// <summary>
        /// Written only when the root declares an rsm prefix: the text of the first ram:Name
        /// element if not blank, else of the first ram:Description, else empty.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Receives discounts both from structured payment terms and from tagged description text.
        /// </summary>
        public DiscountProvider DiscountProvider { get; set; } = new DiscountProvider();

        /// <summary>
        /// Gets or sets the penalty provider.
        /// </summary>
        /// <value>The penalty provider.</value>
        public PenaltyProvider PenaltyProvider { get; set; } = new PenaltyProvider();

        /// <summary>
        /// Gets or sets a value indicating whether [was successfully read].
        /// </summary>
        /// <value><c>true</c> if [was successfully read]; otherwise, <c>false</c>.</value>
        public bool HasSuccessfullyRead
        {
            get => hasSuccessfullyRead;
            set => hasSuccessfullyRead = value;
        }

        #endregion properties

        #region public methods

        /// <summary>
        /// Rechnungsdaten lesen.
        /// </summary>
        /// <param name="xmlFileContent">The xml file content.</param>
        /// <param name="errorMsg">The error MSG.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool TryReadInvoiceData(byte[] xmlFileContent, out string errorMsg)
        {
            // Empty on success; on failure it holds the message of the inner exception when there
            // is one, else of the caught exception.
            errorMsg = string.Empty;

            try
            {
                using MemoryStream ms = new MemoryStream(xmlFileContent);
                // Loaded first so its currency, invoice date and due payable amount can serve as
                // fallbacks later; if it throws, the catch reports the error and nothing else is
                // read.
                var invoiceDescriptor = InvoiceDescriptor.Load(ms);
                // Rewinds the stream, because the library load consumed it and the XmlDocument
                // must read the same bytes from the start.
                ms.Position = 0;

                var xmlDocument = new XmlDocument();
                xmlDocument.Load(ms);

                var nsmgr = new XmlNamespaceManager(xmlDocument.DocumentElement.OwnerDocument.NameTable);
                // Reparsed as an XDocument only to enumerate the root element's namespace
                // declarations.
                var xd = System.Xml.Linq.XDocument.Parse(xmlDocument.OuterXml);

                // A default declaration (xmlns) has no namespace on its own name and is keyed by
                // the empty string; prefixed ones are keyed by their prefix. GroupBy with First
                // keeps one namespace per key, so ToDictionary cannot meet a duplicate key.
                namespaces = xd.Root.Attributes()
                    .Where(a => a.IsNamespaceDeclaration)
                    .GroupBy(a => a.Name.Namespace == XNamespace.None ? string.Empty : a.Name.LocalName, a => XNamespace.Get(a.Value))
                    .ToDictionary(g => g.Key, g => g.First());

                // Registering the empty key sets the manager's default namespace, yet XPath 1.0
                // still needs a prefix to match elements in that namespace.
                foreach (var key in namespaces.Keys)
                {
                    nsmgr.AddNamespace(key, namespaces[key].NamespaceName);
                }

                // BO
                nsmgr.AddNamespace("bo", "http://www.ebinterface.at/schema/7p0/base-objects/");
                nsmgr.AddNamespace("cb", "http://www.ebinterface.at/schema/7p1/common-base/");

                // ExcludeXml leaves out the built-in xml prefix, so the keys checked below are the
                // prefixes in scope on the manager.
                var namespaceList = nsmgr.GetNamespacesInScope(XmlNamespaceScope.ExcludeXml);

                // Documents without an rsm prefix (compared ignoring case) take a shorter path:
                // only payment term description text is parsed, Name is left untouched, and the
                // method returns early.
                if (!namespaceList.Keys.Any(n => n.ToLower() == "rsm"))
                {
                    if (!namespaceList.Keys.Any(n => n.ToLower() == "rsm"))
                    {
                        nsmgr.AddNamespace("rsm", "urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100");
                    }

                    // Binds ram to the Cross Industry Invoice aggregate namespace only when no ram
                    // prefix is already in scope, so a ram declared by the document keeps its own
                    // URI.
                    if (!namespaceList.Keys.Any(n => n.ToLower() == "ram"))
                    {
                        nsmgr.AddNamespace("ram", "urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100");
                    }

                    // Passing the root element selects the overload that reads only the text of
                    // every ram:SpecifiedTradePaymentTerms/ram:Description in the document.
                    ReadSpreadPaymentData(xmlDocument.DocumentElement, nsmgr, invoiceDescriptor);

                    CopyIndicator = GetBoolNullable(xmlDocument.DocumentElement,
                        "//ram:CopyIndicator", nsmgr, null) ?? false;
                    hasSuccessfullyRead = true;
                    return true;
                }

                // SelectNodeList returns null rather than an empty list, which is what lets ?? try
                // ram:TermsOfPaymentStructured when no ram:SpecifiedTradePaymentTerms is found; if
                // both are missing, paymentTerms is null and no structured entries are added.
                var paymentTerms =
                    SelectNodeList(xmlDocument.DocumentElement, "//ram:SpecifiedTradePaymentTerms", nsmgr) ??
                    SelectNodeList(xmlDocument.DocumentElement, "//ram:TermsOfPaymentStructured", nsmgr); // ferrari order

                ReadSpreadPaymentData(paymentTerms, nsmgr, invoiceDescriptor);
                // The path starts with //, so the first ram:Name in document order is taken, and a
                // blank one yields the empty default.
                Name = GetValue(xmlDocument.DocumentElement, "//ram:Name", nsmgr, string.Empty);

                if (string.IsNullOrEmpty(Name))
                {
                    Name = GetValue(xmlDocument.DocumentElement, "//ram:Description", nsmgr, string.Empty);
                }

                ReadCopyIndicator(xmlDocument.DocumentElement, nsmgr);

                hasSuccessfullyRead = true;
                return true;
            }
            catch (Exception ex)
            {
                // Unwraps one level so that a wrapping exception reports its cause's message.
                var innerException = ex.InnerException ?? ex;
                errorMsg = innerException.Message;
                return false;
            }
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// GetBoolNullable yields null for a missing element or for text not starting with true or
        /// false, and that becomes false here.
        /// </summary>
        private void ReadCopyIndicator(XmlElement invoice, XmlNamespaceManager nsmgr)
        {
            CopyIndicator = GetBoolNullable(invoice, "//ram:CopyIndicator", nsmgr, null) ?? false;
        }


        /// <summary>
        /// First pass: per payment terms node, records a Discount when discount terms are present,
        /// otherwise a Penalty when penalty terms are present. Second pass: joins the nodes'
        /// Description texts and parses them as tagged text too, so entries from both sources land
        /// in the same providers.
        /// </summary>
        private void ReadSpreadPaymentData(XmlNodeList? discountNodes, XmlNamespaceManager nsmgr,
            InvoiceDescriptor? invoiceDescriptor)
        {
            // With a null list the comparison against a null count is false, so the loop body
            // never runs.
            for (int i = 0; i < discountNodes?.Count; i++)
            {
                var node = discountNodes[i];

                // Discount
                try
                {
                    // Each block has its own empty catch, so a failure inside, such as a
                    // non-integer BasisPeriodMeasure reaching int.Parse, drops only that entry,
                    // and a failed discount block still lets the penalty block run for the same
                    // node.
                    var discountRateNode =
                        node.SelectSingleNode("ram:ApplicableTradePaymentDiscountTerms", nsmgr);

                    if (discountRateNode != null)
                    {
                        Discount discount = new Discount() { Currency = invoiceDescriptor.Currency.ToString() };
                        discount.PaymentTermsDescription =
                            GetValue(node, "ram:Description", nsmgr, string.Empty);
                        discount.PeriodInDays =
                            GetValue(discountRateNode, "ram:BasisPeriodMeasure", nsmgr, 0);
                        // An explicit DueDateDateTime on the terms node wins; otherwise the due
                        // date is the invoice date plus the period, e.g. a 14-day period gives
                        // invoice date + 14 days, and it stays null when the invoice has no date.
                        discount.DueDate = GetDateTimeNullable(node,
                            "ram:DueDateDateTime", nsmgr, null)
                            ?? invoiceDescriptor.InvoiceDate?.AddDays(discount.PeriodInDays);
                        discount.Percent =
                            GetDecimalNullable(discountRateNode, "ram:CalculationPercent", nsmgr, null);
                        // A missing BasisAmount falls back to the invoice's due payable amount.
                        discount.BasisAmount = GetDecimalNullable(discountRateNode,
                            "ram:BasisAmount", nsmgr, null) ?? invoiceDescriptor.DuePayableAmount;
                        DiscountProvider.Add(discount);
                        // Skips the penalty check, so a node carrying discount terms never also
                        // produces a penalty.
                        continue;
                    }
                }
                catch
                {
                }

                // Penalty
                try
                {
                    var penaltyRateNode = node.SelectSingleNode("ram:ApplicableTradePaymentPenaltyTerms", nsmgr);

                    if (penaltyRateNode != null)
                    {
                        Penalty penalty = new Penalty() { Currency = invoiceDescriptor.Currency.ToString() };
                        penalty.PaymentTermsDescription =
                            GetValue(node, "ram:Description", nsmgr, string.Empty);
                        penalty.PeriodInDays =
                            GetValue(penaltyRateNode, "ram:BasisPeriodMeasure", nsmgr, 0);
                        penalty.DueDate = GetDateTimeNullable(node,
                            "ram:DueDateDateTime", nsmgr, null)
                            ?? invoiceDescriptor.InvoiceDate?.AddDays(penalty.PeriodInDays);
                        penalty.Percent =
                            GetDecimalNullable(penaltyRateNode, "ram:CalculationPercent", nsmgr, null);
                        penalty.BasisAmount = GetDecimalNullable(penaltyRateNode,
                            "ram:BasisAmount", nsmgr, null) ?? invoiceDescriptor.DuePayableAmount;
                        PenaltyProvider.Add(penalty);
                    }
                }
                catch
                {
                }
            }

            // Blank descriptions are skipped and the rest are joined with new lines, which
            // ReadDiscountAndPenaltyData splits back into one entry per line.
            string allDiscounts = string.Empty;
            var currency = invoiceDescriptor.Currency.ToString();
            for (int i = 0; i < discountNodes?.Count; i++)
            {
                var discountText =
                    GetValue(discountNodes[i], "ram:Description", nsmgr, string.Empty);
                if (!string.IsNullOrWhiteSpace(discountText))
                {
                    allDiscounts += (string.IsNullOrEmpty(allDiscounts)) ?
                        discountText :
                        Environment.NewLine + discountText;
                }
            }
            ReadDiscountAndPenaltyData(allDiscounts,
                invoiceDescriptor.InvoiceDate,
                invoiceDescriptor.DuePayableAmount, currency);
        }


        /// <summary>
        /// Used when the root declares no rsm prefix; it reads no structured terms, only the text
        /// of each matching description element, which it joins with new lines and hands to
        /// ReadDiscountAndPenaltyData.
        /// </summary>
        private void ReadSpreadPaymentData(XmlElement xmlDocument, XmlNamespaceManager nsmgr,
            InvoiceDescriptor? invoiceDescriptor)
        {
            var discountNodes = SelectNodeList(xmlDocument,
                "//ram:SpecifiedTradePaymentTerms/ram:Description", nsmgr);

            string allDiscounts = string.Empty;
            for (int i = 0; i < discountNodes?.Count; i++)
            {
                var discountText = discountNodes[i].InnerText;
                if (!string.IsNullOrWhiteSpace(discountText))
                {
                    allDiscounts += (string.IsNullOrEmpty(allDiscounts)) ? discountText : Environment.NewLine + discountText;
                }
            }

            ReadDiscountAndPenaltyData(allDiscounts,
                invoiceDescriptor.InvoiceDate,
                invoiceDescriptor.DuePayableAmount,
                invoiceDescriptor.Currency.ToString());
        }


        /// <summary>
        /// A path starting with // is tried as is. Any other path is tried first behind each
        /// '//prefix:SupplyChainTradeTransaction/' built from the namespaces keys and last on its
        /// own; the prefixed forms start with // and so search from the document root, not below
        /// the given node. The first candidate that yields a node with non-blank text wins; null if
        /// none does.
        /// </summary>
        private XmlNode? SelectSingleNode(XmlNode? invoice, string path, XmlNamespaceManager nsmgr)
        {
            var tempPaths =
                path.StartsWith("//", StringComparison.Ordinal) ?
                [string.Empty] :
                namespaces.Keys.Select(key => "//" + key + ":SupplyChainTradeTransaction/").Append(string.Empty).ToArray();
            foreach (var name in tempPaths)
            {
                try
                {
                    var node = invoice?.SelectSingleNode(name + path, nsmgr);

                    // A node holding only whitespace counts as not found, so the next candidate is
                    // tried.
                    if (node != null && !string.IsNullOrWhiteSpace(node.InnerText))
                    {
                        return node;
                    }
                }
                catch (XPathException)
                {
                    // might occur due to missing namespace / path combination
                }
                catch (Exception)
                {
                    throw;
                }
            }

            return null;
        }

        /// <summary>
        /// Always builds the prefixed candidates, even for paths that start with //, and returns
        /// the first non-empty list; candidates the XPath parser rejects are skipped, and null
        /// means none matched.
        /// </summary>
        private XmlNodeList? SelectNodeList(XmlNode? invoice, string path, XmlNamespaceManager nsmgr)
        {
            foreach (var name in namespaces.Keys.Select(key => "//" + key + ":SupplyChainTradeTransaction/").Append(string.Empty).ToArray())
            {
                try
                {
                    var node = invoice?.SelectNodes(name + path, nsmgr);

                    if ((node != null) && (node.Count > 0))
                    {
                        return node;
                    }
                }
                catch (XPathException)
                {
                    // might occur due to missing namespace / path combination
                }
                catch (Exception)
                {
                    throw;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the text of the node SelectSingleNode finds, so blank elements already yield
        /// defaultValue.
        /// </summary>
        private string GetValue(XmlNode? node, string path, XmlNamespaceManager nsmgr, string defaultValue)
        {
            var result = SelectSingleNode(node, path, nsmgr);

            if (result != null)
            {
                return result.InnerText;
            }

            return defaultValue;
        }

        /// <summary>
        /// int.Parse uses the current culture and throws on text such as '14.5'; the callers in
        /// ReadSpreadPaymentData catch that.
        /// </summary>
        private int GetValue(XmlNode? node, string path, XmlNamespaceManager nsmgr, int defaultValue)
        {
            var result = SelectSingleNode(node, path, nsmgr);

            if (result != null)
            {
                return int.Parse(result.InnerText);
            }

            return defaultValue;
        }

        private decimal? GetDecimalNullable(XmlNode? node, string path, XmlNamespaceManager nsmgr, decimal? defaultValue)
        {
            var result = SelectSingleNode(node, path, nsmgr);
            if (result != null)
            {
                // NumberStyles.Any with the invariant culture reads '.' as the decimal point and
                // ',' as a group separator, so '2,5' becomes 25; unparseable text throws instead
                // of returning the default.
                return decimal.Parse(result.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture);
            }

            return defaultValue;
        }

        private bool? GetBoolNullable(XmlNode? node, string path, XmlNamespaceManager nsmgr, bool? defaultValue)
        {
            var result = SelectSingleNode(node, path, nsmgr);
            if (result != null)
            {
                // Only the start of the trimmed text is checked, ignoring case, so 'True' matches
                // but '1' or '0' fall through to defaultValue.
                if (result.InnerText.Trim().StartsWith("true", StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
                else if (result.InnerText.Trim().StartsWith("false", StringComparison.CurrentCultureIgnoreCase))
                {
                    return false;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Chooses the parse by the element's format attribute; every result has no time of day,
        /// since codes 102, 204 and 203 and the yyyy-MM-dd form give midnight and 19-character
        /// values are cut to their date.
        /// </summary>
        private DateTime? GetDateTimeNullable(XmlNode? node, string path, XmlNamespaceManager nsmgr, DateTime? defaultValue)
        {
            var result = SelectSingleNode(node, path, nsmgr);
            if (result != null)
            {
                var value = result.InnerText;
                // The matched node must be an element for this cast; a missing attribute leaves
                // format empty.
                var format = ((XmlElement)result).HasAttribute("format") ? result.Attributes["format"].InnerText : string.Empty;

                // Without a format attribute, an eight-character value is treated as code 102
                // (yyyyMMdd).
                if (string.IsNullOrEmpty(format) && value.Length == 8)
                {
                    format = "102"; // UN-Code (für 20251006)
                }

                switch (format)
                {
                    case "102":
                    {
                        if (DateTime.TryParseExact(value,
                                "yyyyMMdd", Thread.CurrentThread.CurrentCulture,
                                DateTimeStyles.None, out DateTime ret))
                        {
                            return ret;
                        }

                        return defaultValue;
                    }
                    // Appends a midnight time so that an eight-digit date fits the pattern; any
                    // other length fails TryParseExact and returns defaultValue.
                    case "204":
                    {
                        if (DateTime.TryParseExact(value + "00:00:00", "yyyyMMddHH:mm:ss",
                                Thread.CurrentThread.CurrentCulture, DateTimeStyles.None,
                                out DateTime ret))
                        {
                            return ret;
                        }

                        return defaultValue;
                    }
                    // Reads yyyyWW. January 4 always lies in week 1, so adding (week - 1) * 7 days
                    // reaches the requested week, and stepping back to its Monday gives the
                    // result. Trace for week 3: the anchor plus 14 days; if that is a Saturday, (6
                    // + 6) % 7 = 5, and going back 5 days reaches Monday. Short or non-numeric
                    // values throw and return defaultValue.
                    case "203":
                    {
                        try
                        {
                            var year = value.Substring(0, 4);
                            var week = value.Substring(4, 2);
                            DateTime newYear = new DateTime(int.Parse(year), 1, 4);
                            DateTime thursday = newYear.AddDays((int.Parse(week) - 1) * 7);
                            // Turns DayOfWeek (Sunday 0 to Saturday 6) into days since Monday:
                            // Monday gives 0, Sunday gives 6.
                            int adaptWeekStart = ((int)thursday.DayOfWeek + 6) % 7;
                            DateTime monday = thursday.AddDays(-adaptWeekStart);
                            return monday;
                        }
                        catch
                        {
                            return defaultValue;
                        }
                    }
                    default:
                    {
                        // Without a known code: ten characters with dashes at positions 4 and 7
                        // parse as yyyy-MM-dd, nineteen characters must match yyyy-MM-ddTHH:mm:ss,
                        // and any other length returns defaultValue.
                        if (value.Length == 10 && value[4] == '-' && value[7] == '-')
                        {
                            if (DateTime.TryParseExact(value, "yyyy-MM-dd",
                                    Thread.CurrentThread.CurrentCulture, DateTimeStyles.None,
                                    out DateTime ret))
                            {
                                return ret;
                            }

                            return defaultValue;
                        }
                        else if (value.Length == 19)
                        {
                            if (DateTime.TryParseExact(value, "yyyy-MM-ddTHH:mm:ss",
                                    Thread.CurrentThread.CurrentCulture, DateTimeStyles.None,
                                    out DateTime ret))
                            {
                                return ret.Date;
                            }

                            return defaultValue;
                        }
                        break;
                    }
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Entries are separated by new lines or ';' and split on '#'. Segment 0 picks the kind by
        /// prefix; segment 1 must read 'Skonto period N' or 'Skonto Tage N'; segment 2 must read
        /// 'Skonto percentage P' or 'Skonto percent P'; an optional segment 3 must read 'Skonto
        /// base amount B' or 'Skonto Basis Betrag B'. Entries that fit neither kind or fail a step
        /// are dropped without error.
        /// </summary>
        public void ReadDiscountAndPenaltyData(string? description, DateTime? invoiceDate,
            decimal? duePayableAmount, string? currency)
        {
            if (string.IsNullOrWhiteSpace(description))
            {
                return;
            }

            string[] discountStringArray = description.Split(
                [Environment.NewLine, ";"], StringSplitOptions.RemoveEmptyEntries);

            foreach (var discountString in discountStringArray)
            {
                var discountStringSegments = discountString.Trim().Split('#', StringSplitOptions.RemoveEmptyEntries);
                // Example: 'Skonto period#Skonto period 10#Skonto percent 2' gives PeriodInDays
                // 10, Percent 2, DueDate invoice date + 10 days and BasisAmount duePayableAmount,
                // because segment 3 is absent.
                if (IsDiscountTag(discountStringSegments, 0, out var discountLabel))
                {
                    Discount discount = new Discount() { Currency = currency };

                    // index++ walks segments 1, 2 and 3 in turn, and each step runs only when the
                    // one before succeeded.
                    int index = 1;
                    if (TryGetInt(discountStringSegments, index++, out var days))
                    {
                        if (TryGetDecimal(discountStringSegments, index++, out var percent))
                        {
                            // A missing basis segment is accepted and yields duePayableAmount; a
                            // present but unrecognised one rejects the whole entry.
                            if (TryGetDecimal(discountStringSegments, index++, duePayableAmount, out var basisAmount))
                            {
                                discount.PeriodInDays = days;
                                discount.Percent = percent;
                                discount.DueDate = invoiceDate?.AddDays(days);
                                discount.BasisAmount = basisAmount;
                                DiscountProvider.Add(discount);
                            }
                        }
                    }
                }
                else
                {
                    // Penalty entries read days, percent and basis from the same Skonto-labelled
                    // segments; only segment 0 differs.
                    if (IsPenaltyTag(discountStringSegments, 0, out var discountLabel2))
                    {
                        Penalty penalty = new Penalty() { Currency = currency };

                        int index = 1;
                        if (TryGetInt(discountStringSegments, index++, out var days))
                        {
                            if (TryGetDecimal(discountStringSegments, index++, out var percent))
                            {
                                if (TryGetDecimal(discountStringSegments, index++, duePayableAmount, out var basisAmount))
                                {
                                    penalty.PeriodInDays = days;
                                    penalty.Percent = percent;
                                    penalty.DueDate = invoiceDate?.AddDays(days);
                                    penalty.BasisAmount = basisAmount;
                                    PenaltyProvider.Add(penalty);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A prefix test ignoring case under the current culture, so 'Skonto period' alone or
        /// followed by other text qualifies.
        /// </summary>
        private static bool IsDiscountTag(string[] strings, int index, out string s)
        {
            return TryGetString(strings, index, out s)
                && (s.StartsWith("Skonto period", StringComparison.CurrentCultureIgnoreCase) ||
                    s.StartsWith("Skonto Tage", StringComparison.CurrentCultureIgnoreCase));
        }

        private static bool IsPenaltyTag(string[] stringArray, int index, out string s)
        {
            return TryGetString(stringArray, index, out s)
                && (s.StartsWith("Verzugstage", StringComparison.CurrentCultureIgnoreCase) ||
                    s.StartsWith("penaltyspan", StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// o stays 0 when the segment is missing or carries neither label.
        /// </summary>
        private static bool TryGetInt(string[] stringArray, int index, out int o)
        {
            o = 0;
            return TryGetString(stringArray, index, out var s) && (TryString2Int(s, "Skonto period", out o) || TryString2Int(s, "Skonto Tage", out o));
        }

        private static bool TryGetDecimal(string[] stringArray, int index, out decimal? d)
        {
            d = null;
            return TryGetString(stringArray, index, out var s) && (TryString2Decimal(s, "Skonto percentage", out d) ||
                                                                   TryString2Decimal(s, "Skonto percent", out d));
        }

        /// <summary>
        /// d starts at duePayableAmount, so an absent segment returns true with the invoice amount;
        /// a present segment must parse under one of the two basis labels, otherwise the result is
        /// false with d null.
        /// </summary>
        private static bool TryGetDecimal(string[] stringArray, int index, decimal? duePayableAmount, out decimal? d)
        {
            d = duePayableAmount;
            return !TryGetString(stringArray, index, out var s) || TryString2Decimal(s, "Skonto base amount", out d) ||
                   TryString2Decimal(s, "Skonto Basis Betrag", out d);
        }

        /// <summary>
        /// Returns false only when index is past the end; the text returned is trimmed.
        /// </summary>
        private static bool TryGetString(string[] stringArray, int index, out string s)
        {
            s = string.Empty;
            if (stringArray.Length < index + 1)
            {
                return false;
            }

            s = stringArray[index].Trim();
            return true;
        }

        /// <summary>
        /// The label test ignores case, but Replace removes the label only when written in the same
        /// case, so 'skonto period 10' keeps its label text and fails to parse; int.TryParse uses
        /// the current culture.
        /// </summary>
        private static bool TryString2Int(string s, string discountLabel, out int i)
        {
            s = s.Trim();
            if (s.StartsWith(discountLabel, StringComparison.CurrentCultureIgnoreCase))
            {
                var toParse = s.Replace(discountLabel, string.Empty).Trim();
                if (toParse is not null && int.TryParse(toParse, out var parsed))
                {
                    i = parsed;
                    return true;
                }
            }

            i = 0;
            return false;
        }

        /// <summary>
        /// Same label handling as TryString2Int; the number is read with the invariant culture, so
        /// '2.5' is two and a half.
        /// </summary>
        private static bool TryString2Decimal(string s, string discountLabel, out decimal? dec)
        {
            s = s.Trim();
            if (s.StartsWith(discountLabel, StringComparison.CurrentCultureIgnoreCase))
            {
                var toParse = s.Replace(discountLabel, string.Empty).Trim();

                if (toParse is not null &&
                    decimal.TryParse(toParse, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal parsed))
                {
                    dec = parsed;
                    return true;
                }
            }

            dec = null;
            return false;
        }

        #endregion private methods
    }
}
