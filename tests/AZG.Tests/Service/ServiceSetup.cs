using Xunit;

namespace AZG.Tests.Service;

/// <summary>Service jobs read and write MelroLia's data folder: they run one after another on their own temporary data folder, after the tests that run in parallel.</summary>
[CollectionDefinition("Service", DisableParallelization = true)]
public class ServiceCollection : ICollectionFixture<ServiceRoot> { }

public class ServiceRoot
{
    public string Root { get; } = Path.Combine(Path.GetTempPath(), "azg-service-" + Guid.NewGuid().ToString("N"));

    public string AppData => Path.Combine(Root, "AppData");

    public ServiceRoot()
    {
        Directory.CreateDirectory(AppData);
        Environment.SetEnvironmentVariable("AXP2_APPDATA_OVERRIDE", AppData);
    }

    public string Folder(string name)
    {
        string path = Path.Combine(Root, name);
        Directory.CreateDirectory(path);
        return path;
    }
}
