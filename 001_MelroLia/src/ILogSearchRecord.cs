namespace MelroLia
{
    /// <summary>
    /// A process log row that supplies the text searched for a given search field.
    /// </summary>
    public interface ILogSearchRecord
    {
        /// <summary>
        /// The field argument picks which row text is matched; All is one of the possible values.
        /// </summary>
        string GetSearchText(LogSearchField field);
    }
}
