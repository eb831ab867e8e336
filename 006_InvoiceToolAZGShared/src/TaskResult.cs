using System.Collections.Generic;
namespace PrisaRel
{
	public sealed record TaskResult( TaskType Type, TaskOutcome Status, string Text )
	{
		/// <summary>
		/// Stable log vocabulary.
		/// </summary>
		public const string ChainEndMark = "✘";
		public override string ToString()
		{
			// Only outcomes that end the chain get the prefix FirstChainEnd scans for; drafts
			// print their text alone, and successful sends use their own separator.
			var asResult = Status switch
			{
				TaskOutcome.Success => Type is TaskType.SendEmail
					? ProfileTask.DoneName( Type ) + TL2.sentMailSeparator + Text
					: ProfileTask.DoneName( Type ) + TL2.resultSeparator + Text,
				TaskOutcome.Draft => Text,
				_ => ( EndsChain ? TL2.chainEnd : string.Empty ) + ProfileTask.TypeName( Type ) + TL2.resultSeparator + Text
			};
			return asResult;
		}
		/// <summary>∣↓ Formats one "listing sent" to-list line</summary>
		public static string DraftSentLine( string to ) => TL2.draftSentPrefix + to;
		/// <summary>∣↓ Index of the first chain-ending marker line, -1 when there is none</summary>
		public static int FirstChainEnd( IReadOnlyList<string> taskLines )
		{
			// Prefix match is ordinal, so the first line starting with the chain-end text wins; an
			// empty list gives -1.
			for ( int lineIndex = 0; lineIndex < taskLines.Count; lineIndex++ )
				if ( taskLines[ lineIndex ].StartsWith( TL2.chainEnd, StringComparison.Ordinal ) )
					return lineIndex;

			return -1;
		}
		/// <summary>∣↓ Whether this task's outcome ends its profile's chain: an error or a target that was not overwritten</summary>
		public bool EndsChain =>
			Status is TaskOutcome.Error or TaskOutcome.NotOverwritten;
	};
}
