using System;
using System.Drawing;
using System.IO;

namespace Dazzle.PNAgent.LegacyImage
{
    /// <summary>
    /// Reads the single icon that older stores give with an app: the base64 of an image file.
    /// </summary>
    public static class ImgConverter
    {
        public static Bitmap ConvertImage(string encoding)
        {
            return new Bitmap(new MemoryStream(Convert.FromBase64String(encoding)));
        }
    }
}
