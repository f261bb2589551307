using System.IO;
using System.Net;

namespace Dazzle.BaseClassLibrary.Net
{
    public static class HTTPFetch
    {
        /// <summary>
        /// The body of the answer to a GET of url, as it arrives; disposing it closes the answer. An
        /// answer other than a success throws WebException.
        /// </summary>
        public static Stream SendSimpleRequestWithStreamResponse(string url)
        {
            var request = WebRequest.Create(url);
            request.Timeout = (int)Config.ServerTimeoutShort.TotalMilliseconds;
            return request.GetResponse().GetResponseStream();
        }
    }
}
