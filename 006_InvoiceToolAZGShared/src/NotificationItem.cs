/*
 * One notification entry; Location, InvoiceNo and Gross default to empty or null.
 */
namespace PrisaRel;
public sealed record NotificationItem(NotificationKind Kind, string Profile, string File, string Detail, string Location = "", string InvoiceNo = "", decimal? Gross = null);
