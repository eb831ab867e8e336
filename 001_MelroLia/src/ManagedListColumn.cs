/*
 * Describes one column of a managed list: an Id, a Name, and where the column's values come from,
 * either a source-file column index or a fixed string, chosen by the integer DataSource. Each
 * property is a plain get/set over its field, with no checks.
 */
using System;

namespace MelroLia
{
    public class ManagedListColumn
    {
        /// <summary>Values of <see cref="DataSource"/>: a column of the source file, or a fixed value.</summary>
        public static class DataSources
        {
            public const int SourceFile = 0;
            public const int FixedValue = 1;
        }

        /// <summary>
        /// Defaults to 0, which equals DataSources.SourceFile, so a new column starts as
        /// file-sourced. The setter accepts any int, not only the two constants.
        /// </summary>
        private int dataSource;

        private int fileColumnIndex;

        /// <summary>
        /// A fresh Guid is generated per instance at construction; the Id setter can overwrite it.
        /// </summary>
        private Guid id = Guid.NewGuid();

        /// <summary>
        /// Starts empty rather than null, but the Name setter accepts null.
        /// </summary>
        private string name = string.Empty;

        private string fixedValue = string.Empty;

        public Guid Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public int DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                dataSource = value;
            }
        }

        public string FixedValue
        {
            get
            {
                return fixedValue;
            }
            set
            {
                fixedValue = value;
            }
        }

        public int FileColumnIndex
        {
            get
            {
                return fileColumnIndex;
            }
            set
            {
                fileColumnIndex = value;
            }
        }
    }
}
