/*
 * Plain data holder that pairs a column Guid with a placeholder string and a match mode;
 * CSVMapping keeps a list of these, and this class only stores the values.
 */
using System;

namespace MelroLia
{
    public class CSVFilterMapping
    {
        private System.Guid columnId = System.Guid.Empty;
        private string matchPlaceholder = "#HLRESULT#";
        /// <summary>
        /// Left unassigned, so it starts as Equals, the enum's first and zero value.
        /// </summary>
        private CSVFilterMapping.MatchModes matchMode;

        public Guid ColumnId
        {
            get => this.columnId;
            set => columnId = value;
        }

        public string MatchPlaceholder
        {
            get => this.matchPlaceholder;
            set => matchPlaceholder = value;
        }

        public CSVFilterMapping.MatchModes MatchMode
        {
            get => this.matchMode;
            set => this.matchMode = value;
        }

        public enum MatchModes
        {
            Equals,
            Contains,
            Regex,
        }
    }
}
