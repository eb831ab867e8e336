internal static class EllipsisTrimmer
{
    internal static string TrimTrailingEllipsis(string text)
    {
        var trimmed = text.TrimEnd();

        // Entferne trailing '...' bzw. '\u2026' inkl. davor liegender Whitespaces
        int n = trimmed.Length;
        while (n > 0)
        {
            char c = trimmed[n - 1];
            if (c != '.' && c != '\u2026') break;
            n--;
        }
        if (trimmed.Length - n < 3) return trimmed;
        return trimmed[..n].TrimEnd();
    }
}
