/// <summary>
/// Contract for any source that can open a DocumentReader on demand.
/// </summary>
internal interface IDocumentSource
{
	DocumentReader OpenReader();
}
