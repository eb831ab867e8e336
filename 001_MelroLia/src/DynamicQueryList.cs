/*
 * Plain settings object with no logic of its own: each property reads and writes one private
 * backing field. It holds a name, a file path, a list separator, two column indexes, an encoding
 * choice with a code page, and a header flag.
 */
using System.IO;

namespace MelroLia
{
    public class DynamicQueryList
    {
        #region Definitions

        /// <summary>
        /// Single-member enum that nothing in this class reads.
        /// </summary>
        public enum Placeholders
        {
            RecipientList
        }

        #endregion

        #region Members

        private string _name = string.Empty;
        private string _path = string.Empty;
        private string _listSeparator = string.Empty;
        /// <summary>
        /// Defaults are 1 for the search value column and 2 for the result column; strings start
        /// empty rather than null, and the other fields take their type defaults.
        /// </summary>
        private int _searchValueColumnIndex = 1;
        private int _resultColumnIndex = 2;
        private EncodingUtils.EncodingTypes _encodingType;
        private int _codePage;
        private bool _hasHeader;

        #endregion

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Inside this class the Path property hides System.IO.Path, so file-path helpers here need
        /// the fully qualified name.
        /// </summary>
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        public string ListSeparator
        {
            get { return _listSeparator; }
            set { _listSeparator = value; }
        }

        public int SearchValueColumnIndex
        {
            get { return _searchValueColumnIndex; }
            set { _searchValueColumnIndex = value; }
        }

        public int ResultColumnIndex
        {
            get { return _resultColumnIndex; }
            set { _resultColumnIndex = value; }
        }

        public EncodingUtils.EncodingTypes EncodingType
        {
            get { return _encodingType; }
            set { _encodingType = value; }
        }

        public int Codepage
        {
            get { return _codePage; }
            set { _codePage = value; }
        }

        public bool HasHeader
        {
            get { return _hasHeader; }
            set { _hasHeader = value; }
        }
    }
}
