using System.IO;

namespace Dazzle.Model
{
    /// <summary>
    /// An icon that is a file already.
    /// </summary>
    public class IconFromFile : IIcon
    {
        public IconFromFile(string filename)
        {
            Filename = filename;
        }

        public string Filename { get; private set; }

        /// <summary>
        /// Copies the file into the directory; Filename then names the copy.
        /// </summary>
        public void WriteToFile(string directory)
        {
            var copy = Path.Combine(directory, Path.GetFileName(Filename));
            File.Copy(Filename, copy, true);
            Filename = copy;
        }
    }
}
