using System.Numerics;

namespace MelroLia
{
    /// <summary>
    /// Checks and formats bank account data of SEPA credit transfers (IBAN per ISO 13616 with mod-97 check, BIC per ISO 9362).
    /// </summary>
    public static class SepaAccount
    {
        // IBAN lengths of the SEPA countries
        private static readonly Dictionary<string, int> IbanLengths = new Dictionary<string, int>(StringComparer.Ordinal)
        {
            ["AD"] = 24, ["AT"] = 20, ["BE"] = 16, ["BG"] = 22, ["CH"] = 21, ["CY"] = 28, ["CZ"] = 24, ["DE"] = 22,
            ["DK"] = 18, ["EE"] = 20, ["ES"] = 24, ["FI"] = 18, ["FR"] = 27, ["GB"] = 22, ["GI"] = 23, ["GR"] = 27,
            ["HR"] = 21, ["HU"] = 28, ["IE"] = 22, ["IS"] = 26, ["IT"] = 27, ["LI"] = 21, ["LT"] = 20, ["LU"] = 20,
            ["LV"] = 21, ["MC"] = 27, ["MT"] = 31, ["NL"] = 18, ["NO"] = 15, ["PL"] = 28, ["PT"] = 25, ["RO"] = 24,
            ["SE"] = 24, ["SI"] = 19, ["SK"] = 24, ["SM"] = 27, ["VA"] = 22, ["AL"] = 28, ["ME"] = 22, ["MD"] = 24,
            ["MK"] = 19, ["RS"] = 22,
        };

        // Member states of the European Economic Area (EU and IS, LI, NO)
        private static readonly HashSet<string> EeaCountries = new HashSet<string>(StringComparer.Ordinal)
        {
            "AT", "BE", "BG", "CY", "CZ", "DE", "DK", "EE", "ES", "FI", "FR", "GR", "HR", "HU", "IE", "IT", "LT",
            "LU", "LV", "MT", "NL", "PL", "PT", "RO", "SE", "SI", "SK", "IS", "LI", "NO",
        };

        /// <summary>IBAN without blanks, upper case; empty for null.</summary>
        public static string NormalizeIban(string iban)
        {
            return new string((iban ?? string.Empty).Where(c => !char.IsWhiteSpace(c) && c != '-').ToArray()).ToUpperInvariant();
        }

        /// <summary>BIC without blanks, upper case; empty for null.</summary>
        public static string NormalizeBic(string bic)
        {
            return new string((bic ?? string.Empty).Where(c => !char.IsWhiteSpace(c)).ToArray()).ToUpperInvariant();
        }

        /// <summary>
        /// True if the IBAN has the length of its country (15 to 34 characters for unknown countries) and check digits that pass mod 97.
        /// </summary>
        public static bool IsValidIban(string iban)
        {
            string s = NormalizeIban(iban);
            if (s.Length < 15 || s.Length > 34 || !s.All(c => c is >= 'A' and <= 'Z' or >= '0' and <= '9')) return false;
            if (!char.IsLetter(s[0]) || !char.IsLetter(s[1]) || !char.IsDigit(s[2]) || !char.IsDigit(s[3])) return false;
            if (IbanLengths.TryGetValue(s.Substring(0, 2), out int length) && s.Length != length) return false;

            string rearranged = s.Substring(4) + s.Substring(0, 4);
            string digits = string.Concat(rearranged.Select(c => char.IsLetter(c) ? (c - 'A' + 10).ToString() : c.ToString()));
            return BigInteger.Parse(digits) % 97 == 1;
        }

        /// <summary>True for a BIC of 8 or 11 characters: bank code (4 letters), country (2 letters), location and optional branch.</summary>
        public static bool IsValidBic(string bic)
        {
            string s = NormalizeBic(bic);
            if (s.Length != 8 && s.Length != 11) return false;
            return s.Take(6).All(c => c is >= 'A' and <= 'Z') && s.Skip(6).All(c => c is >= 'A' and <= 'Z' or >= '0' and <= '9');
        }

        /// <summary>IBAN in groups of four characters, e.g. DE89 3704 0044 0532 0130 00.</summary>
        public static string FormatIban(string iban)
        {
            string s = NormalizeIban(iban);
            return string.Join(" ", Enumerable.Range(0, (s.Length + 3) / 4).Select(i => s.Substring(i * 4, Math.Min(4, s.Length - i * 4))));
        }

        /// <summary>Country code of an IBAN (first two characters), empty if there is none.</summary>
        public static string GetCountry(string iban)
        {
            string s = NormalizeIban(iban);
            return s.Length >= 2 ? s.Substring(0, 2) : string.Empty;
        }

        /// <summary>True for a member state of the European Economic Area.</summary>
        public static bool IsEeaCountry(string country)
        {
            return EeaCountries.Contains((country ?? string.Empty).Trim().ToUpperInvariant());
        }
    }
}
