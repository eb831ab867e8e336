/*
 * Keeps a growing list of TypeDescriptor entries, one per text-and-flag pair, each identified by
 * its position in the list.
 */
using System.Collections.Generic;

internal sealed class ColumnList
{
    private readonly List<TypeDescriptor> _banks = new List<TypeDescriptor>();
    private readonly Dictionary<string, int> _indexByUniqueKey = new Dictionary<string, int>();

    public IReadOnlyList<TypeDescriptor> AsReadOnly()
    {
        return _banks;
    }

    public TypeDescriptor this[int index] => _banks[index];

    /// <summary>
    /// The key joins the text and the flag, so Register("a", true) returns 0 on both the first and
    /// a repeated call, and Register("a", false) then returns 1. A null text builds the same key as
    /// an empty text.
    /// </summary>
    public int Register(string txt, bool fl)
    {
        string key = txt + StringTable.Decode(-430486652) + fl;
        if (_indexByUniqueKey.TryGetValue(key, out int index))
        {
            return index;
        }

        index = _banks.Count;
        _banks.Add(TypeDescriptor.Create(index, txt, fl));
        _indexByUniqueKey[key] = index;
        return index;
    }
}
