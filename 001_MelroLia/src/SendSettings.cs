namespace MelroLia
{
    /// <summary>
    /// Mail account used for sending: SMTP (MailKit) or Exchange Online (Microsoft Graph).
    /// Base of the transmission and notification options.
    /// </summary>
    public class SendSettings
    {
        private const string cPasswordPassPhrase = "MelroLia.SendSettings";

        public enum AccountTypes
        {
            SMTP,
            ExchangeOnline
        }

        public enum SMTPEncryptions
        {
            None,
            Auto,
            SslOnConnect,
            StartTls,
            StartTlsWhenAvailable
        }

        /// <summary>Exchange Online (Microsoft 365) sign-in and sender.</summary>
        public class ExchangeOnlineSettings
        {
            public string ClientId { get; set; } = string.Empty;
            public string TenantId { get; set; } = string.Empty;
            public string Username { get; set; } = string.Empty;
            public string SharedMailboxAddress { get; set; } = string.Empty;
            public string SenderName { get; set; } = string.Empty;
        }

        public AccountTypes AccountType { get; set; }
        public string Host { get; set; } = string.Empty;
        public int Port { get; set; } = 587;
        public string UserName { get; set; } = string.Empty;

        /// <summary>Password, AES-encrypted (see <see cref="GetPasswordDecrypted"/>).</summary>
        public string Password { get; set; } = string.Empty;

        public string SenderName { get; set; } = string.Empty;
        public string SenderEmailAddress { get; set; } = string.Empty;
        public SMTPEncryptions SMTPEncryption { get; set; } = SMTPEncryptions.Auto;
        public bool CheckCertificateRevocation { get; set; } = true;
        public ExchangeOnlineSettings ExchangeOnline { get; set; } = new ExchangeOnlineSettings();

        /// <summary>Waits this long after each sent mail (mail servers that limit the sending rate).</summary>
        public bool PauseAfterSending { get; set; }
        public int PauseInSeconds { get; set; }

        public string GetPasswordDecrypted()
        {
            return string.IsNullOrEmpty(Password) ? string.Empty : AESEncryption.Decrypt(Password, cPasswordPassPhrase);
        }
    }
}
