/*
 * Defines one immutable result-preview row: a marker, a task name and an action text, plus flags
 * that mark the row as an error or as muted.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CommunityToolkit.Mvvm.Messaging;

namespace AutomaticZugferdGenerator.Views.ProfileSettings;

public sealed class ResultPreviewRow
{
    /// <summary>
    /// Text properties start as empty strings, so a row built without them holds empty text rather
    /// than null.
    /// </summary>
    public string Marker { get; init; } = string.Empty;
    public string TaskName { get; init; } = string.Empty;
    public string ActionText { get; init; } = string.Empty;
    public bool IsError { get; init; }
    public bool IsMuted { get; init; }
}
