namespace MelroLia;

/// <summary>Which instance currently owns the processing lock, if any.</summary>
public enum ProcessingLockHolder
{
    None,
    WindowsService,
    OtherSessionSameUser
}

/// <summary>
/// Guards the in-process processing loop against a second instance working on the same data folder, for example
/// one started from another Windows session of the same user. The lock is a named mutex per data folder and is
/// independent from the Windows service lock (different mutex).
/// </summary>
public sealed class ProcessingSingleInstanceLock : IDisposable
{
    public const string DataFolderMutexNamePrefix = @"Global\AutomaticXInvoiceProcessor2_ProcessingLoop_";
    private const string cMutexName = @"Global\AutomaticXInvoiceProcessor2_Service";
    private readonly string lockName;
    private Mutex mutex;
    private bool owned;
    public bool IsHeld
    {
        get;
        private set;
    }

    public string AcquireDetail
    {
        get;
        private set;
    }

    private ProcessingSingleInstanceLock(string name)
    {
        lockName = string.IsNullOrEmpty(name) ? CurrentDataFolderMutexName : name;
    }

    /// <summary>
    /// Name of the mutex held by the Windows service; per data folder when the data folder is overridden.
    /// </summary>
    public static string ServiceMutexName
    {
        get
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable(AppData.cAppDataDirOverrideEnvVar)))
            {
                return cMutexName + GetDataDirectoryKey(AppData.GetAppDataDirectory());
            }
            return cMutexName;
        }
    }

    /// <summary>The same per-data-folder lock as every other instance using this effective data folder.</summary>
    public static string CurrentDataFolderMutexName
    {
        get
        {
            return GetMutexNameForDataDirectory(AppData.GetAppDataDirectory(), DataFolderMutexNamePrefix);
        }
    }

    /// <summary>
    /// Builds the lock name from the prefix and the normalized data folder key.
    /// </summary>
    public static string GetMutexNameForDataDirectory(string dataDirectory, string prefix = DataFolderMutexNamePrefix)
    {
        return (prefix ?? DataFolderMutexNamePrefix) + GetDataDirectoryKey(dataDirectory);
    }

    /// <summary>
    /// Full path, no trailing separator, upper case (NTFS is case insensitive), then SHA-256 truncated to
    /// 16 hex characters.
    /// </summary>
    public static string GetDataDirectoryKey(string dataDirectory)
    {
        string key = dataDirectory ?? string.Empty;
        try
        {
            key = Path.GetFullPath(key);
        }
        catch
        {
            // Invalid path characters would make any derivation throw; the raw value is still a stable key.
        }
        key = key.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToUpperInvariant();

        byte[] hash = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(key));
        return Convert.ToHexString(hash, 0, 8);
    }

    public static ProcessingSingleInstanceLock TryAcquire(out bool acquired, out bool failedOpen, string mutexName = null)
    {
        ProcessingSingleInstanceLock instance = new ProcessingSingleInstanceLock(mutexName);
        instance.Acquire(out acquired, out failedOpen);
        return instance;
    }

    /// <summary>
    /// Reports whether the Windows service or another instance holds the processing lock. The service lock is
    /// checked first; couldNotEvaluate is set when neither could be checked reliably.
    /// </summary>
    public static ProcessingLockHolder GetProcessingHolder(out bool couldNotEvaluate, string userMutexName = null, string serviceMutexName = null)
    {
        bool serviceFailed;
        if (GetIsProcessingElsewhere(out serviceFailed, string.IsNullOrEmpty(serviceMutexName) ? ServiceMutexName : serviceMutexName) && !serviceFailed)
        {
            couldNotEvaluate = false;
            return ProcessingLockHolder.WindowsService;
        }
        bool userFailed;
        if (GetIsProcessingElsewhere(out userFailed, userMutexName) && !userFailed)
        {
            couldNotEvaluate = false;
            return ProcessingLockHolder.OtherSessionSameUser;
        }
        couldNotEvaluate = serviceFailed | userFailed;
        return ProcessingLockHolder.None;
    }

    /// <summary>
    /// True when the named mutex exists; a mutex this process may not open counts as existing.
    /// </summary>
    public static bool GetIsProcessingElsewhere(out bool couldNotEvaluate, string mutexName = null)
    {
        couldNotEvaluate = false;
        try
        {
            using Mutex existing = Mutex.OpenExisting(string.IsNullOrEmpty(mutexName) ? CurrentDataFolderMutexName : mutexName);
            return true;
        }
        catch (WaitHandleCannotBeOpenedException)
        {
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            return true;
        }
        catch
        {
            couldNotEvaluate = true;
            return false;
        }
    }

    public static ProcessingSingleInstanceLock AcquireWaiting(out bool failedOpen, TimeSpan pollInterval, Func<TimeSpan, bool> waitAndCheckStop, Action<string> onWaitStarted = null, string mutexName = null)
    {
        bool acquired;
        ProcessingSingleInstanceLock lockInstance = TryAcquire(out acquired, out failedOpen, mutexName);
        if (acquired)
        {
            return lockInstance;
        }
        onWaitStarted?.Invoke(lockInstance.AcquireDetail);
        do
        {
            lockInstance.Dispose();
            // Wait without holding any lock.
            bool stop = waitAndCheckStop != null ? waitAndCheckStop(pollInterval) : SleepAndContinue(pollInterval);
            if (stop)
            {
                return null;
            }
            lockInstance = TryAcquire(out acquired, out failedOpen, mutexName);
        }
        while (!acquired);
        return lockInstance;
    }

    private static bool SleepAndContinue(TimeSpan interval)
    {
        Thread.Sleep(interval);
        return false;
    }

    private void SetIsHeld(bool value)
    {
        IsHeld = value;
    }

    private void SetAcquireDetail(string value)
    {
        AcquireDetail = value;
    }

    private void Acquire(out bool acquired, out bool failedOpen)
    {
        failedOpen = false;
        try
        {
            // initiallyOwned: false, so it is only ever owned after a successful WaitOne below.
            mutex = new Mutex(false, lockName);
        }
        catch (UnauthorizedAccessException ex)
        {
            // The mutex exists but may not be opened: it counts as held elsewhere only if its existence can be
            // confirmed, otherwise processing fails open.
            mutex = null;
            owned = false;
            if (GetIsProcessingElsewhere(out bool checkFailed, lockName) && !checkFailed)
            {
                SetIsHeld(false);
                acquired = false;
                SetAcquireDetail("current user lock");
                return;
            }
            SetIsHeld(true);
            acquired = true;
            failedOpen = true;
            SetAcquireDetail(ex.GetType().Name + ": " + ex.Message);
            return;
        }
        catch (Exception ex)
        {
            mutex = null;
            owned = false;
            SetIsHeld(true);
            acquired = true;
            failedOpen = true;
            SetAcquireDetail(ex.GetType().Name + ": " + ex.Message);
            return;
        }
        try
        {
            owned = mutex.WaitOne(TimeSpan.Zero);
        }
        catch (AbandonedMutexException)
        {
            // A previous owner crashed; ownership has been transferred to this process.
            owned = true;
        }
        catch (Exception ex)
        {
            owned = false;
            SetIsHeld(true);
            acquired = true;
            failedOpen = true;
            SetAcquireDetail(ex.GetType().Name + ": " + ex.Message);
            return;
        }
        SetIsHeld(owned);
        acquired = owned;
    }

    public void Dispose()
    {
        try
        {
            if (owned && mutex != null)
            {
                mutex.ReleaseMutex();
            }
        }
        catch
        {
            // Already released or not owned.
        }
        finally
        {
            try
            {
                mutex?.Dispose();
            }
            catch
            {
                // Best effort during shutdown.
            }
            mutex = null;
            owned = false;
            SetIsHeld(false);
        }
    }
}
