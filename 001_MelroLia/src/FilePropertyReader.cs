/*
 * Turns named file properties into strings for a given invoice file: its path and name parts, its
 * created and modified dates, the processing date and the user name. The constructor takes the
 * file info and a fixed processing date, and indexes the parent folder names innermost first.
 * GetPropertyValue switches on the requested property and sends the partial-name and parent-level
 * cases, with their regex groups, to the private helpers. Every result from GetPropertyValue has
 * invalid path characters replaced and is trimmed. The static helpers give the extraction subset,
 * sanitise text meant as a path part, and map each property to its display description.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace MelroLia;

/// <summary>
/// Each instance is bound to one file and one processing date, so build a new reader for each file
/// rather than reusing one.
/// </summary>
public class FilePropertyReader
{
    /// <summary>
    /// Every Todays* property reads this stored value instead of the clock, so all properties read
    /// from one reader agree on the same moment even when the calls are spread out in time.
    /// </summary>
    private DateTime mProcessedDate = DateTime.MinValue;
    public const string cRegexForMarker = "<RegexFor>";
    public const string cRegexPatternMarker = "<RegexPattern>";
    public const string cRegexEndMarker = "<RegexEnd>";
    private InvoiceFileInfo mInvoiceFileInfo = new InvoiceFileInfo();
    /// <summary>
    /// Maps level to folder name, with 1 as the innermost folder; the constructor fills it and
    /// GetParentPathPart reads it.
    /// </summary>
    private Dictionary<int, string> mParentFolderNameLookupDictionary = new Dictionary<int, string>();

    public FilePropertyReader(InvoiceFileInfo invoiceFileInfo, DateTime processedDate)
    {
        mInvoiceFileInfo = invoiceFileInfo;
        mProcessedDate = processedDate;
        // Keys start at 1, so level 0, which an unparsable argument produces, never matches an
        // entry.
        int index = 1;
        // For a folder path "C:\Data\In" on Windows, trimming and splitting give C:, Data, In;
        // after reversing, 1 is "In", 2 is "Data" and 3 is "C:". The path is taken from the entry
        // for OriginalFileType, the same one GetPropertyValue reads, and the counter only goes up,
        // so no key repeats.
        mInvoiceFileInfo.CurrentPath[mInvoiceFileInfo.OriginalFileType].FolderPath
            .Trim(Path.DirectorySeparatorChar)
            .Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries)
            .Reverse()
            .ToList()
            .ForEach(folder => mParentFolderNameLookupDictionary.Add(index++, folder));
    }

    /// <summary>
    /// The args are the match groups of the placeholder that named this property: group 2 is the
    /// start or level and group 3 is the length, and only the FileNamePartL, FileNamePartR and
    /// ParentFolderNameOfLevel cases read them. A property with no case here gives an empty string.
    /// </summary>
    public string GetPropertyValue(FileProperties property, GroupCollection args = null)
    {
        string returnValue = string.Empty;
        switch (property)
        {
            case FileProperties.PathIncludingFileName:
                returnValue = mInvoiceFileInfo.CurrentPath[mInvoiceFileInfo.OriginalFileType].GetFullPath();
                break;
            case FileProperties.FolderName:
                returnValue = mInvoiceFileInfo.CurrentPath[mInvoiceFileInfo.OriginalFileType].GetFolderName();
                break;
            case FileProperties.FolderPath:
                returnValue = mInvoiceFileInfo.CurrentPath[mInvoiceFileInfo.OriginalFileType].FolderPath;
                break;
            case FileProperties.FileNameForExtraction:
            case FileProperties.FileName:
                returnValue = mInvoiceFileInfo.CurrentPath[mInvoiceFileInfo.OriginalFileType].GetFileNameWithoutExtension();
                break;
            case FileProperties.FileNamePartL:
                returnValue = GetPartOfFileName(mInvoiceFileInfo.CurrentPath[mInvoiceFileInfo.OriginalFileType].GetFileNameWithoutExtension(), args);
                break;
            case FileProperties.FileNamePartR:
                returnValue = GetPartOfFileNameFromRight(mInvoiceFileInfo.CurrentPath[mInvoiceFileInfo.OriginalFileType].GetFileNameWithoutExtension(), args);
                break;
            case FileProperties.ParentFolderNameOfLevel:
                returnValue = GetParentPathPart(args);
                break;
            case FileProperties.PathSeparatorStandard:
                returnValue = Path.DirectorySeparatorChar.ToString();
                break;
            case FileProperties.FileCreatedYear4:
                returnValue = mInvoiceFileInfo.DateCreated.Year.ToString();
                break;
            case FileProperties.FileCreatedYear2:
                // This keeps every character after the first two of the year's text, so a
                // four-digit year gives its last two digits.
                returnValue = mInvoiceFileInfo.DateCreated.Year.ToString().Substring(2);
                break;
            case FileProperties.FileCreatedMonth:
                returnValue = mInvoiceFileInfo.DateCreated.Month.ToString("00");
                break;
            case FileProperties.FileCreatedMonthName:
                // The "MMMM" and "MMM" formats take the month name from the current culture, so
                // these values change with the language settings of the process.
                returnValue = mInvoiceFileInfo.DateCreated.ToString("MMMM");
                break;
            case FileProperties.FileCreatedMonthNameAbbreviated:
                returnValue = mInvoiceFileInfo.DateCreated.ToString("MMM");
                break;
            case FileProperties.FileCreatedDay:
                returnValue = mInvoiceFileInfo.DateCreated.Day.ToString("00");
                break;
            case FileProperties.FileCreatedHour:
                returnValue = mInvoiceFileInfo.DateCreated.Hour.ToString("00");
                break;
            case FileProperties.FileCreatedMinute:
                returnValue = mInvoiceFileInfo.DateCreated.Minute.ToString("00");
                break;
            case FileProperties.FileCreatedSecond:
                returnValue = mInvoiceFileInfo.DateCreated.Second.ToString("00");
                break;

            case FileProperties.FileModifiedYear4:
                returnValue = mInvoiceFileInfo.DateModified.Year.ToString();
                break;
            case FileProperties.FileModifiedYear2:
                returnValue = mInvoiceFileInfo.DateModified.Year.ToString().Substring(2);
                break;
            case FileProperties.FileModifiedMonth:
                returnValue = mInvoiceFileInfo.DateModified.Month.ToString("00");
                break;
            case FileProperties.FileModifiedMonthName:
                returnValue = mInvoiceFileInfo.DateModified.ToString("MMMM");
                break;
            case FileProperties.FileModifiedMonthNameAbbreviated:
                returnValue = mInvoiceFileInfo.DateModified.ToString("MMM");
                break;
            case FileProperties.FileModifiedDay:
                returnValue = mInvoiceFileInfo.DateModified.Day.ToString("00");
                break;
            case FileProperties.FileModifiedHour:
                returnValue = mInvoiceFileInfo.DateModified.Hour.ToString("00");
                break;
            case FileProperties.FileModifiedMinute:
                returnValue = mInvoiceFileInfo.DateModified.Minute.ToString("00");
                break;
            case FileProperties.FileModifiedSecond:
                returnValue = mInvoiceFileInfo.DateModified.Second.ToString("00");
                break;

            // These cases use the processing date given to the constructor, not the actual current
            // date.
            case FileProperties.TodaysYear4:
                returnValue = mProcessedDate.Year.ToString();
                break;
            case FileProperties.TodaysYear2:
                returnValue = mProcessedDate.Year.ToString().Substring(2);
                break;
            case FileProperties.TodaysMonth:
                returnValue = mProcessedDate.Month.ToString("00");
                break;
            case FileProperties.TodaysMonthName:
                returnValue = mProcessedDate.ToString("MMMM");
                break;
            case FileProperties.TodaysMonthNameAbbreviated:
                returnValue = mProcessedDate.ToString("MMM");
                break;
            case FileProperties.TodaysDay:
                returnValue = mProcessedDate.Day.ToString("00");
                break;
            case FileProperties.TodaysHour:
                returnValue = mProcessedDate.Hour.ToString("00");
                break;
            case FileProperties.TodaysMinute:
                returnValue = mProcessedDate.Minute.ToString("00");
                break;
            case FileProperties.TodaysSecond:
                returnValue = mProcessedDate.Second.ToString("00");
                break;

            case FileProperties.WindowsUserName:
                returnValue = Environment.UserName;
                break;
        }
        // Each result, including one from a date or the user name, has every character
        // Path.GetInvalidPathChars reports turned into '-' and then loses surrounding whitespace,
        // so it can be placed inside a path.
        foreach (char invalidChar in Path.GetInvalidPathChars())
        {
            returnValue = returnValue.Replace(invalidChar, '-');
        }
        return returnValue.Trim();
    }

    /// <summary>
    /// Returns an Array of file properties that are supported by file extraction
    /// </summary>
    public static FileProperties[] GetFilePropertiesForExtraction()
    {
        // A new array is built on each call, so a caller may change it without affecting later
        // calls.
        FileProperties[] properties = { FileProperties.FolderPath, FileProperties.FolderName, FileProperties.FileNameForExtraction, FileProperties.PathIncludingFileName };
        return properties;
    }

    #region Utilities for FilePropertyReader
    /// <summary>
    /// Reads the level from group 2. A group that does not parse as an integer leaves the result at
    /// 0, which no dictionary key matches.
    /// </summary>
    private int ExtractFileIndex(GroupCollection args)
    {
        int returnValue = 0;
        if (args?[2] != null)
        {
            int.TryParse(args[2].ToString(), out returnValue);
        }
        return returnValue;
    }
    /// <summary>
    /// Gives (start, length) from groups 2 and 3. If either fails to parse it becomes 0, and the
    /// callers read 0 as "not given", not as a real position.
    /// </summary>
    private Tuple<int, int> ExtractStartLength(GroupCollection args)
    {
        int returnValueStart = 0;
        int returnValueLength = 0;
        if (args == null) { return Tuple.Create(0, 0); }
        if (args[2] != null)
        {
            int.TryParse(args[2].ToString(), out returnValueStart);
        }
        if (args[3] != null)
        {
            int.TryParse(args[3].ToString(), out returnValueLength);
        }
        return Tuple.Create(returnValueStart, returnValueLength);
    }

    /// <summary>
    /// Start is zero-based from the left. For "INV12345": start 3, length 2 gives "12"; start 0,
    /// length 3 gives "INV"; start 3, length 0 gives "12345" (to the end). With no args the whole
    /// name comes back unchanged.
    /// </summary>
    private string GetPartOfFileName(string fileName, GroupCollection args)
    {
        int start = 0, length = 0;
        var startLength = ExtractStartLength(args);
        if (args == null) { return fileName; }

        if (startLength.Item1 != 0 && startLength.Item2 != 0)
        {
            // get from position startLength.Start with length startLength.Length
            start = startLength.Item1;
            length = startLength.Item2;
        }
        else if (startLength.Item1 == 0)
        {
            // start at position 0;
            start = 0;
            // When start is 0 the length is used as given, so 0 for both values gives an empty
            // string.
            length = startLength.Item2;
        }
        else
        {
            // since we get the start and the end position is to the end of the string  
            start = startLength.Item1;
            length = Math.Max(0, fileName.Length - start); // calculate the end of the string
        }
        // The start is first limited to 0 through the name length, then the length is cut so the
        // substring never passes the end. For example, start 6, length 5 on "INV12345" gives "45".
        if (start < 0) { start = 0; }
        if (start > fileName.Length) { start = fileName.Length; }
        if (start + length > fileName.Length) { length = fileName.Length - start; }
        return fileName.Substring(start, length);
    }
    /// <summary>
    /// Positions are counted from the right end. For "INV12345" (length 8): start 5, length 2 gives
    /// index 3 and "12"; start 0, length 3 gives "345"; start 3, length 0 gives "345".
    /// </summary>
    private string GetPartOfFileNameFromRight(string fileName, GroupCollection args)
    {
        int start = 0, length = 0;
        var startLength = ExtractStartLength(args);
        if (args == null) { return fileName; }

        if (startLength.Item1 != 0 && startLength.Item2 != 0)
        {
            // get from position startLength.Start counted from the right with length startLength.Length
            start = fileName.Length - startLength.Item1;
            length = startLength.Item2;
        }
        else if (startLength.Item1 == 0)
        {
            // take the last startLength.Length characters
            start = fileName.Length - startLength.Item2;
            length = startLength.Item2;
        }
        else
        {
            // take everything from the start position counted from the right to the end of the string
            start = fileName.Length - startLength.Item1;
            // With only a start, the length equals the start, so the substring runs from that
            // point to the end of the name.
            length = startLength.Item1;
        }
        if (start < 0) { start = 0; }
        if (start > fileName.Length) { start = fileName.Length; }
        if (start + length > fileName.Length) { length = fileName.Length - start; }
        return fileName.Substring(start, length);
    }


    /// <summary>
    /// Returns the folder name at the requested level (1 = innermost) with whitespace trimmed. A
    /// level outside the stored range gives an empty string.
    /// </summary>
    private string GetParentPathPart(GroupCollection args)
    {
        string returnValue = string.Empty;
        int Index = ExtractFileIndex(args);
        if (mParentFolderNameLookupDictionary.ContainsKey(Index))
        {
            returnValue = (mParentFolderNameLookupDictionary[Index] ?? string.Empty).Trim();
        }
        return returnValue;
    }

    /// <summary>
    /// Returns a property without invalid characters
    /// </summary>
    /// <param name="property"></param>
    /// <returns></returns>
    public static string GetPropertyWithoutInvalidCharacters(string property)
    {
        // Null or empty input is returned unchanged, so a null argument gives null back.
        if (string.IsNullOrEmpty(property))
        {
            return property;
        }

        string returnValue = StorageManager.RemoveControlCharacters(property);
        if (returnValue.Length == 0)
        {
            return returnValue;
        }

        // Remember Format before
        bool isFormat = returnValue.Contains("#");

        // remove any dirPathSeparator at the start or end of the string and replace the remaining ones with '-'
        string[] dirPathSeparators = new string[] {"/","\\",":", Path.DirectorySeparatorChar.ToString(), Path.AltDirectorySeparatorChar.ToString(), Path.VolumeSeparatorChar.ToString(), Path.PathSeparator.ToString(), Path.DirectorySeparatorChar.ToString(), Path.AltDirectorySeparatorChar.ToString() };
        // The separators are handled one at a time, each stripped at both ends and then replaced
        // inside, so order matters. For "/a\" the "/" pass strips the front and the "\" pass
        // strips the back, leaving "a". For "\/a" the "/" pass turns the inner "/" into "-" before
        // the "\" pass strips the front, leaving "-a". Every entry is one character, so
        // Substring(1) removes exactly one separator on each loop.
        foreach (string separator in dirPathSeparators)
        {
            while (returnValue.StartsWith(separator))
            {
                returnValue = returnValue.Substring(1);
            }

            while (returnValue.EndsWith(separator))
            {
                returnValue = returnValue.Substring(0, returnValue.Length - 1);
            }
            returnValue = returnValue.Replace(separator, "-");
        }

        // replace '#' characters with '-' if the value was no format
        while (!isFormat && returnValue.Contains('#'))
        {
            // Replace changes every '#' at once, so the loop ends after its first pass.
            returnValue = returnValue.Replace('#', '-');
        }
        return returnValue;
    }


    #endregion

    /// <summary>
    /// Returns the description for the property
    /// </summary>
    /// <param name="fileProperty"></param>
    /// <returns></returns>
    public static string GetDescription(FileProperties fileProperty)
    {
        switch (fileProperty)
        {
            case FileProperties.PathIncludingFileName:
                return SharedGlobalStrings.Out_PathIncludingFileName();
            case FileProperties.FolderPath:
                return SharedGlobalStrings.Out_FolderPath();
            case FileProperties.FolderName:
                return SharedGlobalStrings.Out_FolderName();
            case FileProperties.FileNameForExtraction:
                return SharedGlobalStrings.Out_FileNameForExtraction();
            case FileProperties.FileName:
                return SharedGlobalStrings.Out_FileName();
            case FileProperties.FileNamePartL:
                return SharedGlobalStrings.Out_FileNamePartL_WITH_PARAMETERS();
            case FileProperties.FileNamePartR:
                return SharedGlobalStrings.Out_FileNamePartR_WITH_PARAMETERS();
            case FileProperties.ParentFolderNameOfLevel:
                return SharedGlobalStrings.Out_ParentFolderNameOfLevel_WITH_PARAMETERS();
            case FileProperties.PathSeparatorStandard:
                return SharedGlobalStrings.Out_PathSeparatorStandard();
            case FileProperties.FileCreatedYear4:
                return SharedGlobalStrings.Out_FileCreatedYear4();
            case FileProperties.FileCreatedYear2:
                return SharedGlobalStrings.Out_FileCreatedYear2();
            case FileProperties.FileCreatedMonth:
                return SharedGlobalStrings.Out_FileCreatedMonth();
            case FileProperties.FileCreatedMonthName:
                return SharedGlobalStrings.Out_FileCreatedMonthName();
            case FileProperties.FileCreatedMonthNameAbbreviated:
                return SharedGlobalStrings.Out_FileCreatedMonthNameAbbreviated();
            case FileProperties.FileCreatedDay:
                return SharedGlobalStrings.Out_FileCreatedDay();
            case FileProperties.FileCreatedHour:
                return SharedGlobalStrings.Out_FileCreatedHour();
            case FileProperties.FileCreatedMinute:
                return SharedGlobalStrings.Out_FileCreatedMinute();
            case FileProperties.FileCreatedSecond:
                return SharedGlobalStrings.Out_FileCreatedSecond();
            case FileProperties.FileModifiedYear4:
                return SharedGlobalStrings.Out_FileCreatedYear4();
            case FileProperties.FileModifiedYear2:
                return SharedGlobalStrings.Out_FileCreatedYear2();
            case FileProperties.FileModifiedMonth:
                return SharedGlobalStrings.Out_FileCreatedMonth();
            case FileProperties.FileModifiedMonthName:
                return SharedGlobalStrings.Out_FileCreatedMonthName();
            case FileProperties.FileModifiedMonthNameAbbreviated:
                return SharedGlobalStrings.Out_FileCreatedMonthNameAbbreviated();
            case FileProperties.FileModifiedDay:
                return SharedGlobalStrings.Out_FileCreatedDay();
            case FileProperties.FileModifiedHour:
                return SharedGlobalStrings.Out_FileCreatedHour();
            case FileProperties.FileModifiedMinute:
                return SharedGlobalStrings.Out_FileCreatedMinute();
            case FileProperties.FileModifiedSecond:
                return SharedGlobalStrings.Out_FileCreatedSecond();
            case FileProperties.TodaysYear4:
                return SharedGlobalStrings.Out_FileCreatedYear4();
            case FileProperties.TodaysYear2:
                return SharedGlobalStrings.Out_FileCreatedYear2();
            case FileProperties.TodaysMonth:
                return SharedGlobalStrings.Out_FileCreatedMonth();
            case FileProperties.TodaysMonthName:
                return SharedGlobalStrings.Out_FileCreatedMonthName();
            case FileProperties.TodaysMonthNameAbbreviated:
                return SharedGlobalStrings.Out_FileCreatedMonthNameAbbreviated();
            case FileProperties.TodaysDay:
                return SharedGlobalStrings.Out_FileCreatedDay();
            case FileProperties.TodaysHour:
                return SharedGlobalStrings.Out_FileCreatedHour();
            case FileProperties.TodaysMinute:
                return SharedGlobalStrings.Out_FileCreatedMinute();
            case FileProperties.TodaysSecond:
                return SharedGlobalStrings.Out_FileCreatedSecond();
            case FileProperties.WindowsUserName:
                return SharedGlobalStrings.Out_WindowsUserName();
        }
        return string.Empty;
    }
}
