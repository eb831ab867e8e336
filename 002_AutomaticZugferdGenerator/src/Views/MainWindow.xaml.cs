/*
 * Immutable-by-init records describing advice entries: a title, an explanation and an optional
 * list of command buttons with tooltips.
 */
using System.Collections.Generic;

namespace AutomaticZugferdGenerator.Views;

public sealed class AdviceItem
{
    public required string Title { get; init; }
    public required string Explanation { get; init; }
    public List<AdviceButton> Buttons { get; init; } = new();
    /// <summary>
    /// Computed on each read from Buttons, so it follows later list changes but raises no change
    /// notification.
    /// </summary>
    public bool HasButtons => Buttons.Count > 0;
}

public sealed class AdviceButton
{
    public required string Text { get; init; }
    public string? Tip { get; init; }
    public required System.Windows.Input.ICommand Command { get; init; }
}
