using System;

/// <summary>
/// One parsed entry: its position, the name as given, the name with a short leading "xxx+" prefix
/// removed, a caller-supplied flag, and whether the shortened name carries one of the marker words.
/// </summary>
internal sealed record TypeDescriptor(int Index, string RawName, string Name, bool IsExplicit, bool HasMarker, bool HasAlternateMarker)
{
    public static TypeDescriptor Create(int index, string rawName, bool isExplicit)
    {
        string name = rawName;
        int plus = name.IndexOf('+');
        // Only a first '+' at index 0 to 6 strips a prefix: "ab+Total" becomes "Total"; a later
        // '+' keeps the name whole.
        if (plus >= 0 && plus <= 6)
            name = name.Substring(plus + 1);

        // Markers match case-insensitively against the shortened name, so a prefix never supplies
        // one.
        bool hasMarker = name.Contains(StringTable.Decode(-430485065), StringComparison.OrdinalIgnoreCase);
        bool hasAlternateMarker = name.Contains(StringTable.Decode(-430485056), StringComparison.OrdinalIgnoreCase)
            || name.Contains(StringTable.Decode(-430485041), StringComparison.OrdinalIgnoreCase);

        return new TypeDescriptor(index, rawName, name, isExplicit, hasMarker, hasAlternateMarker);
    }
}
