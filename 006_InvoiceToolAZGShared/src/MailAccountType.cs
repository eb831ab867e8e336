/*
 * Declares two account types; Smtp is zero and the default value.
 */
namespace PrisaRel;

public enum MailAccountType
{
    Smtp,
    ExchangeOnline
}
