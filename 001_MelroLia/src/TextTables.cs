namespace MelroLia
{
    // Further text tables the code reads from; their texts live in SharedGlobalStrings.resx.

    /// <summary>Texts of the model classes (FilterSet).</summary>
    public static class Strings
    {
        public static string FilterSet_ToString_FILTER_ => SharedGlobalStrings.ResourceManager.GetString(nameof(FilterSet_ToString_FILTER_), SharedGlobalStrings.Culture);
        public static string FilterSet_ToString_criteria => SharedGlobalStrings.ResourceManager.GetString(nameof(FilterSet_ToString_criteria), SharedGlobalStrings.Culture);
    }

    /// <summary>Texts of the document attachments (DynamicAttachmentResolver).</summary>
    public static class DmsResources
    {
        public static string NameSeparator() => SharedGlobalStrings.ResourceManager.GetString("DmsResources_NameSeparator", SharedGlobalStrings.Culture);
    }
}
