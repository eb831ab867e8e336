/*
 * Stores email drafts in the drafts directory as a MIME .eml body plus a JSON metadata file, both
 * named by the draft id, and lists, counts, loads, sends and deletes them. If a draft is sent but
 * its files cannot be removed, a third .sent marker file is written, and listing deletes marked
 * drafts instead of returning them. Each send attempt records its outcome as notification JSON
 * files in a separate directory. ProcessDraftSentNotifications reads those files, updates the
 * matching ProcessedItem through caller-supplied callbacks, and deletes them. Listing, counting,
 * marking and notification code log or swallow file errors rather than throwing.
 */
using MimeKit;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelroLia
{
    public static class EmailDraftManager
    {
        /// <summary>
        /// Extension of the marker file. Only the marker's existence is checked, never its
        /// contents.
        /// </summary>
        public const string cSentMarkerExtension = ".sent";

        /// <summary>
        /// Body path for a draft id; for id "abc" this is "abc." plus the eml extension inside the
        /// drafts directory.
        /// </summary>
        public static string GetEmlPath(string draftId)
        {
            return Path.Combine(AppData.GetDraftsDirectory(), draftId + "." + PdfMailer.EmlFileExtension);
        }

        /// <summary>
        /// Metadata path for the same id; GetDrafts treats the files that match this extension as
        /// the list of drafts.
        /// </summary>
        public static string GetJsonPath(string draftId)
        {
            return Path.Combine(AppData.GetDraftsDirectory(), draftId + "." + ZIPFile.JsonFileExtension);
        }

        /// <summary>
        /// Builds the message the same way as the SMTP path, then for Exchange Online overrides the
        /// sender.
        /// </summary>
        public static MimeMessage BuildDraftMessage(SendSettings settings, IEnumerable<string> recipients, string subject, string body, bool isHtml, IEnumerable<string> attachmentFilePaths, string cc = "", string bcc = "")
        {
            MimeMessage message = EmailSenderSMTP.BuildMessage(settings, recipients, subject, body, isHtml, attachmentFilePaths, cc, bcc);
            if (settings.AccountType == SendSettings.AccountTypes.ExchangeOnline)
            {
                SendSettings.ExchangeOnlineSettings eo = settings.ExchangeOnline;
                // The shared mailbox wins over the login name: with SharedMailboxAddress " team@x
                // " and Username "me@x", From becomes "team@x".
                string fromAddress = string.IsNullOrWhiteSpace(eo.SharedMailboxAddress) ? (eo.Username?.Trim() ?? string.Empty) : eo.SharedMailboxAddress.Trim();
                // If both addresses are blank, the From set by EmailSenderSMTP.BuildMessage is
                // kept.
                if (!string.IsNullOrWhiteSpace(fromAddress))
                {
                    // Clearing first leaves exactly one From mailbox instead of appending a second
                    // one.
                    message.From.Clear();
                    message.From.Add(new MailboxAddress(eo.SenderName ?? string.Empty, fromAddress));
                }
            }
            return message;
        }

        /// <summary>
        /// Creates the directory if needed, writes the .eml body, then writes the metadata. An
        /// exception from either write reaches the caller.
        /// </summary>
        public static void SaveDraft(MimeMessage message, EmailDraftMetadata metadata)
        {
            Directory.CreateDirectory(AppData.GetDraftsDirectory());
            FileHelper.SaveViaTemp(GetEmlPath(metadata.Id), destPath =>
            {
                using (FileStream fs = File.Create(destPath))
                {
                    message.WriteTo(fs);
                }
            });
            // The metadata is written after the body, so this call never leaves new metadata on
            // disk without its body.
            SaveMetadata(metadata);
        }

        public static void SaveMetadata(EmailDraftMetadata metadata)
        {
            FileHelper.WriteAllTextViaTemp(GetJsonPath(metadata.Id), JsonConvert.SerializeObject(metadata, Formatting.Indented));
        }

        public static string GetSentMarkerPath(string id) => Path.Combine(AppData.GetDraftsDirectory(), id + cSentMarkerExtension);

        /// <summary>
        /// Write a tiny sidecar file next to the .eml marking the draft as already sent.
        /// Used when the draft was sent but deletion of its files failed. Draft enumeration
        /// treats the .eml as already sent and removes it silently.
        /// </summary>
        public static void MarkAsSent(string id)
        {
            // Errors are only logged, so a failed marker write leaves the draft eligible to be
            // listed again.
            try
            {
                File.WriteAllText(GetSentMarkerPath(id), DateTime.Now.ToString("s"));
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            }
        }

        public static bool GetIsMarkedAsSent(string id)
        {
            try
            {
                // An empty or null id counts as not sent, and any IO error also yields false.
                return !string.IsNullOrEmpty(id) && File.Exists(GetSentMarkerPath(id));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the body, metadata and marker for an id and ignores all errors. An exception
        /// part way through skips the remaining deletes.
        /// </summary>
        private static void DeleteFilesForId(string id)
        {
            try
            {
                foreach (string path in new[] { GetEmlPath(id), GetJsonPath(id) })
                {
                    if (File.Exists(path)) File.Delete(path);
                }
                // No existence check is needed here, because File.Delete does not throw for a
                // missing file.
                File.Delete(GetSentMarkerPath(id));
            }
            catch
            {
            }
        }

        public static List<EmailDraftMetadata> GetDrafts()
        {
            string dir = AppData.GetDraftsDirectory();
            // A missing directory means no drafts yet, not an error.
            if (!Directory.Exists(dir)) return new List<EmailDraftMetadata>();

            try
            {
                // For each leftover temporary file, the name minus its last extension is treated
                // as an id and that id's files are deleted.
                foreach (string tmp in Directory.GetFiles(dir, "*" + FileHelper.TempFileSuffix))
                {
                    DeleteFilesForId(Path.GetFileNameWithoutExtension(tmp));
                }
            }
            catch
            {
            }

            List<EmailDraftMetadata> result = new List<EmailDraftMetadata>();
            // Metadata files drive the listing. A body without metadata is never returned.
            string[] jsonFiles = Directory.GetFiles(dir, "*." + ZIPFile.JsonFileExtension);
            foreach (string jsonPath in jsonFiles)
            {
                try
                {
                    EmailDraftMetadata m = JsonConvert.DeserializeObject<EmailDraftMetadata>(File.ReadAllText(jsonPath));
                    // A file whose JSON deserializes to null is skipped but left on disk.
                    if (m == null) continue;

                    // Silently clean up drafts that were marked as already sent by a previous
                    // attempt that could not be removed from disk.
                    if (GetIsMarkedAsSent(m.Id))
                    {
                        DeleteFilesForId(m.Id);
                        continue;
                    }

                    // Metadata whose body is gone is skipped rather than deleted.
                    if (File.Exists(GetEmlPath(m.Id))) result.Add(m);
                }
                catch (Exception ex)
                {
                    // An unreadable or malformed file is logged with its path and stays on disk,
                    // so it is logged again on every listing.
                    ErrorLog.Instance.Add(new ErrorLogItem(ex, jsonPath));
                }
            }
            // Newest drafts come first, by CreatedAt.
            return result.OrderByDescending(m => m.CreatedAt).ToList();
        }

        public static MimeMessage LoadMessage(EmailDraftMetadata metadata)
        {
            return MimeMessage.Load(GetEmlPath(metadata.Id));
        }

        public static void SaveMessage(EmailDraftMetadata metadata, MimeMessage message)
        {
            // Overwrites both the body and the metadata for the existing id.
            SaveDraft(message, metadata);
        }

        /// <summary>
        /// Returns true only when both files were removed. Only then is the marker dropped, so a
        /// partial delete keeps any marker.
        /// </summary>
        public static bool DeleteDraft(EmailDraftMetadata metadata)
        {
            bool emlDeleted = FileHelper.TryDeleteFile(GetEmlPath(metadata.Id), out _);
            bool jsonDeleted = FileHelper.TryDeleteFile(GetJsonPath(metadata.Id), out _);
            if (emlDeleted && jsonDeleted)
            {
                // Drop any stale marker.
                try { File.Delete(GetSentMarkerPath(metadata.Id)); } catch { }
                return true;
            }
            return false;
        }

        public static int GetDraftCount()
        {
            try
            {
                string dir = AppData.GetDraftsDirectory();
                // Counts drafts without parsing JSON. The id comes from the metadata file name,
                // and a draft counts only if its body exists and it has no marker.
                if (!Directory.Exists(dir)) return 0;
                int count = 0;
                string[] jsonFiles = Directory.GetFiles(dir, "*." + ZIPFile.JsonFileExtension);
                foreach (string jsonPath in jsonFiles)
                {
                    string id = Path.GetFileNameWithoutExtension(jsonPath);
                    if (File.Exists(GetEmlPath(id)) && !GetIsMarkedAsSent(id))
                    {
                        count++;
                    }
                }
                return count;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Sends a stored draft, removes it on success, and always writes a notification. Returns
        /// false with errorMsg set when loading, settings or sending fails.
        /// </summary>
        public static bool SendDraft(EmailDraftMetadata metadata, SendSettings overrideSendSettings, out string errorMsg)
        {
            errorMsg = string.Empty;
            bool success = false;
            MimeMessage messageForLog = null;
            try
            {
                // The message is loaded for both account types; on the Exchange Online path it is
                // used only for the recipient list in the notification.
                MimeMessage message = LoadMessage(metadata);
                messageForLog = message;
                // Passed-in settings take priority over the settings saved with the draft.
                SendSettings settings = overrideSendSettings ?? metadata.SendSettings;
                if (settings == null) throw new InvalidOperationException(SharedGlobalStrings.cSendSettingsNotFound);

                if (settings.AccountType == SendSettings.AccountTypes.ExchangeOnline)
                {
                    // Exchange Online sends the .eml file from disk by path, while SMTP sends the
                    // parsed message.
                    EmailSenderGraph.SendEmlFile(settings, GetEmlPath(metadata.Id));
                }
                else
                {
                    EmailSenderSMTP.SendExistingMessage(message, settings);
                }

                // Success is set before cleanup, so a failure to delete the draft files does not
                // turn a completed send into an error.
                success = true;
                if (!DeleteDraft(metadata))
                {
                    // Send succeeded but file could not be removed. Mark the draft so it
                    // won't reappear on next startup.
                    MarkAsSent(metadata.Id);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
                // The inner exception's message is preferred because it usually carries the
                // transport error.
                errorMsg = (ex.InnerException ?? ex).Message;
            }
            // Runs after both success and failure, with a null message if loading failed.
            WriteDraftSentNotification(metadata, success, errorMsg, messageForLog);
            return success;
        }

        private static string GetRecipientsDisplay(MimeMessage message)
        {
            if (message == null) return string.Empty;
            // Joins bare addresses without display names. To a@x and b@x with Bcc c@x give
            // "a@x;b@x;c@x".
            string to = string.Join(";", message.To.Mailboxes.Select(m => m.Address));
            string cc = string.Join(";", message.Cc.Mailboxes.Select(m => m.Address));
            string bcc = string.Join(";", message.Bcc.Mailboxes.Select(m => m.Address));

            string result = to;
            if (!string.IsNullOrEmpty(cc)) result += ";" + cc;
            if (!string.IsNullOrEmpty(bcc)) result += ";" + bcc;

            return result;
        }

        public static void WriteDraftSentNotification(EmailDraftMetadata metadata, bool success, string errorMsg, MimeMessage message)
        {
            // Drafts not linked to an invoice file (id zero or below) produce no notification.
            if (metadata == null || metadata.InvoiceFileInfoId <= 0) return;
            try
            {
                DraftSentNotification n = new DraftSentNotification
                {
                    InvoiceFileInfoId = metadata.InvoiceFileInfoId,
                    DraftId = metadata.Id,
                    Success = success,
                    ErrorMessage = errorMsg ?? string.Empty,
                    RecipientEmailAddress = GetRecipientsDisplay(message),
                    ProfileId = metadata.ProfileId,
                    FilePath = metadata.FilePath
                };
                string dir = AppData.GetDraftSentNotificationsDirectory();
                Directory.CreateDirectory(dir);
                // A new GUID per call keeps notifications for the same draft from overwriting each
                // other.
                string baseName = Guid.NewGuid().ToString();
                string json = JsonConvert.SerializeObject(n, Formatting.Indented);
                // Two copies with the same content are written under different suffixes. Each copy
                // can be matched and deleted on its own by calling ProcessDraftSentNotifications
                // with a different suffix.
                FileHelper.WriteAllTextViaTemp(Path.Combine(dir, baseName + ".new." + ZIPFile.JsonFileExtension), json);
                FileHelper.WriteAllTextViaTemp(Path.Combine(dir, baseName + ".new2." + ZIPFile.JsonFileExtension), json);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            }
        }

        /// <summary>
        /// Applies notifications for one suffix to the matching ProcessedItem and returns how many
        /// were applied. getInfo may return null, and saveInfo persists the changed info.
        /// </summary>
        public static int ProcessDraftSentNotifications(string suffix, Func<int, InvoiceFileInfo> getInfo, Action<InvoiceFileInfo> saveInfo, Action<DraftSentNotification, InvoiceFileInfo> onSendError = null)
        {
            string dir = AppData.GetDraftSentNotificationsDirectory();
            if (!Directory.Exists(dir)) return 0;
            int count = 0;
            string[] files = Directory.GetFiles(dir, Watcher.cTriggerFilePrefixDraftSentNotification + suffix + "." + ZIPFile.JsonFileExtension);
            foreach (string notifFile in files)
            {
                DraftSentNotification n = null;
                bool handled = false;
                try
                {
                    n = JsonConvert.DeserializeObject<DraftSentNotification>(File.ReadAllText(notifFile));
                    // A file that deserializes to null or fails to parse is marked handled, so it
                    // is deleted rather than retried.
                    if (n == null) handled = true;
                }
                catch (Exception ex)
                {
                    ErrorLog.Instance.Add(new ErrorLogItem(ex, notifFile));
                    handled = true;
                }

                if (n != null)
                {
                    try
                    {
                        InvoiceFileInfo info = getInfo(n.InvoiceFileInfoId);
                        if (info != null)
                        {
                            // Matches on DraftId and skips items without one, so an empty DraftId
                            // in the notification matches nothing.
                            ProcessedItem pi = info.ProcessedItems.FirstOrDefault(x => !string.IsNullOrEmpty(x.DraftId) && x.DraftId == n.DraftId);
                            if (pi != null)
                            {
                                // The item stops being a draft whether the send succeeded or
                                // failed. Only a failure changes Status and ErrorMessage.
                                pi.SavedAsDraft = false;
                                if (!n.Success)
                                {
                                    pi.Status = ProcessedItem.ResultStatus.Error;
                                    pi.ErrorMessage = n.ErrorMessage;
                                    if (onSendError != null) onSendError(n, info);
                                }
                                // handled is set only after saveInfo returns, so an exception in a
                                // callback keeps the file for a later retry.
                                saveInfo(info);
                                count++;
                                handled = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.Instance.Add(new ErrorLogItem(ex, notifFile));
                    }
                }

                try
                {
                    // Unmatched files are retried on later calls until they are over 7 days old by
                    // creation time, then deleted.
                    if (handled || (DateTime.UtcNow - File.GetCreationTimeUtc(notifFile)).TotalDays > 7)
                    {
                        FileHelper.TryDeleteFile(notifFile, out _);
                    }
                }
                catch { }
            }
            return count;
        }
    }
}
