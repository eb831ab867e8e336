/*
 * Holds one recognized character with its bounding quad and font size as a mutable value with
 * field-by-field equality. Getters and setters read or replace single fields, Clone and
 * Deconstruct copy all three out, and ToString lists them between braces. Equals, the operators
 * and GetHashCode all check the type tag first and then the same three fields.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed class Annotation : IEquatable<Annotation>
{
    private char _character;
    private Quad _bounds;
    private double _fontSize;

    public Annotation(char character, Quad bounds, double fontSize)
    {
        _character = character;
        _bounds = bounds;
        _fontSize = fontSize;
    }

    private Annotation(Annotation original)
    {
        _character = original._character;
        _bounds = original._bounds;
        _fontSize = original._fontSize;
    }

    /// <summary>
    /// Type tag used by Equals and GetHashCode; two instances can compare equal only if both return
    /// the same type.
    /// </summary>
    private Type EqualityContract()
    {
        return typeof(Annotation);
    }

    public char GetCharacter()
    {
        return _character;
    }

    public void SetCharacter(char value)
    {
        _character = value;
    }

    public Quad GetBounds()
    {
        return _bounds;
    }

    public void SetBounds(Quad value)
    {
        _bounds = value;
    }

    public double GetFontSize()
    {
        return _fontSize;
    }

    public void SetFontSize(double value)
    {
        _fontSize = value;
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder(StringTable.Decode(-430481949));
        builder.Append(StringTable.Decode(-430503722));
        // AppendMembers always returns true, so a space always comes before the closing brace.
        if (AppendMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    private bool AppendMembers(StringBuilder builder)
    {
        builder.Append(StringTable.Decode(-430486813)).Append(GetCharacter().ToString());
        builder.Append(StringTable.Decode(-430502982)).Append(GetBounds().ToString());
        builder.Append(StringTable.Decode(-430486796)).Append(GetFontSize().ToString());
        return true;
    }

    public static bool operator !=(Annotation left, Annotation right)
    {
        return !(left == right);
    }

    /// <summary>
    /// Two nulls are equal through the reference check, and a null left operand with a non-null
    /// right gives false without calling Equals.
    /// </summary>
    public static bool operator ==(Annotation left, Annotation right)
    {
        if (ReferenceEquals(left, right))
        {
            return true;
        }
        return left is not null && left.Equals(right);
    }

    /// <summary>
    /// Folds in each field by multiplying the running hash by a fixed constant and adding the
    /// field's hash. Because every field has a setter, changing one while the instance is a
    /// dictionary key or set member changes its hash.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = EqualityComparer<Type>.Default.GetHashCode(EqualityContract());
        hash = hash * -1521134295 + EqualityComparer<char>.Default.GetHashCode(_character);
        hash = hash * -1521134295 + EqualityComparer<Quad>.Default.GetHashCode(_bounds);
        hash = hash * -1521134295 + EqualityComparer<double>.Default.GetHashCode(_fontSize);
        return hash;
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as Annotation);
    }

    public bool Equals(Annotation other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        if (other is null || EqualityContract() != other.EqualityContract())
        {
            return false;
        }
        // The font size goes through double.Equals, so two NaN sizes count as equal, although ==
        // on doubles would report them unequal.
        return EqualityComparer<char>.Default.Equals(_character, other._character)
            && EqualityComparer<Quad>.Default.Equals(_bounds, other._bounds)
            && EqualityComparer<double>.Default.Equals(_fontSize, other._fontSize);
    }

    /// <summary>
    /// Goes through the private copy constructor, so the copy compares equal to the source until
    /// either one is changed.
    /// </summary>
    public Annotation Clone()
    {
        return new Annotation(this);
    }

    public void Deconstruct(out char character, out Quad bounds, out double fontSize)
    {
        character = GetCharacter();
        bounds = GetBounds();
        fontSize = GetFontSize();
    }
}
