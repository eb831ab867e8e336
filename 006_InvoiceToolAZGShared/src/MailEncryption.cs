/*
 * Declares five encryption values; None is zero and the default value.
 */
namespace PrisaRel;

public enum MailEncryption
{
    None,
    Auto,
    SslOnConnect,
    StartTls,
    StartTlsWhenAvailable
}
