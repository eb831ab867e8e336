/*
 * Immutable positional record of header text, two role strings and a manual flag, compared by
 * value.
 */
namespace InvoiceCore;

public sealed record TableHeaderCell(string Text, string Role, string AutoRole, bool Manual);
