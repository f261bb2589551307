/*
 * Wraps an AuthSession and the AuthRequest objects it creates behind the IAuthManagerConnection
 * and IAuthRequestContext interfaces. CreateConnection gives each caller its own session, and the
 * connection passes calls and event subscriptions straight to it. Each request context wraps one
 * request made by that session and forwards preparation, headers, the translated URL and HTTP
 * outcome reports to it.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Clients.AuthManager;

namespace Dazzle.Model.Authentication
{
  /// <summary>
  /// Opens the program's connection to the sign-in library.
  /// </summary>
  public static class AuthManager
  {
    public static IAuthManagerConnection CreateConnection()
    {
      // A new AuthSession is built on every call, so two connections never share sign-in state or
      // status handlers.
      return new Connection(new AuthSession());
    }

    sealed class Connection : IAuthManagerConnection
    {
      readonly AuthSession session;

      public Connection(AuthSession session)
      {
        this.session = session;
      }

      /// <summary>
      /// The accessors add and remove handlers on the session's own event, so the session raises
      /// them, and removal only works with the same delegate instance that was added.
      /// </summary>
      public event UIStatusChangeDelegate StatusChanged
      {
        add { session.StatusChanged += value; }
        remove { session.StatusChanged -= value; }
      }

      public void ClearAllCredentials()
      {
        session.ClearAllCredentials();
      }

      public IAuthRequestContext CreateRequestContext(string url, string displayName, AuthenticationFlags authenticationFlags)
      {
        return new RequestContext(session.CreateRequest(url, displayName, authenticationFlags));
      }

      public void LogOff()
      {
        session.LogOff();
      }

      /// <summary>
      /// Dispose does the same as LogOff; it does not call ClearAllCredentials.
      /// </summary>
      public void Dispose()
      {
        session.LogOff();
      }
    }

    sealed class RequestContext : IAuthRequestContext
    {
      readonly AuthRequest request;

      public RequestContext(AuthRequest request)
      {
        this.request = request;
      }

      public AuthenticationResult Prepare()
      {
        return request.Prepare();
      }

      public string[] GetHeaders()
      {
        return request.Headers;
      }

      public string GetTranslatedUrl()
      {
        return request.TranslatedUrl;
      }

      public void ReportHttpResponse(uint responseStatus, IEnumerable<string> headers)
      {
        request.ReportHttpResponse(responseStatus, headers);
      }

      public void ReportHttpFailure(HttpFailureReason failReason)
      {
        request.ReportHttpFailure(failReason);
      }

      /// <summary>
      /// Dispose is empty, so disposing a context leaves the wrapped request untouched.
      /// </summary>
      public void Dispose()
      {
      }
    }
  }
}
