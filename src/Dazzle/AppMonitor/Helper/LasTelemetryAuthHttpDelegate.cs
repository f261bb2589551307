/*
 * Adapts a request from the CtxLogFileService CLI interface into a DSWebRequest. It sends that
 * request through IAuthCallImpl.PerformAuthenticatedCall against one fixed store URL, then
 * converts the DSWebResponse back into an HttpResponseCLI. The work runs on the caller's thread,
 * so the completion handler has already been invoked by the time
 * AsyncPerformAuthenticatedURLRequest returns. A null request, a null response and any thrown
 * exception are all reported to the handler as a CtxErrorCLI from MakeError.
 */
using AccountConfig;
using CtxLogFileService.Cli;
using Dazzle.DeliveryServicesClient.DeliveryServices;
using Dazzle.DeliveryServicesClient.DeliveryServices.Requests;
using Dazzle.DeliveryServicesClient.DeliveryServices.Responses;
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Versioning;
using System.Text;
using Dazzle.Logger;

namespace Dazzle.AppMonitor.Helper
{
    /// <summary>
    /// Bridges the CtxLogFileService auth delegate to the authenticated HTTP channel
    /// (IAuthCallImpl.PerformAuthenticatedCall) for the given store.
    /// Builds its own AccountConfig.AuthCallImpl instance unless one is supplied.
    /// </summary>
    [SupportedOSPlatform("windows")]
    internal sealed class LasTelemetryAuthHttpDelegate : ICtxAuthenticatingHttpDelegateCLI
    {
        /// <summary>
        /// Every error this delegate reports carries this domain and code; only the description
        /// entry differs between failures.
        /// </summary>
        private const string ErrorDomain = "LAS.Telemetry.SSP";
        private const int ErrorCode = 8100;

        private readonly string _storeUrl;
        private readonly IAuthCallImpl _authCall;

        public LasTelemetryAuthHttpDelegate(string storeUrl)
            : this(storeUrl, new AuthCallImpl())
        {
        }

        internal LasTelemetryAuthHttpDelegate(string storeUrl, IAuthCallImpl authCall)
        {
            // A null store URL is stored as an empty string rather than rejected, and is passed
            // unchanged to every authenticated call.
            _storeUrl = storeUrl ?? string.Empty;
            _authCall = authCall ?? throw new ArgumentNullException(nameof(authCall));
        }

        public void AsyncPerformAuthenticatedURLRequest(
            ICtxUrlRequestCLI request,
            bool prefersUserAuthentication,
            CtxAuthenticatedRequestCallbackCLI completionHandler)
        {
            // Without a handler no result can be delivered, so the request is only logged and
            // never sent.
            if (completionHandler == null)
            {
                Tracer.Misc.Error("[LAS_TELE] LasTelemetryAuthHttpDelegate: completionHandler is null; cannot return a result.");
                return;
            }

            if (request == null)
            {
                Tracer.Misc.Error("[LAS_TELE] LasTelemetryAuthHttpDelegate: request is null.");
                completionHandler(null, MakeError("Request is null"));
                return;
            }

            // Set just before each handler call inside the try, so that if the handler itself
            // throws, the catch block logs the exception but does not invoke the handler a second
            // time.
            var responseSent = false;

            try
            {
                var dsRequest = BuildRequest(request);
                // Blocks until the authenticated call returns; any exception it or BuildRequest
                // throws is turned into an error result below.
                var dsResponse = _authCall.PerformAuthenticatedCall(dsRequest, false, _storeUrl);

                if (dsResponse == null)
                {
                    Tracer.Misc.Error("[LAS_TELE] LasTelemetryAuthHttpDelegate: no response from authenticated request.");
                    responseSent = true;
                    completionHandler(null, MakeError("No response from authenticated request"));
                    return;
                }

                var cliResponse = BuildResponse(dsResponse);

                Tracer.Misc.Trace(
                    $"[LAS_TELE] LasTelemetryAuthHttpDelegate: authenticated request completed, status={(int)dsResponse.Status}.");

                responseSent = true;
                completionHandler(cliResponse, null);
            }
            catch (Exception ex)
            {
                Tracer.Misc.Error("[LAS_TELE] LasTelemetryAuthHttpDelegate: error performing authenticated request: " + ex.Message);
                if (!responseSent)
                    completionHandler(null, MakeError("Error: " + ex.Message));
            }
        }

        private static DSWebRequest BuildRequest(ICtxUrlRequestCLI request)
        {
            // new Uri throws for a null, malformed or relative URL string, which ends in the catch
            // block of the caller as an "Error: ..." result.
            var dsRequest = new DSWebRequest(new Uri(request.UrlString))
            {
                Method = ToHttpMethod(request.Method)
            };

            // The body bytes are decoded as UTF-8 text; a null or empty body leaves Content unset.
            if (request.Body != null && request.Body.Length > 0)
                dsRequest.Content = Encoding.UTF8.GetString(request.Body);

            if (request.Headers != null)
            {
                foreach (var header in request.Headers)
                {
                    if (string.IsNullOrEmpty(header.Key))
                        continue;

                    // Content-Type and Accept are matched case-insensitively and set as typed
                    // properties rather than added to the header collection, and an empty value
                    // for either is ignored; for example "accept: application/json" becomes a
                    // single-entry AcceptHeaderValue.
                    if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!string.IsNullOrEmpty(header.Value))
                            dsRequest.ContentType = ContentType.Convert(header.Value);
                    }
                    else if (string.Equals(header.Key, "Accept", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!string.IsNullOrEmpty(header.Value))
                            dsRequest.Accept = new AcceptHeaderValue(new[] { ContentType.Convert(header.Value) });
                    }
                    else
                    {
                        // Every other header with a non-empty key goes into the raw collection,
                        // where it may still be rejected.
                        TryAddHeader(dsRequest.Headers, header.Key, header.Value);
                    }
                }
            }

            return dsRequest;
        }

        private static HttpResponseCLI BuildResponse(DSWebResponse response)
        {
            // The numeric status is cast directly, so any code passes through, including values
            // with no named HttpStatusCode member.
            var cli = new HttpResponseCLI { StatusCode = (HttpStatusCode)response.Status };

            // An empty response body leaves BodyBytes at its default instead of an empty array.
            if (response.Content != null && response.Content.Length > 0)
                cli.BodyBytes = response.Content;

            if (response.Headers != null)
            {
                // For a header with several values, the WebHeaderCollection indexer returns them
                // as one comma-separated string.
                foreach (var key in response.Headers.AllKeys)
                    cli.AddHeader(key, response.Headers[key]);
            }

            return cli;
        }

        private static void TryAddHeader(WebHeaderCollection headers, string key, string value)
        {
            // A null value is sent as an empty header; a header that WebHeaderCollection refuses
            // is dropped rather than failing the whole request.
            try { headers.Add(key, value ?? string.Empty); }
            catch (Exception) { /* invalid/restricted header -> skip */ }
        }

        private static Dazzle.DeliveryServicesClient.DeliveryServices.HttpMethod ToHttpMethod(HttpMethodCLI method)
        {
            // Only these four methods map directly; any other value becomes Unknown instead of
            // throwing.
            return method switch
            {
                HttpMethodCLI.GET    => Dazzle.DeliveryServicesClient.DeliveryServices.HttpMethod.GET,
                HttpMethodCLI.POST   => Dazzle.DeliveryServicesClient.DeliveryServices.HttpMethod.POST,
                HttpMethodCLI.PUT    => Dazzle.DeliveryServicesClient.DeliveryServices.HttpMethod.PUT,
                HttpMethodCLI.DELETE => Dazzle.DeliveryServicesClient.DeliveryServices.HttpMethod.DELETE,
                _                    => Dazzle.DeliveryServicesClient.DeliveryServices.HttpMethod.Unknown,
            };
        }

        private static CtxErrorCLI MakeError(string description)
        {
            // The text is carried in the user-info dictionary under the single key "description".
            return new CtxErrorCLI(
                ErrorDomain,
                ErrorCode,
                new Dictionary<string, string> { { "description", description } });
        }
    }
}
