/*
 * Holds the outcome of sending one draft as a mutable record: whether it succeeded, any error
 * text, the recipient, when it was sent, and the related invoice file id, profile id and file
 * path.
 */
using System;

namespace MelroLia
{
    public class DraftSentNotification
    {
        private bool _Success;
        /// <summary>
        /// Both this id and ProfileId start at -1 rather than 0 until a caller sets them.
        /// </summary>
        private int _InvoiceFileInfoId = -1;
        private string _DraftId = string.Empty;
        private string _ErrorMessage = string.Empty;
        private string _RecipientEmailAddress = string.Empty;
        /// <summary>
        /// Defaults to local time, not UTC, taken when the object is constructed, so an unset
        /// SentAt shows the creation time.
        /// </summary>
        private DateTime _SentAt = DateTime.Now;
        private int _ProfileId = -1;
        private string _FilePath = string.Empty;

        public DraftSentNotification() { }

        public int InvoiceFileInfoId { get => _InvoiceFileInfoId; set => _InvoiceFileInfoId = value; }

        public string DraftId { get => _DraftId; set => _DraftId = value; }

        public bool Success { get => _Success; set => _Success = value; }

        public string ErrorMessage { get => _ErrorMessage; set => _ErrorMessage = value; }

        public string RecipientEmailAddress { get => _RecipientEmailAddress; set => _RecipientEmailAddress = value; }

        public DateTime SentAt { get => _SentAt; set => _SentAt = value; }

        public int ProfileId { get => _ProfileId; set => _ProfileId = value; }

        public string FilePath { get => _FilePath; set => _FilePath = value; }
    }
}
