using System;
using System.Collections.Generic;
using System.Text;

internal struct Segment : IEquatable<Segment>
{
   private int _offset;
   private int _length;
   private int _flags;
   private byte[] _data;

   public Segment(int offset, int length, int flags, byte[] data)
   {
      _offset = offset;
      _length = length;
      _flags = flags;
      _data = data;
   }

   public int GetOffset()
   {
      return _offset;
   }

   public void SetOffset(int value)
   {
      _offset = value;
   }

   public int GetLength()
   {
      return _length;
   }

   public void SetLength(int value)
   {
      _length = value;
   }

   public int GetFlags()
   {
      return _flags;
   }

   public void SetFlags(int value)
   {
      _flags = value;
   }

   public byte[] GetData()
   {
      return _data;
   }

   public void SetData(byte[] value)
   {
      _data = value;
   }

   public override string ToString()
   {
      StringBuilder builder = new("Scale");

      builder.Append(" {");
      if (PrintMembers(builder))
      {
         builder.Append(' ');
      }
      builder.Append('}');

      return builder.ToString();
   }

   private bool PrintMembers(StringBuilder builder)
   {
      builder.Append(" NominatorPixelsPointPerSecond = ");
      builder.Append(GetOffset().ToString());
      builder.Append(" DenominatorPointsPerSecond = ");
      builder.Append(GetLength().ToString());
      builder.Append(" Exponent = ");
      builder.Append(GetFlags().ToString());
      builder.Append(" Digits = ");
      builder.Append(GetData());
      return true;
   }

   public static bool operator !=(Segment left, Segment right)
   {
      return !(left == right);
   }

   public static bool operator ==(Segment left, Segment right)
   {
      return left.Equals(right);
   }

   public override int GetHashCode()
   {
      return ((((EqualityComparer<int>.Default.GetHashCode(_offset) * -1521134295)
         + EqualityComparer<int>.Default.GetHashCode(_length)) * -1521134295
         + EqualityComparer<int>.Default.GetHashCode(_flags)) * -1521134295
         + EqualityComparer<byte[]>.Default.GetHashCode(_data));
   }

   public override bool Equals(object? obj)
   {
      return obj is Segment segment && Equals(segment);
   }

   public bool Equals(Segment other)
   {
      return EqualityComparer<int>.Default.Equals(_offset, other._offset)
              && EqualityComparer<int>.Default.Equals(_length, other._length)
              && EqualityComparer<int>.Default.Equals(_flags, other._flags)
              && EqualityComparer<byte[]>.Default.Equals(_data, other._data);
   }

   public void Deconstruct(out int offset, out int length, out int flags, out byte[] data)
   {
      offset = GetOffset();
      length = GetLength();
      flags = GetFlags();
      data = GetData();
   }
}
