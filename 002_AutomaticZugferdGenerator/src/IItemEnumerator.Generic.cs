/// <summary>
/// Combines the untyped cursor and Dispose, adding a GetCurrent that returns T instead of object.
/// </summary>
internal interface IItemEnumerator<T> : IItemEnumerator, IItemDisposable
{
    [System.Runtime.CompilerServices.SpecialName]
    T GetCurrent();
}
