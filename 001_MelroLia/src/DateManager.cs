namespace MelroLia
{
    /// <summary>
    /// Which creation and modification date a stored file gets (see FileHelper.SetFileDate).
    /// </summary>
    public class DateManager
    {
        public enum DateTypes
        {
            OriginalDate,
            FileCreationDate,
            FileModificationDate,
            InvoiceDate
        }

        public class DateSetting
        {
            /// <summary>True if the date of the stored file is set; otherwise the system's date stays.</summary>
            public bool UpdateDate { get; set; }
            public DateTypes DateType { get; set; } = DateTypes.OriginalDate;
        }

        public DateSetting CreationDate { get; set; } = new DateSetting();
        public DateSetting ModificationDate { get; set; } = new DateSetting();
    }
}
