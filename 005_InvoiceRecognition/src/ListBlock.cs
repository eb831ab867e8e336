using System.Collections.Generic;

/// <summary>
/// A layout element holding tagged list entries and an optional label.
/// </summary>
internal sealed class ListBlock : ElementBase
{
    /// <summary>
    /// Required, so the compiler rejects any initializer that omits it.
    /// </summary>
    public required List<TaggedEntry> Items { get; init; }

    public string Label { get; init; }
}
