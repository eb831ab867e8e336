/*
 * SensorReading holds read text, a Quad and a double confidence, all settable, with record-style
 * value semantics. Equals, GetHashCode, the operators, Clone and Deconstruct all use those three
 * fields plus a fixed type contract. The setters change fields that feed the hash, so a reading
 * should not be mutated while it is a dictionary key or set member.
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace InvoiceRecognition.Services.Intelligence;

internal sealed class SensorReading : IEquatable<SensorReading>
{
    private string label;
    private Quad kind;
    private double weight;

    public SensorReading(string Text2, Quad Bounds, double Weight)
    {
        label = Text2;
        kind = Bounds;
        weight = Weight;
    }

    /// <summary>
    /// Only Clone calls this; it assigns each of the three fields from the source.
    /// </summary>
    private SensorReading(SensorReading original)
    {
        label = original.label;
        kind = original.kind;
        weight = original.weight;
    }

    /// <summary>
    /// The class is sealed, so this is always typeof(SensorReading), and Equals and GetHashCode
    /// both use it.
    /// </summary>
    private Type GetEqualityContract()
    {
        return typeof(SensorReading);
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public Quad GetKind()
    {
        return kind;
    }

    public void SetKind(Quad value)
    {
        kind = value;
    }

    public double GetWeight()
    {
        return weight;
    }

    public void SetWeight(double value)
    {
        weight = value;
    }

    /// <summary>Words of the read text.</summary>
    public int WordCount => label.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;

    /// <summary>Confidence weighted by the length of the read text.</summary>
    public double LeftMargin => weight * label.Length;

    public override string ToString()
    {
        var builder = new StringBuilder(StringTable.Decode(-430482518));
        builder.Append(StringTable.Decode(-430503722));
        // PrintMembers always returns true, so a space always precedes the closing brace.
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }

        builder.Append('}');
        return builder.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException when the stack is nearly used up.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(StringTable.Decode(-430503712));
        builder.Append(GetLabel());
        builder.Append(StringTable.Decode(-430502982));
        builder.Append(GetKind().ToString());
        builder.Append(StringTable.Decode(-430482500));
        // double.ToString() follows the current culture, so the decimal separator can differ
        // between machines.
        builder.Append(GetWeight().ToString());
        return true;
    }

    public static bool operator !=(SensorReading? left, SensorReading? right)
    {
        return !(left == right);
    }

    public static bool operator ==(SensorReading? left, SensorReading? right)
    {
        // Two nulls compare equal, and a null left with a non-null right gives false without
        // calling Equals.
        return ReferenceEquals(left, right) || left is not null && left.Equals(right);
    }

    public override int GetHashCode()
    {
        // Each step multiplies the running value by the constant and adds the next hash; overflow
        // wraps silently under the default unchecked context.
        return ((EqualityComparer<Type>.Default.GetHashCode(GetEqualityContract()) * -1521134295
            + EqualityComparer<string>.Default.GetHashCode(label!)) * -1521134295
            + EqualityComparer<Quad>.Default.GetHashCode(kind!)) * -1521134295
            + EqualityComparer<double>.Default.GetHashCode(weight);
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as SensorReading);
    }

    public bool Equals(SensorReading? other)
    {
        // Weights go through EqualityComparer<double>, so two NaN weights count as equal, unlike
        // with ==.
        return ReferenceEquals(this, other)
            || other is not null
            && GetEqualityContract() == other.GetEqualityContract()
            && EqualityComparer<string>.Default.Equals(label, other.label)
            && EqualityComparer<Quad>.Default.Equals(kind, other.kind)
            && EqualityComparer<double>.Default.Equals(weight, other.weight);
    }

    public SensorReading Clone()
    {
        return new SensorReading(this);
    }

    /// <summary>
    /// Outputs come in constructor order, so deconstructing and passing the parts to the
    /// constructor gives an equal reading.
    /// </summary>
    public void Deconstruct(out string Text2, out Quad Bounds, out double Weight)
    {
        Text2 = GetLabel();
        Bounds = GetKind();
        Weight = GetWeight();
    }
}
