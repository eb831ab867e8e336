/*
 * Loads invoice files from disk into FileData and caches the results through the Instance
 * singleton. TryGetFileData builds a key from path, length and write time, and either reuses a
 * cached entry or calls CreateFileData. CreateFileData picks CreatePdfFileData or
 * CreateXmlFileData by file suffix. The PDF branch opens the file with the Patagames PDF library,
 * takes the first attachment that passes InvoiceValidator, and keeps both byte arrays plus the
 * envelope facts. GetDocument builds a fresh PdfDocument from the cached PDF bytes, and the
 * library is initialized lazily before the first load.
 */
using Patagames.Pdf.Net;

namespace MelroLia
{
    public class FileDataProvider
    {
        private FileDataProvider() { }

        public static readonly FileDataProvider Instance = new FileDataProvider();
        private static readonly object _lockInit = new object();
        private static bool _initialized = false;

        /// <summary>
        /// Double-checked locking: the unlocked check skips the lock after a success, and the
        /// locked check keeps two threads from both initializing. A failure leaves _initialized
        /// false, so the next call tries again, and errorMsg gets the innermost exception message.
        /// </summary>
        private static bool InitializePdfCommon(out string errorMsg)
        {
            errorMsg = string.Empty;

            if (_initialized)
            {
                return true;
            }

            lock (_lockInit)
            {
                if (_initialized)
                {
                    return true;
                }

                try
                {
                    PdfCommon.Initialize(
                        Decryption.Cryptography.DecryptFromByteArray(
                            Decryption.Cryptography.GetBytesFromHexString(ZXP.RebexZip.Secrets.s00003),
                            ZXP.RebexZip.Secrets.s00004), null, null);

                    _initialized = true;
                    return true;
                }
                catch (Exception e)
                {
                    errorMsg = (e.InnerException ?? e).Message;
                    ErrorLog.Instance.Add(new ErrorLogItem(e));
                }
                return false;
            }
        }

        private readonly object _lockObj = new object();
        /// <summary>
        /// _dicFiles maps cache keys to loaded FileData, and _queueFiles keeps the keys in
        /// insertion order for eviction. Both are only touched under _lockObj.
        /// </summary>
        private Dictionary<string, FileData> _dicFiles = new Dictionary<string, FileData>();
        private Queue<string> _queueFiles = new Queue<string>();

        /// <summary>
        /// Hits do not move a key in the queue, so eviction follows insertion order: the 51st new
        /// key drops the one queued first.
        /// </summary>
        private const int cMaxCachedDocuments = 50;

        /// <summary>
        /// Loads a new PdfDocument from the cached PDF bytes on each call, and that document is
        /// neither cached nor disposed here. An XML-only entry has null PDFFileContent and yields
        /// null. The nested lock in TryGetFileData is re-entered by the same thread, which Monitor
        /// allows.
        /// </summary>
        public PdfDocument? GetDocument(string path, out string errorMsg)
        {
            lock (_lockObj)
            {
                if (TryGetFileData(path, out var fileData, out errorMsg))
                {
                    // Rendering lädt das immer-vorgehaltene Byte-Array neu – keinen zweiten Dokument-Lauf.
                    PdfDocument? localPdfDocument = CreatePdfDocument(fileData!.PDFFileContent, out errorMsg);
                    if (localPdfDocument != null && String.IsNullOrEmpty(errorMsg))
                        return localPdfDocument;
                }
            }
            return null;
        }

        /// <summary>
        /// An empty path gives false with an empty message. A failed load gives false with the
        /// message from CreateFileData and adds nothing to the dictionary.
        /// </summary>
        public bool TryGetFileData(string path, out FileData? fileData, out string errorMsg)
        {
            fileData = null;
            errorMsg = string.Empty;

            if (String.IsNullOrEmpty(path))
            {
                return false;
            }

            // Der Cache-Key folgt Pfad UND mtime+Länge der Datei: dieselbe Datei in einem anderen
            // Ordner (anderer, fehlender Anhang) bleibt getrennt, und eine überschriebene Datei
            // liefert nie die bereits gefüllte FileData der alten Version.
            string cacheKey = GetCacheKey(path);
            lock (_lockObj)
            {
                if (!_dicFiles.ContainsKey(cacheKey))
                {
                    // The key is queued before loading. Once more than cMaxCachedDocuments keys
                    // are queued, the oldest key leaves both the queue and the dictionary.
                    _queueFiles.Enqueue(cacheKey);
                    if (_queueFiles.Count > cMaxCachedDocuments)
                    {
                        string removeKey = _queueFiles.Dequeue();
                        _dicFiles.Remove(removeKey);
                    }

                    FileData? newFileData = CreateFileData(path, out errorMsg);
                    if (newFileData != null && String.IsNullOrEmpty(errorMsg))
                    {
                        _dicFiles.Add(cacheKey, newFileData);
                    }
                    else
                    {
                        return false;
                    }
                }
                fileData = _dicFiles[cacheKey];
            }

            return true;
        }

        // Pfad + Größe + letzte Änderung: Hash-Kosten unabhängig von der Dateigröße, ausreichend
        // gegen Pfad-Kollisionen und das Überschreiben von Dateien mit gleichem Pfad.
        private static string GetCacheKey(string path)
        {
            try
            {
                var fileInfo = new FileInfo(path);
                return $"{path}|{fileInfo.Length}|{fileInfo.LastWriteTimeUtc}";
            }
            catch
            {
                return path;
            }
        }

        /// <summary>
        /// Reads the file once so unreadable input fails early, then dispatches on the suffix,
        /// compared case-insensitively: s00012 goes to CreatePdfFileData and s00013 to
        /// CreateXmlFileData, each of which reads the file itself. Any other suffix gives null with
        /// an empty message.
        /// </summary>
        private static FileData? CreateFileData(string path, out string errorMsg)
        {
            if (GetByteArrayFromFile(path, out errorMsg) is not { } bytes || !string.IsNullOrEmpty(errorMsg))
            {
                return null;
            }

            if (path.EndsWith(ZXP.RebexZip.Secrets.s00012, StringComparison.CurrentCultureIgnoreCase))
            {
                return CreatePdfFileData(path, out errorMsg);
            }

            if (path.EndsWith(ZXP.RebexZip.Secrets.s00013, StringComparison.CurrentCultureIgnoreCase))
            {
                return CreateXmlFileData(path, out errorMsg);
            }

            return null;
        }

        private static FileData? CreateXmlFileData(string path, out string errorMsg)
        {
            if (GetByteArrayFromFile(path, out errorMsg) is not { } bytes || !string.IsNullOrEmpty(errorMsg))
            {
                return null;
            }

            // Only the bytes returned by InvoiceOptimizer.UpdateFileContent are validated and
            // stored. A rejection returns null with File_is_not_valid, followed by the validator's
            // message after a colon when there is one.
            bytes = InvoiceOptimizer.UpdateFileContent(bytes);
            if (InvoiceValidator.GetIsValidInvoice(bytes, out errorMsg))
            {
                return new FileData
                {
                    XMLFileContent = bytes
                };
            }
            else
            {
                if (string.IsNullOrEmpty(errorMsg))
                {
                    errorMsg = SharedGlobalStrings.File_is_not_valid;
                }
                else
                {
                    errorMsg = SharedGlobalStrings.File_is_not_valid + ": " + errorMsg;
                }
            }
            return null;
        }

        private static FileData? CreatePdfFileData(string path, out string strMsg)
        {
            if (GetByteArrayFromFile(path, out strMsg) is not { } bytes || !string.IsNullOrEmpty(strMsg))
            {
                return null;
            }
            PdfDocument? localPdfDocument = CreatePdfDocument(bytes, out strMsg);
            if (localPdfDocument != null)
            {
                try
                {
                    if (!string.IsNullOrEmpty(strMsg))
                    {
                        return null;
                    }

                    // A PDF without attachments is rejected before the envelope facts are read,
                    // and those facts are stored with whichever attachment is accepted.
                    if (!localPdfDocument.Attachments.Any())
                    {
                        strMsg = SharedGlobalStrings.File_is_not_valid;
                        return null;
                    }

                    PdfEnvelopeFacts envelopeFacts = PdfEnvelopeReader.Read(localPdfDocument);

                    // The first attachment that matches the s00013 suffix and passes validation is
                    // returned. A failing one sets strMsg and the loop goes on, so the last
                    // failure message remains. If no attachment matches, the result is null with
                    // an empty message.
                    foreach (PdfAttachment attachment in localPdfDocument.Attachments)
                    {
                        // Der Anhang-Name kann vom File-Specification-Dateinamen abweichen oder
                        // gar fehlen (PdfAttachment.Name ist dann null). Die XML-Erkennung prüft
                        // daher beide Namen; die gelesenen Dateinamen bleiben original.
                        string attachmentName = attachment.Name ?? string.Empty;
                        string fileSpecName = attachment.FileSpecification?.FileName ?? string.Empty;
                        string detectionName = attachmentName;
                        // The file specification name wins only when it ends with s00013 in
                        // exactly that case. Otherwise the attachment name is used, and the next
                        // check ignores case. For example, a null attachment name with a matching
                        // spec name uses the spec name.
                        if (fileSpecName.EndsWith(ZXP.RebexZip.Secrets.s00013))
                            detectionName = fileSpecName;
                        if (detectionName.EndsWith(ZXP.RebexZip.Secrets.s00013, StringComparison.CurrentCultureIgnoreCase))
                        {
                            byte[] xmlBytes = attachment.Content;
                            xmlBytes = InvoiceOptimizer.UpdateFileContent(xmlBytes);
                            if (InvoiceValidator.GetIsValidInvoice(xmlBytes, out strMsg))
                            {
                                return new FileData
                                {
                                    PDFFileContent = bytes,
                                    XMLFileContent = xmlBytes,
                                    XMLFileName = detectionName,
                                    PdfEnvelope = envelopeFacts
                                };
                            }
                            else
                            {
                                if (String.IsNullOrEmpty(strMsg))
                                {
                                    strMsg = SharedGlobalStrings.File_is_not_valid;
                                }
                                else
                                {
                                    strMsg = SharedGlobalStrings.File_is_not_valid + ": " + strMsg;
                                }
                            }
                        }
                    }
                    return null;
                }
                finally
                {
                    // PdfAttachment.Content liegt im nativen Speicher – auch beim früheren Austritt finalisieren.
                    try
                    {
                        localPdfDocument.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
            // When no document was loaded, a message equal to s00008 is replaced by the localized
            // Attachment_does_not_contain_an_file text; other messages pass through unchanged.
            if (strMsg == ZXP.RebexZip.Secrets.s00008)
            {
                strMsg = SharedGlobalStrings.Attachment_does_not_contain_an_file;
            }
            return null;
        }

        /// <summary>
        /// Waits for the file, then reads it whole. A read error is logged and returns null with
        /// the innermost message, and callers treat a non-empty message as failure.
        /// </summary>
        private static byte[]? GetByteArrayFromFile(string path, out string strMsg)
        {
            strMsg = string.Empty;
            byte[]? bytes = null;
            FileHelper.WaitUntilFileIsAvailable(path, out _, 10, 0);
            try
            {
                bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(e));
                strMsg = (e.InnerException ?? e).Message;
            }
            return bytes;
        }

        /// <summary>
        /// Null bytes give null with an empty message, and a failed library initialization returns
        /// its message. Load errors, a wrong password included, are logged and reported as a
        /// message with a null document.
        /// </summary>
        private static PdfDocument? CreatePdfDocument(byte[] pdfBytes, out string strMsg)
        {
            PdfDocument? pdfDocument = null;
            strMsg = string.Empty;
            if (pdfBytes == null)
            {
                return null;
            }
            if (InitializePdfCommon(out strMsg) == false)
            {
                return null;
            }
            try
            {
                pdfDocument = PdfDocument.Load(pdfBytes);
            }
            catch (Patagames.Pdf.Net.Exceptions.InvalidPasswordException e)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(e));
                strMsg = (e.InnerException ?? e).Message;
            }
            catch (Exception e)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(e));
                strMsg = (e.InnerException ?? e).Message;
            }
            return pdfDocument;
        }
    }
}
