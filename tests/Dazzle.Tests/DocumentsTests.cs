/*
 * Tests the documents view in two ways: how FileFolderShim orders file and folder items, and, end
 * to end, how a view model lists an account's folders, enumerates one folder and downloads its
 * files. The end-to-end test builds a small tree under the temp folder and writes registry values
 * that point the core at that tree and at its own library folder. It also answers the load of
 * WPF's PresentationFramework with an in-memory assembly. Its finally block undoes all of this in
 * reverse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using Dazzle.AppMonitor.WpfUi;
using Dazzle.FMD.Shim;
using Dazzle.Model;
using Microsoft.Win32;
using Xunit;

namespace Dazzle.Tests
{
  public class DocumentsTests
  {
    /// <summary>
    /// The test sets this machine-wide key's default value to the built FmdCore project output,
    /// five folders up from the test binaries.
    /// </summary>
    const string InstallKey = @"SOFTWARE\Obrotro\Install\ShareFile\InstallFolder";
    /// <summary>
    /// Per-user values the core reads: the account root, the name of the home folder within it, and
    /// the download target.
    /// </summary>
    const string CoreKey = @"Software\Obrotro\FmdCore";

    /// <summary>
    /// Id is set to the name so that every item is distinct. Only the keys in this dictionary are
    /// given to Construct.
    /// </summary>
    static IFileOrFolder Item(string name, string type, bool isHomeDir = false, bool isNew = false)
    {
      var item = new Dictionary<string, object> { ["Name"] = name, ["Id"] = name, ["Type"] = type, ["IsHomeDir"] = isHomeDir, ["IsNew"] = isNew };
      return FileFolderShim.Construct(item, null);
    }

    [Fact]
    public void DocumentsSortHomeThenNewThenFoldersThenByName()
    {
      var items = new List<IFileOrFolder>
      {
        Item("b.txt", "file"), Item("Zeta", "folder"), Item("A.txt", "file"), Item("old", "folder"),
        Item("fresh.txt", "file", isNew: true), Item("Home", "folder", isHomeDir: true), Item("Alpha", "folder"),
      };

      // Worked order: the home folder comes first, then the new file, then folders, then files.
      // Each group is sorted by name without regard to case, so "old" sorts before "Zeta" and
      // "A.txt" before "b.txt".
      items.Sort(FileFolderShim.CompareFiles);

      Assert.Equal(new[] { "Home", "fresh.txt", "Alpha", "old", "Zeta", "A.txt", "b.txt" }, items.Select(i => i.Name));
    }

    class DocumentsView : BaseViewModel { }

    /// <summary>
    /// Built on the first request and then reused, so every later request for PresentationFramework
    /// gets the same Window type.
    /// </summary>
    static Assembly window;

    /// <summary>
    /// Answers a request for WPF's PresentationFramework with an assembly made here that holds one
    /// empty System.Windows.Window: the loader and the core name it in signatures only.
    /// </summary>
    static Assembly ResolveWindow(object sender, ResolveEventArgs args)
    {
      var name = new AssemblyName(args.Name);
      // Any other assembly gets null, so its load goes on as usual.
      if (name.Name != "PresentationFramework")
        return null;
      if (window == null)
      {
        // The requested AssemblyName is reused so the identity matches what was asked for. Run
        // access keeps the assembly in memory only.
        var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run);
        assembly.DefineDynamicModule(name.Name).DefineType("System.Windows.Window", TypeAttributes.Public).CreateType();
        window = assembly;
      }
      return window;
    }

    [Fact]
    public void TheDocumentsCoreListsOpensAndDownloads()
    {
      var dir = Path.Combine(Path.GetTempPath(), "DocumentsTests");
      var tree = Path.Combine(dir, "Account");
      var downloads = Path.Combine(dir, "Downloads");
      Directory.CreateDirectory(Path.Combine(tree, "Home"));
      Directory.CreateDirectory(Path.Combine(tree, "Shared"));
      File.WriteAllText(Path.Combine(tree, "Home", "notes.txt"), "home");
      File.WriteAllText(Path.Combine(tree, "Shared", "a.txt"), "first");
      File.WriteAllText(Path.Combine(tree, "Shared", "b.txt"), "second");
      // The handler must be attached before the view model is built.
      AppDomain.CurrentDomain.AssemblyResolve += ResolveWindow;
      try
      {
        using (var install = Registry.LocalMachine.CreateSubKey(InstallKey))
          install.SetValue("", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/FmdCore/bin/Debug/net48")));
        using (var core = Registry.CurrentUser.CreateSubKey(CoreKey))
        {
          core.SetValue("Folder", tree);
          core.SetValue("HomeFolder", "Home");
          core.SetValue("DownloadFolder", downloads);
        }

        var view = new DocumentsView();
        // The account root holds Home and Shared, and they are listed in that order.
        Assert.Equal(new[] { "Home", "Shared" }, view.MyDocuments.Select(d => d.Name));
        view.CurrentDocsFolder = view.MyDocuments.Last();
        view.MyDocuments = view.CurrentDocsFolder.Contents;
        // Contents load while the test waits: it polls every 50 ms, up to 100 times (about 5 s),
        // while the state stays Enumerating.
        for (int i = 0; i < 100 && view.CurrentDocsFolder.EnumerationState == ListState.Enumerating; i++)
          Thread.Sleep(50);
        var files = view.MyDocuments.ToList();
        Assert.Equal(new[] { "a.txt", "b.txt" }, files.Select(f => f.Name));

        var copy = files[0].Download();
        // A download goes to DownloadFolder, then the item's folder name, then the file name.
        Assert.Equal(Path.Combine(downloads, "Shared", "a.txt"), copy);
        Assert.Equal("first", File.ReadAllText(copy));
        // The file is deleted after it was listed, so its download returns null and leaves no
        // copy.
        File.Delete(Path.Combine(tree, "Shared", "b.txt"));
        Assert.Null(files[1].Download());
        Assert.False(File.Exists(Path.Combine(downloads, "Shared", "b.txt")));
      }
      finally
      {
        AppDomain.CurrentDomain.AssemblyResolve -= ResolveWindow;
        // Passing false means cleanup does not throw when a key was never created.
        Registry.LocalMachine.DeleteSubKeyTree(InstallKey, false);
        Registry.CurrentUser.DeleteSubKeyTree(CoreKey, false);
        Directory.Delete(dir, true);
      }
    }
  }
}
