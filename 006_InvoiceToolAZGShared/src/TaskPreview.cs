namespace PrisaRel
{
	/// <summary>∣↓ What a configured task would do right now. Target is where a file task would write and
	/// Subject/Attachments what a send task would build; TargetExists says whether the target already exists.
	/// Error is the target error for blocked operations.</summary>
	public sealed record TaskPreview( ProfileTask Task, TaskPreviewKind Kind,
		string Target = "", string Subject = "", IReadOnlyList<string>? Attachments = null,
		bool TargetExists = false, string Error = "" );
}
