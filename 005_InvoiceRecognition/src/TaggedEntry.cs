/// <summary>
/// Holds an index, a tag, a name and an optional limit, with value equality over all four fields.
/// Every field except the tag can be changed through the setter methods after construction. Clone
/// copies the fields into a new instance, and ToString prints each field after a label, inside
/// braces that follow a type label.
/// </summary>
internal sealed class TaggedEntry : System.IEquatable<TaggedEntry>
{
    /// <summary>
    /// The arguments are not checked: tag and name may be null, and the equality and hashing below
    /// accept null.
    /// </summary>
    public TaggedEntry(int index, string tag, string name, int? limit)
    {
        _index = index;
        _tag = tag;
        _name = name;
        _limit = limit;
    }

    private int _index;

    private readonly string _tag;

    private string _name;

    private int? _limit;

    /// <summary>
    /// Used only by Clone; the new instance shares the same strings, which is harmless because
    /// strings are immutable.
    /// </summary>
    private TaggedEntry(TaggedEntry original)
    {
        _index = original._index;
        _tag = original._tag;
        _name = original._name;
        _limit = original._limit;
    }

    /// <summary>
    /// Always TaggedEntry; it seeds the hash and is compared in Equals.
    /// </summary>
    private System.Type EqualityContract()
        => typeof(TaggedEntry);

    public int GetIndex()
        => _index;

    public void SetIndex(int value)
        => this._index = value;

    /// <summary>
    /// The init accessor lets an object initializer replace the tag while the entry is being built;
    /// after that the tag cannot change.
    /// </summary>
    public string Tag { get => _tag; init => _tag = value; }

    public string GetName()
        => this._name;

    public void SetName(string value)
        => this._name = value;

    public int? GetLimit()
        => _limit;

    public void SetLimit(int? value)
        => this._limit = value;

    public override string ToString()
    {
        var builder = new System.Text.StringBuilder(StringTable.Decode(-430485268));
        builder.Append(StringTable.Decode(-430503722));
        // PrintMembers always returns true, so a space always separates the member list from the
        // closing brace.
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }

        builder.Append('}');

        return builder.ToString();
    }
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        // If printing recurses too deeply, this throws InsufficientExecutionStackException instead
        // of overflowing the stack.
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();

        builder.Append(StringTable.Decode(-430485251));
        builder.Append(GetIndex().ToString());

        builder.Append(StringTable.Decode(-430484726));
        builder.Append(Tag);

        builder.Append(StringTable.Decode(-430484707));
        builder.Append(GetName());

        builder.Append(StringTable.Decode(-430484692));
        // A null limit prints as empty text after its label.
        builder.Append(GetLimit().ToString());

        return true;
    }

    /// <summary>
    /// Two nulls compare equal; a null on only one side gives false, because Equals rejects a null
    /// argument.
    /// </summary>
    public static bool operator ==(TaggedEntry left, TaggedEntry right)
        => left is null ? right is null : left.Equals(right);

    public static bool operator !=(TaggedEntry left, TaggedEntry right)
        => !(left == right);

    /// <summary>
    /// The hash uses mutable fields, so an entry changed by SetIndex, SetName or SetLimit while it
    /// is a key in a hash set or dictionary can no longer be found there.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = EqualityContract().GetHashCode();
        hash = unchecked(hash * (-1521134295) + global::System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(_index));
        hash = unchecked(hash * (-1521134295) + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_tag));
        hash = unchecked(hash * (-1521134295) + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_name));
        hash = unchecked(hash * (-1521134295) + global::System.Collections.Generic.EqualityComparer<int?>.Default.GetHashCode(_limit));

        return hash;
    }

    public override bool Equals(object obj) => this.Equals(obj as TaggedEntry);

    public bool Equals(TaggedEntry other)
        => other is not null &&
            EqualityContract() == other.EqualityContract() &&
            global::System.Collections.Generic.EqualityComparer<int>.Default.Equals(_index, other._index) &&
            global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_tag, other._tag) &&
            global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_name, other._name) &&
            global::System.Collections.Generic.EqualityComparer<int?>.Default.Equals(_limit, other._limit);

    public TaggedEntry Clone()
        => new TaggedEntry(this);

    /// <summary>
    /// Returns the fields in constructor order: index, tag, name, limit.
    /// </summary>
    public void Deconstruct(out int index, out string tag, out string name, out int? limit)
    {
        index = GetIndex();
        tag = this.Tag;
        name = GetName();
        limit = GetLimit();
    }
}
