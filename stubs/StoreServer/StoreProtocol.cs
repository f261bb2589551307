// Stand-in for the store server, which is not available here: serves the apps of a data file
// over the store protocol of the client (009 PNAgentClient) on 127.0.0.1.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Stubs
{
  /// <summary>Computes the answers of the store protocol from the data file and the request.</summary>
  public static class StoreProtocol
  {
    private const string Root = "/Obrotro/PNAgent/";

    /// <summary>POST the address of some content here to get its signed-in address.</summary>
    public const string SsoPath = Root + "sso.txt";

    /// <summary>POST here, with the app's id, to power off the machine that the app runs on.</summary>
    public const string PowerOffPath = Root + "poweroff.txt";

    /// <summary>
    /// The status of powering off the machine of the app: "no-machine" when the app names none,
    /// "in-maintenance-mode" when its machine is in maintenance, else "success"; null for no app.
    /// </summary>
    public static string PowerOff(string dataFile, string id)
    {
      var app = Find(Load(dataFile), id ?? "");
      if (app == null) return null;
      if (Attr(app, "machine").Length == 0) return "no-machine";
      return Attr(app, "maintenance") == "true" ? "in-maintenance-mode" : "success";
    }

    /// <summary>The content address with a ticket made from it.</summary>
    public static string SignedIn(string url)
    {
      using (var sha = System.Security.Cryptography.SHA1.Create())
      {
        var hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(url));
        return url + (url.Contains("?") ? "&" : "?") + "ticket=" + BitConverter.ToString(hash, 0, 8).Replace("-", "").ToLowerInvariant();
      }
    }

    /// <summary>Answer to a GET of path; Document is null for an empty body.</summary>
    public static (int Status, XElement Document) Answer(string dataFile, string path, NameValueCollection query, string baseAddress)
    {
      switch (path)
      {
        case Root + "config.xml":
          return (200, Config(baseAddress));
        case Root + "apps.xml":
          return (200, AppList(Load(dataFile), baseAddress));
        case Root + "app.xml":
          var app = Find(Load(dataFile), query["id"]);
          return app == null ? (404, null) : (200, Details(app));
        case Root + "launch.xml":
          return (200, Launch(Load(dataFile), query, baseAddress));
        default:
          return (404, null);
      }
    }

    private static XElement Load(string dataFile) => XDocument.Load(dataFile).Root;

    private static string Attr(XElement e, string name) => (string)e.Attribute(name) ?? "";

    private static int Size(XElement icon) => int.TryParse(Attr(icon, "size"), out var size) ? size : 0;

    private static XElement Find(XElement store, string id) =>
      store.Elements("App").FirstOrDefault(app => Attr(app, "id") == id);

    private static string[] ClientTypes(XElement app) =>
      Attr(app, "clientTypes").Split(',').Select(t => t.Trim()).Where(t => t.Length > 0).ToArray();

    private static XElement Config(string baseAddress)
    {
      XElement Request(string name, string file) =>
        new XElement(name, new XElement("Location", baseAddress + Root + file));
      return new XElement("PNAgentConfiguration",
        new XElement("Request",
          Request("Enumeration", "apps.xml"),
          Request("Details", "app.xml"),
          Request("Launch", "launch.xml")));
    }

    private static XElement AppList(XElement store, string baseAddress)
    {
      return new XElement("Apps", store.Elements("App").Select(app =>
      {
        string content = Attr(app, "content"), license = Attr(app, "radeLicense"), mode = Attr(app, "radeMode");
        var icon = app.Elements("Icon").FirstOrDefault(i => Size(i) == 32);
        return new XElement("App", new XAttribute("id", Attr(app, "id")),
          new XElement("Name", Attr(app, "name")),
          new XElement("Description", Attr(app, "description")),
          app.Elements("Folder").Select(f => new XElement("Folder", f.Value)),
          ClientTypes(app).Select(t => new XElement("ClientType", t)),
          content.Length > 0 ? new XElement("Content", content) : null,
          license.Length + mode.Length > 0
            ? new XElement("Rade", new XAttribute("license", license), new XAttribute("mode", mode)) : null,
          icon != null ? new XElement("Icon", Convert.ToBase64String(Icons.Png(32, Icons.Color(icon)))) : null,
          new XElement("PowerOff", baseAddress + PowerOffPath + "?id=" + Uri.EscapeDataString(Attr(app, "id"))));
      }));
    }

    private static XElement Details(XElement app)
    {
      return new XElement("App", new XAttribute("id", Attr(app, "id")),
        app.Elements("Icon").Select(i => new XElement("Icon",
          new XAttribute("size", Size(i)), new XAttribute("bpp", 32), new XAttribute("format", "raw"),
          Convert.ToBase64String(Icons.Raw(Size(i), Icons.Color(i))))),
        app.Elements("FileType").Select(f => new XElement("FileType",
          new XAttribute("name", Attr(f, "name")),
          new XAttribute("description", Attr(f, "description")),
          new XAttribute("parameters", Attr(f, "parameters")),
          f.Elements("Ext").Select(x => new XElement("Ext", x.Value)))));
    }

    private static XElement Launch(XElement store, NameValueCollection query, string baseAddress)
    {
      var id = query["id"] ?? "";
      var app = Find(store, id);
      if (app == null) return Answer(Error("UnknownResource", "No app " + id));
      var name = Attr(app, "name");
      var error = Attr(app, "error");
      if (error.Length > 0) return Answer(Error(error, "The app " + name + " cannot be started now."));

      int.TryParse(Attr(app, "retries"), out var retries);
      var done = RetriesDone(query["retryKey"], id);
      if (done < retries)
        return Answer(new XElement("Retry", new XAttribute("seconds", 1), new XAttribute("key", id + "-" + (done + 1))));

      var lines = query["type"] == "rad"
        ? new[]
        {
          "[RADE]", "BrowserName=" + id, "InitialApp=" + name, "FriendlyName=" + name,
          "PackageLocation=" + baseAddress + Root + "packages/" + id + ".profile",
          "RemoveRadFile=no", "ExtraCmdLine=%*", "LicenseType=Online",
        }
        : new[]
        {
          "[WFClient]", "Version=2", "[ApplicationServers]", name + "=", "[" + name + "]",
          "Address=127.0.0.1:1494", "InitialProgram=#" + name, "Title=" + name,
          "ClientType=" + (ClientTypes(app).FirstOrDefault() ?? ""), "LongCommandLine=",
        };
      return Answer(new XElement("File", string.Join("\r\n", lines) + "\r\n"));
    }

    private static XElement Answer(XElement content) => new XElement("Launch", content);

    private static XElement Error(string id, string text) => new XElement("Error", new XAttribute("id", id), text);

    /// <summary>k of a retry key "{id}-k"; 0 for no key or a malformed one.</summary>
    private static int RetriesDone(string key, string id)
    {
      if (key == null || !key.StartsWith(id + "-", StringComparison.Ordinal)) return 0;
      return int.TryParse(key.Substring(id.Length + 1), NumberStyles.None, CultureInfo.InvariantCulture, out var k) ? k : 0;
    }
  }
}
