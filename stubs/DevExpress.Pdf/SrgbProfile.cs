// Stand-in for DevExpress.Pdf: the sRGB ICC profile of the PDF/A output intent. No served package or
// Debian package on this machine ships one, so a minimal ICC v2 display profile (sRGB primaries
// adapted to D50, gamma 2.2 tone curves) is written here.
using System.Buffers.Binary;
using System.Text;

namespace DevExpress.Pdf
{
    internal static class SrgbProfile
    {
        private static byte[]? bytes;

        public static byte[] Bytes => bytes ??= Build();

        private static byte[] Build()
        {
            var tags = new List<(string Sig, byte[] Data)>
            {
                ("desc", Desc("sRGB IEC61966-2.1")),
                ("cprt", Text("No copyright, use freely")),
                ("wtpt", Xyz(0.9642, 1.0, 0.8249)),
                ("rXYZ", Xyz(0.4361, 0.2225, 0.0139)),
                ("gXYZ", Xyz(0.3851, 0.7169, 0.0971)),
                ("bXYZ", Xyz(0.1431, 0.0606, 0.7141)),
                ("rTRC", Curve()),
                ("gTRC", Curve()),
                ("bTRC", Curve()),
            };
            var body = new MemoryStream();
            var table = new List<(string, int, int)>();
            var offset = 128 + 4 + tags.Count * 12;
            foreach (var (sig, data) in tags)
            {
                table.Add((sig, offset + (int)body.Length, data.Length));
                body.Write(data);
                while (body.Length % 4 != 0) body.WriteByte(0);
            }
            var profile = new byte[offset + body.Length];
            var span = profile.AsSpan();
            BinaryPrimitives.WriteInt32BigEndian(span, profile.Length);
            BinaryPrimitives.WriteInt32BigEndian(span[8..], 0x02100000);
            Ascii("mntr").CopyTo(span[12..]);
            Ascii("RGB ").CopyTo(span[16..]);
            Ascii("XYZ ").CopyTo(span[20..]);
            var now = new DateTime(2024, 1, 1);
            foreach (var (i, v) in new[] { now.Year, now.Month, now.Day, 0, 0, 0 }.Select((v, i) => (i, v)))
                BinaryPrimitives.WriteUInt16BigEndian(span[(24 + i * 2)..], (ushort)v);
            Ascii("acsp").CopyTo(span[36..]);
            Fixed(span[68..], 0.9642);
            Fixed(span[72..], 1.0);
            Fixed(span[76..], 0.8249);
            BinaryPrimitives.WriteInt32BigEndian(span[128..], tags.Count);
            for (var i = 0; i < table.Count; i++)
            {
                Ascii(table[i].Item1).CopyTo(span[(132 + i * 12)..]);
                BinaryPrimitives.WriteInt32BigEndian(span[(136 + i * 12)..], table[i].Item2);
                BinaryPrimitives.WriteInt32BigEndian(span[(140 + i * 12)..], table[i].Item3);
            }
            body.ToArray().CopyTo(profile, offset);
            return profile;
        }

        private static byte[] Ascii(string s) => Encoding.ASCII.GetBytes(s);

        private static void Fixed(Span<byte> target, double value)
            => BinaryPrimitives.WriteInt32BigEndian(target, (int)Math.Round(value * 65536));

        private static byte[] Xyz(double x, double y, double z)
        {
            var data = new byte[20];
            Ascii("XYZ ").CopyTo(data, 0);
            Fixed(data.AsSpan(8), x);
            Fixed(data.AsSpan(12), y);
            Fixed(data.AsSpan(16), z);
            return data;
        }

        private static byte[] Curve()
        {
            var data = new byte[14];
            Ascii("curv").CopyTo(data, 0);
            BinaryPrimitives.WriteInt32BigEndian(data.AsSpan(8), 1);
            BinaryPrimitives.WriteUInt16BigEndian(data.AsSpan(12), 0x0233); // gamma 2.2 as u8Fixed8
            return data;
        }

        private static byte[] Text(string text)
        {
            var data = new byte[8 + text.Length + 1];
            Ascii("text").CopyTo(data, 0);
            Ascii(text).CopyTo(data, 8);
            return data;
        }

        // textDescriptionType: ASCII part, empty Unicode and ScriptCode parts.
        private static byte[] Desc(string text)
        {
            var data = new byte[12 + text.Length + 1 + 8 + 3 + 67];
            Ascii("desc").CopyTo(data, 0);
            BinaryPrimitives.WriteInt32BigEndian(data.AsSpan(8), text.Length + 1);
            Ascii(text).CopyTo(data, 12);
            return data;
        }
    }
}
