namespace MelroLia;

public static class SQLServerSchemaSync
{
    private static readonly object _syncLock = new object();
    private static readonly Dictionary<string, (DateTime LastCheckUtc, bool Success, string ErrorMessage)> _statusCache = new();
    private static readonly TimeSpan _cacheValidity = TimeSpan.FromMinutes(5);
    private static readonly TimeSpan _failureCacheValidity = TimeSpan.FromSeconds(30);

    public static bool EnsureSchemaUpToDate(SQLServerSettings settings, string positionsTableName, out string errorMessage)
    {
        string cacheKey = BuildCacheKey(settings, positionsTableName);

        lock (_syncLock)
        {
            if (_statusCache.TryGetValue(cacheKey, out var cached))
            {
                TimeSpan age = DateTime.UtcNow - cached.LastCheckUtc;
                if (cached.Success && age < _cacheValidity)
                {
                    errorMessage = string.Empty;
                    return true;
                }

                if (!cached.Success && age < _failureCacheValidity)
                {
                    errorMessage = cached.ErrorMessage;
                    return false;
                }
            }

            bool success = SQLServerInfo.TryGetTableExists(settings, settings.TableName, out bool exists, out errorMessage);

            if (success)
            {
                if (exists)
                {
                    success = SQLServerTableManager.TryAddOrUpdateColumns(settings, out errorMessage);
                }
                else
                {
                    success = SQLServerTableManager.TryCreateNewTable(settings, out errorMessage);
                }
            }

            if (success && !string.IsNullOrWhiteSpace(positionsTableName))
            {
                success = SQLServerTableManager.TryEnsurePositionsTable(settings, positionsTableName, out errorMessage);
            }

            _statusCache[cacheKey] = (DateTime.UtcNow, success, errorMessage);
            return success;
        }
    }

    public static void ResetCache()
    {
        lock (_syncLock)
        {
            _statusCache.Clear();
        }
    }

    private static string BuildCacheKey(SQLServerSettings settings, string positionsTableName)
    {
        // Create a signature based on the columns that might change the schema
        System.Text.StringBuilder sb = new();
        sb.Append(settings.DatabaseConnectionId).Append('|');
        sb.Append(settings.DatabaseName).Append('|');
        sb.Append(settings.TableName).Append('|');
        sb.Append(positionsTableName ?? string.Empty).Append('|');

        DBColumns columns = settings.InvoiceDataTable.GetColumns();
        foreach (DBColumn col in columns.Where(c => c.Enabled))
        {
            sb.Append(col.Identifier).Append('=').Append(col.Name).Append(';');
        }

        return sb.ToString();
    }
}
