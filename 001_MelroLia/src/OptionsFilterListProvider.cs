/*
 * Supplies filter list entries by finding a dynamic query list by name in the global options.
 */
using System.Collections.Generic;
using System.Linq;

namespace MelroLia;

public class OptionsFilterListProvider : FilterTextMatcher.IFilterListProvider
{
    public OptionsFilterListProvider()
    {
    }

    public List<string> GetListEntries(string listName)
    {
        // Any null step yields null, and FirstOrDefault takes the first list whose Name equals
        // listName.
        var list = Options.Instance?.DynamicQueryLists?.Items?.FirstOrDefault(l => l.Name == listName);
        if (list != null)
        {
            return ListReader.GetListEntriesWithSearchTermFieldOnly(list);
        }

        // Unknown names and missing options yield a new empty list rather than null.
        return new List<string>();
    }
}
