using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dazzle.AppMonitor.Helper
{
    /// <summary>
    /// The "LocalAppProtection" section of the policy: the local applications that it protects.
    /// </summary>
    public class LocalAppProtectionPlaceholder
    {
        [JsonProperty("Applications")]
        public List<ApplicationProperties> Applications { get; set; }
    }
}
