/*
 * Turns a group of text lines into a list block when its lines begin with list markers. A line
 * with a leading marker starts a new fragment, and an unmarked line is added to the previous
 * fragment. The group is returned unchanged if the first line has no marker, fewer than two
 * fragments result, or numbered markers do not strictly ascend. Otherwise a TextBlock2 keeps the
 * group's bounds, layer and style.
 */
using InvoiceRecognition.Services.Intelligence;
using System.Collections.Generic;
using System.Linq;
using PdfParserLibrary.DocumentModel;

internal sealed class BlockMerger
{
    public ElementBase Merge(ElementBase element)
    {
        if (element is not ElementGroup group || group.Members.Count == 0)
        {
            return element;
        }
        // A marker counts only when another item follows it on the same line, so a lone marker
        // cannot start a list.
        if (group.Members[0].Items.Count < 2
            || !IsListMarker(group.Members[0].Items[0]))
        {
            return element;     // treat anything else as-is
        }

        var fragments = new List<Fragment>();
        foreach (var line in group.Members)
        {
            if (line.Items.Count >= 2 &&
                IsListMarker(line.Items[0])) // anchor = marker at the start
            {
                var items = line.Items
                    .Skip(1)
                    .ToList();

                // Aggregate has no seed here, but the check of at least two items leaves at least
                // one area to union.
                var bounds = items
                    .Select(hit => hit.Area)
                    .Aggregate((left, right) => Rect.Union(left, right));

                fragments.Add(new Fragment
                {
                    Marker = line.Items[0].Label,
                    Members = new List<TextLine>
                    {
                        new()
                        {
                            Items = items,
                            Bounds = bounds,
                        }
                    }
                });
            }
            else if (fragments.Count > 0)
            {   // line without a marker -> belongs to the last entry
                fragments[^1].Members.Add(line);
            }
            else
            {   // no marker before this line -> keep the original element
                return element;
            }
        }
        if (fragments.Count < 2)
        {   // a single entry is no list -> keep the original element
            return element;
        }

        // numbered markers must ascend
        var numbers = fragments
            .Select(ParseMarkerNumber)
            .ToList();
        // Order is checked only when every marker is numbered: 1, 2, 2 keeps the original, while a
        // mix with bullets skips the check.
        if (numbers.All(number => number != null))
        {
            for (int index = 1; index < numbers.Count; index++)
            {
                if (numbers[index] <= numbers[index - 1])
                {
                    return element;
                }
            }
        }

        // Compact means the first marker is numbered or lettered, so a list that starts with a
        // bullet is not compact.
        bool isCompact = numbers[0] != null || MarkerPatterns.LetteredMarkerRegex().IsMatch(fragments[0].Marker);
        var block = new TextBlock2
        {
            Bounds2 = group.Bounds2,
            Fragments = fragments,
            IsCompact = isCompact,
        };
        block.SetLayer(group.GetLayer());
        block.SetStyle(group.GetStyle());
        block.SetConfidence(0.8);
        return block;
    }

    private static int? ParseMarkerNumber(Fragment fragment)
    {
        if (!MarkerPatterns.NumberedMarkerRegex().IsMatch(fragment.Marker))
        {
            return null;
        }
        // All digits are joined, so a marker such as "12." parses as 12.
        return int.Parse(new string(fragment.Marker.Where(char.IsDigit).ToArray()));
    }

    private static bool IsListMarker(SearchHit hit)
        => MarkerPatterns.IsListMarker(hit.Label);
}
