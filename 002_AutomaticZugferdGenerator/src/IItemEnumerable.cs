/// <summary>
/// Declares one GetEnumerator method that hands back an untyped IItemEnumerator for walking items.
/// </summary>
internal interface IItemEnumerable
{
    IItemEnumerator GetEnumerator();
}
