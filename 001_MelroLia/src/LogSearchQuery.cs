/*
 * Turns a search text into a test over ILogSearchRecord values and applies it to records. Parse
 * either compiles the whole text as one case-insensitive regex, or runs Tokenize and then a
 * recursive-descent parser (ParseOr, ParseAnd, ParseNot, ParseAtom) that builds a tree of Or, And,
 * Not and Term nodes. Matches then runs that regex or tree against the text each record returns
 * from GetSearchText. While parsing, a null node means "nothing here", and the Combine helpers
 * drop it, so empty or dangling parts fall away instead of causing an error. An instance does not
 * change after Parse, since all its fields are readonly and its properties get-only.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace MelroLia
{
    /// <summary>
    /// Suche ueber die Aktionsprotokoll-Tabelle. Unterstuetzt Feldpraefixe (datum:, betrag:,
    /// lieferant:, rechnungsnr:, ordner:, dateiname:, status:, anhang:, profil:), die
    /// Operatoren "und", "oder", "nicht" sowie Klammern.
    ///
    /// Der Ausdruck wird in Teilausdruecke aufgetrennt. Ein einzelner Teilausdruck mit
    /// Platzhalter (*, ?) wird per Regex auf dem jeweiligen Feld gematcht; mehrere Begriffe
    /// ohne Operator werden per "und" verknuepft. Ist der Schalter "Regulaerer Ausdruck"
    /// gesetzt, wird der gesamte Eingabetext als Regex gewertet.
    /// </summary>
    public sealed partial class LogSearchQuery
    {
        private readonly Node _root;        // null = leerer Ausdruck (alles matcht)
        private readonly Regex _regex;                   // nur bei Regex-Modus

        private LogSearchQuery(Node root) { _root = root; }
        /// <summary>
        /// Used only by the regex branch of Parse; regex is null exactly when the pattern failed to
        /// compile.
        /// </summary>
        private LogSearchQuery(Regex regex, string regexError) { _regex = regex; IsRegex = true; RegexError = regexError; }

        /// <summary>True, wenn der Ausdruck nichts enthaelt und folglich alles matcht.</summary>
        public bool IsEmpty => _root == null && _regex == null && RegexError == null;

        /// <summary>
        /// True for every instance built by the regex constructor, including one whose pattern
        /// failed to compile.
        /// </summary>
        public bool IsRegex { get; }
        /// <summary>Fehlermeldung des Regex-Modus (null, wenn kein Fehler).</summary>
        public string RegexError { get; }

        /// <summary>Parst den Suchtext. Bei ungueltigem Regex ist RegexError gesetzt.</summary>
        public static LogSearchQuery Parse(string text, bool useRegex)
        {
            // Null or blank text gives a null root, which Matches treats as matching every record.
            if (string.IsNullOrWhiteSpace(text))
                return new LogSearchQuery(null);

            if (useRegex)
            {
                try
                {
                    // The pattern is used as typed, with case ignored and culture-invariant
                    // matching; Regex throws ArgumentException for an invalid pattern, handled
                    // below.
                    return new LogSearchQuery(new Regex(text,
                        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant), null);
                }
                catch (ArgumentException ex)
                {
                    // With the error set and no regex, IsEmpty is false, yet Matches returns true
                    // for every non-null record.
                    return new LogSearchQuery(null, ex.Message);
                }
            }

            var tokens = Tokenize(text);
            int i = 0;
            // A single ParseOr call reads one top-level expression, starting at token 0 and
            // advancing through the shared index.
            var root = ParseOr(tokens, ref i);
            return new LogSearchQuery(root);
        }

        /// <summary>Prueft, ob der Datensatz dem Ausdruck entspricht.</summary>
        public bool Matches(ILogSearchRecord record)
        {
            // A null record is rejected before the empty-query shortcut, so even an empty query
            // does not match null.
            if (record == null)
                return false;

            if (IsRegex)
            {
                if (_regex == null)
                    return true;
                // Regex mode always tests the combined All text; a null text is treated as empty.
                string all = record.GetSearchText(LogSearchField.All) ?? string.Empty;
                return _regex.IsMatch(all);
            }

            return _root == null || _root.Evaluate(record);
        }

        // ------------------------------------------------------------------ Tokenizer ----

        private sealed class Token
        {
            public TokenKind Kind;
            /// <summary>
            /// Field and Text are set only on Literal tokens; operator and parenthesis tokens leave
            /// them at their defaults.
            /// </summary>
            public LogSearchField Field;
            public string Text;
        }

        /// <summary>
        /// Scans left to right with one index. Example: lieferant:"Alpha Beta" -x gives
        /// Literal(Seller, "Alpha Beta"), Not, Literal(All, "x").
        /// </summary>
        private static List<Token> Tokenize(string text)
        {
            var tokens = new List<Token>();
            int i = 0;
            int n = text.Length;
            while (i < n)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                { i++; continue; }

                if (c == '(')
                {
                    tokens.Add(new Token { Kind = TokenKind.LeftParen });
                    i++;
                    continue;
                }
                if (c == ')')
                {
                    tokens.Add(new Token { Kind = TokenKind.RightParen });
                    i++;
                    continue;
                }
                if (c == '|')
                {
                    tokens.Add(new Token { Kind = TokenKind.Or });
                    i++;
                    continue;
                }
                // A '-' becomes Not only where a token starts; inside a word such as 2023-01 it
                // stays part of the word, because the word loop below does not stop on it.
                if (c == '-')
                {
                    tokens.Add(new Token { Kind = TokenKind.Not });
                    i++;
                    continue;
                }

                LogSearchField field = LogSearchField.All;
                int wordStart = i;
                // Returns i itself when no known prefix is present, so i only moves past a prefix
                // that resolved to a field.
                int fieldPrefix = TryReadFieldPrefix(text, i, out field);
                if (fieldPrefix > i)
                {
                    i = fieldPrefix;
                }

                // A quote may follow a field prefix directly, as in lieferant:"a b"; its content
                // becomes one literal, spaces and operator words included.
                if (i < n && text[i] == '"')
                {
                    // quoted literal -- keine weiteren Sonderzeichen
                    string literal;
                    int close = text.IndexOf('"', i + 1);
                    // An unclosed quote takes the rest of the input as its literal; "" yields an
                    // empty literal, which ParseAtom discards.
                    if (close < 0)
                    {
                        literal = text.Substring(i + 1);
                        i = n;
                    }
                    else
                    {
                        literal = text.Substring(i + 1, close - i - 1);
                        i = close + 1;
                    }
                    tokens.Add(new Token { Kind = TokenKind.Literal, Field = field, Text = literal });
                    continue;
                }

                int tokenStart = i;
                while (i < n)
                {
                    char d = text[i];
                    // A bare word ends only at whitespace, a parenthesis or '|'; quotes, '-' and
                    // ':' inside it stay part of the word.
                    if (char.IsWhiteSpace(d) || d == '(' || d == ')' || d == '|')
                        break;
                    i++;
                }
                string word = text.Substring(tokenStart, i - tokenStart);
                if (field == LogSearchField.All && tokenStart != wordStart)
                {
                    // Feld-Literal mit Inhalt des Wortes muss im All-Feld landen.
                    word = text.Substring(wordStart, i - wordStart);
                }

                // Operator words are recognised only without a field prefix and outside quotes, so
                // status:oder and "oder" stay search terms.
                if (field == LogSearchField.All && TryKeywordOperator(word, out var op))
                {
                    tokens.Add(new Token { Kind = op });
                }
                else
                {
                    tokens.Add(new Token { Kind = TokenKind.Literal, Field = field, Text = word });
                }
            }
            return tokens;
        }

        /// <summary>
        /// Reads a run of letters and succeeds only if a ':' follows and the name resolves; it then
        /// returns the index after the colon. Example: for "xyz:abc" the name does not resolve, so
        /// i is returned and the whole word becomes an All literal.
        /// </summary>
        private static int TryReadFieldPrefix(string text, int i, out LogSearchField field)
        {
            field = LogSearchField.All;
            int n = text.Length;
            int k = i;
            while (k < n)
            {
                char c = text[k];
                if (!(char.IsLetter(c) || c == '\u00E4' || c == '\u00F6' || c == '\u00FC' ||
                      c == '\u00C4' || c == '\u00D6' || c == '\u00DC' || c == '\u00DF'))
                    break;
                k++;
            }
            if (k > i && k < n && text[k] == ':')
            {
                string name = text.Substring(i, k - i);
                if (ResolveField(name, out field))
                    return k + 1;
                field = LogSearchField.All;
            }
            return i;
        }

        private static bool TryKeywordOperator(string word, out TokenKind kind)
        {
            // Comparison ignores case, so UND, And and und all give the same operator in either
            // language.
            string lower = word.ToLowerInvariant();
            if (lower == "und" || lower == "and")
            { kind = TokenKind.And; return true; }
            if (lower == "oder" || lower == "or")
            { kind = TokenKind.Or; return true; }
            if (lower == "nicht" || lower == "not")
            { kind = TokenKind.Not; return true; }
            kind = TokenKind.Literal;
            return false;
        }

        private static bool ResolveField(string name, out LogSearchField field)
        {
            // Names ignore case; datum, date, verarbeitet and processed all map to DateProcessed;
            // an unknown name returns false with field All.
            string n = name.ToLowerInvariant();
            switch (n)
            {
                case "profil": case "profile":
                    field = LogSearchField.Profile; return true;
                case "datum": case "date":
                    field = LogSearchField.DateProcessed; return true;
                case "verarbeitet": case "processed":
                    field = LogSearchField.DateProcessed; return true;
                case "betrag": case "amount":
                    field = LogSearchField.Amount; return true;
                case "seller": case "lieferant":
                    field = LogSearchField.Seller; return true;
                case "rechnungsnr": case "rechnungsnummer": case "invoiceid":
                    field = LogSearchField.InvoiceId; return true;
                case "ordner": case "folder":
                    field = LogSearchField.Folder; return true;
                case "dateiname": case "filename": case "datei": case "file":
                    field = LogSearchField.FileName; return true;
                case "status":
                    field = LogSearchField.Status; return true;
                case "anhang": case "attachment": case "anhaenge":
                    field = LogSearchField.Attachment; return true;
            }
            field = LogSearchField.All;
            return false;
        }

        // ------------------------------------------------------------------ Parser -------

        private static Node ParseOr(List<Token> tokens, ref int pos)
        {
            // Or binds loosest. Example: "a oder b c" becomes Or(a, And(b, c)), because ParseAnd
            // consumes "b c" before Or is seen.
            var node = ParseAnd(tokens, ref pos);
            while (pos < tokens.Count && tokens[pos].Kind == TokenKind.Or)
            {
                pos++;
                var rhs = ParseAnd(tokens, ref pos);
                node = OrNode.Combine(node, rhs);
            }
            return node;
        }

        private static Node ParseAnd(List<Token> tokens, ref int pos)
        {
            var node = ParseNot(tokens, ref pos);
            while (pos < tokens.Count)
            {
                var t = tokens[pos];
                if (t.Kind == TokenKind.And)
                {
                    pos++;
                    var rhs = ParseNot(tokens, ref pos);
                    node = AndNode.Combine(node, rhs);
                    continue;
                }
                // Two terms side by side count as an implicit and; a RightParen or Or token ends
                // the loop and goes back to the caller.
                if (t.Kind == TokenKind.Literal ||
                    t.Kind == TokenKind.Not ||
                    t.Kind == TokenKind.LeftParen)
                {
                    var rhs = ParseNot(tokens, ref pos);
                    node = AndNode.Combine(node, rhs);
                    continue;
                }
                break;
            }
            return node;
        }

        private static Node ParseNot(List<Token> tokens, ref int pos)
        {
            if (pos < tokens.Count && tokens[pos].Kind == TokenKind.Not)
            {
                pos++;
                var target = ParseNot(tokens, ref pos);
                // "nicht" with nothing after it gives null and vanishes; "nicht nicht a" nests two
                // NotNodes.
                return target == null ? null : new NotNode(target);
            }
            return ParseAtom(tokens, ref pos);
        }

        /// <summary>
        /// Every branch advances pos when a token remains, which guarantees that the loops in
        /// ParseAnd and ParseOr make progress.
        /// </summary>
        private static Node ParseAtom(List<Token> tokens, ref int pos)
        {
            if (pos >= tokens.Count)
                return null;
            var t = tokens[pos];
            if (t.Kind == TokenKind.LeftParen)
            {
                pos++;
                var inner = ParseOr(tokens, ref pos);
                // A missing closing parenthesis is tolerated; the group simply ends where the
                // tokens run out.
                if (pos < tokens.Count && tokens[pos].Kind == TokenKind.RightParen)
                    pos++;
                return inner;
            }
            if (t.Kind == TokenKind.Literal)
            {
                pos++;
                // An empty literal, as from "", yields null so it adds no condition.
                if (!string.IsNullOrEmpty(t.Text))
                    return new TermNode(t.Field, t.Text);
                return null;
            }
            // RightParen/And/Or auf Atom-Position -> ueberspringen
            pos++;
            return null;
        }

        // ------------------------------------------------------------------ Knoten -------

        private abstract class Node
        {
            public abstract bool Evaluate(ILogSearchRecord record);
        }

        private sealed class OrNode : Node
        {
            private readonly Node _left;
            private readonly Node _right;
            private OrNode(Node left, Node right)
            { _left = left; _right = right; }
            /// <summary>
            /// A null side means the operand was empty; the other side is returned alone, and two
            /// null sides give null.
            /// </summary>
            public static Node Combine(Node left, Node right)
            {
                if (left == null) return right;
                if (right == null) return left;
                return new OrNode(left, right);
            }
            /// <summary>
            /// Combine only builds a node with two non-null children, so Evaluate can call both
            /// without checks; || stops after a true left side.
            /// </summary>
            public override bool Evaluate(ILogSearchRecord record) =>
                _left.Evaluate(record) || _right.Evaluate(record);
        }

        private sealed class AndNode : Node
        {
            private readonly Node _left;
            private readonly Node _right;
            private AndNode(Node left, Node right)
            { _left = left; _right = right; }
            public static Node Combine(Node left, Node right)
            {
                if (left == null) return right;
                if (right == null) return left;
                return new AndNode(left, right);
            }
            /// <summary>
            /// &amp;&amp; skips the right side once the left side is false.
            /// </summary>
            public override bool Evaluate(ILogSearchRecord record) =>
                _left.Evaluate(record) && _right.Evaluate(record);
        }

        private sealed class NotNode : Node
        {
            private readonly Node _operand;
            /// <summary>
            /// ParseNot creates this only with a non-null operand.
            /// </summary>
            public NotNode(Node operand) { _operand = operand; }
            public override bool Evaluate(ILogSearchRecord record) =>
                !_operand.Evaluate(record);
        }

        private sealed class TermNode : Node
        {
            private readonly LogSearchField _field;
            private readonly string _text;
            private readonly Regex _pattern;

            public TermNode(LogSearchField field, string text)
            {
                _field = field;
                _text = text;
                // A term containing '*' or '?' is matched through a regex; any other term uses a
                // plain substring test.
                if (text.IndexOf('*') >= 0 || text.IndexOf('?') >= 0)
                    _pattern = WildcardToRegex(text);
            }

            public override bool Evaluate(ILogSearchRecord record)
            {
                // A missing field text counts as empty; a plain term never matches it, because
                // ParseAtom only builds terms with non-empty text.
                string hay = record.GetSearchText(_field) ?? string.Empty;
                if (_pattern != null)
                    return _pattern.IsMatch(hay);
                return hay.IndexOf(_text, StringComparison.OrdinalIgnoreCase) >= 0;
            }

            /// <summary>
            /// '?' becomes '.', and other characters are escaped so they match literally. The
            /// pattern is not anchored, so it can match anywhere: "R?-1" becomes R.-1 and matches
            /// inside "RE-100".
            /// </summary>
            private static Regex WildcardToRegex(string wildcard)
            {
                var sb = new StringBuilder(wildcard.Length + 8);
                foreach (char c in wildcard)
                {
                    if (c == '*') sb.Append(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760362093));
                    else if (c == '?') sb.Append('.');
                    else sb.Append(Regex.Escape(c.ToString()));
                }
                // Singleline lets '.' also match a line break, so a '?' in the term can match a
                // line break as well.
                return new Regex(sb.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
            }
        }
    }
}
