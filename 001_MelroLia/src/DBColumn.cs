// The columns of a table are a plain list of DBColumn.
global using DBColumns = System.Collections.Generic.List<MelroLia.DBColumn>;

namespace MelroLia
{
    /// <summary>
    /// One column of the invoice table in the database: type, display name, identifier (invoice
    /// property or BT number), whether it is written, and the value for the current invoice.
    /// </summary>
    public class DBColumn
    {
        public enum DataTypes
        {
            Text,
            Integer,
            Money,
            Decimal,
            Date,
            DateTime2,
            Blob
        }

        public DataTypes DataType { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Identifier { get; set; } = string.Empty;
        public bool Enabled { get; set; } = true;

        [Newtonsoft.Json.JsonIgnore]
        public object Value { get; set; }

        public override string ToString() => Name;
    }
}
