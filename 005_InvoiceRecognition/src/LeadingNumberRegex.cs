using System;
using System.CodeDom.Compiler;
using System.Buffers;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

#pragma warning disable SYSLIB1045 // Use GeneratedRegexAttribute to generate the regular expression implementation at compile time.
#nullable enable
#pragma warning disable CS0162
#pragma warning disable CS0219

[GeneratedCode("System.Text.RegularExpressions.Generator", "8.0.15.2217")]
internal sealed class LeadingNumberRegex : Regex
{
    private LeadingNumberRegex()
    {
        pattern = StringTable.Decode(- 430480729);
        roptions = RegexOptions.None;
        ValidateMatchTimeout(StackHelpers.MatchTimeoutValue);
        internalMatchTimeout = StackHelpers.MatchTimeoutValue;
        factory = new LeadingNumberRegex.RunnerFactory();
        capsize = 1;
    }

    /// <summary>Cached, thread-safe singleton instance.</summary>
    internal static readonly LeadingNumberRegex Instance = new LeadingNumberRegex();

    /// <summary>Provides `RegexRunner` instances for this expression.</summary>
    private sealed class RunnerFactory : RegexRunnerFactory
    {
        /// <summary>Creates an instance of a `RegexRunner` for this expression.</summary>
        protected override RegexRunner CreateInstance() => new LeadingNumberRegex.RunnerFactory.ListMarkerRunner();

        /// <summary>Executes the matching logic of this expression.</summary>
        private sealed class ListMarkerRunner : RegexRunner
        {
            protected override void Scan(ReadOnlySpan<char> str)
            {
                if (TryFindNextPossibleStartingPosition(str) && !TryMatchAtCurrentPosition(str))
                {
                    runtextpos = str.Length;
                }
            }

            // anchor at the beginning
            private bool TryFindNextPossibleStartingPosition(ReadOnlySpan<char> str)
            {
                int pos = runtextpos;
                if ((uint)pos < (uint)str.Length && pos == 0)
                {
                    return true;
                }

                runtextpos = str.Length;
                return false;
            }

            // a digit 1-9 followed by up to three digits, spanning the whole input
            private bool TryMatchAtCurrentPosition(ReadOnlySpan<char> str)
            {
                int pos = runtextpos;
                int capture_starting_pos = pos;
                ReadOnlySpan<char> input = str.Slice(pos);

                // start indicated anchor (caret)
                if (pos != 0)
                {
                    return false;
                }

                // first character must be a digit from 1 to 9
                if (input.IsEmpty || !char.IsBetween(input[0], (char)49, (char)57))
                {
                    return false;
                }

                pos++;
                input = str.Slice(pos);

                // up to three further digits
                int iterationCount = 0;
                for (; (uint)iterationCount < (uint)3 && (uint)iterationCount < (uint)input.Length && char.IsDigit(input[iterationCount]);)
                {
                    iterationCount++;
                }

                input = input.Slice(iterationCount);
                pos += iterationCount;

                // end anchor
                if (pos < str.Length - 1 || ((uint)pos < (uint)str.Length && str[pos] != '\n'))
                {
                    return false; // We're not at the end of the input.
                }

                runtextpos = pos;
                Capture(0, capture_starting_pos, pos);
                return true;
            }
        }
    }
}
