using System;
using System.Text.Json.Serialization;

namespace PrisaRel;

/// <summary>
/// Mail account settings for SMTP or Exchange Online. The password is kept encrypted.
/// </summary>
public sealed class MailSettings
{
    private ExchangeOnlineSettings _exchangeOnline = new ExchangeOnlineSettings();

    public String Host { get; set; } = String.Empty;

    public Int32 Port { get; set; } = 587;

    public String UserName { get; set; } = String.Empty;

    /// <summary>
    /// Write through <see cref="SetPassword"/> — never store plain text here.
    /// </summary>
    public String Password { get; set; } = String.Empty;

    public String SenderName { get; set; } = String.Empty;

    public String SenderEmailAddress { get; set; } = String.Empty;

    public MailEncryption Encryption { get; set; } = MailEncryption.Auto;

    public Boolean CheckCertificateRevocation { get; set; } = true;

    public MailAccountType AccountType { get; set; }

    /// <summary>Every mail also goes to the sender (Bcc); set on the Options' e-mail page.</summary>
    public Boolean SendCopyToSender { get; set; }

    /// <summary>
    /// Never null; assigning null yields default settings.
    /// </summary>
    public ExchangeOnlineSettings ExchangeOnline
    {
        get => _exchangeOnline;
        set => _exchangeOnline = value ?? new ExchangeOnlineSettings();
    }

    [JsonIgnore]
    public Boolean IsConfigured
    {
        get
        {
            if (AccountType == MailAccountType.ExchangeOnline)
                return MailSender.IsValidAddress(ExchangeOnline.SenderAddress) &&
                    !String.IsNullOrWhiteSpace(ExchangeOnline.Username) &&
                    ExchangeOnline.EffectiveClientId.Length > 0;

            return !String.IsNullOrWhiteSpace(Host) &&
                !String.IsNullOrWhiteSpace(SenderEmailAddress);
        }
    }

    [JsonIgnore]
    public String AccountTypeName => AccountType == MailAccountType.ExchangeOnline
        ? "ExchangeOnline" : "SMTP";

    public void SetPassword(String plain)
    {
        Password = String.IsNullOrEmpty(plain)
            ? String.Empty
            : PasswordProtection.Protect(plain);
    }

    public String GetPassword()
    {
        return String.IsNullOrEmpty(Password)
            ? String.Empty
            : PasswordProtection.Unprotect(Password);
    }

    public MailSettings Clone()
    {
        MailSettings copy = (MailSettings)MemberwiseClone();
        copy.ExchangeOnline = ExchangeOnline.Clone();
        return copy;
    }
}
