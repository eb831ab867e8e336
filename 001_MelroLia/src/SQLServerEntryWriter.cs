/*
 * Checks for, deletes and inserts one invoice's header row and, optionally, its position rows in
 * SQL Server. Each public call opens its own connection. Duplicates are identified by invoice
 * number, date and seller when all three are usable, otherwise by file hash when hash tracking is
 * enabled. The same predicate SQL and parameters drive the existence check, the delete and the
 * conditional insert. Writes run in one transaction where the generated header id is stamped onto
 * every position row. Public methods return false with a message instead of throwing, after
 * logging the exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;

namespace MelroLia
{
    /// <summary>
    /// Connection-only SQL Server read/dedup/write operations for one invoice.
    /// </summary>
    public class SQLServerEntryWriter
    {
        private readonly SQLServerSettings _settings;
        private readonly string _invoiceNumber;
        private readonly DateTime _invoiceDate;
        private readonly string _sellerName;
        private readonly string _fileHash;

        public SQLServerEntryWriter(SQLServerSettings settings, string invoiceNumber, DateTime invoiceDate, string sellerName, string fileHash = null)
        {
            _settings = settings;
            // Null inputs become empty strings, so the identity checks and the bound parameter
            // values never see null.
            _invoiceNumber = invoiceNumber ?? string.Empty;
            _invoiceDate = invoiceDate;
            _sellerName = sellerName ?? string.Empty;
            _fileHash = fileHash ?? string.Empty;
        }

        /// <summary>
        /// Header identity needs all three parts: a number and seller that are not blank or
        /// whitespace, and a date other than DateTime.MinValue.
        /// </summary>
        private bool CanUseHeaderIdentity()
        {
            return !string.IsNullOrWhiteSpace(_invoiceNumber)
                   && !string.IsNullOrWhiteSpace(_sellerName)
                   && _invoiceDate != DateTime.MinValue;
        }

        /// <summary>
        /// Hash identity needs a non-empty hash and the FileHash column enabled in settings; a hash
        /// supplied for a table without that column is ignored.
        /// </summary>
        private bool CanTrackFileHashes()
        {
            return !string.IsNullOrEmpty(_fileHash)
                   && _settings.InvoiceDataTable.FileHash.Enabled;
        }

        /// <summary>
        /// When this is false, no duplicate check is possible, so the lookup reports "not found",
        /// the delete does nothing and the insert is unconditional.
        /// </summary>
        private bool CanPersistDeduplicationIdentity()
        {
            return CanUseHeaderIdentity() || CanTrackFileHashes();
        }

        /// <summary>
        /// Header identity takes priority, and the hash is used only as a fallback. For example, an
        /// empty invoice number with an enabled hash yields a predicate on the FileHash column
        /// alone. Callers must check CanPersistDeduplicationIdentity first, since otherwise this
        /// compares against an empty hash.
        /// </summary>
        private string GetDuplicateDetectionPredicateSql()
        {
            var h = _settings.InvoiceDataTable;
            if (CanUseHeaderIdentity())
            {
                return
                    $"[{SQLIdentifier.Escape(h.InvoiceNumber.Name)}] = @invoiceNumber " +
                    $"AND [{SQLIdentifier.Escape(h.InvoiceDate.Name)}] = @invoiceDate " +
                    $"AND [{SQLIdentifier.Escape(h.SellerName.Name)}] = @sellerName";
            }

            return $"[{SQLIdentifier.Escape(h.FileHash.Name)}] = @fileHash";
        }

        /// <summary>
        /// The parameters added here must match the names in GetDuplicateDetectionPredicateSql, so
        /// both methods branch on the same condition. The SQL text and the bound values therefore
        /// always agree.
        /// </summary>
        private void AddDuplicateDetectionParameters(SqlCommand command)
        {
            if (CanUseHeaderIdentity())
            {
                command.Parameters.Add("@invoiceNumber", SqlDbType.NVarChar).Value = _invoiceNumber;
                // Only the date part is bound, so a time of day on the invoice date does not
                // prevent a match.
                command.Parameters.AddWithValue("@invoiceDate", _invoiceDate.Date);
                command.Parameters.Add("@sellerName", SqlDbType.NVarChar).Value = _sellerName;
                return;
            }

            command.Parameters.Add("@fileHash", SqlDbType.NVarChar).Value = _fileHash;
        }

        /// <summary>
        /// The return value reports whether the lookup ran without error; the entryExists output
        /// reports whether a matching row was found.
        /// </summary>
        public bool TryGetEntryAlreadyExists(out bool entryExists, out string errorMsg)
        {
            entryExists = false;
            errorMsg = string.Empty;
            if (!CanPersistDeduplicationIdentity())
                return true;

            try
            {
                string query =
                    "SELECT COUNT(1)\r\n" +
                    $"FROM [{SQLIdentifier.Escape(_settings.TableName)}]\r\n" +
                    $"WHERE {GetDuplicateDetectionPredicateSql()}";

                using(var connection = new SqlConnection(SQLServerInfo.GetConnectionString(_settings)))
                {
                    connection.Open();
                    using(var command = new SqlCommand(query, connection))
                    {
                        AddDuplicateDetectionParameters(command);

                        object obj = command.ExecuteScalar();
                        // COUNT(1) comes back as an int, so any positive count means at least one
                        // matching header row.
                        entryExists = obj is int n && n > 0;
                        return true;
                    }
                }
            }
            catch(Exception inner)
            {
                // Only one level of InnerException is unwrapped, so the message reflects the
                // wrapped cause when there is one.
                var e = inner.InnerException ?? inner;
                ErrorLog.Instance.Add(new ErrorLogItem(e));
                errorMsg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Removes every header row matching the duplicate identity, along with their position rows
        /// when a positions table is named. Both deletes share one transaction, so they succeed or
        /// fail together.
        /// </summary>
        public bool TryDeleteOldEntries(string positionsTableName, out string errorMsg)
        {
            errorMsg = string.Empty;
            if (!CanPersistDeduplicationIdentity())
                return true;

            try
            {
                string escapedInvoiceTable = SQLIdentifier.Escape(_settings.TableName);
                string dedupePredicate = GetDuplicateDetectionPredicateSql();

                using(var connection = new SqlConnection(SQLServerInfo.GetConnectionString(_settings)))
                {
                    connection.Open();
                    using(var transaction = connection.BeginTransaction())
                    {
                        try
                        {
                            // Positions must be deleted before their header rows. Their subquery
                            // selects matching InvoiceId values from the invoice table, and would
                            // find nothing once those rows were gone.
                            if(!string.IsNullOrWhiteSpace(positionsTableName))
                            {
                                // The first position column is the one holding the header id,
                                // matching the order of values built in WritePositionRows.
                                string invoiceIdColumn = SQLIdentifier.Escape(SQLServerTableManager.GetPositionColumns()[0].Name);
                                string deletePositionsQuery =
                                    $"DELETE FROM [{SQLIdentifier.Escape(positionsTableName)}]\r\n" +
                                    $"WHERE [{invoiceIdColumn}] IN (SELECT [InvoiceId] FROM [{escapedInvoiceTable}]\r\n" +
                                    $"WHERE {dedupePredicate})";

                                using(var deletePositionsCommand = new SqlCommand(deletePositionsQuery, connection, transaction))
                                {
                                    // Parameters belong to a single command, so each command binds
                                    // its own copy of the duplicate-detection values.
                                    AddDuplicateDetectionParameters(deletePositionsCommand);
                                    deletePositionsCommand.ExecuteNonQuery();
                                }
                            }

                            string deleteInvoicesQuery =
                                $"DELETE FROM [{escapedInvoiceTable}]\r\n" +
                                $"WHERE {dedupePredicate}";

                            using(var deleteInvoicesCommand = new SqlCommand(deleteInvoicesQuery, connection, transaction))
                            {
                                AddDuplicateDetectionParameters(deleteInvoicesCommand);
                                deleteInvoicesCommand.ExecuteNonQuery();
                            }

                            transaction.Commit();
                            return true;
                        }
                        catch
                        {
                            try
                            {
                                transaction.Rollback();
                            }
                            catch
                            {
                                // Ignore rollback failures and surface the original exception.
                            }
                            // Rethrowing hands the original exception to the outer catch, which
                            // logs it and turns it into the false result.
                            throw;
                        }
                    }
                }
            }
            catch(Exception inner)
            {
                var e = inner.InnerException ?? inner;
                ErrorLog.Instance.Add(new ErrorLogItem(e));
                errorMsg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// On success, newEntryId holds the generated header id. When a duplicate is detected, the
        /// method still returns true, but with alreadyExists set, newEntryId at -1 and no positions
        /// written. The header insert and all position inserts commit together or not at all.
        /// </summary>
        public bool TryWriteEntryWithPositions(
            string positionsTableName,
            List<PrintableLineItem> lineItems,
            out int newEntryId,
            out bool alreadyExists,
            out string errorMessage)
        {
            newEntryId = -1;
            alreadyExists = false;
            errorMessage = string.Empty;
            // Tracks which table was being written so the error message names it. It switches to
            // the positions table only once the header row has been inserted.
            string operationTable = _settings.TableName;

            try
            {
                using(var connection = new SqlConnection(SQLServerInfo.GetConnectionString(_settings)))
                {
                    connection.Open();
                    using(var transaction = connection.BeginTransaction())
                    {
                        try
                        {
                            newEntryId = TryWriteInvoiceRow(connection, transaction, out alreadyExists);

                            // Positions are skipped for a detected duplicate, for a blank table
                            // name, and for a null or empty item list; in each case only the
                            // header is committed.
                            if(!alreadyExists && !string.IsNullOrWhiteSpace(positionsTableName) && lineItems != null && lineItems.Count > 0)
                            {
                                operationTable = positionsTableName;
                                WritePositionRows(connection, transaction, newEntryId, positionsTableName, lineItems);
                            }

                            transaction.Commit();
                            return true;
                        }
                        catch
                        {
                            try
                            {
                                transaction.Rollback();
                            }
                            catch
                            {
                                // Ignore rollback failures and surface the original exception.
                            }
                            // Resets the id so a caller never sees the id of a header row that was
                            // rolled back.
                            newEntryId = -1;
                            throw;
                        }
                    }
                }
            }
            catch(Exception inner)
            {
                var e = inner.InnerException ?? inner;
                ErrorLog.Instance.Add(new ErrorLogItem(e));
                // The message prefix is German text, reporting which table the write into failed.
                errorMessage = "Fehler beim Schreiben in [" + operationTable + "]: " + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes only the header row. The alreadyExists result is discarded, so a detected
        /// duplicate looks like success with newEntryId -1.
        /// </summary>
        public bool TryWriteEntry(out int newEntryId, out string errorMessage)
        {
            bool alreadyExists;
            return TryWriteEntryWithPositions(null, null, out newEntryId, out alreadyExists, out errorMessage);
        }

        private int TryWriteInvoiceRow(SqlConnection sqlConn, SqlTransaction sqlTrans, out bool entryExists)
        {
            // `InvoiceId` is treated as table metadata, not as imported invoice data.
            // The database generates its value and the query reads it back via SCOPE_IDENTITY().
            entryExists = false;
            var tableColumns = _settings.InvoiceDataTable.GetColumns()
                                                          .Where(c => c.Enabled)
                                                          .ToList();
            // Blob columns without a value are left out of the column list entirely, so the insert
            // never names them rather than binding an explicit null.
            tableColumns.RemoveAll(c => c.DataType == DBColumn.DataTypes.Blob && c.Value == null);
            string escapedTableName = SQLIdentifier.Escape(_settings.TableName);
            // Column names and ordinal parameter names are paired by index, which is why the
            // binding loop below walks tableColumns in the same order.
            List<string> paramNames = SQLIdentifier.CreateOrdinalParameterNames(tableColumns.Count);
            string names = string.Join(",", tableColumns.Select(c => $"[{SQLIdentifier.Escape(c.Name)}]"));
            string parameters = string.Join(",", paramNames);
            bool checkDuplicates = CanPersistDeduplicationIdentity();

            string cmdStr;
            if(!checkDuplicates)
            {
                cmdStr = $"INSERT INTO [{escapedTableName}] ({names}) \r\n";
                cmdStr += $"VALUES ({parameters})";
                cmdStr += "\r\nSELECT CAST(SCOPE_IDENTITY() AS int)";
            }
            else
            {
                // INSERT ... SELECT with WHERE NOT EXISTS inserts nothing when a matching row
                // already exists. The duplicate check and the insert then happen in one statement
                // inside the caller's transaction.
                cmdStr = $"INSERT INTO [{escapedTableName}] ({names}) \r\n" +
                         $"SELECT {parameters} \r\n" +
                         $"WHERE NOT EXISTS (SELECT 1 FROM [{escapedTableName}] WHERE {GetDuplicateDetectionPredicateSql()})";
                // SCOPE_IDENTITY() returns NULL when no row was inserted in this batch. That is
                // how a skipped duplicate is recognised below.
                cmdStr += "\r\nSELECT CAST(SCOPE_IDENTITY() AS int)";
            }

            using(var cmd = new SqlCommand(cmdStr, sqlConn, sqlTrans))
            {
                for(int i = 0; i < tableColumns.Count; i++)
                {
                    DBColumn c = tableColumns[i];
                    if(c.DataType == DBColumn.DataTypes.Decimal)
                        cmd.Parameters.Add(paramNames[i], SqlDbType.NVarChar).Value = c.Value ?? DBNull.Value;
                    else
                        cmd.Parameters.AddWithValue(paramNames[i], c.Value ?? DBNull.Value);
                }

                if(checkDuplicates)
                    AddDuplicateDetectionParameters(cmd);

                object newId = cmd.ExecuteScalar();
                // ExecuteScalar yields DBNull for a NULL identity, which fails this pattern and
                // falls through to the duplicate handling.
                if(newId is int id)
                    return id;

                if(checkDuplicates)
                    entryExists = true;

                return -1;
            }
        }

        private static void WritePositionRows(
            SqlConnection sqlConn,
            SqlTransaction sqlTrans,
            int invoiceId,
            string positionsTableName,
            List<PrintableLineItem> lineItems)
        {
            // The column list drives both the INSERT text and the parameter binding, so its order
            // must match the posValues array built for each item.
            var posColumns = SQLServerTableManager.GetPositionColumns();
            List<string> paramNames = SQLIdentifier.CreateOrdinalParameterNames(posColumns.Count);

            string posCmdStr =
                $"INSERT INTO [{SQLIdentifier.Escape(positionsTableName)}] ({string.Join(",", posColumns.Select(c => $"[{SQLIdentifier.Escape(c.Name)}]"))}) \r\n" +
                $"VALUES ({string.Join(",", paramNames)})";

            foreach(var pos in lineItems)
            {
                // A new command is created per item because its parameters are added fresh each
                // time, while the SQL text is built once and reused.
                using(var posCmd = new SqlCommand(posCmdStr, sqlConn, sqlTrans))
                {
                    // Null text fields are stored as empty strings, while a missing line total is
                    // stored as NULL. The first value, invoiceId, links each row to the header row
                    // inserted earlier in the same transaction.
                    object[] posValues =
                    {
                        invoiceId,
                        pos.LineID ?? string.Empty,
                        pos.SellerAssignedID ?? string.Empty,
                        pos.Name ?? string.Empty,
                        pos.Description ?? string.Empty,
                        pos.BilledQuantity,
                        pos.UnitCode ?? string.Empty,
                        pos.NetUnitPrice,
                        pos.TaxPercent,
                        (object) pos.LineTotalAmount ?? DBNull.Value,
                        pos.ParentLineID ?? string.Empty,
                        pos.LineKind ?? string.Empty
                    };

                    for(int i = 0; i < posColumns.Count; i++)
                    {
                        // Decimal position columns are bound as NVarChar, the same way as in the
                        // header insert.
                        if(posColumns[i].DataType == DBColumn.DataTypes.Decimal)
                            posCmd.Parameters.Add(paramNames[i], SqlDbType.NVarChar).Value = posValues[i] ?? DBNull.Value;
                        else
                            posCmd.Parameters.AddWithValue(paramNames[i], posValues[i] ?? DBNull.Value);
                    }

                    posCmd.ExecuteNonQuery();
                }
            }
        }
    }
}
