namespace Dazzle.Install.Env
{
  /// <summary>
  /// The folders that installs make.
  /// </summary>
  public static class Directory
  {
    public static bool Exists(string path)
    {
      return System.IO.Directory.Exists(path);
    }

    public static void CreateDirectory(string path)
    {
      System.IO.Directory.CreateDirectory(path);
    }
  }
}
