using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelroLia
{
    public class Watcher
    {
        /// <summary>Search prefix of the draft-sent notification files (name: id.suffix.json).</summary>
        public const string cTriggerFilePrefixDraftSentNotification = "*.";
        public Watcher()
        {
        }

        /// <summary>
        /// Liefert alle Kandidatendateien eines Profils.
        /// </summary>
        public static List<string> GetCandidateFiles(Profile profile, bool includeMoveTargetFolders = false)
        {
            List<string> lFiles = new List<string>();
            if (profile?.MonitoredFolders?.Folders == null)
            {
                return lFiles;
            }
            string sTypeExtension = ProcessingModeHelper.GetAcceptedExtension(profile.General.ProcessingMode);
            string sPattern = "*" + sTypeExtension;

            foreach (MonitoredFolder oFolder in profile.MonitoredFolders.Folders)
            {
                if (oFolder == null || string.IsNullOrWhiteSpace(oFolder.Path))
                {
                    continue;
                }
                string sPath = ExpandPath(oFolder.Path);
                if (!Directory.Exists(sPath))
                {
                    continue;
                }
                try
                {
                    List<string> lMoveTargetFolders = oFolder.IncludeSubfolders && !includeMoveTargetFolders
                        ? MoveTargetFolder.GetFoldersInside(sPath)
                        : null;
                    if (lMoveTargetFolders == null || lMoveTargetFolders.Count == 0)
                    {
                        lFiles.AddRange(Directory.EnumerateFiles(sPath, sPattern, oFolder.IncludeSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));
                    }
                    else
                    {
                        lFiles.AddRange(Directory.EnumerateFiles(sPath, sPattern, oFolder.IncludeSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                            .Where(f => !MoveTargetFolder.IsInAny(Path.GetDirectoryName(f), lMoveTargetFolders)));
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.Instance.Add(new ErrorLogItem(ex));
                }
            }
            return lFiles.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        public static string ExpandPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return path ?? string.Empty;
            }
            return DriveMappingResolver.Instance.Resolve(Environment.ExpandEnvironmentVariables(path));
        }

        /// <summary>
        /// Returns the watched folders of a profile, including their subfolders when
        /// configured, but leaving out folders that lie inside a move-target folder.
        /// </summary>
        public static List<string> GetCandidateFolders(Profile profile, Action keepAlive = null)
        {
            List<string> lFolders = new List<string>();
            if (profile?.MonitoredFolders?.Folders == null)
            {
                return lFolders;
            }

            foreach (MonitoredFolder oFolder in profile.MonitoredFolders.Folders)
            {
                if (oFolder == null || string.IsNullOrWhiteSpace(oFolder.Path))
                {
                    continue;
                }
                string sPath = ExpandPath(oFolder.Path);
                if (!Directory.Exists(sPath))
                {
                    continue;
                }
                lFolders.Add(sPath);

                if (oFolder.IncludeSubfolders)
                {
                    try
                    {
                        List<string> lMoveTargetFolders = MoveTargetFolder.GetFoldersInside(sPath);
                        foreach (string sSubFolder in Directory.EnumerateDirectories(sPath, "*", SearchOption.AllDirectories))
                        {
                            keepAlive?.Invoke();
                            if (!MoveTargetFolder.IsInAny(sSubFolder, lMoveTargetFolders))
                            {
                                lFolders.Add(sSubFolder);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.Instance.Add(new ErrorLogItem(ex));
                    }
                }
            }
            return lFolders.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }
        public static List<string> GetCandidateFilesInFolder(string folderPath, Profile profile)
        {
            string sExtension = ProcessingModeHelper.GetAcceptedExtension(profile.General.ProcessingMode);
            return GetFilesInFolder(folderPath, "*" + sExtension);
        }
        public static List<string> GetAllInvoiceFilesInFolder(string folderPath)
        {
            List<string> lFiles = GetFilesInFolder(folderPath, "*" + Constants.ORIGINALFILE);
            lFiles.AddRange(GetFilesInFolder(folderPath, "*" + Constants.ZUGFERDFILE));
            return lFiles.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }
        private static List<string> GetFilesInFolder(string path, string filter)
        {
            List<string> lFiles = new List<string>();
            try
            {
                if (Directory.Exists(path))
                {
                    lFiles.AddRange(Directory.EnumerateFiles(path, filter, SearchOption.TopDirectoryOnly));
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex));
            }
            return lFiles;
        }
    }
}
