using System.Diagnostics;
using System.ServiceProcess;

namespace MelroLia;

/// <summary>
/// The processor program of this installation (AZGProcessor, beside the application) and how it runs.
/// </summary>
public static class ProcessorEnvironment
{
    public static class ProcessingService
    {
        public static string AppFileName => OperatingSystem.IsWindows() ? "AZGProcessor.exe" : "AZGProcessor";
    }

    /// <summary>Processor variant for the support report: installed as service, present as program, or missing.</summary>
    public static string GetProfileEnvironmentDescription()
    {
        string path = Path.Combine(AppContext.BaseDirectory, ProcessingService.AppFileName);
        if (!File.Exists(path) && !File.Exists(Path.ChangeExtension(path, ".dll")))
            return "kein Prozessor gefunden (" + path + ")";

        return (ProcessorServiceLocator.Find(path) != null ? "Windows-Dienst: " : "Programm: ") + path;
    }
}

/// <summary>
/// Whether processor and supervisor are alive, after the alive time stamps they keep in IPCData.
/// </summary>
public static class ProcessorAliveMonitor
{
    /// <summary>A process counts as alive when its last time stamp is younger than this.</summary>
    public const int AliveTimeoutSeconds = 60;

    public static bool IsProcessorAlive(DateTime utcNow) => IsRecent(IPCData.LastAlive, utcNow);

    public static bool IsSupervisorAlive(DateTime utcNow) => IsRecent(IPCData.SupervisorLastAlive, utcNow);

    private static bool IsRecent(DateTime lastAliveUtc, DateTime utcNow) =>
        lastAliveUtc != DateTime.MinValue && (utcNow - lastAliveUtc).TotalSeconds <= AliveTimeoutSeconds;
}

/// <summary>
/// Asks the Windows service manager about the processor service; elsewhere there is none.
/// </summary>
public static class ProcessorServiceController
{
    public static bool IsServiceRunning(string serviceName)
    {
        if (!OperatingSystem.IsWindows() || string.IsNullOrEmpty(serviceName)) return false;
        try
        {
            using ServiceController controller = new ServiceController(serviceName);
            return controller.Status == ServiceControllerStatus.Running;
        }
        catch (InvalidOperationException)
        {
            return false;
        }
    }
}
