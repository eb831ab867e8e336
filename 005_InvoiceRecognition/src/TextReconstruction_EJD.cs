using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal static class Dehyphenator {
    private static readonly System.Collections.Generic.HashSet<string> ExcludedWords = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase) {
        StringTable.Decode(-430483322),
        StringTable.Decode(-430483312),
        StringTable.Decode(-430483299),
        StringTable.Decode(-430483290)
        };

    /// <summary>
    /// Assembles a list of <see cref="TextLine"/> objects to a line-wide string.
    /// </summary>
    /// <param name="fragments">An ordered list of boxes in one line</param>
    /// <param name="dictionary">The word dictionary used to recognise known compounds</param>
    internal static string JoinFragments(System.Collections.Generic.List<TextLine> fragments, WordDictionary dictionary) {
        System.Text.StringBuilder line = new System.Text.StringBuilder();
        bool skipSpaceForSplitWord = false;
        for (int i = 0; i < fragments.Count; i++) {
            string text = fragments[i].JoinedText();
            if (line.Length > 0 && skipSpaceForSplitWord == false) {
                line.Append(' ');
            }

            skipSpaceForSplitWord = false;

            if (i < fragments.Count - 1 && EndsWithHyphen(text)) {
                // Keep the hyphen of a known compound, otherwise drop it.
                if (dictionary != null && IsKnownCompound(text, fragments[i + 1].JoinedText(), dictionary)) {
                    line.Append(text);
                } else {
                    line.Append(text, 0, text.Length - 1);
                }

                skipSpaceForSplitWord = true;
            } else if (i < fragments.Count - 1 && IsWrappedWordBreak(text, fragments[i + 1].JoinedText())) {
                // Replace the two-character ending and check the rebuilt text against the dictionary.
                string reconstructed = text.Substring(0, text.Length - 2).TrimEnd() + StringTable.Decode(-430504244);
                if (dictionary != null && IsKnownCompound(reconstructed, fragments[i + 1].JoinedText(), dictionary)) {
                    line.Append(reconstructed);
                } else {
                    // Otherwise drop the two-character ending.
                    line.Append(text, 0, text.Length - 2);
                }

                skipSpaceForSplitWord = true;
            } else {
                line.Append(text);
            }
        }

        return line.ToString();
    }

    /// <summary>
    /// Decides whether a hyphenated word break belongs to a compound that keeps its
    /// hyphen: returns true when the last word of the current text, joined with the
    /// leading word of the next text, is known to the shared word dictionary.
    /// </summary>
    internal static bool IsKnownCompound(string current, string next, WordDictionary dictionary) {
        string reconstructed = BuildJoinedCandidate(current, next);
        return reconstructed != null && dictionary.IsHyphenatedWord(reconstructed);
    }

    /// <summary>
    /// Joins the last token of the current text (leading punctuation removed, hyphen
    /// kept) with the leading letters of the next text. Returns null when the token is
    /// shorter than two characters or the next text does not start with a letter.
    /// </summary>
    internal static string BuildJoinedCandidate(string current, string next) {
        // The token before the hyphen may carry leading punctuation (e.g. "(NUB-").
        int separator = current.LastIndexOf(' ');
        string tail = current.Substring(separator + 1);
        int tailStart = 0;
        while (tailStart < tail.Length && !char.IsLetterOrDigit(tail[tailStart])) { tailStart++; }
        tail = tail.Substring(tailStart);

        int headStart = 0;
        while (headStart < next.Length && char.IsWhiteSpace(next[headStart])) { headStart++; }
        int headEnd = headStart;
        while (headEnd < next.Length && char.IsLetter(next[headEnd])) { headEnd++; }
        if (tail.Length < 2 || headEnd == headStart) { return null; }
        return tail + next.Substring(headStart, headEnd - headStart);
    }

    /// <summary>
    /// Detects whether the given text is a hyphenated word break, such as "Mehr-".
    /// </summary>
    internal static bool EndsWithHyphen(string text) {
        return text.EndsWith('-') && text.Length > 1 && char.IsLetter(text[text.Length - 2]);
    }

    /// <summary>
    /// Detects a word break inside a field: the text ends with the two-character break
    /// marker preceded by a letter, the next text starts lowercase, and the last word
    /// of the text is not one of the excluded words.
    /// </summary>
    internal static bool IsWrappedWordBreak(string text, string next) {
        return text.EndsWith(StringTable.Decode(-430483278)) && text.Length > 2
            && char.IsLetter(text[text.Length - 3])
            && StartsWithLowercase(next)
            && !EndsWithExcludedWord(text);
    }

    private static bool StartsWithLowercase(string next) {
        foreach (char c in next) {
            if (!char.IsWhiteSpace(c)) {
                return char.IsLower(c);
            }
        }

        return false;
    }

    private static bool EndsWithExcludedWord(string text) {
        string withoutHyphen = text.Substring(0, text.Length - 2).TrimEnd();
        int separator = withoutHyphen.LastIndexOf(' ');
        return ExcludedWords.Contains(separator < 0 ? withoutHyphen : withoutHyphen.Substring(separator + 1));
    }
}
