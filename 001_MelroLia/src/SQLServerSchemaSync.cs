namespace MelroLia;

public static class SQLServerSchemaSync
{
    // Column identifiers of the invoice table (DBColumn.Identifier, see InvoiceDataTable)
    public const string ColumnFolderPath = "_DataReader_InvoiceDataTable_FolderPath";
    public const string ColumnFileName = "_DataReader_InvoiceDataTable_FileName";
    public const string ColumnFilePath = "_DataReader_InvoiceDataTable_FilePath";
    public const string ColumnDateProcessed = "_DataReader_InvoiceDataTable_ProcessedDate";
    public const string ColumnFileHash = "_DataReader_InvoiceDataTable_FileHash";
    public const string ColumnFilePDF = "_DataReader_InvoiceDataTable_PdfFile";
    public const string ColumnFileXML = "_DataReader_InvoiceDataTable_XmlFile";
    public const string ColumnID = "BT-1";
    public const string ColumnDateInvoice = "BT-2";
    public const string ColumnTypeOfDocument = "BT-3";
    public const string ColumnCurrency = "BT-5";
    public const string ColumnDatePayment = "BT-9";
    public const string ColumnBuyerReference = "BT-10";
    public const string ColumnBusinessPartner = "BT-27";
    public const string ColumnVATIdentificationOfSupplier = "BT-29";
    public const string ColumnDebtor = "BT-44";
    public const string ColumnVATIdentificationOfCustomer = "BT-46";
    public const string ColumnProjectIdentificationNumber = "Invoice_ProjectReference";
    public const string ColumnAmount = "Invoice_LineExtensionAmount";
    public const string ColumnTotalNetAmount = "BT-106";
    public const string ColumnTotalDiscountAmount = "BT-107";
    public const string ColumnTotalFees = "BT-108";
    public const string ColumnTotalTaxableAmount = "BT-109";
    public const string ColumnTotalTax = "BT-110";
    public const string ColumnTotalPrepaidAmount = "BT-113";
    public const string ColumnTotalRounding = "BT-114";
    public const string ColumnTotalRemainingAmountDue = "BT-115";

    /// <summary>
    /// Guards the status cache and serializes every schema check, so concurrent callers for any key
    /// wait while one check runs against the database.
    /// </summary>
    private static readonly object _syncLock = new object();
    /// <summary>
    /// Holds the last outcome per schema signature from BuildCacheKey; the error message is kept so
    /// a cached failure can be reported again without a new check.
    /// </summary>
    private static readonly Dictionary<string, (DateTime LastCheckUtc, bool Success, string ErrorMessage)> _statusCache = new();
    private static readonly TimeSpan _cacheValidity = TimeSpan.FromMinutes(5);
    /// <summary>
    /// Failures expire much sooner than successes (30 seconds against 5 minutes), so a broken
    /// connection or schema is retried quickly while a good one is not rechecked on every call.
    /// </summary>
    private static readonly TimeSpan _failureCacheValidity = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Returns a fresh enough cached result if there is one; otherwise checks whether the invoice
    /// table exists, creates it or adds and updates its columns, then ensures the positions table,
    /// and caches the final outcome.
    /// </summary>
    public static bool EnsureSchemaUpToDate(SQLServerSettings settings, string positionsTableName, out string errorMessage)
    {
        string cacheKey = BuildCacheKey(settings, positionsTableName);

        lock (_syncLock)
        {
            if (_statusCache.TryGetValue(cacheKey, out var cached))
            {
                TimeSpan age = DateTime.UtcNow - cached.LastCheckUtc;
                // For example, a success recorded 3 minutes ago returns true at once, while one
                // from 6 minutes ago falls through and the schema is checked again.
                if (cached.Success && age < _cacheValidity)
                {
                    errorMessage = string.Empty;
                    return true;
                }

                // A failure from 20 seconds ago is returned as is; after 30 seconds the check is
                // retried.
                if (!cached.Success && age < _failureCacheValidity)
                {
                    errorMessage = cached.ErrorMessage;
                    return false;
                }
            }

            // If the existence query itself fails, neither create nor update runs and that failure
            // is what gets cached.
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

            // The positions table is handled only after the invoice table succeeded and only when
            // a non-blank name is given.
            if (success && !string.IsNullOrWhiteSpace(positionsTableName))
            {
                success = SQLServerTableManager.TryEnsurePositionsTable(settings, positionsTableName, out errorMessage);
            }

            // Success and failure are both stored, replacing any older entry for the key.
            _statusCache[cacheKey] = (DateTime.UtcNow, success, errorMessage);
            return success;
        }
    }

    /// <summary>
    /// Forces the next EnsureSchemaUpToDate call for every key to query the database again.
    /// </summary>
    public static void ResetCache()
    {
        lock (_syncLock)
        {
            _statusCache.Clear();
        }
    }

    /// <summary>
    /// Any change to the connection, database, table names or enabled column names yields a new key
    /// and so a new check; disabled columns do not affect the key.
    /// </summary>
    private static string BuildCacheKey(SQLServerSettings settings, string positionsTableName)
    {
        // Create a signature based on the columns that might change the schema
        System.Text.StringBuilder sb = new();
        sb.Append(settings.DatabaseConnectionId).Append('|');
        sb.Append(settings.DatabaseName).Append('|');
        sb.Append(settings.TableName).Append('|');
        // A null positions name gives the same key as an empty one.
        sb.Append(positionsTableName ?? string.Empty).Append('|');

        DBColumns columns = settings.InvoiceDataTable.GetColumns();
        foreach (DBColumn col in columns.Where(c => c.Enabled))
        {
            sb.Append(col.Identifier).Append('=').Append(col.Name).Append(';');
        }

        return sb.ToString();
    }
}
