/// <summary>
/// Classifies a field's value as text, number, date, mixed or empty.
/// </summary>
internal enum FieldValueKind
{
	Text,
	Number,
	Date,
	Mixed,
	Empty
}
