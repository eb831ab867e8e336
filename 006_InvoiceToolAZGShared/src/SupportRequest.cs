using System.Text.Json;
namespace PrisaRel
{
	/// <summary>∣↓ A local request composed in the Help window and handed on for sending. Plain POCO.</summary>
	public sealed class SupportRequest
	{
		/// <summary>∣↓ The id shown to the user, minted when the request is sent</summary>
		public string CaseId { get; set; } = string.Empty;
		/// <summary>∣↓ When the request was composed</summary>
		public DateTime CreatedAt { get; set; } = DateTime.Now;
		/// <summary>∣↓ The AZG version the requester is running</summary>
		public string Version { get; set; } = AppInfo.Version;
		/// <summary>∣↓ Display name of the profile the request concerns; empty when none chosen</summary>
		public string Profile { get; set; } = string.Empty;
		public string Description { get; set; } = string.Empty;
		public string ContactName { get; set; } = string.Empty;
		public string Company { get; set; } = string.Empty;
		public string Email { get; set; } = string.Empty;
		public string Phone { get; set; } = string.Empty;
		/// <summary>↓ The invoices attached to the request</summary>
		public List<SupportInvoice> Invoices { get; set; } = new();
		/// <summary>↓ The Agreement version the requester confirmed; empty when none was confirmed</summary>
		public string AgreementVersion { get; set; } = string.Empty;
		/// <summary>↓ What the request is about</summary>
		public SupportConcern Concern { get; set; }
		/// <summary>↓ True when the requester confirmed the Agreement</summary>
		public bool AgreementAccepted { get; set; }
		/// <summary>↓ The requester's answer to the test-corpus question; null when it was left unanswered</summary>
		public TestCorpusUse? CorpusUse { get; set; }
	}
}
