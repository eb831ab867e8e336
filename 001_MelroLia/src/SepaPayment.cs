/*
 * Describes one payment from a debtor to a creditor: execution date, amount, debtor details,
 * creditor account and address, an end-to-end identifier and remittance text. All members are
 * simple get/set pairs over fields, with no checks or computation. A new instance has its own
 * debtor object, an execution date of DateTime.MinValue and an amount of zero until these are set.
 */
using System;

namespace MelroLia;

public sealed class SepaPayment
{
    /// <summary>
    /// Not nullable, so an unassigned date reads as DateTime.MinValue rather than null.
    /// </summary>
    private DateTime executionDate;

    /// <summary>
    /// Zero until assigned; the setter checks neither sign nor scale.
    /// </summary>
    private decimal amount;

    /// <summary>
    /// Each payment creates its own debtor, so Debtor can be read and filled in without a null
    /// check unless it has been replaced.
    /// </summary>
    private SepaDebtor debtor = new SepaDebtor();

    private string creditorName = string.Empty;

    private string creditorIban = string.Empty;

    private string creditorBic = string.Empty;

    private string creditorStreet = string.Empty;

    private string creditorPostCode = string.Empty;

    private string creditorTown = string.Empty;

    private string creditorCountry = string.Empty;

    /// <summary>
    /// Set from a static call at construction, so each instance starts with whatever that call
    /// returns unless EndToEndId is assigned.
    /// </summary>
    private string endToEndId = dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760311753);

    private string remittanceInformation = string.Empty;

    public DateTime ExecutionDate
    {
        get
        {
            return executionDate;
        }
        set
        {
            executionDate = value;
        }
    }

    /// <summary>
    /// The setter keeps the given reference itself, so later edits to that object show up here;
    /// null is stored as given.
    /// </summary>
    public SepaDebtor Debtor
    {
        get
        {
            return debtor;
        }
        set
        {
            debtor = value;
        }
    }

    public string CreditorName
    {
        get
        {
            return creditorName;
        }
        set
        {
            creditorName = value;
        }
    }

    public string CreditorIban
    {
        get
        {
            return creditorIban;
        }
        set
        {
            creditorIban = value;
        }
    }

    public string CreditorBic
    {
        get
        {
            return creditorBic;
        }
        set
        {
            creditorBic = value;
        }
    }

    public string CreditorStreet
    {
        get
        {
            return creditorStreet;
        }
        set
        {
            creditorStreet = value;
        }
    }

    public string CreditorPostCode
    {
        get
        {
            return creditorPostCode;
        }
        set
        {
            creditorPostCode = value;
        }
    }

    public string CreditorTown
    {
        get
        {
            return creditorTown;
        }
        set
        {
            creditorTown = value;
        }
    }

    public string CreditorCountry
    {
        get
        {
            return creditorCountry;
        }
        set
        {
            creditorCountry = value;
        }
    }

    public decimal Amount
    {
        get
        {
            return amount;
        }
        set
        {
            amount = value;
        }
    }

    public string EndToEndId
    {
        get
        {
            return endToEndId;
        }
        set
        {
            endToEndId = value;
        }
    }

    public string RemittanceInformation
    {
        get
        {
            return remittanceInformation;
        }
        set
        {
            remittanceInformation = value;
        }
    }

    public SepaPayment()
    {
    }
}
