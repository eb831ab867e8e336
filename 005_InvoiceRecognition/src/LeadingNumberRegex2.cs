/// <summary>
/// Accepts an input only if the whole of it is a list marker such as "(12)" or "3.": an optional
/// "(", one to three digits, then ")" or ".", with at most one '\n' after it. One shared Instance
/// holds the pattern, options, timeout and runner factory. For each match the factory creates a
/// ListMarkerRunner, whose Scan tries position zero only and either captures the marker or moves
/// runtextpos to the end.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("System.Text.RegularExpressions.Generator", "8.0.15.2217")]
internal sealed class LeadingNumberRegex2 : global::System.Text.RegularExpressions.Regex
{
    private LeadingNumberRegex2() 
    {
        pattern = StringTable.Decode(-430480423);
        roptions = global::System.Text.RegularExpressions.RegexOptions.None;
        // ValidateMatchTimeout throws if the shared timeout is out of range, so the field below is
        // only ever set to a value that has been checked.
        global::System.Text.RegularExpressions.Regex.ValidateMatchTimeout(StackHelpers.MatchTimeoutValue);
        internalMatchTimeout = StackHelpers.MatchTimeoutValue;
        factory = new RunnerFactory();
        capsize = 1;
    }

    internal static readonly LeadingNumberRegex2 Instance = new();

    private sealed class RunnerFactory : global::System.Text.RegularExpressions.RegexRunnerFactory
    {
        protected override global::System.Text.RegularExpressions.RegexRunner CreateInstance() 
            => new ListMarkerRunner();

        private sealed class ListMarkerRunner : global::System.Text.RegularExpressions.RegexRunner
        {
            protected override void Scan(global::System.ReadOnlySpan<char> inputSpan)
            {
                // When the only allowed start fails to match, runtextpos is set to the end of the
                // input, which ends the search with no match.
                if (TryFindNextPossibleStartingPosition(inputSpan) && !TryMatchAtCurrentPosition(inputSpan))
                {
                    runtextpos = inputSpan.Length;
                }
            }

            private bool TryFindNextPossibleStartingPosition(global::System.ReadOnlySpan<char> inputSpan)
            {
                int pos = runtextpos;
                // Only position zero can start a match, and the input must have at least two
                // characters, because the shortest marker is one digit plus a delimiter.
                if (pos <= inputSpan.Length - 2 && pos == 0)
                {
                    return true;
                }

                runtextpos = inputSpan.Length;
                return false;
            }

            private bool TryMatchAtCurrentPosition(global::System.ReadOnlySpan<char> inputSpan)
            {
                int digitCount;

                int pos = runtextpos;
                int matchStart = pos;

                global::System.ReadOnlySpan<char> slice = inputSpan.Slice(pos);

                if (pos != 0)
                {
                    return false;
                }

                if (!slice.IsEmpty && slice[0] == '(')
                {
                    slice = slice.Slice(1);
                    pos++;
                }

                digitCount = 0;

                // Takes at most three digits; for "1234." the fourth digit then fails the
                // delimiter check below.
                for (; digitCount < 3 && (uint)digitCount < (uint)slice.Length && char.IsDigit(slice[digitCount]); digitCount++)
                {
                }

                if (digitCount == 0)
                {
                    return false;
                }

                slice = slice.Slice(digitCount);
                pos += digitCount;

                if ((slice.IsEmpty || (slice[0] != ')' && slice[0] != '.')))
                {
                    return false;
                }


                // The slice still begins at the delimiter, so after it there may be nothing or one
                // '\n': "7)\n" passes and "7) x" fails.
                if (slice.Length > 2 || slice.Length > 1 && slice[1] != '\n')
                {
                    return false;
                }

                // Consumes the delimiter but leaves the trailing newline outside the match, so
                // "3.\n" captures 0 to 2.
                pos++;
                runtextpos = pos;
                Capture(0, matchStart, pos);
                return true;
            }
        }
    }
}
