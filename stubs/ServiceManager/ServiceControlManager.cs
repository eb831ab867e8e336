// Stand-in for the Windows service manager (the host behind sc.exe, the services registry key and ServiceController):
// it records each service (name, binPath, start mode, logon account) in a file and starts a service by running its
// binPath command line, as the service manager would; the service runs under the caller's own account (the password
// is neither checked nor kept). Only the calls that the programs make.
using System.Diagnostics;
using System.Text.Json;

namespace ServiceManager;

/// <summary>One registered service, as the service manager keeps it.</summary>
public sealed class ServiceRecord
{
    public string Name { get; set; } = string.Empty;
    public string BinPath { get; set; } = string.Empty;
    /// <summary>Start value of the services registry key: 2 automatic, 3 manual (demand), 4 disabled.</summary>
    public int StartType { get; set; } = 3;
    public bool DelayedAutoStart { get; set; }
    public string? Account { get; set; }
    public string? DisplayName { get; set; }
    public string? Description { get; set; }
    /// <summary>Process id of the running service; 0 when stopped.</summary>
    public int ProcessId { get; set; }
}

public static class ServiceControlManager
{
    /// <summary>Folder of the service records: this variable, else <c>ServiceManager</c> in the data folder (AXP2_APPDATA_OVERRIDE).</summary>
    public const string FolderEnvVar = "AZG_SERVICE_MANAGER_DIR";
    public const int Success = 0, FileNotFound = 2, InvalidParameter = 87, AlreadyRunning = 1056, NoSuchService = 1060, NotActive = 1062, Exists = 1073;

    public static string Folder => Environment.GetEnvironmentVariable(FolderEnvVar) is { Length: > 0 } dir ? dir
        : Path.Combine(Environment.GetEnvironmentVariable("AXP2_APPDATA_OVERRIDE") is { Length: > 0 } data ? data
            : Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ServiceManager");

    private static string FileOf(string name) => Path.Combine(Folder, name + ".json");

    public static ServiceRecord? Get(string name) =>
        File.Exists(FileOf(name)) ? JsonSerializer.Deserialize<ServiceRecord>(File.ReadAllText(FileOf(name))) : null;

    private static void Save(ServiceRecord record)
    {
        Directory.CreateDirectory(Folder);
        File.WriteAllText(FileOf(record.Name), JsonSerializer.Serialize(record));
    }

    /// <summary>The services registry key's entries: (name, ImagePath, Start).</summary>
    public static IEnumerable<(string ServiceName, string ImagePath, int StartType)> Services() =>
        Directory.Exists(Folder)
            ? Directory.GetFiles(Folder, "*.json").Select(f => Get(Path.GetFileNameWithoutExtension(f))!).Select(r => (r.Name, r.BinPath, r.StartType)).ToList()
            : new List<(string, string, int)>();

    public static bool IsRunning(string name) => Get(name) is { ProcessId: > 0 } r && Alive(r.ProcessId);

    private static bool Alive(int pid)
    {
        try { return !Process.GetProcessById(pid).HasExited; }
        catch (ArgumentException) { return false; }
    }

    /// <summary>
    /// sc.exe's verbs create, config, description, start, stop and delete with their <c>key= value</c> pairs;
    /// returns sc.exe's exit code and writes its message to <paramref name="output"/>.
    /// </summary>
    public static int Sc(IReadOnlyList<string> args, out string output)
    {
        output = string.Empty;
        if (args.Count < 2) return Fail(InvalidParameter, "usage: sc VERB NAME [key= value ...]", out output);
        string verb = args[0], name = args[1];
        var record = Get(name);
        if (verb != "create" && record == null) return Fail(NoSuchService, "The specified service does not exist as an installed service.", out output);
        switch (verb)
        {
            case "create":
                if (record != null) return Fail(Exists, "The specified service already exists.", out output);
                record = new ServiceRecord { Name = name };
                Configure(record, args);
                Save(record);
                break;
            case "config":
                Configure(record!, args);
                Save(record!);
                break;
            case "description":
                record!.Description = args.Count > 2 ? args[2] : string.Empty;
                Save(record);
                break;
            case "start":
                if (IsRunning(name)) return Fail(AlreadyRunning, "An instance of the service is already running.", out output);
                try { record!.ProcessId = Launch(record.BinPath).Id; }
                catch (Exception ex) { return Fail(FileNotFound, ex.Message, out output); }
                Save(record);
                break;
            case "stop":
                if (!IsRunning(name)) return Fail(NotActive, "The service has not been started.", out output);
                Stop(record!.ProcessId);
                record.ProcessId = 0;
                Save(record);
                break;
            case "delete":
                if (IsRunning(name)) Stop(record!.ProcessId);
                File.Delete(FileOf(name));
                break;
            default:
                return Fail(InvalidParameter, "Unknown verb: " + verb, out output);
        }
        return Success;
    }

    private static int Fail(int code, string text, out string output)
    {
        output = text;
        return code;
    }

    private static void Configure(ServiceRecord record, IReadOnlyList<string> args)
    {
        for (int i = 2; i + 1 < args.Count; i += 2)
        {
            string value = args[i + 1];
            switch (args[i].TrimEnd('=').ToLowerInvariant())
            {
                case "binpath": record.BinPath = value; break;
                case "obj": record.Account = value; break;
                case "displayname": record.DisplayName = value; break;
                case "start":
                    record.StartType = value switch { "auto" or "delayed-auto" => 2, "disabled" => 4, _ => 3 };
                    record.DelayedAutoStart = value == "delayed-auto";
                    break;
            }
        }
    }

    /// <summary>Runs the binPath command line: a quoted or bare program path, then its arguments.</summary>
    private static Process Launch(string binPath)
    {
        string s = binPath.Trim(), exe, rest;
        if (s.StartsWith('"'))
        {
            int end = s.IndexOf('"', 1);
            (exe, rest) = (s[1..end], s[(end + 1)..]);
        }
        else
        {
            int sp = s.IndexOf(' ');
            (exe, rest) = sp < 0 ? (s, string.Empty) : (s[..sp], s[(sp + 1)..]);
        }
        return Process.Start(new ProcessStartInfo(exe, rest.Trim()) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(exe) ?? string.Empty })!;
    }

    /// <summary>The service manager's stop control: the process is asked to end (SIGTERM), and killed if it has not after 30 seconds.</summary>
    private static void Stop(int pid)
    {
        using var process = Process.GetProcessById(pid);
        Process.Start("kill", "-TERM " + pid)?.WaitForExit();
        if (!process.WaitForExit(30000)) process.Kill(true);
    }
}
