namespace MelroLia;

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensions.Msal;

public class GraphAuthHelper
{
    public const string DefaultTenantId = "organizations";
    public const string TokenCacheFolderEnvironmentVariable = AppData.TokenCacheOverrideEnvVar;

    // Graph base address of the Rebex Graph stand-in (stubs/Rebex); pointed at this machine, sign-in gets a stand-in token
    public const string GraphEndpointEnvironmentVariable = "AXP2_GRAPH_ENDPOINT_OVERRIDE";

    private readonly string _clientId;
    private readonly string _tenantId;
    private readonly string? _preferredUsername;
    private IPublicClientApplication? _app;

    private string? _cachedAccessToken;
    private string? _lastAuthenticatedUsername;
    public string? LastAuthenticatedUsername => _lastAuthenticatedUsername;

    private void SetLastAuthenticatedUsername(string? username)
    {
        _lastAuthenticatedUsername = username;
    }
    private DateTimeOffset _cachedExpiresOn = DateTimeOffset.MinValue;

    // Guard cache registration to avoid repeated errors when saving/accessing token cache
    private bool _cacheRegistered = false;
    private readonly SemaphoreSlim _cacheRegisterLock = new SemaphoreSlim(1, 1);

    private static readonly string[] Scopes = new[] { "Mail.Send", "User.Read", "offline_access" };
    // Lazily created MSAL cache helper shared by all instances
    private static readonly Lazy<Task<MsalCacheHelper>> _sharedCacheHelper = new(CreateSharedCacheAsync, LazyThreadSafetyMode.ExecutionAndPublication);

    // Global cross-process guard (serializes interactive token acquisition across processes)
    // (named semaphores exist on Windows only)
    private static readonly Semaphore _globalTokenCacheSemaphore = OperatingSystem.IsWindows() ? new(1, 1, @"Global\AXP_MSAL_TOKENCACHE_MUTEX") : new(1, 1);

    // Safety margin before the cached token's expiry
    private static readonly TimeSpan _tokenCacheSkew = TimeSpan.FromMinutes(5);

    // Per-account helper instances
    private static readonly System.Collections.Generic.Dictionary<string, GraphAuthHelper> _helpers = new(StringComparer.OrdinalIgnoreCase);
    private static readonly object _helpersLock = new();

    public GraphAuthHelper(string clientId, string tenantId, string username)
    {
        _clientId = clientId ?? throw new ArgumentNullException(nameof(clientId));
        _tenantId = string.IsNullOrWhiteSpace(tenantId) ? DefaultTenantId : tenantId;
        _preferredUsername = string.IsNullOrWhiteSpace(username) ? null : username.Trim();
    }

    public static GraphAuthHelper GetOrCreate(string clientId, string tenantId, string username)
    {
        var key = $"{clientId}|{(string.IsNullOrWhiteSpace(tenantId) ? DefaultTenantId : tenantId.Trim())}|{(username ?? string.Empty).Trim()}";

        lock (_helpersLock)
        {
            if (!_helpers.TryGetValue(key, out var helper))
            {
                helper = new GraphAuthHelper(clientId, tenantId, username);
                _helpers[key] = helper;
            }

            return helper;
        }
    }

    public async Task InitializeAsync(CancellationToken ct = default)
    {
        if (_cacheRegistered) return;

        // single-flight register: avoid concurrent/multiple registrations that raise exceptions
        await _cacheRegisterLock.WaitAsync(ct);
        try
        {
            if (_cacheRegistered) return;

            string authority = "https://login.microsoftonline.com/" + _tenantId;
            this._app = PublicClientApplicationBuilder
                .Create(_clientId)
                .WithAuthority(authority, true)
                .WithRedirectUri("http://localhost")
                .Build();

            var sharedCache = await _sharedCacheHelper.Value.WaitAsync(ct).ConfigureAwait(false);
            sharedCache.RegisterCache(_app!.UserTokenCache);
            _cacheRegistered = true;
        }
        finally
        {
            _cacheRegisterLock.Release();
        }
    }

    // Non-interactive, account-specific token acquisition with cache fallback
    public virtual async Task<string> GetAccessTokenAsync(CancellationToken ct = default, bool allowInteractiveFallback = true)
    {
        EnsureInitialized();

        ct.ThrowIfCancellationRequested();

        if (IsLocalGraphEndpoint())
        {
            return StandInToken();
        }

        // If the in-memory token is still valid, return it quickly.
        if (!string.IsNullOrEmpty(_cachedAccessToken) && _cachedExpiresOn - _tokenCacheSkew > DateTimeOffset.UtcNow)
        {
            return _cachedAccessToken!;
        }

        try
        {
            // Try to acquire silently for the configured account. AcquireTokenSilent will
            // consult the token cache and return a non-expired token if present.

            var account = await GetAccountForUsernameAsync();
            if (account != null)
            {
                var silentRes = await _app!.AcquireTokenSilent(Scopes, account)
                    .ExecuteAsync(ct).ConfigureAwait(false);
                if (silentRes != null)
                {
                    SetLastAuthenticatedUsername(silentRes.Account?.Username ?? _preferredUsername ?? account.Username);
                    _cachedAccessToken = silentRes.AccessToken;
                    _cachedExpiresOn = silentRes.ExpiresOn;
                    return silentRes.AccessToken;
                }
            }
        }
        catch (MsalUiRequiredException)
        {
            // Silent failed because interaction is required; we'll fall through and acquire interactively below
        }

        if (!allowInteractiveFallback)
        {
            throw new InteractiveAuthRequiredException(_preferredUsername);
        }

        // Need interactive acquisition (either no cached token or silent required interaction)
        var result = await AcquireTokenInteractiveAsync(ct);
        return result;
    }

    // Cache token state from any successful path (silent, interactive or forced refresh)
    private void CacheToken(string token, DateTimeOffset expiresOn)
    {
        _cachedAccessToken = token;
        _cachedExpiresOn = expiresOn;
    }

    // Interactive login (browser popup); tries the token cache first
    public virtual async Task<string> AcquireTokenInteractiveAsync(CancellationToken ct = default)
    {
        EnsureInitialized();
        // Interactive popups are not cross-process safe; use a named system semaphore so only one
        // interactive browser flow can run across processes for a short time.
        ct.ThrowIfCancellationRequested();
        if (IsLocalGraphEndpoint())
        {
            return StandInToken();
        }
        bool acquired = await WaitForGlobalTokenAcquireAsync(_globalTokenCacheSemaphore, ct, TimeSpan.FromMinutes(3));

        try
        {
            // Try the cached account silently before prompting
            try
            {
                var account = await GetAccountForUsernameAsync();
                if (account != null)
                {
                    var silentRes = await _app!.AcquireTokenSilent(Scopes, account).ExecuteAsync(GetCancellationTokenForMsalInteractive()).ConfigureAwait(false);
                    SetLastAuthenticatedUsername(silentRes.Account?.Username ?? _preferredUsername ?? account.Username);
                    CacheToken(silentRes.AccessToken, silentRes.ExpiresOn);
                    return silentRes.AccessToken;
                }
            }
            catch (MsalUiRequiredException) { }

            var interactiveBuilder = _app!.AcquireTokenInteractive(Scopes);
            if (!string.IsNullOrEmpty(_preferredUsername))
                interactiveBuilder = interactiveBuilder.WithLoginHint(_preferredUsername!);
            else
                interactiveBuilder = interactiveBuilder.WithPrompt(Microsoft.Identity.Client.Prompt.SelectAccount);

            try
            {
                var result = await interactiveBuilder.ExecuteAsync(GetCancellationTokenForMsalInteractive()).ConfigureAwait(false);
                SetLastAuthenticatedUsername(result.Account?.Username ?? _preferredUsername);
                CacheToken(result.AccessToken, result.ExpiresOn);
                return result.AccessToken;
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
                throw;
            }
        }
        finally
        {
            if (acquired)
            {
                _globalTokenCacheSemaphore.Release();
            }
        }
    }

    protected virtual CancellationToken GetCancellationTokenForMsalInteractive()
    {
        return CancellationToken.None;
    }

    private static async Task<bool> WaitForGlobalTokenAcquireAsync(Semaphore semaphore, CancellationToken ct, TimeSpan? timeout)
    {
        var end = timeout.HasValue ? (DateTime.UtcNow + timeout.Value) : DateTime.MaxValue;
        while (true)
        {
            ct.ThrowIfCancellationRequested();
            bool got = await Task.Run(() => semaphore.WaitOne(250), ct);
            if (got) return true;
            if (DateTime.UtcNow >= end)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(new Exception($"Timed out waiting for global token lock ({timeout!.Value.TotalMinutes} minutes)"), string.Empty));
                return false;
            }
        }
    }

    // Force a silent token refresh bypassing the in-memory cache (used after scope grants)
    public virtual async Task<string> AcquireTokenSilentForceRefreshAsync(CancellationToken ct = default)
    {
        EnsureInitialized();
        _cachedAccessToken = null;
        _cachedExpiresOn = DateTimeOffset.MinValue;

        ct.ThrowIfCancellationRequested();

        var account = await GetAccountForUsernameAsync();
        if (account == null) throw new MsalUiRequiredException("no_account", "No cached account available for silent acquisition.");

        var silentRes = await _app!.AcquireTokenSilent(Scopes, account)
            .WithForceRefresh(true)
            .ExecuteAsync(ct);

        SetLastAuthenticatedUsername(silentRes.Account?.Username);
        CacheToken(silentRes.AccessToken, silentRes.ExpiresOn);
        return silentRes.AccessToken;
    }

    /// <summary>
    /// Clears the cached accounts and tokens for the configured user (or all accounts when none is configured).
    /// </summary>
    public virtual async Task<int> SignOutAsync(CancellationToken ct = default)
    {
        EnsureInitialized();
        _cachedAccessToken = null;
        _cachedExpiresOn = DateTimeOffset.MinValue;
        int cleared = 0;

        var accounts = await _app!.GetAccountsAsync();

        var accountsToRemove = _preferredUsername != null
            ? accounts.Where(IsAccountForConfiguredUsername).ToList()
            : accounts.ToList();

        foreach (var account in accountsToRemove)
        {
            ct.ThrowIfCancellationRequested();
            await _app.RemoveAsync(account);
            cleared++;
        }

        return cleared;
    }

    /// <summary>
    /// Returns true if a cached account exists (can avoid interactive login).
    /// </summary>
    public virtual async Task<bool> HasCachedAccountAsync()
    {
        EnsureInitialized();
        if (IsLocalGraphEndpoint()) return true;
        return (await GetAccountForUsernameAsync()) != null;
    }

    #region Helper Methods

    // Sign-in stand-in: with the Graph base address on this machine (the local Graph stand-in) no Microsoft sign-in is made
    private static bool IsLocalGraphEndpoint()
    {
        return Uri.TryCreate(Environment.GetEnvironmentVariable(GraphEndpointEnvironmentVariable), UriKind.Absolute, out Uri? endpoint) && endpoint.IsLoopback;
    }

    private string StandInToken()
    {
        SetLastAuthenticatedUsername(_preferredUsername);
        return "stand-in-token";
    }

    private async Task<IAccount?> GetAccountForUsernameAsync()
    {
        var accounts = await _app!.GetAccountsAsync();
        if (_preferredUsername != null)
            return accounts.FirstOrDefault(IsConfiguredUsername);
        return accounts.FirstOrDefault();
    }

    private void EnsureInitialized()
    {
        if (_app == null)
            throw new InvalidOperationException("InitializeAsync must be called before acquiring tokens.");
    }

    // Create a shared MSAL cache helper in the token cache directory
    private static async Task<MsalCacheHelper> CreateSharedCacheAsync()
    {
        var cacheDir = AppData.GetTokenCacheDirectory();
        Directory.CreateDirectory(cacheDir);

        var builder = new StorageCreationPropertiesBuilder("axp_shared_msal_cache.dat", cacheDir);
        // Linux: a file readable by the user only (the keyring needs a desktop session)
        if (OperatingSystem.IsLinux())
            builder = builder.WithLinuxUnprotectedFile();
        var props = builder.Build();
        return await MsalCacheHelper.CreateAsync(props);
    }

    #endregion

    private bool IsAccountForConfiguredUsername(IAccount a)
    {
        return string.Equals(a.Username, _preferredUsername, StringComparison.OrdinalIgnoreCase);
    }
    private bool IsConfiguredUsername(IAccount a)
    {
        return string.Equals(a.Username, _preferredUsername, StringComparison.OrdinalIgnoreCase);
    }
}
