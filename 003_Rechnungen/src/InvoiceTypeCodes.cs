/*
 * Turns ZUGFeRD invoice types into code strings, falling back to the enum's integer value for
 * unlisted types.
 */
using s2industries.ZUGFeRD;

namespace InvoiceCore;

public static class InvoiceTypeCodes {
  public static string Code(InvoiceType t) => t switch {
    InvoiceType.CorrectedInvoice => "384",
    InvoiceType.CreditNote => "381",
    InvoiceType.DebitNote => "383",
    InvoiceType.Invoice => "380",
    _ => ((int)t).ToString()
  };
  /// <summary>
  /// For example, CreditNote gives "381 (CreditNote)".
  /// </summary>
  public static string Describe(InvoiceType t) => $"{Code(t)} ({t})";
}
