using System;
using System.Text.RegularExpressions;

/// <summary>Helper of the expanded regular-expression classes (as the regex source generator emits it).</summary>
internal static class StackHelpers
{
    /// <summary>Match timeout of the expanded expressions: the app-wide default, else none.</summary>
    internal static readonly TimeSpan MatchTimeoutValue =
        AppContext.GetData("REGEX_DEFAULT_MATCH_TIMEOUT") is TimeSpan timeout ? timeout : Regex.InfiniteMatchTimeout;
}
