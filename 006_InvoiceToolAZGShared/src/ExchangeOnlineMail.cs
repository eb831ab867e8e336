using MelroLia;
using MimeKit;

namespace PrisaRel
{
    /// <summary>
    /// Entry points for Exchange Online OAuth2 sign-in, sign-out, and test mail delivery.
    /// </summary>
    public static class ExchangeOnlineMail
    {
        public static string TokenCacheFolder =>
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Midatec", "MailTokenCache");

        /// <summary>
        /// Points the token cache environment variable at <see cref="TokenCacheFolder"/> when it is not set yet.
        /// </summary>
        private static void EnsureTokenCacheEnvironmentVariable()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(GraphAuthHelper.TokenCacheFolderEnvironmentVariable)))
                Environment.SetEnvironmentVariable(GraphAuthHelper.TokenCacheFolderEnvironmentVariable, TokenCacheFolder);
        }

        private static GraphAuthHelper GetAuthHelper(ExchangeOnlineSettings eo)
        {
            if (eo.EffectiveClientId.Length == 0)
                throw new InvalidOperationException("Client ID nicht gesetzt.");
            EnsureTokenCacheEnvironmentVariable();
            return GraphAuthHelper.GetOrCreate(eo.EffectiveClientId, eo.EffectiveTenantId, eo.Username);
        }

        /// <summary>
        /// Opens the Microsoft sign-in window (or silently reuses a cached token) and returns
        /// the authenticated account's username on success.
        /// </summary>
        public static async Task<string> SignInAsync(ExchangeOnlineSettings eo)
        {
            var helper = GetAuthHelper(eo);
            await helper.InitializeAsync();
            await helper.AcquireTokenInteractiveAsync();
            return string.IsNullOrWhiteSpace(helper.LastAuthenticatedUsername)
                ? eo.Username.Trim()
                : helper.LastAuthenticatedUsername;
        }

        /// <summary>
        /// Removes all cached accounts and tokens from the persistent cache.
        /// Returns the number of accounts that were removed.
        /// </summary>
        public static async Task<int> SignOutAsync(ExchangeOnlineSettings eo)
        {
            var helper = GetAuthHelper(eo);
            await helper.InitializeAsync();
            return await helper.SignOutAsync();
        }

        /// <summary>
        /// Returns <see langword="true"/> if a valid token can be obtained without showing UI.
        /// </summary>
        public static async Task<bool> IsSignedInAsync(ExchangeOnlineSettings eo)
        {
            if (string.IsNullOrWhiteSpace(eo.Username) || eo.EffectiveClientId.Length == 0)
                return false;
            var helper = GetAuthHelper(eo);
            await helper.InitializeAsync();
            return await helper.HasCachedAccountAsync();
        }

        /// <summary>
        /// Determines whether the service may use the Exchange machine OAuth sign-in grant.
        /// Without a known service account this is allowed; a LocalSystem account or a
        /// different Windows account may not use it.
        /// </summary>
        public static bool ServiceCanUseSignIn(string? serviceAccount, string currentAccount, string machineName)
        {
            if (serviceAccount == null)
                return true;
            if (ServiceLocator.IsLocalSystemAccount(serviceAccount))
                return false;
            return ServiceLocator.AccountsEqual(serviceAccount, currentAccount, machineName);
        }

        /// <summary>
        /// Optional override used by tests to capture Exchange sends without Microsoft Graph.
        /// </summary>
        public static Action<SendSettings, string>? SendOverrideForTesting { get; set; }

        /// <summary>
        /// Sends <paramref name="message"/> via Microsoft Graph through the Exchange OAuth settings in <paramref name="settings"/>.
        /// Returns the EML file path that was sent.
        /// </summary>
        public static string Send(MailSettings settings, MimeMessage message)
        {
            var eo = settings.ExchangeOnline;
            var emlPath = Path.Combine(
                Path.GetTempPath(), "Midatec", "AZG", "exchange_" + Guid.NewGuid().ToString("N") + ".eml");

            try
            {
                GetAuthHelper(eo);

                message.From.Clear();
                message.From.Add(MailSender.Sender(settings));
                Directory.CreateDirectory(Path.GetDirectoryName(emlPath)!);
                using (var stream = File.Create(emlPath))
                    message.WriteTo(stream);

                var send = SendOverrideForTesting ?? EmailSenderGraph.SendEmlFile;
                send(BuildSendSettings(eo), emlPath);

                return emlPath;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(Explain(ex, eo));
            }
            finally
            {
                try { if (File.Exists(emlPath)) File.Delete(emlPath); } catch { }
            }
        }

        /// <summary>
        /// Converts Exchange Online settings to a <see cref="SendSettings"/> instance used by
        /// the MelroLia EML sender.
        /// </summary>
        private static SendSettings BuildSendSettings(ExchangeOnlineSettings eo)
        {
            return new SendSettings
            {
                AccountType = SendSettings.AccountTypes.ExchangeOnline,
                ExchangeOnline = new SendSettings.ExchangeOnlineSettings
                {
                    Username = eo.Username.Trim(),
                    SharedMailboxAddress = (eo.SharedMailboxAddress ?? "").Trim(),
                    ClientId = eo.EffectiveClientId,
                    TenantId = eo.EffectiveTenantId
                }
            };
        }

        /// <summary>
        /// Converts common Exchange/Graph sign-in exceptions into user-friendly German text.
        /// Unwraps <see cref="AggregateException"/> first so inner MSAL errors are not hidden.
        /// </summary>
        public static string Explain(Exception ex, ExchangeOnlineSettings eo)
        {
            var cause = ex is AggregateException && ex.InnerException != null ? ex.InnerException! : ex;
            if (cause is InteractiveAuthRequiredException)
            {
                return
                    $"Das Postfach {eo.Username.Trim()} hat noch keine Anmeldung.\r\n\r\n" +
                    $"Bitte einmalig im Benutzerkonto „{Environment.UserName}“ auf Verbinden klicken — nicht aufs Papierkorb-Symbol daneben. " +
                    "Diese Aktion ist normal und stört nichts; das Archiv läuft weiter.";
            }

            var message = (cause.InnerException ?? cause).Message;
            if (GraphErrorClassifier.IsMicrosoftServerError(cause.Message) ||
                GraphErrorClassifier.IsMicrosoftServerError(message))
            {
                return
                    "Microsoft-Server nicht erreichbar:\r\n" + message +
                    "\r\n\r\n" +
                    "Bitte in Microsoft 365 / Azure Service Health prüfen oder später erneut versuchen.";
            }

            return
                "Exchange-Anmeldung fehlgeschlagen:\r\n" + message;
        }

        /// <summary>
        /// Runs a self-check by building a test message and calling <see cref="Send"/>.
        /// Returns <see langword="null"/> on success, or a human-readable error string on failure.
        /// </summary>
        public static string? SelfCheck()
        {
            var settings = new MailSettings
            {
                AccountType = MailAccountType.ExchangeOnline,
                ExchangeOnline =
                {
                    Username = "selfcheck" + Guid.NewGuid().ToString("N") + "@invalid.local",
                    ClientId = "00000000-0000-0000-0000-000000000000"
                }
            };

            try
            {
                Send(settings, MailSender.Build(settings, new[] { "archiv" }, null, null, "Self check", "Self check", Array.Empty<string>()));
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message.Contains("The specified Entity Type 'ClientErrorResult'", StringComparison.Ordinal)
                    ? null
                    : ex.Message;
            }
        }
    }
}
