using System.Runtime.CompilerServices;
using DevExpress.Pdf;
using MelroLia;

namespace AZG.Tests.Tasks;

/// <summary>
/// Shared setup of the task tests: a data folder, a trash, a printer "Buero" (printer host stand-in),
/// the e-invoice invoice.xml (CII, EN 16931) and a profile run as the program runs it:
/// Processor.ProcessFile with TaskExecutor.Execute as its task executor.
/// </summary>
public static class TaskChain
{
    public static readonly string Base = Path.Combine(Path.GetTempPath(), "azg-tasks-" + Guid.NewGuid().ToString("N")[..8]);
    public static string Printer => Path.Combine(PrinterHost.SpoolFolder, "Buero");
    public static string Trash => Path.Combine(Base, "xdg", "Trash");

    static TaskChain()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(AppData.AppDataOverrideEnvVar)))
            Environment.SetEnvironmentVariable(AppData.AppDataOverrideEnvVar, Path.Combine(Base, "data"));
        Directory.CreateDirectory(Path.Combine(Base, "xdg"));
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Base, "xdg"));
        PrinterHost.SpoolFolder = Path.Combine(Base, "printers");
        Directory.CreateDirectory(Printer);
        if (!InvoiceFileInfos.Instance.IsInitialized) InvoiceFileInfos.Instance.Initialize();
    }

    public static string InvoiceXml([CallerFilePath] string source = "") => Path.Combine(Path.GetDirectoryName(source)!, "invoice.xml");

    /// <summary>Copies the invoice into a fresh folder "in" below the returned root.</summary>
    public static string NewInput(out string root, string fileName = "RE-2025-0815.xml")
    {
        root = Path.Combine(Base, Guid.NewGuid().ToString("N")[..8]);
        string path = Path.Combine(root, "in", fileName);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.Copy(InvoiceXml(), path);
        return path;
    }

    /// <summary>Runs the given active tasks of a profile on the file and returns their results.</summary>
    public static List<ProcessedItem> Run(string filePath, ProcessingMode mode, params TaskSettings[] tasks)
    {
        var profile = new Profile();
        profile.General.ProcessingMode = mode;
        foreach (TaskSettings task in tasks)
        {
            task.Active = true;
            task.NormalizePathPatterns();
            profile.Tasks.List.Add(task);
        }
        var processor = new Processor { TaskExecutor = new TaskExecutor().Execute };
        Processor.ProcessResult result = processor.ProcessFile(profile, filePath);
        if (result.Outcome != Processor.ProcessOutcome.Processed) throw new InvalidOperationException(result.Outcome + " " + result.Message);
        return result.InvoiceFileInfo.ProcessedItems;
    }

    public static ProcessedItem RunOne(TaskSettings task, out string root)
        => Run(NewInput(out root), ProcessingMode.Xml, task).Single();
}
