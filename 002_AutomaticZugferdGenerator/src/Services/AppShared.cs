using System;
using System.IO;

namespace AutomaticZugferdGenerator.Services;

/// <summary>Folder and file names the GUI shares with the processor it starts (AppManager).</summary>
public static class AppShared
{
    /// <summary>The source checkout the program runs from in a development tree
    /// ([checkout]/002_AutomaticZugferdGenerator/bin/&lt;cfg&gt;/net10.0): its folder name.</summary>
    public static string AppFolder =>
        new DirectoryInfo(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..")).Name;

    /// <summary>Source folder below the checkout that holds the project folders (the checkout itself).</summary>
    public const string SrcFolder = ".";

    /// <summary>Folder below the data root with the processor's configuration and output.</summary>
    public const string FolderConfiguration = "Configuration";

    /// <summary>Console output of the started processor.</summary>
    public const string OutputLogFile = "ProcessorOutput.log";
}

/// <summary>Build constants of the development tree.</summary>
public static class GeneralData
{
    /// <summary>Target framework folder of the build output.</summary>
    public const string STR_NET_FOLDER = "net10.0";
}
