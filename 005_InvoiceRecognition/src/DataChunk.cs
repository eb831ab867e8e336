/*
 * Holds a description of one piece of data: an index, a count, an offset and a byte array. It
 * gives that description value-style equality, hashing, copying, deconstruction and text output.
 * Equality and hashing both read the four fields plus a type check. Two chunks therefore match
 * only when their integers agree and they point at the same array instance. Every field can be
 * changed through its setter after construction, and such a change also changes the hash code.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed class DataChunk : IEquatable<DataChunk>
{
    private int index;
    private int count;
    private int offset;
    private byte[] data;

    public DataChunk(int index, int count, int offset, byte[] data)
    {
        this.index = index;
        this.count = count;
        this.offset = offset;
        this.data = data;
    }

    /// <summary>
    /// Copy constructor behind Clone. The data reference is assigned, so both chunks share one
    /// array and writes to its bytes show through each.
    /// </summary>
    private DataChunk(DataChunk original)
    {
        this.index = original.index;
        this.count = original.count;
        this.offset = original.offset;
        this.data = original.data;
    }

    /// <summary>
    /// Equals compares the type returned here on both sides. GetHashCode also folds it in first.
    /// </summary>
    private Type GetEqualityContract()
    {
        return typeof(DataChunk);
    }

    public int GetIndex()
    {
        return this.index;
    }

    public void SetIndex(int value)
    {
        this.index = value;
    }

    public int GetCount()
    {
        return this.count;
    }

    public void SetCount(int value)
    {
        this.count = value;
    }

    public int GetOffset()
    {
        return this.offset;
    }

    public void SetOffset(int value)
    {
        this.offset = value;
    }

    public byte[] GetData()
    {
        return this.data;
    }

    public void SetData(byte[] value)
    {
        this.data = value;
    }

    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder(StringTable.Decode(-430481599));
        stringBuilder.Append(StringTable.Decode(-430503722));
        // PrintMembers always returns true, so a space always comes before the closing brace.
        if (PrintMembers(stringBuilder))
        {
            stringBuilder.Append(' ');
        }
        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException when the call stack is nearly exhausted,
        // instead of letting the stack overflow.
        global::System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(StringTable.Decode(-430484213));
        builder.Append(this.GetIndex().ToString());
        builder.Append(StringTable.Decode(-430485364));
        builder.Append(this.GetCount().ToString());
        builder.Append(StringTable.Decode(-430484200));
        builder.Append(this.GetOffset().ToString());
        builder.Append(StringTable.Decode(-430481579));
        // A byte array binds to Append(object), so the array's ToString result is written rather
        // than its individual bytes.
        builder.Append(this.GetData());
        return true;
    }

    public static bool operator !=(DataChunk left, DataChunk right)
    {
        return !(left == right);
    }

    public static bool operator ==(DataChunk left, DataChunk right)
    {
        // Two nulls give true. A null left with a non-null right gives false without calling
        // Equals.
        return ReferenceEquals(left, right) || ((object)left) != null && left.Equals(right);
    }

    public override int GetHashCode()
    {
        // Each step multiplies the running hash by -1521134295 and adds the next field's hash. The
        // array adds its reference-based hash, so equal bytes in separate arrays usually hash
        // differently.
        return (((EqualityComparer<Type>.Default.GetHashCode(this.GetEqualityContract()) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(this.index)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(this.count)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(this.offset)) * -1521134295 + EqualityComparer<byte[]>.Default.GetHashCode(this.data);
    }

    public override bool Equals(object? obj)
    {
        return this.Equals(obj as DataChunk);
    }

    public bool Equals(DataChunk? other)
    {
        // The default array comparer checks references, so chunks holding identical bytes in
        // separate arrays are not equal. A null other yields false.
        return ReferenceEquals(this, other) || (((object)other) != null && this.GetEqualityContract() == other.GetEqualityContract() && EqualityComparer<int>.Default.Equals(this.index, other.index) && EqualityComparer<int>.Default.Equals(this.count, other.count) && EqualityComparer<int>.Default.Equals(this.offset, other.offset) && EqualityComparer<byte[]>.Default.Equals(this.data, other.data));
    }

    public DataChunk Clone()
    {
        return new DataChunk(this);
    }

    /// <summary>
    /// Supports var (index, count, offset, data) = chunk, filling the outputs from the getters.
    /// </summary>
    public void Deconstruct(out int index, out int count, out int offset, out byte[] data)
    {
        index = this.GetIndex();
        count = this.GetCount();
        offset = this.GetOffset();
        data = this.GetData();
    }
}
