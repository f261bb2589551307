using System;
using Microsoft.Win32;
using Xunit;

// The tests share the settings key and static caches of the program, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dazzle.Tests
{
  /// <summary>
  /// Sets program settings (HKCU\Software\Obrotro\Dazzle values) for one test and removes them on
  /// Dispose.
  /// </summary>
  public sealed class Settings : IDisposable
  {
    readonly RegistryKey key = Registry.CurrentUser.CreateSubKey(Config.RegistryKeyPath);
    readonly System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();

    public Settings Set(string name, object value)
    {
      key.SetValue(name, value);
      names.Add(name);
      return this;
    }

    public void Dispose()
    {
      foreach (var name in names)
        key.DeleteValue(name, false);
      key.Dispose();
    }
  }
}
