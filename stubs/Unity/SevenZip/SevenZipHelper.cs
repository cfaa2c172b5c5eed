// Stand-in for SevenZipHelper (the LZMA SDK helper Unity projects copy in), handing on to
// SharpCompress's LZMA: "LZMA alone" data = 5 property bytes, the uncompressed length as 8 bytes
// little-endian (all 0xFF when unknown, then the data ends with an end marker), then the LZMA stream.
using System;
using System.Buffers.Binary;
using System.IO;
using SharpCompress.Compressors.LZMA;

public static class SevenZipHelper
{
    public static byte[] Compress(byte[] inputBytes)
    {
        var output = new MemoryStream();
        using (var body = new MemoryStream())
        {
            byte[] properties;
            using (var lzma = LzmaStream.Create(new LzmaEncoderProperties(false, 1 << 23), false, body))
            {
                lzma.Write(inputBytes, 0, inputBytes.Length);
                properties = lzma.Properties;
            }
            output.Write(properties, 0, 5);
            var size = new byte[8];
            BinaryPrimitives.WriteInt64LittleEndian(size, inputBytes.Length);
            output.Write(size, 0, 8);
            var data = body.ToArray();
            output.Write(data, 0, data.Length);
        }
        return output.ToArray();
    }

    public static byte[] Decompress(byte[] inputBytes)
    {
        if (inputBytes == null || inputBytes.Length < 13) throw new ArgumentException("Not LZMA-alone data: shorter than its 13-byte header.");
        var properties = new byte[5];
        Array.Copy(inputBytes, properties, 5);
        long size = BinaryPrimitives.ReadInt64LittleEndian(new ReadOnlySpan<byte>(inputBytes, 5, 8));
        if (size == 0) return new byte[0];
        var input = new MemoryStream(inputBytes, 13, inputBytes.Length - 13);
        var output = new MemoryStream();
        using (var lzma = LzmaStream.Create(properties, input, input.Length, size, false))
            lzma.CopyTo(output);
        return output.ToArray();
    }
}
