/// <summary>
/// Declares three cursor operations: MoveNext returning bool, GetCurrent returning object, and
/// Reset.
/// </summary>
internal interface IItemEnumerator
{
    bool MoveNext();

    object GetCurrent();

    void Reset();
}
