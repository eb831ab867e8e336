// Stand-in for DevExpress.Pdf: reads what a PDF font descriptor and width table need from a
// TrueType file (head, hhea, hmtx, cmap format 4) to embed it as a substitute font.
using System.Buffers.Binary;

namespace DevExpress.Pdf
{
    internal sealed class TrueTypeMetrics
    {
        public required byte[] Program;
        public int UnitsPerEm;
        public short XMin, YMin, XMax, YMax, Ascent, Descent;
        private ushort[] advances = Array.Empty<ushort>();
        private readonly Dictionary<int, int> glyphs = new();

        /// <summary>Advance width of a Unicode character in 1/1000 text space units.</summary>
        public int Width(int unicode)
        {
            var glyph = glyphs.TryGetValue(unicode, out var g) ? g : 0;
            if (advances.Length == 0) return 0;
            return (int)Math.Round(advances[Math.Min(glyph, advances.Length - 1)] * 1000.0 / UnitsPerEm);
        }

        public int Scale(int units) => (int)Math.Round(units * 1000.0 / UnitsPerEm);

        public static TrueTypeMetrics? Read(string path)
        {
            try
            {
                var data = File.ReadAllBytes(path);
                var tables = new Dictionary<string, int>();
                int count = U16(data, 4);
                for (var i = 0; i < count; i++)
                {
                    var r = 12 + i * 16;
                    tables[System.Text.Encoding.ASCII.GetString(data, r, 4)] = (int)BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(r + 8));
                }
                int head = tables["head"], hhea = tables["hhea"], hmtx = tables["hmtx"], cmap = tables["cmap"];
                var m = new TrueTypeMetrics
                {
                    Program = data,
                    UnitsPerEm = U16(data, head + 18),
                    XMin = S16(data, head + 36), YMin = S16(data, head + 38),
                    XMax = S16(data, head + 40), YMax = S16(data, head + 42),
                    Ascent = S16(data, hhea + 4), Descent = S16(data, hhea + 6),
                };
                int metrics = U16(data, hhea + 34);
                m.advances = Enumerable.Range(0, metrics).Select(i => (ushort)U16(data, hmtx + i * 4)).ToArray();
                int subtables = U16(data, cmap + 2);
                for (var i = 0; i < subtables; i++)
                {
                    var e = cmap + 4 + i * 8;
                    if (U16(data, e) != 3 || U16(data, e + 2) != 1) continue;
                    var t = cmap + (int)BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(e + 4));
                    if (U16(data, t) != 4) continue;
                    int segs = U16(data, t + 6) / 2;
                    int ends = t + 14, starts = ends + segs * 2 + 2, deltas = starts + segs * 2, ranges = deltas + segs * 2;
                    for (var s = 0; s < segs; s++)
                    {
                        int end = U16(data, ends + s * 2), start = U16(data, starts + s * 2);
                        int delta = S16(data, deltas + s * 2), range = U16(data, ranges + s * 2);
                        for (var c = start; c <= end && c < 0xFFFF; c++)
                        {
                            if (c > 0x2FFF) break;
                            int glyph = range == 0 ? (c + delta) & 0xFFFF
                                : U16(data, ranges + s * 2 + range + (c - start) * 2) is var g && g != 0 ? (g + delta) & 0xFFFF : 0;
                            m.glyphs[c] = glyph;
                        }
                    }
                    break;
                }
                return m;
            }
            catch
            {
                return null;
            }
        }

        private static int U16(byte[] d, int o) => BinaryPrimitives.ReadUInt16BigEndian(d.AsSpan(o));

        private static short S16(byte[] d, int o) => BinaryPrimitives.ReadInt16BigEndian(d.AsSpan(o));
    }
}
