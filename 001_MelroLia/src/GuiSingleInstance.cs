using System.Security.Principal;
using System.Threading;
namespace MelroLia;

/// <summary>
/// Erzwingt, dass von einer GUI-App pro Konto nur eine Instanz laeuft.
/// Zwei Mutexe: ein Konto-Mutex (Name aus Setup-Mutex-Name und SID des Benutzers), der besessen wird,
/// und der Setup-Mutex, der nur geoeffnet und nicht besessen wird.
/// Dispose gibt den Konto-Mutex frei und schliesst beide Handles.
/// </summary>
public sealed class GuiSingleInstance : IDisposable
{
    public enum Outcome { Acquired, AlreadyRunning, Unavailable }

    // Konto-Mutex (besessen)
    private readonly Mutex? _accountMutex;
    // Setup-Mutex (nur geoeffnet, nicht besessen)
    private readonly Mutex? _setupMutex;

    private GuiSingleInstance(Mutex? account, Mutex? setup)
    {
        _accountMutex = account;
        _setupMutex = setup;
    }

    /// <summary>Konto-Mutex-Namen aus dem Setup-Mutex-Namen und der SID des aktuellen Benutzers ableiten.</summary>
    public static string GetAccountMutexName(string setupMutexName)
    {
        string sid = string.Empty;
        try
        {
            using WindowsIdentity? idt = WindowsIdentity.GetCurrent();
            sid = idt.User?.Value ?? string.Empty;
        }
        catch { /* SID nicht ermittelbar – Name ohne SID */ }
        // Without a SID the name ends in a bare underscore, so every process whose lookup fails
        // shares one name.
        return setupMutexName + "_" + sid;
    }

    /// <summary>
    /// Komfort-Ueberladung: Konto-Mutex-Name aus dem Setup-Mutex-Namen ableiten.
    /// </summary>
    public static Outcome TryAcquire(string setupMutexName, out GuiSingleInstance? instance) =>
        TryAcquire(setupMutexName, GetAccountMutexName(setupMutexName), out instance);

    /// <summary>Konto-Mutex besitzen und Setup-Mutex oeffnen.
    /// <para>AlreadyRunning, wenn der Konto-Mutex bereits existiert oder der Zugriff verweigert wird;
    /// Unavailable, wenn der Konto-Mutex nicht angelegt werden konnte.</para>
    /// </summary>
    public static Outcome TryAcquire(string setupMutexName, string accountMutexName, out GuiSingleInstance? instance)
    {
        // instance stays null only on AlreadyRunning; Acquired and Unavailable always return an
        // instance.
        instance = null;
        Mutex? acc = null;
        Outcome result = Outcome.Acquired;

        // Konto-Mutex zuerst
        try
        {
            // Only a mutex newly created and owned by this call counts as acquired; an existing
            // one means another process holds this account name.
            acc = new Mutex(initiallyOwned: true, accountMutexName, out bool ownedAcc);
            if (!ownedAcc)
            {
                acc.Dispose();
                return Outcome.AlreadyRunning;
            }
        }
        catch (UnauthorizedAccessException) { return Outcome.AlreadyRunning; }
        catch { result = Outcome.Unavailable; }

        // Setup-Mutex nur oeffnen, nicht besitzen; Fehler sind unkritisch
        Mutex? app = null;
        try
        {
            // Holding an unowned handle keeps the named setup mutex in existence for this
            // instance's lifetime; failure leaves it null.
            app = new Mutex(initiallyOwned: false, setupMutexName);
        }
        catch { }
        instance = new GuiSingleInstance(acc, app);
        return result;
    }

    public void Dispose()
    {
        // ReleaseMutex throws when called off the owning thread or when not owned; that is ignored
        // so both handles still get closed.
        try { _accountMutex?.ReleaseMutex(); }
        catch
        {
        }
        _accountMutex?.Dispose();
        _setupMutex?.Dispose();
    }
}
