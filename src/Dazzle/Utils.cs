using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Dazzle
{
  /// <summary>
  /// XML, path, list and naming helpers shared by the model, the stores and the launcher.
  /// </summary>
  public static class Utils
  {
    /// <summary>
    /// Appends a new element with the given tag to the node and returns it.
    /// </summary>
    public static XmlElement AppendChild(this XmlNode parent, string name)
    {
      var doc = parent as XmlDocument ?? parent.OwnerDocument;
      var child = doc.CreateElement(name);
      parent.AppendChild(child);
      return child;
    }

    /// <summary>
    /// The first child element with the tag, or null.
    /// </summary>
    public static XmlElement GetChildByTagName(XmlElement e, string name)
    {
      return e.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.Name == name);
    }

    /// <summary>
    /// The texts of every child element with the tag, in document order.
    /// </summary>
    public static List<string> GetChildListByTagName(XmlElement e, string name)
    {
      return e.ChildNodes.OfType<XmlElement>().Where(c => c.Name == name).Select(c => c.InnerText).ToList();
    }

    public static string DumpList<T>(IEnumerable<T> list)
    {
      return CollectionUtils.ToArrayString(list);
    }

    public static string FilenameFromPath(string path)
    {
      return Path.GetFileName(path);
    }

    public static string DirectoryNameFromFilePath(string path)
    {
      return Path.GetDirectoryName(path);
    }

    /// <summary>
    /// A file-name-safe ID of the given length (at most 40), the same for the same name on every
    /// run: the start of the SHA-1 of the name, in hex.
    /// </summary>
    public static string StrongIDFromName(string name, int length)
    {
      using (var sha = SHA1.Create())
      {
        var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(name));
        return string.Concat(hash.Select(b => b.ToString("x2"))).Substring(0, length);
      }
    }

    /// <summary>
    /// The registry key name of a new store: the letters and digits of its name, e.g. "My Store
    /// (UK)" gives "MyStoreUK"; "Store" when the name has none.
    /// </summary>
    public static string StoreIdFromStoreName(string name)
    {
      var id = new string((name ?? "").Where(char.IsLetterOrDigit).ToArray());
      return id.Length == 0 ? "Store" : id;
    }

    /// <summary>
    /// Fetches the text at the address, giving up after the timeout with a WebException.
    /// </summary>
    public static string TimedWebClientDownloadString(Uri uri, TimeSpan timeout)
    {
      var request = WebRequest.Create(uri);
      request.Timeout = (int)timeout.TotalMilliseconds;
      UpdateUserAgent(request);
      using (var response = request.GetResponse())
      using (var reader = new StreamReader(response.GetResponseStream()))
      {
        return reader.ReadToEnd();
      }
    }

    /// <summary>
    /// Joins arguments into a command line as Windows programs read it back (see Tokenize):
    /// an argument with spaces or quotes is quoted, its quotes and the backslashes before them
    /// escaped with backslashes.
    /// </summary>
    public static string ToArgList(IEnumerable<string> args)
    {
      return string.Join(" ", args.Select(arg =>
      {
        if (arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
          return arg;
        var quoted = new StringBuilder("\"");
        int backslashes = 0;
        foreach (char c in arg)
        {
          if (c == '\\')
          {
            backslashes++;
            continue;
          }
          quoted.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes).Append(c);
          backslashes = 0;
        }
        return quoted.Append('\\', backslashes * 2).Append('"').ToString();
      }));
    }

    /// <summary>
    /// Splits a command line into its arguments as Windows programs do: spaces separate them
    /// outside quotes; 2n backslashes before a quote give n and the quote opens or closes, 2n+1
    /// give n and a literal quote; other backslashes stay as they are.
    /// </summary>
    public static string[] Tokenize(string commandLine)
    {
      var args = new List<string>();
      var current = new StringBuilder();
      bool inQuotes = false, inArg = false;
      int backslashes = 0;
      foreach (char c in commandLine)
      {
        if (c == '\\')
        {
          backslashes++;
          inArg = true;
          continue;
        }
        current.Append('\\', c == '"' ? backslashes / 2 : backslashes);
        if (c == '"' && backslashes % 2 == 0)
          inQuotes = !inQuotes;
        else if (c != '"' && !inQuotes && char.IsWhiteSpace(c))
        {
          if (inArg)
            args.Add(current.ToString());
          current.Clear();
          inArg = false;
          backslashes = 0;
          continue;
        }
        else
          current.Append(c);
        backslashes = 0;
        inArg = true;
      }
      current.Append('\\', backslashes);
      if (inArg)
        args.Add(current.ToString());
      return args.ToArray();
    }

    /// <summary>
    /// The index just after the first occurrence of value, or -1 when it does not occur.
    /// </summary>
    public static int IndexOfEnd(string s, string value)
    {
      int i = s.IndexOf(value, StringComparison.Ordinal);
      return i < 0 ? -1 : i + value.Length;
    }

    /// <summary>
    /// Names the program in the user agent of an HTTP request.
    /// </summary>
    public static void UpdateUserAgent(WebRequest request)
    {
      var http = request as HttpWebRequest;
      if (http != null)
        http.UserAgent = "Dazzle/" + typeof(Utils).Assembly.GetName().Version;
    }

    /// <summary>
    /// Demo resources are the ones that Config.DemoResources lists.
    /// </summary>
    public static bool IsDemoResource(string rid)
    {
      return Config.DemoResources.Contains(rid);
    }
  }
}
