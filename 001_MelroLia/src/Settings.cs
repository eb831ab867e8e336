using System.Collections.Generic;

namespace MelroLia;

/// <summary>
/// Settings of the user that belong to no profile: suppressed prompts and recently used notification recipients.
/// </summary>
public class Settings
{
    private const string cFileName = "Settings.json";
    private static Settings _instance;
    private static readonly object _locker = new object();

    public static Settings Instance
    {
        get
        {
            lock (_locker)
            {
                return _instance ??= Load();
            }
        }
    }

    public List<string> SuppressedPrompts { get; set; } = new List<string>();
    public List<string> RecentNotificationRecipients { get; set; } = new List<string>();

    public static Settings Load()
    {
        _ = new Serializer(AppData.GetAppDataPath(cFileName)).Load<Settings>(out Settings settings);

        return settings ?? new Settings();
    }

    public void Save()
    {
        if (!new Serializer(AppData.GetAppDataPath(cFileName)).TrySave(this, out string errorMessage))
            ErrorLog.Instance.Add(new ErrorLogItem(new Exception(errorMessage), string.Empty));
    }
}
