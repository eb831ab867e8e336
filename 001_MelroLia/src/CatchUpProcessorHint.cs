using System;

namespace MelroLia;

/// <summary>
/// Schwellen-Logik für den Hinweis in der Abhol-Maske: er wird erst eingeblendet,
/// wenn der Abhol-Lauf mindestens <see cref="Delay"/> lang wartet.
/// </summary>
public static class CatchUpProcessorHint
{
    /// <summary>
    /// Wartezeit, ehe der Hinweis eingeblendet wird.
    /// </summary>
    public static readonly TimeSpan Delay = TimeSpan.FromSeconds(15);

    /// <summary>
    /// Entscheidet, ob der Hinweis eingeblendet werden soll. Drei Bedingungen
    /// müssen gleichzeitig gelten: ein Abhol-Lauf wartet, der Verarbeiter ist
    /// noch nicht verfügbar, und die <see cref="Delay"/>-Schwelle ist erreicht.
    /// </summary>
    public static bool ShouldShow(TimeSpan waited, bool requestPending, bool processorAvailable)
        => requestPending && !processorAvailable && waited >= Delay;
}
