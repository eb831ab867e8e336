/*
 * Maps the app's theme setting onto Avalonia's requested theme variant.
 */
using PrisaRel;

namespace AutomaticZugferdGenerator.Services;

public static class ThemeService
{
    public static void Apply(AppTheme theme)
    {
        // Does nothing when no Avalonia application exists yet.
        if (Avalonia.Application.Current is not {} application)
            return;
        application.RequestedThemeVariant = theme switch
        {
            AppTheme.Light => Avalonia.Styling.ThemeVariant.Light,
            AppTheme.Dark => Avalonia.Styling.ThemeVariant.Dark,
            _ => Avalonia.Styling.ThemeVariant.Default
        };
    }
}
