namespace Dazzle.Install
{
  /// <summary>
  /// A shortcut (.lnk) file: its members are set, then Save writes it.
  /// </summary>
  public interface IShortcut
  {
    string Description { get; set; }
    string WorkingDirectory { get; set; }
    string TargetPath { get; set; }
    string Arguments { get; set; }
    string IconLocation { get; set; }
    void Save();
  }
}
