/*
 * A mutable holder for one drive: its letter, its System.IO.DriveType and a UNC root. Letter and
 * root start as empty strings rather than null.
 */
using System.IO;

namespace MelroLia
{
    public sealed class VisibleDrive
    {
        /// <summary>
        /// Until set, this is DriveType.Unknown, the enum's zero value.
        /// </summary>
        private DriveType _Type;
        private string _Letter = string.Empty;
        private string _UncRoot = string.Empty;

        public VisibleDrive()
        {
        }

        public string Letter
        {
            get { return _Letter; }
            set { _Letter = value; }
        }

        public DriveType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public string UncRoot
        {
            get { return _UncRoot; }
            set { _UncRoot = value; }
        }
    }
}
