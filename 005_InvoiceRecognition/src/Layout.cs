/// <summary>
/// Classifies a layout block as text, table, image, form field or list.
/// </summary>
internal enum BlockKind
{
	Text,
	Table,
	Image,
	FormField,
	List
}
