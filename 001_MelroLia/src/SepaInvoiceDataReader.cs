/*
 * Flattens the invoice descriptor obtained from an InvoicePropertyReader into a SepaInvoiceData
 * record of strings, amounts and codes. A missing reader or descriptor yields null. Otherwise each
 * text field the source lacks becomes an empty string, not null. Bank details come from the
 * descriptor's creditor accounts, and the due date, payment type text and cash discounts come from
 * the reader.
 */
using System;
using System.Linq;
using s2industries.ZUGFeRD;

namespace MelroLia;

public static class SepaInvoiceDataReader
{
    public static SepaInvoiceData FromReader(InvoicePropertyReader reader)
    {
        // A null reader and a reader without a descriptor both lead to a null result.
        InvoiceDescriptor? descriptor = reader?.GetInvoiceDescriptor();
        if (descriptor == null)
        {
            return null;
        }
        // Prefers the first account with a non-blank IBAN, then falls back to the first account,
        // so the IBAN can still be empty; with no accounts all payee bank fields become empty.
        BankAccount? bankAccount = descriptor.CreditorBankAccounts?.FirstOrDefault(account => !string.IsNullOrWhiteSpace(account?.IBAN)) ?? descriptor.CreditorBankAccounts?.FirstOrDefault();
        Party? seller = descriptor.Seller;
        SepaInvoiceData sepaInvoiceData = new SepaInvoiceData
        {
            InvoiceId = descriptor.InvoiceNo ?? string.Empty,
            InvoiceDate = descriptor.InvoiceDate,
            TypeCode = InvoicePropertyReader.GetInvoiceTypeUNTDIDCode(descriptor.Type)
        };
        CurrencyCodes currency = descriptor.Currency;
        // Stores the enum member's name.
        sepaInvoiceData.Currency = currency.ToString();
        sepaInvoiceData.DuePayableAmount = descriptor.DuePayableAmount;
        sepaInvoiceData.GrandTotalAmount = descriptor.GrandTotalAmount;
        // The reader is non-null here because a descriptor came from it.
        sepaInvoiceData.DueDate = reader.GetDueDate();
        int? paymentMeansCode;
        // Matches only when a type code is set; its underlying integer is stored, otherwise the
        // code stays null.
        if (descriptor.PaymentMeans?.TypeCode is PaymentMeansTypeCodes typeCode)
        {
            paymentMeansCode = (int)typeCode;
        }
        else
        {
            paymentMeansCode = null;
        }
        sepaInvoiceData.PaymentMeansCode = paymentMeansCode;
        sepaInvoiceData.PaymentMeansDescription = reader.GetPropertyValue(InvoiceProperties.PaymentType) ?? string.Empty;
        sepaInvoiceData.PayeeIban = bankAccount?.IBAN ?? string.Empty;
        sepaInvoiceData.PayeeBic = bankAccount?.BIC ?? string.Empty;
        sepaInvoiceData.PayeeAccountName = bankAccount?.Name ?? string.Empty;
        sepaInvoiceData.PayeeName = descriptor.Payee?.Name ?? string.Empty;
        sepaInvoiceData.SellerName = seller?.Name ?? string.Empty;
        sepaInvoiceData.SellerStreet = seller?.Street ?? string.Empty;
        sepaInvoiceData.SellerPostCode = seller?.Postcode ?? string.Empty;
        sepaInvoiceData.SellerTown = seller?.City ?? string.Empty;
        string? sellerCountry;
        if (seller == null)
        {
            sellerCountry = null;
        }
        else
        {
            CountryCodes? country = seller.Country;
            // An unset country ends as an empty string; a set one becomes the enum member's name.
            sellerCountry = country.HasValue ? country.GetValueOrDefault().ToString() : null;
        }
        if (sellerCountry == null)
        {
            sellerCountry = string.Empty;
        }
        sepaInvoiceData.SellerCountry = sellerCountry;
        sepaInvoiceData.PaymentReference = descriptor.PaymentReference ?? string.Empty;
        var discounts = reader.GetCustomInvoiceDescriptor()?.DiscountProvider?.GetAll();
        if (discounts != null)
        {
            foreach (Discount discount in discounts)
            {
                // Drops, without error, any discount with a period of 0 days or less or without a
                // percent.
                if (discount != null && discount.PeriodInDays > 0 && discount.Percent.HasValue)
                {
                    decimal percent = discount.Percent.GetValueOrDefault();
                    sepaInvoiceData.CashDiscounts.Add(new SepaCashDiscount
                    {
                        Days = discount.PeriodInDays,
                        Percent = percent,
                        BasisAmount = discount.BasisAmount
                    });
                }
            }
        }
        return sepaInvoiceData;
    }
}
