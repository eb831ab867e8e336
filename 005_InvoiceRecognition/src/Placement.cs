/*
 * Stores where a Quad sits as a row and column, with value equality over the quad and both
 * indices, plus a check that both sides are exactly this type. Equality, the == and != operators
 * and the hash code all read the same three fields, and Clone and Deconstruct copy them out, so
 * adding a field means updating each of these together.
 */
using System;
using System.Collections.Generic;

#nullable enable
internal sealed class Placement : IEquatable<Placement>
{
    private Quad origin;
    private int row;
    private int column;

    public Placement(Quad origin, int row, int column)
    {
        this.origin = origin;
        this.row = row;
        this.column = column;
    }

    /// <summary>
    /// Used only by Clone; copies all three fields so the clone starts out equal to its source.
    /// </summary>
    private Placement(Placement source)
    {
        origin = source.origin;
        row = source.row;
        column = source.column;
    }
    private Type GetEqualityContract()
    {
        return typeof(Placement);
    }
    public Quad GetOrigin()
    {
        return origin;
    }
    public void SetOrigin(Quad value)
    {
        origin = value;
    }
    public int GetRow()
    {
        return row;
    }
    public void SetRow(int value)
    {
        row = value;
    }
    public int GetColumn()
    {
        return column;
    }
    public void SetColumn(int value)
    {
        column = value;
    }
    public override string ToString()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable.Decode(-430482387));
        builder.Append(StringTable.Decode(-430503722));
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    /// <summary>
    /// Returns true so ToString appends a space before the closing brace.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(StringTable.Decode(-430482370)); builder.Append(GetOrigin().ToString()); builder.Append(StringTable.Decode(-430482355)); builder.Append(GetRow().ToString()); builder.Append(StringTable.Decode(-430482333)); builder.Append(GetColumn().ToString());
        return true;
    }
    public static bool operator !=(Placement left, Placement right)
    {
        return !(left == right);
    }

    public static bool operator ==(Placement left, Placement right)
    {
        // The reference check comes first, so two nulls compare equal; otherwise a null left side
        // gives false without calling Equals.
        return ReferenceEquals(left, right) || left is not null && left.Equals(right);
    }
    public override int GetHashCode()
    {
        // Each step multiplies the running value by -1521134295 and adds the next field's hash, so
        // the setters on origin, row or column change the result.
        return ((EqualityComparer<Type>.Default.GetHashCode(GetEqualityContract()) * -1521134295 + EqualityComparer<Quad>.Default.GetHashCode(origin)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(row)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(column);
    }
    public override bool Equals(object? obj)
    {
        return Equals(obj as Placement);
    }

    public bool Equals(Placement? other)
    {
        // Comparing GetEqualityContract means a match needs the same exact type on both sides.
        return ReferenceEquals(this, other) || other is not null && GetEqualityContract() == other.GetEqualityContract() && EqualityComparer<Quad>.Default.Equals(origin, other.origin) && EqualityComparer<int>.Default.Equals(row, other.row) && EqualityComparer<int>.Default.Equals(column, other.column);
    }
    public Placement Clone() => new Placement(this);
    public void Deconstruct(out Quad origin, out int row, out int column)
    {
        origin = GetOrigin();
        row = GetRow();
        column = GetColumn();
    }
}
