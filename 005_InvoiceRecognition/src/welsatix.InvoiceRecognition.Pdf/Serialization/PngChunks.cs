using System.Buffers.Binary;
using System.IO.Compression;
using System.Text;

static internal class PngChunks
{
    private static readonly uint[] CrcTable = BuildCrcTable();

    private static void WriteChunk(Stream stream, string type, byte[] data)
    {
        Span<byte> lenBuf = stackalloc byte[4];
        WriteUInt32BigEndian(lenBuf, 0, data.Length);
        stream.Write(lenBuf);

        var typeBytes = Encoding.ASCII.GetBytes(type);
        stream.Write(typeBytes);
        stream.Write(data);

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
        var crc = 0xFFFFFFFF;
        foreach (var a in type)
            crc = CrcTable[((int)crc ^ a) & 0xFF] ^ (crc >> 8);
        foreach (var b in data)
            crc = CrcTable[((int)crc ^ b) & 0xFF] ^ (crc >> 8);
        return crc ^ 0xFFFFFFFF;
    }
}
