using System;
using PrisaRel;

namespace AutomaticZugferdGenerator.Services;

/// <summary>The evaluated state of the processor's Windows service and what the page offers.</summary>
public sealed class ServiceStatusResult
{
    public ServiceOverallState State { get; init; }
    public bool ShowLocalSystemWarning { get; init; }
    public bool ShowAccountMismatchHint { get; init; }
    public bool ShowAutostartHint { get; init; }
    public bool CanSetup { get; init; }
    public bool CanStart { get; init; }
    public bool CanStop { get; init; }
    public bool CanRepair { get; init; }
    public bool CanRemove { get; init; }
}

/// <summary>
/// Evaluates the Windows service page (Options): the processing option, the service
/// found for the processor, whether it runs and whether its heartbeat is alive.
/// </summary>
public static class ServiceStatusEvaluator
{
    public static ServiceStatusResult Evaluate(bool optionOn, ServiceInfo? service, bool running, bool heartbeatAlive,
        string currentAccount, string machineName)
    {
        if (service == null)
            return new ServiceStatusResult
            {
                State = !optionOn ? ServiceOverallState.OptionOff
                    : heartbeatAlive ? ServiceOverallState.ExternalWithoutService
                    : ServiceOverallState.NoServiceNoProcessing,
                CanSetup = true,
            };

        var account = service.Account ?? string.Empty;
        var localSystem = account.Length == 0
            || account.Equals("LocalSystem", StringComparison.OrdinalIgnoreCase)
            || account.Equals(@"NT AUTHORITY\SYSTEM", StringComparison.OrdinalIgnoreCase);
        var state = service.ConfigState != ServiceConfigState.Ok ? ServiceOverallState.Misconfigured
            : !running ? (optionOn ? ServiceOverallState.Stopped : ServiceOverallState.OptionOff)
            : !optionOn ? ServiceOverallState.RunningOptionOff
            : heartbeatAlive ? ServiceOverallState.Healthy
            : ServiceOverallState.RunningNoHeartbeat;
        return new ServiceStatusResult
        {
            State = state,
            ShowLocalSystemWarning = localSystem,
            ShowAccountMismatchHint = !localSystem && !SameAccount(account, currentAccount, machineName),
            ShowAutostartHint = service.StartMode != ServiceStartMode.Automatic,
            CanStart = state == ServiceOverallState.Stopped,
            CanStop = running,
            CanRepair = state is ServiceOverallState.Misconfigured or ServiceOverallState.RunningNoHeartbeat,
            CanRemove = true,
        };
    }

    // "MACHINE\user", ".\user" and "user" name the same local account.
    private static bool SameAccount(string a, string b, string machineName)
    {
        static string Local(string s, string machine)
        {
            var i = s.IndexOf('\\');
            if (i < 0) return s;
            var domain = s[..i];
            return domain == "." || domain.Equals(machine, StringComparison.OrdinalIgnoreCase) ? s[(i + 1)..] : s;
        }
        return string.Equals(Local(a, machineName), Local(b, machineName), StringComparison.OrdinalIgnoreCase);
    }
}
