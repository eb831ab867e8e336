/*
 * Launches a configured external program, filling the placeholders in its parameter template with
 * the destination path, its parent directory and file name, or with nothing when no file is given.
 * Both launch methods return true without starting anything when RunProgram is off or
 * ProgramFullPath is blank. They resolve the program through Watcher.ExpandPath and start it
 * without waiting for it to exit. On any exception they log it and return false with its message.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace MelroLia
{
    public class ExecutionManager
    {
        public enum ProgramParamProperty
        {
            Filename,
            ParentDirectory,
            PathIncludingFilename,
        }

        public bool RunProgram { get; set; } = false;
        public bool RunOnlyOnce { get; set; } = false;
        public bool RunHidden { get; set; } = true;
        public string ProgramFullPath { get; set; } = string.Empty;
        public string ProgramParameter { get; set; } = string.Empty;

        /// <summary>
        /// String.Replace matches these tokens exactly and case-sensitively, so a differently cased
        /// token stays in the arguments as typed.
        /// </summary>
        public const string cPlaceholderFullPath = "<PathIncludingFilename>";
        public const string cPlaceholderParentDirectory = "<ParentDirectory>";
        public const string cPlaceholderFilename = "<Filename>";


        public bool Execute(string destinationPath, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (!RunProgram || string.IsNullOrWhiteSpace(ProgramFullPath))
                return true;

            try
            {
                var parentDirectory = Path.GetDirectoryName(destinationPath) ?? string.Empty;
                // The trailing separator follows the directory's own style, so "C:\data\in\a.txt"
                // yields "C:\data\in\", while a directory with no backslash gets "/" appended.
                parentDirectory = parentDirectory.Contains('\\') ? parentDirectory + '\\' : parentDirectory + '/';
                var filename = Path.GetFileName(destinationPath);

                var pathIncludingFilename = destinationPath;
                // A single double quote anywhere in the template turns off automatic quoting for
                // all three values, leaving quoting entirely to the template.
                bool quotesAlreadyArePresent = ProgramParameter.Contains('\"');
                if (!quotesAlreadyArePresent)
                {
                    pathIncludingFilename = '\"' + pathIncludingFilename + '\"';       // add qoutes in case path contains spaces
                    parentDirectory = '\"' + parentDirectory + '\"';
                    filename = '\"' + filename + '\"';
                }

                var finalCommandLine = ProgramParameter.Replace(cPlaceholderFullPath, pathIncludingFilename)
                                                       .Replace(cPlaceholderParentDirectory, parentDirectory)
                                                       .Replace(cPlaceholderFilename, filename);
                if (!quotesAlreadyArePresent)
                    finalCommandLine = finalCommandLine.Replace("\"\"", string.Empty);   // remove not wanted adjacent quote pairs - if any


                ProcessStartInfo startInfo = new ProcessStartInfo { UseShellExecute = false, CreateNoWindow = RunHidden, 
                                                                    WindowStyle = RunHidden ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal, 
                                                                    Arguments = finalCommandLine,
                                                                    FileName = Watcher.ExpandPath(ProgramFullPath) };
                // Disposing releases only the Process handle; the started program keeps running
                // and its exit code is never read.
                using (Process p = new Process() { StartInfo = startInfo })
                {
                    p.Start();
                }
                return true;
            }
            catch (Exception exception)
            {
                // The inner exception's message is preferred because it usually names the
                // underlying cause rather than a wrapper.
                errorMessage = (exception.InnerException ?? exception).Message;
                ErrorLog.Instance.Add(new ErrorLogItem(exception));
                return false;
            }
        }


        // Launch the program without any file.
        // The placeholders resolve to empty strings.
        public bool ExecuteWithoutFile(out string errorMessage)
        {
            errorMessage = string.Empty;

            if (!RunProgram || string.IsNullOrWhiteSpace(ProgramFullPath))
                return true;

            try
            {
                // Values are not quoted here, so each placeholder simply vanishes and any spaces
                // or quotes written around it in the template remain in the arguments.
                var finalCommandLine = ProgramParameter.Replace(cPlaceholderFullPath, string.Empty)
                                                       .Replace(cPlaceholderParentDirectory, string.Empty)
                                                       .Replace(cPlaceholderFilename, string.Empty);

                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    UseShellExecute = false,
                    CreateNoWindow = RunHidden,
                    WindowStyle = RunHidden ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal,
                    Arguments = finalCommandLine,
                    FileName = Watcher.ExpandPath(ProgramFullPath)
                };
                using (Process p = new Process() { StartInfo = startInfo })
                {
                    p.Start();
                }
                return true;
            }
            catch (Exception exception)
            {
                errorMessage = (exception.InnerException ?? exception).Message;
                ErrorLog.Instance.Add(new ErrorLogItem(exception));
                return false;
            }
        }
    }
} // of namespace
