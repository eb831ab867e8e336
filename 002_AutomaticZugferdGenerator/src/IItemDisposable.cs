/// <summary>
/// Declares one Dispose method, with no arguments and no result.
/// </summary>
internal interface IItemDisposable
{
    void Dispose();
}
