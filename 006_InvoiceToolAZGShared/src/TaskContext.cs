namespace PrisaRel
{
	/// <summary>∣↓ The e-invoice one profile run works on.</summary>
	public sealed class TaskContext
	{
		/// <summary>↓ The file being processed; file tasks repoint this as they rename or move it</summary>
		public required string CurrentFile { get; set; }
		/// <summary>↓ The e-invoice, as UTF-8 bytes</summary>
		public required byte[] Xml { get; init; }
		public string OriginalPdf { get; init; } = string.Empty;
		public string ReportPath { get; init; } = string.Empty;
		/// <summary>↓ The file's name before any task renamed it</summary>
		public required string OriginalFileName { get; init; }
		public required string ProfileName { get; init; }
		public string ProfileId { get; init; } = string.Empty;
		public string ReceiptLeftText { get; init; } = string.Empty;
		public DateTime ProcessedDate { get; init; } = DateTime.Now;
	}
}
