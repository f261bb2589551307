using System.IO;
using System.Linq;

namespace Dazzle.Model
{
    /// <summary>
    /// An icon held as the bytes of an .ico file, written as "name.ico".
    /// </summary>
    public class IconFromRawBytes : IIcon
    {
        readonly byte[] bytes;
        readonly string name;

        public IconFromRawBytes(byte[] bytes, string name)
        {
            this.bytes = bytes;
            this.name = new string(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
        }

        /// <summary>
        /// The full path of the file once written; null before.
        /// </summary>
        public string Filename { get; private set; }

        public void WriteToFile(string directory)
        {
            Directory.CreateDirectory(directory);
            Filename = Path.Combine(directory, name + ".ico");
            File.WriteAllBytes(Filename, bytes);
        }
    }
}
