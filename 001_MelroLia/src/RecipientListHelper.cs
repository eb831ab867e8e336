/*
 * Replaces each dynamic query list's placeholder in a recipient string with that list's entries
 * joined by semicolons.
 */
namespace MelroLia;

public class RecipientListHelper
{
    public RecipientListHelper()
    { }

    public static string GetWithPlaceholdersReplaced(string recipients)
    {
        string resultString = recipients;
        // A null or blank string is returned unchanged.
        if (string.IsNullOrWhiteSpace(resultString))
        {
            return resultString;
        }
        var queryLists = Options.Instance.DynamicQueryLists.Items;

        foreach (DynamicQueryList queryList in queryLists)
        {
            string placeholder = GetRecipientListPlaceholder(queryList);
            if (resultString.Contains(placeholder))
            {
                // Replace substitutes every occurrence of this list's placeholder.
                resultString = resultString.Replace(placeholder, GetListEntriesAsText(queryList));
            }
        }

        return resultString;
    }

    /// <summary>
    /// The placeholder is the RecipientList placeholder name and the list name, joined by a colon
    /// and wrapped in braces.
    /// </summary>
    public static string GetRecipientListPlaceholder(DynamicQueryList list) => $"{{{DynamicQueryList.Placeholders.RecipientList}:{list.Name}}}";

    private static string GetListEntriesAsText(DynamicQueryList dynamicQueryList)
    {
        return string.Join(";", ListReader.GetListEntriesWithResultFieldOnly(dynamicQueryList));
    }
}
