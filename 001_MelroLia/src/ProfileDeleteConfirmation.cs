using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MelroLia
{
    // Builds the confirmation text for deleting one or more profiles.
    public static class ProfileDeleteConfirmation
    {
        // No more than this many names are listed before switching to a count.
        public const int MaxListedNames = 10;

        public static string BuildText(IReadOnlyList<string> selectedNames, int totalCount, Texts texts)
        {
            if (texts == null)
            {
                throw new ArgumentNullException(nameof(texts));
            }

            // A null list counts as empty, and null names become empty strings. Blank names still
            // count toward the total.
            List<string> names = (selectedNames ?? Array.Empty<string>())
                .Select(x => (x ?? string.Empty).Trim())
                .ToList();

            if (names.Count == 0)
            {
                return texts.General;
            }

            if (names.Count == 1)
            {
                // A lone blank name falls back to the general wording.
                return names[0].Length > 0 ? string.Format(texts.Single, names[0]) : texts.General;
            }

            if (names.Count <= MaxListedNames)
            {
                StringBuilder builder = new StringBuilder(string.Format(texts.List, names.Count));
                // This leaves an empty line between the heading and the quoted names.
                builder.Append(Environment.NewLine);
                foreach (string name in names)
                {
                    builder.Append(Environment.NewLine).Append("\"").Append(name).Append("\"");
                }
                return builder.ToString();
            }

            // The total is never shown below the selected count, so 12 selected with a total of 5
            // reads as 12 of 12.
            return string.Format(texts.Many, names.Count, Math.Max(totalCount, names.Count));
        }

        // Language-specific wording supplied by the caller. Single takes the
        // name, List the count, Many the count and the total.
        public sealed class Texts
        {
            public string General { get; set; } = string.Empty;
            public string Single { get; set; } = string.Empty;
            public string List { get; set; } = string.Empty;
            public string Many { get; set; } = string.Empty;
        }
    }
}
