/*
 * Settings that locate an SQL Server table: a saved connection id, database and table names, and
 * invoice table details; server info is looked up by that id on each call.
 */
namespace MelroLia;

public class SQLServerSettings
{
    public Guid DatabaseConnectionId { get; set; } = Guid.Empty;
    public string DatabaseName { get; set; } = string.Empty;

    public string TableName { get; set; } = string.Empty;
    public InvoiceDataTable InvoiceDataTable { get; set; } = new InvoiceDataTable();


    public SQLServerInfo GetEffectiveServerInfo()
    {
        // An empty id, an unknown id or a connection without server info all yield a new default
        // SQLServerInfo.
        if (DatabaseConnectionId != Guid.Empty)
        {
            DatabaseConnection? conn = DatabaseConnections.Load().GetById(DatabaseConnectionId);
            if (conn?.ServerInfo != null)
            {
                return conn.ServerInfo;
            }
        }
        return new SQLServerInfo();
    }

    public bool GetIsConfigured()
    {
        // Names made only of whitespace count as missing.
        return GetEffectiveServerInfo().GetIsConfigured() && !string.IsNullOrWhiteSpace(DatabaseName) && !string.IsNullOrWhiteSpace(TableName);
    }

    public enum Authentifications
    {
        Windows,
        SQLServer
    }
}
