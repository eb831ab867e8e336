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
internal sealed class SingleCharRegex : Regex
{
    private SingleCharRegex()
    {
        pattern = StringTable.Decode(- 430480100);
        roptions = RegexOptions.None;
        ValidateMatchTimeout(StackHelpers.MatchTimeoutValue);
        internalMatchTimeout = StackHelpers.MatchTimeoutValue;
        factory = new SingleCharRegex.RunnerFactory();
        capsize = 1;
    }

    /// <summary>Cached, thread-safe singleton instance.</summary>
    internal static readonly SingleCharRegex Instance = new SingleCharRegex();

    /// <summary>Provides `RegexRunner` instances for this expression.</summary>
    private sealed class RunnerFactory : RegexRunnerFactory
    {
        /// <summary>Creates an instance of a `RegexRunner` for this expression.</summary>
        protected override RegexRunner CreateInstance() => new SingleCharRegex.RunnerFactory.ListMarkerRunner();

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

            // a single character of a set, spanning the whole input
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

                if (input.IsEmpty)
                {
                    return false; // No match found in the given input.
                }

                char ch = input[0];
                if (ch < 128 ? (StringTable.Decode(- 430480121)[ch >> 4] & (1 << (ch & 15))) == 0 : !RegexRunner.CharInClass(ch, StringTable.Decode(- 430480684)))
                {
                    return false; // No match found in the given input.
                }

                // end anchor
                if (2 < input.Length || (1 < input.Length && input[1] != '\n'))
                {
                    return false;// We're not at the end of the input.
                }

                pos++;
                runtextpos = pos;
                Capture(0, capture_starting_pos, pos);
                return true;
            }
        }
    }
}
