using System;
using System.Collections.Generic;
using System.Linq;

internal static class ClusterDetector
{
    public static List<CaptureState> ClusterBlocks(IReadOnlyList<Chunk> chunks,
        List<TextLine> lines,
        IReadOnlyList<ElementBase> elements, double pageWidth, double pageHeight,
        TuningSettings settings)
    {
        if (chunks.Count < settings.GetCount08())
            return [];

        // Grid-zelltabelle fuer Clusterdetektion
        int columns = Math.Max(1, (int)Math.Ceiling(pageWidth / 20));
        int rows = Math.Max(1, (int)Math.Ceiling(pageHeight / 20));
        int[,] cellCounts = new int[columns, rows];

        foreach (Chunk chunk in chunks)
        {
            var b = chunk.GetBounds();
            if (b.GetWidth() > pageWidth * 0.95 &&
                b.GetHeight() > pageHeight * 0.95)
                continue;

            int firstColumn = Math.Clamp((int)(b.GetX() / 20), 0, columns - 1);
            int lastColumn = Math.Clamp((int)(b.GetRight() / 20), 0, columns - 1);
            int firstRow = Math.Clamp((int)(b.GetY() / 20), 0, rows - 1);
            int lastRow = Math.Clamp((int)(b.GetBottom() / 20), 0, rows - 1);
            for (int x = firstColumn; x <= lastColumn; x++)
            for (int y = firstRow; y <= lastRow; y++)
                cellCounts[x, y]++;
        }

        // Konnexkomponenten-Suche (8-Connectivity)
        List<CaptureState> result = [];
        bool[,] visited = new bool[columns, rows];

        for (int x = 0; x < columns; x++)
        {
            for (int y = 0; y < rows; y++)
            {
                if (visited[x, y] || cellCounts[x, y] < 2)
                    continue;

                Stack<(int X, int Y)> stack = new();
                stack.Push((x, y));
                visited[x, y] = true;

                var total = 0;
                var minX = x;
                var maxX = x;
                var minY = y;
                var maxY = y;

                while (stack.Count > 0)
                {
                    (int X, int Y) cell = stack.Pop();
                    total += cellCounts[cell.X, cell.Y];

                    minX = Math.Min(minX, cell.X);
                    maxX = Math.Max(maxX, cell.X);
                    minY = Math.Min(minY, cell.Y);
                    maxY = Math.Max(maxY, cell.Y);

                    for (int dx = -1; dx <= 1; dx++)
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        int nx = cell.X + dx;
                        int ny = cell.Y + dy;
                        if (nx >= 0 && nx < columns &&
                            ny >= 0 && ny < rows &&
                            visited[nx, ny] == false &&
                            cellCounts[nx, ny] >= 2)
                        {
                            visited[nx, ny] = true;
                            stack.Push((nx, ny));
                        }
                    }
                }

                double left = minX * 20;
                double top = minY * 20;
                var candidate = new ClusterCandidate
                {
                    Bounds = new PdfParserLibrary.DocumentModel.Rect(
                        left,
                        top,
                        Math.Min(pageWidth, (maxX + 1) * 20) - left,
                        Math.Min(pageHeight, (maxY + 1) * 20) - top
                    )
                };

                if (total < settings.GetCount08())
                    continue;
                if (candidate.Bounds.Width < settings.GetMinimumWidth() ||
                    candidate.Bounds.Height < settings.GetRatio22())
                    continue;

                double area = candidate.Bounds.Width * candidate.Bounds.Height;
                if ((elements.Sum(element => candidate.OverlapWithElement(element)) > area * settings.GetElementOverlapRatio()) ||
                    (lines.Sum(line => candidate.OverlapWithPath(line)) > area * settings.GetRatio24()))
                    continue;

                result.Add(new CaptureState { Bounds2 = candidate.Bounds });
                result[^1].SetFlagged(true);
                result[^1].SetConfidence(0.7);
            }
        }

        return result;
    }

    private static double IntersectionArea(PdfParserLibrary.DocumentModel.Rect first,
        PdfParserLibrary.DocumentModel.Rect second) =>
        Math.Max(0,
            Math.Min(first.Right, second.Right) -
            Math.Max(first.X, second.X)) *
        Math.Max(0,
            Math.Min(first.Bottom, second.Bottom) -
            Math.Max(first.Y, second.Y));

    private sealed class ClusterCandidate
    {
        public PdfParserLibrary.DocumentModel.Rect Bounds;

        internal double OverlapWithElement(ElementBase element) =>
            IntersectionArea(Bounds, element.Bounds2);

        internal double OverlapWithPath(TextLine line) =>
            IntersectionArea(Bounds, line.Bounds);
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.Text.RegularExpressions.Generator", "8.0.15.2217")]
internal sealed class ListMarkerRegex : global::System.Text.RegularExpressions.Regex
{
    /// <summary>Cached, thread-safe singleton instance.</summary>
    internal static readonly ListMarkerRegex Instance = new();

    /// <summary>Initializes the instance.</summary>
    private ListMarkerRegex()
    {
        pattern = StringTable.Decode(-430481836);
        roptions = global::System.Text.RegularExpressions.RegexOptions.None;
        global::System.Text.RegularExpressions.Regex.ValidateMatchTimeout(StackHelpers.MatchTimeoutValue);
        internalMatchTimeout = StackHelpers.MatchTimeoutValue;
        factory = new RunnerFactory();
        capsize = 1;
    }

    /// <summary>Provides a factory for creating <see cref="ListMarkerRegex"/> instances.</summary>
    private sealed class RunnerFactory : global::System.Text.RegularExpressions.RegexRunnerFactory
    {
        /// <summary>Creates an instance of a <see cref="global::System.Text.RegularExpressions.RegexRunner"/> used by this <see cref="global::System.Text.RegularExpressions.Regex"/> for matching.</summary>
        protected override global::System.Text.RegularExpressions.RegexRunner CreateInstance() => new ListMarkerRunner();

        /// <summary>Finds the first match for the regular expression.</summary>
        private sealed class ListMarkerRunner : global::System.Text.RegularExpressions.RegexRunner
        {
            /// <summary>Scan the <paramref name="inputSpan"/> starting at runtextpos to find the first match.</summary>
            protected override void Scan(global::System.ReadOnlySpan<char> inputSpan)
            {
                if (TryFindNextPossibleStartingPosition(inputSpan) && !TryMatchAtCurrentPosition(inputSpan))
                {
                    runtextpos = inputSpan.Length;
                }
            }

            private bool TryFindNextPossibleStartingPosition(global::System.ReadOnlySpan<char> inputSpan)
            {
                int pos = runtextpos;
                if (pos <= inputSpan.Length - 2 && pos == 0)
                {
                    return true;
                }
                runtextpos = inputSpan.Length;
                return false;
            }
            private bool TryMatchAtCurrentPosition(global::System.ReadOnlySpan<char> inputSpan)
            {
                int pos = runtextpos;
                int matchStart = pos;
                global::System.ReadOnlySpan<char> slice = inputSpan.Slice(pos);

                // Match if at the beginning of the string.
                if (pos != 0)
                {
                    return false;
                }

                // Match '(' (optional)
                if (!slice.IsEmpty && slice[0] == '('/*40*/)
                {
                    slice = slice.Slice(1);
                    pos++;
                }

                // Match first letter of label, followed by ')' or '.'
                if (slice.Length < 2 || !char.IsAsciiLetter(slice[0]) || (slice[1] != ')' && slice[1] != '.'))
                {
                    return false;
                }

                // Delimiter
                if (slice.Length > 3 || slice.Length > 2 && slice[2] != '\n'/*10*/)
                {
                    return false;
                }

                pos += 2;
                runtextpos = pos;
                Capture(0, matchStart, pos);
                return true;
            }
        }
    }
}
