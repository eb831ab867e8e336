namespace PrisaRel;

/// <summary>
/// How a conversion's recipient list was resolved, described separately from the addresses
/// themselves, so the GUI can show which addresses got mail and how they were chosen.
///
/// The origins:
///   - Invoice  — the invoice's own contact.
///   - Resolver — the recipient found by the resolver.
///   - Fallback — the fallback recipients row.
///
/// Each resolved branch can carry the recipient row it resolved from as a (path, key) tuple,
/// so the view can show which row applied without looking it up again.
/// </summary>
public sealed record RecipientResolution(string Addresses, RecipientOrigin Origin, string Key = "",
    string? Error = null, (string Path, string Key)? Row = null)
{
    /// <summary>
    /// Any non-null Error counts as failure, even an empty string. A failed result still carries
    /// the Addresses and Origin it was built with, so check Failed before sending to them.
    /// </summary>
    public bool Failed => Error != null;

    /// <summary>
    /// The reason suffix (" (invoice contact)" / " (fallback)" / empty) added after a recipient address
    /// in the conversion's recipient list — how the address was chosen. The single source of the
    /// suffix strings.
    /// </summary>
    public string SourceSuffix => Origin switch
    {
        RecipientOrigin.Invoice => " (invoice contact)",
        RecipientOrigin.Fallback => " (fallback)",
        _ => "", //no row of its own → plain default, no reason to name
    };
}
