// Stand-in for the sign-in library (Obrotro.DeliveryServices.Clients.AuthManager), which is not
// available here. Its session knows no sign-in method, so every request is prepared as it is: no
// credentials, no extra headers, the address unchanged.
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Clients.AuthManager
{
  [System.Flags]
  public enum AuthenticationFlags
  {
    None = 0,
  }

  public enum AuthenticationResult
  {
    Success,
  }

  public enum HttpFailureReason
  {
    ConnectionFailed,
  }

  public delegate void UIStatusChangeDelegate(bool showingUI);

  /// <summary>
  /// A sign-in session: it prepares the requests made to the stores.
  /// </summary>
  public class AuthSession
  {
    public event UIStatusChangeDelegate StatusChanged;

    public void ClearAllCredentials()
    {
    }

    public void LogOff()
    {
    }

    public AuthRequest CreateRequest(string url, string displayName, AuthenticationFlags flags)
    {
      return new AuthRequest(url);
    }
  }

  /// <summary>
  /// One request to a store, as the session prepares it.
  /// </summary>
  public class AuthRequest
  {
    readonly string url;

    public AuthRequest(string url)
    {
      this.url = url;
    }

    public AuthenticationResult Prepare()
    {
      return AuthenticationResult.Success;
    }

    public string[] Headers => new string[0];

    public string TranslatedUrl => url;

    public void ReportHttpResponse(uint status, IEnumerable<string> headers)
    {
    }

    public void ReportHttpFailure(HttpFailureReason reason)
    {
    }
  }
}
