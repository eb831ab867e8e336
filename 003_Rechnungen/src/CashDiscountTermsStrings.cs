namespace InvoiceCore;

/// <summary>Stand-in for the decoder of CashDiscountTerms' texts: the build's hidden texts are not in the repository and
/// are not decoded; every id gives the same fixed placeholder (that of <see cref="ProtectedStrings"/>, same ids).</summary>
internal static class dje_zWCAGHSDKQK3H576PRX8KUGL8UKL87QKRCW_ejd
{
    public static string dje_zBQPEGLX8_ejd(int id) => ProtectedStrings.Get(id);
}
