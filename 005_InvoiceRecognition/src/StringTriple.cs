/*
 * Holds three mutable strings and gives them value equality: two instances are equal when all
 * three strings match under the default string comparer. Equals, the == and != operators and
 * GetHashCode all read the same three fields plus the type from EqualityContract, so they stay
 * consistent. Because the setters change those fields, the hash code changes after any Set call,
 * so an instance should not be mutated while it is a dictionary key or set member. Clone copies
 * the fields through the private copy constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

internal sealed class StringTriple : IEquatable<StringTriple>
{
    private string first;
    private string second;
    private string third;

    public StringTriple(string first, string second, string third)
    {
        this.first = first;
        this.second = second;
        this.third = third;
    }

    private StringTriple(StringTriple original)
    {
        first = original.first;
        second = original.second;
        third = original.third;
    }

    private Type EqualityContract()
    {
        return typeof(StringTriple);
    }

    public string GetFirst()
    {
        return first;
    }

    public void SetFirst(string value)
    {
        first = value;
    }

    public string GetSecond()
    {
        return second;
    }

    public void SetSecond(string value)
    {
        second = value;
    }

    public string GetThird()
    {
        return third;
    }

    public void SetThird(string value)
    {
        third = value;
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder(StringTable.Decode(-430484805));
        builder.Append(StringTable.Decode(-430503722));
        // PrintMembers returns true, so a space is appended before the closing brace.
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }

        builder.Append('}');
        return builder.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException when the stack is nearly exhausted, instead
        // of letting it overflow.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(StringTable.Decode(-430484785));
        builder.Append(GetFirst());
        builder.Append(StringTable.Decode(-430484707));
        builder.Append(GetSecond());
        builder.Append(StringTable.Decode(-430484767));
        builder.Append(GetThird());
        return true;
    }

    public static bool operator !=(StringTriple left, StringTriple right)
    {
        return !(left == right);
    }

    public static bool operator ==(StringTriple left, StringTriple right)
    {
        // Two nulls compare equal through ReferenceEquals, and a null left operand with a non-null
        // right one compares unequal.
        return ReferenceEquals(left, right) || left is not null && left.Equals(right);
    }

    public override int GetHashCode()
    {
        // Starts from the type's hash, then for each string multiplies by -1521134295 and adds
        // that string's hash, in the same field order that Equals checks.
        return ((EqualityComparer<Type>.Default.GetHashCode(this.EqualityContract()) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(second)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(third);
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as StringTriple);
    }

    public bool Equals(StringTriple? other)
    {
        return ReferenceEquals(this, other) || other is not null && EqualityContract() == other.EqualityContract() && EqualityComparer<string>.Default.Equals(first, other.first) && EqualityComparer<string>.Default.Equals(second, other.second) && EqualityComparer<string>.Default.Equals(third, other.third);
    }

    public StringTriple Clone()
    {
        // The copy shares the string references, but later Set calls on either instance do not
        // affect the other.
        return new StringTriple(this);
    }

    public void Deconstruct(out string first, out string second, out string third)
    {
        first = GetFirst();
        second = GetSecond();
        third = GetThird();
    }
}
