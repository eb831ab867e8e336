namespace PrisaRel;

/// <summary>
/// Identity of the background processor: the culture it runs in and the name it is
/// registered under as a Windows service.
/// </summary>
public static class AppIdentity
{
    /// <summary>Culture of the processor's console and log texts (the German product variant).</summary>
    public const string OemCulture = AppInfo.EnglishProductSite ? "en-US" : "de-DE";

    /// <summary>Service name of the processor (also shown by <see cref="ServiceSetupHelper"/>).</summary>
    public const string ProcessorScheduledTaskName = "AutomaticZUGFeRDGeneratorProcessor";
}
