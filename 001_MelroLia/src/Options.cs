/*
 * Holds the application settings as section objects kept together in one private holder, so the
 * whole set can be swapped in a single step. Load reads the settings file from the app data folder
 * through Serializer and replaces any section read as null with a default. It then raises a
 * too-short log retention period, sorts the dynamic query lists by name and copies two processing
 * flags into static fields of ErrorLog and InvoiceFileInfo. Reload runs Load and hands the fresh
 * holder to the shared Instance. Save sorts again, writes the file, reapplies the same flags and
 * records the change time in IPCData.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MelroLia;

public class Options
{
    private const string cFileName = "Options.json";
    public const string Separator = "; ";
    /// <summary>
    /// Volatile so a holder swapped in by Reload is seen by threads reading the properties. Each
    /// property reads the field anew, so two properties read during a reload may come from
    /// different holders.
    /// </summary>
    private volatile OptionsParts _parts = new();

    public Options()
    {
    }   
    /// <summary>
    /// Initialized by Load when the type is first used, so the static flag updates in Load also run
    /// at that point.
    /// </summary>
    public static readonly Options Instance = Load();

    public OptionsGeneral General
    {
        get => _parts.General;
        set => _parts.General = value;
    }

    public OptionsLog Log
    {
        get => _parts.Log;
        set => _parts.Log = value;
    }

    public OptionsNotifications Notifications
    {
        get => _parts.Notifications;
        set => _parts.Notifications = value;
    }

    public OptionsTransmissions Transmissions
    {
        get => _parts.Transmissions;
        set => _parts.Transmissions = value;
    }

    public OptionsReport Report
    {
        get => _parts.Report;
        set => _parts.Report = value;
    }
  
    public OptionsErrorReport ErrorReport
    {
        get => _parts.ErrorReport;
        set => _parts.ErrorReport = value;
    }  

    public OptionsProcessing Processing
    {
        get => _parts.Processing;
        set => _parts.Processing = value;
    }

    public OptionsBackup Backup
    {
        get => _parts.Backup;
        set => _parts.Backup = value;
    }

    public OptionsDatev Datev
    {
        get => _parts.Datev;
        set => _parts.Datev = value;
    }

    public OptionsPresets Presets
    {
        get => _parts.Presets;
        set => _parts.Presets = value;
    }

    public OptionsOther Other
    {
        get => _parts.Other;
        set => _parts.Other = value;
    }

    public OptionsDynamicQueryLists DynamicQueryLists
    {
        get => _parts.DynamicQueryLists;
        set => _parts.DynamicQueryLists = value;
    }

    public OptionsManagedLists ManagedLists
    {
        get => _parts.ManagedLists;
        set => _parts.ManagedLists = value;
    }

    public OptionsCSVMappings CSVMappings
    {
        get => _parts.CSVMappings;
        set => _parts.CSVMappings = value;
    }

    public OptionsSimpleMappings SimpleMappings
    {
        get => _parts.SimpleMappings;
        set => _parts.SimpleMappings = value;
    }

    public OptionsValidation Validation
    {
        get => _parts.Validation;
        set => _parts.Validation = value;
    }

    /// <summary>
    /// Only "de", in any letter case, selects German; "DE" gives de, while "fr", an empty value or
    /// null gives en.
    /// </summary>
    public static CultureInfo GetCulture()
    {
        return new CultureInfo(
            (Instance.General.Language ?? string.Empty).Equals("de", StringComparison.OrdinalIgnoreCase) ? "de" : "en");
    }

    public static Options Load()
    {       
        // The options come through the out parameter; a null result falls back to a fresh instance
        // whose sections all start as defaults.
        new Serializer(AppData.GetAppDataPath(cFileName)).Load(out Options options);
        if (options == null)
        {
            options = new Options();
        }

        // A section read as null is replaced by its default, so callers can use every section
        // without null checks.
        if (options.General == null)
        {
            options.General = new OptionsGeneral();
        }

        if (options.Log == null)
        {
            options.Log = new OptionsLog();
        }

        if (options.Notifications == null)
        {
            options.Notifications = new OptionsNotifications();
        }

        if (options.Transmissions == null)
        {
            options.Transmissions = new OptionsTransmissions();
        }

        if (options.Report == null)
        {
            options.Report = new OptionsReport();
        }

        if (options.ErrorReport == null)
        {
            options.ErrorReport = new OptionsErrorReport();
        }

        if (options.Processing == null)
        {
            options.Processing = new OptionsProcessing();
        }

        if (options.Backup == null)
        {
            options.Backup = new OptionsBackup();
        }

        if (options.Datev == null)
        {
            options.Datev = new OptionsDatev();
        }

        if (options.Presets == null)
        {
            options.Presets = new OptionsPresets();
        }

        if (options.Other == null)
        {
            options.Other = new OptionsOther();
        }

        if (options.DynamicQueryLists == null)
        {
            options.DynamicQueryLists = new OptionsDynamicQueryLists();
        }
        else if (options.DynamicQueryLists.Items == null)
        {
            // A present section whose Items list is null gets an empty list, so the sort further
            // down has a list to work on.
            options.DynamicQueryLists.Items = new List<DynamicQueryList>();
        }

        if (options.ManagedLists == null)
        {
            options.ManagedLists = new OptionsManagedLists();
        }

        if (options.CSVMappings == null)
        {
            options.CSVMappings = new OptionsCSVMappings();
        }

        if (options.SimpleMappings == null)
        {
            options.SimpleMappings = new OptionsSimpleMappings();
        }

        if (options.Validation == null)
        {
            options.Validation = new OptionsValidation();
        }

        // Enforces a floor of 30 on the retention period: a stored 7 becomes 30, while 45 stays
        // 45.
        if (options.Log.SafekeepingPeriod < 30)
        {
            options.Log.SafekeepingPeriod = 30;
        }

        // OrderBy is stable, so lists with equal names keep the order they had in the file.
        options.DynamicQueryLists.Items = options.DynamicQueryLists.Items.OrderBy(x => x.Name).ToList();
        
        // These static flags mirror the loaded values on every Load, including the one inside
        // Reload, even though Load by itself does not replace Instance.
        ErrorLog.LogErrorsEnabled = options.Processing.LogErrors;
        InvoiceFileInfo.TreatMovedFilesAsAlreadyKnown = options.Processing.TreatMovedFilesAsAlreadyKnown;
        return options;
    }

    public void Reload()
    {
        Options options = Load();
        // Assigns to Instance rather than to this object, so calling Reload on any Options object
        // refreshes the shared settings.
        Instance._parts = options._parts;
    }
        
    public void Save()
    {
        // Sorting before the write keeps the file in the same order that Load produces.
        DynamicQueryLists.Items = DynamicQueryLists.Items.OrderBy(x => x.Name).ToList();
        // A failed write does not throw. The message is wrapped in an exception and added to the
        // error log, and the flag updates and timestamp below still run.
        if (!new Serializer(AppData.GetAppDataPath(cFileName)).TrySave(this, out string message))
        {
            ErrorLog.Instance.Add(new ErrorLogItem(new Exception(message), string.Empty));
        }

        ErrorLog.LogErrorsEnabled = Processing.LogErrors;
        InvoiceFileInfo.TreatMovedFilesAsAlreadyKnown = Processing.TreatMovedFilesAsAlreadyKnown;

        try
        {
            // The time is stored in UTC; any exception raised here is swallowed so that Save
            // itself never fails at this step.
            IPCData.LastOptionsChanged = DateTime.UtcNow;
        }
        catch
        {
            // ignored
        }
    }

    /// <summary>
    /// Each field starts with a default section, so a new Options object has no null sections
    /// before Load checks them.
    /// </summary>
    private sealed class OptionsParts
    {
        public OptionsGeneral General = new();
        public OptionsLog Log = new();
        public OptionsNotifications Notifications = new();
        public OptionsTransmissions Transmissions = new();
        public OptionsReport Report = new();
        public OptionsErrorReport ErrorReport = new();
        public OptionsProcessing Processing = new();
        public OptionsBackup Backup = new();
        public OptionsDatev Datev = new();
        public OptionsPresets Presets = new();
        public OptionsOther Other = new();
        public OptionsDynamicQueryLists DynamicQueryLists = new();
        public OptionsManagedLists ManagedLists = new();
        public OptionsCSVMappings CSVMappings = new();
        public OptionsSimpleMappings SimpleMappings = new();
        public OptionsValidation Validation = new();
    }
}
