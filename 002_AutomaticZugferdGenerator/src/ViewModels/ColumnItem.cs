/*
 * Holds one column's text and choices, reporting selection changes through a callback; Init sets
 * the starting index without it.
 */
using AutomaticZugferdGenerator.Localization;
using Avalonia.Media;

namespace AutomaticZugferdGenerator.ViewModels;

public sealed class ColumnItem
{
    private int _selectedIndex;

    public required string Text { get; init; }

    public required IReadOnlyList<string> Choices { get; init; }

    public bool Manual { get; init; }

    public FontWeight Weight => Manual ? FontWeight.SemiBold : FontWeight.Normal;

    public Action<ColumnItem, int>? Changed { get; init; }

    public int SelectedIndex
    {
        get => _selectedIndex;
        set
        {
            // Repeats and negative values are ignored, so Changed fires only on a real change.
            if (_selectedIndex == value || value < 0)
            {
                return;
            }

            _selectedIndex = value;
            Changed?.Invoke(this, value);
        }
    }

    internal void Init(int index)
    {
        _selectedIndex = index;
    }

    /// <summary>
    /// An empty role gives the none label; otherwise the role is appended to the element prefix
    /// key.
    /// </summary>
    public static string RoleName(string role)
    {
        return role.Length == 0 ? UIStrings.Get(Keys.MapRoleNone) : UIStrings.Get(Keys.MapRoleElementPrefix + role);
    }
}
