/*
 * Turns positioned PDF glyphs into text lines, then rejoins numeric tokens that were split apart.
 * GroupIntoColumns clusters glyphs into rows by baseline or vertical overlap. It then walks each
 * row left to right and calls EmitBlocks or FlushBuffer depending on the horizontal gap, with
 * results collected in a shared ColumnState. MergeWordFragments takes a left-to-right list of
 * SearchHit tokens and attaches number pieces such as ranges, separators, times and suffixes to
 * the preceding token, then passes its output to MergeCloseChunks to join adjacent digit-like
 * chunks. Every gap threshold is an options ratio multiplied by a glyph scale or a token Score
 * floored at 1.
 */
using PdfParserLibrary.DocumentModel;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class ColumnDetector2
{
    /// <summary>
    /// Glyphs are compared against rows in the order the rows were created, and the first row that
    /// accepts a glyph wins, so a glyph that fits two rows joins the earlier one.
    /// </summary>
    private List<TextLine> GroupIntoColumns(List<Glyph> glyphs)
    {
        ColumnState state = new ColumnState { Layout = this };
        List<Glyph> orderedGlyphs = glyphs.OrderBy(glyph => glyph.GetBounds().Y).ThenBy(glyph => glyph.GetBounds().X).ToList();
        List<GlyphGroup> rows = new List<GlyphGroup>();

        foreach (Glyph glyph in orderedGlyphs)
        {
            GlyphGroup? matchedRow = null;

            foreach (GlyphGroup row in rows)
            {
                // The tolerance is the larger of the glyph's scale and the row's tallest glyph's
                // scale, never below 1; with scales 10 and 12 it is 12, so bottoms within 12 times
                // the baseline ratio match.
                double tolerance = Math.Max(Math.Max(glyph.GetScale(), row.GetTallestGlyph().GetScale()), 1);

                if (Math.Abs(glyph.GetBounds().Bottom - row.GetTallestGlyph().GetBounds().Bottom) <= tolerance * options.GetBaselineToleranceRatio()
                    || (glyph.GetBounds().VerticalOverlap(row.GetBounds()) / Math.Max(Math.Min(glyph.GetBounds().Height, row.GetBounds().Height), 0.1) >= options.GetMinRowOverlapRatio()
                    && Math.Max(glyph.GetBounds().Height, row.GetBounds().Height) <= Math.Max(glyph.GetBounds().Height <= row.GetBounds().Height ? glyph.GetScale() : row.GetTallestGlyph().GetScale(), 1) * options.GetMaxRowHeightRatio()))
                {
                    matchedRow = row;
                    break;
                }
            }

            // No row matched, so the glyph seeds a new row that later glyphs can join.
            if (matchedRow is null)
            {
                matchedRow = new GlyphGroup(glyph);
                rows.Add(matchedRow);
            }

            matchedRow.Add(glyph);
        }

        state.Blocks = new List<TextLine>();

        foreach (List<Glyph> rowGlyphs in rows.Select(row => row.Glyphs))
        {
            // Each row is re-sorted by X alone, because the outer sort used Y first and glyphs in
            // one row can differ slightly in Y.
            List<Glyph> lineGlyphs = rowGlyphs.OrderBy(glyph => glyph.GetBounds().X).ToList();
            BlockBuffer buffer = new BlockBuffer
            {
                ColumnBlocks = new List<SearchHit>(),
                LineRuns = new List<Glyph>()
            };
            // Whitespace glyphs are never buffered; this flag only records that one lay between
            // the last buffered glyph and the next.
            bool sawWhitespace = false;

            foreach (Glyph glyph in lineGlyphs)
            {
                if (char.IsWhiteSpace(glyph.GetCharacter()))
                {
                    sawWhitespace = true;
                    continue;
                }

                // The first visible glyph of a row has nothing to measure against and is simply
                // buffered.
                if (buffer.LineRuns.Count > 0 || buffer.ColumnBlocks.Count > 0)
                {
                    // When LineRuns is empty but ColumnBlocks is not, the gap is measured from the
                    // right edge of the last hit's Area and scaled by the current glyph.
                    Glyph? previousGlyph = buffer.LineRuns.Count > 0 ? buffer.LineRuns[buffer.LineRuns.Count - 1] : null;
                    double previousRight = previousGlyph is null
                        ? buffer.ColumnBlocks[buffer.ColumnBlocks.Count - 1].Area.Right
                        : previousGlyph.GetBounds().Right;
                    double scale = Math.Max(previousGlyph is null ? glyph.GetScale() : previousGlyph.GetScale(), 1);
                    double gap = glyph.GetBounds().X - previousRight;

                    // The block gap is tested first, so a wide gap calls EmitBlocks even if
                    // whitespace was seen; only narrower gaps reach the word test. Both calls take
                    // state and buffer by ref, so they can change the values this loop keeps
                    // using.
                    if (gap > scale * options.GetBlockGapRatio())
                    {
                        EmitBlocks(ref state, ref buffer);
                    }
                    else if (sawWhitespace || gap > scale * options.GetWordGapRatio())
                    {
                        FlushBuffer(ref state, ref buffer);
                    }
                }

                buffer.LineRuns.Add(glyph);
                // Reset after each visible glyph, so only whitespace directly before the next
                // glyph counts.
                sawWhitespace = false;
            }

            // The row's remaining glyphs go to EmitBlocks before the next row starts, so no run
            // carries across rows.
            EmitBlocks(ref state, ref buffer);
        }

        return state.Blocks;
    }

    /// <summary>
    /// Rules run in order and the first match wins. A matching rule extends the last merged token,
    /// keeps its PageIndex and Score and unites the areas. A token that no rule takes is appended
    /// unchanged.
    /// </summary>
    private List<SearchHit> MergeWordFragments(List<SearchHit> tokens)
    {
        List<SearchHit> mergedTokens = new List<SearchHit>();

        for (int index = 0; index < tokens.Count; index++)
        {
            // The operator rule needs a merged token before the sign and an input token after it,
            // so a leading or trailing sign is never joined.
            if (mergedTokens.Count > 0 && index + 1 < tokens.Count)
            {
                switch (tokens[index].Label)
                {
                    case "+":
                    case "-":
                        SearchHit previousOperatorToken = mergedTokens[mergedTokens.Count - 1];

                        // This turns "10", "-", "20" into "10-20" when the left token ends in a
                        // digit, the right token has two to four digits and both gaps fit. Then
                        // index++ skips the consumed right operand.
                        if (char.IsDigit(previousOperatorToken.Label[previousOperatorToken.Label.Length - 1]) && IsGroupedNumberToken(tokens[index + 1].Label))
                        {
                            double sameCharacterHeight = Math.Max(previousOperatorToken.Score, 1) * options.GetNumberJoinGapRatio();

                            if (tokens[index].Area.X - previousOperatorToken.Area.Right <= sameCharacterHeight
                                && tokens[index + 1].Area.X - tokens[index].Area.Right <= sameCharacterHeight)
                            {
                                mergedTokens[mergedTokens.Count - 1] = new SearchHit
                                {
                                    Label = previousOperatorToken.Label + tokens[index].Label + tokens[index + 1].Label,
                                    Area = Rect.Union(Rect.Union(previousOperatorToken.Area, tokens[index].Area), tokens[index + 1].Area),
                                    PageIndex = previousOperatorToken.PageIndex,
                                    Score = previousOperatorToken.Score
                                };

                                index++;
                                continue;
                            }
                        }

                        // A sign that fails these tests falls through the later rules, none of
                        // which accepts a lone "+" or "-", so it is appended alone.
                        break;
                }
            }

            // A two-to-four digit token joins a previous token ending in a digit followed by ','
            // or '.', so "1," and "234" become "1,234"; the length check makes sure that digit
            // exists.
            if (mergedTokens.Count > 0 && IsGroupedNumberToken(tokens[index].Label))
            {
                SearchHit previousToken = mergedTokens[mergedTokens.Count - 1];

                if (previousToken.Label.Length >= 2)
                {
                    switch (previousToken.Label[previousToken.Label.Length - 1])
                    {
                        case ',':
                        case '.':
                            if (char.IsDigit(previousToken.Label[previousToken.Label.Length - 2])
                                && tokens[index].Area.X - previousToken.Area.Right <= Math.Max(previousToken.Score, 1) * options.GetNumberJoinGapRatio())
                            {
                                mergedTokens[mergedTokens.Count - 1] = new SearchHit
                                {
                                    Label = previousToken.Label + tokens[index].Label,
                                    Area = Rect.Union(previousToken.Area, tokens[index].Area),
                                    PageIndex = previousToken.PageIndex,
                                    Score = previousToken.Score
                                };

                                continue;
                            }

                            break;
                    }
                }
            }

            // This is the same join with the separator on the right-hand token: "1" and ",234"
            // become "1,234". Two to four digits must follow the separator, so the token is three
            // to five characters long.
            if (mergedTokens.Count > 0
                && tokens[index].Label.Length >= 3
                && (tokens[index].Label[0] == ',' || tokens[index].Label[0] == '.')
                && IsGroupedNumberToken(tokens[index].Label.Substring(1))
                && char.IsDigit(mergedTokens[mergedTokens.Count - 1].Label[mergedTokens[mergedTokens.Count - 1].Label.Length - 1])
                && tokens[index].Area.X - mergedTokens[mergedTokens.Count - 1].Area.Right <= Math.Max(mergedTokens[mergedTokens.Count - 1].Score, 1) * options.GetNumberJoinGapRatio())
            {
                SearchHit previousToken = mergedTokens[mergedTokens.Count - 1];

                mergedTokens[mergedTokens.Count - 1] = new SearchHit
                {
                    Label = previousToken.Label + tokens[index].Label,
                    Area = Rect.Union(previousToken.Area, tokens[index].Area),
                    PageIndex = previousToken.PageIndex,
                    Score = previousToken.Score
                };

                continue;
            }

            // This completes a time-like value: "12:3" followed by the single digit "0" becomes
            // "12:30".
            if (mergedTokens.Count > 0 && tokens[index].Label.Length == 1 && char.IsDigit(tokens[index].Label[0]))
            {
                SearchHit previousToken = mergedTokens[mergedTokens.Count - 1];

                if (previousToken.Label.Length >= 3 && char.IsDigit(previousToken.Label[previousToken.Label.Length - 1]) && previousToken.Label[previousToken.Label.Length - 2] == ':')
                {
                    if (tokens[index].Area.X - previousToken.Area.Right <= Math.Max(previousToken.Score, 1) * options.GetNumberJoinGapRatio())
                    {
                        mergedTokens[mergedTokens.Count - 1] = new SearchHit
                        {
                            Label = previousToken.Label + tokens[index].Label,
                            Area = Rect.Union(previousToken.Area, tokens[index].Area),
                            PageIndex = previousToken.PageIndex,
                            Score = previousToken.Score
                        };

                        continue;
                    }
                }
            }

            // A token starting with '%' or ')' is attached using the separate suffix gap ratio, so
            // "15" and "%" become "15%".
            if (mergedTokens.Count > 0 && tokens[index].Label.Length > 0 && "%)".Contains(tokens[index].Label[0]))
            {
                SearchHit previousToken = mergedTokens[mergedTokens.Count - 1];

                if (tokens[index].Area.X - previousToken.Area.Right <= Math.Max(previousToken.Score, 1) * options.GetSuffixGapRatio())
                {
                    mergedTokens[mergedTokens.Count - 1] = new SearchHit
                    {
                        Label = previousToken.Label + tokens[index].Label,
                        Area = Rect.Union(previousToken.Area, tokens[index].Area),
                        PageIndex = previousToken.PageIndex,
                        Score = previousToken.Score
                    };

                    continue;
                }
            }

            mergedTokens.Add(tokens[index]);
        }

        return MergeCloseChunks(mergedTokens);
    }

    /// <summary>
    /// A chunk made only of grouped-number characters joins whichever neighbour is closer, as long
    /// as that gap is within the digit group limit. The left neighbour wins ties, and a missing
    /// neighbour counts as double.MaxValue, so it is never chosen.
    /// </summary>
    private List<SearchHit> MergeCloseChunks(List<SearchHit> tokens)
    {
        List<SearchHit> mergedTokens = new List<SearchHit>();

        for (int index = 0; index < tokens.Count; index++)
        {
            SearchHit token = tokens[index];

            if (token.Label.Length > 0 && token.Label.All(character => IsGroupedNumberCharacter(character)))
            {
                double maximumSameWordGap = Math.Max(token.Score, 1) * options.GetDigitGroupGapRatio();
                double leftGap = mergedTokens.Count > 0 ? token.Area.X - mergedTokens[mergedTokens.Count - 1].Area.Right : double.MaxValue;
                double rightGap = index + 1 < tokens.Count ? tokens[index + 1].Area.X - token.Area.Right : double.MaxValue;

                // For example, with a left gap of 2 and a right gap of 5, both under the limit,
                // the chunk is appended to the previous merged token.
                if (leftGap <= maximumSameWordGap && leftGap <= rightGap)
                {
                    SearchHit previousToken = mergedTokens[mergedTokens.Count - 1];

                    mergedTokens[mergedTokens.Count - 1] = new SearchHit
                    {
                        Label = string.Concat(previousToken.Label, token.Label),
                        Area = Rect.Union(previousToken.Area, token.Area),
                        PageIndex = previousToken.PageIndex,
                        Score = previousToken.Score
                    };

                    continue;
                }

                // Merging rightward overwrites tokens[index + 1] with the combined chunk, which
                // takes the next token's PageIndex and Score. The next iteration treats that
                // combined token as its own chunk, so a chain can keep growing.
                if (rightGap <= maximumSameWordGap)
                {
                    SearchHit nextToken = tokens[index + 1];

                    tokens[index + 1] = new SearchHit
                    {
                        Label = string.Concat(token.Label, nextToken.Label),
                        Area = Rect.Union(token.Area, nextToken.Area),
                        PageIndex = nextToken.PageIndex,
                        Score = nextToken.Score
                    };

                    continue;
                }
            }

            mergedTokens.Add(token);
        }

        return mergedTokens;
    }

    /// <summary>
    /// Returns true only for two to four characters that all pass char.IsDigit, so empty text,
    /// single digits and five or more digits return false.
    /// </summary>
    private static bool IsGroupedNumberToken(string text)
    {
        switch (text.Length)
        {
            case 2:
            case 3:
            case 4:
                return text.All(char.IsDigit);
            default:
                break;
        }

        return false;
    }
}
