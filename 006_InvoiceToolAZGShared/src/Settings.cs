using System.Text.Json.Serialization;
using MelroLia;

namespace PrisaRel
{
    /// <summary>
    /// Persistent Exchange Online (Microsoft 365) OAuth settings.
    /// </summary>
    public sealed class ExchangeOnlineSettings
    {
        /// <summary>
        /// Account used for authentication, and the sender whenever SharedMailboxAddress is blank
        /// or whitespace; SenderAddress then returns it trimmed. It starts as an empty string so
        /// that a new instance can be trimmed without a null check. All properties are strings, so
        /// setting them on a Clone leaves the original unchanged.
        /// </summary>
        public string Username { get; set; } = "";

        /// <summary>
        /// Shared mailbox address. When set, mails are sent from this address
        /// but authentication still uses <see cref="Username"/>.
        /// </summary>
        public string SharedMailboxAddress { get; set; } = "";

        /// <summary>
        /// Azure AD application (client) ID used for OAuth2 authentication.
        /// Persisted user choice; falls back to a built-in default when empty.
        /// </summary>
        public string ClientId { get; set; } = "";

        /// <summary>
        /// Azure AD tenant ID used for OAuth2 authentication.
        /// Persisted user choice; falls back to a built-in default when empty.
        /// </summary>
        public string TenantId { get; set; } = "";

        /// <summary>Effective Client ID, with fallback to the built-in default.</summary>
        [JsonIgnore]
        public string EffectiveClientId => string.IsNullOrWhiteSpace(ClientId)
            ? "YOUR-CLIENT-ID"
            : ClientId.Trim();

        /// <summary>Effective Tenant ID, with fallback to the built-in default.</summary>
        [JsonIgnore]
        public string EffectiveTenantId => string.IsNullOrWhiteSpace(TenantId)
            ? GraphAuthHelper.DefaultTenantId
            : TenantId.Trim();

        /// <summary>Address shown to recipients and used as envelope sender.</summary>
        [JsonIgnore]
        public string SenderAddress => string.IsNullOrWhiteSpace(SharedMailboxAddress)
            ? Username.Trim()
            : SharedMailboxAddress.Trim();

        /// <summary>Returns a shallow copy suitable for dialog editing.</summary>
        public ExchangeOnlineSettings Clone() => (ExchangeOnlineSettings)MemberwiseClone();
    }
}
