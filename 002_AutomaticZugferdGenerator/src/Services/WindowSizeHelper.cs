/*
 * Saves and restores window sizes in AppData.Options.WindowStates. Each window's type name is the
 * key, so all windows of one class share one entry.
 */
using Avalonia.Controls;
using PrisaRel;

namespace AutomaticZugferdGenerator.Services;

public static class WindowSizeHelper
{
    public static void Restore(Window window)
    {
        if (!AppData.Options.WindowStates.TryGetValue(window.GetType().Name, out var value))
            return;
        // The stored value is "width;height" in invariant culture, for example "1024;768".
        var parts = value.Split(';');
        if (parts.Length < 2)
            return;
        if (double.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var width) &&
            double.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var height) &&
            width >= window.MinWidth && height >= window.MinHeight)
        {
            window.Width = width;
            window.Height = height;
        }
    }

    public static void Save(Window window)
    {
        // Maximized or minimized windows, and saves made while a backup is being restored, are
        // skipped.
        if (window.WindowState != WindowState.Normal || BackupService.IsRestoring)
            return;
        AppData.Options.WindowStates[window.GetType().Name] =
            $"{window.Bounds.Width.ToString(System.Globalization.CultureInfo.InvariantCulture)};{window.Bounds.Height.ToString(System.Globalization.CultureInfo.InvariantCulture)}";
        try
        {
            // The size stays in memory even when writing the options fails, because the error is
            // swallowed.
            AppData.SaveOptions();
        }
        catch
        {
        }
    }
}
