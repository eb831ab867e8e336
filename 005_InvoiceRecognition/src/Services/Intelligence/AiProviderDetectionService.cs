/*
 * Holds fragments and a compact flag; Render writes each fragment as its key, a separator and its
 * rendered text, separated by another separator.
 */
namespace InvoiceRecognition.Services.Intelligence;

internal sealed class TextBlock2 : ElementBase
{
    public required List<Fragment> Fragments { get; init; }

    public required bool IsCompact { get; init; }

    public string Render()
    {
        return string.Join(StringTable.Decode(-430502782), Fragments.Select(fragment => fragment.Key + StringTable.Decode(-430504252) + fragment.Render()));
    }
}
