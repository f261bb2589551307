/*
 * Cache response exposing the HTTP status, the body stream and header lookup by key.
 */
using System.IO;
using System.Net;

public interface ICacheResponse
{
    HttpStatusCode Status { get; }

    Stream GetResponseStream();

    string GetHeaderValue(string key);
}
