/*
 * Declares the link to an authentication manager: a disposable connection that clears credentials,
 * logs off, reports UI status changes through StatusChanged, and makes a disposable context for
 * each request from a URL, display name and flags. The context prepares authentication, gives
 * headers and a translated URL, and takes back the HTTP response or failure.
 */
using System.Collections.Generic;

namespace Dazzle.Model.Authentication {
    public interface IAuthManagerConnection : System.IDisposable {
        void ClearAllCredentials();
        IAuthRequestContext CreateRequestContext(string url,
            string displayName,
            Obrotro.DeliveryServices.Clients.AuthManager.AuthenticationFlags
                authenticationFlags);
        void LogOff();
        event Obrotro.DeliveryServices.Clients.AuthManager.UIStatusChangeDelegate
            StatusChanged;
    }

    public interface IAuthRequestContext : System.IDisposable {
        string[] GetHeaders();
        string GetTranslatedUrl();
        Obrotro.DeliveryServices.Clients.AuthManager.AuthenticationResult Prepare();
        void ReportHttpResponse(uint responseStatus, IEnumerable<string> headers);
        void ReportHttpFailure(Obrotro.DeliveryServices.Clients.AuthManager.
                                   HttpFailureReason failReason);
    }
}
