/*
 * Keeps a persistent, SQLite-backed store of invoice file records as JSON, with in-memory indexes
 * for fast duplicate checks. Initialize must run first: it calls the migration helper, opens the
 * database in its own folder, backfills missing index columns from the stored JSON, and loads the
 * hash-to-id map and the content-key set. A hash lookup that finds a match queues that id for a
 * last-seen timestamp. Flush, FlushPendingLastSeen or Dispose later write all queued ids in one
 * batch. Database and index access runs under a single lock, which keeps the memory indexes, the
 * id counter and the database in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace MelroLia
{
    public class InvoiceFileInfos : IDisposable
    {
        private InvoiceFileInfosDatabase _database;
        private bool _isInitialized = false;
        private int _maxId = 0;
        public const string cFolderName = "InvoiceFileInfos_P";
        public const string cDbName = "InvoiceFileInfos.db";
        /// <summary>
        /// Maps a location hash to a record id. At load the first id returned for a hash wins, and
        /// AddOrUpdate later overwrites it with the saved id.
        /// </summary>
        private readonly Dictionary<string, int> _indexByHash = new();
        private readonly HashSet<string> _contentKeys = new();
        /// <summary>
        /// Ids matched by GetContainsKey whose last-seen time is not yet written. Because it is a
        /// set, repeated hits on one id become a single update.
        /// </summary>
        private readonly HashSet<int> _pendingLastSeen = new();
        private readonly object _locker = new object();

        public InvoiceFileInfos() { }

        /// <summary>
        /// The shared instance starts without a database, so Initialize must be called before any
        /// member other than MaxId and IsInitialized.
        /// </summary>
        public static readonly InvoiceFileInfos Instance = new InvoiceFileInfos();

        /// <summary>
        /// Highest id assigned so far.
        /// </summary>
        public int MaxId => _maxId;

        private void SetMaxId(int value) => _maxId = value;

        public bool IsInitialized => _isInitialized;

        /// <summary>
        /// Can be called again: it disposes the open database, drops queued last-seen ids without
        /// writing them, and rebuilds every index from the database.
        /// </summary>
        public void Initialize()
        {
            lock (_locker)
            {
                _database?.Dispose();
                var appData = AppData.GetAppDataDirectory();
                var folder = Path.Combine(appData, cFolderName);
                var path = Path.Combine(folder, cDbName);

                var dbPath = AppData.GetAppDataPath(cDbName);
                FileHelper.MigrateDatabaseWithSidecars(dbPath, path);

                Directory.CreateDirectory(folder);
                _database = new InvoiceFileInfosDatabase(path);
                _indexByHash.Clear();
                _contentKeys.Clear();
                _pendingLastSeen.Clear();
                // The counter is reloaded from the database, so new ids continue above the highest
                // stored id.
                SetMaxId(_database.GetMaxId());

                // Backfill runs before the index is read, so rows that had no stored hash or
                // content key still reach the memory sets.
                BackfillMissingIndex();

                foreach (var (id, hash, contentKey) in _database.GetIndex())
                {
                    if (!string.IsNullOrEmpty(hash) && !_indexByHash.ContainsKey(hash))
                        _indexByHash[hash] = id;
                    if (!string.IsNullOrEmpty(contentKey))
                        _contentKeys.Add(contentKey);
                }
                // Set last, once the database is open and the indexes are filled.
                _isInitialized = true;
            }
        }

        private void BackfillMissingIndex()
        {
            var batch = new List<(int id, string currentHash, string contentKey, string lastSeen)>();
            // A row whose JSON cannot be parsed is still written back, with an empty hash, an
            // empty content key and no last-seen value.
            foreach (var (id, paketJson) in _database.GetRowsMissingIndex())
            {
                var ifi = Deserialize(paketJson);
                if (ifi == null)
                    batch.Add((id, string.Empty, string.Empty, null));
                else
                    batch.Add((id, ifi.GetHash() ?? string.Empty, ifi.GetContentKey() ?? string.Empty, GetLatestProcessedTimeStamp(ifi)));
            }
            // When no row is missing its index, nothing is written and no checkpoint is made.
            if (batch.Count == 0) return;

            _database.UpdateIndexBatch(batch, DateTime.UtcNow.ToString(Constants.cDatabaseDateTimeFormat));
            _database.Checkpoint();
        }

        /// <summary>
        /// Returns the newest processed-item time, converted to UTC and formatted as a database
        /// date string. It returns null when there are no items. For example, items at 09:00 and
        /// 11:30 yield 11:30 in UTC.
        /// </summary>
        private static string GetLatestProcessedTimeStamp(InvoiceFileInfo ifi)
        {
            if (ifi?.ProcessedItems == null || ifi.ProcessedItems.Count == 0) return null;
            var latest = DateTime.MinValue;
            foreach (var p in ifi.ProcessedItems)
            {
                var t = TimeHelper.ToUtc(p.TimeStamp);
                if (t > latest) latest = t;
            }
            // If every item converts to DateTime.MinValue, nothing beat the start value, so the
            // result is null.
            return latest == DateTime.MinValue ? null : latest.ToString(Constants.cDatabaseDateTimeFormat);
        }


        /// <summary>
        /// Logs the error before throwing, so the failure is recorded even if the caller catches
        /// the exception.
        /// </summary>
        private void EnsureInitialized()
        {
            if (_isInitialized) return;
            var ex = new InvalidOperationException("InvoiceFileInfos.Instance.Initialize() has not been called");
            ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            throw ex;
        }
        /// <summary>
        /// Checks only the memory index, never the database. A hit has a side effect: it queues the
        /// id so its last-seen time is written at the next flush.
        /// </summary>
        public bool GetContainsKey(string fullPath, long fileSize, DateTime dateModifiedUTC)
        {
            EnsureInitialized();
            lock (_locker)
            {
                string hash = InvoiceFileInfo.GetHash(fullPath, fileSize, dateModifiedUTC);
                if (!_indexByHash.TryGetValue(hash, out int id)) return false;
                _pendingLastSeen.Add(id);
                return true;
            }
        }
        
        /// <summary>
        /// True if any stored invoice has this content key, regardless of path or date.
        /// </summary>
        public bool GetContainsContentKey(string contentKey)
        {
            // A null or empty key returns false before the initialization check, so this path does
            // not throw when the store is uninitialized.
            if (string.IsNullOrEmpty(contentKey)) return false;
            EnsureInitialized();
            lock (_locker)
                return _contentKeys.Contains(contentKey);
        }

        /// <summary>
        /// Reserves the id in memory only. If nothing is saved with it before Initialize runs
        /// again, the counter is reloaded from the database and the same id can be handed out
        /// again.
        /// </summary>
        public int GetNewId()
        {
            EnsureInitialized();
            lock (_locker)
            {
                int newId = MaxId + 1;
                SetMaxId(newId);
                return newId;
            }
        }

        public void AddOrUpdate(InvoiceFileInfo invoiceFileInfo, bool flush = false)
        {
            EnsureInitialized();
            lock (_locker)
            {
                // An id of zero or less gets the next id, so MaxId 41 yields 42. An explicit id
                // above the counter raises it: id 100 with MaxId 41 sets MaxId to 100, and the
                // next new id is 101.
                if (invoiceFileInfo.Id <= 0)
                {
                    int newId = MaxId + 1;
                    SetMaxId(newId);
                    invoiceFileInfo.Id = newId;
                }
                else if (invoiceFileInfo.Id > MaxId)
                {
                    SetMaxId(invoiceFileInfo.Id);
                }

                string paketJson = JsonConvert.SerializeObject(invoiceFileInfo, Serializer.JsonSettings);
                string hash = invoiceFileInfo.GetHash() ?? string.Empty;
                string contentKey = invoiceFileInfo.GetContentKey() ?? string.Empty;
                // A null Validation stores a null status.
                _database.AddOrUpdate(invoiceFileInfo.Id, paketJson, hash, contentKey, GetLatestProcessedTimeStamp(invoiceFileInfo), DateTime.UtcNow.ToString(Constants.cDatabaseDateTimeFormat), invoiceFileInfo.Validation?.Status.ToString());

                // The memory indexes change only after the database write returns, so a failed
                // write leaves them as they were.
                if (!string.IsNullOrEmpty(hash))
                    _indexByHash[hash] = invoiceFileInfo.Id;
                if (contentKey.Length > 0)
                    _contentKeys.Add(contentKey);
                // This checkpoints only. Queued last-seen ids are not written here, unlike in
                // Flush.
                if (flush) _database.Checkpoint();
            }
        }

        public void Flush()
        {
            EnsureInitialized();
            lock (_locker)
            {
                // Queued last-seen updates are written before the checkpoint, so the checkpoint
                // includes them.
                WritePendingLastSeen();
                _database.Checkpoint();
            }
        }

        /// <summary>
        /// Writes any deferred last-seen updates (see <see cref="GetContainsKey"/>) to the database.
        /// Returns the number of rows updated; 0 when nothing was pending and no DB write was made.
        /// </summary>
        public int FlushPendingLastSeen()
        {
            EnsureInitialized();
            lock (_locker)
                return WritePendingLastSeen();
        }

        /// <summary>
        /// Callers must already hold the lock. The queue is cleared only after the batch call
        /// returns, so if the write throws, the ids stay queued for a later attempt.
        /// </summary>
        private int WritePendingLastSeen()
        {
            if (_pendingLastSeen.Count == 0) return 0;
            int count = _pendingLastSeen.Count;
            _database.UpdateLastSeenBatch(_pendingLastSeen.ToList(), DateTime.UtcNow.ToString(Constants.cDatabaseDateTimeFormat));
            _pendingLastSeen.Clear();
            return count;
        }
        /// <summary>
        /// Slims the PaketJson of rows older than the cutoff. Returns the number of rows slimmed.
        /// </summary>
        public int SlimJsonOlderThan(DateTime cutoff)
        {
            EnsureInitialized();
            lock (_locker)
            {
                // The cutoff is converted to UTC and uses the same format as stored timestamps. A
                // checkpoint is made only when rows actually changed.
                int slimmed = _database.SlimJson(TimeHelper.ToUtc(cutoff).ToString(Constants.cDatabaseDateTimeFormat));
                if (slimmed > 0)
                    _database.Checkpoint();
                return slimmed;
            }
        }

        /// <summary>
        /// Runs SQLite VACUUM to reclaim space freed by deletions/slimming.
        /// </summary>
        public void Vacuum()
        {
            EnsureInitialized();
            lock (_locker)
                _database.Vacuum();
        }

        public void DeleteAll()
        {
            EnsureInitialized();
            lock (_locker)
            {
                _database.DeleteAll();
                _indexByHash.Clear();
                _contentKeys.Clear();
                _pendingLastSeen.Clear();
                // Resetting the counter makes the next new id 1.
                SetMaxId(0);
            }
        }

        /// <summary>
        /// Returns stored invoices processed at or after <paramref name="from"/> (UTC).
        /// </summary>
        public List<InvoiceFileInfo> GetAllProcessedSince(DateTime from)
        {
            EnsureInitialized();
            var result = new List<InvoiceFileInfo>();
            lock (_locker)
            {
                foreach (var (id, paketJson) in _database.GetProcessedSince(TimeHelper.ToUtc(from).ToString(Constants.cDatabaseDateTimeFormat)))
                {
                    // Rows that fail to parse are logged by Deserialize and left out of the
                    // result.
                    var ifi = Deserialize(paketJson);
                    if (ifi != null)
                        result.Add(ifi);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns all stored invoices that can be read.
        /// </summary>
        public List<InvoiceFileInfo> GetAll()
        {
            EnsureInitialized();
            var result = new List<InvoiceFileInfo>();
            lock (_locker)
            {
                foreach (var (id, paketJson) in _database.GetAll())
                {
                    // Rows with empty JSON are skipped without attempting a parse.
                    if (string.IsNullOrEmpty(paketJson)) continue;

                    var ifi = Deserialize(paketJson);
                    if (ifi != null)
                        result.Add(ifi);
                }
            }
            return result;
        }

        public bool TryGet(int id, out InvoiceFileInfo invoiceFileInfo)
        {
            EnsureInitialized();
            invoiceFileInfo = null;
            string paketJson;
            lock (_locker)
            {
                // Only the database read happens under the lock; parsing happens after it is
                // released. The method returns false for a missing, empty or unreadable row.
                paketJson = _database.TryGetJson(id);
            }
            if (string.IsNullOrEmpty(paketJson)) return false;
            invoiceFileInfo = Deserialize(paketJson);
            return invoiceFileInfo != null;
        }

        public int GetCount()
        {
            EnsureInitialized();
            lock (_locker)
                return _database.GetCount();
        }

        /// <summary>
        /// Any exception from JSON parsing is logged and turned into null, and every caller treats
        /// null as an unreadable row.
        /// </summary>
        private static InvoiceFileInfo Deserialize(string paketJson)
        {
            try
            {
                return JsonConvert.DeserializeObject<InvoiceFileInfo>(paketJson, Serializer.JsonSettings);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
                return null;
            }
        }

        /// <summary>
        /// Tries to write queued last-seen ids first. A failure there is logged, and a failure
        /// while logging is ignored, so the database is always released afterward. The queue is
        /// cleared either way, and Initialize can be called again after disposal.
        /// </summary>
        public void Dispose()
        {
            lock (_locker)
            {
                try
                {
                    if (_database != null)
                        WritePendingLastSeen();
                }
                catch (Exception ex)
                {
                    try { ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty)); }
                    catch { }
                }
                _pendingLastSeen.Clear();
                _database?.Dispose();
                _database = null;
                _isInitialized = false;
            }
        }
    }
}
