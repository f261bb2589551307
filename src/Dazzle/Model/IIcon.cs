/*
 * An icon that writes itself into a directory and reports its file name.
 */
namespace Dazzle.Model {
    public interface IIcon {
        void WriteToFile(string directory);
        string Filename { get; }
    }

}
