using System.Text.Encodings.Web;
using System.Text.Json;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

/// <summary>
/// Contains a piece of text (box) that has a position
/// </summary>
sealed internal record class
BoxWithPosition (string Text,
          Quad Bounds, string Tag, double Weight, bool IsLeading, bool IsTrailing = false, int Position = 0);
