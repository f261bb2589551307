/*
 * Contract for a cache request: add headers, then get an ICacheResponse.
 */
using System.Net;

public interface ICacheRequest
{
    void AddHeader(HttpRequestHeader header, string value);

    ICacheResponse GetResponse();
}
