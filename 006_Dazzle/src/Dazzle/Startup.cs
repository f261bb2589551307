using System;

namespace Dazzle
{
  /// <summary>
  /// The start of Dazzle.exe.
  /// </summary>
  public static class Startup
  {
    [STAThread]
    public static void Main(string[] args)
    {
    }
  }
}
