/*
 * Generated regex: two or more dots or ellipses, optional tab, then 1–999 at line end.
 */
using System.Text.RegularExpressions;

namespace InvoiceRecognition;

internal static partial class Parser
{
   [GeneratedRegex(@"(?:\.|…){2,}\t?([1-9][0-9]{0,2})(?=\n|\s*$)", RegexOptions.None)]
   private static partial Regex EllipsisReferenceRegex();
}
