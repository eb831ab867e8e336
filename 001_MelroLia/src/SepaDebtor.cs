/*
 * Holds a debtor's name, IBAN and BIC as plain mutable strings; each starts empty, and the setters
 * store values unchanged with no format or null checks.
 */
namespace MelroLia;

public sealed class SepaDebtor
{
    private string name = string.Empty;

    private string iban = string.Empty;

    private string bic = string.Empty;

    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }

    public string Iban
    {
        get
        {
            return iban;
        }
        set
        {
            iban = value;
        }
    }

    public string Bic
    {
        get
        {
            return bic;
        }
        set
        {
            bic = value;
        }
    }

    public SepaDebtor()
    {
    }
}
