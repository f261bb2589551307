using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Dazzle.PNAgent.Icons
{
    /// <summary>
    /// Turns the stores' raw icons into bitmaps and .ico files. A raw icon is the base64 of its
    /// size x size pixels, 4 bytes each (blue, green, red, alpha), top row first.
    /// </summary>
    public static class IconWriter
    {
        public class IconInfo
        {
            public readonly string Encoding;
            public readonly int Size;
            public readonly int Bpp;

            public IconInfo(string encoding, int size, int bpp, string format)
            {
                Encoding = encoding;
                Size = size;
                Bpp = bpp;
            }
        }

        public static Bitmap GenBitmap(string encoding, int size, int bpp)
        {
            var pixels = Pixels(encoding, size, bpp);
            var bitmap = new Bitmap(size, size, PixelFormat.Format32bppArgb);
            var data = bitmap.LockBits(new Rectangle(0, 0, size, size), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int row = 0; row < size; row++)
                Marshal.Copy(pixels, row * size * 4, data.Scan0 + row * data.Stride, size * 4);
            bitmap.UnlockBits(data);
            return bitmap;
        }

        /// <summary>
        /// Writes one .ico file holding every icon, each as a 32-bit bitmap.
        /// </summary>
        public static void SaveMultipleIcons(Stream output, List<IconInfo> icons)
        {
            var images = icons.ConvertAll(icon => IconImage(Pixels(icon.Encoding, icon.Size, icon.Bpp), icon.Size));
            var writer = new BinaryWriter(output);
            writer.Write((short)0);
            writer.Write((short)1);
            writer.Write((short)icons.Count);
            int offset = 6 + 16 * icons.Count;
            for (int i = 0; i < icons.Count; i++)
            {
                writer.Write((byte)icons[i].Size);
                writer.Write((byte)icons[i].Size);
                writer.Write((short)0);
                writer.Write((short)1);
                writer.Write((short)32);
                writer.Write(images[i].Length);
                writer.Write(offset);
                offset += images[i].Length;
            }
            foreach (var image in images)
                writer.Write(image);
            writer.Flush();
        }

        static byte[] Pixels(string encoding, int size, int bpp)
        {
            var pixels = Convert.FromBase64String(encoding);
            if (bpp != 32 || pixels.Length != size * size * 4)
                throw new FormatException(string.Format("Not a raw {0}x{0} 32-bit icon", size));
            return pixels;
        }

        /// <summary>
        /// An icon image: its bitmap header, its pixels bottom row first, and an empty mask (the
        /// alpha channel gives the transparency).
        /// </summary>
        static byte[] IconImage(byte[] pixels, int size)
        {
            int maskRow = (size + 31) / 32 * 4;
            var image = new MemoryStream();
            var writer = new BinaryWriter(image);
            writer.Write(40);
            writer.Write(size);
            writer.Write(size * 2);
            writer.Write((short)1);
            writer.Write((short)32);
            writer.Write(0);
            writer.Write(pixels.Length + maskRow * size);
            writer.Write(new byte[16]);
            for (int row = size - 1; row >= 0; row--)
                writer.Write(pixels, row * size * 4, size * 4);
            writer.Write(new byte[maskRow * size]);
            return image.ToArray();
        }
    }
}
