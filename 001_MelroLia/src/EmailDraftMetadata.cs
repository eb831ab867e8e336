/*
 * Holds the descriptive data kept with one email draft: its identity, creation time, the profile
 * and account type it belongs to, send settings or a flag to use the program's current ones, a
 * related invoice file entry and a file path. Every member is a plain get/set property over a
 * backing field, so defaults come only from the field initializers and nothing is validated.
 */
using System;

namespace MelroLia
{
    public class EmailDraftMetadata
    {
        /// <summary>
        /// Each new instance gets a fresh GUID string unless a caller overwrites it.
        /// </summary>
        string Id_ = Guid.NewGuid().ToString();
        /// <summary>
        /// Local time, not UTC, taken when the object is constructed.
        /// </summary>
        DateTime CreatedAt_ = DateTime.Now;
        string ProfileName_ = string.Empty;

        public string Id
        {
            get { return Id_; }
            set { Id_ = value; }
        }

        public DateTime CreatedAt
        {
            get { return CreatedAt_; }
            set { CreatedAt_ = value; }
        }

        public string ProfileName
        {
            get { return ProfileName_; }
            set { ProfileName_ = value; }
        }

        SendSettings.AccountTypes AccountType_;

        public SendSettings.AccountTypes AccountType
        {
            get { return AccountType_; }
            set { AccountType_ = value; }
        }

        SendSettings SendSettings_;

        public SendSettings SendSettings
        {
            get { return SendSettings_; }
            set { SendSettings_ = value; }
        }

        bool UseCurrentProgramSettings_;

        public bool UseCurrentProgramSettings
        {
            get { return UseCurrentProgramSettings_; }
            set { UseCurrentProgramSettings_ = value; }
        }

        /// <summary>
        /// Starts at -1 until a caller assigns an id.
        /// </summary>
        int InvoiceFileInfoId_ = -1;

        public int InvoiceFileInfoId
        {
            get { return InvoiceFileInfoId_; }
            set { InvoiceFileInfoId_ = value; }
        }

        /// <summary>
        /// Also starts at -1 until assigned.
        /// </summary>
        int ProfileId_ = -1;

        public int ProfileId
        {
            get { return ProfileId_; }
            set { ProfileId_ = value; }
        }

        /// <summary>
        /// Defaults to empty rather than null.
        /// </summary>
        string FilePath_ = string.Empty;

        public string FilePath
        {
            get { return FilePath_; }
            set { FilePath_ = value; }
        }
    }
}
