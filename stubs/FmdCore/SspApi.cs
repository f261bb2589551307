// Stand-in for the documents core (FmdCore.dll), which is not available here. It serves the
// folders and files of a directory as the documents account: each folder directly in it is a top
// folder, and an item's Id is its path below the directory, with '/' between the names. Its
// settings are values under HKCU\Software\Obrotro\FmdCore:
//   Folder          the directory served (required)
//   HomeFolder      the name of the top folder that is the user's home folder
//   DownloadFolder  where downloads are copied (default: <temp>\FmdCore)
// and it records there the top folders unsubscribed ("Unsubscribed"), the time newness was last
// reset ("NewnessReset": items changed since then are new) and the accounts set up ("Accounts").
// Errors come back as the caller expects them: a list or item holding only "ErrorMessage", or the
// error text where a method returns a string ("" on success).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Microsoft.Win32;

namespace FMDCore
{
  public class SspApi
  {
    const string SettingsKey = @"Software\Obrotro\FmdCore";

    static RegistryKey Settings() => Registry.CurrentUser.CreateSubKey(SettingsKey);

    static string Setting(string name)
    {
      using (var key = Settings())
        return key.GetValue(name) as string;
    }

    static string Root
    {
      get
      {
        var folder = Setting("Folder");
        if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
          throw new DirectoryNotFoundException("The documents folder is not set or does not exist: " + folder);
        return folder;
      }
    }

    static string PathOf(string id) => Path.Combine(Root, id.Replace('/', Path.DirectorySeparatorChar));

    static string IdOf(string path) => path.Substring(Root.Length).Trim(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');

    static string[] Unsubscribed()
    {
      using (var key = Settings())
        return key.GetValue("Unsubscribed") as string[] ?? new string[0];
    }

    static void SetUnsubscribed(IEnumerable<string> ids)
    {
      using (var key = Settings())
        key.SetValue("Unsubscribed", ids.Distinct().ToArray(), RegistryValueKind.MultiString);
    }

    static DateTime NewnessReset()
    {
      using (var key = Settings())
        return new DateTime(Convert.ToInt64(key.GetValue("NewnessReset", 0L)), DateTimeKind.Utc);
    }

    /// <summary>An item as the client reads it, from the file or folder at path.</summary>
    static IDictionary<string, object> Item(string path)
    {
      FileSystemInfo info = Directory.Exists(path) ? (FileSystemInfo)new DirectoryInfo(path) : new FileInfo(path);
      if (!info.Exists)
        throw new FileNotFoundException("No such file or folder: " + path);
      var id = IdOf(path);
      var isFolder = info is DirectoryInfo;
      var item = new Dictionary<string, object>
      {
        ["Name"] = info.Name,
        ["Id"] = id,
        ["ParentId"] = id.Contains('/') ? id.Substring(0, id.LastIndexOf('/')) : "",
        ["SizeInBytes"] = isFolder ? ((DirectoryInfo)info).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : ((FileInfo)info).Length,
        ["LastModified"] = info.LastWriteTime,
        ["RemotePath"] = "/" + id,
        ["Type"] = isFolder ? "folder" : "file",
        ["IsSubscribed"] = !Unsubscribed().Contains(id.Split('/')[0]),
        ["IsHomeDir"] = isFolder && id == Setting("HomeFolder"),
        ["IsNew"] = info.LastWriteTimeUtc > NewnessReset(),
        ["Upload"] = !info.Attributes.HasFlag(FileAttributes.ReadOnly),
      };
      try
      {
        var security = isFolder ? (System.Security.AccessControl.FileSystemSecurity)Directory.GetAccessControl(path) : File.GetAccessControl(path);
        item["CreatorName"] = security.GetOwner(typeof(NTAccount)).ToString();
      }
      catch (Exception)
      {
        // The owner is unknown where the file system keeps none.
      }
      return item;
    }

    static IList<IDictionary<string, object>> List(Func<IEnumerable<string>> paths)
    {
      try
      {
        return paths().Select(Item).ToList();
      }
      catch (Exception e)
      {
        return new List<IDictionary<string, object>> { Error(e) };
      }
    }

    static IDictionary<string, object> Error(Exception e) => new Dictionary<string, object> { ["ErrorMessage"] = e.Message };

    static string Run(Func<string> action)
    {
      try
      {
        return action();
      }
      catch (Exception e)
      {
        return e.Message;
      }
    }

    static string Link(string id) => new Uri(PathOf(id)).AbsoluteUri;

    static string Mail(string subject, string id)
    {
      using (Process.Start("mailto:?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(Link(id)))) { }
      return "";
    }

    /// <summary>Succeeds when the documents folder can be served.</summary>
    public string OpenConnection(string connectionName) => Run(() =>
    {
      _ = Root;
      return "";
    });

    public string InitAccountFromAccessUrl(string acctName, string url, bool overwrite, string storeInfo) => Run(() =>
    {
      using (var accounts = Registry.CurrentUser.CreateSubKey(SettingsKey + @"\Accounts"))
      {
        if (!overwrite && accounts.GetValue(acctName) != null)
          return "The account " + acctName + " is set up already.";
        accounts.SetValue(acctName, url);
        return "";
      }
    });

    public string DeleteAccountByUrl(string configUrl, System.Windows.Window ownerWindow, Type messageBoxProvider) => Run(() =>
    {
      using (var accounts = Registry.CurrentUser.CreateSubKey(SettingsKey + @"\Accounts"))
      {
        var names = accounts.GetValueNames().Where(name => accounts.GetValue(name) as string == configUrl).ToList();
        if (names.Count == 0)
          return "No account has the address " + configUrl;
        names.ForEach(accounts.DeleteValue);
        return "";
      }
    });

    /// <summary>The subscribed top folders.</summary>
    public IList<IDictionary<string, object>> GetBeltFolders() =>
      List(() => Directory.GetDirectories(Root).Where(path => !Unsubscribed().Contains(Path.GetFileName(path))));

    /// <summary>All top folders; resetting newness makes what is listed now no longer new.</summary>
    public IList<IDictionary<string, object>> GetBladeFolders(bool resetNewness)
    {
      var folders = List(() => Directory.GetDirectories(Root));
      if (resetNewness)
        using (var key = Settings())
          key.SetValue("NewnessReset", DateTime.UtcNow.Ticks, RegistryValueKind.QWord);
      return folders;
    }

    /// <summary>The folder itself, then its folders and files.</summary>
    public IList<IDictionary<string, object>> GetFolderContents(string id) =>
      List(() => new[] { PathOf(id) }.Concat(Directory.GetFileSystemEntries(PathOf(id))));

    /// <summary>The items whose names hold the query (or equal it), in any folder, ignoring case.</summary>
    public IList<IDictionary<string, object>> Search(string query, bool partialMatch) =>
      List(() => Directory.EnumerateFileSystemEntries(Root, "*", SearchOption.AllDirectories).Where(path => partialMatch
        ? Path.GetFileName(path).IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0
        : string.Equals(Path.GetFileName(path), query, StringComparison.OrdinalIgnoreCase)));

    /// <summary>The folders from the top folder down to the folder itself.</summary>
    public IList<IDictionary<string, object>> GetBreadcrumbs(string folderID)
    {
      var names = folderID.Split('/');
      return List(() => names.Select((name, i) => PathOf(string.Join("/", names.Take(i + 1)))));
    }

    public IDictionary<string, object> GetInfo(string id, bool isFolder)
    {
      try
      {
        if (isFolder != Directory.Exists(PathOf(id)))
          throw new FileNotFoundException("No such " + (isFolder ? "folder: " : "file: ") + id);
        return Item(PathOf(id));
      }
      catch (Exception e)
      {
        return Error(e);
      }
    }

    /// <summary>Opens a mail with the item's link.</summary>
    public string Send(string id, bool isFolder, System.Windows.Window ownerWindow, Type messageBoxProvider) =>
      Run(() => Mail(Path.GetFileName(PathOf(id)), id));

    /// <summary>Puts the item's link on the clipboard.</summary>
    public string CopyLink(string id, bool isFolder) => Run(() =>
    {
      System.Windows.Clipboard.SetText(Link(id));
      return "";
    });

    /// <summary>Opens a mail that invites to the folder.</summary>
    public string ManageShare(string folderID, System.Windows.Window ownerWindow, Type messageBoxProvider) =>
      Run(() => Mail("Invitation to " + Path.GetFileName(PathOf(folderID)), folderID));

    public string Subscribe(string folderID, string localDir, bool download, bool upload, bool isHomeDir) => Run(() =>
    {
      if (!Directory.Exists(PathOf(folderID)))
        return "No such folder: " + folderID;
      SetUnsubscribed(Unsubscribed().Where(id => id != folderID));
      return "";
    });

    public string Unsubscribe(string folderID, bool deleteFolder) => Run(() =>
    {
      if (!Directory.Exists(PathOf(folderID)))
        return "No such folder: " + folderID;
      SetUnsubscribed(Unsubscribed().Concat(new[] { folderID }));
      return "";
    });

    /// <summary>Downloads the file and opens it with the program named, or the one set for its type.</summary>
    public string LaunchFile(string fileID, string app) => Run(() =>
    {
      var localPath = Download(fileID);
      if (!File.Exists(localPath))
        return localPath;
      using (string.IsNullOrEmpty(app) ? Process.Start(localPath) : Process.Start(app, "\"" + localPath + "\"")) { }
      return "";
    });

    /// <summary>Copies the file into the download folder and returns the copy's path.</summary>
    public string Download(string fileID) => Run(() =>
    {
      var localPath = Path.Combine(Setting("DownloadFolder") ?? Path.Combine(Path.GetTempPath(), "FmdCore"),
        fileID.Replace('/', Path.DirectorySeparatorChar));
      Directory.CreateDirectory(Path.GetDirectoryName(localPath));
      File.Copy(PathOf(fileID), localPath, true);
      return localPath;
    });

    /// <summary>Deletes the file, or the folder with all it holds.</summary>
    public string DeleteFile(string fileID) => Run(() =>
    {
      var path = PathOf(fileID);
      if (Directory.Exists(path))
        Directory.Delete(path, true);
      else if (File.Exists(path))
        File.Delete(path);
      else
        return "No such file or folder: " + fileID;
      return "";
    });
  }
}
