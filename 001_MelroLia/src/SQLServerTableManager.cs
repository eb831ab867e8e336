/*
 * Creates and evolves the SQL Server tables for invoice data and invoice positions by building DDL
 * from DBColumn lists, and keeps a [_columns] table that maps each enabled column's stable
 * identifier to its current name. TryCreateNewTable builds the invoice table and its metadata rows
 * together in one transaction. TryAddOrUpdateColumns later reconciles an existing invoice table in
 * three ordered steps, each with its own connections. TryEnsurePositionsTable creates or extends a
 * positions table from the fixed list in GetPositionColumns, without writing metadata. The Try
 * methods log the innermost-but-one exception and report failure through a bool and an error
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelroLia
{
    public class SQLServerTableManager
    {
        /// <summary>
        /// Shared by the create path and TryAddMissingColumnMetadata, so both write identical rows
        /// of table name, column name and identifier. The values travel as parameters, so names are
        /// not escaped here.
        /// </summary>
        private const string InsertColumnMetadataStatement =
            "insert into [_columns] ([TableName], [ColumnName], [ColumnIdentifier]) " +
            "values (@TableName, @ColumnName, @ColumnIdentifier);";

        /// <summary>
        /// Every column from InvoiceDataTable goes into the create statement, disabled ones
        /// included, but only enabled columns get a metadata row. If the table already exists, the
        /// create statement fails and the method returns false.
        /// </summary>
        public static bool TryCreateNewTable(SQLServerSettings sqlServerSettings, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                List<DBColumn> columns = sqlServerSettings.InvoiceDataTable.GetColumns();
                List<string> columnDefinitions = columns
                    .Select(ColumnDefinition)
                    .ToList();
                string createTableStatement =
                    $"create table {SQLIdentifier.Escape(sqlServerSettings.TableName)} ({Environment.NewLine}" +
                    $"{string.Join($",{Environment.NewLine}", columnDefinitions)}" +
                    $");";

                using var connection = new Microsoft.Data.SqlClient.SqlConnection(SQLServerInfo.GetConnectionString(sqlServerSettings));
                connection.Open();

                // The create statement and the metadata inserts share one transaction. SQL Server
                // DDL is transactional, so if a metadata insert fails the rollback also drops the
                // new table.
                using var transaction = connection.BeginTransaction();
                try
                {
                    using (var command = new Microsoft.Data.SqlClient.SqlCommand(createTableStatement, connection, transaction))
                    {
                        command.ExecuteNonQuery();
                    }

                    foreach (var column in columns.Where(c => c.Enabled))
                    {
                        WriteColumnMetadata(connection, transaction, sqlServerSettings.TableName, column);
                    }

                    transaction.Commit();
                    return true;
                }
                catch
                {
                    // A failing rollback, for example on a broken connection, is swallowed so that
                    // throw rethrows the original error rather than the rollback error.
                    try { transaction.Rollback(); } catch { }
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Only one level is unwrapped, and the inner exception is preferred because it
                // usually carries the server's message.
                var error = ex.InnerException ?? ex;
                ErrorLog.Instance.Add(new ErrorLogItem(error, string.Empty));
                errorMessage = $"Table '{sqlServerSettings.TableName}' konnte nicht angelegt werden: {error.Message}";
                return false;
            }
        }

        /// <summary>
        /// Uses the caller's open connection and transaction. SqlClient rejects a command on a
        /// connection with a pending local transaction unless the command is given that
        /// transaction.
        /// </summary>
        private static void WriteColumnMetadata(Microsoft.Data.SqlClient.SqlConnection connection, Microsoft.Data.SqlClient.SqlTransaction transaction, string tableName, DBColumn column)
        {
            using var command = new Microsoft.Data.SqlClient.SqlCommand(InsertColumnMetadataStatement, connection, transaction);
            // Parameters bind by name, so the order they are added need not follow the column
            // order in the statement.
            command.Parameters.AddWithValue("@ColumnIdentifier", column.Identifier);
            command.Parameters.AddWithValue("@TableName", tableName);
            command.Parameters.AddWithValue("@ColumnName", column.Name);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// The &amp;&amp; chain stops at the first failing step, and errorMessage then holds that
        /// step's message. Steps already run stay applied, because each step commits on its own.
        /// Metadata must exist before the rename step can map an identifier to its stored name.
        /// </summary>
        public static bool TryAddOrUpdateColumns(SQLServerSettings sqlServerSettings, out string errorMessage)
        {
            return
                TryAddMissingColumns(sqlServerSettings, out errorMessage) &&
                TryAddMissingColumnMetadata(sqlServerSettings, out errorMessage) &&
                TryRenameChangedColumns(sqlServerSettings, out errorMessage);
        }

        private static bool TryAddMissingColumns(SQLServerSettings settings, out string errorMessage)
        {
            try
            {
                if (!SQLServerInfo.TryReadAllColumnNames(settings, settings.TableName, out var storedColumnNames, out errorMessage))
                {
                    return false;
                }

                var missingColumns = settings.InvoiceDataTable.GetColumns()
                    .Where(column => column.Enabled && !storedColumnNames.Contains(column.Name))
                    .ToList();

                // When nothing is missing, no connection is opened and the method still returns
                // true.
                if (missingColumns.Any())
                {
                    // All missing columns go into one alter table ... add statement, so the server
                    // adds either all of them or none.
                    string alterSql =
                        $"alter table {SQLIdentifier.Escape(settings.TableName)} add " +
                        $"{Environment.NewLine}" +
                        $"{string.Join($",{Environment.NewLine}", missingColumns.Select(column => ColumnDefinition(column)))}" +
                        $";";

                    using var connection = new Microsoft.Data.SqlClient.SqlConnection(SQLServerInfo.GetConnectionString(settings));
                    using var command = new Microsoft.Data.SqlClient.SqlCommand(alterSql, connection);
                    connection.Open();
                    command.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception ex)
            {
                var error = ex.InnerException ?? ex;
                ErrorLog.Instance.Add(new ErrorLogItem(error, string.Empty));
                errorMessage = error.Message;
                return false;
            }
        }

        private static bool TryAddMissingColumnMetadata(SQLServerSettings settings, out string errorMessage)
        {
            try
            {
                if (!SQLServerInfo.TryReadAvailableIdentifiersAndColumnNames(settings, out var identifierColumnNames, out errorMessage))
                {
                    return false;
                }

                // Columns are matched to metadata by identifier, not by name. A column that
                // already has a row is skipped, so running the method again adds no duplicate
                // rows.
                var columnsWithoutMetadata = settings.InvoiceDataTable.GetColumns()
                    .Where(column => column.Enabled && !identifierColumnNames.Any(value => value.identifier == column.Identifier))
                    .ToList();

                string connectionString = SQLServerInfo.GetConnectionString(settings);
                // Each insert opens its own connection with no transaction. A failure partway
                // through leaves the earlier rows in place and returns false.
                foreach (var column in columnsWithoutMetadata)
                {
                    using var connection = new Microsoft.Data.SqlClient.SqlConnection(connectionString);
                    using var insertCommand = new Microsoft.Data.SqlClient.SqlCommand(InsertColumnMetadataStatement, connection);
                    insertCommand.Parameters.AddWithValue("@ColumnIdentifier", column.Identifier);
                    insertCommand.Parameters.AddWithValue("@TableName", settings.TableName);
                    insertCommand.Parameters.AddWithValue("@ColumnName", column.Name);
                    connection.Open();
                    insertCommand.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception ex)
            {
                var error = ex.InnerException ?? ex;
                ErrorLog.Instance.Add(new ErrorLogItem(error, string.Empty));
                errorMessage = error.Message;
                return false;
            }
        }

        private static bool TryRenameChangedColumns(SQLServerSettings settings, out string errorMessage)
        {
            try
            {
                // Metadata is read again here instead of reusing what the previous step read, so
                // rows inserted by TryAddMissingColumnMetadata are included.
                if (!SQLServerInfo.TryReadAvailableIdentifiersAndColumnNames(settings, out var identifierColumnNames, out errorMessage))
                {
                    return false;
                }

                // The join pairs each enabled column with every stored row that has the same
                // identifier, and keeps only pairs whose names differ. Example: a stored row
                // (ColumnIdentifier_Amount, "Betrag") with the configured name "Amount" yields one
                // pair, and "Betrag" is renamed to "Amount".
                var columnNamePairs = settings.InvoiceDataTable.GetColumns()
                    .Where(column => column.Enabled)
                    .Join(
                        identifierColumnNames,
                        column => column.Identifier,
                        currentData => currentData.identifier,
                        (column, currentData) => (column, currentName: currentData.name))
                    .Where(pair => pair.column.Name != pair.currentName)
                    .ToList();

                string connectionString = SQLServerInfo.GetConnectionString(settings);
                foreach (var columnNamePair in columnNamePairs)
                {
                    using var connection = new Microsoft.Data.SqlClient.SqlConnection(connectionString);
                    // With 'COLUMN', sp_rename expects the object name as table.column and the new
                    // name without a table prefix.
                    using var command = new Microsoft.Data.SqlClient.SqlCommand(
                            "exec sp_rename @objectName, @newName, 'COLUMN';",
                            connection);
                    // The table name is wrapped in brackets while the current column name is
                    // passed as stored.
                    command.Parameters.AddWithValue(
                        "@objectName",
                        $"[{settings.TableName}].{columnNamePair.currentName}");
                    command.Parameters.AddWithValue("@newName", columnNamePair.column.Name);
                    connection.Open();
                    command.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception ex)
            {
                var error = ex.InnerException ?? ex;
                ErrorLog.Instance.Add(new ErrorLogItem(error, string.Empty));
                errorMessage = error.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns a new list on each call. Order matters: TryEnsurePositionsTable uses the first
        /// entry, the Integer Id column, as the primary key. Enabled is never set here, and the
        /// positions code does not filter by it.
        /// </summary>
        public static List<DBColumn> GetPositionColumns()
        {
            return new List<DBColumn>()
            {
                new DBColumn { DataType = DBColumn.DataTypes.Integer, Name = SharedGlobalStrings.Id, Identifier = "ColumnIdentifier_IntegerId" },
                new DBColumn { DataType = DBColumn.DataTypes.Text, Name = SharedGlobalStrings.RefId, Identifier = "ColumnIdentifier_RefId" },
                new DBColumn { DataType = DBColumn.DataTypes.Text, Name = SharedGlobalStrings.IdPosition, Identifier = "ColumnIdentifier_IDPosition" },
                new DBColumn { DataType = DBColumn.DataTypes.Text, Name = SharedGlobalStrings.IdArticleNumber, Identifier = "ColumnIdentifier_IDArticleNumber" },
                new DBColumn { DataType = DBColumn.DataTypes.Text, Name = SharedGlobalStrings.ArticleType, Identifier = "ColumnIdentifier_ArticleType" },
                new DBColumn { DataType = DBColumn.DataTypes.Decimal, Name = SharedGlobalStrings.Quantity, Identifier = "ColumnIdentifier_Quantity" },
                new DBColumn { DataType = DBColumn.DataTypes.Text, Name = SharedGlobalStrings.UnitOfMeasurement, Identifier = "ColumnIdentifier_UnitOfMeasurement" },
                new DBColumn { DataType = DBColumn.DataTypes.Money, Name = SharedGlobalStrings.Amount, Identifier = "ColumnIdentifier_Amount" },
                new DBColumn { DataType = DBColumn.DataTypes.Decimal, Name = SharedGlobalStrings.VatPercent, Identifier = "ColumnIdentifier_VATPercent" },
                new DBColumn { DataType = DBColumn.DataTypes.Money, Name = SharedGlobalStrings.VatAmount, Identifier = "ColumnIdentifier_VATAmount" },
                new DBColumn { DataType = DBColumn.DataTypes.Text, Name = SharedGlobalStrings.VATIsAFactor, Identifier = "ColumnIdentifier_VATIsAFactor" },
                new DBColumn { DataType = DBColumn.DataTypes.Text, Name = SharedGlobalStrings.FKColumn_InvoiceId, Identifier = "ColumnIdentifier_FK_InvoiceId" },
            };
        }

        /// <summary>
        /// The existence check looks only at the table name in sys.tables and ignores the schema. A
        /// new table is created with its primary key and the method returns at once. An existing
        /// table only has columns added by name, and nothing is renamed or written to [_columns].
        /// </summary>
        public static bool TryEnsurePositionsTable(SQLServerSettings sqlServerSettings, string positionsTableName, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                List<DBColumn> columns = GetPositionColumns();
                string connectionString = SQLServerInfo.GetConnectionString(sqlServerSettings);
                string tableName = SQLIdentifier.Escape(positionsTableName);

                bool tableExists;
                using (var connection = new Microsoft.Data.SqlClient.SqlConnection(connectionString))
                using (var command = new Microsoft.Data.SqlClient.SqlCommand("select 1 from sys.tables where name = @TableName;", connection))
                {
                    command.Parameters.AddWithValue("@TableName", positionsTableName);
                    connection.Open();
                    // ExecuteScalar returns null when the query yields no row, so a null means the
                    // table does not exist.
                    tableExists = command.ExecuteScalar() != null;
                }

                if (!tableExists)
                {
                    // The create and the primary key constraint run as two statements in a single
                    // batch on one connection. The constraint is named from the already escaped
                    // table name.
                    string createTableStatement =
                        $"create table {tableName} ({Environment.NewLine}" +
                        $"{string.Join($",{Environment.NewLine}", columns.Select(ColumnDefinition))}" +
                        $");{Environment.NewLine}" +
                        $"alter table {tableName} add constraint [PK_{tableName}] primary key ([{SQLIdentifier.Escape(columns[0].Name)}]);";

                    using var createConnection = new Microsoft.Data.SqlClient.SqlConnection(connectionString);
                    using var createCommand = new Microsoft.Data.SqlClient.SqlCommand(createTableStatement, createConnection);
                    createConnection.Open();
                    createCommand.ExecuteNonQuery();
                    return true;
                }

                if (!SQLServerInfo.TryReadAllColumnNames(sqlServerSettings, positionsTableName, out var storedColumnNames, out errorMessage))
                {
                    return false;
                }

                // Unlike the invoice path, this compares all position columns, without checking
                // Enabled.
                var missingColumns = columns.Where(column => !storedColumnNames.Contains(column.Name)).ToList();
                if (missingColumns.Any())
                {
                    string alterStatement =
                        $"alter table {tableName} add {Environment.NewLine}" +
                        $"{string.Join($",{Environment.NewLine}", missingColumns.Select(column => ColumnDefinition(column)))};";

                    using var alterConnection = new Microsoft.Data.SqlClient.SqlConnection(connectionString);
                    using var alterCommand = new Microsoft.Data.SqlClient.SqlCommand(alterStatement, alterConnection);
                    alterConnection.Open();
                    alterCommand.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception ex)
            {
                var error = ex.InnerException ?? ex;
                ErrorLog.Instance.Add(new ErrorLogItem(error, string.Empty));
                errorMessage = $"Table '{positionsTableName}' konnte nicht angelegt werden: {error.Message}";
                return false;
            }
        }

        /// <summary>
        /// Produces one indented line of a create or alter list. For example, a Money column named
        /// Amount gives "    [Amount] [money]" when Escape leaves the name unchanged.
        /// </summary>
        private static string ColumnDefinition(DBColumn column)
        {
            return $"    [{SQLIdentifier.Escape(column.Name)}] {DBTypeName(column)}";
        }

        /// <summary>
        /// Text and Blob both map to nvarchar(max), and Date and DateTime2 both map to datetime2.
        /// decimal(18, 9) keeps 9 digits on each side of the point. An unmapped type returns null,
        /// which interpolates as an empty string and leaves the column with no type, so the server
        /// rejects the statement.
        /// </summary>
        private static string? DBTypeName(DBColumn column)
        {
            return column.DataType switch
            {
                DBColumn.DataTypes.Text => $"[nvarchar](max)",
                DBColumn.DataTypes.Integer => $"[bigint]",
                DBColumn.DataTypes.Money => $"[money]",
                DBColumn.DataTypes.Decimal => $"[decimal](18, 9)",
                DBColumn.DataTypes.Date => $"[datetime2]",
                DBColumn.DataTypes.DateTime2 => $"[datetime2]",
                DBColumn.DataTypes.Blob => $"[nvarchar](max)",
                _ => null
            };
        }
    }
}
