/// <summary>
/// Saves each distinct image segment resolved for a capture state as a PNG in the descriptor's
/// Label folder, and returns a path relative to the Hint or to that folder's name. Results are
/// cached per state, including null when no non-empty segment resolves. Identical images share one
/// file, matched by their size and a SHA-256 of their data.
/// </summary>
sealed class ThumbnailFileCache {
  FieldDescriptor _descriptor;
  readonly Dictionary<ElementBase, string?> _files = [];
  readonly Dictionary<string, string> _filesByHash = [];
  readonly Dictionary<int, int> _fileCountPerInvoiceDocIdx = [];
  public ThumbnailFileCache(FieldDescriptor descriptor) {
    _descriptor = descriptor;
  }
  public string? ResolveCachedPath(CaptureState state, int invoiceDocIdx) {
    // A stored null also returns here, so an empty result is not resolved again.
    if(_files.TryGetValue(state, out var file))
      return file;

    string? result = null;
    if(_descriptor.ValueResolver(invoiceDocIdx, state.Bounds2) is Segment segment && segment.GetWidth() > 0 && segment.GetHeight() > 0) {
      // Width, height and the data hash together form the key, so identical images from different
      // documents reuse one file.
      var hash = $"{segment.GetWidth()}{StringTable.Decode(-430500192)}{segment.GetHeight()}{StringTable.Decode(-430486652)}"
        + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(segment.GetData()));
      if(!_filesByHash.TryGetValue(hash, out var fileRelativePath)) {
        Directory.CreateDirectory(_descriptor.Label);
        // The numbering is kept per document and starts at 1. For example, the second new image
        // for document index 0 ends in 1_2.png.
        int i = _fileCountPerInvoiceDocIdx.TryGetValue(invoiceDocIdx, out var prevCount) ? prevCount + 1 : 1;
        _fileCountPerInvoiceDocIdx[invoiceDocIdx] = i;
        var fileName = StringTable.Decode(-430483355) + (invoiceDocIdx + 1) + "_" + i + ".png";
        File.WriteAllBytes(Path.Combine(_descriptor.Label, fileName), PngChunks.Encode(segment));

        // Trimming the trailing separator keeps GetFileName from returning an empty name.
        var architectureFolderName = _descriptor.Hint ?? Path.GetFileName(Path.TrimEndingDirectorySeparator(_descriptor.Label));
        fileRelativePath = string.IsNullOrEmpty(architectureFolderName) ? fileName : architectureFolderName + "/" + fileName;
        _filesByHash[hash] = fileRelativePath;
      }
      result = fileRelativePath;
    }
    _files[state] = result;
    return result;
  }
  public static string GetDisplayTitle(CaptureState state) {
    string name = state.GetText();
    if(string.IsNullOrWhiteSpace(name))
      return "Unknown";
    // Only the first line is kept, with square brackets turned into parentheses.
    return name.Split('\n')[0].Trim().Replace('[', '(').Replace(']', ')');
  }
}
