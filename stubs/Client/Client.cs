// Stand-in for the client programs that the launcher starts (the ICA client, the streaming
// client, g2mstart.exe, the program that opens content addresses), which are not available here.
// Copied under a client's name, it appends to "<its own path>.log" a line with its arguments, each
// in brackets, then the text of each argument that names a file.
using System.IO;
using System.Linq;
using System.Reflection;

static class Client
{
  static int Main(string[] args)
  {
    var lines = new[] { string.Join(" ", args.Select(arg => "[" + arg + "]")) }
      .Concat(args.Where(File.Exists).Select(File.ReadAllText));
    File.AppendAllLines(Assembly.GetEntryAssembly().Location + ".log", lines);
    return 0;
  }
}
