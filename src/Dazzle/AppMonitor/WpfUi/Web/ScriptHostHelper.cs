using System;
using System.Collections.Generic;
using System.IO;

namespace Dazzle.AppMonitor.WpfUi.Web
{
    /// <summary>
    /// What the requests that native code sends for the store page share: their headers and the
    /// files their answers are saved to.
    /// </summary>
    public static class ScriptHostHelper
    {
        /// <summary>
        /// The file, in the web store folder, that an answer saved under fileName is written to;
        /// the folder is made when missing.
        /// </summary>
        public static string ToStashedFileName(string fileName, string extension)
        {
            Directory.CreateDirectory(Config.WebStoreDirectory);
            return Path.Combine(Config.WebStoreDirectory, fileName + extension);
        }

        /// <summary>
        /// The headers of a request to uri, from the page's packed form, one "name:value" a line.
        /// isKasadaCheckVisible tells whether the page shows a bot check for the request; no store of
        /// this program has one, so it stays as given.
        /// </summary>
        public static Dictionary<string, string> ModifyHeaders(string packedHeaders, Uri uri, string body, ref bool isKasadaCheckVisible)
        {
            var headers = new Dictionary<string, string>();
            foreach (var line in packedHeaders.Split('\n'))
            {
                var colon = line.IndexOf(':');
                if (colon > 0)
                    headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            return headers;
        }
    }
}
