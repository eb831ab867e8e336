using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;

namespace MelroLia
{
    /// <summary>
    /// SQLite store of the processed invoice files (see InvoiceFileInfos): one row per file with its
    /// serialized InvoiceFileInfo (PaketJson) and the index columns used for lookups and retention.
    /// Time stamps are UTC strings in Constants.cDatabaseDateTimeFormat, so they sort as text.
    /// </summary>
    public sealed class InvoiceFileInfosDatabase : IDisposable
    {
        private readonly SqliteConnection _connection;

        public InvoiceFileInfosDatabase(string path)
        {
            _connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
            _connection.Open();
            Execute("PRAGMA journal_mode=WAL;");
            Execute(@"CREATE TABLE IF NOT EXISTS InvoiceFileInfos (
                        Id INTEGER PRIMARY KEY,
                        PaketJson TEXT NOT NULL,
                        CurrentHash TEXT,
                        ContentKey TEXT,
                        ProcessedTs TEXT,
                        LastSeenTs TEXT,
                        ValidationStatus TEXT,
                        Slim INTEGER NOT NULL DEFAULT 0);");
            Execute("CREATE INDEX IF NOT EXISTS IX_InvoiceFileInfos_Hash ON InvoiceFileInfos (CurrentHash);");
            Execute("CREATE INDEX IF NOT EXISTS IX_InvoiceFileInfos_Processed ON InvoiceFileInfos (ProcessedTs);");
        }

        public int GetMaxId()
        {
            object o = Scalar("SELECT MAX(Id) FROM InvoiceFileInfos;");
            return o == null || o is DBNull ? 0 : Convert.ToInt32(o);
        }

        public int GetCount()
        {
            return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM InvoiceFileInfos;"));
        }

        /// <summary>Id, file hash and content key of every row whose index columns are filled.</summary>
        public List<(int id, string hash, string contentKey)> GetIndex()
        {
            var list = new List<(int, string, string)>();
            using SqliteCommand cmd = Command("SELECT Id, CurrentHash, ContentKey FROM InvoiceFileInfos WHERE CurrentHash IS NOT NULL;");
            using SqliteDataReader r = cmd.ExecuteReader();
            while (r.Read())
                list.Add((r.GetInt32(0), r.IsDBNull(1) ? null : r.GetString(1), r.IsDBNull(2) ? null : r.GetString(2)));
            return list;
        }

        /// <summary>Rows written without index columns (older databases), to be filled by UpdateIndexBatch.</summary>
        public List<(int id, string paketJson)> GetRowsMissingIndex()
        {
            return Rows("SELECT Id, PaketJson FROM InvoiceFileInfos WHERE CurrentHash IS NULL;");
        }

        public void UpdateIndexBatch(List<(int id, string currentHash, string contentKey, string lastSeen)> batch, string timeStamp)
        {
            using SqliteTransaction tx = _connection.BeginTransaction();
            foreach (var (id, currentHash, contentKey, lastSeen) in batch)
            {
                using SqliteCommand cmd = Command("UPDATE InvoiceFileInfos SET CurrentHash=$h, ContentKey=$k, ProcessedTs=COALESCE(ProcessedTs,$p), LastSeenTs=$t WHERE Id=$id;", tx);
                cmd.Parameters.AddWithValue("$h", currentHash ?? string.Empty);
                cmd.Parameters.AddWithValue("$k", contentKey ?? string.Empty);
                cmd.Parameters.AddWithValue("$p", (object)lastSeen ?? DBNull.Value);
                cmd.Parameters.AddWithValue("$t", timeStamp);
                cmd.Parameters.AddWithValue("$id", id);
                cmd.ExecuteNonQuery();
            }
            tx.Commit();
        }

        public void UpdateLastSeenBatch(List<int> ids, string timeStamp)
        {
            using SqliteTransaction tx = _connection.BeginTransaction();
            foreach (int id in ids)
            {
                using SqliteCommand cmd = Command("UPDATE InvoiceFileInfos SET LastSeenTs=$t WHERE Id=$id;", tx);
                cmd.Parameters.AddWithValue("$t", timeStamp);
                cmd.Parameters.AddWithValue("$id", id);
                cmd.ExecuteNonQuery();
            }
            tx.Commit();
        }

        public void AddOrUpdate(int id, string paketJson, string hash, string contentKey, string processedTs, string lastSeenTs, string validationStatus = null)
        {
            using SqliteCommand cmd = Command(@"INSERT INTO InvoiceFileInfos (Id, PaketJson, CurrentHash, ContentKey, ProcessedTs, LastSeenTs, ValidationStatus, Slim)
                                                VALUES ($id, $j, $h, $k, $p, $l, $v, 0)
                                                ON CONFLICT(Id) DO UPDATE SET PaketJson=$j, CurrentHash=$h, ContentKey=$k,
                                                    ProcessedTs=COALESCE($p, ProcessedTs), LastSeenTs=$l, ValidationStatus=$v, Slim=0;");
            cmd.Parameters.AddWithValue("$id", id);
            cmd.Parameters.AddWithValue("$j", paketJson ?? string.Empty);
            cmd.Parameters.AddWithValue("$h", hash ?? string.Empty);
            cmd.Parameters.AddWithValue("$k", contentKey ?? string.Empty);
            cmd.Parameters.AddWithValue("$p", (object)processedTs ?? DBNull.Value);
            cmd.Parameters.AddWithValue("$l", (object)lastSeenTs ?? DBNull.Value);
            cmd.Parameters.AddWithValue("$v", (object)validationStatus ?? DBNull.Value);
            cmd.ExecuteNonQuery();
        }

        /// <summary>Writes the write-ahead log into the database file.</summary>
        public void Checkpoint()
        {
            Execute("PRAGMA wal_checkpoint(TRUNCATE);");
        }

        /// <summary>
        /// Removes the bulky validation details (findings lists) from the PaketJson of rows processed before
        /// the cutoff; status and counts stay. Returns the number of rows slimmed.
        /// </summary>
        public int SlimJson(string cutoffTs)
        {
            List<(int id, string paketJson)> rows;
            using (SqliteCommand select = Command("SELECT Id, PaketJson FROM InvoiceFileInfos WHERE Slim=0 AND ProcessedTs IS NOT NULL AND ProcessedTs < $c;"))
            {
                select.Parameters.AddWithValue("$c", cutoffTs);
                rows = Read(select);
            }

            int count = 0;
            using SqliteTransaction tx = _connection.BeginTransaction();
            foreach (var (id, paketJson) in rows)
            {
                string slim = paketJson;
                try
                {
                    JObject o = JObject.Parse(paketJson);
                    if (o["Validation"] is JObject validation)
                    {
                        foreach (JProperty p in new List<JProperty>(validation.Properties()))
                            if (p.Value.Type == JTokenType.Array) p.Remove();
                        slim = o.ToString(Newtonsoft.Json.Formatting.None);
                    }
                }
                catch (Newtonsoft.Json.JsonException) { }

                using SqliteCommand cmd = Command("UPDATE InvoiceFileInfos SET PaketJson=$j, Slim=1 WHERE Id=$id;", tx);
                cmd.Parameters.AddWithValue("$j", slim);
                cmd.Parameters.AddWithValue("$id", id);
                cmd.ExecuteNonQuery();
                count++;
            }
            tx.Commit();
            return count;
        }

        public void Vacuum()
        {
            Execute("VACUUM;");
        }

        public void DeleteAll()
        {
            Execute("DELETE FROM InvoiceFileInfos;");
        }

        public void DeleteWhere(IEnumerable<int> ids)
        {
            using SqliteTransaction tx = _connection.BeginTransaction();
            foreach (int id in ids)
            {
                using SqliteCommand cmd = Command("DELETE FROM InvoiceFileInfos WHERE Id=$id;", tx);
                cmd.Parameters.AddWithValue("$id", id);
                cmd.ExecuteNonQuery();
            }
            tx.Commit();
        }

        public List<(int id, string paketJson)> GetProcessedSince(string timeStamp)
        {
            using SqliteCommand cmd = Command("SELECT Id, PaketJson FROM InvoiceFileInfos WHERE ProcessedTs >= $t ORDER BY Id;");
            cmd.Parameters.AddWithValue("$t", timeStamp);
            return Read(cmd);
        }

        public List<(int id, string paketJson)> GetAll()
        {
            return Rows("SELECT Id, PaketJson FROM InvoiceFileInfos ORDER BY Id;");
        }

        public string TryGetJson(int id)
        {
            using SqliteCommand cmd = Command("SELECT PaketJson FROM InvoiceFileInfos WHERE Id=$id;");
            cmd.Parameters.AddWithValue("$id", id);
            return cmd.ExecuteScalar() as string;
        }

        public void Dispose()
        {
            _connection.Dispose();
        }

        private SqliteCommand Command(string sql, SqliteTransaction tx = null)
        {
            SqliteCommand cmd = _connection.CreateCommand();
            cmd.CommandText = sql;
            cmd.Transaction = tx;
            return cmd;
        }

        private void Execute(string sql)
        {
            using SqliteCommand cmd = Command(sql);
            cmd.ExecuteNonQuery();
        }

        private object Scalar(string sql)
        {
            using SqliteCommand cmd = Command(sql);
            return cmd.ExecuteScalar();
        }

        private List<(int id, string paketJson)> Rows(string sql)
        {
            using SqliteCommand cmd = Command(sql);
            return Read(cmd);
        }

        private static List<(int id, string paketJson)> Read(SqliteCommand cmd)
        {
            var list = new List<(int, string)>();
            using SqliteDataReader r = cmd.ExecuteReader();
            while (r.Read())
                list.Add((r.GetInt32(0), r.IsDBNull(1) ? null : r.GetString(1)));
            return list;
        }
    }
}
