/*
 * Walks a page's annotation nodes in order, linking the first compacted group of a node to the
 * hyphenated group that closed the previous node when their pair counts match and its leading skip
 * equals its page number. FlattenPairs then gathers all linked followers into one set.
 */
namespace InvoiceRecognition.Services.Intelligence;

internal static class ContinuationLinker
{
    public static Dictionary<TextBlockGroup, List<TextBlockGroup>> LinkContinuations(PageTextData page)
    {
        var continuations = new Dictionary<TextBlockGroup, List<TextBlockGroup>>();
        TextBlockGroup? lastClosing = null;
        TextBlockGroup? anchor = null;

        foreach (LayoutNode node in page.Annotations)
        {
            List<TextBlockGroup> groups = [.. node.GetChildren().OfType<TextBlockGroup>()];
            TextBlockGroup? linked = null;
            if (lastClosing is not null && anchor is not null)
            {
                var opening = groups.FirstOrDefault(group => group.IsCompacted());
                if (opening is not null &&
                    opening.Pairs.Count == anchor.Pairs.Count &&
                    opening.GetLeadingSkip() == opening.GetPageNumber())
                {
                    if (!continuations.TryGetValue(anchor, out var followers))
                    {
                        continuations[anchor] = followers = [];
                    }

                    followers.Add(opening);
                    linked = opening;
                }
            }

            lastClosing = groups.LastOrDefault(group => group.IsHyphenated());
            // If this node's last hyphenated group is the one just linked, the chain keeps its
            // first anchor: nodes linking g2 after g1, then g3 after g2, give g1 → [g2, g3].
            anchor = lastClosing is null ? null : ReferenceEquals(lastClosing, linked) ? anchor : lastClosing;
        }

        return continuations;
    }

    public static HashSet<TextBlockGroup> FlattenPairs(Dictionary<TextBlockGroup, List<TextBlockGroup>> continuations)
    {
        // A group listed under several anchors appears only once.
        return [.. continuations.Values.SelectMany(followers => followers)];
    }
}
