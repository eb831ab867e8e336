/// <summary>
/// Immutable record holding a label, a page index and an optional end index.
/// </summary>
internal sealed record Candidate(string Label, int PageIndex, int? EndIndex);
