using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Dazzle.DeliveryServicesClient.DeliveryServices.Requests;
using Dazzle.DeliveryServicesClient.DeliveryServices.Responses;
using Dazzle.Model;
using Dazzle.Model.Authentication;
using Obrotro.DeliveryServices.Clients.AuthManager;

namespace Dazzle.DeliveryServicesClient.DeliveryServices
{
  public enum HttpMethod
  {
    Get,
    Post,
  }

  /// <summary>
  /// Sends requests to the delivery services as they are.
  /// </summary>
  public class BasicDeliveryWebService
  {
    /// <summary>
    /// The answer, an HTTP error status included; a failed connection throws CommsError.
    /// </summary>
    public DSWebResponse SendAndReceive(DSWebRequest request)
    {
      var http = (HttpWebRequest)WebRequest.Create(request.Uri);
      http.Method = request.Method.ToString().ToUpperInvariant();
      http.Timeout = (int)Config.ServerTimeoutShort.TotalMilliseconds;
      Utils.UpdateUserAgent(http);
      foreach (var header in request.Headers)
      {
        // The request takes its Accept header through its property only.
        if (header.StartsWith("Accept:", StringComparison.OrdinalIgnoreCase))
          http.Accept = header.Substring("Accept:".Length).Trim();
        else
          http.Headers.Add(header);
      }
      if (request.Content != null)
      {
        var body = Encoding.UTF8.GetBytes(request.Content);
        http.ContentType = "text/plain; charset=utf-8";
        using (var stream = http.GetRequestStream())
          stream.Write(body, 0, body.Length);
      }
      try
      {
        return Read((HttpWebResponse)http.GetResponse());
      }
      catch (WebException ex)
      {
        if (ex.Response == null)
          throw new CommsError(request.Uri, ex.Message, CredentialsFailure.None, ex)
          {
            ShowAsCouldNotContactStore = true,
            WasCertificateError = ex.Status == WebExceptionStatus.TrustFailure,
          };
        return Read((HttpWebResponse)ex.Response);
      }
    }

    static DSWebResponse Read(HttpWebResponse http)
    {
      using (http)
      using (var content = new MemoryStream())
      {
        http.GetResponseStream().CopyTo(content);
        return new DSWebResponse
        {
          Status = http.StatusCode,
          ContentType = http.ContentType,
          Content = content.ToArray(),
          Headers = http.Headers.AllKeys.Select(name => name + ": " + http.Headers[name]).ToArray(),
        };
      }
    }
  }

  /// <summary>
  /// Sends requests through the sign-in connection, which may change their address and add
  /// headers.
  /// </summary>
  public class AuthenticatingDeliveryWebService
  {
    readonly IAuthManagerConnection connection;
    readonly BasicDeliveryWebService service;

    public AuthenticatingDeliveryWebService(IAuthManagerConnection connection, BasicDeliveryWebService service)
    {
      this.connection = connection;
      this.service = service;
    }

    /// <summary>
    /// displayName names the request to the user if credentials are asked for; the connection
    /// holds one sign-in for every store, so storeUrl only names the store in errors.
    /// </summary>
    public DSWebResponse SendAndReceive(DSWebRequest request, bool allowCredUi, string displayName, string storeUrl)
    {
      using (var context = connection.CreateRequestContext(request.Uri.ToString(), displayName, AuthenticationFlags.None))
      {
        if (context.Prepare() != AuthenticationResult.Success)
          throw new CommsError(storeUrl, "Not signed in to " + storeUrl, CredentialsFailure.BadCredentials);
        var signed = new DSWebRequest(new Uri(context.GetTranslatedUrl()))
        {
          Method = request.Method,
          Content = request.Content,
          Headers = request.Headers.Concat(context.GetHeaders()).ToArray(),
        };
        try
        {
          var response = service.SendAndReceive(signed);
          context.ReportHttpResponse((uint)response.Status, response.Headers);
          return response;
        }
        catch (CommsError)
        {
          context.ReportHttpFailure(HttpFailureReason.ConnectionFailed);
          throw;
        }
      }
    }

    /// <summary>
    /// The sign-in connection makes no signed-in ("trampoline") addresses, so this always throws
    /// NotSupportedException and the address is used as it is.
    /// </summary>
    public void GenerateTrampolineUrlForAuth(string url, bool allowCredUi, string storeUrl, ref string trampolineUrl)
    {
      throw new NotSupportedException("The sign-in connection makes no trampoline addresses");
    }
  }
}

namespace Dazzle.DeliveryServicesClient.DeliveryServices.Requests
{
  public class DSWebRequest
  {
    public DSWebRequest(Uri uri)
    {
      Uri = uri;
    }

    public readonly Uri Uri;
    public HttpMethod Method { get; set; }
    public string Content { get; set; }
    public string[] Headers { get; set; } = new string[0];
  }
}

namespace Dazzle.DeliveryServicesClient.DeliveryServices.Responses
{
  public class DSWebResponse
  {
    public HttpStatusCode Status { get; set; }
    public string ContentType { get; set; }
    public byte[] Content { get; set; }
    public IEnumerable<string> Headers { get; set; }
  }
}
