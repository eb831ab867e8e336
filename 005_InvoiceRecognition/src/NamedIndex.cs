internal sealed class NamedIndex : System.IEquatable<NamedIndex>
{
    public NamedIndex(string name, int index, int? limit)
    {
        _name = name;
        _index = index;
        _limit = limit;
    }

    private string _name;

    private int _index;

    private int? _limit;

    private NamedIndex(NamedIndex original)
    {
        _name = original._name;
        _index = original._index;
        _limit = original._limit;
    }

    private System.Type EqualityContract()
        => typeof(NamedIndex);

    public string GetName()
        => this._name;

    public void SetName(string value)
        => this._name = value;

    public int GetIndex()
        => _index;

    public void SetIndex(int value)
        => this._index = value;

    public int? GetLimit()
        => _limit;

    public void SetLimit(int? value)
        => this._limit = value;

    public override string ToString()
    {
        var builder = new System.Text.StringBuilder(StringTable.Decode(-430481971));
        builder.Append(StringTable.Decode(-430503722));
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }

        builder.Append('}');

        return builder.ToString();
    }
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();

        builder.Append(StringTable.Decode(-430485120));
        builder.Append(GetName());

        builder.Append(StringTable.Decode(-430485103));
        builder.Append(GetIndex().ToString());

        builder.Append(StringTable.Decode(-430485088));
        builder.Append(GetLimit().ToString());

        return true;
    }

    public static bool operator ==(NamedIndex left, NamedIndex right)
        => left is null ? right is null : left.Equals(right);

    public static bool operator !=(NamedIndex left, NamedIndex right)
        => !(left == right);

    public override int GetHashCode()
    {
        int hash = EqualityContract().GetHashCode();
        hash = unchecked(hash * (-1521134295) + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_name));
        hash = unchecked(hash * (-1521134295) + global::System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(_index));
        hash = unchecked(hash * (-1521134295) + global::System.Collections.Generic.EqualityComparer<int?>.Default.GetHashCode(_limit));

        return hash;
    }

    public override bool Equals(object obj) => this.Equals(obj as NamedIndex);

    public bool Equals(NamedIndex other)
        => other is not null &&
            EqualityContract() == other.EqualityContract() &&
            global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_name, other._name) &&
            global::System.Collections.Generic.EqualityComparer<int>.Default.Equals(_index, other._index) &&
            global::System.Collections.Generic.EqualityComparer<int?>.Default.Equals(_limit, other._limit);

    public NamedIndex Clone()
        => new NamedIndex(this);

    public void Deconstruct(out string name, out int index, out int? limit)
    {
        name = GetName();
        index = GetIndex();
        limit = GetLimit();
    }
}
