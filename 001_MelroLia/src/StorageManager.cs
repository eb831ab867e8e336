using System.Text;
using System.Text.RegularExpressions;

namespace MelroLia
{
    /// <summary>
    /// Where a task stores its result: a fixed folder (or the folder of the current file), generated
    /// subfolders and a file name pattern, each with placeholders, plus what to do if the file exists.
    /// </summary>
    public class StorageManager
    {
        public enum FileExistsOption
        {
            AddNumbering,
            Overwrite,
            Cancel,
            AddDateProcessed,
            AddTimeProcessed,
            SkipTask
        }

        private TaskType _TaskType;
        private string _FixedPath = string.Empty;
        private string _Subfolders = string.Empty;
        private string _Filename = DefaultPathPattern();
        private FileExistsOption _ExistsOption = FileExistsOption.AddNumbering;

        public TaskType TaskType
        {
            get { return _TaskType; }
            set { _TaskType = value; }
        }

        /// <summary>Target folder pattern; empty means the folder of the current file.</summary>
        public string FixedPath
        {
            get { return _FixedPath; }
            set { _FixedPath = value ?? string.Empty; }
        }

        /// <summary>Subfolder pattern below the target folder, e.g. {InvoiceDateYear4}\{SellerName}.</summary>
        public string Subfolders
        {
            get { return _Subfolders; }
            set { _Subfolders = value ?? string.Empty; }
        }

        /// <summary>File name pattern without extension; empty means the name of the current file.</summary>
        public string Filename
        {
            get { return _Filename; }
            set { _Filename = value ?? string.Empty; }
        }

        public FileExistsOption ExistsOption
        {
            get { return _ExistsOption; }
            set { _ExistsOption = value; }
        }

        /// <summary>
        /// The default file name pattern: the name of the current file.
        /// </summary>
        public static string DefaultPathPattern()
        {
            return "{" + FileProperties.FileName + "}";
        }

        /// <summary>
        /// Gets the full target path (folder, subfolders, file name and extension) for the given invoice.
        /// </summary>
        public string GetStoragePathCombined(StorageManagerConfig config)
        {
            InvoiceFileInfo info = config.InvoiceFileInfo;
            info.CurrentPath.TryGetValue(config.InvoiceFileExtension, out InvoiceFileInfo.PathParts current);

            string folder = string.IsNullOrWhiteSpace(FixedPath)
                ? current?.FolderPath ?? string.Empty
                : SanitizeFolderPath(Replace(FixedPath, config));

            string subfolders = GetSubfolders(Subfolders, config);
            if (!string.IsNullOrEmpty(subfolders))
            {
                folder = Path.Combine(folder, subfolders);
            }

            string fileName;
            string extension;
            switch (TaskType)
            {
                case TaskType.SaveAttachments:
                    fileName = Path.GetFileNameWithoutExtension(config.AttachmentName ?? string.Empty);
                    extension = Path.GetExtension(config.AttachmentName ?? string.Empty);
                    break;
                case TaskType.SaveExtract:
                    fileName = ReplaceFileName(config, current);
                    extension = ".csv";
                    break;
                case TaskType.SaveAsPDFFile:
                    fileName = ReplaceFileName(config, current);
                    extension = ".pdf";
                    break;
                case TaskType.SaveValidationReport:
                    fileName = ReplaceFileName(config, current);
                    extension = config.ValidationReportExtension ?? string.Empty;
                    break;
                default:
                    fileName = ReplaceFileName(config, current);
                    extension = current?.GetExtension() ?? string.Empty;
                    break;
            }

            if (extension.Length > 0 && !extension.StartsWith("."))
            {
                extension = "." + extension;
            }

            if (extension.Length > 0 && fileName.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
            {
                fileName = fileName.Substring(0, fileName.Length - extension.Length);
            }

            return DriveMappingResolver.Instance.Resolve(Path.Combine(folder, fileName + extension));
        }

        /// <summary>
        /// Resolves the placeholders of a subfolder pattern and returns a relative folder path.
        /// </summary>
        public string GetSubfolders(string subfolders, StorageManagerConfig config)
        {
            if (string.IsNullOrWhiteSpace(subfolders)) { return string.Empty; }

            return SanitizeFolderPath(Replace(subfolders, config)).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        /// <summary>
        /// Normalizes the path patterns of this storage (folder and subfolders). The file name remains untouched.
        /// </summary>
        public void NormalizePathPatterns()
        {
            FixedPath = NormalizePathPattern(FixedPath);
            Subfolders = NormalizePathPattern(Subfolders);
        }

        /// <summary>
        /// Replaces the directory separators outside of placeholders ({...}) with the separator of this system
        /// and trims surrounding blanks, so that patterns written on Windows work here and vice versa.
        /// </summary>
        public static string NormalizePathPattern(string pattern)
        {
            if (string.IsNullOrEmpty(pattern)) { return pattern ?? string.Empty; }

            StringBuilder sb = new StringBuilder(pattern.Length);
            int depth = 0;
            foreach (char c in pattern.Trim())
            {
                if (c == '{') { depth++; }
                else if (c == '}' && depth > 0) { depth--; }

                sb.Append(depth == 0 && (c == '\\' || c == '/') ? Path.DirectorySeparatorChar : c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Removes control characters (e.g. line breaks, tabs) from a given text.
        /// </summary>
        public static string RemoveControlCharacters(string text)
        {
            if (string.IsNullOrEmpty(text)) { return text ?? string.Empty; }

            return new string(text.Where(c => !char.IsControl(c)).ToArray());
        }

        /// <summary>
        /// Cleans a resolved folder path: removes control and invalid characters, blanks and dots at the
        /// end of each folder name and empty folder names.
        /// </summary>
        public static string SanitizeFolderPath(string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath)) { return string.Empty; }

            string path = NormalizePathPattern(RemoveControlCharacters(folderPath));
            char[] invalid = Path.GetInvalidPathChars().Concat(new[] { '*', '?', '"', '<', '>', '|' }).ToArray();

            string root = string.Empty;
            if (Path.IsPathRooted(path))
            {
                root = Path.GetPathRoot(path) ?? string.Empty;
                path = path.Substring(root.Length);
            }

            IEnumerable<string> parts = path.Split(Path.DirectorySeparatorChar)
                .Select(p => new string(p.Where(c => !invalid.Contains(c) && c != ':').ToArray()).Trim().TrimEnd('.'))
                .Where(p => p.Length > 0);

            return root + string.Join(Path.DirectorySeparatorChar.ToString(), parts);
        }

        /// <summary>
        /// Appends the first free number to the file name, e.g. Invoice_1.pdf, Invoice_2.pdf …
        /// </summary>
        public static string GetFilenameWithNumber(string filePath)
        {
            string folder = Path.GetDirectoryName(filePath) ?? string.Empty;
            string name = Path.GetFileNameWithoutExtension(filePath);
            string extension = Path.GetExtension(filePath);

            for (int n = 1; ; n++)
            {
                string candidate = Path.Combine(folder, $"{name}_{n}{extension}");
                if (!File.Exists(candidate)) { return candidate; }
            }
        }

        /// <summary>
        /// Appends the processed date (AddDateProcessed) or date and time (AddTimeProcessed) to the file name;
        /// if that file exists as well, a number is appended.
        /// </summary>
        public static string GetFilenameWithDateProcessed(string filePath, FileExistsOption existsOption, DateTime processedDate)
        {
            string format = existsOption == FileExistsOption.AddTimeProcessed ? "yyyy-MM-dd_HH-mm-ss" : "yyyy-MM-dd";
            string folder = Path.GetDirectoryName(filePath) ?? string.Empty;
            string candidate = Path.Combine(folder, Path.GetFileNameWithoutExtension(filePath) + "_" + processedDate.ToString(format, System.Globalization.CultureInfo.InvariantCulture) + Path.GetExtension(filePath));

            return File.Exists(candidate) ? GetFilenameWithNumber(candidate) : candidate;
        }

        private string ReplaceFileName(StorageManagerConfig config, InvoiceFileInfo.PathParts current)
        {
            string fileName = string.IsNullOrWhiteSpace(Filename) ? string.Empty : Replace(Filename, config);
            fileName = FilePropertyReader.GetPropertyWithoutInvalidCharacters(RemoveControlCharacters(fileName))?.Trim(' ', '.') ?? string.Empty;

            return fileName.Length > 0 ? fileName : current?.GetFileNameWithoutExtension() ?? string.Empty;
        }

        private static string Replace(string pattern, StorageManagerConfig config)
        {
            if (string.IsNullOrEmpty(pattern)) { return string.Empty; }

            return MappingReplacer.ReplaceMappings(
                PropertyPlaceHolderHelper.GetWithInvoicePropertiesReplaced(
                    PropertyPlaceHolderHelper.GetWithFilePropertiesReplaced(pattern, config.InvoiceFileInfo, config.ProcessedDate), out _),
                config.InvoiceFileInfo, config.ProcessedDate);
        }
    }

    /// <summary>
    /// The invoice and the moment a storage path is resolved for.
    /// </summary>
    public class StorageManagerConfig
    {
        public InvoiceFileInfo InvoiceFileInfo { get; set; }
        public DateTime ProcessedDate { get; set; }
        public InvoiceFileExtensions InvoiceFileExtension { get; set; }
        /// <summary>Name of the attachment being saved (SaveAttachments).</summary>
        public string AttachmentName { get; set; }
        /// <summary>Extension of the validation report being saved (SaveValidationReport).</summary>
        public string ValidationReportExtension { get; set; }
    }
}
