// Stand-in for the store server, which is not available here: serves the apps of a data file
// over the store protocol of the client (009 PNAgentClient) on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Stubs
{
  /// <summary>HTTP host of the store protocol on http://127.0.0.1:port/; reads the data file on each request.</summary>
  public class StoreServer
  {
    private readonly string dataFile;
    private readonly int port;
    private HttpListener listener;
    private Thread loop;

    /// <summary>Creates a server for the data file and port; <see cref="Start"/> begins listening.</summary>
    public StoreServer(string dataFile, int port)
    {
      this.dataFile = Path.GetFullPath(dataFile);
      this.port = port;
    }

    /// <summary>The address listened on, e.g. http://127.0.0.1:8080/.</summary>
    public string Prefix => "http://127.0.0.1:" + port + "/";

    /// <summary>Starts listening; returns once connections are accepted.</summary>
    public void Start()
    {
      if (listener != null) throw new InvalidOperationException("The store server is already started.");
      var l = new HttpListener();
      l.Prefixes.Add(Prefix);
      l.Start();
      listener = l;
      loop = new Thread(() => Accept(l)) { IsBackground = true, Name = "StoreServer " + port };
      loop.Start();
    }

    /// <summary>Stops listening and frees the port; later connections are refused.</summary>
    public void Stop()
    {
      var l = listener;
      if (l == null) return;
      listener = null;
      l.Close();
      loop.Join(5000);
    }

    private void Accept(HttpListener l)
    {
      while (true)
      {
        HttpListenerContext context;
        try { context = l.GetContext(); }
        catch (Exception)
        {
          if (listener != l) return; // stopped
          continue;
        }
        ThreadPool.QueueUserWorkItem(_ => Handle(context));
      }
    }

    private void Handle(HttpListenerContext context)
    {
      var request = context.Request;
      var response = context.Response;
      var body = new byte[0];
      int status;
      string note = "";
      try
      {
        if (request.HttpMethod == "POST" && request.Url.AbsolutePath == StoreProtocol.SsoPath)
        {
          using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            body = Encoding.UTF8.GetBytes(StoreProtocol.SignedIn(reader.ReadToEnd()));
          status = 200;
          response.ContentType = "text/plain; charset=utf-8";
        }
        else if (request.HttpMethod == "POST" && request.Url.AbsolutePath == StoreProtocol.PowerOffPath)
        {
          var answer = StoreProtocol.PowerOff(dataFile, request.QueryString["id"]);
          status = answer == null ? 404 : 200;
          body = Encoding.UTF8.GetBytes(answer ?? "");
          response.ContentType = "text/plain; charset=utf-8";
        }
        else if (request.HttpMethod != "GET")
        {
          status = 405;
          response.AddHeader("Allow", "GET");
        }
        else
        {
          var baseAddress = request.Url.Scheme + "://" + (request.Headers["Host"] ?? request.Url.Authority);
          var answer = StoreProtocol.Answer(dataFile, request.Url.AbsolutePath, request.QueryString, baseAddress);
          status = answer.Status;
          if (answer.Document != null)
          {
            body = Serialize(answer.Document);
            response.ContentType = "text/xml; charset=utf-8";
          }
        }
      }
      catch (Exception e)
      {
        status = 500;
        note = " (" + e.GetType().Name + ": " + e.Message + ")";
      }
      try
      {
        response.StatusCode = status;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
      }
      catch (Exception e)
      {
        note += " (not sent: " + e.Message + ")"; // client gone or server stopped
      }
      Console.WriteLine(request.HttpMethod + " " + request.RawUrl + " -> " + status + note);
    }

    /// <summary>UTF-8 without BOM or declaration, indented; a CR in text is written as &amp;#xD; so it survives parsing.</summary>
    private static byte[] Serialize(XElement document)
    {
      var settings = new XmlWriterSettings
      {
        Encoding = new UTF8Encoding(false),
        OmitXmlDeclaration = true,
        Indent = true,
        IndentChars = "  ",
        NewLineChars = "\n",
        NewLineHandling = NewLineHandling.Entitize,
      };
      using (var stream = new MemoryStream())
      {
        using (var writer = XmlWriter.Create(stream, settings)) document.Save(writer);
        return stream.ToArray();
      }
    }

    /// <summary>Usage: StoreServer.exe dataFile port. Serves until stdin closes or Ctrl+C.</summary>
    public static int Main(string[] args)
    {
      if (args.Length != 2 || !int.TryParse(args[1], out var port))
      {
        Console.Error.WriteLine("Usage: StoreServer.exe <dataFile> <port>");
        return 2;
      }
      var server = new StoreServer(args[0], port);
      server.Start();
      Console.WriteLine("Store server on " + server.Prefix);
      var done = new ManualResetEvent(false);
      Console.CancelKeyPress += (sender, e) => { e.Cancel = true; done.Set(); };
      new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
      done.WaitOne();
      server.Stop();
      return 0;
    }
  }
}
