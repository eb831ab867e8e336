/*
 * Holds what is known about one incoming invoice file: where it was found and where it is now, its
 * file-system facts, and the invoice fields read from its XML content. The path-taking constructor
 * fills everything from disk in one pass, while CreateLegacyMarker records only file facts and
 * sets IsLegacyInvoice. Both paths keep OriginalPath and CurrentPath with an entry for the pdf and
 * the xml type, the missing one as an empty PathParts. GetHash and GetContentKey turn the stored
 * values into string keys, one from location, size and time, one from invoice content. Read
 * buffers and run flags are excluded from JSON, so only the descriptive state is serialized.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace MelroLia
{
    public class InvoiceFileInfo
    {
        /// <summary>
        /// Process-wide switch shared by every instance; GetHash reads it to decide whether a file
        /// whose current folder differs from its original folder still gets a location hash.
        /// </summary>
        [JsonIgnore]
        public static bool TreatMovedFilesAsAlreadyKnown;
        /// <summary>
        /// Stays -1 until the path-taking constructor or a caller assigns an id.
        /// </summary>
        private int _id = -1;
        private int _profileId;
        private InvoiceFileExtensions _originalFileType;
        /// <summary>
        /// Keyed by file type; the constructors put both pdf and xml keys in, the one not found on
        /// disk as an empty PathParts, so indexing by either type does not throw afterwards.
        /// </summary>
        private Dictionary<InvoiceFileExtensions, PathParts> _originalPath = new Dictionary<InvoiceFileExtensions, PathParts>();
        /// <summary>
        /// Starts as a separate copy of OriginalPath, so changing where a file now lives leaves the
        /// original location intact for the folder comparison in GetHash.
        /// </summary>
        private Dictionary<InvoiceFileExtensions, PathParts> _currentPath = new Dictionary<InvoiceFileExtensions, PathParts>();
        private List<string> _pdfAttachmentNames = new List<string>();
        private List<string> _xmlAttachmentNames = new List<string>();
        private string _invoiceId = string.Empty;
        private DateTime _invoiceDate = DateTime.MinValue;
        private DateTime _invoiceDueDate = DateTime.MinValue;
        private int _invoiceType = 380;
        private decimal _invoiceAmount = 0;
        private string _invoiceCurrency = ".";
        private string _invoiceIssuer = string.Empty;
        private string _invoiceSellerId = string.Empty;
        private string _invoiceSellerName = string.Empty;
        private string _invoiceSellerVatId = string.Empty;
        private string _invoiceBuyerId = string.Empty;
        private string _invoiceBuyerName = string.Empty;
        private string _invoiceBuyerVatId = string.Empty;
        private string _invoicePayeeIban = string.Empty;
        private string _invoiceBuyerReference = string.Empty;
        private string _invoiceBuyerOrderReferenceId = string.Empty;
        private string _invoiceAccountingAccount = string.Empty;
        private string _invoiceContractReferenceId = string.Empty;
        private string _invoiceSpecifiedProcuringProjectIdAndOrName = string.Empty;
        private string _invoiceSpecifiedProcuringProjectName = string.Empty;
        private string _invoiceSpecifiedProcuringProjectId = string.Empty;

        /// <summary>
        /// -1 and DateTime.MinValue are the unset values until file facts are read.
        /// </summary>
        private long _fileSize = -1;
        private DateTime _dateCreated = DateTime.MinValue;
        private DateTime _dateModified = DateTime.MinValue;
        private DateTime _dateModifiedUtc = DateTime.MinValue;
        private bool _isLegacyInvoice;
        /// <summary>
        /// Null by default, and the attribute on StopNote then leaves it out of JSON entirely.
        /// </summary>
        private string _stopNote;
        private ValidationResult _validation;
        private List<ProcessedItem> _processedItems = new List<ProcessedItem>();

        /// <summary>
        /// The runtime-only fields below are marked JsonIgnore on their properties, so they are
        /// lost when an instance is serialized and restored.
        /// </summary>
        private byte[] _readXmlContent;
        private PdfEnvelopeFacts _readPdfEnvelope;
        private bool _hasSuccessfullyRead;
        private bool _taskChainStopped;


        /// <summary>
        /// Leaves every field at its initializer; both path dictionaries are empty, so GetHash
        /// returns an empty string until paths are filled in.
        /// </summary>
        public InvoiceFileInfo()
        {
        }

        /// <summary>
        /// On any failure errorMsg is non-empty and HasSuccessfullyRead stays false, but the path,
        /// date and size values already set before the failure point are kept.
        /// </summary>
        public InvoiceFileInfo(string fullPath, int id, out string errorMsg)
        {
            errorMsg = string.Empty;

            try
            {
                Id = id;

                var fi = new FileInfo(fullPath);
                // The check is on the lowercased path, so any name not ending in .xml, including
                // other extensions, is treated as pdf.
                OriginalFileType = fullPath.ToLower().EndsWith(".xml") ? InvoiceFileExtensions.xml : InvoiceFileExtensions.pdf;

                OriginalPath[OriginalFileType] = new PathParts
                {
                    FolderPath = fi.DirectoryName,
                    FileName = fi.Name
                };

                CurrentPath[OriginalFileType] = new PathParts
                {
                    FolderPath = fi.DirectoryName,
                    FileName = fi.Name
                };

                var theOtherFileType = (OriginalFileType == InvoiceFileExtensions.pdf) ? InvoiceFileExtensions.xml : InvoiceFileExtensions.pdf;

                OriginalPath[theOtherFileType] = new PathParts();
                CurrentPath[theOtherFileType] = new PathParts();

                // File facts are taken before the content read, so they are present even when
                // reading the invoice later fails.
                DateCreated = fi.CreationTime;
                DateModified = fi.LastWriteTime;
                DateModifiedUTC = fi.LastWriteTimeUtc;
                FileSize = fi.Length;

                InvoicePropertyReader propertyReader;

                // The shared reader is first loaded with one invoice and then queried for many
                // fields; holding SyncRoot across the whole sequence keeps other code that takes
                // the same lock from loading a different invoice in between.
                lock (InvoicePropertyReader.SyncRoot)
                {
                    if (!FileDataProvider.Instance.TryGetFileData(fullPath, out var fileData, out errorMsg))
                    {
                        // Returning inside the lock leaves errorMsg as set by the provider and the
                        // invoice fields at their defaults.
                        return;
                    }

                    ReadXmlContent = fileData.XMLFileContent;
                    ReadPdfEnvelope = fileData.PdfEnvelope;

                    propertyReader = InvoicePropertyReader.Instance;

                    if (!propertyReader.TrySetCurrentInvoice(fileData.XMLFileContent, out errorMsg))
                    {
                        return;
                    }

                    if (OriginalFileType == InvoiceFileExtensions.pdf)
                    {
                        // For a PDF source the name of the XML found in it is recorded as its
                        // attachment.
                        PDFAttachmentNames.Add(fileData.XMLFileName);
                    }

                    // Attachment names are the first tuple item, sorted with the default string
                    // comparer, so the list order does not depend on document order.
                    XMLAttachmentNames.AddRange(propertyReader
                        .GetAttachments()
                        .Select(x => x.Item1)
                        .OrderBy(x => x));

                    InvoiceId = propertyReader.GetPropertyValue(InvoiceProperties.InvoiceId);
                    // A missing date or due date becomes DateTime.MinValue, which HasInvoiceData
                    // treats as no date.
                    InvoiceDate = propertyReader.GetInvoiceDate() ?? DateTime.MinValue;
                    InvoiceDueDate = propertyReader.GetDueDate() ?? DateTime.MinValue;
                    // Convert.ToInt32 turns a null value into 0 and throws FormatException on
                    // non-numeric text, which the catch below turns into errorMsg.
                    InvoiceType = Convert.ToInt32(propertyReader.GetPropertyValue(InvoiceProperties.InvoiceTypeAsInt));
                    InvoiceAmount = propertyReader.GetDuePayableAmount() ?? 0;
                    InvoiceCurrency = propertyReader.GetPropertyValue(InvoiceProperties.InvoiceCurrency);
                    // Issuer and seller name are both taken from the seller name property.
                    InvoiceIssuer = propertyReader.GetPropertyValue(InvoiceProperties.SellerName);

                    InvoiceSellerId = propertyReader.GetPropertyValue(InvoiceProperties.SellerId);
                    InvoiceSellerName = propertyReader.GetPropertyValue(InvoiceProperties.SellerName);
                    InvoiceSellerVatId = propertyReader.GetPropertyValue(InvoiceProperties.SellerVATaxRegistration);

                    InvoiceBuyerId = propertyReader.GetPropertyValue(InvoiceProperties.BuyerId);
                    InvoiceBuyerName = propertyReader.GetPropertyValue(InvoiceProperties.BuyerName);
                    InvoiceBuyerVatId = propertyReader.GetPropertyValue(InvoiceProperties.BuyerVATaxRegistration);

                    InvoicePayeeIban = propertyReader.GetPropertyValue(InvoiceProperties.PayeeIBAN);

                    InvoiceBuyerReference = propertyReader.GetPropertyValue(InvoiceProperties.BuyerReference);
                    InvoiceBuyerOrderReferenceId = propertyReader.GetPropertyValue(InvoiceProperties.BuyerOrderReferenceId);
                    InvoiceAccountingAccount = propertyReader.GetPropertyValue(InvoiceProperties.AccountingAccount);

                    InvoiceContractReferenceId = propertyReader.GetPropertyValue(InvoiceProperties.ContractReferenceId);

                    InvoiceSpecifiedProcuringProjectIdAndOrName = propertyReader.GetPropertyValue(InvoiceProperties.SpecifiedProcuringProjectIdAndOrName);
                    InvoiceSpecifiedProcuringProjectName = propertyReader.GetPropertyValue(InvoiceProperties.SpecifiedProcuringProjectName);
                    InvoiceSpecifiedProcuringProjectId = propertyReader.GetPropertyValue(InvoiceProperties.SpecifiedProcuringProjectId);

                    // Set only when every step above completed without returning or throwing.
                    HasSuccessfullyRead = true;
                }
            }
            catch (Exception ex)
            {
                // Reports the inner exception's message when there is one, one level deep, while
                // the logged item keeps the full exception.
                errorMsg = (ex.InnerException ?? ex).Message;

                var item = new ErrorLogItem(ex, fullPath);
                ErrorLog.Instance.Add(item);
            }
        }

        public int Id
        {
            get => _id;
            set => _id = value;
        }

        public int ProfileId
        {
            get => _profileId;
            set => _profileId = value;
        }

        public InvoiceFileExtensions OriginalFileType
        {
            get => _originalFileType;
            set => _originalFileType = value;
        }

        public Dictionary<InvoiceFileExtensions, PathParts> OriginalPath
        {
            get => _originalPath;
            set => _originalPath = value;
        }

        public Dictionary<InvoiceFileExtensions, PathParts> CurrentPath
        {
            get => _currentPath;
            set => _currentPath = value;
        }

        public List<string> PDFAttachmentNames
        {
            get => _pdfAttachmentNames;
            set => _pdfAttachmentNames = value;
        }

        public List<string> XMLAttachmentNames
        {
            get => _xmlAttachmentNames;
            set => _xmlAttachmentNames = value;
        }

        public string InvoiceId
        {
            get => _invoiceId;
            set => _invoiceId = value;
        }

        public DateTime InvoiceDate
        {
            get => _invoiceDate;
            set => _invoiceDate = value;
        }

        public DateTime InvoiceDueDate
        {
            get => _invoiceDueDate;
            set => _invoiceDueDate = value;
        }

        public int InvoiceType
        {
            get => _invoiceType;
            set => _invoiceType = value;
        }

        public decimal InvoiceAmount
        {
            get => _invoiceAmount;
            set => _invoiceAmount = value;
        }

        public string InvoiceCurrency
        {
            get => _invoiceCurrency;
            set => _invoiceCurrency = value;
        }

        public string InvoiceIssuer
        {
            get => _invoiceIssuer;
            set => _invoiceIssuer = value;
        }

        public string InvoiceSellerId
        {
            get => _invoiceSellerId;
            set => _invoiceSellerId = value;
        }

        public string InvoiceSellerName
        {
            get => _invoiceSellerName;
            set => _invoiceSellerName = value;
        }

        public string InvoiceSellerVatId
        {
            get => _invoiceSellerVatId;
            set => _invoiceSellerVatId = value;
        }

        public string InvoiceBuyerId
        {
            get => _invoiceBuyerId;
            set => _invoiceBuyerId = value;
        }

        public string InvoiceBuyerName
        {
            get => _invoiceBuyerName;
            set => _invoiceBuyerName = value;
        }

        public string InvoiceBuyerVatId
        {
            get => _invoiceBuyerVatId;
            set => _invoiceBuyerVatId = value;
        }

        public string InvoicePayeeIban
        {
            get => _invoicePayeeIban;
            set => _invoicePayeeIban = value;
        }

        public string InvoiceBuyerReference
        {
            get => _invoiceBuyerReference;
            set => _invoiceBuyerReference = value;
        }

        public string InvoiceBuyerOrderReferenceId
        {
            get => _invoiceBuyerOrderReferenceId;
            set => _invoiceBuyerOrderReferenceId = value;
        }

        public string InvoiceAccountingAccount
        {
            get => _invoiceAccountingAccount;
            set => _invoiceAccountingAccount = value;
        }

        public string InvoiceContractReferenceId
        {
            get => _invoiceContractReferenceId;
            set => _invoiceContractReferenceId = value;
        }

        public string InvoiceSpecifiedProcuringProjectIdAndOrName
        {
            get => _invoiceSpecifiedProcuringProjectIdAndOrName;
            set => _invoiceSpecifiedProcuringProjectIdAndOrName = value;
        }

        public string InvoiceSpecifiedProcuringProjectName
        {
            get => _invoiceSpecifiedProcuringProjectName;
            set => _invoiceSpecifiedProcuringProjectName = value;
        }

        public string InvoiceSpecifiedProcuringProjectId
        {
            get => _invoiceSpecifiedProcuringProjectId;
            set => _invoiceSpecifiedProcuringProjectId = value;
        }

        public long FileSize
        {
            get => _fileSize;
            set => _fileSize = value;
        }

        public DateTime DateCreated
        {
            get => _dateCreated;
            set => _dateCreated = value;
        }

        public DateTime DateModified
        {
            get => _dateModified;
            set => _dateModified = value;
        }

        public DateTime DateModifiedUTC
        {
            get => _dateModifiedUtc;
            set => _dateModifiedUtc = value;
        }

        public bool IsLegacyInvoice
        {
            get => _isLegacyInvoice;
            set => _isLegacyInvoice = value;
        }

        public List<ProcessedItem> ProcessedItems
        {
            get => _processedItems;
            set => _processedItems = value;
        }

        /// <summary>
        /// A null note is omitted from JSON instead of written as null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string StopNote
        {
            get => _stopNote;
            set => _stopNote = value;
        }

        public ValidationResult Validation
        {
            get => _validation;
            set => _validation = value;
        }

        [JsonIgnore]
        public byte[] ReadXmlContent
        {
            get => _readXmlContent;
            set => _readXmlContent = value;
        }

        [JsonIgnore]
        public PdfEnvelopeFacts ReadPdfEnvelope
        {
            get => _readPdfEnvelope;
            set => _readPdfEnvelope = value;
        }

        /// <summary>
        /// Raw validation status or <see cref="ValidationStatus.NotChecked"/> if <see cref="Validation"/> is null
        /// </summary>
        [JsonIgnore]
        public ValidationStatus ValidationStatusOrNotChecked => Validation?.Status ?? ValidationStatus.NotChecked;

        /// <summary>
        /// True once any one of invoice id, invoice date or amount differs from its default; a
        /// failed read leaves all three at their defaults, giving false.
        /// </summary>
        [JsonIgnore]
        public bool HasInvoiceData =>
            !string.IsNullOrEmpty(InvoiceId) ||
            InvoiceDate != DateTime.MinValue ||
            InvoiceAmount != 0m;

        /// <summary>
        /// Returns an empty string when the dictionary is null, has no entry for the original type,
        /// or that entry or its name is null.
        /// </summary>
        public string GetOriginalFileName()
        {
            if (OriginalPath == null ||
                !OriginalPath.TryGetValue(OriginalFileType, out var path))
            {
                return string.Empty;
            }

            return path?.FileName ?? string.Empty;
        }

        [JsonIgnore]
        public bool HasSuccessfullyRead
        {
            get => _hasSuccessfullyRead;
            set => _hasSuccessfullyRead = value;
        }

        [JsonIgnore]
        public bool TaskChainStopped
        {
            get => _taskChainStopped;
            set => _taskChainStopped = value;
        }

        /// <summary>
        /// Both parts default to empty strings, so the placeholder entry for the absent file type
        /// combines to an empty full path.
        /// </summary>
        public class PathParts
        {
            private string _folderPath = string.Empty;
            private string _fileName = string.Empty;

            public string FolderPath
            {
                get => _folderPath;
                set => _folderPath = value;
            }

            public string FileName
            {
                get => _fileName;
                set => _fileName = value;
            }

            public string GetFolderName()
            {
                // Path.GetFileName on the folder path yields its last segment, e.g. the folder
                // name "inbox" for a folder path ending in "\inbox".
                return Path.GetFileName(FolderPath);
            }

            public string GetFullPath()
            {
                return Path.Combine(FolderPath, FileName);
            }

            public string GetFileNameWithoutExtension()
            {
                return Path.GetFileNameWithoutExtension(FileName);
            }

            public string GetExtension()
            {
                return Path.GetExtension(FileName);
            }
        }

        /// <summary>
        /// Builds an entry from file-system facts only, with IsLegacyInvoice set; no content is
        /// read, so the invoice fields stay at their defaults and HasSuccessfullyRead stays false.
        /// </summary>
        public static InvoiceFileInfo CreateLegacyMarker(string fullPath)
        {
            var fi = new FileInfo(fullPath);

            var result = new InvoiceFileInfo
            {
                OriginalFileType = fullPath.ToLower().EndsWith(".xml") ? InvoiceFileExtensions.xml : InvoiceFileExtensions.pdf,
                DateCreated = fi.CreationTime,
                DateModified = fi.LastWriteTime,
                DateModifiedUTC = fi.LastWriteTimeUtc,
                FileSize = fi.Length,
                IsLegacyInvoice = true
            };

            // this does not include InvoiceProperties

            PathParts pathParts = new()
            {
                FolderPath = fi.DirectoryName,
                FileName = fi.Name
            };

            result.OriginalPath[result.OriginalFileType] = pathParts;
            // A new PathParts with copied values rather than the same object, so later changes to
            // the current location leave the original one untouched.
            result.CurrentPath[result.OriginalFileType] = new PathParts
            {
                FolderPath = pathParts.FolderPath,
                FileName = pathParts.FileName
            };

            var theOtherFileType = (result.OriginalFileType == InvoiceFileExtensions.pdf) ? InvoiceFileExtensions.xml : InvoiceFileExtensions.pdf;

            result.OriginalPath[theOtherFileType] = new PathParts();
            result.CurrentPath[theOtherFileType] = new PathParts();

            return result;
        }

        public string GetHash()
        {
            // An instance built with the parameterless constructor and no paths gets no hash.
            if (!CurrentPath.Any())
            {
                return string.Empty;
            }

            // A file whose current folder differs from where it was found gets an empty hash
            // unless the static switch is on; the indexers assume an entry for OriginalFileType
            // exists.
            if (CurrentPath[OriginalFileType].FolderPath != OriginalPath[OriginalFileType].FolderPath &&
                !TreatMovedFilesAsAlreadyKnown)
            {
                return string.Empty;
            }

            return GetHash(
                CurrentPath[OriginalFileType].GetFullPath(),
                FileSize,
                DateModifiedUTC);
        }

        /// <summary>
        /// Joins path, size and UTC modification time with ¶; the time is formatted to whole
        /// seconds with the invariant culture, so two timestamps differing only in milliseconds
        /// give the same hash.
        /// </summary>
        public static string GetHash(string fullPath, long fileSize, DateTime dateModifiedUTC)
        {
            return $"{fullPath}¶{fileSize}¶{dateModifiedUTC.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)}";
        }

        /// <summary>
        /// Without a non-blank invoice id there is no content key, whatever the date and seller
        /// hold.
        /// </summary>
        public string GetContentKey()
        {
            if (string.IsNullOrWhiteSpace(InvoiceId))
            {
                return string.Empty;
            }

            return GetContentKey(InvoiceId, InvoiceDate, InvoiceSellerName);
        }

        /// <summary>
        /// Id and seller are trimmed and lowercased and the date keeps only its day, so " INV-7 "
        /// with seller "Seller A" gives "inv-7¶&lt;yyyy-MM-dd&gt;¶seller a"; a null seller leaves
        /// an empty last segment.
        /// </summary>
        public static string GetContentKey(string invoiceId, DateTime invoiceDate, string sellerName)
        {
            return $"{invoiceId?.Trim().ToLowerInvariant()}¶{invoiceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}¶{sellerName?.Trim().ToLowerInvariant()}";
        }
    }
}
