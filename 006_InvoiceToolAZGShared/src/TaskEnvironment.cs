namespace PrisaRel
{
	/// <summary>∣↓ Everything a task may read about where it runs, carried explicitly so task code never reaches for
	/// a global.</summary>
	public sealed class TaskEnvironment
	{
		public required string Root { get; init; }
		public required AppOptions Options { get; init; }
		/// <summary>↓ The UI language in effect: the recorded choice, falling back to the Windows display language</summary>
		public string Language =>
			string.IsNullOrEmpty(Options.Language) ? AppOptions.GetSystemLanguage() : Options.Language;
		/// <summary>↓ Reads the recorded configuration from the AZG root folder</summary>
		public static TaskEnvironment Load( string root ) => new() { Root = root, Options = AppOptions.Load( root ) };
	}
}
