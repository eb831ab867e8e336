/*
 * Carries invoice fields in mutable properties: identifiers and dates, amounts, payment means, the
 * payee account, the seller address, a payment reference and a list of cash discounts. Each
 * property passes straight through to its backing field, with no validation or derived values, so
 * readers see exactly what a caller assigned. Optional dates, amounts and the payment means code
 * are nullable and start unset, while strings start empty. Code reading an instance must handle
 * both missing nullable values and empty strings.
 */
using System;

namespace MelroLia;

public sealed class SepaInvoiceData
{
    /// <summary>
    /// Null until assigned, so a reader can tell an unset date from any real one; the two amounts,
    /// the due date and the payment means code below work the same way.
    /// </summary>
    private DateTime? invoiceDate;

    /// <summary>
    /// An unset amount stays null rather than zero, so an explicit 0 and a missing value remain
    /// distinguishable.
    /// </summary>
    private decimal? duePayableAmount;

    private decimal? grandTotalAmount;

    private DateTime? dueDate;

    private int? paymentMeansCode;

    private string invoiceId = string.Empty;

    /// <summary>
    /// Unlike the nullable fields, this reads as 380 when never assigned; the setter accepts any
    /// int.
    /// </summary>
    private int typeCode = 380;

    /// <summary>
    /// The default comes from a static call made once per instance during construction, so each new
    /// instance starts with whatever string that call returns unless Currency is set.
    /// </summary>
    private string currency = dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760311365);

    private string paymentMeansDescription = string.Empty;

    private string payeeIban = string.Empty;

    private string payeeBic = string.Empty;

    private string payeeAccountName = string.Empty;

    private string payeeName = string.Empty;

    private string sellerName = string.Empty;

    private string sellerStreet = string.Empty;

    private string sellerPostCode = string.Empty;

    private string sellerTown = string.Empty;

    private string sellerCountry = string.Empty;

    private string paymentReference = string.Empty;

    /// <summary>
    /// Each instance starts with its own empty list, so callers can add discounts without creating
    /// one first.
    /// </summary>
    private System.Collections.Generic.List<SepaCashDiscount> cashDiscounts = new System.Collections.Generic.List<SepaCashDiscount>();

    public string InvoiceId
    {
        get
        {
            return invoiceId;
        }
        set
        {
            invoiceId = value;
        }
    }

    public DateTime? InvoiceDate
    {
        get
        {
            return invoiceDate;
        }
        set
        {
            invoiceDate = value;
        }
    }

    public int TypeCode
    {
        get
        {
            return typeCode;
        }
        set
        {
            typeCode = value;
        }
    }

    public string Currency
    {
        get
        {
            return currency;
        }
        set
        {
            currency = value;
        }
    }

    /// <summary>
    /// No relation to GrandTotalAmount is enforced; the two are assigned independently and either
    /// may be null while the other is set.
    /// </summary>
    public decimal? DuePayableAmount
    {
        get
        {
            return duePayableAmount;
        }
        set
        {
            duePayableAmount = value;
        }
    }

    public decimal? GrandTotalAmount
    {
        get
        {
            return grandTotalAmount;
        }
        set
        {
            grandTotalAmount = value;
        }
    }

    public DateTime? DueDate
    {
        get
        {
            return dueDate;
        }
        set
        {
            dueDate = value;
        }
    }

    public int? PaymentMeansCode
    {
        get
        {
            return paymentMeansCode;
        }
        set
        {
            paymentMeansCode = value;
        }
    }

    public string PaymentMeansDescription
    {
        get
        {
            return paymentMeansDescription;
        }
        set
        {
            paymentMeansDescription = value;
        }
    }

    public string PayeeIban
    {
        get
        {
            return payeeIban;
        }
        set
        {
            payeeIban = value;
        }
    }

    public string PayeeBic
    {
        get
        {
            return payeeBic;
        }
        set
        {
            payeeBic = value;
        }
    }

    public string PayeeAccountName
    {
        get
        {
            return payeeAccountName;
        }
        set
        {
            payeeAccountName = value;
        }
    }

    public string PayeeName
    {
        get
        {
            return payeeName;
        }
        set
        {
            payeeName = value;
        }
    }

    public string SellerName
    {
        get
        {
            return sellerName;
        }
        set
        {
            sellerName = value;
        }
    }

    public string SellerStreet
    {
        get
        {
            return sellerStreet;
        }
        set
        {
            sellerStreet = value;
        }
    }

    public string SellerPostCode
    {
        get
        {
            return sellerPostCode;
        }
        set
        {
            sellerPostCode = value;
        }
    }

    public string SellerTown
    {
        get
        {
            return sellerTown;
        }
        set
        {
            sellerTown = value;
        }
    }

    public string SellerCountry
    {
        get
        {
            return sellerCountry;
        }
        set
        {
            sellerCountry = value;
        }
    }

    public string PaymentReference
    {
        get
        {
            return paymentReference;
        }
        set
        {
            paymentReference = value;
        }
    }

    /// <summary>
    /// The getter returns the same list object, so adding to it changes this instance; the setter
    /// swaps the reference without copying and also accepts null, after which reads return null.
    /// </summary>
    public System.Collections.Generic.List<SepaCashDiscount> CashDiscounts
    {
        get
        {
            return cashDiscounts;
        }
        set
        {
            cashDiscounts = value;
        }
    }

    public SepaInvoiceData()
    {
    }
}
