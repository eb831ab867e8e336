/*
 * Builds two case-insensitive word sets from a document's annotations: words with a hyphen between
 * letters, and plain words of three or more characters that contain no hyphen. FromDocument walks
 * each element; paragraph and text-block runs go through AddLine, which flags the last word of
 * each line, while table cells and entry names are split on whitespace and added unflagged.
 * IsHyphenatedWord then accepts a word only if it was seen hyphenated and its form with a
 * StringTable string removed was never seen as a plain word.
 */
using InvoiceRecognition.Services.Intelligence;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class WordDictionary
{
    private readonly HashSet<string> hyphenatedWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    private readonly HashSet<string> plainWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    public WordDictionary()
    {
    }

    /// <summary>
    /// Counts only the hyphenated set; plain words are not included.
    /// </summary>
    public int WordCount()
    {
        return hyphenatedWords.Count;
    }

    public bool IsHyphenatedWord(string word)
    {
        return hyphenatedWords.Contains(word) && !plainWords.Contains(word.Replace(StringTable.Decode(-430504244), string.Empty));
    }

    public static WordDictionary FromDocument(PageTextData document)
    {
        WordDictionary dictionary = new WordDictionary();
        // Flattens the elements of every annotation node; element types not matched by the switch
        // below are ignored.
        IEnumerable<ElementBase> elements = document.Annotations
            .SelectMany((LayoutNode node) => node.GetElements());
        foreach (ElementBase element in elements)
        {
            switch (element)
            {
                case Paragraph paragraph:
                    foreach (TextLine line in paragraph.Runs)
                    {
                        dictionary.AddLine(line);
                    }
                    break;
                case TextBlock2 textBlock:
                    foreach (TextLine line in textBlock.Fragments.SelectMany((Fragment fragment) => fragment.Runs))
                    {
                        dictionary.AddLine(line);
                    }
                    break;
                case TextBlockGroup group:
                    foreach (TextBlock block in group.Lines.SelectMany((PageContent content) => content.Items))
                    {
                        // A null separator array makes Split break on whitespace, and empty
                        // entries are dropped.
                        foreach (string word in block.JoinText().Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                        {
                            dictionary.AddWord(word, false);
                        }
                    }
                    break;
                case TaggedEntryGroup entries:
                    foreach (string word in entries.Items.SelectMany((TaggedEntry entry) => entry.GetName().Split((char[])null, StringSplitOptions.RemoveEmptyEntries)))
                    {
                        dictionary.AddWord(word, false);
                    }
                    break;
            }
        }
        return dictionary;
    }

    private void AddLine(TextLine line)
    {
        for (int index = 0; index < line.Items.Count; index++)
        {
            // Flagging the last item lets AddWord skip a hyphenated word that ends a line.
            AddWord(line.Items[index].Label, index == line.Items.Count - 1);
        }
    }

    private void AddWord(string text, bool isLast)
    {
        string word = NormalizeWord(text);
        if (word != null)
        {
            // A hyphenated word at the end of a line is not recorded, so only words hyphenated
            // inside a line enter the set; plain words are stored wherever they appear.
            if (!isLast)
            {
                hyphenatedWords.Add(word);
            }
        }
        else
        {
            int start = 0;
            int end = text.Length;
            while (start < end && !char.IsLetterOrDigit(text[start]))
            {
                start++;
            }

            while (end > start && !char.IsLetterOrDigit(text[end - 1]))
            {
                end--;
            }

            // Example: "(cat)," trims to "cat" and is stored; "10-20" has a hyphen not between
            // letters, so NormalizeWord returned null, and its hyphen keeps it out of the plain
            // set too.
            if (end - start >= 3 && !text.AsSpan(start, end - start).Contains('-'))
            {
                plainWords.Add(text.Substring(start, end - start));
            }
        }
    }

    internal static string? NormalizeWord(string text)
    {
        int start = 0;
        int end = text.Length;
        while (start < end && !char.IsLetterOrDigit(text[start]))
        {
            start++;
        }

        while (end > start && !char.IsLetterOrDigit(text[end - 1]))
        {
            end--;
        }

        // Fewer than three characters between the first and last letter or digit yields null, e.g.
        // "a-b".
        if (end - start < 3)
        {
            return null;
        }

        string trimmed = text.Substring(start, end - start);
        bool hasInnerHyphen = false;
        // The search stops at the first hyphen with a letter on both sides, so "well-known" is
        // returned trimmed while "x--y" returns null.
        for (int index = 1; index < trimmed.Length - 1 && !hasInnerHyphen; index++)
        {
            hasInnerHyphen = trimmed[index] == '-' && char.IsLetter(trimmed[index - 1]) && char.IsLetter(trimmed[index + 1]);
        }

        if (!hasInnerHyphen)
        {
            return null;
        }

        return trimmed;
    }
}
