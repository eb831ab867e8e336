using System.Diagnostics;

namespace PrisaRel;

/// <summary>
/// Sets up and controls the processor's Windows service through the service manager (sc.exe). The GUI runs
/// the changes in an elevated copy of itself (<see cref="IsWorkerInvocation"/>, <see cref="RunWorker"/>).
/// Where there is no Windows service manager, the changes go to its stand-in (stubs/ServiceManager).
/// </summary>
public static class ServiceSetupHelper
{
    public const string WorkerArg = "--service-worker";

    public static string ServiceName => AppIdentity.ProcessorScheduledTaskName;

    public static bool IsWorkerInvocation(string[] args) => args.Length > 1 && args[0] == WorkerArg;

    /// <summary>Runs one service change given as <c>--service-worker VERB NAME [ARGS]</c>; the exit code is the outcome.</summary>
    public static int RunWorker(string[] args, string exePath)
    {
        string verb = args[1], name = args.Length > 2 ? args[2] : ServiceName;
        string Arg(int i) => args.Length > i ? args[i] : string.Empty;
        string error;
        ServiceSetupOutcome outcome = verb switch
        {
            "setup" => SetUpService(name, Arg(3), Arg(4), exePath, Arg(5), out error),
            "credentials" => UpdateServiceCredentials(name, Arg(3), Arg(4), out error),
            "start" => StartService(name, out error),
            "stop" => StopService(name, out error),
            "repair" => RepairService(name, exePath, Arg(3), out error),
            "remove" => RemoveService(name, out error),
            _ => Fail("Unbekannte Aktion: " + verb, out error),
        };
        if (outcome != ServiceSetupOutcome.Success) ErrorLog.Write("Dienst " + verb + ": " + error);
        return (int)outcome;
    }

    /// <summary>Command line the service starts the processor with.</summary>
    public static string BuildServiceBinPath(string exePath, string root) =>
        $"\"{exePath}\" {ProcessorLaunch.AppDataRootArg} \"{root}\" -servicelog";

    public static bool IsProcessorExeRunnable(string? exePath) => !string.IsNullOrWhiteSpace(exePath) && File.Exists(exePath);

    public static string GetCurrentAccountName() => Environment.UserDomainName + "\\" + Environment.UserName;

    public static ServiceSetupOutcome SetUpService(string serviceName, string account, string password, string exePath, string root, out string error)
    {
        var outcome = Sc(out error, "create", serviceName, "binPath=", BuildServiceBinPath(exePath, root), "start=", "delayed-auto",
            "obj=", account, "password=", password, "DisplayName=", AppInfo.AppName);
        if (outcome != ServiceSetupOutcome.Success) return outcome;
        Sc(out _, "description", serviceName, AppInfo.ServiceDescription);
        return StartService(serviceName, out error);
    }

    public static ServiceSetupOutcome UpdateServiceCredentials(string serviceName, string account, string password, out string error) =>
        Sc(out error, "config", serviceName, "obj=", account, "password=", password);

    public static ServiceSetupOutcome StartService(string serviceName, out string error) => Sc(out error, "start", serviceName);

    public static ServiceSetupOutcome StopService(string serviceName, out string error) => Sc(out error, "stop", serviceName);

    public static ServiceSetupOutcome RepairService(string serviceName, string exePath, string root, out string error) =>
        Sc(out error, "config", serviceName, "binPath=", BuildServiceBinPath(exePath, root));

    public static ServiceSetupOutcome RemoveService(string serviceName, out string error)
    {
        StopService(serviceName, out _);
        return Sc(out error, "delete", serviceName);
    }

    private static ServiceSetupOutcome Fail(string text, out string error)
    {
        error = text;
        return ServiceSetupOutcome.Failed;
    }

    /// <summary>Runs sc.exe (off Windows: the service manager's stand-in); its exit code tells the outcome (1326/1385: logon refused, 1060: no such service, 1072: marked for delete).</summary>
    private static ServiceSetupOutcome Sc(out string error, params string[] args)
    {
        int exitCode;
        if (!OperatingSystem.IsWindows())
        {
            // Off Windows the service manager's stand-in takes sc.exe's command line.
            exitCode = ServiceManager.ServiceControlManager.Sc(args, out error);
        }
        else
        {
            var psi = new ProcessStartInfo("sc.exe") { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true };
            foreach (var a in args) psi.ArgumentList.Add(a);
            using var p = Process.Start(psi)!;
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            error = output.Trim();
            exitCode = p.ExitCode;
        }
        return exitCode switch
        {
            0 => ServiceSetupOutcome.Success,
            1326 or 1385 or 1057 => ServiceSetupOutcome.InvalidCredentials,
            1060 => ServiceSetupOutcome.NotRegistered,
            1072 => ServiceSetupOutcome.FailedMarkedForDelete,
            1053 => ServiceSetupOutcome.FailedStartTimeout,
            1069 => ServiceSetupOutcome.FailedLogon,
            _ => ServiceSetupOutcome.Failed,
        };
    }
}
