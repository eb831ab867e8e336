/// <summary>
/// Declares small contracts: a rewindable reader, a typed variant whose AsReadOnly hides the object
/// one, a source returning it, and a loader opening documents with a password.
/// </summary>
internal interface IReadOnlyConvertible
{
    void Reset();
}

internal interface DocumentReader
{
    bool Advance();
    object AsReadOnly();
    void Rewind();
}

internal interface IReadOnlyConvertible<TSelf> : DocumentReader, IReadOnlyConvertible
{
    new TSelf AsReadOnly();
}

internal interface IEnumerableConvertible
{
}

internal interface IEnumerableConvertible<TItem> : IEnumerableConvertible
{
    IReadOnlyConvertible<TItem> GetEnumerator();
}

internal interface PdfLoaderBase
{
    IInvoiceDocument Open(string fileName, string basePassword);
}
