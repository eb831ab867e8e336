using System;
using System.Collections.Generic;
using System.IO;
using static MelroLia.TaskSettingsPrint;
using static ELRENEXServices.Services.TaskSettingsService;

namespace MelroLia
{
    /// <summary>
    /// Creates the printable visualization PDF of a processed invoice from the files that belong to it.
    /// </summary>
    public static class InvoiceVisualization
    {
        /// <summary>
        /// Temp folders older than this are removed lazily.
        /// </summary>
        public static readonly TimeSpan StaleFolderAge = TimeSpan.FromDays(1);
        /// <summary>Outcome of <see cref="TryCreate"/>.</summary>
        public enum Outcome
        {
            Created,
            NoInvoiceData,
            FileNotFound,
            Failed
        }

        /// <summary>
        /// Produces the visualization PDF for <paramref name="info"/> from the first candidate file
        /// that can be read and carries the same invoice id. <paramref name="header"/> holds the
        /// print header settings.
        /// </summary>
        public static Outcome TryCreate(InvoiceFileInfo info, AdditionalXMLPrintSettings header, out string pdfPath, out string detail)
        {
            pdfPath = string.Empty;
            detail = string.Empty;

            if (info == null || !info.HasInvoiceData)
            {
                return Outcome.NoInvoiceData;
            }

            string hint = string.Empty;
            List<string> candidates = GetCandidatePaths(info);

            foreach (string candidate in candidates)
            {
                try
                {
                    if (!File.Exists(candidate))
                    {
                        continue;
                    }

                    lock (InvoicePropertyReader.SyncRoot)
                    {
                        FileData fdata;
                        string dataErr;
                        if (!FileDataProvider.Instance.TryGetFileData(candidate, out fdata, out dataErr))
                        {
                            if (candidate == candidates[0])
                            {
                                hint = dataErr;
                            }

                            continue;
                        }

                        if (!InvoicePropertyReader.Instance.TrySetCurrentInvoice(fdata.XMLFileContent, out dataErr))
                        {
                            if (candidate == candidates[0])
                            {
                                hint = dataErr;
                            }

                            continue;
                        }

                        // Only a file with the same invoice id is used.
                        string currentId = InvoicePropertyReader.Instance.GetPropertyValue(InvoiceProperties.InvoiceId) ?? string.Empty;

                        if (!string.Equals(currentId, info.InvoiceId ?? string.Empty, StringComparison.Ordinal))
                        {
                            continue;
                        }

                        DeleteStaleFolders(AppData.GetTempPath(TaskData.cUserPath_InvoiceVisualization), DateTime.UtcNow);

                        XMLPrintHelper pdfHelper = new XMLPrintHelper();
                        string pdfErr;

                        if (pdfHelper.TryCreatePrintableXMLFile(header, out pdfPath, out pdfErr))
                        {
                            return Outcome.Created;
                        }

                        detail = pdfErr;
                        return Outcome.Failed;
                    }
                }
                catch (Exception ex)
                {
                    if (candidate == candidates[0])
                    {
                        hint = ex.Message;
                    }

                    ErrorLog.Instance.Add(new ErrorLogItem(ex, candidate));
                }
            }

            if (!string.IsNullOrEmpty(hint))
            {
                detail = hint;
                return Outcome.Failed;
            }

            detail = candidates.Count > 0 ? candidates[0] : string.Empty;
            return Outcome.FileNotFound;
        }

        /// <summary>
        /// The local files that may hold the invoice of <paramref name="info"/>, in priority order:
        /// the current path of the original file type, the current path of the other file type,
        /// and every rooted XML/PDF path mentioned in the result texts of successful, non-draft
        /// processed items.
        /// </summary>
        public static List<string> GetCandidatePaths(InvoiceFileInfo info)
        {
            List<string> candidates = new List<string>();

            if (info?.CurrentPath == null)
            {
                return candidates;
            }

            Action<string> addVerifiedCandidate = (path) =>
            {
                string referenced = (path ?? string.Empty).Trim();

                if (referenced.Length < 4)
                {
                    return;
                }

                string extension = string.Empty;

                try
                {
                    if (!Path.IsPathRooted(referenced))
                    {
                        return;
                    }

                    extension = Path.GetExtension(referenced);
                }
                catch
                {
                    return;
                }

                if (!extension.Equals(cFileExtension_XML_file, StringComparison.OrdinalIgnoreCase) && !extension.Equals(cFileExtension_PDF_file, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                if (!candidates.Exists((referencedPath) => string.Equals(referencedPath, referenced, StringComparison.OrdinalIgnoreCase)))
                {
                    candidates.Add(referenced);
                }
            };

            Func<InvoiceFileExtensions, string> currentPathOf = (fileType) =>
            {
                InvoiceFileInfo.PathParts pathParts;

                if (!info.CurrentPath.TryGetValue(fileType, out pathParts) || pathParts == null || string.IsNullOrEmpty(pathParts.FileName))
                {
                    return string.Empty;
                }

                return pathParts.GetFullPath();
            };

            // 1) The current paths: original file type first, then the other one.
            addVerifiedCandidate(currentPathOf(info.OriginalFileType));

            InvoiceFileExtensions otherFileType = info.OriginalFileType != InvoiceFileExtensions.xml
                ? InvoiceFileExtensions.xml
                : InvoiceFileExtensions.pdf;

            addVerifiedCandidate(currentPathOf(otherFileType));

            // 2) Paths mentioned by successful processing results.
            if (info.ProcessedItems != null)
            {
                foreach (ProcessedItem item in info.ProcessedItems)
                {
                    if (item == null || item.Status != ProcessedItem.ResultStatus.Success || item.SavedAsDraft || string.IsNullOrWhiteSpace(item.ResultText))
                    {
                        continue;
                    }

                    foreach (string resultLine in item.ResultText.Split('\n'))
                    {
                        addVerifiedCandidate(resultLine);
                    }
                }
            }

            return candidates;
        }

        /// <summary>Escapes text for use in the print header.</summary>
        public static string EscapeHeaderText(string text)
        {
            return (text ?? string.Empty).Replace("#", "##");
        }

        /// <summary>
        /// Removes folders directly below <paramref name="visualizationRoot"/> whose last write time
        /// is at least <see cref="StaleFolderAge"/> before <paramref name="nowUtc"/>. Folders that
        /// cannot be removed are left for a later run. Returns the number of folders removed; a
        /// missing or unreadable root returns 0.
        /// </summary>
        public static int DeleteStaleFolders(string visualizationRoot, DateTime nowUtc)
        {
            int removedFolders = 0;

            try
            {
                if (string.IsNullOrEmpty(visualizationRoot) || !Directory.Exists(visualizationRoot))
                {
                    return 0;
                }

                foreach (string dayFolder in Directory.GetDirectories(visualizationRoot))
                {
                    try
                    {
                        if (nowUtc - Directory.GetLastWriteTimeUtc(dayFolder) < StaleFolderAge)
                        {
                            continue;
                        }

                        Directory.Delete(dayFolder, true);
                        removedFolders++;
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            return removedFolders;
        }
    }
}
