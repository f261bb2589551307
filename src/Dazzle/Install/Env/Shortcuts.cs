using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Dazzle.DB;

namespace Dazzle.Install.Env
{
  /// <summary>
  /// Shortcut files, read and written through the Windows shell (WScript.Shell). Where there is no
  /// shell (not Windows), a shortcut opens with empty members and saving it is traced, not done.
  /// </summary>
  public static class Shortcuts
  {
    public static IShortcut Open(string path)
    {
      if (!File.Exists(path))
        throw new FileNotFoundException("No shortcut", path);
      return CreateOrOpen(path);
    }

    /// <summary>
    /// The shortcut of that path, with the members of the file when it exists.
    /// </summary>
    public static IShortcut CreateOrOpen(string path)
    {
      var shortcut = new Shortcut(path);
      var link = shortcut.ShellLink();
      if (link != null)
        foreach (var name in Shortcut.Members)
          shortcut.Values[name] = (string)link.GetType().InvokeMember(name, BindingFlags.GetProperty, null, link, null);
      return shortcut;
    }

    class Shortcut : IShortcut
    {
      public static readonly string[] Members = { "Description", "WorkingDirectory", "TargetPath", "Arguments", "IconLocation" };

      public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
      readonly string path;

      public Shortcut(string path)
      {
        this.path = path;
      }

      public string Description { get { return Get(); } set { Set(value); } }
      public string WorkingDirectory { get { return Get(); } set { Set(value); } }
      public string TargetPath { get { return Get(); } set { Set(value); } }
      public string Arguments { get { return Get(); } set { Set(value); } }
      public string IconLocation { get { return Get(); } set { Set(value); } }

      string Get([CallerMemberName] string name = null)
      {
        string value;
        return Values.TryGetValue(name, out value) ? value : "";
      }

      void Set(string value, [CallerMemberName] string name = null)
      {
        Values[name] = value ?? "";
      }

      public void Save()
      {
        var link = ShellLink();
        if (link == null)
        {
          Tracer.Install.Trace("No Windows shell: shortcut {0} to {1} {2} not made", path, TargetPath, Arguments);
          return;
        }
        foreach (var value in Values)
          link.GetType().InvokeMember(value.Key, BindingFlags.SetProperty, null, link, new object[] { value.Value });
        link.GetType().InvokeMember("Save", BindingFlags.InvokeMethod, null, link, null);
      }

      /// <summary>
      /// The shell's object for the shortcut file; null without a shell.
      /// </summary>
      public object ShellLink()
      {
        Type shellType;
        try
        {
          shellType = Type.GetTypeFromProgID("WScript.Shell");
        }
        catch (NotImplementedException)
        {
          return null;
        }
        if (shellType == null)
          return null;
        var shell = Activator.CreateInstance(shellType);
        return shell.GetType().InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { path });
      }
    }
  }
}
