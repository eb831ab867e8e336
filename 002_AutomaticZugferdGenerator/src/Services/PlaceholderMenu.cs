/*
 * Builds a dropdown menu of placeholder tokens and inserts the chosen one into a text box at the
 * caret. ShowFor walks Placeholders.Catalog group by group and creates one submenu per group. Each
 * token becomes a clickable leaf. The three date tokens also get a second submenu with one entry
 * per date format. Every leaf click goes through InsertAtCaret. A new menu is built on each call,
 * so no state is kept between calls.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using AutomaticZugferdGenerator.Localization;
using PrisaRel;

namespace AutomaticZugferdGenerator.Services;

public sealed class PlaceholderMenuOptions
{
    public bool IncludePathSeparator { get; set; } = true;
}

public static class PlaceholderMenu
{
    private const double MenuFontSize = 12;

    public static void ShowFor(
        Control anchor,
        TextBox target,
        PlaceholderMenuOptions? options = null)
    {
        // A null options object means the defaults, so the path separator token is offered.
        options ??= new PlaceholderMenuOptions();
        var menu = new MenuFlyout { Placement = PlacementMode.Bottom };
        foreach (var (group, tokens) in Placeholders.Catalog)
        {
            var root = new MenuItem { Header = UIStrings.Get("placeholder.group." + group), FontSize = MenuFontSize };
            foreach (var token in tokens)
            {
                if (token == Placeholders.PathSeparator && !options.IncludePathSeparator)
                    continue;
                // The leaf shows the localized label and inserts the token wrapped as "$(token)".
                // For example, token InvoiceDate inserts "$(InvoiceDate)".
                root.Items.Add(Leaf(Label(token), "$(" + token + ")", target));
                var family = token switch
                {
                    "InvoiceDate" => Placeholders.DateFamilyInvoice,
                    "ProcessedDate" => Placeholders.DateFamilyProcessed,
                    "DueDate" => Placeholders.DateFamilyDue,
                    _ => null
                };
                // Only the three date tokens map to a family. For those, the format submenu is
                // added directly after the plain token's leaf.
                if (family is not null)
                    root.Items.Add(Formats(family, target));
            }
            // A group is left out when it ends up empty. This happens, for example, when its only
            // token was the path separator and that token was excluded.
            if (root.Items.Count > 0)
                menu.Items.Add(root);
        }
        menu.ShowAt(anchor);
    }

    public static string Label(string token) => UIStrings.Get("placeholder." + token);

    private static MenuItem Leaf(string header, string token, TextBox target)
    {
        var item = new MenuItem { Header = header, FontSize = MenuFontSize };
        ToolTip.SetTip(item, token);
        // Each leaf captures its own token string and target box in the click handler.
        item.Click += (_, _) => InsertAtCaret(target, token);
        return item;
    }

    private static MenuItem Formats(string family, TextBox target)
    {
        // Any family other than the invoice or processed family falls back to the due-date label.
        var key = family switch
        {
            Placeholders.DateFamilyInvoice => "placeholder.InvoiceDate",
            Placeholders.DateFamilyProcessed => "placeholder.ProcessedDate",
            _ => "placeholder.DueDate"
        };
        var root = new MenuItem
        {
            Header = UIStrings.Get(key) + " — " + UIStrings.Get("placeholder.format"),
            FontSize = MenuFontSize
        };
        foreach (var fmt in Placeholders.DateFormats)
            root.Items.Add(Leaf(fmt, Placeholders.ExpandDateFormat(fmt, family), target));
        return root;
    }

    private static void InsertAtCaret(TextBox box, string text)
    {
        var content = box.Text ?? string.Empty;
        var index = box.CaretIndex;
        // A caret outside the text's range makes the insertion happen at the end of the text.
        if (index < 0 || index > content.Length)
            index = content.Length;
        box.Text = content.Insert(index, text);
        // Example: text "ab" with caret 1 and inserted "$(X)" gives "a$(X)b" with the caret at 5,
        // right after the insert.
        box.CaretIndex = index + text.Length;
        box.Focus();
    }
}
