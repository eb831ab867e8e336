using System.ServiceProcess;
using MelroLia;

namespace PrisaRel;

/// <summary>A Windows service registered for the processor (as <see cref="ServiceLocator"/> finds it).</summary>
public sealed class ServiceInfo
{
    public string ServiceName { get; set; } = string.Empty;
    public ServiceStartMode StartMode { get; set; } = ServiceStartMode.Unknown;
    public bool DelayedAutoStart { get; set; }
    /// <summary>Logon account; null when unknown.</summary>
    public string? Account { get; set; }
    public ServiceConfigState ConfigState { get; set; }
    public string ImagePath { get; set; } = string.Empty;
}

/// <summary>
/// The product's view of <see cref="ProcessorServiceLocator"/> (the services registry lookup in MelroLia),
/// plus the run state from the service manager and the account comparisons the setup needs.
/// Without a Windows service manager its stand-in (stubs/ServiceManager) answers.
/// </summary>
public static class ServiceLocator
{
    public static ServiceInfo? Find(string processorExePath) => From(ProcessorServiceLocator.FindIncludingMisconfigured(processorExePath));

    public static List<ServiceInfo> FindAllForInstallation(string processorExePath) =>
        ProcessorServiceLocator.FindAllForInstallation(processorExePath).Select(From).OfType<ServiceInfo>().ToList();

    public static bool IsRunning(string serviceName)
    {
        if (string.IsNullOrEmpty(serviceName)) return false;
        if (!OperatingSystem.IsWindows()) return ServiceManager.ServiceControlManager.IsRunning(serviceName);
        try
        {
            using var controller = new ServiceController(serviceName);
            return controller.Status == ServiceControllerStatus.Running;
        }
        catch (Exception ex) when (ex is InvalidOperationException or System.ComponentModel.Win32Exception)
        {
            return false;
        }
    }

    /// <summary>True for the built-in system account (an empty logon account means it too).</summary>
    public static bool IsLocalSystemAccount(string? account)
    {
        string a = (account ?? string.Empty).Trim();
        return a.Length == 0
            || a.Equals("LocalSystem", StringComparison.OrdinalIgnoreCase)
            || a.Equals(@".\LocalSystem", StringComparison.OrdinalIgnoreCase)
            || a.Equals(@"NT AUTHORITY\SYSTEM", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Compares two accounts; ".\name" and a bare name mean the account on this machine.</summary>
    public static bool AccountsEqual(string? a, string? b, string machineName) =>
        string.Equals(Normalize(a, machineName), Normalize(b, machineName), StringComparison.OrdinalIgnoreCase);

    private static string Normalize(string? account, string machineName)
    {
        string a = (account ?? string.Empty).Trim();
        if (a.StartsWith(@".\", StringComparison.Ordinal)) return machineName + a[1..];
        return a.Contains('\\') || a.Contains('@') ? a : machineName + "\\" + a;
    }

    private static ServiceInfo? From(ProcessorServiceInfo? info) => info == null ? null : new ServiceInfo
    {
        ServiceName = info.ServiceName ?? string.Empty,
        StartMode = (ServiceStartMode)(int)info.StartMode,
        DelayedAutoStart = info.DelayedAutoStart,
        Account = info.Account,
        ConfigState = (ServiceConfigState)(int)info.ConfigState,
        ImagePath = info.ImagePath ?? string.Empty,
    };
}
