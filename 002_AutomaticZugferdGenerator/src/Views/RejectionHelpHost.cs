using System;
using System.Threading.Tasks;
using Avalonia.Controls;

namespace AutomaticZugferdGenerator.Views;

/// <summary>
/// Verbindet den UI-nahen Hilfe-Dialog mit den bestehenden MainWindow-Flows.
/// </summary>
public sealed class RejectionHelpHost
{
    /// <summary>
    /// All four callbacks are required, so every object initializer must set each one or
    /// compilation fails.
    /// </summary>
    public required Func<Window, string, Task> OpenRulesEditor { get; init; }
    public required Func<Window, int, Task> OpenProfilePage { get; init; }
    public required Func<Task> Reprocess { get; init; }
    public required Func<Window, Task> PrepareSupport { get; init; }
}
