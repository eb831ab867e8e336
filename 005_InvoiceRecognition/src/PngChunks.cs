/*
 * Encodes a 32-bit BGRA bitmap as a PNG byte array. Pixel rows are reordered to RGBA, each with a
 * leading filter byte, then wrapped in a zlib stream made of a header, raw deflate data and an
 * Adler-32 trailer. The result is written as IHDR, IDAT and IEND chunks, each framed with a
 * big-endian length and a CRC-32. The CRC lookup table is built once at class initialisation and
 * shared by every chunk write.
 */
using System.Buffers.Binary;
using System.IO.Compression;
using System.Text;

static internal class PngChunks
{
    private static readonly uint[] CrcTable = BuildCrcTable();

    /// <summary>
    /// A rendered bitmap as PNG: width, height and row stride in the segment's offset, length and flags,
    /// its pixels as 32-bit BGRA rows (as the page renderer fills them).
    /// </summary>
    public static byte[] Encode(Segment bitmap)
    {
        int width = bitmap.GetWidth(), height = bitmap.GetHeight(), stride = bitmap.GetStride();
        byte[] pixels = bitmap.GetData();
        // Each row holds one filter byte plus four bytes per pixel, so a 2×3 image needs 3 × 9 =
        // 27 bytes.
        var raw = new byte[height * (1 + width * 4)];
        for (int y = 0, target = 0; y < height; y++)
        {
            raw[target++] = 0; // filter: none
            for (int x = 0; x < width; x++, target += 4)
            {
                // Source rows are addressed through the stride, which skips any padding at the end
                // of each row.
                int source = y * stride + x * 4;
                // Swaps the blue and red bytes to turn BGRA into RGBA, leaving green and alpha in
                // place.
                raw[target] = pixels[source + 2];
                raw[target + 1] = pixels[source + 1];
                raw[target + 2] = pixels[source];
                raw[target + 3] = pixels[source + 3];
            }
        }

        using var output = new MemoryStream();
        // This is the fixed eight-byte PNG signature.
        output.Write([0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A]);
        // Bytes 10 to 12 stay zero, meaning compression method 0, filter method 0 and no
        // interlacing.
        var header = new byte[13];
        WriteUInt32BigEndian(header, 0, width);
        WriteUInt32BigEndian(header, 4, height);
        header[8] = 8; // bit depth
        header[9] = 6; // colour type: RGBA
        WriteChunk(output, "IHDR", header);

        using var zlib = new MemoryStream();
        // DeflateStream writes raw deflate data without zlib framing, so the two-byte zlib header
        // is written by hand.
        zlib.Write([0x78, 0x9C]);
        // leaveOpen keeps zlib usable afterwards. Disposing the deflate stream flushes the final
        // block before the trailer is appended.
        using (var deflate = new System.IO.Compression.DeflateStream(zlib, System.IO.Compression.CompressionLevel.Optimal, true))
            deflate.Write(raw);
        var adler = new byte[4];
        // The Adler-32 checksum covers the uncompressed scanlines and is stored big-endian.
        WriteUInt32BigEndian(adler, 0, (int)Adler32(raw));
        zlib.Write(adler);
        WriteChunk(output, "IDAT", zlib.ToArray());
        // IEND carries no data, so its CRC covers only the type bytes.
        WriteChunk(output, "IEND", []);
        return output.ToArray();
    }

    private static void WriteChunk(Stream stream, string type, byte[] data)
    {
        Span<byte> lenBuf = stackalloc byte[4];
        // The length field counts only the data bytes, not the type or the CRC.
        WriteUInt32BigEndian(lenBuf, 0, data.Length);
        stream.Write(lenBuf);

        var typeBytes = Encoding.ASCII.GetBytes(type);
        stream.Write(typeBytes);
        stream.Write(data);

        // Per PNG, the CRC covers the type and the data but not the length field.
        var crc = Crc32(typeBytes, data);
        Span<byte> crcBuf = stackalloc byte[4];
        WriteUInt32BigEndian(crcBuf, 0, (int)crc);
        stream.Write(crcBuf);
    }

    private static void WriteUInt32BigEndian(Span<byte> buffer, int offset, int value)
    {
        buffer[offset] = (byte)(value >> 24);
        buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8);
        buffer[offset + 3] = (byte)value;
    }

    private static uint Adler32(byte[] data)
    {
        uint a = 1, b = 0;
        foreach (var c in data)
        {
            // Both sums are reduced modulo 65521 after every byte. A single byte 5 gives a = 6 and
            // b = 6, so the result is 0x00060006.
            a = (a + c) % 65521;
            b = (b + a) % 65521;
        }
        return (b << 16) | a;
    }

    private static uint[] BuildCrcTable()
    {
        var d = new uint[256];
        for (uint i = 0; i < 256; i++)
        {
            var r = i;
            for (var j = 0; j < 8; j++)
                r = ((r & 1) != 0) ? 0xEDB88320u ^ (r >> 1) : r >> 1;
            d[i] = r;
        }
        return d;
    }

    private static uint Crc32(byte[] type, byte[] data)
    {
        // Starting from all ones and inverting at the end follows the standard CRC-32 definition.
        var crc = 0xFFFFFFFF;
        foreach (var a in type)
            crc = CrcTable[((int)crc ^ a) & 0xFF] ^ (crc >> 8);
        foreach (var b in data)
            crc = CrcTable[((int)crc ^ b) & 0xFF] ^ (crc >> 8);
        return crc ^ 0xFFFFFFFF;
    }
}
