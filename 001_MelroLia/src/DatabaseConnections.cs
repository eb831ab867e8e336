namespace MelroLia;

/// <summary>
/// A SQL Server connection the user set up once and the database tasks refer to by id.
/// </summary>
public class DatabaseConnection
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = string.Empty;
    public SQLServerInfo ServerInfo { get; set; } = new SQLServerInfo();
    public SQLServerSettings.Authentifications Authentication { get; set; } = SQLServerSettings.Authentifications.Windows;
    public string UserName { get; set; } = string.Empty;
    /// <summary>The password, encrypted (AESEncryption).</summary>
    public string PasswordEncrypted { get; set; } = string.Empty;

    public string GetPassword()
    {
        return string.IsNullOrEmpty(PasswordEncrypted) ? string.Empty : AESEncryption.Decrypt(PasswordEncrypted, DatabaseConnections.cPassPhrase);
    }

    public void SetPassword(string password)
    {
        PasswordEncrypted = string.IsNullOrEmpty(password) ? string.Empty : AESEncryption.Encrypt(password, DatabaseConnections.cPassPhrase);
    }
}

/// <summary>
/// The database connections, kept in the data folder.
/// </summary>
public class DatabaseConnections
{
    private const string cFileName = "DatabaseConnections.json";
    internal const string cPassPhrase = "MelroLia.DatabaseConnections";

    public List<DatabaseConnection> List { get; set; } = new List<DatabaseConnection>();

    public DatabaseConnection GetById(Guid id)
    {
        return List.FirstOrDefault(c => c.Id == id);
    }

    public static DatabaseConnections Load()
    {
        _ = new Serializer(AppData.GetAppDataPath(cFileName)).Load<DatabaseConnections>(out DatabaseConnections connections);

        return connections ?? new DatabaseConnections();
    }

    public void Save()
    {
        if (!new Serializer(AppData.GetAppDataPath(cFileName)).TrySave(this, out string errorMessage))
            ErrorLog.Instance.Add(new ErrorLogItem(new Exception(errorMessage), string.Empty));
    }
}
