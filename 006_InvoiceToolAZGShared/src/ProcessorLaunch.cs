namespace PrisaRel;

/// <summary>How the GUI finds and starts the processor; the argument names are those AZGProcessor parses.</summary>
public static class ProcessorLaunch
{
    /// <summary>Data root argument (AZGProcessor <c>-profile DIR</c>).</summary>
    public const string AppDataRootArg = "-profile";
    /// <summary>Process id of the starting program (AZGProcessor <c>-parent PID</c>).</summary>
    public const string PidArg = "-parent";
    public const string ProcessorExeName = AppInfo.ProcessorExeName;
    public const string ProcessorDllName = "AZGProcessor.dll";
    public const string ProcessorProcessName = "AZGProcessor";
    /// <summary>Project folder of the processor in the source tree.</summary>
    public const string ProcessorProject = "004_Processor";
}

/// <summary>Where the signed processor the service runs is installed.</summary>
public static class ProcessorSigning
{
    public static string InternalServiceExePath => Path.Combine(AppContext.BaseDirectory, AppInfo.ProcessorExeName);
}
