/*
 * Describes a SQL Server instance by server and instance name, and offers static helpers that
 * connect to it and read its metadata. Each database helper builds its connection string from
 * stored settings through GetConnectionString, opens a short-lived connection, and runs either a
 * parameterized query or a schema call. Failures come back as a false flag or an error string
 * rather than as exceptions, and most helpers also write the exception to ErrorLog. The two
 * identifier readers share one catalog query that pairs each column's MS_Description text with its
 * real name, and match that text against the invoice table's column identifiers. Local instances
 * are listed from the registry.
 */
using Microsoft.Data.SqlClient;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MelroLia
{
    public class SQLServerInfo
    {
        /// <summary>
        /// Returns one row per column of the named table, except a column named ID, with its
        /// MS_Description extended property first. A column without a description yields NULL in
        /// the first field. The table is matched by name only, so same-named tables in different
        /// schemas all contribute rows.
        /// </summary>
        private const string cIdentifierColumnsSql = "select sep.value[Description], sc.Name\n                               from sys.tables st\n                               inner join sys.columns sc on st.object_id = sc.object_id\n                               left join sys.extended_properties sep on st.object_id = sep.major_id\n                                   and sc.column_id = sep.minor_id\n                                   and sep.name = 'MS_Description'\n                               where st.name = @TableName and sc.name <> 'ID'";

        public SQLServerInfo()
        {
        }

        public string ServerName { get; set; } = string.Empty;

        public string InstanceName { get; set; } = string.Empty;

        /// <summary>
        /// System databases that GetDatabasesAsync leaves out; names are lowercased before lookup,
        /// so "Master" is excluded as well.
        /// </summary>
        private static readonly HashSet<string> SysDatabaseNames =
            [string.Empty, "master", "model", "msdb", "tempdb"];

        public string GetFullName()
        {
            // Gives the data source form: "PC1" when InstanceName is empty, or "PC1\SQLEXPRESS"
            // for ServerName "PC1" and InstanceName "SQLEXPRESS".
            return string.IsNullOrEmpty(InstanceName) ? ServerName : ServerName + "\\" + InstanceName;
        }

        /// <summary>
        /// Unlike GetFullName, this always shows an instance part, putting the localized
        /// default-instance label in place of an empty InstanceName; an empty ServerName yields an
        /// empty string whatever the instance.
        /// </summary>
        public string GetFullNameForDisplay()
        {
            if (string.IsNullOrEmpty(ServerName))
            {
                return string.Empty;
            }

            return string.IsNullOrEmpty(InstanceName) ? ServerName + "\\" + SharedGlobalStrings.SQLServerInfo_DefaultInstanceName() : ServerName + "\\" + InstanceName;
        }

        public bool GetIsConfigured()
        {
            // True exactly when ServerName is non-empty: the display name is empty only then, and
            // otherwise it contains a backslash, so it is never whitespace.
            return !string.IsNullOrWhiteSpace(GetFullNameForDisplay());
        }

        public static string GetConnectionString(SQLServerSettings sqlServerSettings)
        {
            SqlConnectionStringBuilder connStrBuilder = new();
            // Guid.Empty means no saved connection is chosen; the null result then gives an empty
            // data source and Windows authentication, so opening fails later inside the callers'
            // try blocks.
            var databaseConnection = sqlServerSettings.DatabaseConnectionId != Guid.Empty
                ? DatabaseConnections.Load().GetById(sqlServerSettings.DatabaseConnectionId)
                : null;
            connStrBuilder.DataSource = (databaseConnection?.ServerInfo ?? new SQLServerInfo()).GetFullName();
            connStrBuilder.TrustServerCertificate = true;
            // A missing saved connection is treated the same as Windows authentication; only an
            // explicit non-Windows setting uses the stored user name and password.
            if (databaseConnection == null || databaseConnection.Authentication == SQLServerSettings.Authentifications.Windows)
            {
                connStrBuilder.IntegratedSecurity = true;
            }
            else
            {
                connStrBuilder.IntegratedSecurity = false;
                connStrBuilder.UserID = databaseConnection?.UserName ?? string.Empty;
                connStrBuilder.Password = databaseConnection?.GetPassword() ?? string.Empty;
            }

            // When no database name is set, InitialCatalog stays unset and the server opens the
            // login's default database.
            if (!string.IsNullOrEmpty(sqlServerSettings.DatabaseName))
            {
                connStrBuilder.InitialCatalog = sqlServerSettings.DatabaseName;
            }

            return connStrBuilder.ToString();
        }

        /// <summary>
        /// Writes the real column name onto each DBColumn returned by GetColumns whose Identifier
        /// equals a column description in the database. The method returns true only after more
        /// than two matches.
        /// </summary>
        public static bool TryReadCurrentColumnsIntoInvoiceDataTable(SQLServerSettings sqlServerSettings, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                List<DBColumn> columns = sqlServerSettings.InvoiceDataTable.GetColumns();
                int matchedColumnCount = 0;
                using (SqlConnection conn = new(GetConnectionString(sqlServerSettings)))
                {
                    using SqlCommand cmd = new(cIdentifierColumnsSql, conn);
                    cmd.Parameters.AddWithValue("@TableName", sqlServerSettings.TableName);
                    conn.Open();
                    using SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // Columns without a description arrive as DBNull, fail the string pattern,
                        // and are skipped.
                        if (reader.FieldCount == 2 && reader[0] is string identifier && reader[1] is string actualColumnName)
                        {
                            // Only the first column with a matching identifier is renamed. If the
                            // database has two columns with the same description, both rows rename
                            // that same column and both add to the count.
                            DBColumn? dbColumn = columns.FirstOrDefault(c => c.Identifier == identifier);
                            if (dbColumn != null)
                            {
                                dbColumn.Name = actualColumnName;
                                matchedColumnCount++;
                            }
                        }
                    }
                }

                // Needs at least three matches: for example, two matches return false with the
                // message ending in ": 2". Names already assigned during the loop are not undone
                // on failure.
                if (matchedColumnCount <= 2)
                {
                    string message = SharedGlobalStrings.SQLServerInfo_ReadInvoiceData_NoColumns();
                    errorMessage = message + $": {matchedColumnCount}";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // The inner exception's message is preferred because it usually carries the
                // server's own error text; the top-level exception is used when there is none.
                Exception e = ex.InnerException ?? ex;
                ErrorLog.Instance.Add(new ErrorLogItem(e, SharedGlobalStrings.SQLServerInfo_ReadInvoiceData_Error()));
                errorMessage = SharedGlobalStrings.SQLServerInfo_ReadInvoiceData_Error() + ": " + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Same query as above, but this returns the pairs instead of renaming columns. Only
        /// identifiers known to the invoice table are kept, duplicates are kept, and there is no
        /// minimum count, so an empty list still returns true.
        /// </summary>
        public static bool TryReadAvailableIdentifiersAndColumnNames(SQLServerSettings sqlServerSettings, out List<(string identifier, string name)> availableIdentifiers, out string errorMessage)
        {
            errorMessage = string.Empty;
            availableIdentifiers = [];
            try
            {
                List<DBColumn> columns = sqlServerSettings.InvoiceDataTable.GetColumns();
                using (SqlConnection conn = new(GetConnectionString(sqlServerSettings)))
                {
                    using SqlCommand cmd = new(cIdentifierColumnsSql, conn);
                    cmd.Parameters.AddWithValue("@TableName", sqlServerSettings.TableName);
                    conn.Open();
                    using SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        if (reader.FieldCount == 2 && reader[0] is string identifier && reader[1] is string actualColumnName && columns.Any(c => c.Identifier == identifier))
                        {
                            availableIdentifiers.Add((identifier, actualColumnName));
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Exception e = ex.InnerException ?? ex;
                ErrorLog.Instance.Add(new ErrorLogItem(e, SharedGlobalStrings.SQLServerInfo_ReadInvoiceData_Error()));
                errorMessage = SharedGlobalStrings.SQLServerInfo_ReadInvoiceData_Error() + ": " + e.Message;
                return false;
            }
        }

        public static bool TryReadAllColumnNames(SQLServerSettings sqlServerSettings, string tableName, out HashSet<string> columnNames, out string errorMessage)
        {
            errorMessage = string.Empty;
            // The set ignores case, so later Contains checks match "CustomerNo" against
            // "customerno".
            columnNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                // TABLE_NAME is matched without a schema, so columns of same-named tables in
                // different schemas end up in one set.
                const string sqlServerInformation = "SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @TableName";
                using (SqlConnection sqlConnection = new(GetConnectionString(sqlServerSettings)))
                {
                    using SqlCommand command = new(sqlServerInformation, sqlConnection);
                    command.Parameters.AddWithValue("@TableName", tableName);
                    sqlConnection.Open();
                    using SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        if (reader[0] is string name)
                        {
                            columnNames.Add(name);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Exception e = ex.InnerException ?? ex;
                ErrorLog.Instance.Add(new ErrorLogItem(e, ""));
                errorMessage = SharedGlobalStrings.SQLServerInfo_ReadInvoiceData_Error() + ": " + e.Message;
                return false;
            }
        }

        /// <summary>
        /// The return value only says whether the check ran; the answer itself is in exists.
        /// </summary>
        public static bool TryGetTableExists(SQLServerSettings sqlServerSettings, string tableName, out bool exists, out string errorMessage)
        {
            exists = false;
            errorMessage = string.Empty;
            try
            {
                using SqlConnection sqlConnection = new(GetConnectionString(sqlServerSettings));
                sqlConnection.Open();
                using SqlCommand sqlCommand = new("SELECT OBJECT_ID(@TableName)", sqlConnection);
                sqlCommand.Parameters.AddWithValue("@TableName", tableName);
                // OBJECT_ID returns NULL for an unknown name, which arrives here as DBNull; any
                // object with that name, not just a table, yields a value.
                exists = sqlCommand.ExecuteScalar() is not (null or DBNull);
                return true;
            }
            catch (Exception ex)
            {
                Exception inner = ex.InnerException ?? ex;
                ErrorLog.Instance.Add(new ErrorLogItem(inner, ""));
                // Unlike the readers above, the raw message is returned with no localized prefix.
                errorMessage = inner.Message;
                return false;
            }
        }

        /// <summary>
        /// Asynchronous counterpart of TryGetTableExists. A blank name returns without connecting,
        /// and cancellation returns (false, "") just as a missing table does, so only a non-empty
        /// error string signals a failure.
        /// </summary>
        public static async Task<(bool exists, string error)> TableExistsAsync(
            SQLServerSettings sqlServerSettings,
            string tableName,
            CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(tableName))
            {
                return (false, string.Empty);
            }

            try
            {
                string connectionString = GetConnectionString(sqlServerSettings);
                using SqlConnection sqlConnection = new(connectionString);
                // ConfigureAwait(false) lets the rest of the method continue off the caller's
                // synchronization context.
                await sqlConnection.OpenAsync(cancellationToken).ConfigureAwait(false);
                const string sql = "SELECT OBJECT_ID(@TableName)";
                using SqlCommand sqlCommand = new(sql, sqlConnection);
                sqlCommand.Parameters.AddWithValue("@TableName", tableName);
                object? result = await sqlCommand.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false);
                return (result is not (null or DBNull), string.Empty);
            }
            catch (OperationCanceledException)
            {
                return (false, string.Empty);
            }
            catch (Exception ex)
            {
                Exception inner = ex.InnerException ?? ex;
                ErrorLog.Instance.Add(new ErrorLogItem(inner, string.Empty));
                return (false, inner.Message);
            }
        }

        /// <summary>
        /// The "Tables" schema collection lists views as well as tables, so only rows whose type is
        /// BASE TABLE are kept.
        /// </summary>
        public static async Task<(List<string> tables, string error)> GetTablesAsync(
            SQLServerSettings sqlServerSettings,
            CancellationToken cancellationToken = default)
        {
            List<string> tableNames = [];
            try
            {
                using SqlConnection sqlConnection = new(GetConnectionString(sqlServerSettings));
                await sqlConnection.OpenAsync(cancellationToken).ConfigureAwait(false);
                System.Data.DataTable tables = await sqlConnection.GetSchemaAsync("Tables", cancellationToken).ConfigureAwait(false);
                foreach (System.Data.DataRow row in tables.Rows)
                {
                    string? tableType = row["table_type"] as string;
                    if (tableType != null && tableType.Equals("BASE TABLE", StringComparison.CurrentCultureIgnoreCase))
                    {
                        string? tableName = row["table_name"] as string;
                        if (tableName != null)
                        {
                            tableNames.Add(tableName);
                        }
                    }
                }
                return (tableNames, string.Empty);
            }
            catch (OperationCanceledException)
            {
                // The list fills only after both awaits, so cancellation or an error while opening
                // or fetching returns it empty.
                return (tableNames, string.Empty);
            }
            catch (Exception ex)
            {
                Exception e = ex.InnerException ?? ex;
                ErrorLog.Instance.Add(new ErrorLogItem(e, SharedGlobalStrings.SQLServerInfo_ReadTables_Error()));
                return (tableNames, SharedGlobalStrings.SQLServerInfo_ReadTables_Error() + ": " + e.Message);
            }
        }

        public static async Task<(List<string> databases, string error)> GetDatabasesAsync(
            SQLServerSettings sqlServerSettings,
            CancellationToken cancellationToken = default)
        {
            List<string> databaseNames = [];
            try
            {
                // Only the connection id is copied, so no InitialCatalog is set and the server
                // list loads even when the stored database name is wrong or missing.
                string connectionString = GetConnectionString(new SQLServerSettings() { DatabaseConnectionId = sqlServerSettings.DatabaseConnectionId });
                using SqlConnection sqlConnection = new(connectionString);
                await sqlConnection.OpenAsync(cancellationToken).ConfigureAwait(false);
                System.Data.DataTable databases = await sqlConnection.GetSchemaAsync("Databases", cancellationToken).ConfigureAwait(false);
                foreach (System.Data.DataRow row in databases.Rows)
                {
                    string? databaseName = row["database_name"] as string;
                    // ToLower uses the current culture before the lookup in SysDatabaseNames.
                    if (databaseName != null && !SysDatabaseNames.Contains(databaseName.ToLower()))
                    {
                        databaseNames.Add(databaseName);
                    }
                }
                return (databaseNames, string.Empty);
            }
            catch (OperationCanceledException)
            {
                return (databaseNames, string.Empty);
            }
            catch (Exception ex)
            {
                Exception e = ex.InnerException ?? ex;
                ErrorLog.Instance.Add(new ErrorLogItem(e, SharedGlobalStrings.SQLServerInfo_ReadDatabases_Error()));
                return (databaseNames, SharedGlobalStrings.SQLServerInfo_ReadDatabases_Error() + ": " + e.Message);
            }
        }

        /// <summary>
        /// Tests values that have not been saved yet, building the connection string itself instead
        /// of loading a stored connection. An unconfigured server returns (false, "") without
        /// trying to connect, and errors are returned but not logged.
        /// </summary>
        public static async Task<(bool success, string errorMessage)> TestConnectionAsync(
            SQLServerInfo? serverInfo,
            SQLServerSettings.Authentifications authentication,
            string? userName,
            string? plainPassword,
            string? databaseName,
            CancellationToken cancellationToken)
        {
            if (serverInfo == null || !serverInfo.GetIsConfigured())
            {
                return (false, string.Empty);
            }

            try
            {
                SqlConnectionStringBuilder connStrBuilder = new()
                {
                    DataSource = serverInfo.GetFullName(),
                    TrustServerCertificate = true
                };
                // Follows the same authentication rule as GetConnectionString, with a null user
                // name or password sent as an empty string.
                if (authentication == SQLServerSettings.Authentifications.Windows)
                {
                    connStrBuilder.IntegratedSecurity = true;
                }
                else
                {
                    connStrBuilder.IntegratedSecurity = false;
                    connStrBuilder.UserID = userName ?? "";
                    connStrBuilder.Password = plainPassword ?? "";
                }
                if (!string.IsNullOrEmpty(databaseName))
                {
                    connStrBuilder.InitialCatalog = databaseName;
                }

                using SqlConnection sqlConnection = new(connStrBuilder.ToString());
                await sqlConnection.OpenAsync(cancellationToken).ConfigureAwait(false);
                // OpenAsync throws on failure, so reaching this line normally means the state is
                // Open.
                return (sqlConnection.State == System.Data.ConnectionState.Open, string.Empty);
            }
            catch (OperationCanceledException)
            {
                return (false, string.Empty);
            }
            catch (Exception ex)
            {
                Exception inner = ex.InnerException ?? ex;
                return (false, inner.Message);
            }
        }

        /// <summary>
        /// Lists only instances on this machine, taking each value name under the SQL Server
        /// registry key as an instance name. The value MSSQLSERVER maps to an empty InstanceName,
        /// so GetFullName yields the bare machine name.
        /// </summary>
        public static List<SQLServerInfo> GetSQLServerInstances(out string errorMessage)
        {
            errorMessage = string.Empty;
            List<SQLServerInfo> sqlServerInfos = [];
            try
            {
                using RegistryKey? registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Server");
                // A missing key returns an empty list with no error message, the same result as a
                // key with no values.
                if (registryKey != null)
                {
                    string[] instanceNames = registryKey.GetValueNames();
                    foreach (string instanceName in instanceNames)
                    {
                        sqlServerInfos.Add(new SQLServerInfo()
                        {
                            ServerName = System.Environment.MachineName,
                            InstanceName = instanceName.Equals("MSSQLSERVER", StringComparison.OrdinalIgnoreCase) ? string.Empty : instanceName,
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Exception e = ex.InnerException ?? ex;
                ErrorLog.Instance.Add(new ErrorLogItem(e, SharedGlobalStrings.SQLServerInfo_ReadServerInstances_Error()));
                errorMessage = SharedGlobalStrings.SQLServerInfo_ReadServerInstances_Error() + ": " + e.Message;
            }

            // After an exception, the instances collected so far are still returned together with
            // the message.
            return sqlServerInfos;
        }
    }
}
