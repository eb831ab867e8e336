/*
 * Holds one attachment rule as plain settings: a source folder, a filename compared by Contains or
 * IsEqualTo, whether the file must exist and how long to wait, how several matches are handled,
 * and an optional move or delete afterwards with its destination folder. The Results enum names
 * the possible outcomes of a lookup, but nothing in the class computes them. NormalizePathPatterns
 * sends both folder patterns through StorageManager and leaves Filename untouched.
 */
namespace MelroLia
{
  public class DynamicAttachment
  {
    public enum Results { NoFile, MatchingFile, MissingFile, MultiMatchError }
    public enum ComparisonOperators { Contains, IsEqualTo }
    public enum ExistenceTypes { MustExist, CanExist }
    public enum MultiMatchHandlings { ProcessAllMatches, ProcessNewestFile, ProcessOldestFile, ReportError }
    public enum SubsequentFileOperations { MoveFile, DeleteFile }

    private string _Name = string.Empty;
    private string _SourceFolder = string.Empty;
    private string _Filename = string.Empty;
    /// <summary>
    /// Unset enum fields take their first member, so a new rule uses Contains, MustExist,
    /// ProcessAllMatches and MoveFile.
    /// </summary>
    private ComparisonOperators _ComparisonOperator;
    private ExistenceTypes _ExistenceType;
    /// <summary>
    /// Defaults to 20 seconds; the setter enforces no range, so zero or negative values are stored
    /// as given.
    /// </summary>
    private int _MaxWaitingTimeInSeconds = 20;
    private MultiMatchHandlings _MultiMatchHandling;
    private bool _ApplySubsequentFileOperation;
    private SubsequentFileOperations _SubsequentFileOperation;
    private string _DestinationFolder = string.Empty;

    public string Name
    {
      get => _Name;
      set => _Name = value;
    }

    public string SourceFolder
    {
      get => _SourceFolder;
      set => _SourceFolder = value;
    }

    public string Filename
    {
      get => _Filename;
      set => _Filename = value;
    }

    public ComparisonOperators ComparisonOperator
    {
      get => _ComparisonOperator;
      set => _ComparisonOperator = value;
    }

    public ExistenceTypes ExistenceType
    {
      get => _ExistenceType;
      set => _ExistenceType = value;
    }

    public int MaxWaitingTimeInSeconds
    {
      get => _MaxWaitingTimeInSeconds;
      set => _MaxWaitingTimeInSeconds = value;
    }

    public MultiMatchHandlings MultiMatchHandling
    {
      get => _MultiMatchHandling;
      set => _MultiMatchHandling = value;
    }        

    public bool ApplySubsequentFileOperation
    {
      get => _ApplySubsequentFileOperation;
      set => _ApplySubsequentFileOperation = value;
    }

    public SubsequentFileOperations SubsequentFileOperation
    {
      get => _SubsequentFileOperation;
      set => _SubsequentFileOperation = value;
    }

    public string DestinationFolder
    {
      get => _DestinationFolder;
      set => _DestinationFolder = value;
    }

    /// <summary>
    /// Normalizes the source and destination folder patterns.
    /// The filename remains untouched.
    /// </summary>
    public void NormalizePathPatterns()
    {
      // Writes through the property setters, so the normalized patterns replace the stored ones.
      SourceFolder = StorageManager.NormalizePathPattern(SourceFolder);
      DestinationFolder = StorageManager.NormalizePathPattern(DestinationFolder);
    }
  }
}
