/*
 * Holds one list: its column definitions, its rows as string arrays and the settings for its
 * backing file (path, CSV flag, separator, text code page, header flag). Rows are positional:
 * entry i of a row belongs to Columns[i]. GetCellValue relies on this by turning a column Id into
 * a position through GetColumnIndex before it reads the row.
 */
using System;
using System.Collections.Generic;

namespace MelroLia
{
    public class ManagedList
    {
        private bool firstRowIsHeader;

        /// <summary>
        /// Each new instance gets a fresh Guid, but the setter can replace it with a stored Id.
        /// </summary>
        private Guid id = Guid.NewGuid();

        private string name = string.Empty;

        private List<ManagedListColumn> columns = new List<ManagedListColumn>();

        /// <summary>
        /// Rows are not checked against Columns, so a row may have fewer entries than there are
        /// columns.
        /// </summary>
        private List<string[]> rows = new List<string[]>();

        private string filePath = string.Empty;

        private bool fileIsCsv = true;

        private string csvSeparator = ";";

        /// <summary>
        /// 65001 is the UTF-8 code page, so UTF-8 is the default until another code page is set.
        /// </summary>
        private int csvEncodingCodePage = 65001;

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

        public List<ManagedListColumn> Columns
        {
            get
            {
                return columns;
            }
            set
            {
                columns = value;
            }
        }

        public List<string[]> Rows
        {
            get
            {
                return rows;
            }
            set
            {
                rows = value;
            }
        }

        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                filePath = value;
            }
        }

        public bool FileIsCSV
        {
            get
            {
                return fileIsCsv;
            }
            set
            {
                fileIsCsv = value;
            }
        }

        public string CsvSeparator
        {
            get
            {
                return csvSeparator;
            }
            set
            {
                csvSeparator = value;
            }
        }

        public int CsvEncodingCodePage
        {
            get
            {
                return csvEncodingCodePage;
            }
            set
            {
                csvEncodingCodePage = value;
            }
        }

        public bool FirstRowIsHeader
        {
            get
            {
                return firstRowIsHeader;
            }
            set
            {
                firstRowIsHeader = value;
            }
        }

        /// <summary>
        /// Scans Columns in order and returns the first index with a matching Id, so with duplicate
        /// Ids the earliest wins. Returns -1 when no column has the Id.
        /// </summary>
        public int GetColumnIndex(Guid columnId)
        {
            for (int i = 0; i < Columns.Count; i++)
            {
                if (Columns[i].Id == columnId)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns an empty string instead of failing when the Id is unknown, the row is too short
        /// or the cell is null. For example, a column at index 2 with a row of length 2 gives an
        /// empty string. The row itself must not be null.
        /// </summary>
        public string GetCellValue(string[] row, Guid columnId)
        {
            int columnIndex = GetColumnIndex(columnId);
            if (columnIndex < 0 || columnIndex >= row.Length)
            {
                return string.Empty;
            }
            return row[columnIndex] ?? string.Empty;
        }
    }
}
