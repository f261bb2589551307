/*
 * Data shapes read and written as JSON with Newtonsoft.Json: a wrapper holding a
 * "LocalAppProtection" object, and an application record of file path, minimum and maximum version
 * strings, publisher and signature.
 */
using Newtonsoft.Json;

namespace Dazzle.AppMonitor.Helper
{
    public class ProtectedLocalApplications
    {
        [JsonProperty("LocalAppProtection")]
        public LocalAppProtectionPlaceholder LocalAppProtection { get; set; }
    }


    public class ApplicationProperties
    {
        /// <summary>
        /// A null FilePath is left out when this object is written as JSON, and a JSON null for it
        /// is skipped on reading.
        /// </summary>
        [JsonProperty("FilePath", NullValueHandling = NullValueHandling.Ignore)]
        public string FilePath { get; set; }
        [JsonProperty("FileMinVersion")]
        public string FileMinVersion { get; set; }
        [JsonProperty("FileMaxVersion")]
        public string FileMaxVersion { get; set; }
        [JsonProperty("Publisher")]
        public string Publisher { get; set; }
        [JsonProperty("Signature")]
        public string Signature { get; set; }
    }
}
