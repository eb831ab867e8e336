/*
 * Replaces brace placeholders in a text with file or invoice property values. Each method builds
 * regex patterns from the enum names and runs them in order over the text: first the exact
 * "{Name}" form, then a form that also allows a suffix such as "{Name:args}". Each match is
 * replaced in place, and the search goes on after the inserted value. File values come from a
 * reader built for each call. Invoice values come from the shared InvoicePropertyReader instance,
 * and placeholders with empty results are reported to the caller.
 */
using System.Text.RegularExpressions;

namespace MelroLia;

public static class PropertyPlaceHolderHelper
{
    public static string GetWithFilePropertiesReplaced(string text, InvoiceFileInfo invoiceFileInfo, DateTime processedDate)
    {
        List<(FileProperties Property, string Pattern)> patterns = new List<(FileProperties, string)>();
        ((FileProperties[])Enum.GetValues(typeof(FileProperties))).ToList().ForEach(delegate (FileProperties prop)
        {
            patterns.Add((prop, "{" + prop.ToString() + "}"));
        });
        // ParentFolderNameOfLevel gets a second exact pass that starts again at index 0, so it
        // only finds occurrences inserted by replacements made after its first pass.
        new List<FileProperties>(new FileProperties[1] { FileProperties.ParentFolderNameOfLevel })
            .ForEach(delegate (FileProperties prop)
            {
                patterns.Add((prop, "{" + prop.ToString() + "}"));
            });
        ((FileProperties[])Enum.GetValues(typeof(FileProperties))).ToList().ForEach(delegate (FileProperties prop)
        {
            // Matches the name followed by anything up to the next closing brace, so "{Name:2}" or
            // "{Name:yyyy}" is caught here.
            patterns.Add((prop, "{" + prop.ToString() + ":?[^}]*}"));
        });

        string resultString = text;
        FilePropertyReader reader = new FilePropertyReader(invoiceFileInfo, processedDate);
        foreach (var pattern in patterns)
        {
            bool changed;
            int startAt = 0;
            do
            {
                changed = false;
                Regex regularExpression = new Regex(pattern.Pattern);
                Match match = regularExpression.Match(resultString, startAt);
                if (match.Success)
                {
                    string fullString = match.Groups[0].Value;
                    // The patterns have no capturing parentheses, so the reader gets only group 0:
                    // the whole placeholder, including any suffix.
                    string value = reader.GetPropertyValue(pattern.Property, match.Groups);
                    resultString = resultString.Remove(match.Index, match.Length).Insert(match.Index, value ?? string.Empty);
                    // The search resumes after the inserted value, so this pattern does not rescan
                    // it. For example, replacing "{X}" at index 1 of "a{X}b" with "VAL" gives
                    // "aVALb" and startAt 4.
                    startAt = match.Index + (value ?? string.Empty).Length;
                    changed = true;
                }
            }
            while (changed);
        }

        return resultString;
    }

    public static string GetWithInvoicePropertiesReplaced(string text, out List<InvoiceProperties> invoicePropertiesWithoutResult)
    {
        // Created before any matching, so the caller gets an empty list rather than null when
        // nothing is missing.
        invoicePropertiesWithoutResult = new List<InvoiceProperties>();
        List<(InvoiceProperties Property, string Pattern)> patterns = new List<(InvoiceProperties, string)>();
        ((InvoiceProperties[])Enum.GetValues(typeof(InvoiceProperties))).ToList().ForEach(delegate (InvoiceProperties prop)
        {
            patterns.Add((prop, "{" + prop.ToString() + "}"));
        });
        ((InvoiceProperties[])Enum.GetValues(typeof(InvoiceProperties))).ToList().ForEach(delegate (InvoiceProperties prop)
        {
            patterns.Add((prop, "{" + prop.ToString() + ":?[^}]*}"));
        });

        string resultString = text;
        foreach (var pattern in patterns)
        {
            bool changed;
            int startAt = 0;
            do
            {
                changed = false;
                Regex regularExpression = new Regex(pattern.Pattern);
                Match match = regularExpression.Match(resultString, startAt);
                if (match.Success)
                {
                    string fullString = match.Groups[0].Value;
                    string value = InvoicePropertyReader.Instance.GetPropertyValue(pattern.Property);
                    if (string.IsNullOrEmpty(value))
                    {
                        // Added once per occurrence, so a placeholder used twice with no value is
                        // listed twice.
                        invoicePropertiesWithoutResult.Add(pattern.Property);
                    }
                    resultString = resultString.Remove(match.Index, match.Length).Insert(match.Index, value ?? string.Empty);
                    startAt = match.Index + (value ?? string.Empty).Length;
                    changed = true;
                }
            }
            while (changed);
        }

        return resultString;
    }
}
