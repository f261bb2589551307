// Stand-in for the store server, which is not available here: serves the apps of a data file
// over the store protocol of the client (009 PNAgentClient) on 127.0.0.1.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;

namespace Stubs
{
  /// <summary>Single-color square icons as raw BGRA pixels or as PNG files.</summary>
  public static class Icons
  {
    private static readonly uint[] CrcTable = MakeCrcTable();

    /// <summary>The color of an Icon element as 0xAARRGGBB; #RRGGBB means alpha FF, no color means 0.</summary>
    public static uint Color(XElement icon)
    {
      var hex = ((string)icon.Attribute("color") ?? "").TrimStart('#');
      if (hex.Length == 0) return 0;
      if (hex.Length == 6) hex = "FF" + hex;
      if (hex.Length != 8) throw new FormatException("Bad icon color: " + hex);
      return uint.Parse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
    }

    /// <summary>size*size pixels of B,G,R,A bytes, rows top to bottom, no padding.</summary>
    public static byte[] Raw(int size, uint argb)
    {
      var bytes = new byte[size * size * 4];
      for (int i = 0; i < bytes.Length; i += 4)
      {
        bytes[i] = (byte)argb;
        bytes[i + 1] = (byte)(argb >> 8);
        bytes[i + 2] = (byte)(argb >> 16);
        bytes[i + 3] = (byte)(argb >> 24);
      }
      return bytes;
    }

    /// <summary>A size*size PNG (8-bit RGBA, no interlace) filled with the color.</summary>
    public static byte[] Png(int size, uint argb)
    {
      int stride = 1 + size * 4; // filter byte 0, then R,G,B,A per pixel
      var rows = new byte[size * stride];
      for (int y = 0; y < size; y++)
        for (int x = 0; x < size; x++)
        {
          int o = y * stride + 1 + x * 4;
          rows[o] = (byte)(argb >> 16);
          rows[o + 1] = (byte)(argb >> 8);
          rows[o + 2] = (byte)argb;
          rows[o + 3] = (byte)(argb >> 24);
        }
      var header = new byte[13];
      PutUInt(header, 0, (uint)size);
      PutUInt(header, 4, (uint)size);
      header[8] = 8; // bit depth
      header[9] = 6; // color type RGBA
      using (var png = new MemoryStream())
      {
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
        WriteChunk(png, "IHDR", header);
        WriteChunk(png, "IDAT", Zlib(rows));
        WriteChunk(png, "IEND", new byte[0]);
        return png.ToArray();
      }
    }

    private static byte[] Zlib(byte[] data)
    {
      using (var z = new MemoryStream())
      {
        z.WriteByte(0x78);
        z.WriteByte(0x9C);
        using (var deflate = new DeflateStream(z, CompressionMode.Compress, true)) deflate.Write(data, 0, data.Length);
        uint a = 1, b = 0;
        foreach (var d in data)
        {
          a = (a + d) % 65521;
          b = (b + a) % 65521;
        }
        var adler = new byte[4];
        PutUInt(adler, 0, (b << 16) | a);
        z.Write(adler, 0, 4);
        return z.ToArray();
      }
    }

    private static void WriteChunk(Stream png, string type, byte[] data)
    {
      var typeAndData = new byte[4 + data.Length];
      Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
      Buffer.BlockCopy(data, 0, typeAndData, 4, data.Length);
      uint crc = 0xFFFFFFFF;
      foreach (var d in typeAndData) crc = CrcTable[(crc ^ d) & 0xFF] ^ (crc >> 8);
      var number = new byte[4];
      PutUInt(number, 0, (uint)data.Length);
      png.Write(number, 0, 4);
      png.Write(typeAndData, 0, typeAndData.Length);
      PutUInt(number, 0, crc ^ 0xFFFFFFFF);
      png.Write(number, 0, 4);
    }

    private static uint[] MakeCrcTable()
    {
      var table = new uint[256];
      for (uint n = 0; n < 256; n++)
      {
        uint c = n;
        for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        table[n] = c;
      }
      return table;
    }

    private static void PutUInt(byte[] buffer, int offset, uint value)
    {
      buffer[offset] = (byte)(value >> 24);
      buffer[offset + 1] = (byte)(value >> 16);
      buffer[offset + 2] = (byte)(value >> 8);
      buffer[offset + 3] = (byte)value;
    }
  }
}
