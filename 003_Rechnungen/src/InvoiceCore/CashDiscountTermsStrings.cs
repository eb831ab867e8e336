namespace InvoiceCore;

/// <summary>Decoder of CashDiscountTerms' texts; they stand in the table of <see cref="ProtectedStrings"/> (same ids).</summary>
internal static class dje_zWCAGHSDKQK3H576PRX8KUGL8UKL87QKRCW_ejd
{
    public static string dje_zBQPEGLX8_ejd(int id) => ProtectedStrings.Get(id);
}
