/*
 * Decides, formats and sends the program's notification mails, and plays an optional sound.
 * Instance members hold per-profile settings: the sound, a flag for each outcome and a recipient
 * string for each outcome. GetProcessedNotificationType classifies a processed invoice file, and
 * SendMail turns that classification into a mail. The static Report methods read the global
 * processing options instead, check their enable flag and recipients, and build a subject and
 * body. Every sending path ends in SendAxpNotificationMail, which splits the recipients and sends
 * through EmailSenderGraph for ExchangeOnline accounts and through EmailSenderSMTP otherwise.
 * General-error mails first pass a lock-guarded, process-wide throttle.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace MelroLia
{
    public class Notification
    {
        /// <summary>
        /// Sets every flag to false and every recipient string to empty, so a new instance neither
        /// plays a sound nor sends mail until it is configured. InactivityNotify is not set here
        /// and stays null.
        /// </summary>
        public Notification()
        {
            PlaySound = false;
            SoundFilename = string.Empty;

            NotifyOnSuccess = false;
            NotifyOnError = false;
            NotifyOnNoMatch = false;
            RecipientsOnSuccess = string.Empty;
            RecipientsOnError = string.Empty;
            RecipientsOnNoMatch = string.Empty;
        }

        /// <summary>
        /// Only consulted by ExecutePlaySound, which also needs a non-blank, existing SoundFilename
        /// before anything plays.
        /// </summary>
        private bool _PlaySound = default;
        public bool PlaySound
        {
            get
            {
                return _PlaySound;
            }
            set
            {
                _PlaySound = value;
            }
        }

        private string _SoundFilename = default!;
        public string SoundFilename
        {
            get
            {
                return _SoundFilename;
            }
            set
            {
                _SoundFilename = value;
            }
        }

        private bool _NotifyOnSuccess = default;
        public bool NotifyOnSuccess
        {
            get
            {
                return _NotifyOnSuccess;
            }
            set
            {
                _NotifyOnSuccess = value;
            }
        }

        private bool _NotifyOnError = default;
        public bool NotifyOnError
        {
            get
            {
                return _NotifyOnError;
            }
            set
            {
                _NotifyOnError = value;
            }
        }

        /// <summary>
        /// Recipient strings are passed unchanged to SendAxpNotificationMail, which splits them on
        /// commas and semicolons. Blank or whitespace-only strings make the send methods return
        /// early.
        /// </summary>
        private string _mRecipientsOnSuccess = default!;
        public string RecipientsOnSuccess
        {
            get
            {
                return _mRecipientsOnSuccess;
            }
            set
            {
                _mRecipientsOnSuccess = value;
            }
        }

        private string _mRecipientsOnError = default!;
        public string RecipientsOnError
        {
            get
            {
                return _mRecipientsOnError;
            }
            set
            {
                _mRecipientsOnError = value;
            }
        }

        private bool _mNotifyOnNoMatch = default;
        public bool NotifyOnNoMatch
        {
            get
            {
                return _mNotifyOnNoMatch;
            }
            set
            {
                _mNotifyOnNoMatch = value;
            }
        }

        private string _mRecipientsOnNoMatch = default!;
        public string RecipientsOnNoMatch
        {
            get
            {
                return _mRecipientsOnNoMatch;
            }
            set
            {
                _mRecipientsOnNoMatch = value;
            }
        }

        private ProfileInactivityNotify _mInactivityNotify = default!;
        public ProfileInactivityNotify InactivityNotify
        {
            get
            {
                return _mInactivityNotify;
            }
            set
            {
                _mInactivityNotify = value;
            }
        }

        /// <summary>
        /// Initialised at the field rather than in the constructor, so it is empty even before the
        /// constructor body runs.
        /// </summary>
        private string _mRecipientsOnInactivity = string.Empty;
        public string RecipientsOnInactivity
        {
            get
            {
                return _mRecipientsOnInactivity;
            }
            set
            {
                _mRecipientsOnInactivity = value;
            }
        }

        /// <summary>
        /// Used by SendMail, GetRecipients and GetSubjectPart to pick the recipients, the subject
        /// text and the body variant.
        /// </summary>
        public enum NotificationTypes
        {
            Success,
            Error,
            NoMatch
        }

        /// <summary>
        /// The order of checks matters. An item with Error status wins even when the task chain was
        /// stopped, so a stopped chain with a failed task still yields Error. A null info skips
        /// both checks and falls through to Success, as does a non-null info with no error and no
        /// stop.
        /// </summary>
        public static NotificationTypes? GetProcessedNotificationType(InvoiceFileInfo info)
        {
            if (info != null)
            {
                // An error in any processed item takes priority.
                if (info.ProcessedItems.Any(A => A.Status == ProcessedItem.ResultStatus.Error))
                {
                    return NotificationTypes.Error;
                }

                // A stopped task chain reports neither success nor error.
                if (info.TaskChainStopped)
                {
                    return null;
                }
            }

            return NotificationTypes.Success;
        }

        /// <summary>
        /// Each guard returns silently, so a missing setting or a missing file never raises. Any
        /// exception from the native call is logged, not thrown.
        /// </summary>
        public void ExecutePlaySound()
        {
            try
            {
                if (!PlaySound)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(SoundFilename))
                {
                    return;
                }

                // winmm.dll exists only on Windows, so this check keeps the P/Invoke from being
                // reached on other platforms.
                if (!OperatingSystem.IsWindows())
                {
                    return;
                }

                if (!File.Exists(SoundFilename))
                {
                    return;
                }

                // SND_FILENAME makes the string be read as a file path. SND_ASYNC returns at once
                // while the sound plays. SND_NODEFAULT suppresses the system default sound if the
                // file cannot be played. The boolean result is discarded.
                _ = PlaySoundNative(SoundFilename, IntPtr.Zero, SND_FILENAME | SND_ASYNC | SND_NODEFAULT);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex));
            }
        }

        private const uint SND_ASYNC = 0x0001;
        private const uint SND_NODEFAULT = 0x0002;
        private const uint SND_FILENAME = 0x00020000;

        /// <summary>
        /// Win32 PlaySound imported under another managed name so it does not clash with the
        /// PlaySound property. CharSet.Unicode binds the wide-character entry point.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "PlaySound", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool PlaySoundNative(string pszSound, nint hmod, uint fdwSound);

        /// <summary>
        /// Recipients are resolved first, so a type without configured recipients does no further
        /// work. For NoMatch, GetRecipients returns empty, so this method sends nothing for that
        /// type. No-match mails go through ReportNoMatch instead. Any failure in building or
        /// sending is logged and swallowed.
        /// </summary>
        public void SendMail(InvoiceFileInfo info, string profileName, NotificationTypes type)
        {
            try
            {
                string recipients = GetRecipients(type);
                if (string.IsNullOrWhiteSpace(recipients))
                {
                    return;
                }

                string subject = SharedGlobalStrings.mAXP() + Data.Separators[SharedData.Separator.Hyphen] + GetSubjectPart(type);
                string body = CreateMailBody(info, profileName, type);
                SendAxpNotificationMail(recipients, subject, body, null);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex));
            }
        }

        private string GetRecipients(NotificationTypes type)
        {
            // Only Success and Error map to instance recipient strings. NoMatch and any other
            // value fall to the discard arm and yield an empty string.
            return type switch
            {
                NotificationTypes.Success => RecipientsOnSuccess,
                NotificationTypes.Error => RecipientsOnError,
                _ => string.Empty,
            };
        }

        private static string GetSubjectPart(NotificationTypes type)
        {
            return type switch
            {
                NotificationTypes.Success => SharedGlobalStrings.mSuccess(),
                NotificationTypes.Error => SharedGlobalStrings.mError(),
                NotificationTypes.NoMatch => SharedGlobalStrings.mNoMatch(),
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Builds a fixed layout: profile line, current local time, file name, a blank line, an
        /// errors heading, a tab-separator line, then either the fixed no-match text or the
        /// per-task list. A failed or missing path lookup leaves the file name empty rather than
        /// aborting the mail.
        /// </summary>
        private static string CreateMailBody(InvoiceFileInfo mInfo, string profileName, NotificationTypes type)
        {
            string filename = string.Empty;

            try
            {
                // The path is looked up in OriginalPath by OriginalFileType. A missing key or a
                // null entry leaves filename empty.
                if (mInfo != null && mInfo.OriginalPath.TryGetValue(mInfo.OriginalFileType, out InvoiceFileInfo.PathParts? path) && path != null)
                {
                    filename = path.GetFullPath();
                }
            }
            catch
            {
            }

            string taskErrors = type == NotificationTypes.NoMatch
                ? SharedGlobalStrings.mFileWasSentToErrorFolderNotDesignedForAnyProfile()
                : GetTaskErrorsForMail(mInfo);

            return SharedGlobalStrings.mMail() + Data.Separators[SharedData.Separator.Colon] + profileName + Environment.NewLine
                + SharedGlobalStrings.mTime() + Data.Separators[SharedData.Separator.Colon] + DateTime.Now.ToString() + Environment.NewLine
                + SharedGlobalStrings.mFilename() + Data.Separators[SharedData.Separator.Colon] + filename + Environment.NewLine + Environment.NewLine
                + SharedGlobalStrings.mErrors() + Data.Separators[SharedData.Separator.Colon] + Environment.NewLine
                + Data.Separators[SharedData.Separator.Tab] + Environment.NewLine + taskErrors;
        }

        /// <summary>
        /// Produces one line per processed item in list order: task type, a colon separator, and
        /// the status text. Only Error items with a non-empty message get the message appended
        /// between the Comma and ClosingParenthesis separators. A null info, a null list or an
        /// empty list gives an empty string.
        /// </summary>
        private static string GetTaskErrorsForMail(InvoiceFileInfo mInfo)
        {
            if (mInfo?.ProcessedItems == null || mInfo.ProcessedItems.Count == 0)
            {
                return string.Empty;
            }

            return string.Join(Environment.NewLine, mInfo.ProcessedItems.Select(A => A.TaskType + Data.Separators[SharedData.Separator.Colon] + GetResultStatusText(A.Status) + (A.Status == ProcessedItem.ResultStatus.Error && !string.IsNullOrEmpty(A.ErrorMessage) ? Data.Separators[SharedData.Separator.Comma] + A.ErrorMessage + Data.Separators[SharedData.Separator.ClosingParenthesis] : string.Empty)));
        }

        /// <summary>
        /// Unknown enum values fall back to the enum's own name, so a newly added status still
        /// shows something readable.
        /// </summary>
        private static string GetResultStatusText(ProcessedItem.ResultStatus mResult)
        {
            return mResult switch
            {
                ProcessedItem.ResultStatus.Success => SharedGlobalStrings.mSuccess(),
                ProcessedItem.ResultStatus.Error => SharedGlobalStrings.mError(),
                ProcessedItem.ResultStatus.NoMatch => SharedGlobalStrings.mNoMatch(),
                ProcessedItem.ResultStatus.NoInvoiceData => SharedGlobalStrings.mNoInvoiceData(),
                _ => mResult.ToString(),
            };
        }

        /// <summary>
        /// Maps a throttle signature to the UTC time of the last general-error mail sent for it. It
        /// is shared by all callers and accessed only under ErrorThrottleLock.
        /// </summary>
        private static readonly Dictionary<string, DateTime> ErrorThrottleLastSent = [];
        private static readonly object ErrorThrottleLock = new();
        public const int GeneralErrorThrottleMinutes = 15;

        /// <summary>
        /// Returns true and records nowUtc when no mail with the same signature went out in the
        /// last 15 minutes. Example: sent at 10:00, a call at 10:10 has elapsed 10 &lt; 15 and
        /// returns false without touching the stored time. A call at 10:15 has elapsed 15, which is
        /// not &lt; 15, so it returns true and stores 10:15. Suppressed calls never refresh the
        /// timestamp, so the window always counts from the last actual send.
        /// </summary>
        public static bool GetShouldSendGeneralError(string errorMessage, DateTime nowUtc)
        {
            string signature = ErrorLog.BuildThrottleSignature(errorMessage, null);
            lock (ErrorThrottleLock)
            {
                if (ErrorThrottleLastSent.TryGetValue(signature, out DateTime lastSent))
                {
                    TimeSpan elapsed = nowUtc - lastSent;
                    if (elapsed.TotalMinutes < GeneralErrorThrottleMinutes)
                    {
                        return false;
                    }
                }

                // Stored before the cleanup pass. Its age is zero, so the entry just written is
                // never removed in this call.
                ErrorThrottleLastSent[signature] = nowUtc;

                // Drop entries whose last send is over an hour old.
                List<string> expired = [];
                // Keys are collected first and removed in a second loop because a Dictionary
                // cannot be modified while it is enumerated. The one-hour cut-off is longer than
                // the 15-minute window, so removing an entry never lets a throttled message
                // through early.
                foreach (KeyValuePair<string, DateTime> kvp in ErrorThrottleLastSent)
                {
                    TimeSpan age = nowUtc - kvp.Value;
                    if (age.TotalHours > 1)
                    {
                        expired.Add(kvp.Key);
                    }
                }

                foreach (string staleKey in expired)
                {
                    _ = ErrorThrottleLastSent.Remove(staleKey);
                }

                return true;
            }
        }

        /// <summary>
        /// Gates run in order: the option flag, then the recipients, then the throttle. Because the
        /// throttle comes last, a disabled or unaddressed configuration never records a send time.
        /// The body is the fixed general-error heading, a blank line and the raw message.
        /// </summary>
        public static void ReportGeneralError(string errorMessage)
        {
            try
            {
                if (!Options.Instance.Processing.NotifyOnErrors)
                {
                    return;
                }

                string recipients = Options.Instance.Processing.RecipientsOnErrors;
                if (string.IsNullOrWhiteSpace(recipients))
                {
                    return;
                }

                if (!GetShouldSendGeneralError(errorMessage, DateTime.UtcNow))
                {
                    return;
                }

                string subject = SharedGlobalStrings.mAXP() + Data.Separators[SharedData.Separator.Hyphen] + SharedGlobalStrings.mGeneralError();
                string body = SharedGlobalStrings.mGeneralError() + Environment.NewLine + Environment.NewLine + errorMessage;
                SendAxpNotificationMail(recipients, subject, body, null);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex));
            }
        }

        // Not throttled.
        public static void ReportMalfunction(string message)
        {
            try
            {
                if (!Options.Instance.Processing.ReportMalfunction)
                {
                    return;
                }

                string recipients = Options.Instance.Processing.RecipientsOnMalfunction;
                if (string.IsNullOrWhiteSpace(recipients))
                {
                    return;
                }

                // The same message serves as both the subject suffix and the whole body.
                string subject = SharedGlobalStrings.mAXP() + Data.Separators[SharedData.Separator.Hyphen] + message;
                SendAxpNotificationMail(recipients, subject, message, null);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex));
            }
        }

        /// <summary>
        /// True only when all four hold: options are present, no-match notification is on,
        /// recipients are non-blank, and there is a file to report.
        /// </summary>
        public static bool GetShouldReportNoMatch(OptionsProcessing? processing, InvoiceFileInfo? registeredNoMatch)
        {
            return processing != null
                && processing.NotifyOnNoMatch
                && !string.IsNullOrWhiteSpace(processing.RecipientsOnNoMatch)
                && registeredNoMatch != null;
        }

        public static void ReportNoMatch(InvoiceFileInfo? registeredNoMatch, IEnumerable<string>? checkedProfileNames, OptionsProcessing? processing = null)
        {
            try
            {
                // Falls back to the global options when the caller passes none. After
                // GetShouldReportNoMatch succeeds, processing and registeredNoMatch are known to
                // be non-null for the lines below.
                processing ??= Options.Instance.Processing;
                if (!GetShouldReportNoMatch(processing, registeredNoMatch))
                {
                    return;
                }

                // Despite its name, this variable holds the whole mail body, not just the profile
                // list.
                string profileNames = CreateNoMatchBody(registeredNoMatch, checkedProfileNames);
                string subject = SharedGlobalStrings.mAXP() + Data.Separators[SharedData.Separator.Hyphen] + SharedGlobalStrings.mNoMatch();
                SendAxpNotificationMail(processing.RecipientsOnNoMatch, subject, profileNames, null);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex));
            }
        }

        // Deduplicates and drops blank profile names.
        private static string CreateNoMatchBody(InvoiceFileInfo? mInfo, IEnumerable<string>? checkedProfileNames)
        {
            // Null input becomes an empty sequence. Distinct uses the default string comparer,
            // which is ordinal and case-sensitive. For example, "A", " ", "A", "a" gives "A" and
            // "a" joined by the Semicolon separator.
            string names = string.Join(Data.Separators[SharedData.Separator.Semicolon], (checkedProfileNames ?? Enumerable.Empty<string>()).Where(profileName => !string.IsNullOrWhiteSpace(profileName)).Distinct());

            return SharedGlobalStrings.mFilename() + Data.Separators[SharedData.Separator.Colon] + GetCurrentFilePath(mInfo) + Environment.NewLine
                + SharedGlobalStrings.mTime() + Data.Separators[SharedData.Separator.Colon] + DateTime.Now.ToString() + Environment.NewLine
                + SharedGlobalStrings.mCheckedProfiles() + Data.Separators[SharedData.Separator.Colon] + names + Environment.NewLine + Environment.NewLine
                + SharedGlobalStrings.mErrors() + Data.Separators[SharedData.Separator.Colon] + Environment.NewLine
                + Data.Separators[SharedData.Separator.Tab] + Environment.NewLine
                + SharedGlobalStrings.mFileWasSentToErrorFolderNotDesignedForAnyProfile();
        }

        /// <summary>
        /// Same lookup as in CreateMailBody: OriginalPath keyed by OriginalFileType. Any failure or
        /// missing entry yields an empty string.
        /// </summary>
        private static string GetCurrentFilePath(InvoiceFileInfo? mInfo)
        {
            try
            {
                if (mInfo != null && mInfo.OriginalPath.TryGetValue(mInfo.OriginalFileType, out InvoiceFileInfo.PathParts? path) && path != null)
                {
                    return path.GetFullPath();
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Unlike the Report methods, this one has no catch, so exceptions from building or sending
        /// reach the caller. A null hit, Profile or General returns without sending.
        /// </summary>
        public static void SendProfileInactivityNotification(ProfileInactivityHit hit, int noMatchCount, int noInvoiceDataCount)
        {
            if (hit?.Profile?.General == null)
            {
                return;
            }

            string subject = SharedGlobalStrings.mAXP() + Data.Separators[SharedData.Separator.Hyphen] + string.Format(SharedGlobalStrings.mProfileInactiveForDaysSubject(), hit.Days) + Data.Separators[SharedData.Separator.Colon] + hit.Profile.General.Name;
            SendAxpNotificationMail(hit.Recipients, subject, BuildProfileInactivityBody(hit, noMatchCount, noInvoiceDataCount), null);
        }

        /// <summary>
        /// Expects hit.Profile.General to be non-null, as checked in
        /// SendProfileInactivityNotification. It formats four localised lines (name and days, last
        /// evidence, no-match count, no-invoice-data count) and then a closing hint after a blank
        /// line.
        /// </summary>
        public static string BuildProfileInactivityBody(ProfileInactivityHit hit, int noMatchCount, int noInvoiceDataCount)
        {
            string newLine = Environment.NewLine;
            return string.Format(SharedGlobalStrings.mProfileInactiveAlertLine1(), hit.Profile.General.Name, hit.Days) + newLine
                + string.Format(SharedGlobalStrings.mProfileInactiveAlertLine2(), ProfileInactivityChecker.FormatLastEvidence(hit)) + newLine
                + string.Format(SharedGlobalStrings.mProfileInactiveAlertLine3NoMatch(), noMatchCount) + newLine
                + string.Format(SharedGlobalStrings.mProfileInactiveAlertLine4NoInvoiceData(), noInvoiceDataCount) + newLine + newLine
                + SharedGlobalStrings.mProfileInactiveAlertWhatToCheck();
        }

        /// <summary>
        /// Gated by its own option flag and recipient list. The body is a fixed explanation, a
        /// blank line and the given path.
        /// </summary>
        public static void ReportMissingInvoiceData(string filePath)
        {
            try
            {
                if (!Options.Instance.Processing.NotifyOnFilesWithoutInvoiceData)
                {
                    return;
                }

                string recipients = Options.Instance.Processing.RecipientsOnFilesWithoutInvoiceData;
                if (string.IsNullOrWhiteSpace(recipients))
                {
                    return;
                }

                string subject = SharedGlobalStrings.mAXP() + Data.Separators[SharedData.Separator.Hyphen] + SharedGlobalStrings.mNoInvoiceDataFile();
                string body = SharedGlobalStrings.mFileParsedButNoInvoiceDataBody() + Environment.NewLine + Environment.NewLine + filePath;
                SendAxpNotificationMail(recipients, subject, body, null);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex));
            }
        }

        // Mails the invalid invoice notification with the HTML validation report attached.
        public static bool ReportInvalidInvoice(InvoiceFileInfo info, string profileName)
        {
            // Returns false when there is no validation result, no errors, notification is off,
            // recipients are blank, or anything throws. It returns true once sending returns
            // normally. Attachment problems do not change the result, because they only reduce the
            // mail to text.
            try
            {
                ValidationResult? v = info?.Validation;
                if (v == null || !v.HasErrors)
                {
                    return false;
                }

                OptionsProcessing opts = Options.Instance.Processing;
                if (!opts.NotifyOnInvalidInvoices || string.IsNullOrWhiteSpace(opts.RecipientsOnInvalidInvoices))
                {
                    return false;
                }

                string subject = SharedGlobalStrings.mAXP() + Data.Separators[SharedData.Separator.Hyphen] + SharedGlobalStrings.mInvoiceInvalid();
                string body = BuildInvalidInvoiceBody(info, profileName, v);
                string? tempDir = null;
                List<string> attachments = [];
                try
                {
                    // A GUID in format "N" makes the directory name unique per call, so concurrent
                    // reports do not share or delete each other's files.
                    tempDir = Path.Combine(Path.GetTempPath(), SharedGlobalStrings.mAxpInvoice() + Guid.NewGuid().ToString(SharedGlobalStrings.mN()));

                    _ = Directory.CreateDirectory(tempDir);

                    // A blank file name falls back to a fixed localised base name, so the
                    // attachment always has a usable name.
                    string baseName = Path.GetFileNameWithoutExtension(info.GetOriginalFileName());
                    if (string.IsNullOrWhiteSpace(baseName))
                    {
                        baseName = SharedGlobalStrings.mInvoice();
                    }

                    string htmlPath = Path.Combine(tempDir, baseName + Data.Separators[SharedData.Separator.Dot] + ValidationReportWriter.FileNameSuffix + SharedGlobalStrings.mHtml());

                    File.WriteAllText(htmlPath, ValidationReportWriter.BuildHtml(info, v), new System.Text.UTF8Encoding(false)); // no BOM

                    attachments.Add(htmlPath);
                }
                catch (Exception attachEx)
                {
                    // If attachment generation fails, send the mail without attachments
                    ErrorLog.Instance.Add(new ErrorLogItem(attachEx));
                    // Clearing ensures a path already added for a half-written file is not
                    // attached.
                    attachments.Clear();
                }

                try
                {
                    // If sending throws, the finally block still removes the temporary directory.
                    // The exception then reaches the outer catch, which logs it and returns false.
                    SendAxpNotificationMail(opts.RecipientsOnInvalidInvoices, subject, body, attachments);
                }
                finally
                {
                    // Always delete temporary directory
                    try
                    {
                        if (tempDir != null && Directory.Exists(tempDir))
                        {
                            // Recursive delete removes the HTML report and the directory together.
                            // Cleanup errors are ignored so they cannot mask the send result.
                            Directory.Delete(tempDir, recursive: true);
                        }
                    }
                    catch { /* ignore cleanup failure */ }
                }

                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex));
                return false;
            }
        }

        // Builds the body of the invalid invoice mail.
        // Pure text formatting: no I/O, no email.
        public static string BuildInvalidInvoiceBody(InvoiceFileInfo info, string profileName, ValidationResult v, int maxFindings = 10)
        {
            // Optional lines (profile, invoice number, seller, scenario) appear only when their
            // values are non-blank.
            string newLine = Environment.NewLine;
            StringBuilder sb = new();
            _ = sb.Append(SharedGlobalStrings.mValidationInvoiceFailedAxpCheckBody()).Append(newLine).Append(newLine);

            string sourcePath = string.Empty;
            try
            { sourcePath = info.CurrentPath[info.OriginalFileType].GetFullPath(); }
            catch
            { /* keep empty */ }

            _ = sb.Append(SharedGlobalStrings.mFile()).Append(Data.Separators[SharedData.Separator.Colon]).Append(sourcePath).Append(newLine);

            if (!string.IsNullOrWhiteSpace(profileName))
            {
                _ = sb.Append(SharedGlobalStrings.mProfile()).Append(Data.Separators[SharedData.Separator.Colon]).Append(profileName).Append(newLine);
            }

            if (!string.IsNullOrWhiteSpace(info.InvoiceId))
            {
                _ = sb.Append(SharedGlobalStrings.mInvoiceNumber()).Append(Data.Separators[SharedData.Separator.Colon]).Append(info.InvoiceId).Append(newLine);
            }

            if (!string.IsNullOrWhiteSpace(info.InvoiceSellerName))
            {
                _ = sb.Append(SharedGlobalStrings.mSenderOfInvoice()).Append(Data.Separators[SharedData.Separator.Colon]).Append(info.InvoiceSellerName).Append(newLine);
            }

            _ = sb.Append(newLine);
            _ = sb.Append(SharedGlobalStrings.mValidation()).Append(Data.Separators[SharedData.Separator.Colon]).Append(ValidationTexts.GetSummary(v)).Append(newLine);
            if (!string.IsNullOrWhiteSpace(v.Scenario))
            {
                _ = sb.Append(SharedGlobalStrings.mScenario()).Append(Data.Separators[SharedData.Separator.Colon]).Append(v.Scenario).Append(string.IsNullOrWhiteSpace(v.PackageVersion) ? string.Empty : $" (v{v.PackageVersion})").Append(newLine);
            }

            // Errors are listed before warnings, and findings of any other severity are left out
            // of both the list and the count.
            List<ValidationFinding> errors = [.. v.Findings.Where(A => A.Severity == ValidationSeverity.Error), .. v.Findings.Where(A => A.Severity == ValidationSeverity.Warning)];
            if (errors.Count > 0)
            {
                _ = sb.Append(newLine).Append(SharedGlobalStrings.mIssues()).Append(':').Append(newLine);
                // Rule text is preferred, and RuleId is shown when it is blank.
                foreach (ValidationFinding f in errors.Take(maxFindings))
                {
                    _ = sb.Append(SharedGlobalStrings.mBullet()).Append(ValidationTexts.GetSeverityText(f.Severity)).Append(' ').Append(string.IsNullOrWhiteSpace(f.Rule) ? f.RuleId : f.Rule).Append(Data.Separators[SharedData.Separator.Colon]).Append(ValidationTexts.GetFindingText(f)).Append(newLine);
                }

                // Counts findings not shown here plus those already dropped upstream. Example: 14
                // findings, maxFindings 10 and FindingsTruncated 3 give 14 − 10 + 3 = 7. With 6
                // findings and FindingsTruncated 0, the result is 0 and no "more" line is written.
                int remaining = errors.Count - Math.Min(maxFindings, errors.Count) + v.FindingsTruncated;
                if (remaining > 0)
                {
                    _ = sb.Append(string.Format(SharedGlobalStrings.mAndMoreIssues(), remaining)).Append(newLine);
                }
            }

            _ = sb.Append(newLine).Append(SharedGlobalStrings.mInvalidInvoiceHtmlAttachmentHint());
            return sb.ToString();
        }

        // Test seam: when non-null, the recipients list, subject and body are passed
        // here instead of actually sending mail.
        public static Action<List<string>, string, string>? SendOverrideForTesting { get; set; }

        // Sends a notification mail to comma- or semicolon-separated recipients.
        // Does nothing when no recipient remains.
        private static void SendAxpNotificationMail(string recipients, string subject, string body, IEnumerable<string>? attachments)
        {
            // Splits on commas and semicolons, trims, and drops blanks. For example, "a; ;b,"
            // becomes the list a, b.
            List<string> tos = [.. recipients.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(A => A.Trim()).Where(A => A.Length > 0)];

            if (tos.Count == 0)
            {
                return;
            }

            // The override runs before the account lookup and the pause, and it does not receive
            // the attachments.
            if (SendOverrideForTesting != null)
            {
                SendOverrideForTesting(tos, subject, body);
                return;
            }

            // The account is chosen on every send, so changes to the options take effect on the
            // next mail.
            SendSettings settings = GetNotificationAccount();

            if (settings.AccountType == SendSettings.AccountTypes.ExchangeOnline)
            {
                EmailSenderGraph.Send(settings, tos, subject, body, false, attachments, out _);
            }
            else
            {
                EmailSenderSMTP.Send(settings, tos, subject, body, false, attachments, out _);
            }

            // Pause after sending so a burst of notifications does not overload the mail server.
            EmailPauseHelper.PauseAfterSending(settings);
        }

        // Uses the notification account when it is configured; otherwise falls back
        // to the transmission account.
        public static SendSettings GetNotificationAccount()
        {
            SendSettings notifications = Options.Instance.Notifications;
            return GetIsAccountConfigured(notifications) ? notifications : Options.Instance.Transmissions;
        }

        /// <summary>
        /// An ExchangeOnline account counts as configured when it has a non-blank Username. Any
        /// other account type needs a non-blank Host. A null settings object is never configured.
        /// </summary>
        public static bool GetIsAccountConfigured(SendSettings? settings)
        {
            if (settings == null)
            {
                return false;
            }

            if (settings.AccountType == SendSettings.AccountTypes.ExchangeOnline)
            {
                return !string.IsNullOrWhiteSpace(settings.ExchangeOnline?.Username);
            }

            return !string.IsNullOrWhiteSpace(settings.Host);
        }
    }
}
