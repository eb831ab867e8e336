/// <summary>
/// Adds a typed GetEnumerator returning IItemEnumerator&lt;T&gt;; implementers must also satisfy
/// the inherited untyped one.
/// </summary>
internal interface IItemEnumerable<T> : IItemEnumerable
{
    IItemEnumerator<T> GetEnumerator();
}
