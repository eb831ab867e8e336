/*
 * Holds an image-like block described by width, height, stride and a byte buffer, with get/set
 * accessors for each of the four fields. Equality, hashing and deconstruction all use these same
 * four fields. Because the type is a struct, copies carry their own field values but share the
 * same array.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal struct Segment : IEquatable<Segment>
{
   private int _width;
   private int _height;
   private int _stride;
   /// <summary>
   /// Compared and hashed by array reference, not by content, so two segments with equal bytes in
   /// different arrays are unequal.
   /// </summary>
   private byte[] _data;

   public Segment(int width, int height, int stride, byte[] data)
   {
      _width = width;
      _height = height;
      _stride = stride;
      _data = data;
   }

   public int GetWidth()
   {
      return _width;
   }

   public void SetWidth(int value)
   {
      _width = value;
   }

   public int GetHeight()
   {
      return _height;
   }

   public void SetHeight(int value)
   {
      _height = value;
   }

   public int GetStride()
   {
      return _stride;
   }

   public void SetStride(int value)
   {
      _stride = value;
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
      // PrintMembers returns true, so a space always comes before the closing brace.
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
      builder.Append(GetWidth().ToString());
      builder.Append(" DenominatorPointsPerSecond = ");
      builder.Append(GetHeight().ToString());
      builder.Append(" Exponent = ");
      builder.Append(GetStride().ToString());
      builder.Append(" Digits = ");
      // Appends the array as an object, so the text shows the array's type name rather than its
      // bytes.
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
      // Folds each field's hash into a running value by multiplying by a fixed constant and adding
      // the next hash. The data hash is reference-based, which matches Equals.
      return ((((EqualityComparer<int>.Default.GetHashCode(_width) * -1521134295)
         + EqualityComparer<int>.Default.GetHashCode(_height)) * -1521134295
         + EqualityComparer<int>.Default.GetHashCode(_stride)) * -1521134295
         + EqualityComparer<byte[]>.Default.GetHashCode(_data));
   }

   public override bool Equals(object? obj)
   {
      return obj is Segment segment && Equals(segment);
   }

   public bool Equals(Segment other)
   {
      // The integer fields are checked first, so the array comparison only runs when width, height
      // and stride all match.
      return EqualityComparer<int>.Default.Equals(_width, other._width)
              && EqualityComparer<int>.Default.Equals(_height, other._height)
              && EqualityComparer<int>.Default.Equals(_stride, other._stride)
              && EqualityComparer<byte[]>.Default.Equals(_data, other._data);
   }

   /// <summary>
   /// Lets callers write var (w, h, s, d) = segment.
   /// </summary>
   public void Deconstruct(out int width, out int height, out int stride, out byte[] data)
   {
      width = GetWidth();
      height = GetHeight();
      stride = GetStride();
      data = GetData();
   }
}
