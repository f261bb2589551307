using System.Collections.Generic;
using System.Linq;
using Dazzle.FMD.Shim;
using Dazzle.Model;
using Xunit;

namespace Dazzle.Tests
{
  public class DocumentsTests
  {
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

      items.Sort(FileFolderShim.CompareFiles);

      Assert.Equal(new[] { "Home", "fresh.txt", "Alpha", "old", "Zeta", "A.txt", "b.txt" }, items.Select(i => i.Name));
    }
  }
}
