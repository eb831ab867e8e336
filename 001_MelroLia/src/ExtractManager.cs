/*
 * Holds the settings for a data export: the file format, the checked rules (both by ID and as
 * RuleInfo objects), the CSV delimiter, the header and collective-file flags, and the text
 * encoding. The properties are plain get/set pairs with no validation. GetEncoding turns
 * EncodingType and Codepage into an Encoding, and GetFileExtension derives the file extension from
 * a format.
 */
using System.Text;

namespace MelroLia
{
    public class ExtractManager
    {
        #region Constructors

        /// <summary>
        /// The default delimiter is the list separator of AppData.OriginalCultureInfo, such as ';'
        /// under a culture that uses it. It is ',' when that culture is null.
        /// </summary>
        public ExtractManager()
        {
            CSVDelimiter = AppData.OriginalCultureInfo?.TextInfo.ListSeparator ?? ",";
        }

        #endregion

        #region Methonds

        /// <summary>
        /// Builds ".x_" plus the lowercased enum name, so FileFormats.CSV gives ".x_csv".
        /// </summary>
        public static string GetFileExtension(FileFormats fileFormat)
        {
            return ".x_" + fileFormat.ToString().ToLower();
        }

        #endregion

        #region Properties

        private FileFormats _fileFormat;
        public FileFormats FileFormat
        {
            get { return _fileFormat; }
            set { _fileFormat = value; }
        }

        private List<int> _checkedRuleIDs = new List<int>();
        public List<int> CheckedRuleIDs
        {
            get { return _checkedRuleIDs; }
            set { _checkedRuleIDs = value; }
        }

        private List<RuleInfo> _checkedRuleInfos = new List<RuleInfo>();
        public List<RuleInfo> CheckedRuleInfos
        {
            get { return _checkedRuleInfos; }
            set { _checkedRuleInfos = value; }
        }

        private string _strDelimiter;
        public string CSVDelimiter
        {
            get { return _strDelimiter; }
            set { _strDelimiter = value; }
        }

        private bool _boolHeader;
        public bool CSVColumnHeader
        {
            get { return _boolHeader; }
            set { _boolHeader = value; }
        }

        private bool _boolCSVCollectiveFile;
        public bool CSVCollectiveFile
        {
            get { return _boolCSVCollectiveFile; }
            set { _boolCSVCollectiveFile = value; }
        }

        private EncodingUtils.EncodingTypes _encodingType = EncodingUtils.EncodingTypes.UTF8WithBOM;
        public EncodingUtils.EncodingTypes EncodingType //Not Supported CodePageEncoding: Int-Value = 46
        {
            get { return _encodingType; }
            set { _encodingType = value; }
        }

        private int _iCodepage;
        public int Codepage
        {
            get { return _iCodepage; }
            set { _iCodepage = value; }
        }

        /// <summary>
        /// Delegates to EncodingUtils.GetEncoding. Codepage stays 0 unless it is set.
        /// </summary>
        public Encoding GetEncoding()
        {
            return EncodingUtils.GetEncoding(EncodingType, Codepage);
        }

        #endregion

        #region Enums

        public enum FileFormats
        {
            CSV
        }

        #endregion
    }
}
