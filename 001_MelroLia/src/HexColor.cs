namespace MelroLia;

public static class HexColor
{
    // Normalisiert einen sechsstellig RGB Hexfarbwert in das Format #RRGGBB (Textrueckgabe)
    public static bool TryNormalize(string? text, out string normalized)
    {
        // On failure normalized is null despite the non-nullable type.
        normalized = null!;
        var s = (text ?? string.Empty).Trim();
        if (s.StartsWith("#")) s = s[1..];
        if (s.Length != 6) return false;
        foreach (var c in s)
            if (!Uri.IsHexDigit(c)) return false;
        // Example: " #a1b2c3 " becomes "#A1B2C3"; three-digit forms such as "#abc" are rejected.
        normalized = "#" + s.ToUpperInvariant();
        return true;
    }
}
